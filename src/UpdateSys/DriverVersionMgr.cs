/*
 * Holds two maps from file path to DriverVersionEntry, one read from the local version file and
 * one from the server version file, and compares them to decide which files must be downloaded.
 * Init has to run before the queries that read the server map. After a file arrives, MarkUpdated
 * copies its server entry into the local map and rewrites the whole local file, so the local file
 * records what has been fetched. Release destroys the shared instance, and the next Instance call
 * builds a fresh one that holds no data until Init runs again.
 */
using System.Collections.Generic;
using System.Text;
using Zero.Plugins.Utils;
using Zero.Plugins.Base;
using Zero.Plugins.Common;

namespace Zero.Plugins.UpdateSys
{
    public class DriverVersionMgr
    {
		public static DriverVersionMgr _instance = null;
		/// <summary>
		/// The local version file is written in ASCII, so any non-ASCII character in an entry is
		/// replaced during encoding.
		/// </summary>
		private static System.Text.Encoding _versionFileEncoding = System.Text.Encoding.ASCII;
        /// <summary>
        /// Filled from the local version file and changed only through MarkUpdated, one server
        /// entry at a time.
        /// </summary>
        private Dictionary<string, DriverVersionEntry> _localDriverVerDict;
        //key:filePath
        private Dictionary<string, DriverVersionEntry> _serverDriverVerDict;

        private DriverVersionMgr()
        { 
        }

