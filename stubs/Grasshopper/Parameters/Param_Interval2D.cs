// Stand-in for the Grasshopper host's two-dimensional domain parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Interval2D : GH_PersistentParam<GH_Interval2D>
    {
    }
}
