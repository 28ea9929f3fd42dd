/*
 * A record-type list owned by one old flat file. Each added record type is linked to that file,
 * which then rederives all its record types and its name lookup.
 */
using System;
using System.Collections.Generic;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class GammalPosttypList : List<GammalPosttyp>
{
    private GammalFlatfil flatfil;

    private GammalPosttypList() { }

    public GammalPosttypList(GammalFlatfil flatfil)
    {
        this.flatfil = flatfil;
    }

    public new void Add(GammalPosttyp item)
    {
        ArgumentNullException.ThrowIfNull(item);
        base.Add(item);
        item.Flatfil = flatfil;
        flatfil.DeriveMembers();
    }
}
