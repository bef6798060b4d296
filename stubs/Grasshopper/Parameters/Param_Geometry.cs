// Stand-in for the Grasshopper host's geometry parameter, written from the plug-in's calls.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>
    /// Holds any geometric goo: a geometric goo is kept, anything else goes through
    /// GH_Convert.ToGeometricGoo.
    /// </summary>
    public class Param_Geometry : GH_PersistentParam<IGH_GeometricGoo>
    {
        public override string TypeName
        {
            get { return "Geometry"; }
        }

        protected override IGH_GeometricGoo Cast(object data)
        {
            return data as IGH_GeometricGoo ?? GH_Convert.ToGeometricGoo(data);
        }
    }
}
