/*
 * Builds the small test deliveries and the check objects the tests use. Each builder creates a
 * Paket, registers files with NyFil (which calls AddFil), adds record types whose fields are laid
 * out back to back from position 1, and finally calls DeriveMembers. NyGrundkontroll and
 * NyFlatfilskontroll wire the checks to a real file system and to one shared set of character
 * analysis settings. Data points into the test data copied next to the test assembly, and Kopia
 * copies a data folder to a fresh temporary folder, because the checks write into the files they
 * check.
 */
using System.IO.Abstractions;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.Kontroll;
using Soldatec.Kram.Kontroll.Flatfiler;

namespace Kontroll.Tests
{
    /// <summary>
    /// The small deliveries under Data/Kontroll and their metadata, built the way the metadata
    /// readers build it.
    /// </summary>
    internal static class KontrollLeveranser
    {
        /// <summary>
        /// Loaded once, on first use of the class, from the TeckenanalysSettings folder in the
        /// output directory. Every Flatfilskontroll built here shares this instance.
        /// </summary>
        public static readonly TeckenanalysSettings Teckenanalysinstallningar =
            TeckenanalysSettings.LoadFromConfigurationFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeckenanalysSettings"));

        public static Grundkontroll NyGrundkontroll()
        {
            var fs = new FileSystem();
            // The same FileSystem instance backs both the folder check and the checksum check it
            // uses.
            return new Grundkontroll(fs, new Checksummekontroll(fs));
        }

        /// <summary>
        /// Each call builds new check objects, so logs never carry over between tests.
        /// </summary>
        public static Flatfilskontroll NyFlatfilskontroll() =>
            new Flatfilskontroll(new Teckenanalys(Teckenanalysinstallningar, new EbcdicToAsciiMapper()), new Faltkontroll(), NyGrundkontroll());

        public static string Data(string namn) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Kontroll", namn);

        /// <summary>A copy in a new temporary folder, since the checks touch the files.</summary>
        public static string Kopia(string namn)
        {
            string fran = Data(namn);
            // A GUID in "N" format (32 hex digits, no hyphens) gives a new folder on every call.
            // Nothing here deletes it afterwards.
            string till = Path.Combine(Path.GetTempPath(), "kontroll-" + Guid.NewGuid().ToString("N"));
            foreach (string fil in Directory.GetFiles(fran, "*", SearchOption.AllDirectories))
            {
                // Removes the source folder and its separator to keep the relative path. For
                // example ...\Kontroll\Leverans\sub\belopp.csv becomes till\sub\belopp.csv.
                string ny = Path.Combine(till, fil.Substring(fran.Length + 1));
                // File.Copy does not create folders, so each target folder is created first.
                // Existing folders are left as they are.
                Directory.CreateDirectory(Path.GetDirectoryName(ny));
                File.Copy(fil, ny);
            }
            return till;
        }

        /// <summary>
        /// A null sokvag puts the file in the package root, and a null storlek leaves the size out
        /// of the metadata. T must be a Fil with a parameterless constructor.
        /// </summary>
        public static T NyFil<T>(Paket paket, string sokvag, string filnamn, string format, string tecken, long? storlek) where T : Fil, new()
        {
            var fil = new T { Paket = paket, Sokvag = sokvag, Filnamn = filnamn };
            fil.Filformat = format;
            fil.Teckenuppsattning = tecken;
            fil.Storlek = storlek;
            paket.AddFil(fil);
            return fil;
        }

        /// <summary>The Erms delivery in Data/Kontroll/Xml: three XML files and their two schemas.</summary>
        public static Paket XmlPaket(string root)
        {
            var paket = new Paket(PaketMetadatatyp.MetsEardUtanAddml) { Typ = Pakettyp.Erms };
            foreach (string namn in new[] { "ok.xml", "fel.xml", "erms.xml" })
                NyFil<XmlFil>(paket, null, namn, "xml", "UTF-8", new FileInfo(Path.Combine(root, namn)).Length);
            foreach (string namn in new[] { "arende.xsd", "erms.xsd" })
                NyFil<Fil>(paket, null, namn, "xsd", "UTF-8", new FileInfo(Path.Combine(root, namn)).Length);
            return paket;
        }

