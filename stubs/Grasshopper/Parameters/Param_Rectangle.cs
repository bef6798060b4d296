// Stand-in for the Grasshopper host's rectangle parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Rectangle : GH_PersistentParam<GH_Rectangle>
    {
    }
}
