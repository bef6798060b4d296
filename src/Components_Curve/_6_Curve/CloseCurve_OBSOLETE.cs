/*
 * Closes an open curve either by blending a segment across the gap between its ends or by moving
 * both ends to their midpoint. SolveInstance resets the curve's domain to [0,1] so the ends sit at
 * parameters 0 and 1, then measures the gap. It returns the curve unchanged with a false result
 * when the curve is already closed, is linear, or fails the tolerance test. Close types 0 to 2
 * select the blend continuity, and type 3 moves both ends to meet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class CloseCurve_OBSOLETE : GH_Component
    {
        public CloseCurve_OBSOLETE()
            : base("Close Curve", "ClsCrv", "Close an open curve in a variety of ways, if curve is already closed or linear it will output with no change.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to close", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Close Type", "T", "Determines how the curve is closed" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Tangency" + Environment.NewLine + "2 = Curvature" + Environment.NewLine + "3 = Meet Ends", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Bulge", "B", "Bulge factor for curve closing segment", GH_ParamAccess.item, 0.5);
            // The default tolerance of 0 turns the gap check off.
            pManager.AddNumberParameter("Tolerance", "t", "Optional allowable distance between start and end of curve." + Environment.NewLine + "If gap is larger than tolerance the curve will not close." + Environment.NewLine + "If tolerance is 0 the curve will close no matter the gap size.", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Closed", "C", "Resulting closed curve", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if open curve was closed, False if curve did not close or already was closed", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get input 
            GH_Curve ghcurve = null;
            // Nothing is output when the curve input is empty or invalid.
            if (!DA.GetData(0, ref ghcurve) || !ghcurve.IsValid)
                return;

            Curve curve = null;
            ghcurve.CastTo(out curve);

            DA.GetData(0, ref curve);

            int type = 0;
            DA.GetData(1, ref type);

            double bulge = 0.0;
            DA.GetData(2, ref bulge);

            double tol = 0.0;
            DA.GetData(3, ref tol);

            // An out-of-range close type becomes 0, the linear blend, with a remark rather than an
            // error.
            if (type < 0 || type > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid close type values are 0,1,2,3. Linear close type will be used because the current close value is not in this range.");
                type = 0;
            }

            // Define output
            Curve closed;
            bool result = false;

            // Reset domain of curve
            Interval normDom = new Interval(0.0, 1.0);
            // Normalising the domain lets PointAt(0.0) and PointAt(1.0) address the start and the
            // end. The output curve keeps this [0,1] domain.
            curve.Domain = normDom;

            double gap = curve.PointAt(0.0).DistanceTo(curve.PointAt(1.0));

            // Check if it's closed, check if it's linear, check if gap for closing curve is too large
            if (curve.IsClosed || curve.IsLinear() || (gap >= tol && tol != 0.0))
            {
                if (curve.IsClosed) { AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve is already closed."); }
                if (curve.IsLinear()) { AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve is linear, it cannot be closed."); }
                closed = curve;
                result = false;
            }
            else if (type == 3)
            {
                // Create closing point as midpoint between the start and end points
                Point3d closePt = new Point3d();
                // Adding half the end-to-start vector to the end gives the midpoint. Ends at
                // (0,0,0) and (4,0,0) meet at (2,0,0).
                Vector3d midMidVec = (curve.PointAt(0.0) - curve.PointAt(1.0)) * 0.5;
                closePt = curve.PointAt(1.0) + midMidVec;

                // Set start and end point to closing point
                closed = curve;
                // closed refers to the same object as curve, so the input curve's ends are moved
                // in place.
                closed.SetStartPoint(closePt);
                closed.SetEndPoint(closePt);

                result = true;
            }
            else
            {
                // The list index matches close types 0, 1 and 2: position, tangency and curvature.
                List<BlendContinuity> joinTypes = new List<BlendContinuity>();
                BlendContinuity pt = BlendContinuity.Position;
                BlendContinuity tan = BlendContinuity.Tangency;
                BlendContinuity curv = BlendContinuity.Curvature;
                joinTypes.Add(pt); joinTypes.Add(tan); joinTypes.Add(curv);

                // Blending the curve with itself builds a closing segment across the gap between
                // its end and its start, with the same bulge at both sides.
                Curve closeSeg = Curve.CreateBlendCurve(curve, curve, joinTypes[type], bulge, bulge);

                Curve[] joinArr = new Curve[] { curve, closeSeg };
                Curve[] closedArr = Curve.JoinCurves(joinArr);
                // Only the first curve returned by the join is output.
                closed = closedArr[0];

                result = true;
            }

            DA.SetData(0, closed);
            DA.SetData(1, result);

        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfClsCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("1ec7074a-ba8a-426c-98e9-3cc608811eb2");
            }
        }
    }
}
