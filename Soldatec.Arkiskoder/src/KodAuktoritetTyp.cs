/*
 * Groups five code classes for authorities: the types, relation types, relation statuses, special
 * types and statuses. Each class has a table name constant. Only the type class has a method,
 * GetSingular, a switch with no state that turns a type code into lower-case text. The two status
 * classes both use 1 to 3 for the same three names.
 */
namespace Soldatec.Arkiskoder
{
    public class KodAuktoritetTyp
    {
        public const string TableName = "tbl_auktoritet_typ";
        public const int MyndighetUpphord = 1;
        public const int Myndighet = 2;
        public const int Arkivinstitution = 3;
        public const int EnhetInomMyndighetUpphord = 4;
        public const int EnhetInomMyndighet = 5;

        /// <summary>
        /// Most codes from 1 to 17 come in pairs, with the Upphord variant one below the current
        /// one (for example, 1 and 2, or 16 and 17). Depa (6) and the codes from 11 to 15 stand
        /// alone.
        /// </summary>
        public const int Depa = 6;

        public const int OrganisationUpphord = 7;
        public const int Organisation = 8;

        public const int OrganisatoriskEnhetUpphord = 9;
        public const int OrganisatoriskEnhet = 10;
        public const int Person = 11;
        public const int PersonOidentifierad = 12;
        public const int Familj = 13;
        public const int Systemauktoritet = 14;

        public const int Kongress = 15;
        public const int OrganMedOffentligtUppdragUpphord = 16;
        public const int OrganMedOffentligtUppdrag = 17;

        /// <summary>
        /// 901 and 902 lie outside the 1 to 17 run, so a range check on 1 to 17 excludes them.
        /// </summary>
        public const int AmnesordPersonInstitutionArkis1 = 901;                 // I Kartia från ARKIS1
        public const int LokalUpphovsmanKartia = 902;

        public const int Alla = 999;

        /// <summary>
        /// Returns the same text for each Upphord/current pair, so 1 and 2 both give "myndigheten"
        /// and 11 and 12 both give "personen". 902 has a case, but 901 and 999 do not, so both of
        /// those give string.Empty.
        /// </summary>
        public static string GetSingular(int auktoritetTyp)
        {
            switch (auktoritetTyp)
            {
                case MyndighetUpphord: return "myndigheten";
                case Myndighet: return "myndigheten";
                case Arkivinstitution: return "arkivinstitutionen";
                case EnhetInomMyndighetUpphord: return "enheten inom myndigheten";
                case EnhetInomMyndighet: return "enheten inom myndigheten";

                case Depa: return "depån";

                case OrganisationUpphord: return "organisationen";
                case Organisation: return "organisationen";
                case OrganisatoriskEnhetUpphord: return "den organisatoriska enheten";
                case OrganisatoriskEnhet: return "den organisatoriska enheten";
                case Person: return "personen";
                case PersonOidentifierad: return "personen";
                case Familj: return "familjen";
                case Systemauktoritet: return "systemauktoriteten";
                case Kongress: return "kongressen";
                case OrganMedOffentligtUppdragUpphord: return "organet med offentligt uppdrag";
                case OrganMedOffentligtUppdrag: return "organet med offentligt uppdrag";
                case LokalUpphovsmanKartia: return "den lokala upphovsmannen (Kartia)";
                // An empty string, not null, marks a code without a case here.
                default: return string.Empty;
            }
        }
    }

    /// <summary>
    /// Relation type codes 1 to 9 between authorities, with their table name.
    /// </summary>
    public class KodAuktoritetRelTyp
    {
        public const string TableName = "tbl_auktoritet_reltyp";
        public const int OverordnadUnderordnad = 1;
        public const int EfterfoljareForegangare = 2;
        public const int Arkivinstitution = 3;
        public const int BarnFörälder = 4;
        public const int MakaMake = 5;
        public const int SeSeHanvisningFran = 6;
        public const int SeAven = 7;
        public const int DepåLäsesal = 8;
        public const int FårPlaceraIFårPlaceras = 9;
    }
    /// <summary>
    /// Relation status codes 1 to 3, equal in value to KodAuktoritetStatus.
    /// </summary>
    public class KodStatusAuktoritetRel
    {
        public const string TableName = "tbl_kod_status_auktoritet_rel";
        public const int Godkand = 1;
        public const int Preliminar = 2;
        public const int EjGodkand = 3;

    }
    /// <summary>
    /// Holds a single special type code, 1, with its table name.
    /// </summary>
    public class KodAuktoritetSpecialtyp
    {
        public const string TableName = "tbl_auktoritet_specialtyp";
        public const int OttoWalde = 1;
    }
    /// <summary>
    /// Status codes 1 to 3 with their table name.
    /// </summary>
    public class KodAuktoritetStatus
    {
        public const string TableName = "tbl_kod_status_auktoritet";
        public const int Godkand = 1;
        public const int Preliminar = 2;
        public const int EjGodkand = 3;
    }
}
