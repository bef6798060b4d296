// Stand-in for the Grasshopper host's persistent parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>
    /// A parameter that keeps its own (default) data in PersistentData.
    /// </summary>
    public class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
    }
}
