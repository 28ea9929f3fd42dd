/*
 * Returns default for null input. Otherwise it returns a deep copy made with the DeepCloner
 * library, so the copied object graph does not share mutable objects with the source.
 */
using Force.DeepCloner;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public static class ObjektKlonare
{
    public static T Clone<T>(T source)
    {
        if (source == null)
        {
            return default;
        }

        return source.DeepClone();
    }
}
