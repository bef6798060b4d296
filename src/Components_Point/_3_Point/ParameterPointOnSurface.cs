/*
 * Evaluates a surface at normalized {u} and {v} parameters and outputs the point and the normal
 * found there. SolveInstance reads the surface and resets both parameter domains to 0 to 1, so the
 * number inputs act as fractions of each domain. It then evaluates the position and the normal at
 * the same uv pair.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
namespace Braravel.Components.Components_Point._3_Point
{
    public class ParameterPointOnSurface : GH_Component

    {
        public ParameterPointOnSurface()
          : base("Parameter Point On Surface", "ParamPtOnSrf",
              "Locate a point on a surface from a domain dividing {u} and {v} parameter.",
              "Braravel", "Point")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to locate point on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter U", "u", "Parameter along surface {u} domain " +
                "({u}0.0 = Surface start, {u}1.0 = Surface end)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Parameter V", "v", "Parameter along surface {v} domain " +
                "({v}0.0 = Surface start, {v}1.0 = Surface end)", GH_ParamAccess.item, 0.5);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Resulting point on surface", GH_ParamAccess.item);
            pManager.AddVectorParameter("Normal", "N", "Resulting surface normal vector at point", GH_ParamAccess.item);
        }
        /// <summary>
        /// Returns with no output when the surface input cannot be read or is invalid, so nothing
        /// downstream receives a partial result.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface Surface = null;
            if (!DA.GetData(0, ref Surface))
                return;
            if (!Surface.IsValid)
                return;
            Rhino.Geometry.Surface surface = null;
            Surface.CastTo(out surface);
            DA.GetData(0, ref surface);
            double U = 0;
            DA.GetData(1, ref U);
            double V = 0;
            DA.GetData(2, ref V);
            // Reparameterizing both directions to 0 to 1 is what makes the inputs normalized: on a
            // surface whose {u} domain was 10 to 30, an input of 0.25 now reads as parameter 15.
            // The fraction is of parameter space, not of length.
            var IntervalU = new Interval(0, 1);
            var IntervalV = new Interval(0, 1);
            surface.SetDomain(0, IntervalU);
            surface.SetDomain(1, IntervalV);
            Point3d Point = surface.PointAt(U, V);
            // The normal is taken at the same uv pair as the point, so the two outputs describe
            // one location.
            Vector3d Normal = surface.NormalAt(U, V);
            DA.SetData(0, Point);
            DA.SetData(1, Normal);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfParamPtOnSrfIcon;
            }
        }
        public override GH_Exposure Exposure { get { return (GH_Exposure.tertiary); } }
        public override Guid ComponentGuid
        {
            // This identifier ties saved definitions to the component and has to stay the same.
            get { return new Guid("1A1382C9-E8B0-4d06-81D2-77EC8AFC4506"); }
        }
    }
}
