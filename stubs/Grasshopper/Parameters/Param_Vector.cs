// Stand-in for the Grasshopper host's vector parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Vector : GH_PersistentParam<GH_Vector>
    {
    }
}
