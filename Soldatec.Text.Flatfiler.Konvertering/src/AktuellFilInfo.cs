/*
 * Holds one output file's open stream, with the number of rows and the row-data bytes written to
 * it.
 */
namespace Soldatec.Text.Flatfiler.Konvertering;

public class AktuellFilInfo
{
    public System.IO.FileStream FileStream { get; set; }

    public string Filnamn { get; set; }

    public int AntalPoster { get; set; }

    public int Filstorlek { get; set; }

    public AktuellFilInfo() { }

    public AktuellFilInfo(string filnamn) => Filnamn = filnamn;
}
