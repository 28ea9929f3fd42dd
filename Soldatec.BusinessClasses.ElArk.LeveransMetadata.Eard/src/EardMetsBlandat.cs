/*
 * Reads attachment (Bilaga) entries and counts ArkivobjektArende and ArkivobjektHandling elements
 * in an XML document, using XPath through the inherited XmlParser helpers. Both methods that take
 * a document bind prefix "e" to the root element's namespace and replace the shared
 * NamespaceManager before querying. The file overload validates first and returns null when
 * XmlErrors holds anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Soldatec.Xml;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;

public class EardMetsBlandat : XmlParser
{
    /// <summary>
    /// Returns null rather than an empty list when validation leaves any entry in XmlErrors, so
    /// callers must check for null.
    /// </summary>
    public List<Bilaga> GetBilagor(string filnamn)
    {
        var bilagor = new List<Bilaga>();

        using (Stream stream = new FileStream(filnamn, FileMode.Open, FileAccess.Read))
        {
            XmlDocument xmlDokument = LoadAndValidate(stream, null, false);

            if (XmlErrors.Count > 0)
                return null;

            bilagor = GetBilagor(xmlDokument);
        }

        return bilagor;
    }

    public List<Bilaga> GetBilagor(XmlDocument xmlDokument)
    {
        ArgumentNullException.ThrowIfNull(xmlDokument, nameof(xmlDokument));

        var bilagor = new List<Bilaga>();

        // Replacing NamespaceManager on each call binds "e" to whatever namespace this document's
        // root uses, because XPath 1.0 cannot match namespaced elements without a prefix.
        NamespaceManager = new XmlNamespaceManager(xmlDokument.NameTable);

        NamespaceManager.AddNamespace("e", xmlDokument.DocumentElement.NamespaceURI);

        // The "//" axis finds Bilaga elements at any depth; a document with none gives an empty
        // list.
        foreach (XmlNode nod in xmlDokument.DocumentElement.SelectNodes("//e:Bilaga", NamespaceManager))
        {
            var bilaga = new Bilaga();

            // Only Lank is read with the flag set to true, the value EardMetsParser names
            // Obligatoriskt.
            bilaga.Lank = GetString(nod, "@Lank", true);
            bilaga.Storlek = GetLong(nod, "@Storlek", false);
            bilaga.Mimetyp = GetString(nod, "@Mimetyp", false);
            bilaga.CharacterSet = GetString(nod, "@CharacterSet", false);
            bilaga.Checksumma = GetString(nod, "@Checksumma", false);
            bilaga.ChecksummaMetod = GetString(nod, "@ChecksummaMetod", false);

            bilagor.Add(bilaga);
        }

        return bilagor;
    }

    public SummaArendenHandlingar GetAntalArendenOchHandlingar(XmlDocument xmlDokument)
    {
        ArgumentNullException.ThrowIfNull(xmlDokument, nameof(xmlDokument));

        var summaArendenHandlingar = new SummaArendenHandlingar();

        NamespaceManager = new XmlNamespaceManager(xmlDokument.NameTable);

        NamespaceManager.AddNamespace("e", xmlDokument.DocumentElement.NamespaceURI);

        var nodesArende = xmlDokument.DocumentElement.SelectNodes("//e:ArkivobjektArende", NamespaceManager);
        var nodesHandling = xmlDokument.DocumentElement.SelectNodes("//e:ArkivobjektHandling", NamespaceManager);

        // These are plain element counts, so a document without either element yields 0.
        summaArendenHandlingar.AntalArenden = nodesArende.Count;
        summaArendenHandlingar.AntalHandlingar = nodesHandling.Count;

        return summaArendenHandlingar;
    }
}
