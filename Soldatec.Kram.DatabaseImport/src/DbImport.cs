using Microsoft.Data.SqlClient;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Diagnostics.Logging;
using System;
using System.Linq;
using System.IO;
using System.Text;

namespace Soldatec.Kram.DatabaseImport
{
    /// <summary>
    /// Imports one package: creates one table per flat file, writes a format file, bulk-loads the
    /// data, then converts float fields.
    /// </summary>
    public class DbImport : IDbImport
    {
        public bool SkapaDatabas(DbImportSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings);
            bool databasenSkapades;
            try
            {
                DbAccess dbAccess = new DbAccess(settings.ConnectionString);
                databasenSkapades = dbAccess.skapaSQLDatabas(settings.DatabaseName);
                // An existing database is treated as an error, so an import never writes into a
                // database it did not create.
                if (!databasenSkapades)
                    throw new DatabaseImportException("Databasen '" + settings.DatabaseName + "' finns redan.");
            }
            catch (SqlException e)
            {
                throw new DatabaseImportException(
                    "Databasen '" + settings.DatabaseName + "' kunde inte skapas. \n" + e.Message, e);
            }
            return databasenSkapades;
        }

        /// <summary>
        /// Stops at the first file that reports failure; tables already loaded stay in the
        /// database. An empty package returns true.
        /// </summary>
        public bool ImporteraTextfilerTillDatabas(DbImportSettings settings, Paket paket)
        {
            ArgumentNullException.ThrowIfNull(settings);
            ArgumentNullException.ThrowIfNull(paket);
            bool importeringenLyckades = true;

            foreach (var flatfil in paket.AllaFlatfiler)
            {

                if (!ImporteraTextfilTillDatabas(settings, flatfil))
                {
                    importeringenLyckades = false;
                    break;
                }
            }

            return importeringenLyckades;
        }

        /// <summary>
        /// Each file goes through a fixed order: create table, write format file, bulk insert, then
        /// convert float columns, because conversion needs the loaded text.
        /// </summary>
        private static bool ImporteraTextfilTillDatabas(DbImportSettings settings, Flatfil flatfil)
        {
            var importeringenLyckades = true;
            // The configured connection string points at another catalog; table work must run
            // inside the new database.
            var innehallandeCatalogAndradeConnectionString =
                ErsattDatabasIConnectionString(settings.ConnectionString, settings.DatabaseName);
            var dbAccess = new DbAccess(innehallandeCatalogAndradeConnectionString);
            // Table is created without forced nvarchar, but float columns still come out as
            // nvarchar from the type mapping and are retyped later.
            var skapaTabellskript = SkapaSQLFragaSomSkaparTabell(flatfil.Tabellnamn, flatfil, false, false, false);

            //Skapa tabellen
            try
            {
                DbAccess.SkapaTabell(innehallandeCatalogAndradeConnectionString, skapaTabellskript);
            }
            catch (SqlException e)
            {
                throw new DatabaseImportException(
                    "Tabellen '" + flatfil.Tabellnamn + "' kunde inte skapas.\n" + e.Message, e);
            }

            var lokalSokvagTillFormatfil = Path.Combine(settings.FormatFileFolder, flatfil.Tabellnamn + ".xml");
            // Both paths are checked against their folders so a table name or file name with ".."
            // cannot read or write outside them.
            KontrolleraAttSokvagenLiggerIMappen(settings.FormatFileFolder, lokalSokvagTillFormatfil);
            KontrolleraAttSokvagenLiggerIMappen(settings.DataFileFolder,
                Path.Combine(settings.DataFileFolder, flatfil.FilnamnMedSokvag.Replace('\\', Path.DirectorySeparatorChar)));
            //Skapa formatfilen till Bulk Insert
            try
            {
                // Format file is written with line breaks but without forced nvarchar and without
                // header; a header line would make it invalid XML for BULK INSERT.
                SkapaOchSparaFormatfil(lokalSokvagTillFormatfil, flatfil, true, false, false);
            }
            catch (SqlException)
            {
                //Detta ska inte inträffa
            }

            // BULK INSERT runs on the database server, so local paths are rewritten from the root
            // folder to the share the server can reach, e.g. "D:\imp\fmt\t.xml" to
            // "\\srv\imp\fmt\t.xml".
            var formatfilenshelaSokvagSomDatabasServerKanForsta =
                lokalSokvagTillFormatfil.Replace(settings.RootFolder, settings.RootShare);
            var tabellensHelaSokvag = settings.DataFileFolder.Replace(settings.RootFolder, settings.RootShare);
            tabellensHelaSokvag = Path.Combine(tabellensHelaSokvag, flatfil.FilnamnMedSokvag.Replace('\\', Path.DirectorySeparatorChar));
            // Anything other than UTF-8 is read in the server's ANSI code page; 65001 is the UTF-8
            // code page.
            var kodsida = "ACP";
            if (flatfil.Teckenuppsattning.Equals("utf-8", StringComparison.OrdinalIgnoreCase))
                kodsida = "65001";

            //Importera tabellen
            try
            {
                DbAccess.BulkInsertImporteraTextfil(innehallandeCatalogAndradeConnectionString, flatfil.Tabellnamn,
                    tabellensHelaSokvag, kodsida, formatfilenshelaSokvagSomDatabasServerKanForsta,
                    settings.ImportCommandTimeout);
            }
            catch (SqlException eSql)
            {
                Log.Error("Tabellen '" + flatfil.Tabellnamn + "' kunde inte importeras. ", eSql);
                throw new DatabaseImportException(
                    "Tabellen '" + flatfil.Tabellnamn + "' kunde inte importeras.\n" + eSql.Message, eSql);
            }
            catch (DatabaseImportException e)
            {
                Log.Error($"Tabellen '{flatfil.Tabellnamn}' kunde inte importeras. ", e);
                throw new DatabaseImportException(
                    "Tabellen '" + flatfil.Tabellnamn + "' kunde inte importeras.\n" + e.Message, e);
            }


            //Om man importerat en float för första gången måste man ändra datatyp från string till float
            try
            {
                // Must run after the bulk insert: the float columns are loaded as text with comma
                // decimals and only then converted.
                AendraDatatypPaaEventuellaFloatFalt(dbAccess, flatfil);
            }
            catch (SqlException e)
            {
                Log.Error("Fel vid hantering av Float-fält i tabellen '" + flatfil.Tabellnamn + "'. ", e);
                throw new DatabaseImportException(
                    "Fel vid hantering av Float-fält i tabellen '" + flatfil.Tabellnamn + "'.\n" + e.Message, e);
            }

            return importeringenLyckades;
        }

