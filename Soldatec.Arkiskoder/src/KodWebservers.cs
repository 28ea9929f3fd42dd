/*
 * Server codes with their table name, with Ingen as 0. The values are sparse: 0 to 4, then 6 to 8,
 * 16, and 25 to 33. Look a value up by its constant rather than by its position, and treat an
 * unlisted number as having no named server.
 */
namespace Soldatec.Arkiskoder
{
    public class KodWebservers
    {
        public const string TableName = "tbl_kod_webservers";
        public const int Ingen = 0;
        public const int SvarBildserver = 1;
        public const int RATestBildserver = 2;
        public const int Arkis2Produktionsserver = 3;
        public const int SvarBildserver2 = 4;
        public const int Arkis2NadServer = 6;
        public const int SvarBildserver3 = 7;
        public const int SvarBildserver4 = 8;
        public const int BildlagerMetadataHcp = 16;     // Kartia
        public const int NavHcp = 25;
        public const int SdhkHcp = 26;
        public const int OxenstiernaHcp = 27;
        public const int BildlagerHcp = 28;
        public const int AudioVideoHcp = 29;
        public const int Bildlager2Hcp = 30;
        public const int AltoHcp = 31;
        public const int Bildlager3Hcp = 32;
        public const int ArkisdokHcp = 33;
    }
}
