using static Grasshopper.Instances;
using Grasshopper.Kernel;
using Braravel.Properties;

namespace Braravel.Overrides
{
    /// <summary>
    /// Registers the shared category icon and symbol before components load, so every component
    /// using the "Braravel" tab shows them.
    /// </summary>
    public class BraravelCategoryIcon : GH_AssemblyPriority
    {
        public override GH_LoadingInstruction PriorityLoad()
        {
            ComponentServer.AddCategoryIcon("Braravel", Resources.PfCategoryIcon);
            ComponentServer.AddCategorySymbolName("Braravel", 'P');
            return GH_LoadingInstruction.Proceed;
        }
    }
}
