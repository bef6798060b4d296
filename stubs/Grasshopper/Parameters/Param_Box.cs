// Stand-in for the Grasshopper host's box parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Box : GH_PersistentParam<GH_Box>
    {
    }
}
