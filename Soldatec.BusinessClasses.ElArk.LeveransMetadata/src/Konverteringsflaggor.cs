/*
 * Carries the six switches that ForkonverteraPaket checks to decide which conversion steps to run.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public class Konverteringsflaggor
{
    /// <summary>
    /// Copies the current Globals values once into plain bool properties, so later configuration
    /// changes do not reach an existing instance.
    /// </summary>
    public Konverteringsflaggor()
    {
        Posttypsuppdelning = Globals.Posttypsuppdelning;
        RepeterandeGrupper = Globals.RepeterandeGrupper;
        PackadeFalt = Globals.PackadeFalt;
        Nyckelgenerering = Globals.Nyckelgenerering;
        Ebcdic2Ascii = Globals.Ebcdic2Ascii;
        Metadatakonvertering = Globals.Metadatakonvertering;
    }

    /// <summary>
    /// Lets a caller choose steps without reading configuration. For example, passing false for
    /// ebcdic2ascii skips the file renaming step.
    /// </summary>
    public Konverteringsflaggor(bool posttypsuppdelning, bool repeterandeGrupper, bool packadeFalt,
        bool nyckelgenererering, bool ebcdic2ascii, bool metadatakonvertering)
    {
        Posttypsuppdelning = posttypsuppdelning;
        RepeterandeGrupper = repeterandeGrupper;
        PackadeFalt = packadeFalt;
        Nyckelgenerering = nyckelgenererering;
        Ebcdic2Ascii = ebcdic2ascii;
        Metadatakonvertering = metadatakonvertering;
    }

    public bool Posttypsuppdelning { get; set; } = true;
    public bool RepeterandeGrupper { get; set; } = true;
    public bool PackadeFalt { get; set; } = true;
    public bool Nyckelgenerering { get; set; } = true;
    public bool Ebcdic2Ascii { get; set; } = true;
    public bool Metadatakonvertering { get; set; } = true;
}
