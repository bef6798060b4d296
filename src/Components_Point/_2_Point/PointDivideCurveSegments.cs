using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Point._2_Point
{
    /// <summary>
    /// Divides each segment of a curve into equal lengths.
    /// </summary>
    public class PointDivideCurveSegments : GH_Component
    {        
        /// <summary>
        /// Initializes a new instance of the PointDivideCurveSegments class.
        /// </summary>
        public PointDivideCurveSegments()
            : base("Point Divide Curve Segments", "PtDivCrvSegs",
                "Divide each segment of a curve into equal lengths.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Only the curve input is required to solve. Number defaults to 3 and End Point
            // defaults to false.
            pManager.AddCurveParameter("Curve", "C", "Curve with segments to divide", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number", "N", "Number of divisions per segment", GH_ParamAccess.item, 3);
            pManager.AddBooleanParameter("End Point", "E", "If the curve is closed, include the end point (point that is duplicate with the start point)", GH_ParamAccess.item,false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Division points on each curve segment", GH_ParamAccess.list);
            pManager.AddVectorParameter("Tangents", "T", "Tangent vectors at division points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Parameter values at division points", GH_ParamAccess.list);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve ghCurve = null;
            if (!DA.GetData(0, ref ghCurve) || !ghCurve.IsValid) return;
                              
           
            Curve crv = null;
            ghCurve.CastTo(out crv);
            // A second read directly into a Curve replaces the cast result with the same input.
            DA.GetData(0, ref crv);

            int num = 0;
            DA.GetData(1, ref num);

            bool includeEndPoint = false;
            DA.GetData(2, ref includeEndPoint);


            // DuplicateSegments splits polycurves and polylines into their pieces. A curve with no
            // separate pieces returns an empty array, so the whole curve then serves as its only
            // segment.
            Curve[] segments = crv.DuplicateSegments();
            List<Curve> lineSegments = segments.ToList();

            if (lineSegments.Count == 0)
            {
                lineSegments.Add(crv);
            }

            List<Point3d> pts = new List<Point3d>();

            // Each segment gives num points, starting at its own start and stopping one step short
            // of its end. The next segment's start supplies that end. Example: segments of length
            // 6 and 3 with num 3 give lengths 0, 2, 4 on the first and 0, 1, 2 on the second.
            for (int i = 0; i < lineSegments.Count; i ++ )
            {
                // New length of a segment is the original segment length divided the divide value
                double seg = (lineSegments[i].GetLength()) / num;
                
                // First point of segment doesn't require any processing
                // First point of segment can be added directly to output point list
                for (int j = 0; j < num; j ++ )
                {
                    // Pull out the point at the new defined length
                    Point3d pt = lineSegments[i].PointAtLength(seg*j);

                    // Add point to point list
                    pts.Add(pt);
                }
            }

            // The loop never produces the last segment's end, so an open curve needs it appended
            // here. On a closed curve that point coincides with the start, so it is added only on
            // request further down.
            if (!(crv.IsClosed) && num >= 1)
            {
                // Add end point
                pts.Add(crv.PointAtEnd);
            }


            // Get the parameters and tangent vectors from the input curve at the known points
            List<double> pars = new List<double>();
            List<Vector3d> tans = new List<Vector3d>();

            // PointAtLength on a segment gives positions only, so each point is projected back
            // onto the whole curve to get the parent curve's parameter and tangent.
            for (int i = 0; i < pts.Count; i++ )
            {
                double t;
                crv.ClosestPoint(pts[i], out t);
                pars.Add(t);
                tans.Add(crv.TangentAt(t));
            }

            // Fix start point and add end point
            pts[0] = crv.PointAtStart;
            // Index 0 is set to the exact domain start. On a closed curve, a closest-point search
            // at the seam could otherwise report the end parameter.
            pars[0] = crv.Domain[0];
            tans[0] = crv.TangentAt(crv.Domain[0]);

            // This runs after the projection loop, so the duplicate seam point gets the domain end
            // exactly instead of a projected parameter.
            if (includeEndPoint && crv.IsClosed)
            {
                pts.Add(crv.PointAtEnd);
                pars.Add(crv.Domain[1]);
                tans.Add(crv.TangentAt(crv.Domain[1]));
            }

            DA.SetDataList(0, pts);
            DA.SetDataList(1, tans);
            DA.SetDataList(2, pars);

        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfPtDivCrvSegsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions refer to the component by this ID.
            get { return new Guid("f1f54f84-73b8-4cbc-97e7-673e3d881490"); }
        }
    }
}