        /// <summary>
        /// Ändrar datatyp på fältet till float om fältet är av typen 'float'.
        /// Då man importerar en posttyp från en textfil vet man inte datatypen.
        /// De excelformulär man ska använda för att importera försvårar problemet.
        /// Importerar man första gången måste man ändra datatyp ifrån nvarchar till 
        /// float i de tabeller som har ett fält av typen 'float'. 
        /// Man måste också ändra decimaltecknet ifrån kommatecken till punkt. 
        /// 
        /// Det måste utföras efter att tabellen har importerats. Efter det att alla 
        /// förändringarna utförts av importen måste man göra meta-importen så man 
        /// har de rätta värdena i meta-registret.
        /// </summary>
        /// <param name="dbAccess"></param>
        /// <param name="flatfil"></param>
        private static void AendraDatatypPaaEventuellaFloatFalt(DbAccess dbAccess, Flatfil flatfil)
        {
            // Only the first record type of the file is read; the table holds just that layout.
            foreach (Falt falt in flatfil.Posttyper.First().Falts)
            {
                if (falt.Datatyp.Equals("float", StringComparison.OrdinalIgnoreCase))
                {
                    dbAccess.ErsaettDecimalteckenOchAendraDatatypPaaFaeltet(flatfil.Tabellnamn, falt.Namn);
                }
            }
        }

        /// <summary>
        /// Throws unless the full path lies under the folder; a trailing separator is added so
        /// "C:\data2\x" does not pass for folder "C:\data". An empty folder means the current
        /// directory.
        /// </summary>
        private static void KontrolleraAttSokvagenLiggerIMappen(string mapp, string sokvag)
        {
            var bas = Path.GetFullPath(string.IsNullOrEmpty(mapp) ? "." : mapp);
            if (!Path.EndsInDirectorySeparator(bas))
                bas += Path.DirectorySeparatorChar;
            var helaSokvagen = Path.GetFullPath(sokvag);
            // Windows paths are compared case-insensitively, others exactly.
            var jamforelse = OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            if (!helaSokvagen.StartsWith(bas, jamforelse))
                throw new DatabaseImportException("Sökvägen '" + sokvag + "' ligger utanför mappen '" + mapp + "'.");
        }

