/*
 * Collects the results of checking one flat file, grouped by the three checks (character analysis,
 * health check and field separator check), with separate lists for errors and warnings. Each
 * recording method bumps three counters: the file's per-check counter, the file's total of errors
 * or warnings, and the matching counter on the package log. Per-row findings are grouped by error
 * type or by character code, and each group keeps at most Paketlogg.MaxAntalRader row entries
 * while its count keeps rising. The constructor adds the log to its package log's list of file
 * logs.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public class Flatfilslogg
{
    public long FaktisktRadAntal
    {
        get;
        set;
    }

    public Flatfilspaketlogg Paketlogg
    {
        get;
        set;
    }

    public Flatfil Flatfil
    {
        get;
        set;
    }

    public List<string> Teckenanalysfilfel { get; private set; }  = [];

    public List<string> Teckenanalysfilvarningar { get; private set; } = [];

    public List<string> Halsokontrollfilfel { get; private set; } = [];

    public List<string> Halsokontrollfilvarningar { get; private set; } = [];

    public List<string> Faltavskiljarkontrollfilfel { get; private set; } = [];

    public List<string> Faltavskiljarkontrollfilvarningar { get; private set; } = [];

    public List<string> TeckenanalysKorrektlista { get; private set; } = [];

    public List<string> HalsokontrollKorrektlista { get; private set; } = [];

    public List<Feltyplogg> TeckenanalysRadfel { get; private set; } = [];

    public List<Feltyplogg> TeckenanalysRadvarningar { get; private set; } = [];

    public List<Feltyplogg> HalsokontrollRadfel { get; private set; } = [];

    public List<Feltyplogg> HalsokontrollRadvarningar { get; private set; } = [];

    public List<Feltyplogg> FaltavskiljarkontrollRadfel { get; private set; } = [];

    public List<Feltyplogg> FaltavskiljarkontrollRadvarningar { get; private set; } = [];

    public List<Faltlogg> PackadeFältFel { get; private set; } = [];

    public List<Faltlogg> PackadeFältVarningar { get; private set; } = [];

    public List<Teckenlogg> Teckenfel { get; private set; } = [];

    public List<Teckenlogg> Teckenvarningar { get; private set; } = [];

    public List<Radlogg> CRLFRadlogg { get; private set; } = [];

    public List<Radlogg> LFRadlogg { get; private set; } = [];

    public List<FaltPerRadLogg> Faltavskiljartabell { get; private set; } = [];

    public Encoding FilEncoding
    {
        get;
        set;
    }

    public Flatfilslogg(Flatfilspaketlogg paketlogg, Flatfil flatfil)
    {
        Paketlogg = paketlogg;
        Flatfil = flatfil;
        // With a null package log the object is still built, but every counting method
        // dereferences Paketlogg and needs it set.
        paketlogg?.Filloggar.Add(this);
    }

    public override string ToString()
    {
        // Reports the total of all three checks' errors, which the increment methods below keep up
        // to date.
        return AntalFel + " fel - " + Flatfil.FilnamnMedSokvag;
    }

    public int AntalFel
    {
        get;
        private set;
    }

    public int AntalHalsokontrollfel
    {
        get;
        private set;
    }

    public int AntalTeckenanalysfel
    {
        get;
        private set;
    }

    public int AntalFaltavskiljarfel
    {
        get;
        private set;
    }

    public int AntalVarningar
    {
        get;
        private set;
    }

    public int AntalHalsokontrollvarningar
    {
        get;
        private set;
    }

    public int AntalTeckenanalysvarningar
    {
        get;
        private set;
    }

    public int AntalFaltavskiljarvarningar
    {
        get;
        private set;
    }

    /// <summary>
    /// These six methods are the only writers of the Antal counters, so every error or warning
    /// recorded through this class updates the file totals and the package totals together.
    /// </summary>
    public void InkrementeraAntalHalsokontrollfel()
    {
        Paketlogg.InkrementeraAntalHalsokontrollfel();
        AntalHalsokontrollfel++;
        AntalFel++;
    }

    public void InkrementeraAntalTeckenanalysfel()
    {
        Paketlogg.InkrementeraAntalTeckenanalysfel();
        AntalTeckenanalysfel++;
        AntalFel++;
    }

    public void InkrementeraAntalFaltavskiljarfel()
    {
        Paketlogg.InkrementeraAntalFaltavskiljarfel();
        AntalFaltavskiljarfel++;
        AntalFel++;
    }

    public void InkrementeraAntalHalsokontrollvarningar()
    {
        Paketlogg.InkrementeraAntalHalsokontrollvarningar();
        AntalHalsokontrollvarningar++;
        AntalVarningar++;
    }

    public void InkrementeraAntalTeckenanalysvarningar()
    {
        Paketlogg.InkrementeraAntalTeckenanalysvarningar();
        AntalTeckenanalysvarningar++;
        AntalVarningar++;
    }

    public void InkrementeraAntalFaltavskiljarvarningar()
    {
        Paketlogg.InkrementeraAntalFaltavskiljarvarningar();
        AntalFaltavskiljarvarningar++;
        AntalVarningar++;
    }

    public long AntalCRLF
    {
        get;
        private set;
    }

    public long AntalLF
    {
        get;
        private set;
    }

    /// <summary>
    /// Adds the whole count at once. A position entry with empty record type and description is
    /// stored only when asked and while the list is below the package row cap. Counting continues
    /// after the cap is reached.
    /// </summary>
    public void InkrementeraAntalCRLF(int antal, int rad, int kolumn, bool addRadlogg)
    {
        AntalCRLF += antal;
        if (addRadlogg && Paketlogg.MaxAntalRader > CRLFRadlogg.Count)
        {
            var radlogg = new Radlogg(rad, kolumn, "", "");
            CRLFRadlogg.Add(radlogg);
        }
    }

    public void InkrementeraAntalLF(int antal, int rad, int kolumn, bool addRadlogg)
    {
        AntalLF += antal;
        if (addRadlogg && Paketlogg.MaxAntalRader > LFRadlogg.Count)
        {
            var radlogg = new Radlogg(rad, kolumn, "", "");
            LFRadlogg.Add(radlogg);
        }
    }

    public bool FinnsCRLFiFilen
    {
        get
        {
            return AntalCRLF > 0;
        }
    }

    public bool FinnsLFiFilen
    {
        get
        {
            return AntalLF > 0;
        }
    }

    /// <summary>
    /// True once both kinds have been counted in the same file.
    /// </summary>
    public bool FinnsBlandadeCRLFiFilen
    {
        get
        {
            return AntalCRLF > 0 && AntalLF > 0;
        }
    }

    /// <summary>
    /// File-level messages have no row; each adds one error or warning to the counters, the same as
    /// a row finding does.
    /// </summary>
    public void addTeckenAnalysFilfel(string felmeddelande)
    {
        InkrementeraAntalTeckenanalysfel();
        Teckenanalysfilfel.Add(felmeddelande);
    }

    public void addTeckenanalysFilvarning(string felmeddelande)
    {
        InkrementeraAntalTeckenanalysvarningar();
        Teckenanalysfilvarningar.Add(felmeddelande);
    }

    public void addHalsoKontrollFilfel(string felmeddelande)
    {
        InkrementeraAntalHalsokontrollfel();
        Halsokontrollfilfel.Add(felmeddelande);
    }

    public void addHalsoKontrollFilvarning(string felmeddelande)
    {
        InkrementeraAntalHalsokontrollvarningar();
        Halsokontrollfilvarningar.Add(felmeddelande);
    }

    public void addFaltavskiljarKontrollFilfel(string felmeddelande)
    {
        InkrementeraAntalFaltavskiljarfel();
        Faltavskiljarkontrollfilfel.Add(felmeddelande);
    }

    public void addFaltavskiljarKontrollFilvarning(string felmeddelande)
    {
        InkrementeraAntalFaltavskiljarvarningar();
        Faltavskiljarkontrollfilvarningar.Add(felmeddelande);
    }

    /// <summary>
    /// Groups row numbers by how many fields each row had. Example: rows 1 and 2 with 5 fields and
    /// row 3 with 6 give two entries, one holding rows 1 and 2 and one holding row 3. The search is
    /// linear over the entries so far.
    /// </summary>
    public void LaggTillRadIfaltavskiljarlistan(int antalFalt, int radnr)
    {
        FaltPerRadLogg? log = null;
        foreach (FaltPerRadLogg fi in Faltavskiljartabell)
        {
            if (fi.AntalFalt == antalFalt)
            {
                log = fi;
                break;
            }
        }

        if (log == null)
        {
            log = new FaltPerRadLogg(this, antalFalt);
            Faltavskiljartabell.Add(log);
        }

        log.LaggTillRad(radnr);
    }

    public void AddTeckenanalysRadfel(string feltyp, int radnr, int? kolumn, string posttypsnamn, string beskrivning)
    {
        AddRadFelEllerVarning(Kontrollfeltyper.Teckenanalys, false, feltyp, radnr, kolumn, posttypsnamn, beskrivning);
    }

    /// <summary>
    /// A plain int column converts to int? when passed on, so all six wrappers share one path.
    /// </summary>
    public void AddTeckenanalysRadvarning(string feltyp, int radnr, int kolumn, string posttypsnamn, string beskrivning)
    {
        AddRadFelEllerVarning(Kontrollfeltyper.Teckenanalys, true, feltyp, radnr, kolumn, posttypsnamn, beskrivning);
    }

    public void AddHalsokontrollRadfel(string feltyp, int radnr, int? kolumn, string posttypsnamn, string beskrivning)
    {
        AddRadFelEllerVarning(Kontrollfeltyper.Halsokontroll, false, feltyp, radnr, kolumn, posttypsnamn, beskrivning);
    }

    public void AddHalsokontrollRadvarning(string feltyp, int radnr, int? kolumn, string posttypsnamn, string beskrivning)
    {
        AddRadFelEllerVarning(Kontrollfeltyper.Halsokontroll, true, feltyp, radnr, kolumn, posttypsnamn, beskrivning);
    }

    public void AddFaltavskiljarkontrollRadfel(string feltyp, int radnr, int kolumn, string posttypsnamn, string beskrivning)
    {
        AddRadFelEllerVarning(Kontrollfeltyper.Faltavskiljarkontroll, false, feltyp, radnr, kolumn, posttypsnamn, beskrivning);
    }

    public void AddFaltavskiljarkontrollRadvarning(string feltyp, int radnr, int kolumn, string posttypsnamn, string beskrivning)
    {
        AddRadFelEllerVarning(Kontrollfeltyper.Faltavskiljarkontroll, true, feltyp, radnr, kolumn, posttypsnamn, beskrivning);
    }

    /// <summary>
    /// Picks the list and counter from kontrolltyp and isVarning. Any kontrolltyp that is neither
    /// Teckenanalys nor Halsokontroll falls into the field separator branch.
    /// </summary>
    private void AddRadFelEllerVarning(int kontrolltyp, bool isVarning, string feltyp, int radnr, int? kolumn, string posttypsnamn, string beskrivning)
    {
        List<Feltyplogg> list;
        if (isVarning)
        {
            if (kontrolltyp == Kontrollfeltyper.Teckenanalys)
            {
                list = TeckenanalysRadvarningar;
                InkrementeraAntalTeckenanalysvarningar();
            }
            else if (kontrolltyp == Kontrollfeltyper.Halsokontroll)
            {
                list = HalsokontrollRadvarningar;
                InkrementeraAntalHalsokontrollvarningar();
            }
            else
            {
                list = FaltavskiljarkontrollRadvarningar;
                InkrementeraAntalFaltavskiljarvarningar();
            }
        }
        else if (kontrolltyp == Kontrollfeltyper.Teckenanalys)
        {
            list = TeckenanalysRadfel;
            InkrementeraAntalTeckenanalysfel();
        }
        else if (kontrolltyp == Kontrollfeltyper.Halsokontroll)
        {
            list = HalsokontrollRadfel;
            InkrementeraAntalHalsokontrollfel();
        }
        else
        {
            list = FaltavskiljarkontrollRadfel;
            InkrementeraAntalFaltavskiljarfel();
        }

        // SingleOrDefault finds the group for this error type. Because this method only adds a
        // group when none exists, each list holds at most one group per type.
        Feltyplogg? feltyplogg = list.SingleOrDefault((Feltyplogg fl) => fl.Feltyp == feltyp);
        if (feltyplogg == null)
        {
            feltyplogg = new Feltyplogg(this, feltyp);
            list.Add(feltyplogg);
        }

        // Example: with MaxAntalRader 3 and five errors of the same type, the group keeps 3 row
        // entries while Antal reaches 5.
        if (Paketlogg.MaxAntalRader > feltyplogg.Radlogg.Count)
        {
            var radlogg = new Radlogg(radnr, kolumn, posttypsnamn, beskrivning);
            feltyplogg.Radlogg.Add(radlogg);
        }

        feltyplogg.Antal++;
    }

    /// <summary>
    /// Any typ other than Varning is counted as an error. Findings are grouped by the character's
    /// decimal code, with the same row cap used in AddRadFelEllerVarning.
    /// </summary>
    public void AddTeckenAvvikelse(Avvikelsetyp typ, int teckenIDecimalform, int radnr, int kolumn, string posttypsnamn, string beskrivning = null)
    {
        List<Teckenlogg> list;
        if (typ == Avvikelsetyp.Varning)
        {
            list = Teckenvarningar;
            InkrementeraAntalTeckenanalysvarningar();
        }
        else
        {
            list = Teckenfel;
            InkrementeraAntalTeckenanalysfel();
        }

        Teckenlogg? teckenlogg = list.SingleOrDefault((Teckenlogg tl) => tl.TeckenIDecimalform == teckenIDecimalform);
        if (teckenlogg == null)
        {
            teckenlogg = new Teckenlogg(this, teckenIDecimalform);
            list.Add(teckenlogg);
        }

        if (Paketlogg.MaxAntalRader > teckenlogg.Radlogg.Count)
        {
            var radlogg = new Radlogg(radnr, kolumn, posttypsnamn, beskrivning);
            teckenlogg.Radlogg.Add(radlogg);
        }

        teckenlogg.AntalRadfel++;
    }
}
