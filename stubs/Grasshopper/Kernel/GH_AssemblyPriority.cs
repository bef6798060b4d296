// Stand-in for the Grasshopper host's assembly priority hook, written from the plug-in's calls.
namespace Grasshopper.Kernel
{
    /// <summary>
    /// Run by the host when it loads a plug-in assembly, before the components are created.
    /// </summary>
    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }
}
