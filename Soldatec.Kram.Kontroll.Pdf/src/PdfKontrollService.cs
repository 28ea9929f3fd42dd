/*
 * Checks the PDF files of a delivery package with veraPDF and collects a verdict for each file.
 * Kontrollera groups the package's PDF files by approved format and version. Each group is moved
 * into a sibling temp folder, validated there in one recursive run with arguments taken from its
 * first file, and moved back. Files that no batch report covers are then validated one at a time
 * where they lie. Each report job is matched back to its file by relative path and judged either
 * on PDF/A compliance or on plain readability, and the logs are finally sorted into the package's
 * file order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System.Xml.XPath;
using Codeuctivity;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Diagnostics.Logging;

namespace Soldatec.Kram.Kontroll.Pdf
{
    public class PdfKontrollService : IPdfKontrollService
    {
        private IPdfAValidator pdfValidator;
        /// <summary>
        /// All moves, existence checks and deletes go through this abstraction rather than through
        /// System.IO directly.
        /// </summary>
        private IFileSystem fileSystem;
        public PdfKontrollService(IPdfAValidator pdfValidator, IFileSystem fileSystem)
        {
            this.pdfValidator = pdfValidator;
            this.fileSystem = fileSystem;
        }
        /// <summary>
        /// Exceptions other than PdfKontrollException propagate to the caller, after the files of
        /// the batch being checked are moved back from the temp folder.
        /// </summary>
        public PdfKontrollLogg Kontrollera(Paket paket)
        {
            var sw = new Stopwatch();
            sw.Start();
            ArgumentNullException.ThrowIfNull(paket, nameof(paket));

            var result = new PdfKontrollLogg();
            var pdfFiler = paket.AllaFilerUtomMetadatafiler.Where(fil => fil.FilFormatInfo.Type == FileFormatType.Pdf).ToList();
            
            // The key joins the approved name and the version, e.g. "pdf/a 2B"; a null version
            // leaves a trailing space that Trim removes, giving "pdf". The grouping is lazy and is
            // only enumerated inside the try below.
            var groupedPdfFiles = pdfFiler
                .GroupBy(fil => (fil.FilFormatInfo.ApprovedName + " " + fil.Version).Trim());

            // An empty package returns an empty log before GetPdfRootPath is reached, since that
            // method calls First on the list.
            if (pdfFiler.Count == 0)
                return result;
            // The root is derived from the first PDF only, so every file is taken to share it.
            var pdfRootPath = GetPdfRootPath(pdfFiler);

            try
            {
                foreach (var pdfBatch in groupedPdfFiles)
                {
                    Batchkontrollera(pdfRootPath, pdfBatch, result);
                }
                
                // Must run after all batches, because it selects the files for which no batch
                // report produced a log.
                ValidateFilesWithWrongExtension(pdfFiler, result);
                
            }
            catch (PdfKontrollException pex)
            {
                // Expected failures end the check early and become the general error; the file
                // logs added so far are kept, and FinnsFel becomes true.
                result.GenerelltFel = pex.Message;
            }

            sw.Stop();
            Log.Information(sw.ElapsedMilliseconds.ToString());

            OrderFilloggarLikeOriginalList(result, pdfFiler);

            return result;
        }

        private void Batchkontrollera(string rootPath, IGrouping<string?, Fil> pdfBatch, PdfKontrollLogg result)
        {
            // The returned temp path stands in for the package root for this batch, both as the
            // folder veraPDF scans and as the prefix stripped from report paths.
            var tempPath = MoveFilesToTempFolder(pdfBatch, rootPath);

            Log.Information($"Validerar filer med {pdfBatch.Key} med Vera-PDF.");

            // Every file in the group shares the key's format and version, so the first file's
            // arguments fit the whole batch.
            var args = GetVeraPdfArgs(pdfBatch.First(), isSingleFile: false);

            try
            {
                // Blocking on .Result wraps failures in an AggregateException, which is why the
                // catch inspects InnerException.
                var report = pdfValidator.ValidateWithDetailedReportAsync(tempPath, args).Result;
                AddReportToPdfKontrollLogg(report, result, pdfBatch, tempPath);
            }
            catch (Exception exception)
            {
                if (exception.InnerException is VeraPdfException)
                {
                    Log.Information("Fel från VeraPDF, försöker flytta tillbaka filerna från tempkatalogen.");
                }
                // Files are moved back before the rethrow, so they return to the package even when
                // validation fails.
                MoveFilesBackFromTempFolder(pdfBatch, tempPath);

                throw;
            }
            
            MoveFilesBackFromTempFolder(pdfBatch, tempPath);
        }

        private static string GetPdfRootPath(List<Fil> allPdfFiles)
        {
            var firstPdf = allPdfFiles.First();
            // Removes the relative path, with its backslashes turned into the platform separator,
            // from the full path and trims the trailing separator: on Linux "/data/pkt/docs/a.pdf"
            // with "docs\a.pdf" gives "/data/pkt".
            return firstPdf.FilnamnMedTotalSokvag.Replace(firstPdf.FilnamnMedSokvag.Replace('\\', System.IO.Path.DirectorySeparatorChar), "").TrimEnd(System.IO.Path.DirectorySeparatorChar);
        }

        private string MoveFilesToTempFolder(IEnumerable<Fil> pdfFiles, string rootPath)
        {
            var tempPath = CreateSafeAndLocalTempPathRelativeToRoot(rootPath);
            // An existing temp folder stops the check with a PdfKontrollException instead of
            // mixing its contents into this batch.
            if (fileSystem.Directory.Exists(tempPath))
            {
                throw new PdfKontrollException("Temp-mappen '" + tempPath + "' ligger kvar, det borde den inte. Kontrollera innehållet och kopiera undan eller ta bort innan kontrollen.");
            }
            // Tracks only the files actually moved, so a failure partway through rolls back just
            // those.
            var movedPdfFiles = new List<Fil>();

            foreach (var pdfFile in pdfFiles)
            {
                // Files keep their relative paths under the temp folder, so veraPDF's recursive
                // scan sees the package's folder layout.
                var destFileName = fileSystem.Path.Combine(tempPath, pdfFile.FilnamnMedSokvag);
                fileSystem.Directory.CreateDirectory(fileSystem.Path.GetDirectoryName(destFileName)!);
                Log.Information($"Flyttar temporärt {pdfFile.FilnamnMedSokvag} till {destFileName}");
                try
                {
                    fileSystem.File.Move(pdfFile.FilnamnMedTotalSokvag, destFileName);
                    movedPdfFiles.Add(pdfFile);
                }
                catch (System.IO.IOException ex)
                {
                    Log.Error($"Fel vid flytt av fil {pdfFile.FilnamnMedTotalSokvag} kunde inte flyttas.", ex);
                    Log.Information($"Försöker flytta tillbaka filer som redan flyttats.");
                    // Rolling back also deletes the temp folder, so the existence check passes on
                    // the next run.
                    MoveFilesBackFromTempFolder(movedPdfFiles, tempPath);
                    throw new PdfKontrollException($"Kunde inte flytta filen '{pdfFile.FilnamnMedTotalSokvag}' till temp-mappen '{tempPath}'. " +
                                                   $"Filen kan vara låst av en annan process (annat program). Kontrollera detta och försök sedan igen.", ex);
                }
            }
            return tempPath;
        }

        private string CreateSafeAndLocalTempPathRelativeToRoot(string rootPath)
        {
            var rootParent = fileSystem.Directory.GetParent(rootPath)!;
            // Places the temp folder beside the root, e.g. root "/data/pkt" gives
            // "/data/tmp-pdf-validation".
            return System.IO.Path.Combine(rootParent.FullName, "tmp-pdf-validation");
        }

        private void MoveFilesBackFromTempFolder(IEnumerable<Fil> pdfFiles, string tempPath)
        {
            foreach (var filmedinfo in pdfFiles)
            {
                var sourceFileName = fileSystem.Path.Combine(tempPath, filmedinfo.FilnamnMedSokvag);
                
                Log.Information($"Flyttar tillbaka {filmedinfo.FilnamnMedSokvag} från {sourceFileName}");
                // If a move back throws, the loop stops and the temp folder is not deleted, so the
                // next run reports it as leftover.
                fileSystem.File.Move(sourceFileName, filmedinfo.FilnamnMedTotalSokvag);
            }
            // The recursive delete also removes the subfolders created for relative paths.
            fileSystem.Directory.Delete(tempPath, recursive:true);
        }

        private static void OrderFilloggarLikeOriginalList(PdfKontrollLogg result, List<Fil> pdfFiler)
        {
            // Logs arrive in batch order; sorting by each file's index in the filtered package
            // list restores the package order.
            result.Filloggar.Sort((a, b) => pdfFiler.IndexOf(a.Fil) - pdfFiler.IndexOf(b.Fil));
        }

        private static void AddReportToPdfKontrollLogg(Report report, PdfKontrollLogg result, IGrouping<string?, Fil> pdfBatch, string pdfRootPath)
        {
            // There is one job per validated file, and each must match exactly one file of the
            // batch, since Single throws on zero or several matches.
            foreach (Job job in report.Jobs.AllJobs)
            {
                // Report paths are absolute; reducing them to the relative path, written with
                // backslashes as in metadata, lets them match FilnamnMedSokvag.
                var relativeJobItemPath = job.Item.Name?.Replace(pdfRootPath, "").Trim(System.IO.Path.DirectorySeparatorChar).Replace(System.IO.Path.DirectorySeparatorChar, '\\')!;
                var pdfFile = pdfBatch.Single(f =>
                            string.Equals(f.FilnamnMedSokvag, relativeJobItemPath, StringComparison.OrdinalIgnoreCase));
                
                var logg = new PdfFilslogg
                {
                    Fil = pdfFile,
                    ValidatedAs = $"{pdfFile.FilFormatInfo.ApprovedName} {pdfFile.Version}".ToUpper().Trim()
                };
                // Only the exact lower-case name "pdf/a" is judged on compliance; any other format
                // is judged only on whether veraPDF could read the file.
                if (pdfFile.FilFormatInfo.ApprovedName == "pdf/a")
                {
                    LogPdfA(job, logg);
                }
                else
                {
                    LogRegularPdf(job, logg);
                }
                result.Filloggar.Add(logg);
            }

            // Taken from the first report that carries a version and kept for the remaining runs.
            if(string.IsNullOrEmpty(result.PdfToolVersion))
            {
                result.PdfToolVersion = report?.BuildInformation?.ReleaseDetails?.FirstOrDefault()?.Version;
            }
            // Stores one raw output per veraPDF run, keyed by the batch key, or by the relative
            // path for single-file runs.
            result.VeraPdfLoggar.Add((pdfBatch.Key, report.RawOutput));
        }

        private void ValidateFilesWithWrongExtension(List<Fil> pdfFiles, PdfKontrollLogg result)
        {
            // These are the files the batch runs gave no log for; they are checked in place,
            // without being moved.
            var filesNotValidated = pdfFiles.Except(result.Filloggar.Select(fl => fl.Fil));
            var pdfRootPath = GetPdfRootPath(pdfFiles);
            // Each group holds a single file under its relative path, so
            // AddReportToPdfKontrollLogg can reuse its batch lookup.
            var notValidatedPdfBatches = filesNotValidated.GroupBy(fil => fil.FilnamnMedSokvag);
            foreach (var fil in filesNotValidated)
            {
                var args = GetVeraPdfArgs(fil, isSingleFile: true);
                var report = pdfValidator.ValidateWithDetailedReportAsync(fil.FilnamnMedTotalSokvag, args).Result;

                var pdfBatch = notValidatedPdfBatches.Single(b => b.Key == fil.FilnamnMedSokvag);
                
                // The package root, not a temp folder, is stripped from the report path here,
                // because the file was validated where it lies.
                AddReportToPdfKontrollLogg(report, result, pdfBatch, pdfRootPath);
            }
            
        }

        private static void LogPdfA(Job job, PdfFilslogg logg)
        {
            // A job without a validation report counts as non-compliant.
            logg.IsValid = job.ValidationReport?.IsCompliant ?? false;
            LogAnyJobException(job, logg);
            // The veraPDF statement is appended after any exception text.
            logg.Message += job.ValidationReport?.Statement;
        }

        private static void LogRegularPdf(Job job, PdfFilslogg logg)
        {
            // With "--off" no profile checks run, so a file passes when the job reports neither a
            // task-result type nor an exception message.
            logg.IsValid = string.IsNullOrEmpty(job.TaskResult?.Type) && string.IsNullOrEmpty(job.TaskResult?.ExceptionMessage);
            LogAnyJobException(job, logg);
        }

        private static void LogAnyJobException(Job job, PdfFilslogg logg)
        {
            if(!string.IsNullOrEmpty(job.TaskResult?.ExceptionMessage))
            {
                // Two known parser messages are turned into readable Swedish texts; any other
                // message is appended unchanged.
                if(job.TaskResult.ExceptionMessage.Contains("Couldn't parse stream"))
                {
                    logg.Message += "Filen verkar inte vara en PDF-fil, den kunde inte läsas av veraPDF.";
                }
                else if (job.TaskResult.ExceptionMessage.Contains("encrypted"))
                {
                    logg.Message += "Filen är krypterad och kan inte läsas av veraPDF.";
                }
                else
                {
                    logg.Message += job.TaskResult.ExceptionMessage;
                }
            }
        }

        private static string GetVeraPdfArgs(Fil pdfFil, bool isSingleFile)
        {
            var filformat = pdfFil.FilFormatInfo.ApprovedName;
            // Batches point veraPDF at a folder to scan recursively; single files use
            // "--nonpdfext" so a file is processed even without a .pdf extension.
            var args = isSingleFile ? "--nonpdfext" : "--recurse";
            args += " ";
            
            if (filformat == "pdf/a")
            {
                // The version becomes the flavour, e.g. "2B" becomes "--flavour 2b"; without a
                // version, flavour 0 lets veraPDF take the one the file declares.
                args += "--flavour " + new string((pdfFil.Version ?? "0").ToLower().Where(char.IsLetterOrDigit).ToArray());
            } 
            else
            {
                args += "--off"; // kör inga kontroller, bara filösa
            }
            // E.g. a plain PDF batch gives "--recurse --off", and a PDF/A single file with no
            // version gives "--nonpdfext --flavour 0".
            return args;
        }
    }
}