        private static void SkapaOchSparaFormatfil(string filSokvag, Flatfil flatfil, bool radbrytning, bool nvarErsattning, bool rubrik)
        {
            // Open the stream and write to it.   
            using (StreamWriter writer = new StreamWriter(File.Open(filSokvag, FileMode.Create)))
            {
                writer.Write(SkapaFormatfil(flatfil, radbrytning, nvarErsattning, rubrik));
            }
        }

        /// <summary>
        /// Skapar en formatfil för den givna flatfilen.
        /// </summary>
        /// <param name="flatfil">Klassen som innehåller flatfilens struktur.</param>
        /// <param name="radbrytning">Sant om formatfilen ska ha radbrytning för att göra den 
        /// mer läsbar för människor.</param>
        /// <param name="nvarcharErsattning">Sant om fälten ska ha 'nvarchar' som typ istället 
        /// för de typer fälten har i flatfilen. Det används vid tabellskapande för att slippa 
        /// decimalteckenproblem och felinlagda datatyper.</param>
        /// <param name="rubrik">Sant om det ska läggas till allmän information (för felsökning 
        /// och liknande) i början av formatfilen.</param>
        /// <returns></returns>
        public static string SkapaFormatfil(Flatfil flatfil, bool radbrytning, bool nvarcharErsattning, bool rubrik)
        {
            ArgumentNullException.ThrowIfNull(flatfil);
            StringBuilder sb = new StringBuilder();
            string postslutsmarkor;

            // Any marker other than "LF" is treated as CR LF. The escapes are written literally as
            // "\n" text, which the format file reads as control characters.
            if (flatfil.Postslutsmarkor == "LF")
                postslutsmarkor = "\\n";
            else
                postslutsmarkor = "\\r\\n";

            if (rubrik)
                sb.Append("=== Formatfil för " + flatfil.Tabellnamn + " ===\n");

            sb.Append("<?xml version=\"1.0\"?>");

            LaggTillSkriptet(radbrytning, sb,
                "<BCPFORMAT xmlns=\"http://schemas.microsoft.com/sqlserver/2004/bulkload/format\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" >",
                1);
            LaggTillSkriptet(radbrytning, sb, "<RECORD>", 2);

            int faltLangd;
            foreach (Falt falt in flatfil.Posttyper.First().Falts)
            {
                //Om det är ett gammalt falt och dess nivå inte är ett 
                //så går man inte in på detta falt
                if (falt is GammaltFalt // Sant om falt har typen GammaltFalt
                    && (falt as GammaltFalt).Niva != 1)
                    continue;

                faltLangd = ReturneraFaltLangd(falt, flatfil.Teckenuppsattning);

                if (flatfil.FilFormatInfo.Type == FileFormatType.Separated)
                {
                    string fieldTerminator = System.Security.SecurityElement.Escape(flatfil.Separationstecken.Replace("\t", "\\t"));
                    //Om detta är det sista fältet som skrivs så använder vi poststutsmarkören
                    if (flatfil.Posttyper.First().Falts.Last(f => !(f is GammaltFalt && (f as GammaltFalt).Niva != 1)) == falt)
                    {
                        fieldTerminator = postslutsmarkor;
                    }
                    // Without a declared length the field has no MAX_LENGTH and is bounded only by
                    // its terminator.
                    if (falt.Langd != null && falt.Langd > 0)
                        LaggTillSkriptet(radbrytning, sb,
                            $"<FIELD ID=\"{falt.Namn}\" xsi:type=\"CharTerm\" TERMINATOR=\"{fieldTerminator}\" MAX_LENGTH=\"{faltLangd}\" />",
                            3);
                    else
                        LaggTillSkriptet(radbrytning, sb,
                            $"<FIELD ID=\"{falt.Namn}\" xsi:type=\"CharTerm\" TERMINATOR=\"{fieldTerminator}\" />", 3);
                }
                else
                {
                    LaggTillSkriptet(radbrytning, sb,
                        $"<FIELD ID=\"{falt.Namn}\" xsi:type=\"CharFixed\" LENGTH=\"{faltLangd}\" />", 3);
                }
            }

            //Om det är en fil med fast postlängd måste sluttermineringsfältet läggas till
            if (flatfil.FilFormatInfo.Type == FileFormatType.Fixed)
            {
                LaggTillSkriptet(radbrytning, sb, "<FIELD ID=\"TerminatorField\" xsi:type=\"CharTerm\" TERMINATOR=\"" + postslutsmarkor + "\" />",
                    3);
            }

            LaggTillSkriptet(radbrytning, sb, "</RECORD>", 2);
            LaggTillSkriptet(radbrytning, sb, "<ROW>", 2);

            foreach (Falt falt in flatfil.Posttyper.First().Falts)
            {
                //Om det är ett gammalt falt och dess nivå inte är ett 
                //så går man inte in på detta falt
                if (falt is GammaltFalt && (falt as GammaltFalt).Niva != 1)
                    continue;

                faltLangd = ReturneraFaltLangd(falt, flatfil.Teckenuppsattning);

                if (nvarcharErsattning)
                {
                    LaggTillSkriptet(radbrytning, sb,
                        $"<COLUMN SOURCE=\"{falt.Namn}\" xsi:type=\"SQLNVARCHAR\" LENGTH=\"{faltLangd}\" NAME=\"{falt.Namn}\" />",
                        3);
                }
                else
                {
                    // Only text columns carry LENGTH; integer columns take their size from the SQL
                    // type.
                    if (getColumnDataType(falt.Datatyp) == "SQLNVARCHAR")
                    {
                        LaggTillSkriptet(radbrytning, sb,
                            $"<COLUMN SOURCE=\"{falt.Namn}\" xsi:type=\"{getColumnDataType(falt.Datatyp)}\" LENGTH=\"{faltLangd}\" NAME=\"{falt.Namn}\" />",
                            3);
                    }
                    else
                    {
                        LaggTillSkriptet(radbrytning, sb,
                            $"<COLUMN SOURCE=\"{falt.Namn}\" xsi:type=\"{getColumnDataType(falt.Datatyp, falt.IsBigInt)}\" NAME=\"{falt.Namn}\" />",
                            3);
                    }
                }
            }


            LaggTillSkriptet(radbrytning, sb, "</ROW>", 2);
            LaggTillSkriptet(radbrytning, sb, "</BCPFORMAT>", 1);

            if (radbrytning)
                sb.Append("\n\n");


            return sb.ToString();
        }

