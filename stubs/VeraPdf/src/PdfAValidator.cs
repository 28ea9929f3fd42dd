// STAND-IN for the Codeuctivity veraPDF wrapper (the package is not served here, and veraPDF
// needs Java and its own install). Only the members the PDF control and the wizard's start-up
// use. It reads the files it is given: one job per file (a folder is searched, recursively with
// --recurse; without --nonpdfext only *.pdf files are taken). A file without a "%PDF-" header or
// "%%EOF" marker gives a PARSE task error, an encrypted one (/Encrypt) likewise. With
// "--flavour X" a file is compliant when the PDF/A identification in its XMP metadata
// (pdfaid:part and pdfaid:conformance, read as plain text) has part X and a conformance level at
// least X's (a > u > b); flavour 0 takes the declared one. "--off" only reads the file.
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Codeuctivity
{
    public interface IPdfAValidator
    {
        Task<Report> ValidateWithDetailedReportAsync(string pathToPdfFile, string commandLineArguments);
    }

    public class VeraPdfException : Exception
    {
        public VeraPdfException(string message)
            : base(message)
        {
        }
    }

    public class PdfAValidator : IPdfAValidator
    {
        private const string Version = "1.0 (stand-in)";
        private static readonly string[] Flavours = { "0", "1a", "1b", "2a", "2b", "2u", "3a", "3b", "3u", "4", "4e", "4f" };
        private static readonly Regex Part = new Regex(@"pdfaid:part(?:\s*=\s*[""']|\s*>)\s*(\d)");
        private static readonly Regex Conformance = new Regex(@"pdfaid:conformance(?:\s*=\s*[""']|\s*>)\s*([A-Za-z])");

        public PdfAValidator()
        {
        }

        /// <summary>The paths name a veraPDF install and Java; the stand-in starts neither.</summary>
        public PdfAValidator(string pathToVeraPdfBin, string pathToJava)
        {
        }

        public Task<Report> ValidateWithDetailedReportAsync(string pathToPdfFile, string commandLineArguments)
        {
            return Task.Run(() => Validate(pathToPdfFile, commandLineArguments));
        }

        private static Report Validate(string path, string arguments)
        {
            var args = (arguments ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var flavourAt = Array.IndexOf(args, "--flavour");
            var flavour = args.Contains("--off") ? null : flavourAt >= 0 && flavourAt + 1 < args.Length ? args[flavourAt + 1] : "0";
            if (flavour != null && !Flavours.Contains(flavour))
                throw new VeraPdfException("Unknown validation flavour '" + flavour + "'.");

            IEnumerable<string> files;
            if (Directory.Exists(path))
                files = Directory.GetFiles(path, "*", args.Contains("--recurse") ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).OrderBy(f => f, StringComparer.Ordinal);
            else if (File.Exists(path))
                files = new[] { path };
            else
                throw new VeraPdfException("File or folder '" + path + "' not found.");
            var jobs = files
                .Where(f => args.Contains("--nonpdfext") || Path.GetExtension(f).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                .Select(f => ValidateFile(Path.GetFullPath(f), flavour))
                .ToArray();

            return new Report
            {
                BuildInformation = new BuildInformation { ReleaseDetails = new[] { new ReleaseDetails { Version = Version } } },
                Jobs = new Jobs { AllJobs = jobs },
                RawOutput = string.Concat(jobs.Select(job => job.Item.Name + ", flavour " + (flavour ?? "off") + ": " +
                    (job.ValidationReport?.Statement ?? (job.TaskResult.ExceptionMessage == "" ? "read" : job.TaskResult.ExceptionMessage)) + "\n"))
            };
        }

        private static Job ValidateFile(string file, string flavour)
        {
            var job = new Job { Item = new Item { Name = file }, TaskResult = new TaskResult() };
            // Latin-1 maps every byte to one char, so the PDF syntax can be searched as text.
            var text = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file));
            if (text.IndexOf("%PDF-", 0, Math.Min(1024, text.Length), StringComparison.Ordinal) < 0 || !text.Contains("%%EOF"))
            {
                job.TaskResult.Type = "PARSE";
                job.TaskResult.ExceptionMessage = "Couldn't parse stream";
                return job;
            }
            if (text.Contains("/Encrypt"))
            {
                job.TaskResult.Type = "PARSE";
                job.TaskResult.ExceptionMessage = "File is encrypted, not read";
                return job;
            }
            if (flavour == null)
                return job;

            var part = Part.Match(text);
            var conformance = Conformance.Match(text);
            var declared = part.Success ? part.Groups[1].Value + (conformance.Success ? conformance.Groups[1].Value.ToLowerInvariant() : "") : null;
            var asked = flavour == "0" ? declared ?? "1b" : flavour;
            var compliant = declared != null && declared[0] == asked[0] &&
                (declared == asked || Level(asked) >= 0 && Level(declared) >= Level(asked));
            job.ValidationReport = new ValidationReport
            {
                IsCompliant = compliant,
                Statement = "File " + (compliant ? "is" : "is not") + " compliant with PDF/A-" + asked + "."
            };
            return job;
        }

        /// <summary>Conformance level b, u, a as 0, 1, 2; -1 for none (part 4) or e/f.</summary>
        private static int Level(string flavour) => flavour.Length == 2 ? "bua".IndexOf(flavour[1]) : -1;
    }
}
