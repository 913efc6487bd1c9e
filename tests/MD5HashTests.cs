/*
 * Checks MD5Hash on string, byte-array and stream input against the digest of "abc". It also
 * checks that Verify accepts the digest in upper case and rejects different text or an altered
 * digest.
 */
using System.IO;
using System.Text;
using Xunit;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Tests
{
    public class MD5HashTests
    {
        const string AbcHash = "900150983cd24fb0d6963f7d28e17f72";

        [Fact]
        public void DigestsAndVerifies()
        {
            byte[] abc = Encoding.ASCII.GetBytes("abc");
            Assert.Equal(AbcHash, MD5Hash.Get("abc", Encoding.ASCII));
            Assert.Equal(AbcHash, MD5Hash.Get(abc));
            Assert.Equal(AbcHash, MD5Hash.Get(new MemoryStream(abc)));

            Assert.True(MD5Hash.Verify("abc", AbcHash.ToUpperInvariant()));
            Assert.True(MD5Hash.Verify(abc, AbcHash));
            Assert.True(MD5Hash.Verify(new MemoryStream(abc), AbcHash));
            Assert.False(MD5Hash.Verify("abd", AbcHash));
            // Turning each '0' into '1' changes the digest while keeping its length and hex form.
            Assert.False(MD5Hash.Verify(abc, AbcHash.Replace('0', '1')));
        }
    }
}
