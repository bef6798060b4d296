/*
 * Hidden Grasshopper component that tweens between exactly two profile curves, A and B, along one
 * or two guide curves and outputs a single curve. SolveInstance reads both profiles and the
 * guides, can rebuild each profile, replaces degree-2 geometry with degree-4 fits, and can refit
 * each result at its own degree. When only one guide is closed, that guide is trimmed open, and
 * the profiles are then swept along the guide or guides. The output is the isocurve at the factor,
 * mapped into the swept surface's own U domain, which is not reset here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using Braravel.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Braravel Component to tween two curves along a curve.
    /// </summary>
    public class TweenTwoCurvesAlongCurve_OBSOLETE : GH_Component
    {
        public TweenTwoCurvesAlongCurve_OBSOLETE() :
            base(
                "Tween Two Curves Along Curve",
                "Twn2CrvsCrv",
                "Tween between two curves along a guide curve (or optionally along two guide curves).",
                "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Seven inputs are registered, and SolveInstance reads them by position 0 to 6.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter(
                "Curve A",
                "A",
                "Curve along guide curve to tween from",
                GH_ParamAccess.item);

            pManager.AddCurveParameter(
                "Curve B",
                "B",
                "Curve along guide curve to tween to",
                GH_ParamAccess.item);

            pManager.AddCurveParameter(
                "Guide 1",
                "G¹",
                "Guide curve to tween along (best if flowing from Curve A to Curve B)",
                GH_ParamAccess.item);

            pManager.AddCurveParameter(
                "Guide 2",
                "G²",
                "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)",
                GH_ParamAccess.item);

            // Factor is a single item, so each solve yields one curve.
            pManager.AddNumberParameter(
                "Factor",
                "F",
                "Tween factor (0.0 = Curve A, 1.0 = Curve B)",
                GH_ParamAccess.item, 0.5);

            // Refit is a boolean: when True each profile is fit again at its own degree rather
            // than at a chosen one.
            pManager.AddBooleanParameter(
                "Refit",
                "R",
                "Optional Refit match method." +
                Environment.NewLine +
                "(False = Off, True = On)" +
                Environment.NewLine + 
                Environment.NewLine +
                "If true, Refit match method is used if possible. When input curves are refit " +
                "their control points are redistributed, added to, and removed from based on the curves curvature " +
                "without changing their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.",
                GH_ParamAccess.item, false);

            pManager.AddIntegerParameter(
                "Sample Point",
                "P",
                "Optional Sample Point match method." +
                Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " +
                Environment.NewLine +
                Environment.NewLine +
                "If an integer greater than zero, Sample Point match method is used. When input curves are sampled " +
                "their control points are recreated by equally dividing by the input integer. Sample point results in looser shaped tweens, with uniform control point distribution.",
                GH_ParamAccess.item, 0);


            // Only Guide 2 may be left empty.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter(
                    "Tween",
                    "T",
                    "Resulting tween curve along curve",
                    GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Assign inputs to local variables.
            GH_Curve crvaContainer = null;
            // Curve A, Curve B and Guide 1 must each be present and valid, otherwise the solve
            // ends with no output and no message.
            if (!DA.GetData(0, ref crvaContainer))
                return;
            if (!crvaContainer.IsValid)
                return;

            Curve crvA = null;
            crvaContainer.CastTo(out crvA);
            DA.GetData(0, ref crvA);

            GH_Curve crvbContainer = null;
            if (!DA.GetData(1, ref crvbContainer))
                return;
            if (!crvbContainer.IsValid)
                return;

            Curve crvB = null;
            crvbContainer.CastTo(out crvB);
            DA.GetData(1, ref crvB);

            // Guide curve.
            GH_Curve crvgContainer = null;
            if (!DA.GetData(2, ref crvgContainer))
                return;
            if (!crvgContainer.IsValid)
                return;

            Curve crvG = null;
            crvgContainer.CastTo(out crvG);
            DA.GetData(2, ref crvG);

            // Guide 2 curve.
            GH_Curve crvgContainer2 = null;
            Curve crvG2 = null;

            // twoGuides is true only when Guide 2 supplied data.
            bool twoGuides = DA.GetData(3, ref crvgContainer2);
            if (twoGuides)
            {
                if (!DA.GetData(3, ref crvgContainer2))
                    return;
                if (!crvgContainer2.IsValid)
                    return;

                crvgContainer2.CastTo(out crvG2);
                DA.GetData(3, ref crvG2);
            }

            // Fraction.
            double frac = 0.0;
            DA.GetData(4, ref frac);

            // Refit boolean.
            bool refit = false;
            DA.GetData(5, ref refit);

            // Sample point integer.
            int sample = 0;
            DA.GetData(6, ref sample);


            // Initialize output container.
            Curve fraction = null; // fraction curve (output)

            // A and B are processed as a two-item list so the same steps apply to both, in that
            // order.
            List<Curve> crvContainer = new List<Curve>{crvA, crvB};

            for (int i = 0; i < crvContainer.Count; i++)
            {
                if (sample > 0)
                {
                    // Rebuild to sample control points at the curve's own degree, without
                    // preserving end tangents; a null result silently keeps the curve.
                    crvContainer[i] = crvContainer[i].Rebuild(sample, crvContainer[i].Degree, false) ?? crvContainer[i];
                }

                Curve newCrv;
                // Multi-segment profiles have their degree-2 segments refit to degree 4 and are
                // rejoined, keeping only the first joined curve; the seam and domain are left as
                // the join produces them.
                if (crvContainer[i].DuplicateSegments().Length > 1)
                {
                    Curve[] crvs = crvContainer[i].DuplicateSegments();
                    for (int j = 0; j < crvs.Length; j++)
                    {
                        if (crvs[j].Degree == 2)
                        {
                            crvs[j] = crvs[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                    }

                    Curve[] newCrvs = Curve.JoinCurves(crvs);
                    newCrv = newCrvs[0];
                }
                else if (crvContainer[i].Degree == 2)
                {
                    newCrv = crvContainer[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                }
                else
                {
                    newCrv = crvContainer[i];
                }

                // Refit runs after the degree-2 handling, so it uses the degree at that point, for
                // example 4 for a profile that started as degree 2.
                if (refit)
                {
                    newCrv = newCrv.Fit(newCrv.Degree, DocumentTolerance(), DocumentAngleTolerance());
                }

                crvContainer[i] = newCrv;
            }

            // TWEEN SURFACE CREATION

            Surface sweepSrf = null;

            // Either test selects the two-rail sweep.
            if (twoGuides || crvG2 != null)
            {

                // make sure closed curves are trimmed before sent to sweep
                if (crvG.IsClosed && !crvG2.IsClosed)
                {
                    int loopNum = 1;
                    while (crvG.IsClosed)
                    {
                        Point3d tStart = crvG.PointAtLength(DocumentTolerance() * loopNum);
                        Point3d tEnd = crvG.PointAtLength(crvG.GetLength() - (DocumentTolerance() * loopNum));

                        double StartDomain;
                        crvG.ClosestPoint(tStart, out StartDomain);
                        double EndDomain;
                        crvG.ClosestPoint(tEnd, out EndDomain);

                        Interval trimDomain = new Interval(StartDomain, EndDomain);
                        trimDomain.MakeIncreasing();

                        crvG = crvG.Trim(trimDomain);

                        // Avoid possible infinite loop
                        loopNum++;
                        if (loopNum == 1000)
                            break;
                    }
                }
                if (crvG2.IsClosed && !crvG.IsClosed)
                {
                    int loopNum = 1;
                    while (crvG2.IsClosed)
                    {
                        Point3d tStart = crvG2.PointAtLength(DocumentTolerance() * loopNum);
                        Point3d tEnd = crvG2.PointAtLength(crvG2.GetLength() - (DocumentTolerance() * loopNum));

                        double StartDomain;
                        crvG2.ClosestPoint(tStart, out StartDomain);
                        double EndDomain;
                        crvG2.ClosestPoint(tEnd, out EndDomain);

                        Interval trimDomain = new Interval(StartDomain, EndDomain);
                        trimDomain.MakeIncreasing();

                        crvG2 = crvG2.Trim(trimDomain);

                        // Avoid possible infinite loop
                        loopNum++;
                        if (loopNum == 1000)
                            break;
                    }
                }

                // Guides are passed to the sweep without corner blending, with the closed argument
                // set to true; only the first surface of the first brep is used.
                Brep[] sweep = Brep.CreateFromSweep(crvG, crvG2, crvContainer, true, DocumentTolerance());
                if (sweep == null || sweep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                sweepSrf = sweep[0].Surfaces[0];
            }
            else
            {
                Brep[] sweep = Brep.CreateFromSweep(crvG, crvContainer, true, DocumentTolerance());
                if (sweep == null || sweep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                sweepSrf = sweep[0].Surfaces[0];
            }

            // Because the surface domain is not reset, ParameterAt maps the 0..1 factor into the
            // actual U domain: with U running from 2 to 6, a factor of 0.25 gives U 3. The output
            // is the isocurve at that constant U.
            double fracValue = sweepSrf.Domain(0).ParameterAt(frac);
            fraction = sweepSrf.IsoCurve(1, fracValue);
            DA.SetData(0, fraction);
        }

        // Icon and Exposure and GUID
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwn2CrvsCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // hidden keeps the component off the toolbar while existing definitions that use it
            // still load.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper identifies this component in saved definitions by this GUID, so it
                // has to stay unique and unchanged.
                return new Guid("8eeaa582-04f4-430e-88c7-d4b01a7327bf");
            }
        }
    }
}
