/*
 * Holds the image index constants 0, 1 and 2 for the node states.
 */
using System.Windows.Forms;

namespace Soldatec.Windows.Applications.Kontrollramverk;

internal static class NodeImages
{
    internal const int Empty = 0;
    internal const int Ok = 1;
    internal const int Error = 2;
}
