/*
 * Holds the row numbers of the template's second sheet as static integer properties, one per
 * metadata item, where -1 marks an item absent from the current layout. Each of the four setup
 * methods first calls Reset, which sets every public property back to -1 through reflection. It
 * then assigns rows only for the items its delivery type uses. The properties are shared global
 * state, so the most recent setup decides the layout for all readers.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel
{
    // Flikstrukturen i Excelmallens andra flik
    // Allt avgörs genom radnummer som sätts av ett setup-kommando!
    // Den andra flikens struktur är olika för de olika leveranstyperna
    public static class Sheet2
    {
        /// <summary>
        /// A value of -1 means the item has no row in the current layout; reading it gives an empty
        /// string.
        /// </summary>
        public static int Filnamn { get; set; } = -1;
        public static int Sokvag { get; set; } = -1;
        public static int Filtyp { get; set; } = -1;
        public static int Version { get; set; } = -1;
        public static int Storlek { get; set; } = -1;
        public static int Teckenuppsattning { get; set; } = -1;
        public static int InnehallOchTidpunkt { get; set; } = -1;
        public static int Populationsbeskrivning { get; set; } = -1;
        public static int Sekretessgrad { get; set; } = -1;
        public static int Personregister { get; set; } = -1;
        public static int Ursprung { get; set; } = -1;
        public static int Kommentar { get; set; } = -1;

        /// <summary>
        /// Postnamn and Separationstecken get rows only in SetupExternAdb,
        /// PostslutsmarkorsTeckenuppsattning only in SetupIntern, and SchemaDTD only in SetupXml.
        /// </summary>
        public static int Postslutsmarkor { get; set; } = -1;
        public static int Antalposter { get; set; } = -1;
        public static int Postnamn { get; set; } = -1;
        public static int Separationstecken { get; set; } = -1;
        public static int PostslutsmarkorsTeckenuppsattning { get; set; } = -1;
        public static int SchemaDTD { get; set; } = -1;

        /// <summary>
        /// Xslt and Css get rows only in SetupXml. Checksumma is not assigned by any setup here, so
        /// it stays -1.
        /// </summary>
        public static int Xslt { get; set; } = -1;
        public static int Css { get; set; } = -1;
        public static int Checksumma { get; set; } = -1;

        /// <summary>
        /// Speltid is used only by SetupWebb. From Titel on, including the whole group below, no
        /// setup in this class assigns a row, so these items stay -1 after any of them.
        /// </summary>
        public static int Speltid { get; set; } = -1;
        public static int Titel { get; set; } = -1;
        public static int Plats { get; set; } = -1;
        public static int Tidpunkt { get; set; } = -1;
        public static int Beskrivning { get; set; } = -1;
        public static int Upphovsman { get; set; } = -1;
        public static int Rattigheter { get; set; } = -1;
        public static int TillhorandeRegister { get; set; } = -1;
        public static int RelationTill { get; set; } = -1;

        public static int VisualCodingName { get; set; } = -1;
        public static int VisualFormatVersion { get; set; } = -1;
        public static int VisualBitrateMode { get; set; } = -1;
        public static int VisualCodingBitrate { get; set; } = -1;
        public static int Bildbredd { get; set; } = -1;
        public static int Bildhojd { get; set; } = -1;
        public static int AspectRatio { get; set; } = -1;
        public static int AudioCodingName { get; set; } = -1;
        public static int AudioFormatVersion { get; set; } = -1;
        public static int AudioBitrateMode { get; set; } = -1;
        public static int AudioCodingBitrate { get; set; } = -1;
        public static int AudioChannels { get; set; } = -1;
        public static int AudioBitsPerSample { get; set; } = -1;
        public static int SamplingsFrequency { get; set; } = -1;


        /// <summary>
        /// Sets every item to -1, so that no row number from an earlier setup is left over.
        /// </summary>
        private static void Reset()
        {
            // GetProperties returns the type's public properties, all static here, and SetValue
            // with a null target sets a static property. The boxed -1 fits only because every
            // public property is a settable int, so adding a public property of another type would
            // make this throw on each setup.
            foreach (var property in typeof(Sheet2).GetProperties())
            {
                property.SetValue(null, -1);
            }
        }

        /// <summary>
        /// Only the items used by this layout are assigned; every other property is reset to -1
        /// first, so after SetupExternAdb followed by SetupXml, Postnamn is -1.
        /// </summary>
        public static void SetupExternAdb()
        {
            Reset();
            Filnamn = 0;
            Postnamn = 1;
            Filtyp = 2;
            Version = 3;
            Separationstecken = 4;
            Storlek = 5;
            Teckenuppsattning = 6;
            Postslutsmarkor = 7;
            Antalposter = 8;
            Sokvag = 9;
            InnehallOchTidpunkt = 10;
            Populationsbeskrivning = 11;
            Sekretessgrad = 12;
            Personregister = 13;
            Ursprung = 14;
            Kommentar = 15;
        }

        /// <summary>
        /// This layout has no Postnamn, Separationstecken, Postslutsmarkor or Antalposter rows.
        /// SchemaDTD, Xslt and Css follow Version, so Storlek moves to row 6.
        /// </summary>
        public static void SetupXml()
        {
            Reset();
            Filnamn = 0;
            Filtyp = 1;
            Version = 2;
            SchemaDTD = 3;
            Xslt = 4;
            Css = 5;
            Storlek = 6;
            Teckenuppsattning = 7;
            Sokvag = 8;
            InnehallOchTidpunkt = 9;
            Populationsbeskrivning = 10;
            Sekretessgrad = 11;
            Personregister = 12;
            Ursprung = 13;
            Kommentar = 14;
        }

        /// <summary>
        /// This layout has no file-path row, so Sokvag is -1.
        /// </summary>
        public static void SetupIntern()
        {
            Reset();
            Filnamn = 0;
            Filtyp = 1;
            Version = 2;
            Storlek = 3;
            Teckenuppsattning = 4;
            Postslutsmarkor = 5;
            PostslutsmarkorsTeckenuppsattning = 6;
            Antalposter = 7;
            InnehallOchTidpunkt = 8;
            Populationsbeskrivning = 9;
            Sekretessgrad = 10;
            Personregister = 11;
            Ursprung = 12;
            Kommentar = 13;
        }

        /// <summary>
        /// This is the shortest layout, rows 0 to 9. Speltid follows Teckenuppsattning, and
        /// InnehallOchTidpunkt, Populationsbeskrivning and Ursprung have no rows, so they stay -1.
        /// </summary>
        public static void SetupWebb()
        {
            Reset();
            Filnamn = 0;
            Filtyp = 1;
            Version = 2;
            Storlek = 3;
            Teckenuppsattning = 4;
            Speltid = 5;
            Sokvag = 6;
            Sekretessgrad = 7;
            Personregister = 8;
            Kommentar = 9;
        }
    }
}
