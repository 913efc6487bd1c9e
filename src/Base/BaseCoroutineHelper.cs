/*
 * Lazily creates one GameObject carrying this component on the first read of Instance, giving code
 * that is not itself a MonoBehaviour somewhere to start coroutines.
 */
using UnityEngine;

namespace Zero.Plugins.Base
{
    public class BaseCoroutineHelper : MonoBehaviour
    {
        private static BaseCoroutineHelper _instance;

        public static BaseCoroutineHelper Instance
        {
            get
            {
                if (null == _instance)
                {
                    GameObject gameObj = new GameObject("BaseCoroutineHelper");
                    _instance = gameObj.AddComponent<BaseCoroutineHelper>();
                }
                return _instance;
            }
        }
    }
}
