/*
 * Defines the arkivenhet type codes 1 to 17 plus 999 and converts a code into text or an image
 * file name. Each method is a switch on the int it receives and uses no shared state, so the
 * methods can be called in any order. The three text methods return string.Empty for a code they
 * do not know. The two image methods fall back to the document image, so only the text output
 * shows that a code is unknown. A new type needs a case in every switch; without one it gets these
 * fallbacks.
 */
namespace Soldatec.Arkiskoder
{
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
        /// 999 lies outside the 1 to 17 run. The text methods give it a label, but the image
        /// methods have no case for it and send it to the default document image.
        /// </summary>
        public const int Alla = 999;

        /// <summary>
        /// Returns true only for Ljudupptagning (15) and RörligBild (16). Every other value,
        /// including 999 and unknown codes, gives false.
        /// </summary>
        public static bool IsAudioVideo(int arkivenhetTyp)
        {
            return arkivenhetTyp == Ljudupptagning || arkivenhetTyp == RörligBild;
        }

        /// <summary>
        /// Returns a capitalised plural label; for example, 5 gives "Volymer" and 999 gives "Alla
        /// arkivenhetstyper". Codes without a case, such as 0 or 18, give string.Empty.
        /// </summary>
        public static string GetPlural(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case Arkiv: return "Arkiv";
                case Serie: return "Serier";
                case DossierAkt: return "Dossier-akter";
                case Dokument: return "Dokument";
                case Volym: return "Volymer";
                case Karta: return "Kartor / ritningar";
                case Mikrofilm: return "Mikrofilmer";
                case Mikrofilmskopia: return "Mikrofilmkopior";
                case AdbUpptagningFil: return "ADB-upptagningar (filer)";
                case Filkopia: return "Filkopior";
                case AdbUpptagningBildfil: return "ADB-upptagningar (bildfiler)";
                case Bildfilskopia: return "Bildfilskopior";
                case DatabarareForAdb: return "Databärare för ADB";
                case Fotografi: return "Fotografier";
                case Ljudupptagning: return "Ljudupptagningar";
                case RörligBild: return "Video / spelfilmer";
                case Komponent: return "Komponenter";
                case Alla: return "Alla arkivenhetstyper";
                // Returns an empty string rather than null, so callers can concatenate the result
                // directly. To detect an unknown code, they must test for emptiness.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Returns a lower-case singular label for use inside running text; for example, 2 gives
        /// "serien". As in GetPlural, a code without a case gives string.Empty.
        /// </summary>
        public static string GetSingular(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case Arkiv: return "arkivet";
                case Serie: return "serien";
                case DossierAkt: return "dossier-akten";
                case Dokument: return "dokumentet";
                case Volym: return "volymen";
                case Karta: return "kartan / ritningen";
                case Mikrofilm: return "mikrofilmen";
                case Mikrofilmskopia: return "mikrofilmkopian";
                case AdbUpptagningFil: return "ADB-upptagningen (fil)";
                case Filkopia: return "filkopian";
                case AdbUpptagningBildfil: return "ADB-upptagningen (bildfil)";
                case Bildfilskopia: return "bildfilskopian";
                case DatabarareForAdb: return "databäraren för ADB";
                case Fotografi: return "fotografiet";
                case Ljudupptagning: return "ljudupptagningen";
                case RörligBild: return "videon / spelfilmen";
                case Komponent: return "komponenten";
                case Alla: return "alla arkivenhetstyper";
                default: return string.Empty;
            }
        }
        /// <summary>
        /// Returns an English label; for example, 1 gives "Fonds" and 5 gives "Box". A code without
        /// a case gives string.Empty.
        /// </summary>
        public static string GetEnglish(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case Arkiv: return "Fonds";
                case Serie: return "Series";
                case DossierAkt: return "File";
                case Dokument: return "Item";
                case Volym: return "Box";
                case Karta: return "Map/plan/drawing";
                case Mikrofilm: return "Microfilm";
                case Mikrofilmskopia: return "Microfilm copy";
                case AdbUpptagningFil: return "Computer file";
                case Filkopia: return "File copy";
                case AdbUpptagningBildfil: return "Image file";
                case Bildfilskopia: return "Image file copy";
                case DatabarareForAdb: return "Data carrier";
                case Fotografi: return "Photograph";
                case Ljudupptagning: return "Recorded sound";
                case RörligBild: return "Video/film";
                case Komponent: return "Component";
                case Alla: return "All types";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Returns an image file name ending in 32.gif. Some types share a file: 7 and 8 both give
        /// Mikrofilm32.gif, 9 and 10 give Fil32.gif, and 11 and 12 give Bildfil32.gif, so a copy
        /// shows its source type's image.
        /// </summary>
        public static string GetLargeImage(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case Arkiv: return "Arkiv32.gif";
                case Serie: return "Serie32.gif";
                case DossierAkt: return "Akt32.gif";
                case Dokument: return "Dokument32.gif";
                case Volym: return "Volym32.gif";
                case Karta: return "Karta32.gif";
                case Mikrofilm: return "Mikrofilm32.gif";
                case Mikrofilmskopia: return "Mikrofilm32.gif";
                case AdbUpptagningFil: return "Fil32.gif";
                case Filkopia: return "Fil32.gif";
                case AdbUpptagningBildfil: return "Bildfil32.gif";
                case Bildfilskopia: return "Bildfil32.gif";
                case DatabarareForAdb: return "Databärare32.gif";
                case Fotografi: return "Foto32.gif";
                case Ljudupptagning: return "Ljud32.gif";
                case RörligBild: return "Video32.gif";
                // Komponent has no image of its own and gets the same file as Dokument and the
                // default case.
                case Komponent: return "Dokument32.gif";
                // Any other value, including Alla (999), gets Dokument32.gif, so this method never
                // returns an empty string.
                default: return "Dokument32.gif";
            }
        }

        /// <summary>
        /// Mirrors GetLargeImage case for case, returning names that end in 16.gif. Keep the two
        /// switches in step when a type is added or changed.
        /// </summary>
        public static string GetSmallImage(int arkivenhetTyp)
        {
            switch (arkivenhetTyp)
            {
                case Arkiv: return "Arkiv16.gif";
                case Serie: return "Serie16.gif";
                case DossierAkt: return "Akt16.gif";
                case Dokument: return "Dokument16.gif";
                case Volym: return "Volym16.gif";
                case Karta: return "Karta16.gif";
                case Mikrofilm: return "Mikrofilm16.gif";
                case Mikrofilmskopia: return "Mikrofilm16.gif";
                case AdbUpptagningFil: return "Fil16.gif";
                case Filkopia: return "Fil16.gif";
                case AdbUpptagningBildfil: return "Bildfil16.gif";
                case Bildfilskopia: return "Bildfil16.gif";
                case DatabarareForAdb: return "Databärare16.gif";
                case Fotografi: return "Foto16.gif";
                case Ljudupptagning: return "Ljud16.gif";
                case RörligBild: return "Video16.gif";
                case Komponent: return "Dokument16.gif";
                // As in GetLargeImage, unknown codes and 999 fall back to the document image
                // instead of an empty string.
                default: return "Dokument16.gif";
            }
        }
    }
}
