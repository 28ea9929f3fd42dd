/*
 * Defines the rule objects kept in a ValidationList. A shared base holds the messages, the kind
 * and the tested flag. One rule type reports an error through a settable flag, and two others
 * report an error whenever their collection of offending items is non-empty.
 */
using System.Collections.Generic;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;




public abstract class MetadataGrundfel
{
    public string Felmeddelande { get; set; }
    public string KorrektMeddelande { get; private set; }
    public MetadataFeltyp Feltyp { get; set; }
    public bool IsTested { get; set; }

    public MetadataGrundfel(string felmeddelande, string korrektmeddelande = null, MetadataFeltyp feltyp = MetadataFeltyp.Fel)
    {
        this.Felmeddelande = felmeddelande;
        this.KorrektMeddelande = korrektmeddelande;
        this.Feltyp = feltyp;
        // Every rule counts as tested from the start, and code must set IsTested to false to drop
        // a rule from all three message lists.
        IsTested = true;
    }
    public abstract bool HasError { get; }
}

public class MetadataEnkeltFel : MetadataGrundfel
{
    public bool IsFel { get; set; }

    public override bool HasError
    {
        get { return IsFel; }
    }

    public MetadataEnkeltFel(string felmeddelande, string korrektmeddelande = null, MetadataFeltyp feltyp = MetadataFeltyp.Fel)
        :
        base(felmeddelande, korrektmeddelande, feltyp)
    { }

    /// <summary>
    /// With no error set this returns the correct message, which is null for rules created without
    /// one.
    /// </summary>
    public override string ToString()
    {
        if (IsFel)
            return (this.Felmeddelande);
        else
            return (this.KorrektMeddelande);
    }
}
/// <summary>
/// Används för att kontrollera enkla villkors sanning, för att placera felmeddelande i en
/// "lista"
/// </summary>
public class MetadataFelLista<T> : MetadataGrundfel, IMetadataFelCollectionWrapper
{


    public override bool HasError
    {
        get { return FelLista.Count > 0; }
    }

    /// <summary>
    /// Exposes the list through the non-generic interface so that HasValues can check the count of
    /// any wrapper.
    /// </summary>
    public System.Collections.ICollection Collection
    {
        get { return FelLista; }
    }

    public List<T> FelLista { get; private set; } = new List<T>();
    
    public MetadataFelLista(string felmeddelande, string korrektmeddelande = null)
        :
        base(felmeddelande, korrektmeddelande)
    {
    }
}


public class MetadataFelIndexerade<TK, T> : MetadataGrundfel, IMetadataFelCollectionWrapper
{
    public System.Collections.ICollection Collection
    {
        get { return FelDictionary; }
    }

    /// <summary>
    /// Counts keys, so one key listing several items still makes a single entry.
    /// </summary>
    public override bool HasError
    {
        get { return FelDictionary.Count > 0; }
    }

    public Dictionary<TK, List<T>> FelDictionary { get; private set; } = new Dictionary<TK, List<T>>();

    public MetadataFelIndexerade(string felmeddelande, string korrektmeddelande = null)
        :
        base(felmeddelande, korrektmeddelande)
    {
    }

}
