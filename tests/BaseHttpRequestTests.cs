/*
 * Checks that BaseHttpRequest's Get and Post reach a loopback server with their path and query
 * intact.
 */
using UnityEngine;
using Xunit;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Tests
{
    public class BaseHttpRequestTests
    {
        [Fact]
        public void GetAndPostReachTheServer()
        {
            using Loopback server = new Loopback();
            BaseHttpRequest.Get(server.Url + "version?v=1");
            Assert.Equal("GET /version?v=1\n", server.Next());

            WWWForm form = new WWWForm();
            form.AddField("name", "a b");
            form.AddField("count", 3);
            BaseHttpRequest.Post(server.Url + "report", form);
            // The form goes out URL-encoded in the order added, so "a b" arrives as "a+b" and the
            // int as "3".
            Assert.Equal("POST /report\nname=a+b&count=3", server.Next());
        }
    }
}
