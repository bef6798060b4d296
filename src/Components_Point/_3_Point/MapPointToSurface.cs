using System;
using System.Linq;

using GH = Grasshopper;
using GHK = Grasshopper.Kernel;
using GHP = Grasshopper.Kernel.Parameters;
using GHT = Grasshopper.Kernel.Types;
using RH = Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Point._3_Point
{
    /// <summary>
    /// Maps a point by its closest-point parameters on the source surface and its offset from that
    /// surface, then rebuilds it at the same parameters on the target.
    /// </summary>
    public class MapPointToSurface : GHK.GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public MapPointToSurface()
            : base("Map Point To Surface", "MapPt2Srf",
                @"Map point to a target surface space from its location relative to a source surface space.",
                @"Braravel", @"Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GHK.GH_Component.GH_InputParamManager pManager)
        { 
		    pManager.AddPointParameter("Point", "P", @"Point to map", GHK.GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Source", "S", @"Base surface for initial coordinate space", GHK.GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Target", "T", @"Surface for target coordinate space", GHK.GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GHK.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Mapped", "M", "Resulting point mapped to the target surface space", GHK.GH_ParamAccess.item);
        }
        
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(GHK.IGH_DataAccess DA)
        {
            RH.Point3d initPoint = new RH.Point3d();
            DA.GetData(0, ref initPoint);

            GHT.GH_Surface gh_sourceSrf = null;
            // A missing or invalid source surface ends the solve with no output.
            if (!DA.GetData(1, ref gh_sourceSrf) || !gh_sourceSrf.IsValid) { return; }
            RH.Surface sourceSurface = null;
            gh_sourceSrf.CastTo(out sourceSurface);
            DA.GetData(1, ref sourceSurface);

            GHT.GH_Surface gh_targetSrf = null;
            if (!DA.GetData(2, ref gh_targetSrf) || !gh_targetSrf.IsValid) { return; }
            RH.Surface targetSurface = null;
            gh_targetSrf.CastTo(out targetSurface);
            DA.GetData(2, ref targetSurface);

            RH.Interval interval01 = new RH.Interval(0.0, 1.0);

            // Both surfaces are set to the same 0..1 domains so one parameter pair means the same
            // relative position on each, whatever their original domains.
            sourceSurface.SetDomain(0, interval01);
            sourceSurface.SetDomain(1, interval01);

            targetSurface.SetDomain(0, interval01);
            targetSurface.SetDomain(1, interval01);

            RH.Vector3d normalVector;
            double distance;
            double ClosestParamU;
            double ClosestParamV;

            sourceSurface.ClosestPoint(initPoint, out ClosestParamU, out ClosestParamV);
            RH.Plane ClosestSrfPlane;
            // FrameAt gives a plane at the closest point whose Z axis is the source normal, so
            // DistanceTo below comes out signed by the side of the surface the point lies on.
            sourceSurface.FrameAt(ClosestParamU, ClosestParamV, out ClosestSrfPlane);
            // The signed distance is what keeps a point above or below the source surface on the
            // matching side of the target; a point on the source maps to a point on the target.
            distance = ClosestSrfPlane.DistanceTo(initPoint);

            RH.Point3d mappedPoint = targetSurface.PointAt(ClosestParamU, ClosestParamV);
            normalVector = targetSurface.NormalAt(ClosestParamU, ClosestParamV);
            // A point 2 units off the source along its normal ends up 2 units along the target
            // normal at the same u,v.
            RH.Vector3d xformVector = normalVector * distance;
            mappedPoint.Transform(RH.Transform.Translation(xformVector));

            DA.SetData(0, mappedPoint);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfMapPt2SrfIcon;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("f95544f5-a818-4717-a219-3d4a0e9c31f9"); }
        }
        
        public override GHK.GH_Exposure Exposure
        {
            get { return GHK.GH_Exposure.tertiary; }
        }
    }
}
