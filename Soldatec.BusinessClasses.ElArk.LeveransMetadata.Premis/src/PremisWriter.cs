/*
 * Builds a PREMIS XML metadata document that describes a delivered batch package, its files and
 * what was done to them. WritePremisToFile stores its arguments in fields, fills an in-memory
 * PremisPaket through FyllPremisPaket (one package object, file objects, and checksum, conversion,
 * control and note events), then serializes that model into a new XmlDocument in a fixed order:
 * header, objects, events, agent. In original mode each file in the package is described as
 * delivered; otherwise every flat-file record type, repeating group and unpacked field is
 * described as a derived file in the normalized package, linked back to its source. The fields
 * hold the state shared across all helpers, including one timestamp and one agent that every event
 * reuses. InfogaTjansteanteckningTillExisterandePremisfil instead loads an existing PREMIS file
 * and inserts a single service-note event into it.
 */
using Soldatec.Text.Flatfiler.Konvertering;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Premis
{
    public class PremisWriter
    {
        // ************************************* Class variables ***************************************

        private Fil addmlfil;
        /// <summary>
        /// The original package. Both modes read its batch ids and walk its AllaFiler list; in
        /// normalized mode its flat files are the sources that derived files point back to.
        /// </summary>
        private Paket Paket;
        /// <summary>
        /// Normalized package. Only normalized-mode paths read it (sizes, checksums and the file
        /// objects that receive events), so it may be null in original mode.
        /// </summary>
        private Paket NormaliseratPaket;
        /// <summary>
        /// Conversion flags; they decide the derived file names that are looked up in the
        /// normalized package.
        /// </summary>
        private Konverteringsflaggor KonvFlaggor;
        /// <summary>
        /// Agent id written into every event's linking agent and into the agent element; replaced
        /// by RALFUser in RALF mode.
        /// </summary>
        private string Agentid;
        private string Agentnamn;
        /// <summary>
        /// Target document, replaced on each public call so nodes from an earlier run are never
        /// mixed in.
        /// </summary>
        private XmlDocument doc;
        /// <summary>
        /// In-memory model filled before any XML is written; the order of its BatchFileObjects and
        /// BatchEvents lists is the order of the elements in the output.
        /// </summary>
        private PremisPaket premisPaket;
        private Konverteringslogg Konverteringslogg { get; set; }
        /// <summary>
        /// Set once per run by InitieraGlobalaVariabler, so every event created in that run carries
        /// the same eventDateTime.
        /// </summary>
        private string tidsstampel;
        /// <summary>
        /// Application name and version, copied into the eventDetail of every event.
        /// </summary>
        private string eventDetail;
        public string Tjansteanteckningsproblembeskrivning { get; private set; } = "Det blev nåt fel";
        /// <summary>
        /// Path of the service-note file; when null, no note event is added during
        /// WritePremisToFile.
        /// </summary>
        private string tjansteanteckningPath;
        /// <summary>
        /// Selects the mode: true describes the package as delivered, false describes the
        /// normalized package derived from it.
        /// </summary>
        private bool isOriginalBatch;
        /// <summary>
        /// RALF mode swaps in fixed agent and batch identifiers.
        /// </summary>
        private bool isRALF;

        /// <summary>
        /// Replaces both the caller's agent id and agent name in RALF mode.
        /// </summary>
        private const string RALFUser = "RALF-user";
        /// <summary>
        /// Replaces the batch id in identifiers, content locations and the control event's linking
        /// object in RALF mode.
        /// </summary>
        private const string RALFBatchId = "RALFSIP";

        /// <summary>
        /// Chooses between prefixed premis elements and a default namespace in every element
        /// helper; WritePremisToFile resets it to true on each call.
        /// </summary>
        private bool UsePrefix = true;
        /// <summary>
        /// Identifier type written for objects, events, linking agents and the agent.
        /// </summary>
        private string svenskPrefixOchRAInstitutionskod = "SE/RA";
        private string valideringsfel = "";

        // ************************************* Class Methods ***************************************

        // ********************************* Public methods ******************************************

        /// <summary>
        /// Main method to generate the meta data XML file
        /// </summary>
        /// <param name="addmlfil">Link to the Arkis-Datastore log file.</param>
        /// <param name="originalpaket">Link to the object holding all information about files in package.</param>
        /// <param name="normaliseratPaket">Link to the object holding all information about files in normalized package.</param>
        /// <param name="fileName">Name and path of output file.</param>
        /// <param name="konverteringsflaggor"></param>
        /// <param name="agentid">Id of agent connected with this service run.</param>
        /// <param name="agentnamn">Name of agent connected with this service run.</param>
        /// <param name="isRALF"></param>
        /// <param name="konverteringslogg">Object containing packed record information</param>
        public void WritePremisToFile(Fil addmlfil, Paket originalpaket, Paket normaliseratPaket, string fileName,
            Konverteringsflaggor konverteringsflaggor, Konverteringslogg konverteringslogg, string agentid, string agentnamn, bool isOriginalBatch,
            bool isRALF = false, string tjansteanteckningPath = null)
        {
            // Every helper reads these fields instead of parameters, so they must all be set
            // before FyllPremisPaket runs.
            this.addmlfil = addmlfil;
            UsePrefix = true;
            // A fresh model per call keeps objects and events from an earlier call on the same
            // instance out of this file.
            premisPaket = new PremisPaket();
            Paket = originalpaket;
            this.isOriginalBatch = isOriginalBatch;
            this.tjansteanteckningPath = tjansteanteckningPath;

            // Obs, if isOriginalBatch sedan NormaliseratPaket null.
            NormaliseratPaket = normaliseratPaket;
            KonvFlaggor = konverteringsflaggor;
            Konverteringslogg = konverteringslogg;
            this.isRALF = isRALF;

            // The override happens before the fields are set, so the caller's agent values are
            // ignored entirely in RALF mode.
            if (isRALF)
            {
                agentid = RALFUser;
                agentnamn = RALFUser;
            }

            Agentid = agentid;
            Agentnamn = agentnamn;

            // The model has to be complete first, because the XML methods below only iterate over
            // it and add nothing of their own apart from the header and agent.
            FyllPremisPaket();

            // These calls fix the element order under the root: declaration and root, package
            // object, file objects, events, then one agent.
            doc = new XmlDocument();
            MakeDeclarationAndHeader();
            SkapaAllaObjekt();
            SkapaAllaEvents();
            MakeAgent();

            // Writes the whole document to fileName in one step; nothing reaches disk if an
            // earlier step throws.
            doc.Save(fileName);
        }

        private void InitieraGlobalaVariabler()
        {
            // The round-trip "o" format gives an ISO 8601 local time with offset and fractional
            // seconds.
            tidsstampel = DateTime.Now.ToString("o");
            eventDetail = HamtaApplikationsnamnOchVersionnummer();
        }

        /// <summary>
        /// Reads the service-note XHTML, which throws TjansteanteckningException when the file is
        /// missing or unreadable, and adds one note event at batch level. It runs last in
        /// FyllPremisPaket, so its event follows all file events.
        /// </summary>
        private void LaggtillTjansteanteckning()
        {
            var tjansteanteckning = ReadTjansteanteckningarFromFile(tjansteanteckningPath);
            Paket paket;
            string eventIdentifierValue;
            if (isOriginalBatch)
            {
                paket = Paket;
                // In original mode the package identifier has already been set by FyllPremisPaket,
                // including the RALF override, so the note links to the same id as the package
                // object.
                eventIdentifierValue = premisPaket.BatchPackage.ObjectIdentifierValue;
            }
            else
            {
                paket = NormaliseratPaket;
                // In normalized mode the note links to the normalized package's BatchIDAktuell
                // rather than to the package object's BatchIDNy.
                eventIdentifierValue = NormaliseratPaket.BatchIDAktuell;
            }

            var tjanstanteckningsEvent = SkapaTjansteAnteckningEvent("Tjänsteanteckningar",
                eventIdentifierValue,
                paket, tjansteanteckning);

            premisPaket.BatchEvents.Add(tjanstanteckningsEvent);
        }

        private void LaggTillKontrollEvent(string batchId)
        {
            // The control event is stored at batch level only; it is not attached to any file's
            // event list.
            PremisEvent premisEvent = SkapaKontrollEvent(batchId);
            premisPaket.BatchEvents.Add(premisEvent);
        }

        private void LaggTillBatchEvent(PremisEvent eventet, Fil filen)
        {
            // The event goes both into the batch list, which is written to XML, and onto the
            // file's own list. filen must not be null, since the second Add dereferences it.
            premisPaket.BatchEvents.Add(eventet);
            filen.PremisEventList.Add(eventet);
        }

        private void FyllPremisPaket()
        {
            // Timestamp and detail are captured before any event is created, so all events share
            // them.
            InitieraGlobalaVariabler();
            if (isOriginalBatch)
            {
                // In original mode the package object is identified by the original batch id, or
                // by RALFBatchId in RALF mode.
                if (isRALF)
                    premisPaket.BatchPackage.ObjectIdentifierValue = RALFBatchId;
                else
                    premisPaket.BatchPackage.ObjectIdentifierValue = Paket.BatchIDOriginal;
            }
            else
            {
                // In normalized mode the package object takes the new batch id and a derivation
                // relationship pointing at the original batch id.
                premisPaket.BatchPackage.ObjectIdentifierValue = Paket.BatchIDNy;
                PremisRelationship relationship = SkapaNyRelationship("derivation", "has source", Paket.BatchIDOriginal);
                premisPaket.BatchPackage.relationships.Add(relationship);
            }
            premisPaket.BatchPackage.FormatName = "tar";
            premisPaket.BatchPackage.PreservationLevelValue = "full";
            premisPaket.BatchPackage.StorageMedium = "bevarandesystemet";
            // The control event always links to BatchIDOriginal; in RALF mode MakeLinkingObjectId
            // swaps that value for RALFBatchId only when the XML is written.
            LaggTillKontrollEvent(Paket.BatchIDOriginal);

            // The extra file is described before the package's own files, so its object and
            // checksum event come first in the lists.
            if (addmlfil != null)
                SkapaFilobjekt(addmlfil);

            foreach (Fil filen in Paket.AllaFiler)
            {
                // Flat files take a separate path because one delivered flat file can turn into
                // several derived files in normalized mode.
                if (filen is Flatfil)
                    SkapaFlatfilsobjekt(filen as Flatfil);
                else
                    SkapaFilobjekt(filen);
            }

            if (tjansteanteckningPath != null)
                LaggtillTjansteanteckning();
        }

        private void SkapaFlatfilsobjekt(Flatfil flatfil)
        {
            // Om originalpaketet: ett objekt för varje ursprunglig (posttypsuppdelad) flatfil.
            // Om normaliserat paket: ett objekt för varje postyp i originalpaketet.

            if (isOriginalBatch)
            {
                // Identifier example: BatchIDOriginal "B1" and PremisFilnamnMedSokvag "dir/f.txt"
                // give "B1/dir/f.txt". The same id is used as content location and as the parent
                // in the structural relationship.
                var id = Paket.BatchIDOriginal;

                if (isRALF)
                    id = RALFBatchId;

                // Original-mode flat files are described with the size and checksum of the
                // delivered file and the fixed format name "fixed".
                var file = SkapaNyttFilObjekt(id + "/" +
                                              flatfil.PremisFilnamnMedSokvag,
                                              id, "fixed",
                                              flatfil.Storlek.ToString(),
                    flatfil.Checksumma);

                premisPaket.BatchFileObjects.Add(file);

                PremisRelationship relationship = SkapaNyRelationship("structural", "is part of", id);
                file.relationships.Add(relationship);

                // One checksum event per delivered flat file; an empty checksum turns it into an
                // error event.
                var premisEvent = SkapaChecksummaEvent(id + "/" + flatfil.PremisFilnamnMedSokvag,
                    flatfil.Checksumma);

                LaggTillBatchEvent(premisEvent, flatfil);
            }
            else
            {
                // Normalized mode: each record type that is actually present in the flat file
                // yields one derived file object plus its events.
                foreach (Posttyp posttyp in flatfil.Posttyper)
                {
                    //Endast postyper som ska ingå i leveransen

                    if (posttyp.FinnsIFlatfilen)
                    {
                        string kortFilname;
                        string repFilname;
                        // For old record types the derived name depends on the record-type split
                        // and EBCDIC flags, and the path comes from the record type's own flat
                        // file.
                        if (posttyp is GammalPosttyp)
                        {
                            //Varje ny flatfil har en posttyp.
                            var gammalPosttyp = posttyp as GammalPosttyp;

                            kortFilname = gammalPosttyp.FilnamnEfterKonverteringar(KonvFlaggor.Posttypsuppdelning,
                                KonvFlaggor.Ebcdic2Ascii);

                            // Backslashes become slashes so identifiers always use forward
                            // slashes; Sokvag "a\b" with kortFilname "X.txt" gives "a/b/X.txt".
                            var sokvag = gammalPosttyp.Flatfil.Sokvag.Replace('\\', '/');
                            repFilname = gammalPosttyp.Flatfil.HarSokvag ? sokvag + "/" + kortFilname : kortFilname;
                        }
                        else
                        {
                            // Other record types keep the flat file's own name and path, so the
                            // derived identifier mirrors the original one.
                            kortFilname = flatfil.Filnamn;
                            repFilname = flatfil.PremisFilnamnMedSokvag;
                        }

                        // With BatchIDNy "B2" and repFilname "a/b/X.txt" the derived identifier is
                        // "B2/a/b/X.txt", while identOriginal keeps the original file's path.
                        var derivedIdent = Paket.BatchIDNy + "/" + repFilname;

                        var identOriginal = Paket.BatchIDOriginal + "/" + flatfil.PremisFilnamnMedSokvag;

                        // Size and checksum are looked up in the normalized package by short file
                        // name only, not by path.
                        var size = HamtaFilstorlekFranDetNormaliseradePaketet(kortFilname);
                        var checksumma = HamtaChecksummaFranDetNormaliseradePaketet(kortFilname);

                        // The normalized file found here receives all events for this derived
                        // file.
                        Fil filen = NormaliseratPaket.FindFlatfilByFilnamn(kortFilname);

                        PremisFileObject file = SkapaNyttFilObjekt(derivedIdent,
                            Paket.BatchIDNy, "fixed",
                            size,
                            checksumma);

                        // Each derived file gets two relationships: structurally part of the new
                        // batch, and derived from the original flat file.
                        PremisRelationship relationship = SkapaNyRelationship("structural", "is part of",
                            Paket.BatchIDNy);

                        file.relationships.Add(relationship);

                        relationship = SkapaNyRelationship("derivation", "has source", identOriginal);

                        file.relationships.Add(relationship);
                        premisPaket.BatchFileObjects.Add(file);

                        // A record-type split event is only written when an old flat file held
                        // several record types; a single-type file produces none.
                        if (flatfil is GammalFlatfil && (flatfil as GammalFlatfil).HarFleraPosttyper)
                        {
                            string eventDetailNote = "Ursprunglig fil: " + flatfil.Filnamn + " Posttyp: " + posttyp.Namn;

                            PremisEvent eventetPosttypsupp = SkapaKonverteringsEvent(flatfil,
                                "Posttypsuppdelning",
                                identOriginal, derivedIdent,
                                eventDetailNote);

                            LaggTillBatchEvent(eventetPosttypsupp, filen);
                        }

                        // The EBCDIC conversion event is chosen by a case-insensitive match on the
                        // character set, so "ebcdic" also counts.
                        if (flatfil.Teckenuppsattning.Equals("EBCDIC", StringComparison.OrdinalIgnoreCase))
                        {
                            string eventDetailNote = "Ursprunglig fil: " + flatfil.Filnamn;

                            PremisEvent eventetEbcdic = SkapaKonverteringsEvent(flatfil,
                                "EBCDICkonvertering",
                                identOriginal,
                                derivedIdent,
                                eventDetailNote);

                            LaggTillBatchEvent(eventetEbcdic, filen);
                        }

                        // The checksum event comes after the conversion events, so for each
                        // derived file they appear in the order split, EBCDIC, checksum.
                        var premisEvent = SkapaChecksummaEvent(derivedIdent, checksumma);

                        LaggTillBatchEvent(premisEvent, filen);

                        // Loggar alltid paket-och NULL-fält. 
                        foreach (Falt falt in posttyp.Falts)
                        {
                            // Repeating groups become files of their own and are described by
                            // SkapaRepeterandeGruppLogg; plain old fields only get a possible
                            // unpacking or filler event against this record type's file.
                            if (falt is RepeterandeGrupp)
                            {
                                SkapaRepeterandeGruppLogg(flatfil, posttyp, falt);
                            }
                            else if (falt is GammaltFalt)
                            {
                                LoggaEventuellUppackningAvFält(flatfil, posttyp, kortFilname, repFilname, falt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Describes the separate file produced for one repeating group: a file object, a split
        /// event, a checksum event, and unpacking or filler events for the fields inside the group.
        /// The caller only passes fields that are RepeterandeGrupp inside a GammalPosttyp; the
        /// casts depend on that.
        /// </summary>
        private void SkapaRepeterandeGruppLogg(Flatfil flatfil, Posttyp posttyp, Falt falt)
        {
            var repGrupp = falt as RepeterandeGrupp;

            // The group's file name is derived from the same conversion flags plus the group's
            // name, and this name is the key for size, checksum and file lookup.
            var kortFilname = (posttyp as GammalPosttyp).FilnamnRepeterandeGrupp(KonvFlaggor.Posttypsuppdelning,
                KonvFlaggor.Ebcdic2Ascii, repGrupp.Namn);

            var size = HamtaFilstorlekFranDetNormaliseradePaketet(kortFilname);
            var checksumma = HamtaChecksummaFranDetNormaliseradePaketet(kortFilname);

            // The path here comes from the flat file passed in, not from the record type's own
            // flat file as in SkapaFlatfilsobjekt.
            var sokvag = flatfil.Sokvag.Replace('\\', '/');
            var repFilname = flatfil.HarSokvag ? sokvag + "/" + kortFilname : kortFilname;

            var derivedIdent = Paket.BatchIDNy + "/" + repFilname;

            var identOriginal = Paket.BatchIDOriginal + "/" + flatfil.PremisFilnamnMedSokvag;

            PremisFileObject file = SkapaNyttFilObjekt(derivedIdent,
                Paket.BatchIDNy, "fixed",
                size,
                checksumma);

            // The relationships are added in the opposite order to SkapaFlatfilsobjekt, derivation
            // first, and the XML follows list order.
            var relationship = SkapaNyRelationship("derivation", "has source", identOriginal);
            file.relationships.Add(relationship);

            // The object is listed before its second relationship is added; that relationship
            // still appears, because the list holds this same object.
            premisPaket.BatchFileObjects.Add(file);

            relationship = SkapaNyRelationship("structural", "is part of", Paket.BatchIDNy);
            file.relationships.Add(relationship);

            Fil filen = NormaliseratPaket.FindFlatfilByFilnamn(kortFilname);

            string eventDetailNote = $"Ursprunglig fil: {flatfil.Filnamn} " +
                                     $"Posttyp: {posttyp.Namn} " +
                                     $"Repeterande grupp: {repGrupp.Namn}";

            // Split event from the original flat file to the group's derived file, with the group
            // named in the detail note.
            var eventet = SkapaKonverteringsEvent(flatfil, "Uppdelning av repeterande grupper",
                identOriginal, derivedIdent,
                eventDetailNote);

            LaggTillBatchEvent(eventet, filen);

            eventet = SkapaChecksummaEvent(derivedIdent, checksumma);

            LaggTillBatchEvent(eventet, filen);

            // Packat oh Filler-fält ska loggas
            foreach (Falt element in repGrupp.IngaendeFalt)
            {
                // The group's fields are checked against the group's file, not the record type's
                // file. Each member must be a GammaltFalt, because the check casts it and reads
                // its flags.
                LoggaEventuellUppackningAvFält(flatfil, posttyp, kortFilname, repFilname, element);
            }
        }

        /// <summary>
        /// Describes a non-flat file (extra file, work log or ordinary file) as one file object
        /// with a structural relationship and a checksum event.
        /// </summary>
        private void SkapaFilobjekt(Fil filen)
        {
            // Objekt för tillägg och vanliga filer. Inte för flatfiler.

            var id = GetBatchId(isRALF);

            // With id "B1" and PremisFilnamnMedSokvag "docs/a.pdf" the identifier is
            // "B1/docs/a.pdf".
            var ident = id + "/" + filen.PremisFilnamnMedSokvag;

            string formatNamn;

            // Format rules: the work log is "text", the extra file is "xml", everything else uses
            // its approved format name, and "xml-register" is shortened to "xml".
            if (filen == Paket.Arbetslogg)
            {
                formatNamn = "text";
            }
            else if (filen == addmlfil)
            {
                formatNamn = "xml";
            }
            else
            {
                formatNamn = filen.FilFormatInfo.ApprovedName;
            }

            if (formatNamn == "xml-register") formatNamn = "xml";

            // Size and checksum come from the file as given, in both modes; only the event's
            // target differs below.
            var file = SkapaNyttFilObjekt(ident, id,
                formatNamn, filen.Storlek.ToString(),
                filen.Checksumma);

            premisPaket.BatchFileObjects.Add(file);

            PremisRelationship relationship = SkapaNyRelationship("structural", "is part of", id);
            file.relationships.Add(relationship);

            var premisEvent = SkapaChecksummaEvent(ident, filen.Checksumma);

            // In original mode, and always for the extra file, the event goes onto the file
            // itself.
            if (isOriginalBatch || filen == addmlfil)
            {
                LaggTillBatchEvent(premisEvent, filen);
            }
            else
            {
                // In normalized mode the event goes onto the counterpart in the normalized
                // package, found by the same path and name.
                var nyttFile = NormaliseratPaket.FindFilByFilnamnAndSokvag(filen.Sokvag, filen.Filnamn, false);
                LaggTillBatchEvent(premisEvent, nyttFile);
            }
        }

        /// <summary>
        /// Precedence: RALF mode always gives RALFBatchId; otherwise normalized mode gives
        /// BatchIDNy and original mode gives BatchIDOriginal.
        /// </summary>
        private string GetBatchId(bool isRALF)
        {
            var id = Paket.BatchIDOriginal;

            if (!isOriginalBatch)
                id = Paket.BatchIDNy;

            if (isRALF)
                id = RALFBatchId;

            return id;
        }

        //Uppackat fält och null-fält loggas nu som error. 2015-08-07
        private void LoggaEventuellUppackningAvFält(Flatfil flatfil, Posttyp posttyp, string filnamn, string filnamnMedSokvag, Falt falt)
        {
            // Only packed or filler fields produce an event; any other field produces nothing.
            if ((falt as GammaltFalt).IsPackatFalt || (falt as GammaltFalt).IsFillerFalt)
            {
                string eventType;
                if ((falt as GammaltFalt).IsPackatFalt)
                {
                    eventType = "Uppackning av packat fält";
                }
                else
                {
                    eventType = "Blankning av Filler-fält";
                }

                // Source is the original flat file; result is the derived file whose name and path
                // the caller passes in, either the record type's file or a repeating group's file.
                var sourceRef = Paket.BatchIDOriginal + "/" + flatfil.PremisFilnamnMedSokvag;

                var derivedRef = Paket.BatchIDNy + "/" + filnamnMedSokvag;

                Fil filen = NormaliseratPaket.FindFlatfilByFilnamn(filnamn);

                // Example note: "Posttyp: P1 Fält: F1 Datatyp: X", extended below when the field
                // was zeroed.
                string eventDetailNote =
                    $"Posttyp: {posttyp.Namn} " +
                    $"Fält: {falt.Namn} " +
                    $"Datatyp: {falt.Datatyp}";

                string eventOutcome = "Status: OK";

                // Matching is by reference to this exact field object; SingleOrDefault throws
                // InvalidOperationException if the log holds more than one entry for it.
                var loggradeFält = Konverteringslogg.PackadeFält.SingleOrDefault(l => l.PackatFalt == falt);

                // The outcome turns to error only if the field was zeroed at least once;
                // AntalNollade 3 gives "Fältet nollades 3 ggr" followed by the two corruption
                // counts.
                if (loggradeFält != null && loggradeFält.AntalNollade > 0)
                {
                    eventOutcome = "Status: Error";
                    eventDetailNote += $". Fältet nollades {loggradeFält.AntalNollade} ggr p.g.a korrupta " +
                                       $"packade fält. {loggradeFält.AntalKorruptaBlanka} av dessa var " +
                                       $"'blanka korrupta' och {loggradeFält.AntalKorruptaÖvriga} var 'övriga korrupta'.";
                }

                var eventet = SkapaKonverteringsEvent(flatfil, eventType, sourceRef,
                    derivedRef, eventDetailNote, eventOutcome);

                // The event's own EventOutcome property is set to error for every such event,
                // while the outcome information that MakeEvent writes keeps the status computed
                // above.
                eventet.EventOutcome = "Status: Error";

                LaggTillBatchEvent(eventet, filen);
            }
        }

        // ******************************************************** XML-metoder **********************************************

        private XmlDocument MakeDeclarationAndHeader()
        {
            // Declaration
            XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            // The declaration has to be appended before the root, so that it comes first in the
            // document.
            doc.AppendChild(declaration);

            // Header
            XmlElement rootElement;
            // Prefixed mode names the root premis:premis and declares the premis prefix; otherwise
            // the root gets a default namespace declaration.
            if (UsePrefix)
            {
                rootElement = doc.CreateElement("premis", "premis", "http://xml.archive.example/PREMIS");
                AddAttribute(rootElement, "premis", "http://xml.archive.example/PREMIS", "xmlns", "http://www.w3.org/2000/xmlns/");
            }
            else
            {
                rootElement = doc.CreateElement("premis");
                AddAttribute(rootElement, "xmlns", "http://xml.archive.example/PREMIS");
            }
            doc.AppendChild(rootElement);

            // The xsi and xlink prefixes are declared on the root so every descendant can use
            // them; schemaLocation and the unprefixed version attribute follow.
            AddAttribute(rootElement, "xsi", "http://www.w3.org/2001/XMLSchema-instance", "xmlns", "http://www.w3.org/2000/xmlns/");
            AddAttribute(rootElement, "xlink", "http://www.w3.org/1999/xlink", "xmlns", "http://www.w3.org/2000/xmlns/");
            AddAttribute(rootElement, "schemaLocation", "http://xml.archive.example/PREMIS http://xml.archive.example/PREMIS/PREMIS.xsd",
                "xsi", "http://www.w3.org/2001/XMLSchema-instance");
            AddAttributeWithoutPrefix(rootElement, "version", "2.0");

            return doc;
        }

        private void SkapaAllaObjekt()
        {
            // The package object is written first, then each file object in the order it was added
            // to the model.
            MakePackageObject();

            foreach (PremisFileObject filobjekt in premisPaket.BatchFileObjects)
            {
                MakeFileObject(filobjekt);
            }
        }

        private void SkapaAllaEvents()
        {
            // Events are written in list order: control event, then the file events in the order
            // of the files, then the service note if there is one.
            foreach (PremisEvent premisEvent in premisPaket.BatchEvents)
            {
                MakeEvent(premisEvent);
            }
        }

        /// <summary>
        /// Writes one object element under the root with identifier, optional preservation level,
        /// characteristics, storage and relationships, in that order. The package object and file
        /// objects share this layout; only storage differs.
        /// </summary>
        private XmlNode MakeGrundFileObject(bool isPackage, PremisFileObject premisFileObject)
        {
            const string prefix = "premis";

            // Root
            string objectType = $"{prefix}:file";
            XmlNode root = AddEmptyElement(doc.DocumentElement, "object");
            // Both package and file objects get xsi:type "premis:file".
            AddAttribute(root, "type", objectType, "xsi", "http://www.w3.org/2001/XMLSchema-instance");

            // Identifier
            XmlNode objectIdentifier = AddEmptyElement(root, "objectIdentifier");
            AddSimpleElement(objectIdentifier, "objectIdentifierType", svenskPrefixOchRAInstitutionskod);
            AddSimpleElement(objectIdentifier, "objectIdentifierValue", premisFileObject.ObjectIdentifierValue);

            // Only the package object has a preservation level; file objects created by
            // SkapaNyttFilObjekt have none, so they get no preservationLevel element.
            if (!string.IsNullOrEmpty(premisFileObject.PreservationLevelValue))
            {
                XmlNode preservationLevel = AddEmptyElement(root, "preservationLevel");
                AddSimpleElement(preservationLevel, "preservationLevelValue", premisFileObject.PreservationLevelValue);
            }

            XmlNode objectCharacteristics = AddEmptyElement(root, "objectCharacteristics");
            // compositionLevel is always "0".
            AddSimpleElement(objectCharacteristics, "compositionLevel", "0");

            // Fixity is written only when an algorithm is set; every file object built here has
            // "MD5", so each one gets a fixity block even when its digest is empty.
            if (!string.IsNullOrEmpty(premisFileObject.MessageDigestAlgorithm))
            {
                XmlNode fixity = AddEmptyElement(objectCharacteristics, "fixity");
                AddSimpleElement(fixity, "messageDigestAlgorithm", premisFileObject.MessageDigestAlgorithm);
                AddSimpleElement(fixity, "messageDigest", premisFileObject.MessageDigest);
                AddSimpleElement(fixity, "messageDigestOriginator", premisFileObject.MessageDigestOriginator);
            }

            if (!string.IsNullOrEmpty(premisFileObject.Size))
            {
                AddSimpleElement(objectCharacteristics, "size", premisFileObject.Size);
            }

            XmlNode format = AddEmptyElement(objectCharacteristics, "format");
            XmlNode formatDesignation = AddEmptyElement(format, "formatDesignation");

            // formatName is always emitted, as an empty element when no format is known.
            if (!string.IsNullOrEmpty(premisFileObject.FormatName))
            {
                AddSimpleElement(formatDesignation, "formatName", premisFileObject.FormatName);
            }
            else
            {
                AddSimpleElement(formatDesignation, "formatName", "");
            }

            // The package object records its storage medium; file objects record a content
            // location of type "SIP" whose value is the batch id.
            if (isPackage)
            {
                XmlNode storage = AddEmptyElement(root, "storage");
                AddSimpleElement(storage, "storageMedium", premisFileObject.StorageMedium);
            }
            else
            {
                //lagring.
                XmlNode storage = AddEmptyElement(root, "storage");
                XmlNode contentLocation = AddEmptyElement(storage, "contentLocation");
                AddSimpleElement(contentLocation, "contentLocationType", "SIP");
                AddSimpleElement(contentLocation, "contentLocationValue", premisFileObject.ContentLocationValue);
            }

            // Relationships come last inside the object, in list order.
            foreach (PremisRelationship relationship in premisFileObject.relationships)
            {
                MakeRelationship(root, relationship);
            }

            return root;
        }

        private void MakePackageObject()
        {
            MakeGrundFileObject(true, premisPaket.BatchPackage);
        }

        public XmlNode MakeFileObject(PremisFileObject filobjekt)
        {
            // Throws ArgumentNullException for a null object before any node is created.
            ArgumentNullException.ThrowIfNull(filobjekt, "filobjekt");

            return MakeGrundFileObject(false, filobjekt);
        }

        /// <summary>
        /// The related identifier type is the literal "SE/RA", not the configurable prefix field.
        /// </summary>
        private void MakeRelationship(XmlNode objectNode, PremisRelationship relationship)
        {
            XmlNode root = AddEmptyElement(objectNode, "relationship");

            AddSimpleElement(root, "relationshipType", relationship.RelationshipType);
            AddSimpleElement(root, "relationshipSubType", relationship.RelationshipSubType);
            XmlNode rfi = AddEmptyElement(root, "relatedObjectIdentification");
            AddSimpleElement(rfi, "relatedObjectIdentifierType", "SE/RA");
            AddSimpleElement(rfi, "relatedObjectIdentifierValue", relationship.RelatedObjectIdentifierValue);
        }

        private void MakeEvent(PremisEvent premisevent)
        {
            MakeEvent(premisevent, null);
        }

        /// <summary>
        /// With no reference node the event is appended at the end of the root; with one it is
        /// inserted directly after that node, which is how a note event is placed in an existing
        /// file.
        /// </summary>
        private void MakeEvent(PremisEvent premisevent, XmlNode InsertEfterNoden)
        {
            // "event"
            XmlNode parent = doc.DocumentElement;
            XmlNode root;

            if (InsertEfterNoden == null)
            {
                root = AddEmptyElement(parent, "event");
            }
            else
            {
                root = InsertEmptyElementAfter(InsertEfterNoden, "event");
            }
            // "eventIdentifier"
            XmlNode eventIdentifier = AddEmptyElement(root, "eventIdentifier");
            AddSimpleElement(eventIdentifier, "eventIdentifierType", svenskPrefixOchRAInstitutionskod);
            AddSimpleElement(eventIdentifier, "eventIdentifierValue", premisevent.EventIdentifierValue);

            // "eventType"
            AddSimpleElement(root, "eventType", premisevent.EventType);

            AddSimpleElement(root, "eventDateTime", premisevent.EventDateTime);

            AddSimpleElement(root, "eventDetail", premisevent.EventDetail);

            foreach (PremisOutcomeInformation eventOutcome in premisevent.OutcomeInformation)
            {
                MakeEventOutcome(premisevent, root, eventOutcome);
            }

            foreach (PremisLinkingAgentIdentifier linkingagent in premisevent.LinkingAgentIdentifiers)
            {
                MakeLinkingAgentId(root, linkingagent);
            }

            foreach (PremisLinkingObjectIdentifier linkingObjectId in premisevent.LinkingObjectIdentifiers)
            {
                // Only events of type "Kontroll av leverans" are flagged, so only they get the
                // RALF override in MakeLinkingObjectId.
                MakeLinkingObjectId(root, linkingObjectId, premisevent.EventType == "Kontroll av leverans");
            }
        }

        /// <summary>
        /// Writes one outcome block. A detail element appears only if there is a note, a
        /// service-note XHTML or an extension string; the service note wins over the extension
        /// string when both exist.
        /// </summary>
        private void MakeEventOutcome(PremisEvent premisevent, XmlNode eventNode, PremisOutcomeInformation outcomeInfo)
        {
            var info = AddEmptyElement(eventNode, "eventOutcomeInformation");
            AddSimpleElement(info, "eventOutcome", outcomeInfo.EventOutcome);

            var addOutcomeDetail = !String.IsNullOrEmpty(outcomeInfo.EventOutcomeDetailNote) ||
                                   premisevent.EventOutcomeDetailExtensionTjansteanteckning != null ||
                                   !String.IsNullOrEmpty(outcomeInfo.EventOutcomeDetailExtension);
            if (addOutcomeDetail)
            {
                var outcomeDetail = AddEmptyElement(info, "eventOutcomeDetail");

                if (!String.IsNullOrEmpty(outcomeInfo.EventOutcomeDetailNote))
                {
                    AddSimpleElement(outcomeDetail, "eventOutcomeDetailNote", outcomeInfo.EventOutcomeDetailNote);
                }

                var elementFinns = premisevent.EventOutcomeDetailExtensionTjansteanteckning != null ||
                                   !String.IsNullOrEmpty(outcomeInfo.EventOutcomeDetailExtension);
                if (elementFinns)
                {
                    if (premisevent.EventOutcomeDetailExtensionTjansteanteckning != null)
                    {
                        // The note string is parsed only here; invalid XHTML raises
                        // TjansteanteckningException during XML writing, not when the event is
                        // created.
                        var xmlDocument = ConvertTjansteanteckningFromStringToXmlDocument(premisevent.EventOutcomeDetailExtensionTjansteanteckning);

                        var outcomeDetailExtensionNodeToStoreNewXml = AddEmptyElement(outcomeDetail, "eventOutcomeDetailExtension");

                        // A node from another XmlDocument must be imported before it can be
                        // appended; the deep import copies the whole XHTML tree.
                        var importedNodes = doc.ImportNode(xmlDocument.DocumentElement, true);
                        outcomeDetailExtensionNodeToStoreNewXml.AppendChild(importedNodes);
                    }
                    else
                    {
                        AddSimpleElement(outcomeDetail, "eventOutcomeDetailExtension", outcomeInfo.EventOutcomeDetailExtension);
                    }
                }
            }
        }

        /// <summary>
        /// The caller passes the control-event flag; the identifier type is always the configurable
        /// prefix field.
        /// </summary>
        private void MakeLinkingObjectId(XmlNode eventNode, PremisLinkingObjectIdentifier linkingobjectidentifier,
            bool isControlEvent = false)
        {
            XmlNode root = AddEmptyElement(eventNode, "linkingObjectIdentifier");
            AddSimpleElement(root, "linkingObjectIdentifierType", svenskPrefixOchRAInstitutionskod);

            // Both operands of the non-short-circuit & are evaluated; the value is replaced only
            // when RALF mode and the control-event flag are both true.
            if (isRALF & isControlEvent)
                AddSimpleElement(root, "linkingObjectIdentifierValue", RALFBatchId);
            else
                AddSimpleElement(root, "linkingObjectIdentifierValue", linkingobjectidentifier.LinkingObjectIdentifierValue);

            // Role is written only when set: "source" or "result" for conversion events, none for
            // checksum, control and note events.
            if (!string.IsNullOrEmpty(linkingobjectidentifier.LinkingObjectRole))
                AddSimpleElement(root, "linkingObjectRole", linkingobjectidentifier.LinkingObjectRole);
        }

        private void MakeLinkingAgentId(XmlNode eventNode, PremisLinkingAgentIdentifier linkingagentidentifier)
        {
            XmlNode root = AddEmptyElement(eventNode, "linkingAgentIdentifier");
            AddSimpleElement(root, "linkingAgentIdentifierType", linkingagentidentifier.LinkingAgentIdentifierType);
            AddSimpleElement(root, "linkingAgentIdentifierValue", linkingagentidentifier.LinkingAgentIdentifierValue);
        }

        /// <summary>
        /// One agent element per document, always of type "person", even in RALF mode; events point
        /// to it through the agent id.
        /// </summary>
        private void MakeAgent()
        {
            XmlNode parent = doc.DocumentElement;
            XmlNode root = AddEmptyElement(parent, "agent");
            XmlNode agentIdentifier = AddEmptyElement(root, "agentIdentifier");
            AddSimpleElement(agentIdentifier, "agentIdentifierType", svenskPrefixOchRAInstitutionskod);
            AddSimpleElement(agentIdentifier, "agentIdentifierValue", Agentid);
            AddSimpleElement(root, "agentName", Agentnamn);
            AddSimpleElement(root, "agentType", "person");
        }

        // ***************************** END XML-methods ***************************************

        // ***************************** Hjälpmetoder ******************************************

        private static string TaBortXmlDeklarationOchDocType(string htmlString)
        {
            // Text that already begins with "<html" is returned unchanged; otherwise everything
            // before the first case-insensitive "<html" is dropped, so "<?xml ...?><!DOCTYPE
            // html><html>..." becomes "<html>...". Text without "<html" gives null.
            if (htmlString.StartsWith("<html", StringComparison.OrdinalIgnoreCase))
                return htmlString;

            int indexOfHtmlTag = htmlString.IndexOf("<html", StringComparison.OrdinalIgnoreCase);

            if (indexOfHtmlTag == -1)
                return null;

            return htmlString.Substring(indexOfHtmlTag);
        }

        /// <summary>
        /// Sets the prefix on the given node and recursively on all its descendants; nodes without
        /// children are set directly instead of recursing.
        /// </summary>
        private static void SetPrefixOnAllNodes(XmlNode rotnod, string prefix)
        {
            rotnod.Prefix = prefix;

            foreach (XmlNode xmlNode in rotnod.ChildNodes)
            {
                if (xmlNode.ChildNodes.Count > 0)
                {
                    SetPrefixOnAllNodes(xmlNode, prefix);
                }
                else
                {
                    xmlNode.Prefix = prefix;
                }
            }
        }

        /// <summary>
        /// Adds one service-note event to a PREMIS file already on disk and writes the file back in
        /// place. Returns false only when saving raises XmlException; a missing or unreadable note
        /// file throws TjansteanteckningException, and other errors propagate.
        /// </summary>
        public bool InfogaTjansteanteckningTillExisterandePremisfil(Paket paket,
            string premisFilePath, string tjansteanteckningPath,
            string batchId, string agentid, string agentnamn)
        {
            Agentid = agentid;
            Agentnamn = agentnamn;

            // The new event needs the current timestamp and application detail, just as in a full
            // run.
            InitieraGlobalaVariabler();

            var tjansteanteckning = ReadTjansteanteckningarFromFile(tjansteanteckningPath);

            doc = new XmlDocument();
            doc.Load(premisFilePath);

            // Besides building the event, this also stores it on the passed package.
            var tjanstanteckningsEvent = SkapaTjansteAnteckningEvent("Tjänsteanteckningar", batchId, paket, tjansteanteckning);

            // A fresh model holds only the note event; the existing file's content is not loaded
            // into it.
            premisPaket = new PremisPaket();
            premisPaket.BatchEvents.Add(tjanstanteckningsEvent);

            var rootElement = doc.DocumentElement;

            // inför sista objektet eller eventet i filen.
            XmlNode objectNode = null;
            // The last root child whose name contains "object" or "event", case-insensitively, is
            // kept, so the note lands after the last object or event and before the agent. If none
            // matches, it is appended at the end of the root.
            foreach (XmlNode xmlNode in rootElement.ChildNodes)
            {
                if (xmlNode.Name.Contains("object", StringComparison.CurrentCultureIgnoreCase) ||
                    xmlNode.Name.Contains("event", StringComparison.CurrentCultureIgnoreCase))
                {
                    objectNode = xmlNode;
                }
            }

            MakeEvent(tjanstanteckningsEvent, objectNode);

            try
            {
                // Save overwrites the loaded file at the same path.
                doc.Save(premisFilePath);
            }
            catch (XmlException)
            {
                doc = null;
                return false;
            }

            return true;
        }

        private static string ReadTjansteanteckningarFromFile(string tjansteanteckningPath)
        {
            // File.Exists returns false for a null or empty path too, so those also raise the
            // missing-file exception.
            if (!File.Exists(tjansteanteckningPath))
                throw new TjansteanteckningException("Tjänsteanteckningsfilen kan inte hittas.");

            string tjansteanteckningXhtml = null;

            try
            {
                using (var stream = new StreamReader(tjansteanteckningPath))
                {
                    tjansteanteckningXhtml = stream.ReadToEnd();
                }

                // Everything before the html element is removed so the text can later be parsed as
                // a single XHTML root element.
                tjansteanteckningXhtml = TaBortXmlDeklarationOchDocType(tjansteanteckningXhtml);

                if (tjansteanteckningXhtml == null)
                    throw new TjansteanteckningException("Tjänsteanteckningsfilen kunde inte laddas.");
            }
            catch (IOException)
            {
                // I/O errors during reading are reported as TjansteanteckningException; the
                // original exception is not kept.
                throw new TjansteanteckningException("Tjänsteanteckningsfilen kunde inte laddas (I/O-fel).");
            }

            return tjansteanteckningXhtml;
        }

        private XmlDocument ConvertTjansteanteckningFromStringToXmlDocument(string tjansteanteckning)
        {
            var xmlDocument = new XmlDocument();
            try
            {
                // The string is parsed as plain XML only; no schema validation happens here, and
                // parse errors are wrapped with the parser's message.
                xmlDocument.LoadXml(tjansteanteckning);
            }
            catch (XmlException e)
            {
                throw new TjansteanteckningException(
                    "Tjänsteanteckningsfilen är inte giltig mot gällande xhtml-schema. " +
                    e.Message + " " + valideringsfel);
            }

            return xmlDocument;
        }

        /// <summary>
        /// Size of the normalized flat file with this short name, as a string for the object's size
        /// element.
        /// </summary>
        private string HamtaFilstorlekFranDetNormaliseradePaketet(string filnamn)
        {
            Fil normaliseradFil = NormaliseratPaket.FindFlatfilByFilnamn(filnamn);
            return normaliseradFil.Storlek.ToString();
        }

        private string HamtaChecksummaFranDetNormaliseradePaketet(string filnamn)
        {
            Fil normaliseradFil = NormaliseratPaket.FindFlatfilByFilnamn(filnamn);
            return normaliseradFil.Checksumma;
        }

        private static string HamtaApplikationsnamnOchVersionnummer()
        {
            // Example: name "App" and version "1.2" give "App;1.2".
            return Globals.Applikationsnamn + ";" + Globals.Version;
        }

        private static PremisOutcomeInformation SkapaNyttPremisOutcomeInformation(string eventOutcome,
            string eventOutcomeDetailNote)
        {
            // Empty or null arguments leave the defaults of PremisOutcomeInformation untouched.
            var nytt = new PremisOutcomeInformation();

            if (!string.IsNullOrEmpty(eventOutcome))
                nytt.EventOutcome = eventOutcome;

            if (!string.IsNullOrEmpty(eventOutcomeDetailNote))
                nytt.EventOutcomeDetailNote = eventOutcomeDetailNote;

            return nytt;
        }

        /// <summary>
        /// A null role means no linkingObjectRole element is written for this link.
        /// </summary>
        private static PremisLinkingObjectIdentifier SkapaNyttPremisLinkingObjectIdentifier(string linkingObjectRole,
            string linkingObjectIdentifierValue)
        {
            return new PremisLinkingObjectIdentifier
            {
                LinkingObjectIdentifierValue = linkingObjectIdentifierValue,
                LinkingObjectRole = linkingObjectRole
            };
        }

        private static PremisLinkingObjectIdentifier SkapaNyttSourcePremisLinkingObjectIdentifier(
            string linkingObjectIdentifierValue)
        {
            return SkapaNyttPremisLinkingObjectIdentifier("source", linkingObjectIdentifierValue);
        }

        private static PremisLinkingObjectIdentifier SkapaNyttResultPremisLinkingObjectIdentifier(
            string linkingObjectIdentifierValue)
        {
            return SkapaNyttPremisLinkingObjectIdentifier("result", linkingObjectIdentifierValue);
        }

        /// <summary>
        /// Each event gets a new GUID, the run's shared timestamp and detail, and one linking agent
        /// with the current agent id. MakeEvent writes outcomes from the OutcomeInformation list,
        /// not from the EventOutcome and note properties set here.
        /// </summary>
        private PremisEvent SkapaGrundEvent(string eventType, string eventOutcome, string eventOutcomeDetailNote)
        {
            var premisEvent = new PremisEvent
            {
                EventIdentifierValue = Guid.NewGuid().ToString(),
                EventType = eventType,
                EventDateTime = tidsstampel,
                EventDetail = eventDetail
            };

            var nyttPremisLinkingAgentIdentifier = new PremisLinkingAgentIdentifier
            {
                LinkingAgentIdentifierType = svenskPrefixOchRAInstitutionskod,
                LinkingAgentIdentifierValue = Agentid
            };

            premisEvent.LinkingAgentIdentifiers.Add(nyttPremisLinkingAgentIdentifier);

            premisEvent.EventOutcomeDetailNote = eventOutcomeDetailNote;
            premisEvent.EventOutcome = eventOutcome;

            return premisEvent;
        }

        /// <summary>
        /// Conversion events link source and result, in that order, and default to "Status: OK".
        /// OriginalFlatfil keeps a reference to the source file on the event.
        /// </summary>
        private PremisEvent SkapaKonverteringsEvent(Fil originalfil, string eventType, string sourceLinkingObjectIdentifierValue,
            string resultLinkingObjectIdentifierValue, string eventOutcomeDetailNote, string eventOutcome = "Status: OK")
        {
            var premisEvent = SkapaGrundEvent(eventType, eventOutcome, eventOutcomeDetailNote);

            premisEvent.OriginalFlatfil = originalfil;

            var premisLinkingObjectIdentifier = SkapaNyttSourcePremisLinkingObjectIdentifier(sourceLinkingObjectIdentifierValue);
            premisEvent.LinkingObjectIdentifiers.Add(premisLinkingObjectIdentifier);

            premisLinkingObjectIdentifier = SkapaNyttResultPremisLinkingObjectIdentifier(resultLinkingObjectIdentifierValue);
            premisEvent.LinkingObjectIdentifiers.Add(premisLinkingObjectIdentifier);

            var premisOutcomeInformation = SkapaNyttPremisOutcomeInformation(eventOutcome, eventOutcomeDetailNote);
            premisEvent.OutcomeInformation.Add(premisOutcomeInformation);

            return premisEvent;
        }

        /// <summary>
        /// The control event starts with no note; the fixed note referring to arbetslogg.txt is
        /// then set on the outcome entry, not on the event itself.
        /// </summary>
        private PremisEvent SkapaKontrollEvent(string linkingObjectIdentifier)
        {
            const string eventStatus = "Status: OK";
            const string eventOutcomeDetailNote = null;

            const string eventTyp = "Kontroll av leverans";

            var premisEvent = SkapaGrundEvent(eventTyp, eventStatus, eventOutcomeDetailNote);

            var premisLinkingObjectIdentifier = SkapaNyttPremisLinkingObjectIdentifier(null, linkingObjectIdentifier);
            premisEvent.LinkingObjectIdentifiers.Add(premisLinkingObjectIdentifier);

            var premisOutcomeInformation = SkapaNyttPremisOutcomeInformation(eventStatus, eventOutcomeDetailNote);
            premisEvent.OutcomeInformation.Add(premisOutcomeInformation);

            premisOutcomeInformation.EventOutcomeDetailNote = "Kontroll genomförd. Detaljerad information i filen arbetslogg.txt";

            return premisEvent;
        }

        /// <summary>
        /// An empty or null checksum gives an error event with the note "No checksum was
        /// generated."; any other value gives OK with no note.
        /// </summary>
        private PremisEvent SkapaChecksummaEvent(string linkingObjectIdentifierValue, string filChecksumma)
        {
            string eventStatus;
            string eventOutcomeDetailNote;
            const string eventTyp = "Generering av checksumma";

            if (!string.IsNullOrEmpty(filChecksumma))
            {
                eventStatus = "Status: OK";
                eventOutcomeDetailNote = null;
            }
            else
            {
                eventStatus = "Status: Error";
                eventOutcomeDetailNote = "No checksum was generated.";
            }

            var premisEvent = SkapaGrundEvent(eventTyp, eventStatus, eventOutcomeDetailNote);

            var premisLinkingObjectIdentifier = SkapaNyttPremisLinkingObjectIdentifier(null, linkingObjectIdentifierValue);
            premisEvent.LinkingObjectIdentifiers.Add(premisLinkingObjectIdentifier);

            var premisOutcomeInformation = SkapaNyttPremisOutcomeInformation(eventStatus, eventOutcomeDetailNote);
            premisEvent.OutcomeInformation.Add(premisOutcomeInformation);

            return premisEvent;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null package. Besides returning the event, it stores
        /// it on the package and keeps the raw XHTML string, which is only parsed when the event is
        /// written to XML.
        /// </summary>
        public PremisEvent SkapaTjansteAnteckningEvent(string eventType, string linkingObjectIdentifierValue, Paket paket, string tjansteanteckning)
        {
            ArgumentNullException.ThrowIfNull(paket, "paket");

            const string eventStatus = "Status: OK";
            const string eventoutcomedetailnote = "Manuellt förda anteckningar";

            var premisEvent = SkapaGrundEvent(eventType, eventStatus, eventoutcomedetailnote);

            var premisLinkingObjectIdentifier = SkapaNyttPremisLinkingObjectIdentifier(null, linkingObjectIdentifierValue);
            premisEvent.LinkingObjectIdentifiers.Add(premisLinkingObjectIdentifier);

            var premisOutcomeInformation = SkapaNyttPremisOutcomeInformation(eventStatus, eventoutcomedetailnote);
            premisEvent.OutcomeInformation.Add(premisOutcomeInformation);

            premisEvent.EventOutcomeDetailExtensionTjansteanteckning = tjansteanteckning;

            paket.PremisTjansteanteckningEvent = premisEvent;

            return premisEvent;
        }

        /// <summary>
        /// Builds a relationship value; the related identifier type is added only when it is
        /// written out.
        /// </summary>
        private static PremisRelationship SkapaNyRelationship(string relationshipType, string relationshipSubType, string relatedObjectIdentifierValue)
        {
            return new PremisRelationship
            {
                RelationshipType = relationshipType,
                RelationshipSubType = relationshipSubType,
                RelatedObjectIdentifierValue = relatedObjectIdentifierValue
            };
        }

        /// <summary>
        /// Every file object gets MD5 as algorithm and the application name as digest originator,
        /// and no preservation level.
        /// </summary>
        private static PremisFileObject SkapaNyttFilObjekt(string objectIdentifierValue, string contentLocationValue,
            string formatName, string size, string checksumma)
        {
            return new PremisFileObject
            {
                // Normal Objekt
                ObjectIdentifierValue = objectIdentifierValue,
                ContentLocationValue = contentLocationValue,
                FormatName = formatName,
                MessageDigestAlgorithm = "MD5",
                MessageDigest = checksumma,
                MessageDigestOriginator = Globals.Applikationsnamn,
                Size = size,
                PreservationLevelValue = null
            };
        }


        // ************************ XmlHelperfunctions **********************

        private XmlNode AddEmptyElement(XmlNode parent, string nodeName)
        {
            // Prefixed mode creates each element in the premis namespace with the premis prefix;
            // otherwise the element is created without that namespace.
            if (UsePrefix)
                return Soldatec.Xml.XmlHelper.AddEmptyElement(parent, nodeName, "premis", "http://xml.archive.example/PREMIS");

            return Soldatec.Xml.XmlHelper.AddEmptyElement(parent, nodeName);
        }

        private XmlNode InsertEmptyElementAfter(XmlNode refChild, string nodeName)
        {
            // Inserts the new element as the next sibling of refChild, with the same prefix rule
            // as AddEmptyElement.
            if (UsePrefix)
                return Soldatec.Xml.XmlHelper.InsertEmptyElementAfter(refChild, nodeName, "premis", "http://xml.archive.example/PREMIS");

            return Soldatec.Xml.XmlHelper.InsertEmptyElementAfter(refChild, nodeName);
        }

        private XmlNode AddSimpleElement(XmlNode parent, string nodeName, string value)
        {
            // Creates an element holding a text value, with the same prefix rule.
            if (UsePrefix)
                return Soldatec.Xml.XmlHelper.AddSimpleElement(parent, nodeName, value, "premis", "http://xml.archive.example/PREMIS");

            return Soldatec.Xml.XmlHelper.AddSimpleElement(parent, nodeName, value);
        }


        /// <summary>
        /// In the shown code this overload is only reached from the non-prefixed header branch, so
        /// there it always takes the plain path.
        /// </summary>
        private XmlAttribute AddAttribute(XmlNode parent, string name, string value)
        {
            if (UsePrefix)
                return Soldatec.Xml.XmlHelper.AddAttribute(parent, name, value, "premis", "http://xml.archive.example/PREMIS");

            return Soldatec.Xml.XmlHelper.AddAttribute(parent, name, value);
        }

        /// <summary>
        /// Used for the version attribute, which stays unprefixed in both modes.
        /// </summary>
        private static XmlAttribute AddAttributeWithoutPrefix(XmlNode parent, string name, string value)
        {
            return Soldatec.Xml.XmlHelper.AddAttribute(parent, name, value);
        }

        /// <summary>
        /// Takes an explicit prefix and namespace; the header uses it for the xmlns declarations
        /// and xsi:schemaLocation, and objects for xsi:type.
        /// </summary>
        private static XmlAttribute AddAttribute(XmlNode parent, string name, string value, string prefix, string nsuri)
        {
            return Soldatec.Xml.XmlHelper.AddAttribute(parent, name, value, prefix, nsuri);
        }
    }
}
