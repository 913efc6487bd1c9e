/*
 * Bridges C# and the Android activity. Outgoing calls go to UnityPlayer.currentActivity through
 * AndroidJavaObject, and public methods on this component receive messages addressed to its
 * GameObject. Init must attach the component and send the GameObject's name to native code before
 * Instance is non-null. When no Java object can be obtained, calls return empty or default values
 * and log only in the editor. Confirmation dialogs store their callbacks in a static dictionary
 * under a numeric id, which callback_showConfirm later looks up.
 */
using System;
using UnityEngine;

namespace Zero.Plugins.Utils
{
    using System.Collections.Generic;

    using Zero.Plugins.Base;

    //注意事项： 
    //1: 需java调用unity的方法，需添加注册 
    //2: 默认的接收游戏为"UnityPlayerActivity" 需使用SetDefaultCallbackGameObj修改 
    public class BaseNativeProxy : MonoBehaviour
    {
        //静态实例和Java对象 
        private static BaseNativeProxy _instance;
        /// <summary>
        /// Cached activity fetched lazily by the java getter; if it is still null, the next access
        /// tries again.
        /// </summary>
        private static AndroidJavaObject _java;

        public static BaseNativeProxy Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Calling this again adds another component and points Instance at the newest one.
        /// </summary>
        public static BaseNativeProxy Init(GameObject gameObj)
        {
            _instance = gameObj.AddComponent<BaseNativeProxy>();
            _instance.CsCallNative("setDefaultCallbackGameObj", gameObj.name);
            return _instance;
        }

        /// <summary>
        /// Logs only in the editor, so on a device a call with no Java object fails silently.
        /// </summary>
        protected void EditorLogError(string methodName, string argsJson)
        {
            if (Application.isEditor)
            {
                BaseLogger.Error("编辑器下无法调用 " + methodName + "\n" + argsJson);
            }
        }

        protected void EditorLogError(string funname, params object[] args)
        {
            if (Application.isEditor)
            {
                BaseLogger.Error("编辑器下无法调用 " + funname);
                foreach (var item in args)
                {
                    BaseLogger.Error("    par: " + item.ToString());
                }
            }
        }

        /// <summary>
        /// On failure the exception is logged and null is returned, so every later access repeats
        /// the attempt and the log.
        /// </summary>
        protected static AndroidJavaObject java
        {
            get
            {
                if (_java == null)
                {
                    try
                    {
                        AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                        _java = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                    }
                    catch (Exception e)
                    {
                        BaseLogger.Error("new AndroidJavaClass failed ({0})", e.Message);
                        _java = null;
                    }
                }
                return _java;
            }
        }

        /// <summary>
        /// Routes a call through the single Java method "callByJson" with the method name and JSON
        /// text, and returns an empty string when no Java object exists.
        /// </summary>
        public string CommonCallNative(string methodName, string argsJson)
        {
            if (java != null)
            {
                return java.Call<string>("callByJson", methodName, argsJson);
            }
            else
            {
                EditorLogError(methodName, argsJson);
                return string.Empty;
            }
        }

        /// <summary>
        /// Without a Java object this returns default(ReturnType), so string callers such as
        /// ApmSystem's GetOSVersion receive null.
        /// </summary>
        public ReturnType CsCallNative<ReturnType>(string funname, params object[] args)
        {
            if (java != null)
            {
                return java.Call<ReturnType>(funname, args);
            }
            else
            {
                EditorLogError(funname, args);
                return default(ReturnType);
            }
        }

        public void CsCallNative(string funname, params object[] args)
        {
            if (java != null)
            {
                java.Call(funname, args);
            }
            else
            {
                EditorLogError(funname, args);
            }
        }
        public delegate void showConfirmCallback();

        /// <summary>
        /// Incremented before use, so the first dialog gets id 1; it is static and shared by every
        /// instance.
        /// </summary>
        protected static ulong _showConfirmCallbackId = 0;

        /// <summary>
        /// Maps a dialog id to its (ok, cancel) pair. Entries are removed only when
        /// callback_showConfirm receives their id, so a dialog that is never answered keeps its
        /// entry.
        /// </summary>
        protected static Dictionary<ulong, KeyValuePair<showConfirmCallback, showConfirmCallback>>
            _showConfirmCallbackDict = new Dictionary<ulong, KeyValuePair<showConfirmCallback, showConfirmCallback>>();