        /// <summary>personer.txt (fixed, ISO-8859-1, CR+LF) and sub\belopp.csv (';', UTF-8, LF).</summary>
        public static Paket Leverans()
        {
            var paket = new Paket(PaketMetadatatyp.Excel) { Typ = Pakettyp.Adb2012, Projektkod = "p1" };
            // personer.txt is 54 bytes with 4 records of 13 characters (id 3 + namn 10).
            var personer = NyFil<NyFlatfil>(paket, null, "personer.txt", "fixed", "ISO-8859-1", 54);
            personer.Postslutsmarkor = "CR+LF";
            personer.AntalPoster = 4;
            NyPosttyp(paket, personer, ("id", "integer", 3), ("namn", "string", 10));
            // belopp.csv is in subfolder "sub". Its size of 29 is the real file size that
            // KontrollTests expects when it sets the metadata to 30.
            var belopp = NyFil<NyFlatfil>(paket, "sub", "belopp.csv", "separated", "UTF-8", 29);
            belopp.Postslutsmarkor = "LF";
            belopp.AntalPoster = 3;
            belopp.Separationstecken = ";";
            NyPosttyp(paket, belopp, ("id", "integer", 3), ("text", "string", 5), ("belopp", "float", 6));
            paket.DeriveMembers();
            return paket;
        }

        /// <summary>
        /// Adds one record type named after the file and links it to the file through both Postnamn
        /// and Posttyp. Fields follow each other, so ("id", 3), ("namn", 10) gives positions 1-3
        /// and 4-13, with Slut = start + langd - 1. Only a field named "id" becomes a primary key.
        /// </summary>
        static void NyPosttyp(Paket paket, NyFlatfil fil, params (string namn, string typ, int langd)[] faltlista)
        {
            var posttyp = new NyPosttyp(paket) { Namn = fil.Filnamn };
            fil.Postnamn = posttyp.Namn;
            fil.Posttyp = posttyp;
            paket.Posttyps.Add(posttyp);
            int start = 1;
            foreach (var f in faltlista)
            {
                posttyp.NyaFalt.Add(new NyttFalt { Namn = f.namn, Datatyp = f.typ, Start = start, Langd = f.langd, Slut = start + f.langd - 1, Primarnyckel = f.namn == "id" });
                start += f.langd;
            }
        }

        /// <summary>
        /// kund.dat: EBCDIC with ASCII CR+LF, record type K (kundnr, namn, packed belopp) and its
        /// child F (fnr, zoned summa, a group of two 3-byte articles).
        /// </summary>
        public static Paket P47()
        {
            var paket = new Paket(PaketMetadatatyp.Excel) { Typ = Pakettyp.AdbProjekt47, Projektkod = "p1" };
            // kund.dat is 64 bytes with 4 records.
            var fil = NyFil<GammalFlatfil>(paket, null, "kund.dat", "fixed", "EBCDIC", 64);
            fil.Postslutsmarkor = "CR+LF";
            fil.AntalPoster = 4;
            // K is typ 1, kundnr 2-4, namn 5-11 and belopp 12-14. F is typ 1, fnr 2-4 and summa
            // 5-8.
            var k = GammalPosttyp(paket, fil, "K", ("typ", "string", 1), ("kundnr", "integer", 3), ("namn", "string", 7), ("belopp", "packed_dec", 3));
            var f = GammalPosttyp(paket, fil, "F", ("typ", "string", 1), ("fnr", "integer", 3), ("summa", "zoned_dec", 4));
            // The group starts at 9, right after summa, and is 6 wide: 2 repetitions of a 3-byte
            // article. Its field is level 2 and is placed relative to the group, starting at 1.
            var grupp = new RepeterandeGrupp(f, Datatyper.REP_GRUPP_FIXED) { Namn = "rader", Datatyp = Datatyper.REP_GRUPP_FIXED, Start = 9, Langd = 6, Slut = 14, AntalRepetitioner = 2, Niva = 1 };
            grupp.IngaendeFalt.Add(new GammaltFalt { Namn = "artikel", Datatyp = "string", Start = 1, Langd = 3, Slut = 3, Niva = 2, RepeterandeGrupp = grupp });
            f.GamlaFalt.Add(grupp);
            // Makes F a child record type of K.
            f.Parent = k;
            paket.DeriveMembers();
            return paket;
        }

