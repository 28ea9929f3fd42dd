/*
 * Turns a result status text into a numeric result type.
 */
namespace Soldatec.Arkiskoder;

public static class KodResultatTyp
{
    public const string TableName = "tbl_kod_resultat";
    
    public static int GetResultatTyp(string resultat)
    {
        // Only the exact text "Status: Error" gives 1. "Status: OK", any other text and null all
        // give 0.
        switch (resultat)
        {
            case "Status: OK":
                return 0;
            case "Status: Error":
                return 1;
            default:
                return 0;
        }
    }
}
