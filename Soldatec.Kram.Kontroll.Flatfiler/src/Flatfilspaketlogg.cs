/*
 * Package-level log for flat file checks. It extends Paketlogg with error and warning counters for
 * the three checks, plus flags that say which checks are enabled. Each Flatfilslogg in the package
 * registers itself in Filloggar and calls the Inkrementera methods here, so these counters add up
 * every file's findings. AntalFel returns the base count plus the three check error counts, while
 * AntalGrundfel gives the base count alone.
 */
using System.Collections.Generic;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public class Flatfilspaketlogg : Paketlogg
{
    private int antalHalsokontrollfel;

    private int antalHalsokontrollvarningar;

    private int antalTeckenanalysfel;

    private int antalTeckenanalysvarningar;

    private int antalFaltavskiljarfel;

    private int antalFaltavskiljarvarningar;

    /// <summary>
    /// These initial values are always replaced by the constructor arguments.
    /// </summary>
    private bool teckenanalys = true;
    private bool halsokontroll = true;
    private bool faltavskiljarkontroll = true;

    public override int AntalFel
    {
        get
        {
            // Example: base 2, health check 1, separator 0 and character analysis 4 give 7.
            return base.AntalFel + AntalHalsokontrollfel + AntalFaltavskiljarfel + AntalTeckenanalysfel;
        }
    }

    public int AntalGrundfel
    {
        get
        {
            return base.AntalFel;
        }
    }

    public int AntalHalsokontrollfel
    {
        get
        {
            return antalHalsokontrollfel;
        }
    }

    public int AntalHalsokontrollvarningar
    {
        get
        {
            return antalHalsokontrollvarningar;
        }
    }

    public int AntalTeckenanalysfel
    {
        get
        {
            return antalTeckenanalysfel;
        }
    }

    public int AntalTeckenanalysvarningar
    {
        get
        {
            return antalTeckenanalysvarningar;
        }
    }

    public int AntalFaltavskiljarfel
    {
        get
        {
            return antalFaltavskiljarfel;
        }
    }

    public int AntalFaltavskiljarvarningar
    {
        get
        {
            return antalFaltavskiljarvarningar;
        }
    }

    public List<Flatfilslogg> Filloggar { get; private set; }  = [];

    public bool Halsokontroll
    {
        get
        {
            return halsokontroll;
        }
    }

    public bool Teckenanalys
    {
        get
        {
            return teckenanalys;
        }
    }

    public Flatfilspaketlogg(Soldatec.BusinessClasses.ElArk.LeveransMetadata.PaketMetadatatyp metadatatyp, int maxAntalRader, bool teckenanalys, bool halsokontroll, bool faltavskiljarkontroll = false)
        : base(metadatatyp, maxAntalRader)
    {
        this.faltavskiljarkontroll = faltavskiljarkontroll;
        this.teckenanalys = teckenanalys;
        this.halsokontroll = halsokontroll;
    }

    public void InkrementeraAntalHalsokontrollfel()
    {
        antalHalsokontrollfel++;
    }

    public void InkrementeraAntalHalsokontrollvarningar()
    {
        // The three warning methods also raise the inherited antalVarningarFörutomChecksumma; the
        // three error methods change only their own counter.
        antalVarningarFörutomChecksumma++;
        antalHalsokontrollvarningar++;
    }

    public void InkrementeraAntalTeckenanalysfel()
    {
        antalTeckenanalysfel++;
    }

    public void InkrementeraAntalTeckenanalysvarningar()
    {
        antalVarningarFörutomChecksumma++;
        antalTeckenanalysvarningar++;
    }

    public void InkrementeraAntalFaltavskiljarfel()
    {
        antalFaltavskiljarfel++;
    }

    public void InkrementeraAntalFaltavskiljarvarningar()
    {
        antalVarningarFörutomChecksumma++;
        antalFaltavskiljarvarningar++;
    }
}
