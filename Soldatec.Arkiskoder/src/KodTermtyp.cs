namespace Soldatec.Arkiskoder;

public static class KodTermtyp
{
    public const string TableName = "tbl_term_typ";

    #region Topografi

    /// <summary>
    /// Landet
    /// </summary>
    public const int TopografiLand = 1;

    /// <summary>
    /// Läns- och regionhovtyp
    /// </summary>
    public const int TopografiLan = 2;

    /// <summary>
    /// Fögderi-, staddomsaga-, stadsnämnds- och magistratyp
    /// </summary>
    public const int TopografiFogderiStad = 3;

    /// <summary>
    /// Sockenkyrko- och församlingstyp
    /// </summary>
    public const int TopografiSockenForsamling = 4;

    /// <summary>
    /// Kommun-, stads- och köpingstyp
    /// </summary>
    public const int TopografiKommunStadKoping = 5;

    /// <summary>
    /// Stiftstyp
    /// </summary>
    public const int TopografiStift = 6;

    /// <summary>
    /// Kontrakt- och klovertyp
    /// </summary>
    public const int TopografiKontrakt = 7;

    /// <summary>
    /// Pastoratstyp
    /// </summary>
    public const int TopografiPastorat = 8;

    /// <summary>
    /// Hovrätt- och kammarrättstyp
    /// </summary>
    public const int TopografiHovratt = 9;

    /// <summary>
    /// Domsaga-, rådhusrätt- och magistrat(jud)typ
    /// </summary>
    public const int TopografiDomsagaRadhustratt = 10;

    /// <summary>
    /// Härad-, stads- och skeppslagstyp
    /// </summary>
    public const int TopografiHaradStadSkeppslag = 11;

    /// <summary>
    /// Tingsrätt- och rådhusrättstyp
    /// </summary>
    public const int TopografiTingsratt = 12;

    /// <summary>
    /// Militärindelningstyp
    /// </summary>
    public const int TopografiMilitarIndelning = 13;

    /// <summary>
    /// Ortnamnstyp
    /// </summary>
    public const int TopografiOrtnamn = 14;

    /// <summary>
    /// Landskapstyp.
    /// 1953-12-31 samt 1967-01-01-2007-12-31 i Sverige samt för innevarande år i DK, FI och NO (historisk landsdel)
    /// I Skåne, Blekinge och Halland:  1966-12-31
    /// I Jämtland:                     1970-12-31
    /// I Härjedalen:                   1972-12-31
    /// </summary>
    public const int TopografiLandskap = 23;

    /// <summary>
    /// Folklandstyp.
    /// 1953-12-31
    /// </summary>
    public const int TopografiFolkland = 24;

    /// <summary>
    /// Bebyggelseenhetstyp
    /// </summary>
    public const int TopografiBebyggelseenhet = 25;

    /// <summary>
    /// Sockendel/Skatetyp
    /// Gäller också Sockendelstyp
    /// </summary>
    public const int TopografiSockendelSkate = 26;

    /// <summary>
    /// Gap after 14: codes 15 to 21 belong to the non-topographic term types further down, and
    /// topography goes on at 23.
    /// </summary>
    public const int Inskrivningsmyndighet2001_2008 = 27;

    /// <summary>
    /// Inskrivningsmyndigheten under kontoret i Ljungskile 1971-01-01 - 2001-12-31
    /// </summary>
    public const int Inskrivningsmyndighet1971_2001 = 28;

    /// <summary>
    /// Gammal typ (Arkis 1) för ämnesordet Topografi
    /// Avser endast äldre data
    /// </summary>
    public const int TopografiAmnesordTopografiArkis1 = 901;

    /// <summary>
    /// All topografitermer
    /// </summary>
    public const int TopografiAllaTopografityper = 999;

    /// <summary>
    /// Giltig för auktoritetstyperna 13-20, 29, 31, 50, 51, 52, 90, 91, 95, 98 och 99
    /// </summary>
    public const int KategoriTerm = 15;

    /// <summary>
    /// Giltig för auktoritetstyperna 21 och 24
    /// </summary>
    public const int AmnesordSakordTerm = 16;

    /// <summary>
    /// Giltig för auktoritetstyperna 20 och 21
    /// </summary>
    public const int HandlingstypTerm = 17;

    /// <summary>
    /// Giltig för auktoritetstyperna från 13-21, 24, 29, 31 och 90
    /// </summary>
    public const int VerksamhetTerm = 18;

    /// <summary>
    /// Svensk ämnesordslista 2003
    /// </summary>
    public const int SvenskaAmnesordTerm = 19;

    /// <summary>
    /// 1975 års svenska "outline"
    /// </summary>
    public const int SvenskaOutlineTerm = 20;

    /// <summary>
    /// Jamtlis "outline" 1984
    /// </summary>
    public const int JamtliOutlineTerm = 21;
    #endregion

    /// <summary>
    /// Returns the Swedish definite singular name for a topography term type. Non-topographic
    /// types, 999 and unknown codes give an empty string, never null.
    /// </summary>
    public static string GetSingular(int termTyp)
    {
        switch (termTyp)
        {
            case KodTermtyp.TopografiLand: return "landet";
            case KodTermtyp.TopografiLan: return "länet";
            case KodTermtyp.TopografiFogderiStad: return "fögderiet / staden";
            case KodTermtyp.TopografiSockenForsamling: return "socknen / församlingen";
            case KodTermtyp.TopografiKommunStadKoping: return "kommunen / staden / köpingen";
            case KodTermtyp.TopografiStift: return "stiftet";
            case KodTermtyp.TopografiKontrakt: return "kontraktet";
            case KodTermtyp.TopografiPastorat: return "pastoratet";
            case KodTermtyp.TopografiHovratt: return "hovrätten";
            case KodTermtyp.TopografiDomsagaRadhustratt: return "domsagan / rådhusrätten";
            case KodTermtyp.TopografiHaradStadSkeppslag: return "häraden / staden / skeppslaget";
            case KodTermtyp.TopografiTingsratt: return "tingsrätten";
            case KodTermtyp.TopografiMilitarIndelning: return "den militära indelningen";
            case KodTermtyp.TopografiOrtnamn: return "ortnamnet";
            case KodTermtyp.TopografiLandskap: return "landskapet";
            case KodTermtyp.TopografiFolkland: return "folklandet";
            case KodTermtyp.TopografiBebyggelseenhet: return "bebyggelseenheten";
            case KodTermtyp.TopografiSockendelSkate: return "sockendelen / skaten";
            case KodTermtyp.Inskrivningsmyndighet2001_2008: return "IM-kontoret 2001-2008";
            case KodTermtyp.Inskrivningsmyndighet1971_2001: return "IM-kontoret 1971-2001";
            case KodTermtyp.TopografiAmnesordTopografiArkis1: return "ämnesordet topografi Arkis 1";
            default: return string.Empty;
        }
    }
}
