// Stand-in for the Grasshopper host's interval parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Interval : GH_PersistentParam<GH_Interval>
    {
    }
}
