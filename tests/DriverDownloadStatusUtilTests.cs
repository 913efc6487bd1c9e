/*
 * Drives DriverDownloadStatusUtil's failure handling. With a backup url, the first failure
 * switches baseUrl and retries at once; the next failure switches back and shows a confirm dialog,
 * whose ok answer retries. Without a backup, the confirm comes straight away. APM reports are
 * captured through the loopback proxy.
 */
using UnityEngine;
using Xunit;
using Zero.Plugins.Common;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Tests
{
    public class DriverDownloadStatusUtilTests
    {
        /// <summary>
        /// Resets the shared statics (urls, CDN address and download state) that earlier tests may
        /// have changed, then sets the failure config.
        /// </summary>
        static BaseNativeProxy Start(string baseUrl, string useBackup)
        {
            BaseNativeProxy proxy = BaseNativeProxy.Init(new GameObject("Driver"));
            DriverConfig.urlList.baseUrl = baseUrl;
            DriverConfig.urlList.useBackup = useBackup;
            ApmSystem.ResetCDNIP();
            DriverDownloadStatusUtil.OnDownLoadSuccess();
            DriverDownloadStatusUtil.SetDownloadConfigData(
                new DriverDownloadStatusUtil.DownLoadTypeData(1, 2001, 2002, "DownloadFailed", "download failed: {0}"));
            return proxy;
        }

        [Fact]
        public void FailureSwitchesToTheBackupThenConfirms()
        {
            BaseNativeProxy proxy = Start("http://cdn.example/", "http://cdn.example/|http://cdn-bak.example/");
            using Loopback apm = Loopback.AsProxy();
            int retries = 0;

            DriverDownloadStatusUtil.OnDownLoadFailed(() => retries++, null, "a.ab");
            Assert.Equal(1, retries);
            Assert.Equal("http://cdn-bak.example/", DriverConfig.urlList.baseUrl);
            // The first failure posts two reports: one whose message is "filePath=a.ab", then one
            // with code 1016.
            Assert.Equal("filePath=a.ab", ApmSystemTests.Form(apm.Next())["code_msg"]);
            Assert.Equal("1016", ApmSystemTests.Form(apm.Next())["code"]);

            string before = ConfirmIds.Last;
            DriverDownloadStatusUtil.OnDownLoadFailed(() => retries++, null, "a.ab");
            Assert.Equal(1, retries);
            // The second failure toggles baseUrl back to the main url, because SetBackupState
            // swaps between the two halves of useBackup, and shows a new confirm instead of
            // retrying.
            Assert.Equal("http://cdn.example/", DriverConfig.urlList.baseUrl);
            Assert.NotEqual(before, ConfirmIds.Last);

            // Answering ok to the newest confirm runs the retry action.
            proxy.callback_showConfirm(ConfirmIds.Last + "\n1");
            Assert.Equal(2, retries);
        }

        [Fact]
        public void FailureWithoutBackupConfirmsAtOnce()
        {
            BaseNativeProxy proxy = Start("http://cdn.example/", "");
            using Loopback apm = Loopback.AsProxy();
            int retries = 0;

            string before = ConfirmIds.Last;
            DriverDownloadStatusUtil.OnDownLoadFailed(() => retries++, null, "a.ab");
            // Without a backup nothing is retried until the confirm is answered with ok.
            Assert.Equal(0, retries);
            Assert.NotEqual(before, ConfirmIds.Last);
            Assert.Equal("http://cdn.example/", DriverConfig.urlList.baseUrl);

            proxy.callback_showConfirm(ConfirmIds.Last + "\n1");
            Assert.Equal(1, retries);
        }
    }
}
