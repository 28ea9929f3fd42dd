using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using System.IO.Abstractions;
using System.Linq;

namespace Soldatec.Kram.Kontroll;

public interface IGrundkontroll
{
    Paketlogg KontrolleraMappOchFiler(Paket paket, GrundkontrollInput input);
    Paketlogg Paketlogg { get; set; }
}

public class Grundkontroll : Baskontroll, IGrundkontroll
{
    private readonly IFileSystem fileSystem;
    private readonly IChecksummekontroll checksummekontroll;
    private string fullInputPath;
    public Grundkontroll(IFileSystem fileSystem, IChecksummekontroll checksummekontroll)
    {
        this.fileSystem = fileSystem;
        this.checksummekontroll = checksummekontroll;
    }

    public Paketlogg Paketlogg { get; set; }

    private string FullInputPath
    {
        get
        {
            return fullInputPath;
        }
        set
        {
            fullInputPath = value;
            if (fullInputPath != null)
            {
                if (!fullInputPath.Trim().EndsWith(Path.DirectorySeparatorChar))
                {
                    fullInputPath += Path.DirectorySeparatorChar;
                }
            }
        }
    }

    public override bool FinnsFel => Paketlogg.AntalFel > 0;

    public Paketlogg KontrolleraMappOchFiler(Paket paket, GrundkontrollInput input)
    {
        ArgumentNullException.ThrowIfNull(paket);
        Paket = paket;
        // An existing Paketlogg is reused, so results from earlier calls accumulate in it.
        if (Paketlogg == null)
        {
            Paketlogg = new Paketlogg(paket.Metadatatyp, Globals.MaxAntalLoggRader);
        }
        Paketlogg.AntalFilerIMetadata = paket.AllaFiler.Count;

        var directory = fileSystem.DirectoryInfo.New(input.RootPath);
        // Set before the existence check so the exception message shows the full path with its
        // trailing separator.
        FullInputPath = directory.FullName;

        if (!directory.Exists)
        {
            throw new DirectoryNotFoundException("Kan inte hitta den angivna mappen: " + FullInputPath);
        }

        // Collected once; the listing is expensive on deep trees or network drives.
        IFileInfo[] rootfileInfos = directory.GetFiles("*", SearchOption.AllDirectories);

        // Read-only flags are cleared on disk before any comparison.
        MakeFilesWritable(rootfileInfos);

        var sokvagNamnPaFilerIMetadata = paket.AllaFiler.Select(mf => mf.FilnamnMedSokvag).ToList();
        // Relative paths are cut from the full name by the root length, which relies on
        // FullInputPath ending in a separator, and written with backslashes as in metadata.
        var sokvagNamnPaFilerIDisk = rootfileInfos.Where(fi => !SkallFilenIgnoreras(fi, input.FilesToIgnore)).Select(fi => RelativSokvag(fi)).ToList();

        // Ordinal, case-sensitive comparison, so paths differing only in case count as both
        // missing and extra.
        Paketlogg.FilerIMetadataEjIMapp.AddRange(sokvagNamnPaFilerIMetadata.Except(sokvagNamnPaFilerIDisk, StringComparer.Ordinal).OrderBy((string fn) => fn));
        Paketlogg.FilerIMappEjIMetadata.AddRange(sokvagNamnPaFilerIDisk.Except(sokvagNamnPaFilerIMetadata, StringComparer.Ordinal).OrderBy((string fn) => fn));

        //// Alla filer som finns i metadatafilerna men som det aldrig bildats någon CachedFileInfo för ska ignoreras av de kommande kontroller som ska göras.
        //// Det gäller alltså de filer som finns med i metadatat men inte i paketet.
        input.FilesToIgnore.AddRange(Paketlogg.FilerIMappEjIMetadata.Concat(Paketlogg.FilerIMetadataEjIMapp));
        //// Alla filinformationer i paketet som inte ska ignoreras sparas i en cache för att inte behöva hämtas igen vilket kan vara ett dyrt med IO-anrop, tex om det är många katalager eller en nätverksenhet.
        var cachadeFiler = rootfileInfos.Where(fi => !SkallFilenIgnoreras(fi, input.FilesToIgnore)).Select(fi => new CachedFileInfo() { Name = fi.Name, LocalPathAndName = RelativSokvag(fi), LastWriteTime = fi.LastWriteTimeUtc, Length = fi.Length }).OrderBy(cfi => cfi.LocalPathAndNameLowerCase).ToArray();

        for (int i = 0; i < cachadeFiler.Length; i++)
        {
            var cfi = cachadeFiler[i];

            // Case-insensitive match; after the ignore step every cached file is expected to have
            // a metadata entry.
            var fil = paket.AllaFiler.Find(x => x.FilnamnMedSokvagLowerCase == cfi.LocalPathAndNameLowerCase);
            GrundkontrolleraFilOchUppdateraMetadata(fil, cfi);
        }

        // Must follow the loop because file sizes are taken from the updated metadata.
        SättBrytpunktFörProgressBar(Paket.SammanlagdFlatfilsstorlek);

        // Checksums are generated only for a package with no file errors and no metadata errors,
        // since every metadata file then has a resolved full path.
        if (input.ShouldGenerateChecksums && Paketlogg.AntalFel == 0 && !input.HasMetadataErrors)
        {
            GenereraChecksummor(paket);
        }
        return Paketlogg;
    }

