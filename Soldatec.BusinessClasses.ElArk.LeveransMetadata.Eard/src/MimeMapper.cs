/*
 * Loads a tab-separated extension-to-MIME table from mimetyper.csv next to the executable once at
 * construction, then resolves a Fil's type: text/plain for Xml or Text format info, otherwise a
 * lowercase extension lookup, otherwise application/octet-stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard
{
    public class MimeMapper : IMimeMapper
    {
        /// <summary>
        /// Uses the default case-sensitive comparer, so keys in the file must be lowercase and
        /// include the leading dot to match lookups.
        /// </summary>
        private Dictionary<string, string> mimeMap = new Dictionary<string, string>();

        public MimeMapper()
        {
            string basepath = AppDomain.CurrentDomain.BaseDirectory;         // executable folder
            string path = Path.Combine(basepath, "mimetyper.csv");

            using (StreamReader sr = new StreamReader(path))
            {
                while (!sr.EndOfStream)
                {
                    // Each line needs at least two tab-separated fields; a repeated extension
                    // makes Add throw.
                    string[] parts = sr.ReadLine().Split('\t');
                    string extension = parts[0];
                    string mimetype = parts[1];
                    mimeMap.Add(extension, mimetype);
                }
            }
        }

        public string GetMimeType(Fil fil)
        {
            if (fil.FilFormatInfo != null)
            {
                if (fil.FilFormatInfo.Type == FileFormatType.Xml || fil.FilFormatInfo.Type == FileFormatType.Text)
                {
                    return "text/plain";
                }
            }

            // For example, "Report.PDF" gives ".pdf"; a null Filnamn gives null.
            string extension = Path.GetExtension(fil.Filnamn)?.ToLower();
            if (extension != null && mimeMap.TryGetValue(extension, out string mimetype))
            {
                return mimetype;
            }
            return "application/octet-stream";
        }
    }
}
