namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public class FormatSet
{
    public string[] Teckenuppsattningar { get; private set; }
    public FileFormat[] Filformat { get; private set; }
    public string[] Datatyper { get; private set; }

    /// <summary>
    /// Only getters are declared; these sets stay null unless assigned inside this class.
    /// </summary>
    public static FormatSet AdbProjekt47 { get; private set; }

    public static FormatSet Adb2010 { get; private set; }

    public static FormatSet Xml2010 { get; private set; }

    public static FormatSet Webb2010 { get; private set; }

    public static FormatSet Database { get; private set; }

    public static FormatSet AdbXmlWarc2010 { get; private set; }
}