    private static void MakeFilesWritable(IFileInfo[] fileInfos)
    {
        foreach (var fileInfo in fileInfos.Where(f => f.IsReadOnly))
        {
            fileInfo.IsReadOnly = false;
        }
    }

    /// <summary>
    /// Tar fram korrekt filnamn med fullständig sökväg eftersom alla filer i PaketMetadata har sökväg relativt till root vilken inte skickas med som en parameter till klassen.
    /// </summary>
    /// <param name="fil"></param>
    /// <param name="cfi"></param>
    private void GrundkontrolleraFilOchUppdateraMetadata(Fil fil, CachedFileInfo cfi)
    {
        fil.Filnamn = cfi.Name;
        fil.FilnamnMedTotalSokvag = FullInputPath + cfi.LocalPathAndName.Replace('\\', Path.DirectorySeparatorChar);
        fil.DatumForSenasteUppdatering = cfi.LastWriteTime;

        // Test av om storlek stämmer.
        if (fil.Storlek != null)
        {
            // A size is compared only when the metadata gives one.
            if (fil.Storlek != cfi.Length)
            {
                Paketlogg.FilstorlekFel.Add(new FilstorlekFel(fil, cfi.Length));
            }
        }
    }

    private void GenereraChecksummor(Paket paket)
    {
        foreach (var fil in paket.AllaFiler)
        {
            // Checksums already in the metadata are kept; only empty ones are computed.
            if (string.IsNullOrWhiteSpace(fil.Checksumma))
            {
                fil.Checksumma = checksummekontroll.GenereraChecksumma(fil.FilnamnMedTotalSokvag);
                fil.ChecksummaTyp = Checksummekontroll.Checksummatyp;
            }
        }
    }

    private string RelativSokvag(IFileInfo fi) => fi.FullName[FullInputPath.Length..].Replace(Path.DirectorySeparatorChar, '\\');

    private bool SkallFilenIgnoreras(IFileInfo fi, IEnumerable<string> filesToIgnore)
    {
        foreach (var fti in filesToIgnore)
        {
            // Case-insensitive, unlike the ordinal difference lists above.
            if (RelativSokvag(fi).Equals(fti, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }
}

/// <summary>
/// Alla filer som finns i root har kollas upp och/eller cachats så att deras informationer (storlek, skrivtidpunkt etc.) finns uppdaterad färdig för senare kontroller.
/// </summary>
public class CachedFileInfo
{
    internal string Name;

    private string localPathAndName;
    internal string LocalPathAndName
    {
        get
        {
            return localPathAndName;
        }
        set
        {
            localPathAndName = value;
            LocalPathAndNameLowerCase = value.ToLower();
            // LocalPathLowerCase stays null for files directly in the root.
            if (LocalPathAndNameLowerCase.Contains('\\'))
            {
                LocalPathLowerCase = LocalPathAndNameLowerCase[..LocalPathAndNameLowerCase.LastIndexOf('\\')];
            }
        }
    }
    internal string LocalPathAndNameLowerCase;
    internal string LocalPathLowerCase;
    internal long Length;
    internal DateTime LastWriteTime;

    public override string ToString()
    {
        return LocalPathAndName;
    }
}
