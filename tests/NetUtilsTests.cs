/*
 * Checks NetUtils address resolution: literal addresses are parsed, unresolvable names give null,
 * and the async form calls back before returning for a literal and later for a name.
 */
using System.Net;
using System.Threading;
using Xunit;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Tests
{
    public class NetUtilsTests
    {
        [Fact]
        public void ResolveAddressKeepsLiteralsAndGivesNullForUnknownNames()
        {
            Assert.Equal(IPAddress.Parse("::1"), NetUtils.ResolveAddress("::1"));
            // Names under .invalid are reserved never to resolve.
            Assert.Null(NetUtils.ResolveAddress("no-such-host.invalid"));

            IPAddress literal = null;
            NetUtils.ResolveAddressAsync("127.0.0.1", ip => literal = ip);
            // No wait is needed here, so a literal's callback runs before ResolveAddressAsync
            // returns.
            Assert.Equal(IPAddress.Loopback, literal);

            using ManualResetEventSlim done = new ManualResetEventSlim();
            // Starting from IPAddress.Any means a null result proves that the callback ran.
            IPAddress unknown = IPAddress.Any;
            NetUtils.ResolveAddressAsync("no-such-host.invalid", ip => { unknown = ip; done.Set(); });
            Assert.True(done.Wait(10000));
            Assert.Null(unknown);
        }
    }
}
