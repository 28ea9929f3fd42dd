using System;
using System.Collections.Generic;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public abstract class Flatfil : Fil
{
    public abstract IEnumerable<Posttyp> Posttyper { get; }

    public int? AntalPoster { get; set; }

    public string Postslutsmarkor { get; set; }

    public bool PostslutsmarkorFinns { get; set; } = true;

    public string PostslutsmarkorsTeckenuppsattning { get; set; }

    public string Postnamn { get; set; }

    private string tabellnamn;

    public string Tabellnamn
    {
        get
        {
            // Lazily names every unnamed flat file in the package at once, not just this one, so
            // an explicitly set name is never overwritten later.
            if ((tabellnamn == null) && (Filnamn != null))
            {
                GenereraTabellnamn(Paket);
            }

            return tabellnamn;
        }
        set { tabellnamn = value; }
    }

    public bool RadslutSaknas { get; set; }

    public bool AntalPosterSaknas { get; set; }

    public bool AntalPosterHarFelFormat { get; set; }

    public string Separationstecken { get; set; }

    /// <summary>
    /// Throws unless the separator is exactly one character long.
    /// </summary>
    public char SeparationsteckenAsChar => Convert.ToChar(Separationstecken);

    public virtual void DeriveMembers() { }

    public static void GenereraTabellnamn(Paket paket)
    {
        ArgumentNullException.ThrowIfNull(paket);
        // Names already set are kept and taken, so a generated name never repeats one of them.
        var upptagnaTabellnamn = new HashSet<string>(paket.AllaFlatfiler.Where(f => f.tabellnamn != null).Select(f => f.tabellnamn));

        foreach (var flatfil in paket.AllaFlatfiler.Where(f => f.tabellnamn == null))
        {
            // Upprepad filnamn?
            if (!upptagnaTabellnamn.Add(flatfil.Filnamn))
            {
                // Ge filen ett unikt namn
                var index = 1;
                // The first free suffix is used; for example three files named a give the table
                // names a, a_1 and a_2.
                while (!upptagnaTabellnamn.Add(flatfil.Filnamn + "_" + index))
                {
                    index++;
                }

                flatfil.Tabellnamn = flatfil.Filnamn + "_" + index;
            }
            else
            {
                flatfil.Tabellnamn = flatfil.Filnamn;
            }
        }
    }
}
