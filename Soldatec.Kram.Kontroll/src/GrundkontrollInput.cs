/*
 * Input for the folder check. The check itself appends mismatched relative paths to FilesToIgnore.
 */
namespace Soldatec.Kram.Kontroll;

public class GrundkontrollInput
{
    public string RootPath { get; set; }
    public List<string> FilesToIgnore { get; set; } = [];
    public bool ShouldGenerateChecksums { get; set; } = true;

    public bool HasMetadataErrors { get; set; } = false;
}
