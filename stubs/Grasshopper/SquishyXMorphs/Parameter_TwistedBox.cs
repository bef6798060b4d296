// Stand-in for the twisted box parameter of Grasshopper's morph library, written from the plug-in's calls.
using Grasshopper.Kernel.Parameters;

namespace SquishyXMorphs
{
    public class Parameter_TwistedBox : GH_PersistentParam<GH_TwistedBox>
    {
    }
}
