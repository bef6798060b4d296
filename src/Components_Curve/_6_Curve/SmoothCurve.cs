/*
 * Smooths a curve by passing its inputs to RhinoCommon's Curve.Fair and outputs whatever that
 * returns. The start and end preservation types are checked first; any value outside 0 to 2 is
 * replaced by 0 with a warning. The angle tolerance is converted from degrees to radians before
 * the call. The step count and the deviation tolerance are passed through without any check.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class SmoothCurve : GH_Component
    {
        public SmoothCurve()
            : base("Smooth Curve", "SmoCrv",
                "Smooth a curve recursively by fairing, without changing its control point count.",
                "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to smooth", GH_ParamAccess.item);
            // Default 5; this value reaches Fair as its iteration count with no range check, so
            // zero or negative values go through unchanged.
            pManager.AddIntegerParameter("Steps", "N", "Number of recursive smoothing steps", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Start Type", "S", "Determines how the start of the curve is preserved"
                + Environment.NewLine
                + Environment.NewLine
                + "0 = Preserve start point only"
                + Environment.NewLine
                + "1 = Preserve first two points"
                + Environment.NewLine
                + "2 = Preserve first three points",
                GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("End Type", "E", "Determines how the end of the curve is preserved"
                + Environment.NewLine
                + Environment.NewLine
                + "0 = Preserve end point only"
                + Environment.NewLine
                + "1 = Preserve last two points"
                + Environment.NewLine
                + "2 = Preserve last three points",
                GH_ParamAccess.item, 0);
            // Default 1; this value is handed to Fair unchanged as its distance tolerance.
            pManager.AddNumberParameter("Deviation Tolerance", "d", "Tolerance distance the smooth curve is allowed to deviate from the curve to smooth", GH_ParamAccess.item, 1);
            // Entered in degrees; SolveInstance converts it to radians, so the default 0.05
            // becomes about 0.000873.
            pManager.AddNumberParameter("Angle Tolerance", "a", "Tolerance angle in degrees for kink smoothing", GH_ParamAccess.item, 0.05);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Smoothed", "S", "Resulting smoothed curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gh_curve = null;
            if (!DA.GetData(0, ref gh_curve)) return;
            if (!gh_curve.IsValid) return;

            Curve curve = null;
            gh_curve.CastTo(out curve);

            // Reads input 0 again directly as a Curve, overwriting the value CastTo assigned.
            DA.GetData(0, ref curve);

            int steps = 0;
            DA.GetData(1, ref steps);

            int startType = 0;
            DA.GetData(2, ref startType);

            int endType = 0;
            DA.GetData(3, ref endType);

            double deviationTolerance = 0;
            DA.GetData(4, ref deviationTolerance);

            double angleTolerance = 0;
            DA.GetData(5, ref angleTolerance);

            // A start type outside 0..2, for example 5 or -1, produces a warning and is replaced
            // by 0, which preserves only the start point.
            if(startType < 0 || startType > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid start type values are 0,1,2. Preserve start point only start type will be used because the current start type value is not in this range.");
                startType = 0;
            }

            // Handled the same way as the start type, so an end type of 3 falls back to 0 and
            // preserves only the end point.
            if (endType < 0 || endType > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid end type values are 0,1,2. Preserve end point only end type will be used because the current end type value is not in this range.");
                endType = 0;
            }

            // Dividing by 180/π converts degrees to radians: 0.05 / 57.2958 ≈ 0.000873.
            angleTolerance = angleTolerance / (180.0 / Math.PI);

            // The argument order is deviation, angle in radians, start type, end type, and then
            // the number of steps.
            Curve smoothCurve = curve.Fair(
                deviationTolerance,
                angleTolerance,
                startType,
                endType,
                steps);

            // The result of Fair is sent to the output as is, with no check.
            DA.SetData(0, smoothCurve);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfSmoCrvIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        public override Guid ComponentGuid { get { return new Guid("ae4835db-ae71-4361-8536-1a5e50386819"); } }
    }
}
