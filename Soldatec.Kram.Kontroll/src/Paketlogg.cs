using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll;

public class Paketlogg
{
    public Paketlogg(PaketMetadatatyp metadatatyp, int maxAntalRader)
    {
        PaketMetadatatyp = metadatatyp;
        MaxAntalRader = maxAntalRader;
    }

    private PaketMetadatatyp PaketMetadatatyp { get; set; }

    /// <summary>
    /// Maxantalet rader.
    /// </summary>
    public int MaxAntalRader { get; set; } = 3;

    public int AntalFilerIMetadata { get; set; }

    /// <summary>
    /// Filer som finns i metadatat men inte i paketet (paketroten).
    /// </summary>
    public List<string> FilerIMetadataEjIMapp { get; private set; } = [];

    /// <summary>
    /// Filer som finns i i paketet men inte i metadatat.
    /// </summary>
    public List<string> FilerIMappEjIMetadata { get; private set; } = [];

    /// <summary>
    /// Filerna med felaktig storlek.
    /// </summary>
    public List<FilstorlekFel> FilstorlekFel { get; private set; } = [];

    /// <summary>
    /// Fel per checksumma
    /// </summary>
    public List<ChecksummaFel> ChecksummaFel { get; private set; } = [];

    protected int antalVarningarFörutomChecksumma { get; set; }

    public virtual int AntalFel
    {
        get
        {
            // For METS/eARD packages checksum deviations count as warnings instead of
            // errors; for other types they count as errors, warnings included.
            return PaketMetadatatyp switch
            {
                PaketMetadatatyp.MetsEardUtanAddml or PaketMetadatatyp.MetsEardMedAddml => AntalFilkontrollFel,
                _ => AntalFilkontrollFel + ChecksummaFel.Count,
            };
        }
    }

    /// <summary>
    /// Missing, extra and wrong-sized files; checksum results are counted separately.
    /// </summary>
    public int AntalFilkontrollFel { get => FilerIMappEjIMetadata.Count + FilerIMetadataEjIMapp.Count + FilstorlekFel.Count; }

    public int AntalVarningar
    {
        get
        {
            return PaketMetadatatyp switch
            {
                PaketMetadatatyp.MetsEardUtanAddml or PaketMetadatatyp.MetsEardMedAddml => antalVarningarFörutomChecksumma + ChecksummaFel.Count,
                _ => antalVarningarFörutomChecksumma,
            };
        }
    }
}

public class FilstorlekFel
{
    public FilstorlekFel(Fil fil, long verkligStorlek)
    {
        Fil = fil;
        VerkligStorlek = verkligStorlek;
    }

    public Fil Fil { get; private set; }
    public long VerkligStorlek { get; private set; }
}

public enum Avvikelsetyp
{
    Varning,
    Fel
}

public class ChecksummaFel
{
    /// <summary>
    /// Defaults to an error; a missing checksum is raised as a warning.
    /// </summary>
    public ChecksummaFel(string meddelande, Avvikelsetyp avvikelsetyp = Avvikelsetyp.Fel)
    {
        Meddelande = meddelande;
        Avvikelsetyp = avvikelsetyp;
    }

    public string Meddelande { get; private set; }

    public Avvikelsetyp Avvikelsetyp { get; private set; }
}
