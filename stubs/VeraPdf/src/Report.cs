// STAND-IN for the report model of the Codeuctivity veraPDF wrapper (see PdfAValidator.cs):
// only the member chains the PDF control reads.
namespace Codeuctivity
{
    public class Report
    {
        public BuildInformation BuildInformation { get; set; }

        public Jobs Jobs { get; set; }

        /// <summary>One line per file: its path, the flavour asked and the result.</summary>
        public string RawOutput { get; set; }
    }

    public class BuildInformation
    {
        public ReleaseDetails[] ReleaseDetails { get; set; }
    }

    public class ReleaseDetails
    {
        public string Version { get; set; }
    }

    public class Jobs
    {
        public Job[] AllJobs { get; set; }
    }

    public class Job
    {
        public Item Item { get; set; }

        /// <summary>Null when no PDF/A validation ran (checks off, or the file could not be read).</summary>
        public ValidationReport ValidationReport { get; set; }

        public TaskResult TaskResult { get; set; }
    }

    public class Item
    {
        /// <summary>Absolute path of the checked file.</summary>
        public string Name { get; set; }
    }

    public class ValidationReport
    {
        public string Statement { get; set; }

        public bool IsCompliant { get; set; }
    }

    public class TaskResult
    {
        /// <summary>Empty when the file was read; "PARSE" when it could not be.</summary>
        public string Type { get; set; } = "";

        public string ExceptionMessage { get; set; } = "";
    }
}
