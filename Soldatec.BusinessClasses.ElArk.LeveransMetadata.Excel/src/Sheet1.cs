/*
 * Describes where each metadata item sits on the template's first sheet, a layout that differs
 * between delivery types. SetupAdbOrXml2010, SetupWebb or SetupP47 sets Rubrikmall to the matching
 * header array and sets the metadata properties to row numbers, with -1 for items that layout
 * lacks. These properties are shared static state, so a setup must run before they are used, and
 * the last setup called decides the layout for every reader. ReadHeader, ReadValue and ReadDate
 * then read column 0 or 1 of a given row through AllSheets.Read.
 */
using System;
using System.Data;


namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel
{
    // Flikstrukturen i Excelmallens första flik
    // Den första flikens struktur är olika för de olika leveranstyperna
    // Här finns för varje typ dels en array med rubriker för de uppgifter som ska matas in,
    // dels konstanter som anger på vilken rad olika metadata hamnar.

    public static class Sheet1
    {
        /// <summary>
        /// Rows 0 to 20 follow ExternAdbOrXmlRubrikmall index by index, ending with Batch-ID as
        /// BatchIDOriginal. BatchIDNy is -1 because this list has no converted batch header.
        /// </summary>
        internal static void SetupAdbOrXml2010()
        {
            Rubrikmall = ExternAdbOrXmlRubrikmall;
            DiarienummerÖverenskommelse = 0;
            DiarienummerLeverans = 1;
            Beskrivning = 2;
            Arkivbildare = 3;
            ArkivbildareOrgnr = 4;
            LeverandeMyndighet = 5;
            LeverandeMyndighetOrgnr = 6;
            Servicebyra = 7;
            Kontaktperson = 8;
            TelefonnummerKontaktperson = 9;
            EpostKontaktperson = 10;
            Kostnadsstalle = 11;
            KontaktpersonForEfakturering = 12;
            Arkivnamn = 13;
            Systemnamn = 14;
            Startdatum = 15;
            Slutdatum = 16;
            Kommentar = 17;
            Projektkod = 18;
            AccessionsID = 19;
            BatchIDOriginal = 20;
            BatchIDNy = -1;
        }


        /// <summary>
        /// Static initializers run in textual order, so this array must stay above Rubrikmall,
        /// whose initializer reads it. Placed below, Rubrikmall would start out null.
        /// </summary>
        private static string[] ExternAdbOrXmlRubrikmall =
        {
            "Soldatecs diarienummer leveransöverenskommelse",
            "Soldatecs diarienummer leverans",
            "Beskrivning av leveransen",
            "Arkivbildare",
            "Organisationsnummer arkivbildare",
            "Levererande myndighet",
            "Organisationsnummer levererande myndighet",
            "Servicebyrå/Konsult",
            "Kontaktperson för leverans",
            "Telefonnummer till kontaktperson",
            "E-post-adress till kontaktperson",
            "Kostnadsställe",
            "Kontaktperson för e-fakturering",
            "Arkivets namn",
            "Systemets namn",
            "Uttagets startdatum",
            "Uttagets slutdatum",
            "Kommentar",
            "Projektkod",
            "Accessions-ID",
            "Batch-ID"
        };



        /// <summary>
        /// Webbmall has one date row, so Slutdatum becomes -1 and each later item moves up one row,
        /// e.g. Kommentar from 17 to 16 and BatchIDOriginal from 20 to 19. The decrements are
        /// relative, so SetupAdbOrXml2010 must run first. Because it does, repeated calls give the
        /// same rows.
        /// </summary>
        internal static void SetupWebb()
        {
            SetupAdbOrXml2010();
            Rubrikmall = Webbmall;
            Slutdatum = -1;
            Kommentar--;
            Projektkod--;
            AccessionsID--;
            BatchIDOriginal--;
        }


        private static readonly string[] Webbmall =
        {
            "Soldatecs diarienummer leveransöverenskommelse",
            "Soldatecs diarienummer leverans",
            "Beskrivning av leveransen",
            "Arkivbildare",
            "Organisationsnummer arkivbildare",
            "Levererande myndighet",
            "Organisationsnummer levererande myndighet",
            "Servicebyrå/Konsult",
            "Kontaktperson för leverans",
            "Telefonnummer till kontaktperson",
            "E-post-adress till kontaktperson",
            "Kostnadsställe",
            "Kontaktperson för e-fakturering",
            "Arkivets namn",
            "Systemets namn",
            "Uttagsdatum",
            "Kommentar",
            "Projektkod",
            "Accessions-ID",
            "Batch-ID"
        };


        /// <summary>
        /// The internal list has no Kostnadsstalle or e-invoicing rows, so those two are -1, and
        /// Arkivnamn through Kommentar sit two rows earlier than in SetupAdbOrXml2010. Both batch
        /// IDs have rows here. The last header, Excelarkstyp at index 20, has no property.
        /// </summary>
        internal static void SetupP47()
        {
            Rubrikmall = InternRubrikmall;
            DiarienummerÖverenskommelse = 0;
            DiarienummerLeverans = 1;
            Beskrivning = 2;
            Arkivbildare = 3;
            ArkivbildareOrgnr = 4;
            LeverandeMyndighet = 5;
            LeverandeMyndighetOrgnr = 6;
            Servicebyra = 7;
            Kontaktperson = 8;
            TelefonnummerKontaktperson = 9;
            EpostKontaktperson = 10;
            Arkivnamn = 11;
            Systemnamn = 12;
            Startdatum = 13;
            Slutdatum = 14;
            Kommentar = 15;
            BatchIDNy = 16;
            BatchIDOriginal = 17;
            Projektkod = 18;
            AccessionsID = 19;
            Kostnadsstalle = -1;
            KontaktpersonForEfakturering = -1;
        }

        private static readonly string[] InternRubrikmall =
        {
            "Soldatecs diarienummer leveransöverenskommelse",
            "Soldatecs diarienummer leverans",
            "Beskrivning av leveransen",
            "Arkivbildare",
            "Organisationsnummer arkivbildare",
            "Levererande myndighet",
            "Organisationsnummer levererande myndighet",
            "Servicebyrå/Konsult",
            "Kontaktperson för leverans",
            "Telefonnummer till kontaktperson",
            "E-post-adress till kontaktperson",
            "Arkivets namn",
            "Systemets namn",
            "Uttagets startdatum",
            "Uttagets slutdatum",
            "Kommentar",
            "Batch-ID konverterat",
            "Batch-ID original",
            "Projektkod",
            "Accessions-ID",
            "Excelarkstyp"
        };


        /// <summary>
        /// Before any setup runs, this list is already in place while every row property is still
        /// 0.
        /// </summary>
        public static string[] Rubrikmall { get; private set; } = ExternAdbOrXmlRubrikmall;
        public static int DiarienummerÖverenskommelse { get; internal set; }
        public static int DiarienummerLeverans { get; internal set; }
        public static int Beskrivning { get; internal set; }
        public static int Arkivbildare { get; internal set; }
        public static int ArkivbildareOrgnr { get; internal set; }
        public static int LeverandeMyndighet { get; internal set; }
        public static int LeverandeMyndighetOrgnr { get; internal set; }
        public static int Servicebyra { get; internal set; }
        public static int Kontaktperson { get; internal set; }
        public static int TelefonnummerKontaktperson { get; internal set; }
        public static int EpostKontaktperson { get; internal set; }
        public static int Kostnadsstalle { get; internal set; }
        public static int KontaktpersonForEfakturering { get; internal set; }
        public static int Arkivnamn { get; internal set; }
        public static int Systemnamn { get; internal set; }
        public static int Startdatum { get; internal set; }
        public static int Slutdatum { get; internal set; }
        public static int Kommentar { get; internal set; }

        public static int BatchIDNy { get; internal set; }
        public static int BatchIDOriginal { get; internal set; }
        public static int Projektkod { get; internal set; }
        public static int AccessionsID { get; internal set; }

        /// <summary>
        /// No setup in this class assigns these two, so they stay 0 until they are set from outside
        /// it.
        /// </summary>
        public static int ReferenskodAnalogForlaga { get; internal set; }
        public static int RATypAvAudiovisuelltMedium { get; internal set; }

        /// <summary>
        /// Takes a row number from the properties above and reads column 0 of that row, while
        /// ReadValue reads column 1.
        /// </summary>
        internal static string ReadHeader(DataTable table, int radnummer)
        {
            return AllSheets.Read(table, radnummer, 0);
        }

        internal static string ReadValue(DataTable table, int radnummer)
        {
            return AllSheets.Read(table, radnummer, 1);
        }

        /// <summary>
        /// Keeps the first 10 characters, e.g. yyyy-MM-dd HH:mm:ss becomes yyyy-MM-dd. A value
        /// shorter than 10 characters makes Remove throw ArgumentOutOfRangeException, and the catch
        /// then reads the cell again and returns it as it is.
        /// </summary>
        internal static string ReadDate(DataTable table, int radnummer)
        {
            try
            {
                return ReadValue(table, radnummer).Remove(10);
            }
            catch (ArgumentOutOfRangeException)
            {
                return ReadValue(table, radnummer);
            }
        }
    }
}
