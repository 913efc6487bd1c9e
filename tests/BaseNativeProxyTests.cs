/*
 * Checks the bookkeeping of confirm-dialog callbacks that the native side answers, and the
 * caret-separated APM call that reaches the proxy from the native side.
 */
using System.Collections.Specialized;
using UnityEngine;
using Xunit;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Tests
{
    // Reads the id that showConfirm hands to the Android side, as Java gets it.
    class ConfirmIds : BaseNativeProxy
    {
        /// <summary>
        /// Subclassing the proxy gives access to its static id field.
        /// </summary>
        public static string Last => _showConfirmCallbackId.ToString();
    }

    public class BaseNativeProxyTests
    {
        [Fact]
        public void ConfirmAnswerRunsItsCallbackOnce()
        {
            BaseNativeProxy proxy = BaseNativeProxy.Init(new GameObject("Driver"));
            int ok = 0, cancel = 0;

            proxy.showConfirm("title", "msg", "ok", "cancel", () => ok++, () => cancel++);
            string first = ConfirmIds.Last;
            proxy.showConfirm("title", "msg", "ok", "cancel", () => ok++, () => cancel++);
            string second = ConfirmIds.Last;

            // A reply with an unknown id, an id without an answer part, or an empty string runs no
            // callback.
            proxy.callback_showConfirm("x\n1");
            proxy.callback_showConfirm(first);
            proxy.callback_showConfirm("");
            Assert.Equal((0, 0), (ok, cancel));

            // A reply is the id, a newline, then 1 for ok or 0 for cancel; once an id has been
            // answered, later replies to it do nothing, so the totals are one ok and one cancel.
            proxy.callback_showConfirm(first + "\n1");
            proxy.callback_showConfirm(first + "\n1");
            proxy.callback_showConfirm(second + "\n0");
            proxy.callback_showConfirm(second + "\n1");
            Assert.Equal((1, 1), (ok, cancel));
        }

        [Fact]
        public void CallApmSystemPostsTheValues()
        {
            BaseNativeProxy proxy = BaseNativeProxy.Init(new GameObject("Driver"));
            using Loopback apm = Loopback.AsProxy();

            // The four ^-separated values become server id, uid, code and message, and braces in
            // the message reach the form unchanged.
            proxy.CallApmSystem("3^uid5^1005^dll {failed}");

            NameValueCollection form = ApmSystemTests.Form(apm.Next());
            Assert.Equal(("3", "uid5", "1005", "dll {failed}"), (form["server_id"], form["uid"], form["code"], form["code_msg"]));
        }
    }
}
