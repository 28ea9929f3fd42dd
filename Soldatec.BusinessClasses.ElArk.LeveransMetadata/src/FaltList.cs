/*
 * A field list bound to one record type, where adding a field also links it to that record type
 * and rederives the record type's members.
 */
using System;
using System.Collections.Generic;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class FaltList<T> : List<T>
    where T : Falt
{
    private Posttyp posttyp;

    private FaltList()
    {
    }

    public FaltList(Posttyp posttyp)
    {
        this.posttyp = posttyp;
    }

    public new void Add(T item)
    {
        ArgumentNullException.ThrowIfNull(item);
        base.Add(item);
        // The link is set before rederiving, so the derivation can see the new field's record
        // type.
        item.Posttyp = posttyp;
        posttyp.DeriveMembers();
    }
}
