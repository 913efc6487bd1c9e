namespace Zero.Plugins.UpdateSys
{
    // One line of a version file: filePath,version,svnVersion,byteSize
    public class DriverVersionEntry
    {
        public string filePath;
        public string version;
        public int svnVersion;
        public int byteSize;

        // Null for a line that can't be read. A trailing space (where a Windows line ended in \r) is ignored.
        public static DriverVersionEntry StrToDriverVersionEntry(string line)
        {
            string[] ary = line.Trim().Split(',');
            int svnVersion, byteSize;
            if (ary.Length != 4 || !int.TryParse(ary[2], out svnVersion) || !int.TryParse(ary[3], out byteSize))
            {
                return null;
            }
            DriverVersionEntry entry = new DriverVersionEntry();
            entry.filePath = ary[0];
            entry.version = ary[1];
            entry.svnVersion = svnVersion;
            entry.byteSize = byteSize;
            return entry;
        }

        public static string DriverVersionEntryToStr(DriverVersionEntry entry)
        {
            return string.Format("{0},{1},{2},{3}", entry.filePath, entry.version, entry.svnVersion, entry.byteSize);
        }

        public static bool IsTheSameVersion(object a, object b)
        {
            return null != a && null != b && a.ToString() == b.ToString();
        }
    }
}
