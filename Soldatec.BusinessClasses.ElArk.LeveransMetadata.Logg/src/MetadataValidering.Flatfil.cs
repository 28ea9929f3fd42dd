/*
 * Validates one flat file's metadata. It runs the end-marker and record-count checks, then checks
 * that depend on the file format, on whether the file is a NyFlatfil or a GammalFlatfil, and on
 * the package type. Results go into the shared aktuellFillogg, which must already be set.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;

public partial class MetadataValidering
{
    /// <summary>
    /// Runs the flat-file rules that MetadataFillogg creates for the file. Import record types are
    /// validated here, so their logs attach to this file's log.
    /// </summary>
    private void ValideraFlatfil(Flatfil flatfil)
    {
        ArgumentNullException.ThrowIfNull(flatfil, nameof(flatfil));

        ValideraPostslutsmarkor(flatfil);
        ValideraAntalPoster(flatfil);

        // A null FilFormatInfo skips both the separator check and the register check.
        if (flatfil.FilFormatInfo != null && flatfil.FilFormatInfo.Type == FileFormatType.Separated)
        {
            ValideraSeparationsTecken(flatfil, aktuellFillogg);
        }

        if (flatfil.FilFormatInfo != null && flatfil.FilFormatInfo.IsRegisterType)
        {
            ValideraRegisterfil(flatfil);
        }

        if (flatfil is NyFlatfil)
        {
            ValideraExistens(flatfil.Postnamn, aktuellFillogg.PostnamnExistens);
        }

        // This flag is reassigned on every call, so it is set or cleared only by whether Posttyper
        // is empty.
        aktuellFillogg.PosttyperExistens.IsFel = !flatfil.Posttyper.Any();

        if (flatfil is GammalFlatfil gammalFlatfil)
        {
            ValideraNyttFilnamnsUnikalitet(gammalFlatfil);
            ValideraPosttypUnikalitet(gammalFlatfil);
            // Start and end positions are checked only when the old file has old record types.
            if (gammalFlatfil.GamlaPosttyper.Count > 0)
            {
                ValideraStartOchSlutForPosttyp(gammalFlatfil);
            }
        }

        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            foreach (Posttyp posttyp in flatfil.Posttyper)
            {
                ValideraPosttyp(posttyp);
            }
        }
    }
}
