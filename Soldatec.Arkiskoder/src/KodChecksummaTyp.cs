/*
 * Names the checksum type table and codes 1 to 3 for MD5, SHA1 and SHA2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodChecksummaTyp
    {
        public const string TableName = "tbl_kod_checksummatyp";
        public const int MD5 = 1;
        public const int SHA1 = 2;
        public const int SHA2 = 3;
    }
}
