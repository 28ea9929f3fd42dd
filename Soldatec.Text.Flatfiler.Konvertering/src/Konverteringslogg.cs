/*
 * Holds the log of one conversion: lists of old files, record-type splits, repeating groups,
 * packed fields and filler fields that callers fill in. The Konverteringslogg totals are
 * recomputed on every read from the per-field counts in PackadeFält, so they always match the
 * list's current contents.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.Kontroll.Flatfiler;
using System.Collections.Generic;
using System.Linq;

namespace Soldatec.Text.Flatfiler.Konvertering
{
    /// <summary>
    /// Sammanställer statistik och rapporteringsinformation om en konvertering
    /// </summary>
    public class Konverteringslogg
    {
        /// <summary>
        /// Adds both corrupt totals; e.g. entries with (2 blank, 1 other) and (0, 3) give 6, and an
        /// empty list gives 0.
        /// </summary>
        public long AntalPackadeFaltSomNollades { get { return AntalKorruptaBlankaPackadeFält + AntalKorruptaÖvrigaPackadeFält; } }
        public long AntalKorruptaBlankaPackadeFält { get { return PackadeFält.Sum(l => l.AntalKorruptaBlanka); } }
        public long AntalKorruptaÖvrigaPackadeFält { get { return PackadeFält.Sum(l => l.AntalKorruptaÖvriga); } }
        /// <summary>
        /// Each list starts empty and cannot be replaced from outside, so callers add entries to
        /// the same instance.
        /// </summary>
        public List<GammalFlatfil> Ebcdickonvertering { get; private set; } = new List<GammalFlatfil>();
        public List<KonvLoggPosttypsuppdelning> Posttypsuppdelningar { get; private set; } = new List<KonvLoggPosttypsuppdelning>();
        public List<KonvLoggRepeterandeGrupp> RepeterandeGrupper { get; private set; } = new List<KonvLoggRepeterandeGrupp>();
        public List<KonvLoggPackatFalt> PackadeFält { get; private set; } = new List<KonvLoggPackatFalt>();
        public List<GammaltFalt> FillerFalt { get; private set; } = new List<GammaltFalt>();
    }

    public class KonvLoggPosttypsuppdelning
    {
        public GammalPosttyp Posttyp { get; set; }
        public string? NyttFilnamn { get; set; }
    }

    public class KonvLoggRepeterandeGrupp
    {
        public RepeterandeGrupp RepGrupp { get; set; }
        public string? NyttFilnamn { get; set; }
    }

    public class KonvLoggPackatFalt
    {
        public GammaltFalt PackatFalt { get; set; }
        public int AntalKorruptaBlanka { get; set; }
        public int AntalKorruptaÖvriga { get; set; }
        public int AntalNollade { get { return AntalKorruptaBlanka + AntalKorruptaÖvriga; } }
        public int AntalUppackade { get; set; }
        /// <summary>
        /// Nulled plus unpacked; e.g. 2 blank, 1 other and 7 unpacked give 10.
        /// </summary>
        public int AntalTotalt { get { return AntalNollade + AntalUppackade; } }
        public bool FinnsNollade { get { return AntalNollade > 0; } }
    }
}