        public void showConfirm(string title, string msg, string okLabel, string cancelLabel,
            showConfirmCallback okCallback, showConfirmCallback cancelCallback = null)
        {
            _showConfirmCallbackId++;
            _showConfirmCallbackDict.Add(_showConfirmCallbackId, new KeyValuePair<showConfirmCallback, showConfirmCallback>(okCallback, cancelCallback));
            // The id goes last as a string; callback_showConfirm expects it back on the first line
            // of its data.
            CsCallNative("showConfirm", title, msg, okLabel, cancelLabel, _showConfirmCallbackId.ToString());
        }

        /// <summary>
        /// Expects "&lt;id&gt;\n&lt;result&gt;". For example, "3\n1" runs dialog 3's ok callback
        /// and "3\n0" runs its cancel callback, if one exists. An unknown id is ignored without
        /// logging.
        /// </summary>
        public void callback_showConfirm(string data)
        {
			BaseLogger.Warning("***** callback_showConfirm data: {0}", data);
            if (!string.IsNullOrEmpty(data))
            {
                string[] ary = data.Split('\n');
                if (ary.Length >= 2)
                {
					BaseLogger.Warning("***** ary[0]:{0}, ary[1]:{1}", ary[0], ary[1]);
                    ulong callbackID = 0;
                    try
                    {
                        callbackID = ulong.Parse(ary[0]);
                        BaseLogger.Warning("***** callbackID: {0}", callbackID);
                    }
                    catch (Exception e)
                    {
                        BaseLogger.Error("callback_showConfirm {0} format is error ({1})", data, e.Message);
                        return;
                    }
                    KeyValuePair<showConfirmCallback, showConfirmCallback> kvp;
                    if (_showConfirmCallbackDict.TryGetValue(callbackID, out kvp))
                    {
                        // The entry is removed before the callback runs, so a repeated message for
                        // the same id does nothing, even if the callback throws.
                        _showConfirmCallbackDict.Remove(callbackID);
                        // Only the exact text "1" means confirmed; anything else, including "1"
                        // followed by a space, counts as cancel.
                        bool isConfirmed = ary[1].Equals("1");
                        try
                        {
                            if (isConfirmed) 
                            {
								BaseLogger.Warning("***** isConfirmed");
                                // The ok callback has no null check; a null one throws inside the
                                // try block and is logged like any other callback error.
                                kvp.Key.Invoke(); 
                            }
                            else 
                            {
								BaseLogger.Warning("***** cancel");
                                if (kvp.Value != null)
                                    kvp.Value.Invoke(); 
                            }
                        }
                        catch (Exception e)
                        {
                            BaseLogger.Error("callback_showConfirm callback({0}) error ({1})", isConfirmed, e.Message);
                        }
                    }
                }
                else
                {
                    BaseLogger.Error("callback_showConfirm {0} format is error", data);
                }
            }
            else
            {
                BaseLogger.Error("callback_showConfirm data is null or empty");
            }
        }

        /// <summary>
        /// These three forward a string to BaseLogger at the matching level.
        /// </summary>
        public void ZLoggerInfo(string str)
        {
            BaseLogger.Info(str);
        }

        public void ZLoggerWarning(string str)
        {
            BaseLogger.Warning(str);
        }

        public void ZLoggerError(string str)
        {
            BaseLogger.Error(str);
        }

        //格式 server_id^uid^code^code_msg
        public void CallApmSystem(string str)
        {
            // Fewer than four parts or a non-numeric id or code throws, which is caught and
            // logged, and nothing is sent. Example: "1^abc^200^ok" sends server 1, uid "abc", code
            // 200, message "ok". A '^' inside the message cuts it at that point.
            try
            {
                //分割
                string[] result = str.Split('^');
                int server_id = int.Parse(result[0]);
                string uid = result[1];
                int code = int.Parse(result[2]);
                string code_msg = result[3];

                ApmSystem.Send(server_id, uid, code, code_msg);
            }
            catch (Exception e)
            {
                BaseLogger.Warning("BaseNativeProxy调用ApmSystem失败 str({0}) error({1})", str, e.Message);
            }
        }

        public void exit()
        {
            // Skipped in the editor, so the Exit button of a confirm dialog does nothing there.
            if (!Application.isEditor)
            {
                CsCallNative("exit");
            }
        }
    }
}
