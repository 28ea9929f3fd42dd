namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Premis {
    #region PREMIS-scheman

    /// <summary>PREMIS och Xhtml schemans namespaces och länkar</summary>
    public static class PremisScheman {
        
        /// <summary>PREMIS-namespace</summary>
        public const string PremisNS = "http://xml.records.example/PREMIS";

        /// <summary>Prefix för premis-namespace.</summary>
        public const string PremisPrefix = "premis";

        /// <summary>Länk till PREMIS-schemat</summary>
        public const string PremisSchema = "http://xml.records.example/PREMIS/PREMIS.xsd";

        /// <summary>Xhtml namespace</summary>
        public const string XhtmlNS = "http://www.w3.org/1999/xhtml";

        /// <summary>Xhtml Prefix</summary>
        public const string XhtmlPrefix = "xhtml";

        /// <summary>Länk till Xhtml schemat</summary>
        public const string XhtmlSchema = "http://xml.records.example/xhtml/xhtml1-strict.xsd";
   
        /// <summary>Namespace för xsi (XML Schema Instance).</summary>
        public const string XsiNS = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>Prefix för xsi (XML Schema Instance).</summary>
        public const string XsiPrefix = "xsi";

        /// <summary>Namespace för xlink (XML Linking Language).</summary>
        public const string XlinkNS = "http://www.w3.org/1999/xlink";

        /// <summary>Prefix för xlink (XML Linking Language).</summary>
        public const string XlinkPrefix = "xlink"; 
        /// <summary>Namespace för xmlns-deklarationer (namespace default). Normalt skrivs xmlns inte ut explicit – prefixet är förstås från namespacet.</summary>
        public const string XmlnsNS = "http://www.w3.org/2000/xmlns/";

        /// <summary>Prefix för användande av namespacet för XML-deklarationen (namespace default). Normalt skrivs xmlns inte ut explicit – prefixet är förstås från namespacet.</summary>
        public const string XmlnsPrefix = "xmlns";
    }

    #endregion
}
