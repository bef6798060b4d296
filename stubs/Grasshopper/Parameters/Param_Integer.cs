// Stand-in for the Grasshopper host's integer parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
    }
}
