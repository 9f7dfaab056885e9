using Xunit;

namespace ImeDecrypt.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void DesRoundTrip()
        {
            Assert.Equal("abc", DesCrypto.DecryptDES(DesCrypto.EncryptDES("abc", "12345678"), "12345678"));
        }
    }
}
