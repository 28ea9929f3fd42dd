namespace Soldatec.Arkiskoder;

/// <summary>
/// Event results; 0 is OK and any value above 0 is an error, split by the side that failed.
/// </summary>
public static class KodEventresultat
{
    public const string TableName = "tbl_kod_eventresultat";

    #region All output types

    /// <summary>
    /// OK
    /// </summary>
    public const int Ok = 0;
        
    /// <summary>
    /// Fel på sändarsidan
    /// </summary>
    public const int FelPåSändarsidan = 1;
        
    /// <summary>
    /// Fel på mottagarsidan
    /// </summary>
    public const int FelPåMottagarsidan = 2;

    #endregion
}
