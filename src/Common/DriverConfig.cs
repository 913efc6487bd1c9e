namespace Zero.Plugins.Common
{
    public static class DriverConfig
    {
        public class UrlList
        {
            public string baseUrl = string.Empty;
            // "mainUrl|backupUrl", or empty when there is no backup
            public string useBackup = string.Empty;

            // Switches baseUrl to the other of the two urls in useBackup.
            public void SetBackupState()
            {
                string[] ary = useBackup.Split('|');
                baseUrl = (baseUrl == ary[1]) ? ary[0] : ary[1];
            }
        }

        public static UrlList urlList = new UrlList();
    }
}
