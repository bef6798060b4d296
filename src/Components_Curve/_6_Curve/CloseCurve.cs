/*
 * Closes an open curve, either by bridging its end back to its start with a blend curve of chosen
 * continuity or by moving both ends onto their shared midpoint. SolveInstance reads the curve,
 * close type, bulge and tolerance, and replaces any close type outside 0 to 3 with 0. It then
 * takes one of three paths: closed, linear or too-wide-gap curves pass through unchanged, type 3
 * moves the ends, and every other type blends and joins. Whenever the curve input is valid, both
 * outputs are written, and the boolean is true only on the two closing paths.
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
    public class CloseCurve : GH_Component
    {

        /// <summary>
        /// The base call sets the display name, nickname and description, and lists the component
        /// under the Braravel tab in its Curve group.
        /// </summary>
        public CloseCurve()
            : base("Close Curve", "ClsCrv", "Close an open curve " +
                "in a variety of ways, if curve is already closed or linear it will output with no change.", "Braravel", "Curve")
        {
        }

        //Parameter Names and Descriptions

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddCurveParameter("Curve", "C", "Curve to close"
                , GH_ParamAccess.item);

            // The number is used directly as an index into the continuity list in the blend
            // branch, so the order of these options must match that list.
            pManager.AddIntegerParameter("Close Type", "T", "Determines how "
                + "the curve is closed" + Environment.NewLine + Environment.NewLine +
                "0 = Linear" + Environment.NewLine + "1 = Tangency" + Environment.NewLine + "2 = "
                + "Curvature" + Environment.NewLine + "3 = Meet Ends",
                GH_ParamAccess.item, 0);

            pManager.AddNumberParameter("Bulge", "B", "Bulge factor for curve closing segment",
                GH_ParamAccess.item, 0.5);

            // The default of 0.0 turns the gap check off entirely; see the pass-through condition
            // below.
            pManager.AddNumberParameter("Tolerance", "t", "Optional allowable distance between"
                + " start and end of curve." + Environment.NewLine + "If gap is larger than tolerance "
                + "the curve will not close." + Environment.NewLine + "If tolerance is 0.0 the"
                + " curve will close no matter the gap size.", GH_ParamAccess.item, 0.0);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddCurveParameter("Closed", "C", "Resulting closed curve",
                GH_ParamAccess.item);

            pManager.AddBooleanParameter("Result Boolean", "R", "True if open curve was" +
                " closed, False if curve did not close or already was closed",
                GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Declaring input variables
            Curve C = null;
            GH_Curve ghCurve = null;
            // Reading through the GH_Curve wrapper first lets a missing or invalid input end the
            // solve before any output is set.
            if (!DA.GetData(0, ref ghCurve)) { return; }
            if (!ghCurve.IsValid) { return; }
            ghCurve.CastTo<Curve>(out C);
            DA.GetData(0, ref C);

            int T = 0;
            DA.GetData(1, ref T);

            double B = 0.0;
            DA.GetData(2, ref B);

            double Tol = 0.0;
            DA.GetData(3, ref Tol);

            //Declaring output variables
            Curve closeCurve;
            bool isClosed = false;

            //Error for close type values not defined as described above
            if (T < 0 || T > 3)
            {
                // Invalid values
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid close type values "
                    + "are 0,1,2,3. Linear close type will be used because the current close "
                    + "value is not in this range.");

                // Falling back to 0 keeps the later list lookup in range.
                T = 0;
            }

            //Calculating start point to end point distance to determine if tolerance check passes
            double startMidEnd = C.PointAtStart.DistanceTo(C.PointAtEnd);

            // Because && binds tighter than ||, the tolerance clause acts as one unit: a gap
            // blocks closing only when a nonzero tolerance is set and the gap reaches it. For
            // example, Tol 2 with a gap of 3 passes the curve through, Tol 2 with a gap of 1
            // closes it, and Tol 0 never blocks. A gap rejected this way raises no warning, only a
            // false result.
            if (C.IsClosed == true || C.IsLinear() == true || startMidEnd >= Tol && Tol != 0)
            {

                if (C.IsClosed == true)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "If a curve is"
                        + " already closed it cannot be closed again.");
                }

                if (C.IsLinear() == true)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "If a curve is"
                        + " linear, it cannot be closed.");
                }

                closeCurve = C;
                isClosed = false;
            }
            else if (T == 3)
            {
                // Degree-2 input is refit at the document tolerances before its ends are moved;
                // curves of any other degree are used as they are.
                if (C.Degree == 2)
                {
                    C = C.Fit(C.Degree, GH_Component.DocumentTolerance(),
                        GH_Component.DocumentAngleTolerance());
                }

                Point3d midPoint = new Point3d();

                // Half the start-to-end vector added to the start gives the midpoint. For example,
                // start (0,0,0) and end (4,2,0) give (2,1,0), and both ends are then set there.
                Vector3d midPointDistance = (C.PointAtEnd - C.PointAtStart) * 0.5;

                midPoint = C.PointAtStart + midPointDistance;

                // closeCurve refers to the same curve object as C, so the end moves below act on C
                // as well.
                closeCurve = C;
                closeCurve.SetStartPoint(midPoint);
                closeCurve.SetEndPoint(midPoint);
                isClosed = true;
            }

            else
            {

                // Index order is 0 Position, 1 Tangency, 2 Curvature, matching close types 0 to 2;
                // type 3 never reaches this list. C is passed as both inputs of CreateBlendCurve,
                // so the blend runs from C's end back to its own start with bulge B on both sides.
                // JoinCurves then merges the curve and the blend, and the first joined curve is
                // taken as the result.
                List<BlendContinuity> blendType1 = new List<BlendContinuity>();
                BlendContinuity type0 = BlendContinuity.Position;
                BlendContinuity type1 = BlendContinuity.Tangency;
                BlendContinuity type2 = BlendContinuity.Curvature;
                blendType1.Add(type0);
                blendType1.Add(type1);
                blendType1.Add(type2);

                //Creating closed blend curves
                Curve blendCurve = Curve.CreateBlendCurve(C, C, blendType1[T], B, B);

                //Combining the curve with its closing blend
                Curve[] joinArr = { C, blendCurve };

                //Joining the curve and the blend
                Curve[] blendCurves = Curve.JoinCurves(joinArr);

                //Taking the joined result
                closeCurve = blendCurves[0];
                isClosed = true;
            }

            //Setting output data
            DA.SetData(0, closeCurve);
            DA.SetData(1, isClosed);
        }

        //Icon, Exposure, & GUID

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfClsCrvIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        public override System.Guid ComponentGuid
        {
            // Grasshopper uses this GUID to identify the component in saved definitions, so
            // existing files would no longer find it if it changed.
            get { return new System.Guid("d7e8bbd8-c7fd-4640-a594-4554c6a4670f"); }
        }
    }
}
