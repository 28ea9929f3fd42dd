/*
 * Holds the metadata of one delivered file. The setters normalise input as it arrives:
 * character-set names are canonicalised, and file name and path are kept non-null and combined
 * into derived path strings. The file's format is resolved from the package's format list, either
 * when Filformat is set or lazily on first read. If Paket is still null at that point, the lookup
 * is skipped and a later read retries only while the cached result is null. Several read-only
 * properties render the path in backslash, slash, URL-escaped or underscore form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soldatec.TextUtilities;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class Fil
{
    public string Arkivfilnamn { get; set; }

    public string FilId { get; set; }

    public string Checksumma { get; set; }

    public string ChecksummaTyp { get; set; }

    public override string ToString() => FilnamnMedSokvag;

    public string InnehallOchTidpunkt { get; set; }

    public string Kommentar { get; set; }

    public string Personregister { get; set; }

    public string Populationsbeskrivning { get; set; }

    public int? RadIExcel { get; set; }

    public string SekretessgradHosMyndigheten { get; set; }

    public long? Storlek { get; set; }

    public string UppgifternasUrsprung { get; set; }

    public string Version { get; set; }

    public DateTime DatumForSenasteUppdatering { get; set; }

    public Paket Paket { get; set; }

    public bool FilstorlekSaknas { get; set; }

    public bool FilstorlekHarFelFormat { get; set; }

    public string ArkivenhetGUID { get; set; }

    public bool IsMetadatafil { get; set; }

    /// <summary>
    /// Backing field for Teckenuppsattning. It holds the canonical spelling or the raw value.
    /// </summary>
    private string teckenuppsattning;

    /// <summary>
    /// Reads FilFormatInfo, so calling this triggers format resolution if it has not happened yet.
    /// </summary>
    public bool IsXsdXsltFil =>
        FilFormatInfo.Type == FileFormatType.Xsl || FilFormatInfo.Type == FileFormatType.Xsd;

    public string Teckenuppsattning
    {
        get { return teckenuppsattning; }

        set
        {
            // The spellings "iso 8859-1" and "iso-8859-1", in any letter case, are stored as
            // "ISO-8859-1", and any casing of "utf-8" is stored as "UTF-8". All other values,
            // including null, are stored unchanged.
            if (
                (value != null)
                && (
                    (value.Equals("iso 8859-1", StringComparison.OrdinalIgnoreCase))
                    || (value.Equals("iso-8859-1", StringComparison.OrdinalIgnoreCase))
                )
            )
            {
                teckenuppsattning = "ISO-8859-1";
            }
            else if ((value != null) && value.Equals("UTF-8", StringComparison.OrdinalIgnoreCase))
            {
                teckenuppsattning = "UTF-8";
            }
            else
            {
                teckenuppsattning = value;
            }
        }
    }

    public const string LevereradMetsFileName = "LevereradMETS.xml";
    public const string LevereradAddmlFileName = "LevereradADDML.xml";
    public const string LevereradPremisFileName = "LevereradPremis.xml";

    /// <summary>
    /// Never null, because the setter turns null into an empty string. This lets the path joins
    /// below concatenate without null checks.
    /// </summary>
    private string filnamn = "";
    public string Filnamn
    {
        get { return filnamn; }
        set
        {
            if (value == null)
            {
                filnamn = "";
            }
            else
            {
                filnamn = value;
            }

            // Both setters recompute the combined path, so the order in which name and path are
            // assigned does not matter.
            SetFilnamnMedSokvag();
        }
    }

    private string sokvag = "";
    public string Sokvag
    {
        get { return sokvag; }

        set
        {
            if (value == null)
            {
                sokvag = "";
            }
            else
            {
                sokvag = value;
            }

            SetFilnamnMedSokvag();
        }
    }

    private void SetFilnamnMedSokvag()
    {
        // A path that is empty or only whitespace counts as no path. Example: with path "a\b" and
        // name "x.txt" the result is "a\b\x.txt", and with path " " it is just "x.txt".
        if (!HarSokvag)
        {
            FilnamnMedSokvag = filnamn;
        }
        else
        {
            FilnamnMedSokvag = sokvag + "\\" + filnamn;
        }

        if (FilnamnMedSokvag != null)
        {
            FilnamnMedSokvagLowerCase = FilnamnMedSokvag.ToLower();
        }
    }

    public bool HarSokvag => !string.IsNullOrWhiteSpace(sokvag);

    //Läsbart med bakåtstreck även för UNIX
    public string FilnamnMedSokvag { get; private set; }

    /// <summary>
    /// Lower-cased copy of FilnamnMedSokvag, refreshed every time the combined path is rebuilt.
    /// </summary>
    public string FilnamnMedSokvagLowerCase { get; private set; }
    /// <summary>
    /// Unlike the other path strings, this one is not derived and keeps whatever a caller assigns.
    /// </summary>
    public string FilnamnMedTotalSokvag { get; set; }

    //Premis kräver att adressen URL encodas per del
    public string PremisFilnamnMedSokvag
    {
        get
        {
            var escapeStr = Filnamn;
            if (HarSokvag)
            {
                // Backslashes become slashes before each part is escaped. Example: path "a\b" with
                // name "d.xml" becomes "a/b/d.xml", which is then passed to UrlEscapePathParts.
                escapeStr = Sokvag.Replace('\\', '/') + '/' + Filnamn;
            }

            return StringHelper.UrlEscapePathParts(escapeStr);
        }
    }

    public string FilnamnForKortrefMedSokvag
    {
        get
        {
            if (HarSokvag)
            {
                // Every separator becomes an underscore. Example: path "a\b" with name "x.txt"
                // gives "a_b_x.txt", and a name without a path is returned unchanged.
                return (Sokvag.Replace('\\', '/') + '/' + Filnamn).Replace('/', '_');
            }
            else
            {
                return Filnamn;
            }
        }
    }

    private string filformat;

    public string Filformat
    {
        get { return filformat; }
        set
        {
            filformat = value;
            // Resolution runs immediately, so assigning Paket before Filformat lets the package
            // lookup take effect at this point.
            SetFilformatInfo();
        }
    }

    public string Speltid { get; set; }

    /// <summary>
    /// Not serialized, so after deserialization the field is null and the getter rebuilds it on
    /// first read.
    /// </summary>
    [NonSerialized]
    private FileFormat filFormatInfo;

    public FileFormat FilFormatInfo
    {
        get
        {
            if (filFormatInfo == null)
            {
                SetFilformatInfo();
            }

            return filFormatInfo;
        }
    }

    public List<PremisEvent> PremisEventList { get; internal set; } = [];

    /// <summary>
    /// The two metadata file names are compared case-sensitively. When a package is present, its
    /// lookup result replaces that choice, even with null.
    /// </summary>
    private void SetFilformatInfo()
    {
        if (Filnamn == LevereradMetsFileName)
        {
            filFormatInfo = FileFormat.XmlMetadataFile;
        }
        else if (Filnamn == LevereradAddmlFileName)
        {
            filFormatInfo = FileFormat.XmlMetadataFile;
        }

        if (Paket != null)
        {
            // The name match ignores case. A null Filformat never matches, and two package formats
            // with the same name make SingleOrDefault throw.
            filFormatInfo = Paket.Formats.Filformat.SingleOrDefault(f =>
                f.Name.Equals(Filformat, StringComparison.OrdinalIgnoreCase)
            );

            if (filFormatInfo == null)
            {
                // Only Webb2012 and Xml2012 packages fall back to the shared unknown-web format.
                // Other package types leave the result null.
                if (Paket.Typ == Pakettyp.Webb2012 || Paket.Typ == Pakettyp.Xml2012)
                {
                    filFormatInfo = FileFormat.UnknownWebbFile;
                }
            }
        }
    }
}