        private static void LaggTillSkriptet(bool radbrytning, StringBuilder skript, string text, int indentering)
        {
            if (radbrytning)
            {
                // Depth 1 starts a new line, 2 and 3 add one or two tabs; without line breaks
                // everything stays on one line.
                if (indentering == 1)
                    skript.Append('\n');
                if (indentering == 2)
                    skript.Append("\n\t");
                if (indentering == 3)
                    skript.Append("\n\t\t");
            }
            skript.Append(text);
        }

        /// <summary>
        /// Returnerar fältets längd eller verkliga längd om dess längd saknas.
        /// Returnerar 1 om fältets längd är 0.
        /// Om det är ett UTF-8-formaterat dokument och fältet är av typen string dubblas längden. 
        /// Det är för att hantera tecken som upptar fler än en byte. 
        /// Vi har ännu inga fall som understiger 4000 tecken.
        /// </summary>
        /// <param name="faltet"></param>
        /// <param name="teckenuppsattning"></param>
        /// <exception cref="DatabaseImportException">Om längden saknas.</exception>
        /// <returns></returns>
        private static int ReturneraFaltLangd(Falt faltet, string teckenuppsattning)
        {
            //Hämta fältets längd, om längden saknas så använder man fältets verkliga längd
            int? faltlangd = faltet.Langd;
            // A declared length of 0 counts as missing and falls back to the real length.
            if (faltlangd == null || faltlangd == 0)
                faltlangd = faltet.VerkligLangd;

            //Om fältets längd fortfarande saknas kastar man undantag
            if (faltlangd == null)
                throw new DatabaseImportException("Fältet '" + faltet.Namn + "' saknar längd.");

            //Om fältet har längden 0 satt man längden till 1 som minst
            if (faltlangd == 0)
                return 1;
            //Dubbla teckenlängden om det gäller ett utf-8-filformat med fält av typen string
            if (!String.IsNullOrEmpty(teckenuppsattning) && 
                teckenuppsattning.Equals("UTF-8", StringComparison.OrdinalIgnoreCase) &&
                faltet.Datatyp.Equals("string", StringComparison.OrdinalIgnoreCase))
                faltlangd = faltlangd * 2;

            return faltlangd.Value;
        }

