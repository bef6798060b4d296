// Stand-in for the Grasshopper host's line parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Line : GH_PersistentParam<GH_Line>
    {
    }
}
