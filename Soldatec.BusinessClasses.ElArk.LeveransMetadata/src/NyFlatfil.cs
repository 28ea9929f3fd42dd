/*
 * Models a flatfile that holds at most one record type. The Posttyp property returns null for an
 * empty list and otherwise adds or replaces the first entry, while Posttyper exposes the same list
 * through the base type.
 */
using System;
using System.Collections.Generic;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class NyFlatfil : Flatfil
{
    private List<NyPosttyp> posttyper = new();

    public NyPosttyp Posttyp
    {
        get => posttyper.Count == 0 ? null : posttyper[0];
        set
        {
            if (posttyper.Count == 0)
            {
                posttyper.Add(value);
            }
            else
            {
                posttyper[0] = value;
            }
        }
    }

    public override IEnumerable<Posttyp> Posttyper => posttyper;
}
