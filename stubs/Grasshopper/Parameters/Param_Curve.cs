// Stand-in for the Grasshopper host's curve parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Curve : GH_PersistentParam<GH_Curve>
    {
    }
}
