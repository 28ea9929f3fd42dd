/*
 * Builds a converted copy of a package. ForkonverteraPaket deep-clones the input and then runs
 * every step on the clone, so the caller's object is never changed. The steps run in a fixed
 * order: clear checksums and validation flags, then the optional EBCDIC rename, key generation,
 * record-type splitting, repeating-group splitting and field unpacking. After that come the filler
 * retyping, the rebuild of the file list and the final derivation. Each step mutates the shared
 * Paket in place, and later steps depend on what earlier ones did. Keys are added into repeating
 * groups before those groups are lifted out, and both split steps replace GamlaFlatfiler, which
 * FyllFils then merges back into AllaFiler.
 */
using System;
using System.Collections.Generic;
using Force.DeepCloner;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public static class Metadatakonvertering
{
    public static Paket ForkonverteraPaket(Paket paket, Konverteringsflaggor konverteringsflaggor)
    {
        ArgumentNullException.ThrowIfNull(paket, nameof(paket));
        ArgumentNullException.ThrowIfNull(konverteringsflaggor, nameof(konverteringsflaggor));
        // Every later call mutates nyttPaket only. The clone has its own flatfiles, record types
        // and fields, so the argument keeps its original metadata.
        var nyttPaket = ObjektKlonare.Clone(paket);
        BlankaGamlaFlatfilersChecksumma(nyttPaket);
        SattValideringsflaggorTillFalse(nyttPaket);
        if (konverteringsflaggor.Ebcdic2Ascii)
        {
            MetadatakonverteraEBCDIC2ASCII(nyttPaket);
        }

        if (konverteringsflaggor.Nyckelgenerering)
        {
            // The Posttypsuppdelning flag is passed on so that foreign-key references name the
            // files the record types will have after DelaUppPosttyper runs.
            PrimarOchFrammandeNycklar(nyttPaket, konverteringsflaggor.Posttypsuppdelning);
        }

        if (konverteringsflaggor.Posttypsuppdelning)
        {
            DelaUppPosttyper(nyttPaket);
        }

        if (konverteringsflaggor.RepeterandeGrupper)
        {
            // This runs after key generation on purpose. The generated keys and the Raknare
            // counter are already inside each group's IngaendeFalt, so they move with the group
            // into its own record type.
            DelaUppRepeterandeGrupper(nyttPaket, konverteringsflaggor.Posttypsuppdelning);
        }

        if (konverteringsflaggor.PackadeFalt)
        {
            PackaUppFalt(nyttPaket);
        }

        // Filler retyping runs whatever the flags are set to.
        KonverteraFillerfalt(nyttPaket);
        nyttPaket.BatchIDAktuell = nyttPaket.BatchIDNy;
        // The split steps replaced GamlaFlatfiler with new lists, so AllaFiler must be rebuilt
        // from that list or it would still point to the pre-split flatfiles.
        FyllFils(nyttPaket);
        nyttPaket.Metadatatyp = PaketMetadatatyp.Konverterat;
        nyttPaket.DeriveMembers();
        return nyttPaket;
    }

    // Konverterar gammal metadata i XML-filen med fältnamn beskrivet via EBCDIC till ny metadata med fältnamn
    // specificerat med ASCII. Därför döps gamla flatfiler om och teckenuppsättningen sätts till ISO-8859-1
    public static void MetadatakonverteraEBCDIC2ASCII(Paket paket)
    {
        foreach (var flatfil in paket?.GamlaFlatfiler)
        {
            // Only the name and character set change; the field metadata stays as it is.
            flatfil.Filnamn = flatfil.FilnamnEfterEBCDICKonvertering;
            flatfil.Teckenuppsattning = "ISO-8859-1";
        }
    }

    // Om en posttyp med underliggande posttyper eller repeterande grupp saknar primärnyckel läggs ett nytt fält
    // in med namnet AutoGenereradPrimarNyckel. Posttyper med förälder får främmande nycklar till förälderns
    // primärnyckel, och repeterande grupper får nycklar och en räknare.
    public static void PrimarOchFrammandeNycklar(Paket nyttPaket, bool posttypsuppdelning)
    {
        // The first pass appends fields at the end of each record. Each generated field starts at
        // the current Postlangd + 1, and GenereraNyckel grows Postlangd, so several keys in a row
        // stack one after another.
        foreach (var flatfil in nyttPaket?.GamlaFlatfiler)
        {
            foreach (var posttyp in flatfil.GamlaPosttyper)
            {
                if (posttyp.UnderliggandePosttyper.Count > 0 || posttyp.HarRepeterandeGrupp)
                {
                    if (!posttyp.HarPrimarnyckel)
                    {
                        var nyckelfalt = new GammaltFalt
                        {
                            Langd = Convert.ToString(flatfil.AntalPoster).Length,
                            Namn = "AutoGenereradPrimarNyckel",
                            Datatyp = "integer"
                        };
                        posttyp.GamlaFalt.Add(GenereraNyckel(false, false,
                            nyckelfalt, posttyp, posttyp.Postlangd + 1, nyckelfalt.Langd!.Value, posttypsuppdelning));
                    }
                }

                if (posttyp.Parent != null)
                {
                    foreach (GammaltFalt nyckel in posttyp.Parent.PrimarnyckelFalt)
                    {
                        posttyp.GamlaFalt.Add(GenereraNyckel(true, false, nyckel, posttyp,
                            posttyp.Postlangd + 1, nyckel.Langd!.Value, posttypsuppdelning));
                    }
                }

                // This is called after the additions and before the second pass reads Falts and
                // PrimarnyckelFalt.
                posttyp.DeriveMembers();
            }
        }

        foreach (var flatfil in nyttPaket.GamlaFlatfiler)
        {
            foreach (var posttyp in flatfil.GamlaPosttyper)
            {
                if (posttyp.HarRepeterandeGrupp)
                {
                    // Each group grows by its inserted keys and counter, so every field and group
                    // after it must move right by the total growth of the groups before it.
                    var ackumuleradForskjutning = 0;
                    foreach (GammaltFalt falt in posttyp.Falts)
                    {
                        if (falt is RepeterandeGrupp grupp)
                        {
                            grupp.Start += ackumuleradForskjutning;
                            grupp.Slut += ackumuleradForskjutning;
                            var ingaendeFalta = new FaltList<GammaltFalt>(posttyp);
                            var antalReps = grupp.AntalRepetitioner!.Value;
                            foreach (GammaltFalt nyckel in posttyp.PrimarnyckelFalt)
                            {
                                var nyNyckel =
                                    GenereraNyckel(true, true, nyckel, posttyp, 1, nyckel.Langd!.Value * antalReps,
                                        posttypsuppdelning);
                                nyNyckel.RepeterandeGrupp = grupp;
                                nyNyckel.Primarnyckel = true;
                                ingaendeFalta.Add(nyNyckel);
                            }

                            var repTalLangd = Convert.ToString(antalReps).Length;
                            if (grupp.HarVariabeltAntalRepetitioner)
                            {
                                // When the number of repetitions varies, the counter is sized for
                                // the largest count instead of the declared one.
                                repTalLangd = Convert.ToString(grupp.FlestAntalVariablaRepetitioner).Length;
                            }

                            var raknare = new GammaltFalt
                            {
                                Langd = repTalLangd,
                                Namn = "Raknare",
                                Datatyp = "integer"
                            };
                            // The counter sits directly after the key fields inside a repetition.
                            // Example: 12 repetitions gives a counter length of 2; with a
                            // 5-character key each repetition grows by 7 and the group by 7 × 12 =
                            // 84.
                            raknare = GenereraNyckel(false, true, raknare, posttyp,
                                posttyp.PrimarnyckelFaltLangd + 1, repTalLangd * antalReps, posttypsuppdelning);
                            raknare.RepeterandeGrupp = grupp;
                            ingaendeFalta.Add(raknare);
                            var posttypskiftePerRepetition =
                                grupp.GammalPosttyp.PrimarnyckelFaltLangd + raknare.Langd!.Value;
                            var posttypskifte =
                                (grupp.GammalPosttyp.PrimarnyckelFaltLangd + raknare.Langd!.Value) * antalReps;
                            ackumuleradForskjutning += posttypskifte;
                            grupp.Slut += posttypskifte;
                            grupp.Langd += posttypskifte;
                            foreach (var ingaendeFalt in grupp.IngaendeFalt)
                            {
                                // The original inner fields move right by the width of one
                                // repetition's key and counter (7 in the example above), because
                                // those fields now come first in each occurrence.
                                ingaendeFalt.Start += posttypskiftePerRepetition;
                                ingaendeFalt.Slut += posttypskiftePerRepetition;
                                ingaendeFalta.Add(ingaendeFalt);
                            }

                            // The new field list holds the keys first, then the counter, then the
                            // original fields.
                            grupp.IngaendeFalt = ingaendeFalta;
                        }
                        else
                        {
                            falt.Start += ackumuleradForskjutning;
                            falt.Slut += ackumuleradForskjutning;
                        }
                    }

                    posttyp.DeriveMembers();
                }
            }
        }
    }

    /// <summary>
    /// Creates a new key field with the length and datatype of falt, starting at startPos. A
    /// foreign key gets the suffix "_fk", a "file.recordtype.field" reference string and a link
    /// back to falt, while a primary key or counter keeps its name. Niva is 2 inside a repeating
    /// group and 1 otherwise. Postlangd of the record type grows by postlangdsokning, which can
    /// differ from the field's own length. Example: Postlangd 100 and key length 5 give a start of
    /// 101 and a new Postlangd of 105.
    /// </summary>
    private static GammaltFalt GenereraNyckel(bool isFrammandeNyckel, bool isRepGrupp,
        GammaltFalt falt, GammalPosttyp posttyp, int startPos, int postlangdsokning, bool posttypsuppdelning)
    {
        var nyttFalt = new GammaltFalt();
        nyttFalt.Langd = falt.Langd;
        nyttFalt.Start = startPos;
        nyttFalt.BeraknaSlut();
        nyttFalt.Paket = posttyp.Flatfil.Paket;
        nyttFalt.Datatyp = falt.Datatyp;
        if (isFrammandeNyckel)
        {
            nyttFalt.Beskrivning = "Genererad främmande nyckel";
            nyttFalt.Namn = falt.Namn + "_fk";
            nyttFalt.Primarnyckel = false;
            var filnamn = falt.GammalPosttyp.FilnamnEfterKonverteringar(posttypsuppdelning, false);
            nyttFalt.FrammandeNycklar.Add(filnamn + "." + falt.GammalPosttyp.Namn + "." + falt.Namn);
            nyttFalt.FrammandeNyckelTill.Add(falt);
        }
        else
        {
            nyttFalt.Beskrivning = "Automatiskt genererad primärnyckel/räknare";
            nyttFalt.Namn = falt.Namn;
            nyttFalt.Primarnyckel = true;
        }

        if (isRepGrupp)
        {
            nyttFalt.Niva = 2;
        }
        else
        {
            nyttFalt.Niva = 1;
        }

        nyttFalt.GammalPosttyp = posttyp;
        nyttFalt.GammalPosttyp.Postlangd += postlangdsokning;
        // The name is made unique only after all other setup, so a suffixed name such as "Id_fk"
        // is also checked against existing fields.
        nyttFalt.Namn = posttyp.HamtaUniktFaltnamn(nyttFalt.Namn);
        return nyttFalt;
    }

    // Varje flatfil ska innehålla högst en posttyp. Om en flatfil innehåller mer än en posttyp så skapas
    // nya flatfiler (automatiskt genererade filnamn på dessa) för varje posttyp med respektive metadata
    public static void DelaUppPosttyper(Paket nyttPaket)
    {
        var nyaFlatfiler = new List<GammalFlatfil>();
        // Single-type flatfiles are kept unchanged. A multi-type file is replaced by one copy for
        // each record type found in the file, and record types that are not found in it are left
        // out.
        foreach (var flatfil in nyttPaket?.GamlaFlatfiler)
        {
            if (flatfil.HarFleraPosttyper)
            {
                foreach (var posttyp in flatfil.GamlaPosttyper)
                {
                    if (posttyp.FinnsIFlatfilen)
                    {
                        var nyFlatfil = flatfil.AnpassadKopiering();
                        nyFlatfil.Filnamn = posttyp.FilnamnEfterKonverteringar(true, false);
                        nyFlatfil.GamlaPosttyper.Add(posttyp);
                        nyaFlatfiler.Add(nyFlatfil);
                        // The record type now points to its copy, and its hierarchy data is
                        // removed by TaBortHierarkiskaUppgifter.
                        posttyp.Flatfil = nyFlatfil;
                        posttyp.TaBortHierarkiskaUppgifter();
                        nyFlatfil.DeriveMembers();
                    }
                }
            }
            else
            {
                nyaFlatfiler.Add(flatfil);
            }
        }

        // The list is replaced after the loop, because adding to the collection being iterated
        // would make the foreach fail.
        nyttPaket.GamlaFlatfiler = nyaFlatfiler;
    }

    // Varje repeterande grupp lyfts ut till en ny posttyp som innehåller gruppens fält, och denna typ
    // läggs i en egen flatfil.
    public static void DelaUppRepeterandeGrupper(Paket nyttPaket, bool posttypsuppdelning)
    {
        var nyaFlatfiler = new List<GammalFlatfil>();
        foreach (var flatfil in nyttPaket?.GamlaFlatfiler)
        {
            nyaFlatfiler.Add(flatfil);
            foreach (var posttyp in flatfil.GamlaPosttyper)
            {
                if (posttyp.HarRepeterandeGrupp)
                {
                    // forskjutning adds up the lengths of the groups already removed, and the
                    // fields after them move left by that amount. Example: A at 1-10, a group of
                    // length 40, then B at 51-60 gives B at 11-20 and Postlangd 20.
                    var forskjutning = 0;
                    var nyPostlangd = 0;
                    var behallnaFalt = new FaltList<GammaltFalt>(posttyp);
                    foreach (GammaltFalt falt in posttyp.Falts)
                    {
                        if (falt is RepeterandeGrupp)
                        {
                            forskjutning += (int)falt.Langd!;
                            var upLyftFlatfil = flatfil.AnpassadKopiering();
                            upLyftFlatfil.Filnamn =
                                posttyp.FilnamnRepeterandeGrupp(posttypsuppdelning, false, falt.Namn);
                            upLyftFlatfil.Paket = nyttPaket;
                            var upLyftPosttyp = new GammalPosttyp();
                            upLyftPosttyp.Namn = falt.Namn;
                            upLyftPosttyp.Flatfil = upLyftFlatfil;
                            upLyftFlatfil.GamlaPosttyper.Add(upLyftPosttyp);
                            upLyftPosttyp.GamlaFalt.Clear();
                            nyaFlatfiler.Add(upLyftFlatfil);
                            var upLyftPostlangd = 0;
                            foreach (var repFalt in (falt as RepeterandeGrupp).IngaendeFalt)
                            {
                                repFalt.GammalPosttyp = upLyftPosttyp;
                                // Fields lose one nesting level as they leave the group, so
                                // generated level-2 keys become level 1.
                                repFalt.Niva -= 1;
                                upLyftPosttyp.GamlaFalt.Add(repFalt);
                                // The length of the new record type is the sum of its fields'
                                // lengths.
                                upLyftPostlangd += (int)repFalt.Langd!;
                                repFalt.RepeterandeGrupp = null;
                            }

                            upLyftPosttyp.Postlangd = upLyftPostlangd;
                            upLyftFlatfil.DeriveMembers();
                        }
                        else
                        {
                            falt.Start = falt.Start - forskjutning;
                            falt.Slut = falt.Slut - forskjutning;
                            behallnaFalt.Add(falt);
                            nyPostlangd += (int)falt.Langd!;
                        }
                    }

                    posttyp.GamlaFalt.Clear();
                    posttyp.GamlaFalt.AddRange(behallnaFalt);
                    posttyp.Postlangd = nyPostlangd;
                    posttyp.DeriveMembers();
                }
            }
        }

        nyttPaket.GamlaFlatfiler = nyaFlatfiler;
    }

    public static void PackaUppFalt(Paket nyttPaket)
    {
        // Every field, packed or not, is resized by NormaliseradFaltlangdsdifferens. Its start
        // moves by the growth of the earlier fields, and its end moves also by its own growth.
        foreach (var flatfil in nyttPaket?.GamlaFlatfiler)
        {
            foreach (var posttyp in flatfil.GamlaPosttyper)
            {
                var samladForskjutning = 0;
                var differens = 0;
                foreach (GammaltFalt falt in posttyp.Falts)
                {
                    falt.Start += samladForskjutning;
                    differens = falt.NormaliseradFaltlangdsdifferens;
                    falt.Langd += differens;
                    falt.GammalPosttyp.Postlangd += differens;
                    samladForskjutning += differens;
                    // Example: Start 5, Slut 8, Langd 4 and a difference of 3 with no earlier
                    // shift give Start 5, Langd 7 and Slut 11. The next field then starts 3
                    // positions later.
                    falt.Slut += samladForskjutning;
                    if (falt.IsPackatFalt)
                    {
                        falt.Datatyp = "integer";
                    }
                }
            }
        }

        nyttPaket.DeriveMembers();
    }

    // Om datatypen är Filler sätts det till String och en notis läggs till i kommentarsrutan
    public static void KonverteraFillerfalt(Paket nyttPaket)
    {
        foreach (var flatfil in nyttPaket?.GamlaFlatfiler)
        {
            foreach (var posttyp in flatfil.GamlaPosttyper)
            {
                foreach (GammaltFalt falt in posttyp.Falts)
                {
                    // The match ignores case, so "FILLER" is converted too.
                    if (falt.Datatyp.Equals("filler", StringComparison.OrdinalIgnoreCase))
                    {
                        falt.Datatyp = "string";
                        // If a comment already exists, a space separates the new note from it. A
                        // null comment starts from "" before the note is appended.
                        if (!string.IsNullOrEmpty(falt.Kommentar))
                        {
                            falt.Kommentar += " ";
                        }
                        else
                        {
                            falt.Kommentar = "";
                        }

                        falt.Kommentar += "Fältet var markerat som FILLER och blankades i konverteringen.";
                    }
                }
            }
        }

        nyttPaket.DeriveMembers();
    }

    // Vid konvertering sätts alla gamla flatfilers checksummor till null.
    public static void BlankaGamlaFlatfilersChecksumma(Paket nyttPaket)
    {
        foreach (var flatfil in nyttPaket?.GamlaFlatfiler)
        {
            flatfil.Checksumma = null;
            flatfil.ChecksummaTyp = null;
        }
    }

    // Skapande av nya filer i det konverterade paketet
    public static void FyllFils(Paket nyttPaket)
    {
        // Every non-flatfile is kept in its original order, and then the current GamlaFlatfiler
        // are appended. Pre-split source flatfiles that are no longer in that list therefore drop
        // out.
        var tempFilList = new List<Fil>();
        foreach (var fil in nyttPaket?.AllaFiler)
        {
            if (fil is not GammalFlatfil)
            {
                tempFilList.Add(fil);
            }
        }

        foreach (var gammal in nyttPaket?.GamlaFlatfiler)
        {
            tempFilList.Add(gammal);
        }

        nyttPaket.AllaFiler = tempFilList;
    }

    /// <summary>
    /// Clears the "missing" and "wrong format" markers on every file, record type and field of the
    /// clone, so the converted package starts without flags carried over from the source.
    /// </summary>
    public static void SattValideringsflaggorTillFalse(Paket nyttPaket)
    {
        foreach (var fil in nyttPaket?.AllaFiler)
        {
            fil.FilstorlekSaknas = false;
            fil.FilstorlekHarFelFormat = false;
            if (fil is GammalFlatfil)
            {
                (fil as GammalFlatfil)!.AntalPosterSaknas = false;
                (fil as GammalFlatfil)!.AntalPosterHarFelFormat = false;
                foreach (var posttyp in (fil as GammalFlatfil)!.GamlaPosttyper)
                {
                    posttyp.PostlangdSaknas = false;
                    posttyp.PostlangdHarFelFormat = false;
                    foreach (GammaltFalt falt in posttyp.Falts)
                    {
                        falt.FaltLangdHarFelFormat = false;
                        falt.FaltLangdSaknas = false;
                        falt.FaltNivaHarFelFormat = false;
                        falt.FaltNivaSaknas = false;
                        falt.FaltSlutHarFelFormat = false;
                        falt.FaltSlutSaknas = false;
                        falt.FaltStartHarFelFormat = false;
                        falt.FaltStartSaknas = false;
                        falt.PrimarNyckelKolumnHarFelVarde = false;
                    }
                }
            }
        }
    }
}
