// Stand-in for the Grasshopper host's component parameter lists, written from the plug-in's calls.
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
    /// <summary>A component's inputs and outputs, in registration order.</summary>
    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();

        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }
}
