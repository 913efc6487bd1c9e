/*
 * Prefixes paths with the target platform's folder, and maps UI text keys to fixed Chinese
 * strings, falling back to the key itself.
 */
using System.Collections.Generic;

namespace Zero.Plugins.Common
{
    public static class DriverTPHelper
    {
        // The target platform's folder: the platform that ApmSystem reports.
        private const string TPFolder = "android/";

        private static readonly Dictionary<string, string> _i18nDict = new Dictionary<string, string>
        {
            { "Prompt", "提示" },
            { "Retry", "重试" },
            { "Exit", "退出" },
            { "DownloadFailed", "下载失败" },
        };

        public static string GetTPPath(string path)
        {
            // No separator is added, so GetTPPath("DriverVersion_local.txt") gives
            // "android/DriverVersion_local.txt".
            return TPFolder + path;
        }

        public static string I18NGetContent(string key)
        {
            string content;
            // An unknown key such as "Cancel" comes back unchanged rather than null, while a null
            // key makes TryGetValue throw.
            return _i18nDict.TryGetValue(key, out content) ? content : key;
        }
    }
}
