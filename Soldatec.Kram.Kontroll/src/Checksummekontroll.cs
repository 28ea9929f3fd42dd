/*
 * Checks files listed in package metadata against MD5 digests computed from disk, and computes
 * such digests for callers. Each listed file is resolved under the input root and then reported as
 * missing, as having no checksum (a warning), or as mismatching. Every outcome is appended to the
 * caller's list.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Soldatec.Kram.Kontroll;

public interface IChecksummekontroll
{
    string GenereraChecksumma(string filnamn);
    bool KontrolleraChecksummor(IEnumerable<Fil> filer, string inputPath, List<ChecksummaFel> errors);
}

public class Checksummekontroll : IChecksummekontroll
{
    private readonly IFileSystem fileSystem;
    public Checksummekontroll(IFileSystem fileSystem)
    {
        this.fileSystem = fileSystem;
    }

    public bool KontrolleraChecksummor(IEnumerable<Fil> filer, string inputPath, List<ChecksummaFel> errors)
    {
        ArgumentNullException.ThrowIfNull(filer);
        ArgumentNullException.ThrowIfNull(errors);

        // Metadata paths are relative, so a separator is appended before concatenating. An empty
        // inputPath makes Last() throw.
        if (inputPath.Last() != Path.DirectorySeparatorChar)
        {
            inputPath += Path.DirectorySeparatorChar;
        }

        foreach (Fil file in filer)
        {
            // Metadata paths use backslashes, which become the platform separator before they are
            // joined to the root.
            string fullPath = inputPath + file.FilnamnMedSokvag.Replace('\\', Path.DirectorySeparatorChar);
            if (!fileSystem.File.Exists(fullPath))
            {
                errors.Add(new ChecksummaFel($"{file.FilnamnMedSokvag} finns inte på disk."));
            }
            else if (string.IsNullOrWhiteSpace(file.Checksumma))
            {
                errors.Add(new ChecksummaFel($"{file.FilnamnMedSokvag} har ingen checksumma angiven.", Avvikelsetyp.Varning));
            }
            else
            {
                string checksummaPåDisk = GenereraChecksumma(fullPath);
                // Generated digests are lowercase hex, so the comparison ignores case to accept
                // uppercase metadata values.
                if (!checksummaPåDisk.Equals(file.Checksumma, StringComparison.OrdinalIgnoreCase))
                {
                    errors.Add(new ChecksummaFel($"{file.FilnamnMedSokvag} har checksumma {checksummaPåDisk} men enligt METS ska det vara {file.Checksumma.ToLower()}."));
                }
            }
        }
        // The result counts the whole list, so entries the caller added before this call also make
        // it false.
        return errors.Count == 0;
    }

    public string GenereraChecksumma(string filnamn)
    {
        StringBuilder sb = new();
        using var md5 = MD5.Create();
        using var stream = fileSystem.File.OpenRead(filnamn);
        byte[] hash = md5.ComputeHash(stream);
        foreach (byte b in hash)
        {
            // The "x2" format gives two lowercase hex digits per byte, so MD5's 16 bytes become 32
            // characters.
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }

    public static string Checksummatyp { get; private set; } = "MD5";
}
