/*
 * Reports coded events as an HTTP form POST to a fixed endpoint, adding device, OS, network and
 * game-version details from Unity's SystemInfo and from native calls through BaseNativeProxy. The
 * short Send overload puts the resolved CDN address in front of the message for download,
 * MD5-check and version errors, and caches that address in cdnIP until ResetCDNIP clears it.
 * Sending goes through BaseHttpRequest, so no response or error reaches the caller.
 */
using System;
using UnityEngine;
using Zero.Plugins.Base;

namespace Zero.Plugins.Utils
{
    public static class ApmSystem
    {
        private const string URL = "http://apm.example/api/apm/APM_APP_ID";
        private static string cdnIP = string.Empty;

        /// <summary>
        /// Sent as game_version in every report and stays at this placeholder until a caller
        /// assigns it.
        /// </summary>
        public static string gameVersion = "<unknown>";

        /// <summary>
        /// GetOSVersion and GetMno call through BaseNativeProxy.Instance, so BaseNativeProxy.Init
        /// must have run first or this throws a NullReferenceException.
        /// </summary>
        public static void Send(int server_id, string uid, int code, string code_msg)
        {
            string did = SystemInfo.deviceUniqueIdentifier;
            string device = GetDevice();
            string device_name = SystemInfo.deviceModel;
            string game_version = gameVersion;
            string os = SystemInfo.operatingSystem;
            string os_version = GetOSVersion();
            string Mno = GetMno();
            string Nm = GetNetWorkType();

            WWWForm form = new WWWForm();
            form.AddField("server_id", server_id);			//unique_game_id
            form.AddField("uid", uid);
            form.AddField("log_time", (int)GetLogTime());
            form.AddField("code", code);
            form.AddField("code_msg", code_msg);
            form.AddField("did", did);
            form.AddField("device", device);
            form.AddField("device_name", device_name);
            form.AddField("game_version", game_version);
            form.AddField("os", os);
            form.AddField("os_version", os_version);
            form.AddField("Mno", Mno);
            form.AddField("Nm", Nm);
            BaseHttpRequest.Post(URL, form);
        }

        public static void ResetCDNIP()
        {
            cdnIP = string.Empty;
        }

        /// <summary>
        /// Sends server_id 0 and uid "0". For the three resource error codes, code_msg is scanned
        /// for a URL host, which is resolved and added as "ip=&lt;address&gt; ". If resolution
        /// returns null, cdnIP stays empty and the message starts with "ip= ", so the next such
        /// error tries to resolve again.
        /// </summary>
        public static void Send(int code, string code_msg)
		{
            if (code == LogRespondData.RES_DOWNLOAD_FAILED ||
                code == LogRespondData.RES_MD5CHECK_FAILED ||
                code == LogRespondData.RES_VERSION_ERROR)
            {
                if (string.IsNullOrEmpty(cdnIP))
                {
                    string ipAddress = GetUrlAddress(code_msg);
                    if (!string.IsNullOrEmpty(ipAddress))
                    {
                        System.Net.IPAddress ip = NetUtils.ResolveAddress(ipAddress);
                        string ipStr = string.Empty;
                        if (null != ip)
                        {
                            ipStr = ip.ToString();
                        }
                        cdnIP = ipStr;
						string finalMsg = string.Format("ip={0} {1}", cdnIP, code_msg);
                        Send(0, "0", code, finalMsg);
                    }
                    else
                    {
                        // No host could be pulled from the message, so it is sent unchanged.
                        Send(0, "0", code, code_msg);
                    }
                }
                else
                {
					// Reuses the cached address without resolving again; the host in this code_msg
					// is not checked against it.
					string finalMsg = string.Format("ip={0} {1}", cdnIP, code_msg);
                    Send(0, "0", code, finalMsg);
                }
            }
            else
            {
                Send(0, "0", code, code_msg);
            }
		}

        private static string GetUrlAddress(string url)
        {
            string str = string.Empty;
			int p = 0;
			//先从://开始解析
			int offset = url.IndexOf("://");
			if (offset > 0)
			{
				offset = offset + "://".Length;
				p = url.IndexOf("/", offset);
				int leng = url.Length - offset;
				if (p > 0)
				{
					leng = p - offset;
				}
                str = url.Substring(offset, leng);
                //再找端口
                p = str.LastIndexOf(":");
                if (p > 0)
                {
                    str = str.Substring(0, p);
                }
            }
            return str;
        }

		/// <summary>
		/// Any carrier data connection is reported as "3G" whatever its actual generation.
		/// </summary>
		public static string GetNetWorkType()
		{
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                return "WIFI";
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                return "3G";
            }
            else
            {
                return "NONE";
            }
        }

        private static long GetLogTime()
        { 
            // Whole seconds since the Unix epoch in UTC; Send casts this to int before adding it
            // to the form.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds); 
        }

        private static string GetDevice()
        {
            // Fixed value, whatever the running platform.
            return "android";
        }

        private static string GetOSVersion()
        {
            return BaseNativeProxy.Instance.CsCallNative<string>("getOSVersion");
        }

        private static string GetMno()
        {
            return BaseNativeProxy.Instance.CsCallNative<string>("getMno");
        }

        /// <summary>
        /// Builds "key:value, " for each header and keeps the final separator. It returns an empty
        /// string for a null request or null headers, and an enumeration exception becomes the
        /// returned text instead of being thrown.
        /// </summary>
        public static string GetRespHeaderInfo(WWW www)
        {
            string str = string.Empty;
            if (null != www)
            {
                var headers = www.responseHeaders;
                if (null != headers)
                {
                    try
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        var it = headers.GetEnumerator();
                        while (it.MoveNext())
                        {
                            var kvp = it.Current;
                            sb.Append(kvp.Key);
                            sb.Append(":");
                            sb.Append(kvp.Value);
                            sb.Append(", ");
                        }
                        str = sb.ToString();
                    }
                    catch (Exception e)
                    {
                        str = BaseLogger.LoggerStringFormat("[ApmSystem] Headers op error ({0})", e.Message);
                    }
                }
            }
            return str;
        }
    }
}
