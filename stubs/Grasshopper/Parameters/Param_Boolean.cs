// Stand-in for the Grasshopper host's boolean parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
    }
}
