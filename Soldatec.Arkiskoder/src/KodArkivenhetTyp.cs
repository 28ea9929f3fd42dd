namespace Soldatec.Arkiskoder
{
    /// <summary>
    /// Record type codes. Values 1 to 17 are the real types. The helper methods below map each code
    /// to labels and icon names.
    /// </summary>
    public class KodArkivenhetTyp
    {
        public const string TableName = "tbl_arkivenhet_typ";

        public const int Arkiv = 1;
        public const int Serie = 2;
        public const int DossierAkt = 3;
        public const int Dokument = 4;
        public const int Volym = 5;
        public const int Karta = 6;
        public const int Mikrofilm = 7;                     // Produktionsmikrofilm
        public const int Mikrofilmskopia = 8;               // Exemplar
        public const int AdbUpptagningFil = 9;
        public const int Filkopia = 10;
        public const int AdbUpptagningBildfil = 11;
        public const int Bildfilskopia = 12;
        public const int DatabarareForAdb = 13;
        public const int Fotografi = 14;
        public const int Ljudupptagning = 15;
        public const int RörligBild = 16;
        public const int Komponent = 17;
        /// <summary>
        /// Value 999 lies outside the 1 to 17 range and stands for every type together.
        /// </summary>
        public const int Alla = 999;

        /// <summary>
        /// Returns true only for codes 15 and 16. Every other value, including 999, gives false.
        /// </summary>
        public static bool IsAudioVideo(int arkivenhetTyp)
        {
            return arkivenhetTyp == Ljudupptagning || arkivenhetTyp == RörligBild;
        }

        /// <summary>
        /// Returns the Swedish plural label. Codes without a case, such as 0 or 18, give an empty
        /// string, so callers must handle that.
        /// </summary>
        public static string GetPlural(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case 1: return "Arkiv";
                case 2: return "Serier";
                case 3: return "Dossier-akter";
                case 4: return "Dokument";
                case 5: return "Volymer";
                case 6: return "Kartor / ritningar";
                case 7: return "Mikrofilmer";
                case 8: return "Mikrofilmkopior";
                case 9: return "ADB-upptagningar (filer)";
                case 10: return "Filkopior";
                case 11: return "ADB-upptagningar (bildfiler)";
                case 12: return "Bildfilskopior";
                case 13: return "Databärare för ADB";
                case 14: return "Fotografier";
                case 15: return "Ljudupptagningar";
                case 16: return "Video / spelfilmer";
                case 17: return "Komponenter";
                case 999: return "Alla arkivenhetstyper";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Returns the Swedish definite singular form in lowercase, meant for use inside a
        /// sentence. Unknown codes give an empty string.
        /// </summary>
        public static string GetSingular(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case 1: return "arkivet";
                case 2: return "serien";
                case 3: return "dossier-akten";
                case 4: return "dokumentet";
                case 5: return "volymen";
                case 6: return "kartan / ritningen";
                case 7: return "mikrofilmen";
                case 8: return "mikrofilmkopian";
                case 9: return "ADB-upptagningen (fil)";
                case 10: return "filkopian";
                case 11: return "ADB-upptagningen (bildfil)";
                case 12: return "bildfilskopian";
                case 13: return "databäraren för ADB";
                case 14: return "fotografiet";
                case 15: return "ljudupptagningen";
                case 16: return "videon / spelfilmen";
                case 17: return "komponenten";
                case 999: return "alla arkivenhetstyper";
                default: return string.Empty;
            }
        }
        /// <summary>
        /// Returns the English label. Unknown codes give an empty string.
        /// </summary>
        public static string GetEnglish(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case 1: return "Fonds";
                case 2: return "Series";
                case 3: return "File";
                case 4: return "Item";
                case 5: return "Box";
                case 6: return "Map/plan/drawing";
                case 7: return "Microfilm";
                case 8: return "Microfilm copy";
                case 9: return "Computer file";
                case 10: return "File copy";
                case 11: return "Image file";
                case 12: return "Image file copy";
                case 13: return "Data carrier";
                case 14: return "Photograph";
                case 15: return "Recorded sound";
                case 16: return "Video/film";
                case 17: return "Component";
                case 999: return "All types";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Returns the 32-pixel icon file name. This never returns empty, because unknown codes and
        /// 999 fall back to Dokument32.gif. Copies share the icon of their source type: 7 and 8, 9
        /// and 10, and 11 and 12 are paired.
        /// </summary>
        public static string GetLargeImage(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case 1: return "Arkiv32.gif";
                case 2: return "Serie32.gif";
                case 3: return "Akt32.gif";
                case 4: return "Dokument32.gif";
                case 5: return "Volym32.gif";
                case 6: return "Karta32.gif";
                case 7: return "Mikrofilm32.gif";
                case 8: return "Mikrofilm32.gif";
                case 9: return "Fil32.gif";
                case 10: return "Fil32.gif";
                case 11: return "Bildfil32.gif";
                case 12: return "Bildfil32.gif";
                case 13: return "Databärare32.gif";
                case 14: return "Foto32.gif";
                case 15: return "Ljud32.gif";
                case 16: return "Video32.gif";
                case 17: return "Dokument32.gif";
                default: return "Dokument32.gif";
            }
        }

        /// <summary>
        /// Returns the 16-pixel icon file name, with the same pairs and fallback as the 32-pixel
        /// version.
        /// </summary>
        public static string GetSmallImage(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case 1: return "Arkiv16.gif";
                case 2: return "Serie16.gif";
                case 3: return "Akt16.gif";
                case 4: return "Dokument16.gif";
                case 5: return "Volym16.gif";
                case 6: return "Karta16.gif";
                case 7: return "Mikrofilm16.gif";
                case 8: return "Mikrofilm16.gif";
                case 9: return "Fil16.gif";
                case 10: return "Fil16.gif";
                case 11: return "Bildfil16.gif";
                case 12: return "Bildfil16.gif";
                case 13: return "Databärare16.gif";
                case 14: return "Foto16.gif";
                case 15: return "Ljud16.gif";
                case 16: return "Video16.gif";
                case 17: return "Dokument16.gif";
                default: return "Dokument16.gif";
            }
        }
    }
}
