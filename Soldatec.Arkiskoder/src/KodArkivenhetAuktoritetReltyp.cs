/*
 * Holds two code sets. The relation types run 1 to 8 and come with a table name. The status codes
 * run 1 to 3 and have no table name constant.
 */
namespace Soldatec.Arkiskoder
{
    public class KodArkivenhetAuktoritetReltyp
    {
        public const string TableName = "tbl_arkivenhet_auktoritet_reltyp";

        public const int Arkivbildare = 1;
        public const int IngaendeArkivbildare = 2;
        public const int Upphovsman = 3;
        public const int Amne = 4;
        public const int Arkivinstitution = 5;                  
        public const int AnsvarigEnhet = 6;         // Sändande/ansvarigt Kartia-arkiv
        public const int Avsandare = 7;
        public const int Mottagare = 8;
    }
    // Dessa koder är lika som för externa auktoriteter
    public class KodArkivenhetAuktoritetStatus
    {
        /// <summary>
        /// These three values equal KodAuktoritetStatus numerically, so the same comparisons work
        /// against either class.
        /// </summary>
        public const int Godkand = 1;
        public const int Preliminar = 2;
        public const int EjGodkand = 3;
    }
}
