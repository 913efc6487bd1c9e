/*
 * Checks that ApmSystem posts its values as a URL-encoded form to its fixed APM address, captured
 * by a loopback server acting as the HTTP proxy. It also checks how download and MD5 failures get
 * the CDN address put in front of their message.
 */
using System.Collections.Specialized;
using System.Web;
using UnityEngine;
using Xunit;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Tests
{
    public class ApmSystemTests
    {
        internal static NameValueCollection Form(string request)
        {
            // The request target is the absolute URL because requests sent through a proxy carry
            // the whole address.
            Assert.StartsWith("POST http://apm.example/api/apm/APM_APP_ID\n", request);
            // The body starts after the first newline and is parsed as a query string, so "+" and
            // %-escapes come back decoded.
            return HttpUtility.ParseQueryString(request.Substring(request.IndexOf('\n') + 1));
        }

        [Fact]
        public void SendPostsItsFields()
        {
            BaseNativeProxy.Init(new GameObject("Driver"));
            using Loopback apm = Loopback.AsProxy();
            ApmSystem.gameVersion = "1.2.3";

            ApmSystem.Send(7, "uid9", 1234, "a message");

            NameValueCollection form = Form(apm.Next());
            Assert.Equal("7", form["server_id"]);
            Assert.Equal("uid9", form["uid"]);
            Assert.Equal("1234", form["code"]);
            Assert.Equal("a message", form["code_msg"]);
            Assert.Equal("1.2.3", form["game_version"]);
            Assert.Equal("android", form["device"]);
            Assert.Equal("", form["os_version"]);
        }

        [Fact]
        public void DownloadFailureNamesTheCdnIp()
        {
            BaseNativeProxy.Init(new GameObject("Driver"));
            using Loopback apm = Loopback.AsProxy();
            // Statics outlive each test, so any address held from an earlier test is cleared
            // first.
            ApmSystem.ResetCDNIP();

            ApmSystem.Send(LogRespondData.RES_DOWNLOAD_FAILED, "url=http://127.0.0.1:8080/a.ab error=404");
            Assert.Equal("ip=127.0.0.1 url=http://127.0.0.1:8080/a.ab error=404", Form(apm.Next())["code_msg"]);

            // the address is kept until ResetCDNIP
            ApmSystem.Send(LogRespondData.RES_MD5CHECK_FAILED, "filePath=a.ab");
            Assert.Equal("ip=127.0.0.1 filePath=a.ab", Form(apm.Next())["code_msg"]);

            // A DLL load failure gets no ip prefix even though an address is still held.
            ApmSystem.Send(LogRespondData.DLL_LOAD_FAILED, "url=http://127.0.0.1/x.dll");
            Assert.Equal("url=http://127.0.0.1/x.dll", Form(apm.Next())["code_msg"]);
        }
    }
}
