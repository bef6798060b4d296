/*
 * Cuts a curve wherever it crosses a plane and keeps only the pieces on the plane's normal side;
 * the flip input keeps the other side instead. Crossing parameters come from a curve-plane
 * intersection at document tolerance, and the curve is split at them. Each piece is then
 * classified by the signed distance of its half-length point, and the kept pieces are joined
 * before output. With no crossing, the whole curve is returned and a warning is raised.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using System.Windows.Forms;
using Braravel.Properties;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class PlaneTrimCurve : GH_Component
    {

        public PlaneTrimCurve()
            : base("Plane Trim Curve", "PlnTrimCrv", "Trim (remove) the parts of a"
                + " curve on one side of a plane.", "Braravel", "Curve")
        {
        }

        //Parameter Names and Descriptions

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to trim"
                , GH_ParamAccess.item);

            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);

            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item
                ,false);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddCurveParameter("Trimmed", "T", "Resulting trimmed curves", GH_ParamAccess.list);

            pManager.AddNumberParameter("Parameters", "t", "Parameter values at the plane"
            + " curve intersection points", GH_ParamAccess.list);

            pManager.AddBooleanParameter("Intersected", "I", "True if the plane trimmed"
                + " the curve, False if the plane did not trim the curve",
                GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Declaring input variables
            Curve C = null;
            GH_Curve ghCurve = null;
            if (!DA.GetData(0, ref ghCurve)) { return; }
            if (!ghCurve.IsValid) { return; }
            ghCurve.CastTo<Curve>(out C);
            DA.GetData(0, ref C);

            Plane P = new Plane();
            DA.GetData(1, ref P);

            bool F = false;
            DA.GetData(2, ref F);

            //Declaring output variables
            List<Curve> T = new List<Curve>();

            //Flipping plane if flip is true
            if (F == true)
            {
                // Flipping reverses the normal, which swaps the side whose distances come out
                // non-negative and so swaps which pieces are kept.
                P.Flip();
            }

            bool intersects = false;

            List<double> paramsAtPlaneIntersect = new List<double>();

            CurveIntersections intersections = Intersection.CurvePlane(C, P, GH_Component.DocumentTolerance());

            // In this case the whole curve is output whichever side it lies on, the parameter list
            // stays empty, and the flag is false.
            if (intersections == null || intersections.Count == 0)
            {
                //No intersection
                intersects = false;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane does not intersect the curve.");

                //Error checks show no intersections
                T.Add(C);

            }

            else
            {
                intersects = true;

                for (int i = 0; i < intersections.Count; i++)
                {
                    // ParameterA is the parameter on the curve, the first argument of the
                    // intersection call.
                    paramsAtPlaneIntersect.Add(intersections[i].ParameterA);
                }

                Curve[] allSegments = C.Split(paramsAtPlaneIntersect);

                for (int j = 0; j < allSegments.Length; j++)
                {
                    // Each piece lies between two crossings, so one interior point tells its side.
                    // For example, with the XY plane and a +Z normal, a piece whose midpoint sits
                    // at z = -1 has distance -1 and is dropped, while a midpoint at z = 0 gives 0
                    // and the piece is kept.
                    Point3d midPoint = allSegments[j].PointAtNormalizedLength(.5);
                    double numDist = P.DistanceTo(midPoint);

                    if (numDist >= 0)
                        T.Add(allSegments[j]);
                }
            }

            // Pieces whose ends touch are merged, so the output can hold fewer curves than pieces
            // were kept.
            Curve[] joinedSegments = Curve.JoinCurves(T);
            DA.SetDataList(0, joinedSegments);
            DA.SetDataList(1, paramsAtPlaneIntersect);
            DA.SetData(2, intersects);

        }

        //Icon, Exposure, & GUID

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTrimCrvPlnIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        public override System.Guid ComponentGuid
        {
            // Grasshopper uses this GUID to identify the component in saved definitions, so it
            // must stay the same.
            get { return new System.Guid("c4227485-c7ee-4a35-a15d-c5ad7d02f311"); }
        }
    }
}
