/*
 * Defines the set of validation rules for one field. The constructor creates every rule in a fixed
 * order in a shared ValidationList, and other code sets each rule's IsFel flag as checks run. The
 * read properties filter that list into errors, correct messages and warnings, and the counts come
 * from those lists. Reading EnklaFel also changes state, because it clears the combined start, end
 * and length error when a more specific position error is already set.
 */
using System.Collections.Generic;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;

public abstract class MetadataFaltlogg
{
    public abstract Falt Falt { get; }

    #region MetadataEnkeltFel
    public MetadataEnkeltFel FaltnamnExistens { get; private set; }
    public MetadataEnkeltFel FaltnamnNamnKonvention { get; private set; }
    public MetadataEnkeltFel DatatypExistens { get; private set; }
    public MetadataEnkeltFel DatatypTillatetVarde { get; private set; }
    public MetadataEnkeltFel StartSlutLangd { get; private set; }
    public MetadataEnkeltFel StartJamforelseMedForegoendeSlut { get; private set; }
    public MetadataEnkeltFel StartJamforelseMedForegoendeStart { get; private set; }
    public MetadataEnkeltFel StrangLangd { get; private set; }
    public MetadataEnkeltFel FaltstartExistens { get; private set; }
    public MetadataEnkeltFel FaltstartTillatetVarde { get; private set; }
    public MetadataEnkeltFel FaltslutExistens { get; private set; }
    public MetadataEnkeltFel FaltslutTillatetVarde { get; private set; }
    public MetadataEnkeltFel FaltlangdExistens { get; private set; }
    public MetadataEnkeltFel FaltlangdTilltatetVarde { get; private set; }
    public MetadataEnkeltFel PrimarnyckelTillatetVarde { get; private set; }
    public MetadataEnkeltFel FrammandeNyckelTillatetVarde { get; private set; }
    public MetadataEnkeltFel FrammandeNyckelPekarPaAnnanPost { get; private set; }
    public MetadataEnkeltFel FaltbeskrivningExistens { get; private set; }
    #endregion

    /// <summary>
    /// Internal so that derived logs can add their own rules to the same list that the lists and
    /// counts below read.
    /// </summary>
    internal readonly ValidationList Validations = new ValidationList();

