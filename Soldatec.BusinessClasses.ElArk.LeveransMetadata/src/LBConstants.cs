/*
 * Holds a fixed array of twelve upper-case medium codes.
 */
using Soldatec.Configuration;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public static class LBConstants
{
    public static readonly string[] TillatnaMedium =
        { "DVD", "F", "LCD", "LDAT", "LGR", "LK", "LMD", "LR", "LT", "LV", "MMD", "V" };
}
