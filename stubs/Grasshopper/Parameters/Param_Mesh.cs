// Stand-in for the Grasshopper host's mesh parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Mesh : GH_PersistentParam<GH_Mesh>
    {
    }
}
