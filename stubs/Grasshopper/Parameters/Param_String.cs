// Stand-in for the Grasshopper host's text parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_String : GH_PersistentParam<GH_String>
    {
    }
}