    /// <summary>
    /// Paket and FrammandeNycklar are read without a null check, so the field passed in must not be
    /// null.
    /// </summary>
    public MetadataFaltlogg(Falt falt)
    {
        // Fältregler. OBS ordningen här styr ordningen i felloggen
        DatatypExistens = Validations.New("Datatyp saknas.");
        DatatypTillatetVarde = Validations.New("Datatypen är otillåten.", "Datatypen är tillåten.");
        FaltnamnExistens = Validations.New("Fältnamn saknas.");
        FaltnamnNamnKonvention = Validations.New("Fältnamnet följer inte namnkonventionen.", "Fältnamnet följer namnkonventionen.");
        FaltstartExistens = Validations.New("Start saknas.");
        FaltstartTillatetVarde = Validations.New("Start är inte angiven som en integer eller har ett felaktigt värde", "Start är angiven som en integer.");
        FaltslutExistens = Validations.New("Slut saknas.");
        FaltslutTillatetVarde = Validations.New("Slut är inte angiven som en integer eller har ett felaktigt värde.", "Slut är angiven som en integer.");
        FaltlangdExistens = Validations.New("Längd saknas.");
        FaltlangdTilltatetVarde = Validations.New("Längd är inte angiven som en integer eller har ett felaktigt värde.", "Längd är angiven som en integer.");
        StartJamforelseMedForegoendeSlut = Validations.New("Startvärdet stämmer inte med slutvärdet för föregående fält.", "Startvärdet stämmer med slutvärdet från föregående fält.");
        StartJamforelseMedForegoendeStart = Validations.New("Startvärdet har inte samma värde som föregående fälts startvärde.");
        StartSlutLangd = Validations.New("Start, slut eller längd är inte korrekt.", "Start, slut och längd matchar varandra.");
        // The length is put into the text once, here, so the message shows the value at
        // construction. The rule is a warning, so it lands in VarningsLista and not in EnklaFel.
        StrangLangd = Validations.New("Längden anges vara längre än 4000 tecken. Den är " + falt?.Langd + " tecken.", "Längden anges vara kortare eller lika med 4000 tecken.", MetadataFeltyp.Varning);
        FaltbeskrivningExistens = Validations.New("Fältbeskrivning saknas.");
        FrammandeNyckelPekarPaAnnanPost = Validations.New("Den främmande nyckeln pekar på ett fält i sin egen post.");

        PrimarnyckelTillatetVarde = Validations.New("Det står något annat än 'ja' i kolumnen för primärnyckel.", "Det står 'ja' i kolumnen för primärnyckel.");

        // AdbProjekt47 packages reference keys with a three-part file.post.field form and other
        // packages with two parts, so only the messages differ between the branches.
        if (falt.Paket.Typ == Pakettyp.AdbProjekt47)
        {
            FrammandeNyckelTillatetVarde = Validations.New("Det går inte att hitta filen, posttypen eller fältet som den främmande nyckeln refererar till.",
                "Främmande nyckel har formen <Refererat filnamn>.<Refererat postnamn>.<Refererat fältnamn>");
        }
        else
        {
            FrammandeNyckelTillatetVarde = Validations.New("Det går inte att hitta posttypen eller fältet som den främmande nyckeln refererar till.",
                "Främmande nyckel har formen <Refererat postnamn>.<Refererat fältnamn>");
        }

        // Only the first foreign key is added to the error text. With no foreign keys the rule is
        // marked untested, which keeps it out of the error, warning and correct lists alike.
        if (falt.FrammandeNycklar.Count > 0)
        {
            FrammandeNyckelTillatetVarde.Felmeddelande += " Den har formen: " + falt.FrammandeNycklar[0] + " ";
        }
        else
        {
            FrammandeNyckelTillatetVarde.IsTested = false;
        }

    }

    /// <summary>
    /// Innehåller samtliga regler som har upptäckt fel
    /// </summary>
    public List<string> EnklaFel
    {
        get
        {
            // When a start, end or length rule or the comparison with the previous field has
            // already failed, the combined check is cleared so the same cause is not reported
            // twice. For example, a missing Start plus a mismatched sum yields only "Start
            // saknas.". The cleared flag stays false after this getter returns.
            if (FaltstartExistens.IsFel ||
                FaltstartTillatetVarde.IsFel ||
                FaltslutExistens.IsFel ||
                FaltslutTillatetVarde.IsFel ||
                FaltlangdExistens.IsFel ||
                FaltlangdTilltatetVarde.IsFel ||
                StartJamforelseMedForegoendeSlut.IsFel
                ) StartSlutLangd.IsFel = false;
            return Validations.HamtaEnklaFel();
        }
    }

    /// <summary>
    /// Innehåller bara korrekt-meddelanden. Vi ska inte behöva dessa i felloggen.
    /// </summary>
    public List<string> KorrektLista
    {
        get
        {
            return Validations.HamtaKorrektlista();
        }
    }

    /// <summary>
    /// Innehåller samtliga varningar som upptäckts av reglerna
    /// </summary>
    public List<string> VarningsLista
    {
        get
        {
            return Validations.HamtaVarningar();
        }
    }

    /// <summary>
    /// Returnerar antalet "enkla fel"
    /// </summary>
    public int AntalFel
    {
        // Each access rebuilds the list through EnklaFel, so reading the count also applies the
        // suppression above.
        get { return EnklaFel.Count; }
    }

    /// <summary>
    /// Returnerar antalet varningar på detta nivå
    /// </summary>
    public int AntalVarningar
    {
        get { return VarningsLista.Count; }
    }
}
