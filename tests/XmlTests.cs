/*
 * Exercises an XML load-and-validate library and two trace listeners through xUnit facts. Doc
 * builds each test document in memory: it wraps a body in a root element in the urn:test:enkel
 * namespace and, unless told otherwise, points xsi:schemaLocation at the schema beside the test
 * binaries. The file-based tests work in fresh temp directories. The relative-path test switches
 * the process current directory and restores it afterwards. The logging test adds a listener to
 * the global Trace.Listeners collection and removes it in a finally block, so later tests get no
 * extra output.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using Soldatec.Diagnostics.Logging;
using Soldatec.Xml;
using Xunit;

namespace Kontroll.Tests
{
    public class XmlTests
    {
        /// <summary>
        /// Resolved from the application base directory rather than the current directory, so the
        /// path stays valid while a test has changed the current directory.
        /// </summary>
        static readonly string Schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Xml", "enkel.xsd");

        static Stream Doc(string body, bool withLocation = true, string encoding = "UTF-8")
        {
            // The schemaLocation value is a namespace followed by an absolute file URI, so the
            // schema is found wherever the process runs; with withLocation false the document
            // names no schema at all.
            string loc = withLocation ? $" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:test:enkel {new Uri(Schema).AbsoluteUri}\"" : "";
            // The prolog's declared encoding and the byte encoding come from the same argument, so
            // the two always agree.
            return new MemoryStream(Encoding.GetEncoding(encoding).GetBytes($"<?xml version=\"1.0\" encoding=\"{encoding}\"?><rot xmlns=\"urn:test:enkel\"{loc}>{body}</rot>"));
        }

        [Fact]
        public void LoadAndValidateReadsValidDocumentAndReportsInvalidOne()
        {
            var parser = new XmlParser();
            // Loading a valid document is expected to record no errors.
            XmlDocument doc = parser.LoadAndValidate(Doc("<namn>Kalle</namn><antal>3</antal>"));
            Assert.Empty(parser.XmlErrors);
            // XPath 1.0 does not match unprefixed names against a default namespace, so the
            // lookups need a prefix bound to the document's namespace.
            parser.NamespaceManager = new XmlNamespaceManager(doc.NameTable);
            parser.NamespaceManager.AddNamespace("t", "urn:test:enkel");
            Assert.Equal("Kalle", parser.GetString(doc.DocumentElement, "t:namn"));
            Assert.Equal(3, parser.GetInt(doc.DocumentElement, "t:antal"));
            // Passing false for a missing element is expected to return null without recording an
            // error, while the default call below records exactly one.
            Assert.Null(parser.GetString(doc.DocumentElement, "t:saknas", false));
            Assert.Empty(parser.XmlErrors);
            parser.GetString(doc.DocumentElement, "t:saknas");
            Assert.Single(parser.XmlErrors);

            var invalid = new XmlParser();
            // A non-numeric count is expected to produce a single error that carries a row
            // position.
            invalid.LoadAndValidate(Doc("<namn>Kalle</namn><antal>tre</antal>"));
            Assert.Single(invalid.XmlErrors);
            Assert.StartsWith("Rad 1", invalid.XmlErrors[0]);

            var noSchema = new XmlParser();
            // With no schemaLocation, valid content is still expected to yield an error, because
            // no schema can be found.
            noSchema.LoadAndValidate(Doc("<namn>Kalle</namn><antal>1</antal>", false));
            Assert.StartsWith("Filen kunde inte valideras", noSchema.XmlErrors[0]);

            var cleaned = new XmlParser();
            // Latin-1 bytes with a non-ASCII character, loaded with the third argument true, are
            // expected to give no errors and to read back unchanged.
            XmlDocument latin1 = cleaned.LoadAndValidate(Doc("<namn>Kålle</namn><antal>1</antal>", true, "ISO-8859-1"), null, true);
            Assert.Empty(cleaned.XmlErrors);
            Assert.Equal("Kålle", latin1.DocumentElement.FirstChild.InnerText);
        }

        [Fact]
        public void XmlValidatorCountsErrorsAndKeepsTheFirst()
        {
            // Validate returns true when errors were found. ErrorCount is expected to count both
            // problems, while FirstErrors keeps only as many as MaxNoOfErrors allows, here one.
            var validator = new XmlValidator { MaxNoOfErrors = 1 };
            Assert.True(validator.Validate(Doc("<namn>a</namn><antal>x</antal><extra/>", false), Schema));
            Assert.Equal(2, validator.ErrorCount);
            Assert.Single(validator.FirstErrors);

            var ok = new XmlValidator();
            // A clean run returns false; naming an encoding that differs from the document's UTF-8
            // prolog is expected to count as exactly one error.
            Assert.False(ok.ValidateWithoutSchemaName(Doc("<namn>a</namn><antal>1</antal>"), "UTF-8"));
            var wrongEncoding = new XmlValidator();
            Assert.True(wrongEncoding.ValidateWithoutSchemaName(Doc("<namn>a</namn><antal>1</antal>"), "ISO-8859-1"));
            Assert.Equal(1, wrongEncoding.ErrorCount);
        }

        [Fact]
        public void XmlValidatorOpensARelativeFileNameAndFindsItsSchemaBesideIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "xmlval" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "d"));
            File.Copy(Schema, Path.Combine(dir, "d", "enkel.xsd"));
            // The schemaLocation is the bare name enkel.xsd, so it has to resolve against the XML
            // file's own folder d, not the current directory.
            File.WriteAllText(Path.Combine(dir, "d", "s.xml"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><rot xmlns=\"urn:test:enkel\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:test:enkel enkel.xsd\"><namn>a</namn><antal>1</antal></rot>");
            File.WriteAllText(Path.Combine(dir, "d", "t.dtd"), "<!ELEMENT rot (#PCDATA)>");
            File.WriteAllText(Path.Combine(dir, "d", "t.xml"), "<!DOCTYPE rot SYSTEM \"t.dtd\"><rot>a</rot>");
            string old = Directory.GetCurrentDirectory();
            // The current directory is process-wide state, so the finally block restores it even
            // if an assertion fails.
            Directory.SetCurrentDirectory(dir);
            try
            {
                Assert.Equal(0, XmlValidator.ValidateWithoutSchemaName(Path.Combine("d", "s.xml"), "UTF-8").ErrorCount);
                Assert.Equal(0, XmlValidator.ValidateWithoutDtdName(Path.Combine("d", "t.xml")).ErrorCount);
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
            }
        }

        [Fact]
        public void InsertEmptyElementAfterPutsTheElementBesideANestedReference()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<rot><a><b/><c/></a></rot>");
            // b is nested inside a, so the inserted elements have to go into a, not the root.
            XmlNode b = doc.DocumentElement.FirstChild.FirstChild;
            b.InsertEmptyElementAfter("ny");
            b.InsertEmptyElementAfter("ns", "p", "urn:p");
            // Each insert goes directly after b, so the later insert ends up before the earlier
            // one, and the namespaced element carries its own prefix declaration.
            Assert.Equal("<rot><a><b /><p:ns xmlns:p=\"urn:p\" /><ny /><c /></a></rot>", doc.OuterXml);
        }

        [Fact]
        public void FileTraceListenerWritesTheDaysTraceFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "trace" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // An Information-level filter lets both the information and the error message through.
            var listener = new FileTraceListener(Path.Combine(dir, "trace.log")) { Filter = new EventTypeFilter(SourceLevels.Information) };
            Trace.Listeners.Add(listener);
            try
            {
                Log.Information("startad");
                Log.Error("fel", new ApplicationException("orsak"));
                Log.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                listener.Close();
            }
            string file = Directory.GetFiles(dir).Single();
            // The given name trace.log is expected to become a name with today's date and the
            // machine name inserted before the extension.
            Assert.Equal($"trace-{DateTime.Today:yyyyMMdd}-{Environment.MachineName}.log", Path.GetFileName(file));
            string text = File.ReadAllText(file);
            Assert.Contains("startad", text);
            Assert.Contains("ERR: fel System.ApplicationException: orsak", text);
            Assert.Contains("orsak", text);
            // A file name without an extension is expected to be rejected when the listener is
            // constructed.
            Assert.Throws<ApplicationException>(() => new FileTraceListener(Path.Combine(dir, "utanpunkt")));
        }

        [Fact]
        public void ListenersWithoutAFilterTraceEveryMessage()
        {
            string dir = Path.Combine(Path.GetTempPath(), "trace" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // With no filter set, both event types are expected in the file, each with its level
            // prefix.
            var fil = new FileTraceListener(Path.Combine(dir, "trace.log"));
            fil.TraceEvent(new TraceEventCache(), "test", TraceEventType.Information, 0, "utan filter");
            fil.TraceEvent(new TraceEventCache(), "test", TraceEventType.Error, 0, "fel", new ApplicationException("orsak"));
            fil.Close();
            string text = File.ReadAllText(Directory.GetFiles(dir).Single());
            Assert.Contains("INF: utan filter", text);
            Assert.Contains("ERR: fel System.ApplicationException: orsak", text);

            // No mail server runs here, so sending may fail, but only in the send itself.
            var mejl = new MailTraceListener("kontroll@example.com");
            foreach (Action traceEvent in new Action[] {
                () => mejl.TraceEvent(new TraceEventCache(), "test", TraceEventType.Error, 0, "fel"),
                () => mejl.TraceEvent(new TraceEventCache(), "test", TraceEventType.Error, 0, "fel", new ApplicationException("orsak")) })
            {
                // Each overload runs on its own, so an exception in one cannot hide the result of
                // the other; any exception other than SmtpException fails the test and shows its
                // text.
                var fel = Record.Exception(traceEvent);
                Assert.True(fel is null or System.Net.Mail.SmtpException, fel?.ToString());
            }
        }
    }
}
