/*
 * Checks GetMainAsset on the stub bundle: the named asset when present, else the last asset, also
 * with no name, and null for an empty bundle.
 */
using UnityEngine;
using Xunit;

namespace Zero.Plugins.Tests
{
    public class AssetBundleExtendTests
    {
        [Fact]
        public void GetMainAssetTakesTheNamedAssetElseTheLast()
        {
            AssetBundle bundle = new AssetBundle(new UnityEngine.Object { name = "first" }, new UnityEngine.Object { name = "last" });

            Assert.Equal("first", bundle.GetMainAsset("first").name);
            Assert.Equal("last", bundle.GetMainAsset("absent").name);
            Assert.Equal("last", bundle.GetMainAsset().name);
            Assert.Null(new AssetBundle().GetMainAsset("first"));
        }
    }
}
