// Stand-in for the Grasshopper host's colour parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Colour : GH_PersistentParam<GH_Colour>
    {
    }
}