        public static string SkapaSQLFragaSomSkaparTabell(string tabellnamn, Flatfil flatfil, bool radbrytning, bool nvarcharReplace, bool htmlRadBrytning)
        {
            StringBuilder skapaTabell = new StringBuilder();
            int faltLangd;
            bool visaKommatecken;
            string datatyp = "";
            string radbrString = "\n";
            string space = " ";

            if (htmlRadBrytning)
            {
                radbrString = "<BR />";
                space = "&nbsp;";
            }
            //Förbered för skapandet av tabellen
            skapaTabell.Append("CREATE TABLE [" + tabellnamn?.Replace("]", "]]") + "] (");
            visaKommatecken = false;
            //Börja massan med fälten som ska ingå i tabellen                
            foreach (Falt falt in flatfil != null ? flatfil.Posttyper.First().Falts : null)
            {
                //Lägg till kommatecken som avgränsare
                if (visaKommatecken)
                    skapaTabell.Append(", ");
                else
                    visaKommatecken = true;

                //Lägg till ett antal mellanslag om detta skulle behövas för utskrivningen
                if (radbrytning)
                    skapaTabell.AppendFormat("{0}{1}{1}{1}{1}", radbrString, space);

                //datatyp
                datatyp = getSQLDataType(falt.Datatyp, falt.IsBigInt);
                // Forcing nvarchar also forces a length, since plain nvarchar would default to
                // length 1.
                if (nvarcharReplace)//Detta behövs eftersom decimalteckenfel ibland uppstår i flatfilen
                    datatyp = "nvarchar";

                //Namn och datatyp på fältet
                skapaTabell.Append($"[{falt.Namn?.Replace("]", "]]")}] {datatyp}");

                //Ska längden tas med
                if (skrivLangd(falt.Datatyp) | nvarcharReplace)
                {
                    faltLangd = ReturneraFaltLangd(falt, flatfil.Teckenuppsattning);
                    // nvarchar(n) stops at 4000, so longer text columns use nvarchar(max).
                    // Example: UTF-8 string of 2500 doubles to 5000 and becomes max.
                    if (faltLangd >= 4000 && falt.Datatyp.Equals("string", StringComparison.OrdinalIgnoreCase))
                        skapaTabell.Append("(max)");
                    else
                        skapaTabell.Append("(" + faltLangd.ToString() + ")");
                }
            }
            //Avsluta tabellskapandet
            if (radbrytning)
                skapaTabell.AppendFormat("{0}){0}{0}", radbrString);
            else
                skapaTabell.Append(") ");

            return skapaTabell.ToString();
        }

        //Returnerar en ny connectionstring med ersatt databasnamn innehållande catalog
        private static string ErsattDatabasIConnectionString(string conStr, string databasnamn)
        {
            ArgumentNullException.ThrowIfNull(conStr);

            // Keys match in any case and place; an "Initial Catalog" key is replaced, else
            // "Database" is set.
            var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = conStr };
            builder[builder.ContainsKey("Initial Catalog") ? "Initial Catalog" : "Database"] = databasnamn;

            return builder.ConnectionString;
        }

        //Denna metoden returnerar bcp-kolumntypen för de datatyper vi vet om.
        private static string getColumnDataType(string datatyp)
        {
            return getColumnDataType(datatyp, false);
        }

        /// <summary>
        /// Float and date are loaded as text; float columns are converted after the load. Unknown
        /// types also load as text.
        /// </summary>
        private static string getColumnDataType(string datatyp, bool isbigint)
        {
            string data;
            switch (datatyp.ToLower())
            {
                case "string":
                    data = "SQLNVARCHAR";
                    break;
                case "date":
                    data = "SQLNVARCHAR";
                    break;
                case "integer":
                    data = "SQLINT";
                    if (isbigint)
                        data = "SQLBIGINT";
                    break;
                case "float":
                    data = "SQLNVARCHAR";
                    break;
                default:
                    data = "SQLNVARCHAR";
                    break;
            }
            return data;
        }

        //hämtar typen till SQL-fältet
        private static string getSQLDataType(string datatyp)
        {
            // This overload maps "integer" to bigint.
            return getSQLDataType(datatyp, true);
        }

        //hämtar typen till SQL-fältet
        private static string getSQLDataType(string datatyp, bool isbigint)
        {
            string data;
            switch (datatyp.ToLower())
            {
                case "string":
                    data = "nvarchar";
                    break;
                case "date":
                    data = "nvarchar";
                    break;
                case "integer":
                    data = "int";
                    if (isbigint)
                        data = "bigint";
                    break;
                case "float":
                    data = "nvarchar";
                    break;
                default:
                    data = "nvarchar";
                    break;
            }
            return data;
        }

        /// Returnerar sant om längden ska skrivas in efter datatypen
        private static bool skrivLangd(string datatyp)
        {
            bool langd = false;
            switch (datatyp.ToLower())
            {
                case "string":
                    langd = true;
                    break;
                case "date":
                    langd = true;
                    break;
                case "integer":
                    langd = false;
                    break;
                case "float":
                    langd = true;
                    break;
            }
            return langd;
        }
    }
}
