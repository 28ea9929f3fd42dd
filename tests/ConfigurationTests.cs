/*
 * Checks Reader against the TestSettings section of the test config: present values, defaults and
 * a missing key. Also checks that KeyValueMapping reads key/value pairs from a temporary XML file.
 */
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
            // A missing key and a missing section both give the default, while GetString throws
            // ApplicationException for a missing key.
            Assert.Equal(7, Reader.SafeConfigNumber("TestSettings", "Saknas", 7));
            Assert.Equal("x", Reader.SafeConfigString("Saknas", "Text", "x"));
            Assert.Throws<ApplicationException>(() => Reader.GetString("TestSettings", "Saknas"));
        }

        [Fact]
        public void KeyValueMappingReadsAFileWithComments()
        {
            string fil = Path.GetTempFileName();
            // The XML comment must be skipped, leaving only the two add entries in file order.
            File.WriteAllText(fil, "<mappning><!-- koder --><add key=\"a\" value=\"1\" /><add key=\"b\" value=\"2\" /></mappning>");
            Assert.Equal(new[] { "a=1", "b=2" }, KeyValueMapping.CreateFromFile(fil).Select(p => p.Key + "=" + p.Value));
            File.Delete(fil);
        }
    }
}
