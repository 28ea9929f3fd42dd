/*
 * Defines event type codes, a lookup that turns an event name into its code, and three arrays that
 * group which codes apply at package level and at file level. The arrays and the lookup both draw
 * on the same constants, so renumbering a constant changes all of them together.
 */
namespace Soldatec.Arkiskoder;

public static class KodEventtyp
{
    public const string TableName = "tbl_kod_eventtyp";

    /// <summary>
    /// Matches the exact text, case-sensitively, for example "EBCDICkonvertering" gives 105. Any
    /// other string, including one that differs only in case or spacing, and null too, falls to the
    /// default and gives 0, which no constant here uses.
    /// </summary>
    public static int GetEvent(string handelse)
    {
        switch (handelse)
        {
            case "Inläsning av ADDML_PREMIS-metadata":
                return KodEventtyp.InlasningAddmlPremisMetadata;
            case "Posttypsuppdelning":
                return KodEventtyp.Posttypsuppdelning;
            case "Uppdelning av repeterande grupper":
                return KodEventtyp.UppdelningRepeterandeGrupper;
            case "Uppackning av packat fält":
                return KodEventtyp.UppackningPackatFalt;
            case "Tjänsteanteckningar":
                return KodEventtyp.Tjansteanteckningar;
            case "EBCDICkonvertering":
                return KodEventtyp.EBCDICkonvertering;
            case "Generering av checksumma":
                return KodEventtyp.GenereringChecksumma;
            case "Blankning av Filler-fält":
                return KodEventtyp.BlankningAvFillerFalt;
            default:
                return 0;
        }
    }

    #region All SIP events

    public const int InlasningAddmlPremisMetadata = 2;
    /// <summary>
    /// Codes 3 to 7 have no text case in GetEvent, so they cannot be produced from a name.
    /// </summary>
    public const int InlasningOppnaPasiktsljudsReferenser = 3;
    public const int InlasningOppnaPasiktsvideoReferenser = 4;
    public const int InlasningJpgReferenser = 5;
    public const int InlasningSkyddadePasiktsljudsReferenser = 6;
    public const int InlasningSkyddadePasiktsvideoReferenser = 7;

    public const int Posttypsuppdelning = 101;
    public const int UppdelningRepeterandeGrupper = 102;
    public const int UppackningPackatFalt = 103;
    public const int Tjansteanteckningar = 104;
    public const int EBCDICkonvertering = 105;
    public const int GenereringChecksumma = 106;
    public const int BlankningAvFillerFalt = 107;

    public const int StorageMediumDeactivated = 2300;

    public const int SipCreated = 4000;
    public const int SipCreationError = 4005;
    public const int ESSArchError = 4010;
    public const int AipArchived = 4020;

    public const int BatchMigrated = 4100;
    #endregion

    /// <summary>
    /// Events allowed on a package as a whole: codes 2 and 104.
    /// </summary>
    public static readonly int[] TillatnaPaketEventtyper =
    {
        KodEventtyp.InlasningAddmlPremisMetadata,
        KodEventtyp.Tjansteanteckningar,
    };

    /// <summary>
    /// Events allowed on a file: the six codes 101 to 103 and 105 to 107, while 104 is in the
    /// package list instead.
    /// </summary>
    public static readonly int[] TillatnaFilEventtyper =
    {
        KodEventtyp.Posttypsuppdelning,
        KodEventtyp.UppdelningRepeterandeGrupper,
        KodEventtyp.UppackningPackatFalt,
        KodEventtyp.EBCDICkonvertering,
        KodEventtyp.GenereringChecksumma,
        KodEventtyp.BlankningAvFillerFalt,
    };

    /// <summary>
    /// The file list without checksum generation (106), leaving the five codes 101 to 103, 105 and
    /// 107.
    /// </summary>
    public static readonly int[] FilKonverteringEventtyper =
    {
        KodEventtyp.Posttypsuppdelning,
        KodEventtyp.UppdelningRepeterandeGrupper,
        KodEventtyp.UppackningPackatFalt,
        KodEventtyp.EBCDICkonvertering,
        KodEventtyp.BlankningAvFillerFalt,
    };
}
