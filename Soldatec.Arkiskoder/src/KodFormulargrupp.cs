/*
 * Form group identifiers held as strings rather than integers, each one naming an area of work
 * such as editing, approving, importing or lending.
 */
namespace Soldatec.Arkiskoder;

public static class KodFormulargrupp
{
    /// <summary>
    /// The values are numeric text, so they only match as strings: "1" equals Administrator, but
    /// the int 1 does not. A string sort also puts "10" before "2", so ordering by these values
    /// does not follow their numeric order.
    /// </summary>
    public const string Administrator = "1";
    public const string RedigeraArkivenhet = "2";
    public const string RedigeraAkt = "3";
    public const string RedigeraDokument = "4";
    public const string RedigeraKarta = "5";
    public const string RedigeraMikrofilm = "6";
    public const string RedigeraFil = "7";
    public const string RedigeraBildfil = "8";
    public const string RedigeraDatabarare = "9";
    public const string RedigeraFoto = "10";
    public const string RedigeraLjud = "11";
    public const string RedigeraVideo = "12";
    public const string RedigeraAuktoritet = "13";
    public const string RedigeraAuktoritetInstruktion = "14";
    public const string RedigeraAuktoritetAdress = "15";
    public const string RedigeraAuktoritetTillsyn = "16";
    public const string RedigeraTerm = "17";
    public const string GodkannaAuktoritet = "18";
    public const string GodkannaTerm = "19";
    /// <summary>
    /// Two separate groups cover a microfilm being ready and being ready for lending, with codes 20
    /// and 21.
    /// </summary>
    public const string MikrofilmKlar = "20";
    public const string MikrofilmKlarForUtlan = "21";
    public const string RedigeraArkivenhetFilmlage = "22";
    public const string RedigeraSvarLanOchForsaljning = "23";
    public const string RedigeraPlaceringsregister = "24";
    public const string RedigeraPlaceringOchOmplacering = "25";
    public const string RedigeraFjarrlan = "26";
    public const string RedigeraAccessioner = "27";
    public const string BehandlaForskarlan = "28";
    public const string BehandlaHandledarlan = "29";
    public const string SvarLanOchForsaljningSkapaOmlanKop = "30";
    public const string RedigeraExternaHanvisningar = "31";
    public const string RedigeraVard = "32";
    public const string AndraAgaregruppArkivenhet = "33";
    public const string AndraAgaregruppAuktoritet = "34";
    public const string AndraAgaregruppTopografi = "35";
    public const string AndraArkivinstitutionForArkiv = "36";
    public const string RedigeraSystemtyperArkivenhet = "37";
    public const string SvarImport = "38";
    public const string GetTiffLogg = "39";
    public const string AddmlImport = "40";
    public const string EadImport = "41";
    public const string EacImport = "42";
    public const string NadLeverans = "43";
    public const string NavAdmin = "44";
    public const string ForceraAuktoritetstyp = "45";
    /// <summary>
    /// Numbering jumps from 45 to 56 and then to 122, 126 and 139. Each value is fixed as written
    /// and cannot be derived from its position in the list.
    /// </summary>
    public const string SBLRedigering = "56";
    public const string DBHandlaggare = "122";
    public const string DBFramtagare = "126";
    public const string DBAdministration = "139";
}
