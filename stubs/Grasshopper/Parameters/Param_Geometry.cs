// Stand-in for the Grasshopper host's geometry parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>
    /// Holds any geometric goo: a geometric goo is kept, anything else goes through
    /// GH_Convert.ToGeometricGoo (a goo it does not take is tried again through its ScriptVariable).
    /// </summary>
    public class Param_Geometry : GH_PersistentParam<IGH_GeometricGoo>
    {
        public override string TypeName
        {
            get { return "Geometry"; }
        }

        protected override IGH_GeometricGoo Cast(object data)
        {
            if (data == null)
            {
                return null;
            }
            IGH_GeometricGoo goo = data as IGH_GeometricGoo;
            if (goo != null)
            {
                return goo;
            }
            goo = GH_Convert.ToGeometricGoo(data);
            IGH_Goo other = data as IGH_Goo;
            if (goo == null && other != null && other.ScriptVariable() != null)
            {
                goo = GH_Convert.ToGeometricGoo(other.ScriptVariable());
            }
            return goo;
        }
    }
}
