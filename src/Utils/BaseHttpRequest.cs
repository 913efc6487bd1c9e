/*
 * Fire-and-forget GET and POST: each call starts a coroutine on BaseCoroutineHelper.Instance that
 * waits for the WWW request and then disposes it, ignoring the response and any error.
 */
using UnityEngine;
using System.Collections;
using Zero.Plugins.Base;

namespace Zero.Plugins.Utils
{
    public static class BaseHttpRequest
    {
        public static void Get(string url)
        {
            BaseCoroutineHelper.Instance.StartCoroutine(GetRequest(url));
        }

        public static void Post(string url, WWWForm form)
        {
            BaseCoroutineHelper.Instance.StartCoroutine(PostRequest(url, form));
        }

        private static IEnumerator GetRequest(string url)
        {
            WWW getWWW = new WWW(url);
            // Yielding the WWW suspends the coroutine until the request completes.
            yield return getWWW;
            getWWW.Dispose();
        }

        private static IEnumerator PostRequest(string url, WWWForm form)
        {
            WWW postWWW = new WWW(url, form);
            yield return postWWW;
            postWWW.Dispose();
        }
    }

}
