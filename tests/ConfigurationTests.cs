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
    }
}
