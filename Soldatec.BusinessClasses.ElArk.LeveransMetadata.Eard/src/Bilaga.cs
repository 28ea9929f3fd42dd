/*
 * Plain holder for one attachment's attributes; EardMetsBlandat.GetBilagor fills every property
 * except Namn from a Bilaga element's attributes.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;

public class Bilaga
{
    public string Namn { get; set; }
    public string Lank { get; set; }
    public long? Storlek { get; set; }
    public string CharacterSet { get; set; }
    public string Mimetyp { get; set; }
    public string Checksumma { get; set; }
    public string ChecksummaMetod { get; set; }
}