        /// <summary>
        /// Creates the instance on first access, but its maps stay null until Init is called.
        /// </summary>
        public static DriverVersionMgr Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new DriverVersionMgr();
                }
                return _instance;
            }
        }

        public static void Release()
        {
            if (null != _instance)
            {
                _instance.Destroy();
                _instance = null;
            }
        }

        public void Init()
        {
            // Both paths pass through DriverTPHelper.GetTPPath and get FileUtils.resRoot prepended
            // inside LoadVersionsInfoFromFile; a missing file yields an empty map, not null.
            _localDriverVerDict = LoadVersionsInfoFromFile(DriverTPHelper.GetTPPath(DriverCommPaths.LocalDriverVerFilePath));
            _serverDriverVerDict = LoadVersionsInfoFromFile(DriverTPHelper.GetTPPath(DriverCommPaths.ServerDriverVerFilePath));
        }

        public void Destroy()
        {
            if (null != _localDriverVerDict)
            {
                _localDriverVerDict.Clear();
                _localDriverVerDict = null;
            }
            if (null != _serverDriverVerDict)
            {
                _serverDriverVerDict.Clear();
                _serverDriverVerDict = null;
            }
        }

        /// <summary>
        /// A path the server map lacks never needs an update. A path the server has but the local
        /// map lacks does need one, because IsTheSameVersion treats a null side as different.
        /// </summary>
        public bool IsNeedToUpdate(string filePath)
        {
            DriverVersionEntry serverVerEntry = GetServerVersionEntry(filePath);
            if (null == serverVerEntry)
            {
                return false;
            }
            DriverVersionEntry localVerEntry = GetLocalVersionEntry(filePath);
            bool bSame = IsTheSameVersion(localVerEntry, serverVerEntry);
            return !bSame;
        }

        public object GetLocalVersion(string filePath)
        {
            DriverVersionEntry entry = GetLocalVersionEntry(filePath);
            return (null != entry) ? entry.version : null;
        }

        public object GetLocalSvnVersion(string filePath)
        {
            DriverVersionEntry entry = GetLocalVersionEntry(filePath);
            // The stored svnVersion is turned into a string, so callers get text, not the raw
            // value.
            return (null != entry) ? entry.svnVersion.ToString() : null;
        }

        public object GetServerVersion(string filePath)
        {
            DriverVersionEntry entry = GetServerVersionEntry(filePath);
            return (null != entry) ? entry.version : null;
        }

        /// <summary>
        /// Checks a caller-supplied version against the server entry, without reading the local
        /// map.
        /// </summary>
        public bool IsTheSameVersionWithServer(string filePath, object fileVersion)
        {
            object serverVer = GetServerVersion(filePath);
            return DriverVersionEntry.IsTheSameVersion(fileVersion, serverVer);
        }

        /// <summary>
        /// Walks only the server map, so entries that exist only locally are ignored. Example: if
        /// two changed files have byteSize 100 and 250, the list holds two entries and
        /// byteSizeTotal is 350. Each file missing locally also logs a warning through
        /// GetLocalVersionEntry.
        /// </summary>
        public void CollectNeedToUpdateFiles(out List<DriverVersionEntry> list, out int byteSizeTotal)
        {
            list = new List<DriverVersionEntry>();
            byteSizeTotal = 0;
            foreach (var kvp in _serverDriverVerDict)
            {
                if (IsNeedToUpdateWithServerEntry(kvp.Key, kvp.Value))
                {
                    DriverVersionEntry entry = kvp.Value;
                    list.Add(entry);
                    byteSizeTotal = byteSizeTotal + entry.byteSize;
                }
            }
        }

        /// <summary>
        /// Unknown server paths are ignored. Otherwise the server entry replaces the local one and
        /// the whole local file is rewritten at once, so each call costs one full file write.
        /// </summary>
        public void MarkUpdated(string filePath)
        {
            DriverVersionEntry serverVerEntry = GetServerVersionEntry(filePath);
            if (null == serverVerEntry)
            {
                return;
            }
            _localDriverVerDict[filePath] = serverVerEntry;

            UpdateLocalVersionFile();
        }

        private DriverVersionEntry GetLocalVersionEntry(string filePath)
        {
            // Tolerates a null local map, before Init or after Destroy, by returning null with a
            // warning.
            if (_localDriverVerDict == null || !_localDriverVerDict.ContainsKey(filePath))
            {
                BaseLogger.Warning("DriverVersion(local)中不含此文件的版本：{0}", filePath);
                return null;
            }
            return _localDriverVerDict[filePath];
        }

        private DriverVersionEntry GetServerVersionEntry(string filePath)
        {
            if (!_serverDriverVerDict.ContainsKey(filePath))
            {
                BaseLogger.Warning("DriverVersion(server)中不含此文件的版本：{0}", filePath);
                return null;
            }
            return _serverDriverVerDict[filePath];
        }

        private bool IsNeedToUpdateWithServerEntry(string filePath, DriverVersionEntry serverVerEntry)
        {
            DriverVersionEntry localVerEntry = GetLocalVersionEntry(filePath);
            bool bSame = IsTheSameVersion(localVerEntry, serverVerEntry);
            return !bSame;
        }

        private bool IsTheSameVersion(DriverVersionEntry a, DriverVersionEntry b)
        {
            // If either entry is null the two count as different, which is what sends files
            // missing locally to download.
            if (null != a && null != b)
            {
                return DriverVersionEntry.IsTheSameVersion(a.version, b.version);
            }
            return false;
        }

        public Dictionary<string, DriverVersionEntry> LoadVersionsInfoFromFile(string filePath)
        {
            string finalFilePath = FileUtils.resRoot + "/" + filePath;
            Dictionary<string, DriverVersionEntry> map = new Dictionary<string, DriverVersionEntry>();
            if (FileUtils.IsFileExists(finalFilePath))
            {
                string info = FileUtils.ReadTxtFromFile(finalFilePath);
                if (!string.IsNullOrEmpty(info))
                {
                    // 去掉window下面的换行符
                    info = info.Replace('\r', ' ');
                    // Because '\r' became a space instead of being removed, each line from a CRLF
                    // file reaches StrToDriverVersionEntry with a trailing space.
                    string[] ary = info.Split('\n');
                    int len = ary.Length;
                    for (int i = 0; i < len; i++)
                    {
                        string line = ary[i];
                        if (string.IsNullOrEmpty(line))
                        {
                            continue;
                        }
                        // Lines the parser rejects return null and are skipped without logging.
                        DriverVersionEntry entry = DriverVersionEntry.StrToDriverVersionEntry(line);
                        if (null == entry)
                        {
                            continue;
                        }
                        // If a path appears twice, the later line overwrites the earlier one.
                        map[entry.filePath] = entry;
                    }
                }
            }
            return map;
        }

		/// <summary>
		/// Lines follow the dictionary's enumeration order and are joined with "\n" with no
		/// trailing newline, the separator LoadVersionsInfoFromFile splits on.
		/// </summary>
		public string GenVersionsContentByDict(Dictionary<string, DriverVersionEntry> dict)
        {
            List<string> strList = new List<string>();
			foreach (var kvp in dict)
            {
				string str = DriverVersionEntry.DriverVersionEntryToStr(kvp.Value);
                strList.Add(str);
            }
            return string.Join("\n", strList.ToArray());
        }

        private void UpdateLocalVersionFile()
        {
            string content = GenVersionsContentByDict(_localDriverVerDict);
            // Resolves the same path as the local file read in Init, so the next Init reads back
            // this content.
            FileUtils.CreateBinFile(FileUtils.resRoot + "/" + DriverTPHelper.GetTPPath(DriverCommPaths.LocalDriverVerFilePath),
                _versionFileEncoding.GetBytes(content));
        }

    }
}
