// Stand-in for the Grasshopper host's surface parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Surface : GH_PersistentParam<GH_Surface>
    {
    }
}
