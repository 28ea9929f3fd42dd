/*
 * A file entry for an XML file that also records its schema or DTD, XSLT and CSS.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class XmlFil : Fil
{
    public string SchemaDTD { get; set; }

    public string Xslt { get; set; }

    public string Css { get; set; }
}
