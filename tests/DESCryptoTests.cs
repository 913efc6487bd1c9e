/*
 * Checks that DES with the key from GetResNumber gives back the original bytes and changes them
 * when encrypting, and that GetIndexNumber gives a different key.
 */
using System.Text;
using Xunit;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Tests
{
    public class DESCryptoTests
    {
        [Fact]
        public void DecryptWithTheNativeKeyGivesTheBytesBack()
        {
            byte[] key = DESCrypto.GetResNumber();
            byte[] plain = Encoding.UTF8.GetBytes("asset bundle bytes");

            byte[] encrypted = DESCrypto.Encrypt(plain, key);

            Assert.NotEqual(plain, encrypted);
            Assert.Equal(plain, DESCrypto.Decrypt(encrypted, key));
            Assert.NotEqual(key, DESCrypto.GetIndexNumber());
        }
    }
}
