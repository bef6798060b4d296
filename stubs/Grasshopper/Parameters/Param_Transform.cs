// Stand-in for the Grasshopper host's transform parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Transform : GH_PersistentParam<GH_Transform>
    {
    }
}
