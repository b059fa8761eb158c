using Service.Google;
using Xunit;

namespace Program.Tests
{
    public class ServiceGoogleTests
    {
        [Fact]
        public void ByteBufferWritesBigEndianValues()
        {
            byte[] bytes = ByteBuffer.allocate(32).put(0x7F).putInt(1).putULong(2UL).putFloat(1f).array();
            Assert.Equal(new byte[] { 0x7F, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 2, 0x3F, 0x80, 0, 0 }, bytes);
        }
    }
}