        /// <summary>
        /// grupp.dat (ISO-8859-1, CR+LF, written here): record type A (key k1+k2, a packed field, a
        /// fixed group of two packed 2-byte fields, then a variable group of 3-byte fields) and P
        /// (packed belopp, filler). The packed bytes are letters, read only if unpacked.
        /// </summary>
        public static Paket Grupper(string root)
        {
            // The rows are 17, 11 and 6 characters long. With CR LF after each, the file is
            // 17+2+11+2+6+2 = 40 bytes, which matches the size in the metadata below.
            File.WriteAllText(Path.Combine(root, "grupp.dat"), "A0102ppabcdxyz123\r\nA0304qqefgh\r\nP12zzz\r\n");
            var paket = new Paket(PaketMetadatatyp.Excel) { Typ = Pakettyp.AdbProjekt47, Projektkod = "p1" };
            var fil = NyFil<GammalFlatfil>(paket, null, "grupp.dat", "fixed", "ISO-8859-1", 40);
            fil.Postslutsmarkor = "CR+LF";
            fil.AntalPoster = 3;
            // A is typ 1, k1 2-3, k2 4-5 and p 6-7. GammalPosttyp marks k1 (start 2) as primary
            // key, and the next line adds k2 (element 2), so the key is k1+k2.
            var a = GammalPosttyp(paket, fil, "A", ("typ", "string", 1), ("k1", "integer", 2), ("k2", "integer", 2), ("p", "packed_dec", 2));
            a.GamlaFalt.ElementAt(2).Primarnyckel = true;
            // The fixed group covers positions 8-11 as 2 repetitions of a 2-byte packed field. The
            // variable group starts at 12 with 3-byte fields and holds up to 2 repetitions.
            var fast = new RepeterandeGrupp(a, Datatyper.REP_GRUPP_FIXED) { Namn = "f", Datatyp = Datatyper.REP_GRUPP_FIXED, Start = 8, Langd = 4, Slut = 11, AntalRepetitioner = 2, Niva = 1 };
            fast.IngaendeFalt.Add(new GammaltFalt { Namn = "a", Datatyp = "packed_dec", Start = 1, Langd = 2, Slut = 2, Niva = 2, RepeterandeGrupp = fast });
            var variabel = new RepeterandeGrupp(a, Datatyper.REP_GRUPP_VAR) { Namn = "v", Datatyp = Datatyper.REP_GRUPP_VAR, Start = 12, Langd = 3, Slut = 14, AntalRepetitioner = 1, Niva = 1, FlestAntalVariablaRepetitioner = 2 };
            variabel.IngaendeFalt.Add(new GammaltFalt { Namn = "b", Datatyp = "string", Start = 1, Langd = 3, Slut = 3, Niva = 2, RepeterandeGrupp = variabel });
            a.GamlaFalt.Add(fast);
            a.GamlaFalt.Add(variabel);
            // P is typ 1, belopp 2-3 and fyll 4-6.
            GammalPosttyp(paket, fil, "P", ("typ", "string", 1), ("belopp", "packed_dec", 2), ("fyll", "filler", 3));
            paket.DeriveMembers();
            return paket;
        }

        /// <summary>
        /// Registers the record type with both the package and the file. Fields are placed back to
        /// back from position 1. The field named "typ" is flagged as the record type field, and the
        /// field starting at position 2 becomes the primary key.
        /// </summary>
        public static GammalPosttyp GammalPosttyp(Paket paket, GammalFlatfil fil, string namn, params (string namn, string typ, int langd)[] faltlista)
        {
            var posttyp = new GammalPosttyp { Namn = namn, Paket = paket, Flatfil = fil };
            paket.Posttyps.Add(posttyp);
            fil.GamlaPosttyper.Add(posttyp);
            int start = 1;
            foreach (var f in faltlista)
            {
                posttyp.GamlaFalt.Add(new GammaltFalt { Namn = f.namn, Datatyp = f.typ, Start = start, Langd = f.langd, Slut = start + f.langd - 1, IsPosttypFalt = f.namn == "typ", Primarnyckel = start == 2 });
                start += f.langd;
            }
            return posttyp;
        }
    }
}
