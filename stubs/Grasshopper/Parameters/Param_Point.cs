// Stand-in for the Grasshopper host's point parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Point : GH_PersistentParam<GH_Point>
    {
    }
}
