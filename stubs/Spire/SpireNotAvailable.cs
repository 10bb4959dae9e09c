// Stand-in for Spire.Pdf/Spire.Doc/Spire.XLS (not served): the renderers are not here, so rendering says so.
using System;

namespace Spire;

internal static class SpireNotAvailable
{
    public static NotSupportedException Rendering(string what)
        => new($"{what}: the Spire renderer is not available in this build (stubs/Spire stands in for it).");
}
