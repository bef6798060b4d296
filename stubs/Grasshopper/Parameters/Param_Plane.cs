// Stand-in for the Grasshopper host's plane parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Plane : GH_PersistentParam<GH_Plane>
    {
    }
}
