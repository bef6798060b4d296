// Stand-in for the Grasshopper host's generic data parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>
    /// Holds any goo: a goo is kept, text becomes a GH_String, anything else is wrapped by
    /// GH_Convert.ToGoo.
    /// </summary>
    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public override string TypeName
        {
            get { return "Generic Data"; }
        }

        protected override IGH_Goo Cast(object data)
        {
            if (data == null)
            {
                return null;
            }
            IGH_Goo goo = data as IGH_Goo;
            if (goo != null)
            {
                return goo;
            }
            string text = data as string;
            if (text != null)
            {
                return new GH_String(text);
            }
            return GH_Convert.ToGoo(data);
        }
    }
}
