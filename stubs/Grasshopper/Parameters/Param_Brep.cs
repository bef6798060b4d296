// Stand-in for the Grasshopper host's brep parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Brep : GH_PersistentParam<GH_Brep>
    {
    }
}
