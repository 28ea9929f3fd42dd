/*
 * Validates a package's XML files and its XSD/XSLT files, and records the per-file results in
 * XmlFilslogg entries. Kontrollera sets the package and derives the progress step from the total
 * XML size. It then validates the XML files, reporting progress, flagging remote schemas and, for
 * Erms or Personnel packages, checking attachment links and tallying Erms cases and documents.
 * Next it checks XSD/XSLT declarations. Finally it lists the files that are not attachments, using
 * the Bilagor collected during XML validation, so this order matters.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;
using Soldatec.Xml;
using System.Xml;
using System.Xml.Schema;

namespace Soldatec.Kram.Kontroll;

/// <summary>
/// Per-file result. XmlErrors and SaknadeBilagor hold samples, while XmlErrorCount and
/// AntalSaknadeBilagor hold full counts.
/// </summary>
[Obsolete]
public class XmlFilslogg(Fil fil)
{
    public Fil Fil { get; private set; } = fil;
    public List<XmlError> XmlErrors { get; private set; } = [];
    public int XmlErrorCount { get; set; }

    public List<string> SaknadeBilagor { get; private set; } = [];
    public int AntalSaknadeBilagor { get; set; }

    public override string ToString()
    {
        return Fil.FilnamnMedSokvag + " - " + XmlErrors.Count.ToString() + " xml-fel";
    }
}

[Obsolete]
public class XmlKontroll : Baskontroll
{
    public List<XmlFilslogg> XmlFilsloggar { get; private set; } = [];

    public List<Bilaga> Bilagor { get; private set; } = [];

    public List<Fil> FilerSomInteÄrBilagor { get; private set; } = [];

    /// <summary>
    /// These sums use the full counts, not the sample lists.
    /// </summary>
    public int AntalXmlFel { get => XmlFilsloggar.Sum(l => l.XmlErrorCount); }
    public int AntalSaknadeBilagor { get => XmlFilsloggar.Sum(l => l.AntalSaknadeBilagor); }

    public override bool FinnsFel { get => AntalXmlFel > 0 || AntalSaknadeBilagor > 0; }
    public int AntalArenden { get; set; }
    public int AntalHandlingar { get; set; }

    public void Kontrollera(Paket paket)
    {
        Paket = paket;
        SättBrytpunktFörProgressBar(Paket.SammanlagdXmlfilsstorlek);

        ValideraXmlOchTaFramStatistik();
        ValideraXsdOchXslt();
        TaFramListaPåFilerSomInteÄrBilagor();
    }

    private void KontrolleraAttBilagorFinnsIMetadata(XmlDocument xmlDokument, XmlFilslogg logg)
    {
        var bilagor = new EardMetsBlandat().GetBilagor(xmlDokument);
        Bilagor.AddRange(bilagor);
        foreach (var b in bilagor)
        {
            // This is a case-insensitive substring match, so a link matching any part of a path
            // counts as found.
            var funna = Paket.AllaFiler.Any(x => x.PremisFilnamnMedSokvag.Contains(b.Lank, StringComparison.OrdinalIgnoreCase));
            if (!funna)
            {
                logg.AntalSaknadeBilagor++;
                // Counting continues past the cap and only the first links are stored. With a cap
                // of 3 and five missing links, the count is 5 and the list holds 3.
                if (logg.AntalSaknadeBilagor <= Globals.MaxAntalLoggRader)
                {
                    logg.SaknadeBilagor.Add(b.Lank);
                }
            }
        }
    }

    private static SummaArendenHandlingar HamtaAntalArendenHandlingar(XmlDocument xmlDokument)
    {
        return new EardMetsBlandat().GetAntalArendenOchHandlingar(xmlDokument);
    }

    private void ValideraXmlOchTaFramStatistik()
    {
        long totalFilstorlek = 0;
        foreach (var fil in Paket.XmlFiler)
        {
            // Files of size 0, or without a resolved full path, get no log entry. A null size
            // passes this test and adds 0.
            if (fil.Storlek != 0 && !string.IsNullOrWhiteSpace(fil.FilnamnMedTotalSokvag))
            {
                totalFilstorlek += fil.Storlek ?? 0;
                // Progress is cumulative bytes divided by the step: 700 bytes with a step of 333
                // gives 2. A zero step reports 0.
                int varde = informationsbrytpunkt > 0 ? (int)(totalFilstorlek / informationsbrytpunkt) : 0;
                UpdateProgress?.Invoke(varde);

                var logg = new XmlFilslogg(fil);

                var xmlValidator = XmlValidator.ValidateWithoutSchemaName(fil.FilnamnMedTotalSokvag, fil.Teckenuppsattning, Globals.MaxAntalLoggRader);
                logg.XmlErrors.Clear();
                logg.XmlErrors.AddRange(xmlValidator.FirstErrors);
                logg.XmlErrorCount = xmlValidator.ErrorCount;

                // Remote schemas raise XmlErrorCount before the check below, so they also block
                // the attachment and case counting.
                KontrolleraAttSchemanÄrLokala(xmlValidator.XmlDokument, logg);

                if (Paket.Typ == Pakettyp.Erms || Paket.Typ == Pakettyp.Personnel)
                {
                    if (logg.XmlErrorCount == 0)
                    {
                        KontrolleraAttBilagorFinnsIMetadata(xmlValidator.XmlDokument, logg);
                        if (Paket.Typ == Pakettyp.Erms)
                        {
                            var ah = HamtaAntalArendenHandlingar(xmlValidator.XmlDokument);
                            AntalArenden += ah.AntalArenden;
                            AntalHandlingar += ah.AntalHandlingar;
                        }
                    }
                }
                XmlFilsloggar.Add(logg);
            }
        }
    }

    private void ValideraXsdOchXslt()
    {
        foreach (var fil in Paket.XsdOchXsltFiler)
        {
            if (fil.Storlek != 0 && !string.IsNullOrWhiteSpace(fil.FilnamnMedTotalSokvag))
            {
                var logg = new XmlFilslogg(fil);

                // Here only the XML declaration is checked, with no progress report.
                var xmlValidator = XmlValidator.ValidateXmlDeclarationInXsdAndXsl(fil.FilnamnMedTotalSokvag, fil.Teckenuppsattning);
                logg.XmlErrors.AddRange(xmlValidator.FirstErrors);
                logg.XmlErrorCount = xmlValidator.ErrorCount;
                XmlFilsloggar.Add(logg);
            }
        }
    }

    private static void KontrolleraAttSchemanÄrLokala(XmlDocument doc, XmlFilslogg logg)
    {
        foreach (XmlSchema schema in doc.Schemas.Schemas())
        {
            if (schema.SourceUri != null)
            {
                // Any URI starting with http, including https, counts as remote.
                if (schema.SourceUri.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    var msg = "Schemat " + schema.SourceUri + " refererar till en web-adress. Scheman måste levereras och refereras lokalt.";
                    // Inserted first, ahead of the validator's sampled errors, and not capped.
                    logg.XmlErrors.Insert(0, new XmlError() { Message = msg });
                    logg.XmlErrorCount++;
                }
            }
        }
    }

    private void TaFramListaPåFilerSomInteÄrBilagor()
    {
        // This is an exact case-insensitive match, unlike the substring test used for missing
        // attachments, so a file can count as found there yet remain in this list.
        FilerSomInteÄrBilagor = Paket.AllaFiler.Where(f => !Bilagor.Any(b => b.Lank.Equals(f.PremisFilnamnMedSokvag, StringComparison.OrdinalIgnoreCase))).ToList();
    }
}
