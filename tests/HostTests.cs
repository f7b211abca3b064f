using System.IO;
using Xunit;

namespace SiegeCastles.Tests
{
    public class HostTests
    {
        [Fact]
        public void HostStarts()
        {
            string data = Path.Combine(Path.GetTempPath(), "sc-test-" + Path.GetRandomFileName());
            Assert.Equal(0, SiegeCastles.Host.Program.Main(new[] { "--data", data, "--frames", "1" }));
        }
    }
}
