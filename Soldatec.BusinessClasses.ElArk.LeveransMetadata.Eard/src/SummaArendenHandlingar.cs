/*
 * Plain holder for two counts, AntalArenden and AntalHandlingar.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;

public class SummaArendenHandlingar
{
    public int AntalArenden { get; set; }
    public int AntalHandlingar { get; set; }
}
