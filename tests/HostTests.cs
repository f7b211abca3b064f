using Xunit;

namespace SiegeCastles.Tests
{
    public class HostTests
    {
        [Fact]
        public void HostStarts()
        {
            Assert.Equal(0, SiegeCastles.Host.Program.Main(new string[0]));
        }
    }
}
