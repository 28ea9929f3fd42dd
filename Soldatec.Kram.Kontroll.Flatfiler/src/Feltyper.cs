/*
 * Swedish error-type texts used when logging findings. The constants are fixed, and the methods
 * embed a record type or field name into the text.
 */
namespace Soldatec.Kram.Kontroll.Flatfiler;

public static class Feltyper
{
    public const string TomPrimarnyckel = "Tom primärnyckel";
    public const string FelaktigDatatypInteger = "Felaktig datatyp (integer)";
    public const string FelaktigDatatypFloat = "Felaktig datatyp (float)";
    public const string TomRad = "Tom rad";
    public const string StrangBorjarMedBlanktecken = "Sträng börjar med blanktecken";
    public const string RepeterandeGruppLangdFel = "Felaktig längd på repeterande grupp.";
    /// <summary>
    /// PosttypSaknas("A") yields "Posttyp 'A' finns inte i metadata".
    /// </summary>
    public static string PosttypSaknas(string posttyp) => "Posttyp '" + posttyp + "' finns inte i metadata";
    public static string FelaktigPostlangd(string posttyp) => "Postlängden för posttyp '" + posttyp + "' stämmer inte";
    public static string FelAntalKolumner(string posttyp) => "Antal kolumner för posttyp '" + posttyp + "' stämmer inte";
    public static string FelVidFältseparering(string posttyp) => "Fel vid fältseparering för posttyp '" + posttyp + "'";
    /// <summary>
    /// Faltkontroll uses this text both for over-long values and for empty values in zero-length
    /// fields.
    /// </summary>
    public static string FelaktigFaltlangd(string faltNamn) => "Fältlängden för fält '" + faltNamn + "' överskrider max";
}
