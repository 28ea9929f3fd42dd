/*
 * Collects validation rules and filters them into message lists. New creates a single-value rule
 * and appends it, and the three query methods then pick error, warning or correct messages from
 * the rules still marked as tested, in the order the rules were added.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;



public class ValidationList : List<MetadataGrundfel>
{
    public MetadataEnkeltFel New(string felmeddelande, string korrektmeddelande = null, MetadataFeltyp feltyp = MetadataFeltyp.Fel)
    {
        var regel = new MetadataEnkeltFel(felmeddelande, korrektmeddelande, feltyp);
        base.Add(regel);
        return regel;
    }

    /// <summary>
    /// Only single-value rules of type Fel with the error flag set and a non-null message count
    /// here, so list and indexed rules are left out even when they hold errors.
    /// </summary>
    public List<string> HamtaEnklaFel()
    {
        return (from MetadataGrundfel f in this
                where f.Feltyp == MetadataFeltyp.Fel && f.IsTested && f.HasError && f.Felmeddelande != null &&
                f is MetadataEnkeltFel
                select f.Felmeddelande).ToList();
    }

    public List<string> HamtaVarningar()
    {
        return (from MetadataGrundfel f in this
                where f.Feltyp == MetadataFeltyp.Varning && f.IsTested && f.HasError
                select f.Felmeddelande).ToList();
    }

    public List<string> HamtaKorrektlista()
    {
        return (from MetadataGrundfel f in this
                where f.IsTested && f.HasError == false && f.KorrektMeddelande != null
                select f.KorrektMeddelande).ToList();
    }
}




public static class Extensions
{
    public static bool HasValues(this IMetadataFelCollectionWrapper felCollection)
    {
        return felCollection is not null && felCollection.Collection.Count > 0;
    }
}
