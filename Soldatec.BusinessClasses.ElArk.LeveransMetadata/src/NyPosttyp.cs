/*
 * Record type whose fields are NyttFalt items. NyaFalt is created bound to this instance, and
 * Falts exposes it to the base class.
 */
using System;
using System.Collections.Generic;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class NyPosttyp : Posttyp
{
    public NyPosttyp(Paket paket)
    {
        NyaFalt = new FaltList<NyttFalt>(this);
        Paket = paket;
    }

    public FaltList<NyttFalt> NyaFalt { get; private set; }
    public override IEnumerable<Falt> Falts => NyaFalt;
}
