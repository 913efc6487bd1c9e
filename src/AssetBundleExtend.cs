/*
 * Loads a main asset from an AssetBundle by trying the given name first, then falling back to the
 * last entry of GetAllAssetNames when the name is empty or loads nothing.
 */
using UnityEngine;

public static class AssetBundleExtend
{
	public static UnityEngine.Object GetMainAsset(this AssetBundle ab, string mainAssetName = "")
    {
		if (!string.IsNullOrEmpty(mainAssetName))
        {
			Object obj = ab.LoadAsset(mainAssetName);
			if (obj != null)
            {
                return obj;
            }
            return GetMainAssetByAssetNameList(ab);
        }
        else
        {
			return GetMainAssetByAssetNameList(ab);
        }
    }

    private static Object GetMainAssetByAssetNameList(AssetBundle ab)
    {
		string[] list = ab.GetAllAssetNames();
		int len = list.Length;
		if (null != list && len > 0)
		{
			string name = list[len - 1];//取最后一个

            return ab.LoadAsset(name);
		}
		// Reached when the bundle lists no asset names, so the caller gets null.
		return null;
    }
}
