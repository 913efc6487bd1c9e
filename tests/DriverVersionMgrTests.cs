/*
 * Checks DriverVersionMgr against a fresh temporary root that holds a local and a server version
 * file. It checks which files need updating and their total size, the per-file version lookups,
 * and that MarkUpdated persists the server entries into the local file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zero.Plugins.UpdateSys;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Tests
{
    public class DriverVersionMgrTests
    {
        /// <summary>
        /// Lines end in \r\n, and the server file ends with a line that cannot be parsed, so both
        /// must be tolerated. Release followed by Init makes the singleton read the new folder.
        /// </summary>
        static string NewResRoot()
        {
            FileUtils.resRoot = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(FileUtils.resRoot, "android"));
            File.WriteAllText(Path.Combine(FileUtils.resRoot, "android/DriverVersion_local.txt"),
                "changed.ab,1.0,10,100\r\nsame.ab,2.0,20,200\r\nlocalonly.ab,1.0,1,1\r\n");
            File.WriteAllText(Path.Combine(FileUtils.resRoot, "android/DriverVersion_server.txt"),
                "changed.ab,1.1,11,150\r\nsame.ab,2.0,20,200\r\nnew.ab,1.0,5,50\r\nnot a version line\r\n");
            DriverVersionMgr.Release();
            DriverVersionMgr.Instance.Init();
            return FileUtils.resRoot;
        }

        [Fact]
        public void CollectedFilesAreCurrentOnceMarkedUpdated()
        {
            string resRoot = NewResRoot();
            DriverVersionMgr.Instance.CollectNeedToUpdateFiles(out List<DriverVersionEntry> list, out int byteSizeTotal);
            // changed.ab has a newer server entry and new.ab exists only on the server, so these
            // two are listed. Their server sizes give 150 + 50 = 200. same.ab matches, and
            // localonly.ab has no server entry.
            Assert.Equal(new[] { "changed.ab", "new.ab" }, list.Select(entry => entry.filePath).OrderBy(path => path));
            Assert.Equal(200, byteSizeTotal);

            foreach (DriverVersionEntry entry in list)
            {
                DriverVersionMgr.Instance.MarkUpdated(entry.filePath);
            }
            // Rereading from disk shows that the marks were written into the local file, not just
            // kept in memory.
            DriverVersionMgr.Release();
            DriverVersionMgr.Instance.Init();
            DriverVersionMgr.Instance.CollectNeedToUpdateFiles(out list, out byteSizeTotal);
            Assert.Empty(list);
            Assert.Equal("1.1", DriverVersionMgr.Instance.GetLocalVersion("changed.ab"));
            Assert.Contains("new.ab,1.0,5,50", File.ReadAllText(Path.Combine(resRoot, "android/DriverVersion_local.txt")));
        }

        [Fact]
        public void VersionsAreComparedWithTheServer()
        {
            NewResRoot();
            DriverVersionMgr mgr = DriverVersionMgr.Instance;
            Assert.True(mgr.IsNeedToUpdate("changed.ab"));
            Assert.False(mgr.IsNeedToUpdate("same.ab"));
            // A file missing from the server never needs updating.
            Assert.False(mgr.IsNeedToUpdate("localonly.ab"));
            Assert.True(mgr.IsNeedToUpdate("new.ab"));

            Assert.Equal("1.0", mgr.GetLocalVersion("changed.ab"));
            Assert.Equal("1.1", mgr.GetServerVersion("changed.ab"));
            // The svn number comes back as a string.
            Assert.Equal("10", mgr.GetLocalSvnVersion("changed.ab"));
            Assert.Null(mgr.GetLocalVersion("new.ab"));
            Assert.True(mgr.IsTheSameVersionWithServer("changed.ab", "1.1"));
            Assert.False(mgr.IsTheSameVersionWithServer("changed.ab", "1.0"));
            // A null version never matches.
            Assert.False(mgr.IsTheSameVersionWithServer("localonly.ab", null));
        }
    }
}
