// Stand-in for the Grasshopper host's generic data parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>
    /// Holds any goo: a goo is kept, text becomes a GH_String, geometry its geometric goo
    /// (GH_Convert.ToGeometricGoo), anything else a GH_ObjectWrapper.
    /// </summary>
    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public override string TypeName
        {
            get { return "Generic Data"; }
        }

        protected override IGH_Goo Cast(object data)
        {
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
            return GH_Convert.ToGeometricGoo(data) ?? (IGH_Goo)new GH_ObjectWrapper(data);
        }
    }
}
