// A plain stand-in for the Unity engine, not the engine itself: only the members that src/ calls.
// HTTP goes out for real through HttpClient and the machine's facts are this machine's; there are
// no frames (a coroutine runs to its end at once) and no Android runtime (AndroidJava* throw).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class AssetBundle : Object
    {
        private readonly Object[] _assets;

        public AssetBundle(params Object[] assets)
        {
            _assets = assets;
        }

        public Object LoadAsset(string name)
        {
            return Array.Find(_assets, asset => asset.name == name);
        }

        public string[] GetAllAssetNames()
        {
            return Array.ConvertAll(_assets, asset => asset.name);
        }
    }

    public class MonoBehaviour : Object
    {
        public void StartCoroutine(IEnumerator routine)
        {
            // Values the routine yields, such as a nested IEnumerator, are stepped past and
            // ignored here, while Unity waits on them and returns a Coroutine.
            while (routine.MoveNext())
            {
            }
        }
    }

    public class GameObject : Object
    {
        public GameObject(string name = "New Game Object")
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            // The component is only given the object's name and is not attached to this
            // GameObject, unlike Unity, where AddComponent attaches it.
            return new T { name = name };
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        public static bool isEditor
        {
            // This stub always says true, while Unity gives false in a built player.
            get { return true; }
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                return NetworkInterface.GetIsNetworkAvailable()
                    ? NetworkReachability.ReachableViaLocalAreaNetwork
                    : NetworkReachability.NotReachable;
            }
        }

        public static string persistentDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d"); }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Environment.MachineName; }
        }

        public static string deviceModel
        {
            get { return RuntimeInformation.OSArchitecture.ToString(); }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    // Sends its request when made; a new HttpClient each time, so it takes HttpClient.DefaultProxy as it is then.
    public class WWW : IDisposable
    {
        public string url { get; private set; }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                using (HttpClient client = new HttpClient())
                using (HttpResponseMessage response = form == null
                    ? client.GetAsync(url).GetAwaiter().GetResult()
                    : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult())
                {
                    responseHeaders = new Dictionary<string, string>();
                    foreach (var header in response.Headers.Concat(response.Content.Headers))
                    {
                        responseHeaders[header.Key] = string.Join(", ", header.Value);
                    }
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className)
        {
            throw new PlatformNotSupportedException("no Android runtime here: " + className);
        }

        public void Call(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException(methodName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            throw new PlatformNotSupportedException(fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
