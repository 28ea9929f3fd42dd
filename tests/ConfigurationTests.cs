using Soldatec.Configuration;
using Xunit;

namespace Kontroll.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void ReaderGivesValuesDefaultsAndThrowsOnMissingKey()
        {
            Assert.Equal("hej", Reader.GetString("TestSettings", "Text"));
            Assert.Equal(42, Reader.SafeConfigNumber("TestSettings", "Number", 1));
            Assert.True(Reader.SafeConfigBoolean("TestSettings", "Flag", false));
            Assert.Equal(7, Reader.SafeConfigNumber("TestSettings", "Saknas", 7));
            Assert.Equal("x", Reader.SafeConfigString("Saknas", "Text", "x"));
            Assert.Throws<ApplicationException>(() => Reader.GetString("TestSettings", "Saknas"));
        }

        [Fact]
        public void SafeRelativeFileNameIsBesideTheAssembly()
        {
            string dir = Path.GetDirectoryName(typeof(Reader).Assembly.Location);
            Assert.Equal(Path.Combine(dir, "hej"), Reader.SafeRelativeFileName("TestSettings", "Text", "x.xlt"));
            Assert.Equal(Path.Combine(dir, "x.xlt"), Reader.SafeRelativeFileName("TestSettings", "Saknas", "x.xlt"));
        }
    }
}
