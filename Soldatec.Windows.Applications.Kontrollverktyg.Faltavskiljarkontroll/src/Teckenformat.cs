namespace Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll
{
    /// <summary>
    /// How the "Annat värde" text is read: Tecken = the typed character itself.
    /// </summary>
    public enum Teckenformat
    {
        Tecken
    }
}
