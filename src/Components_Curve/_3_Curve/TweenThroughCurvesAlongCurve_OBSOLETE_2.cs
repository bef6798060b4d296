/*
 * Defines a hidden Grasshopper component that sweeps an ordered list of curves along one or two
 * guides and returns isocurves of that surface at fractional curve indices. SolveInstance first
 * decodes each factor into a span index and a fraction. It then rebuilds, refits and simplifies
 * every curve and sweeps them into one surface whose domains are reset to 0 to 1. Each curve's
 * position along the surface's first direction is estimated, and each factor is interpolated
 * between the positions of the two curves bounding its span to pick the isocurve. The decoded
 * factors, the shape list and the position list all rely on the same curve order.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._3_Curve {
    public class TweenThroughCurvesAlongCurve_OBSOLETE_2 : GH_Component {
        public TweenThroughCurvesAlongCurve_OBSOLETE_2()
            : base("Tween Through Curves Along Curve", "TwnThruCrvsCrv",
            "Tween through a set of curves along a guide curve (or optionally along two guide curves).",
            "Braravel", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curves", "C", "Set of curves along guide curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // A factor's whole part picks a curve index and its fractional part the way to the
            // next curve. The default 0.5 lies halfway between curves 0 and 1.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine + "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, numbers between the curve index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
            // Only Guide 2 is optional. Without it, the curves are swept along Guide 1 alone.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            // Retrieve Curve data.
            List<Curve> c = new List<Curve>();
            // Only a list of exactly one curve is rejected below. Each curve is later rebuilt,
            // refit and simplified in place in this list.
            DA.GetDataList(0, c);

            GH_Curve iG1 = new GH_Curve();
            // A missing or invalid Guide 1 ends the solve with no output. A supplied but invalid
            // Guide 2 does the same below.
            if (!DA.GetData(1, ref iG1)) { return; }
            if (!iG1.IsValid) { return; }
            Curve g1 = null; GH_Convert.ToCurve(iG1, ref g1, GH_Conversion.Both);
            DA.GetData(1, ref g1);

            GH_Curve iG2 = new GH_Curve();
            Curve g2 = null;
            bool g2Exists = DA.GetData(2, ref iG2);
            if (g2Exists) {
                if (!iG2.IsValid) { return; }
                GH_Convert.ToCurve(iG2, ref g2, GH_Conversion.Both);
                DA.GetData(2, ref g2);
            }

            // Retrieve other data.
            List<double> f = new List<double>();
            DA.GetDataList(3, f);

            int refitDegree = 0;
            DA.GetData(4, ref refitDegree);

            int pointSampleCount = 0;
            DA.GetData(5, ref pointSampleCount);

            // With a single curve there is nothing to tween between, so a remark is shown and no
            // output is set.
            if (c.Count == 1) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
                return;
            } else {
                List<Curve> tweens = new List<Curve>();

                List<int> ceilIds = new List<int>();
                List<double> decPts = new List<double>();

                // Decodes each factor into ceilIds (the index of the curve starting its span) and
                // decPts (the fraction across that span). With 4 curves, 2.5 gives 2 and 0.5, and
                // 3.7 gives 2 and 1.0, clamped to the last curve. -1 gives 0 and 0, and 2.0 gives
                // 2 and 0.
                for (int i = 0; i < f.Count; i++) {
                    int ceilId = 0;
                    double decPt = 0.0;
                    if (f[i] <= 0.0) {
                        ceilId = 0;
                        decPt = 0.0;
                    } else if (f[i] >= c.Count - 1) {
                        // Index c.Count - 2 with fraction 1 puts clamped factors exactly on the
                        // last curve while keeping ceilId + 1 inside the curve list.
                        ceilId = c.Count - 2;
                        decPt = 1.0;
                    } else {
                        ceilId = (int)Math.Floor(f[i]);
                        // For positive f, % 1 yields the fractional part, the same as f minus its
                        // floor.
                        decPt = f[i] % 1;
                    }

                    ceilIds.Add(ceilId);
                    decPts.Add(decPt);
                }

                // Simplify the Curve(s).
                List<Curve> cS = new List<Curve>();
                for (int i = 0; i < c.Count; i++) {
                    // Refit & Point Sample.
                    if (pointSampleCount > 0) {
                        // Each curve is first point-sampled, then refit, keeping its previous form
                        // whenever a step returns null.
                        c[i] = (Curve)c[i].Rebuild(pointSampleCount, c[i].Degree, false) ?? c[i];
                    }
                    if (refitDegree > 0) {
                        c[i] = c[i].Fit(refitDegree,
                            DocumentTolerance(),
                            DocumentAngleTolerance()) ?? c[i];
                    }

                    // Simplify.
                    // Duplicate c into separate segments.
                    Curve cS_A;
                    Curve[] segs = c[i].DuplicateSegments();

                    // For pieced curves, each degree-2 segment is refit to degree 4 and the pieces
                    // are rejoined. The original seam position and domain are then restored from
                    // the values saved next.
                    if (segs.Length > 1) {
                        // Get Domain.
                        Point3d start = c[i].PointAtStart;
                        Interval cInt = c[i].Domain;

                        // Refit each degree 2 segment to degree 4.
                        for (int j = 0; j < segs.Length; j++) {
                            if (segs[j].Degree == 2) {
                                segs[j] = segs[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        // Join the altered segments back together.
                        Curve[] cJoin = Curve.JoinCurves(segs);

                        // Reparameterize the curve seam.
                        cJoin[0].ClosestPoint(start, out double cPara);
                        // The seam move only affects closed curves. The domain reset then gives
                        // the joined curve its input parameter range back.
                        cJoin[0].ChangeClosedCurveSeam(cPara);
                        cJoin[0].Domain = cInt;

                        // Retrieve the correct curve.
                        cS_A = cJoin[0];
                    } else if (c[i].Degree == 2) {
                        // A single-segment degree-2 curve is fit to degree 4. Curves of any other
                        // degree pass through unchanged.
                        cS_A = c[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    } else {
                        cS_A = c[i];
                    }
                    // cS keeps the same order as the input curves, which the position list below
                    // relies on.
                    cS.Add(cS_A);
                }

                Surface slideSrf = null;

                // Make the slide surface 
                // Between two guide curves along with a curve
                if (g2 != null) {
                    // Adjust g1 and g2 so they are roughly the same shape.
                    // This is basically a curve simplification script...

                    // Adjust g1.
                    if (g1.IsClosed && !g2.IsClosed) {
                        // Same trimming loop as in a single slide. It runs only when guide 1 is
                        // closed and guide 2 is open. Pass x cuts DocumentTolerance()*x from each
                        // end (0.01, 0.02, 0.03 with a 0.01 tolerance) until the guide opens or
                        // 999 passes are done.
                        int x = 1;
                        while (g1.IsClosed) {
                            // Get the points at "DocumentTolerance" from the start and end of g1.
                            Point3d start = g1.PointAtLength(DocumentTolerance() * x);
                            Point3d end = g1.PointAtLength(g1.GetLength() - DocumentTolerance() * x);

                            // Get the parameters of those points.
                            g1.ClosestPoint(start, out double sPara);
                            g1.ClosestPoint(end, out double ePara);

                            // Make an interval with these parameters.
                            Interval cut = new Interval(sPara, ePara);
                            cut.MakeIncreasing();

                            // Trim g1 with this interval and leave the loop.
                            g1 = g1.Trim(cut);

                            // Add one to x and run it again,
                            // If we reach 1000 then break out and
                            // act like g1 is now open.
                            x++;
                            if (x == 1000) {
                                break;
                            }
                        }
                    }

                    // Adjust g2.
                    if (g2.IsClosed && !g1.IsClosed) {
                        // Mirror of the loop above for guide 2. The two conditions exclude each
                        // other, so at most one of the loops runs.
                        int x = 1;
                        while (g2.IsClosed) {
                            // Get the points at "DocumentTolerance" from the start and end of g2.
                            Point3d start = g2.PointAtLength(DocumentTolerance() * x);
                            Point3d end = g2.PointAtLength(g2.GetLength() - DocumentTolerance() * x);

                            // Get the parameters of those points.
                            g2.ClosestPoint(start, out double sPara);
                            g2.ClosestPoint(end, out double ePara);

                            // Make an interval with these parameters.
                            Interval cut = new Interval(sPara, ePara);
                            cut.MakeIncreasing();

                            // Trim g2 with this interval and leave the loop.
                            g2 = g2.Trim(cut);

                            // Add one to x and run it again,
                            // If we reach 1000 then break out and
                            // act like g2 is now open.
                            x++;
                            if (x == 1000) {
                                break;
                            }
                        }
                    }

                    // Sweep the brep.
                    Brep[] slideBrep = Brep.CreateFromSweep(g1, g2, cS, true, DocumentTolerance());
                    // All curves in cS are passed as shapes to a two-rail sweep. A null or empty
                    // result reports an error and stops, and only the first face's surface is
                    // used.
                    if (slideBrep == null || slideBrep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }

                    // Extract the surface from the brep.
                    slideSrf = slideBrep[0].Surfaces[0];
                } else {
                    // Sweep the brep.
                    Brep[] slideBrep = Brep.CreateFromSweep(g1, cS, true, DocumentTolerance());
                    // Without Guide 2, all shapes are swept along Guide 1 alone, with the same
                    // failure handling.
                    if (slideBrep == null || slideBrep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }

                    // Extract the surface from the brep.
                    slideSrf = slideBrep[0].Surfaces[0];
                }

                // Set the surface domains.
                Interval intDom = new Interval(0, 1);
                // Both domains are set to 0 to 1, so the positions found below and the
                // interpolated factors are already normalized surface parameters.
                slideSrf.SetDomain(0, intDom);
                slideSrf.SetDomain(1, intDom);

                List<double> cutPts = new List<double>();
                // cutPts gets one first-direction parameter per curve. The first curve gets 0 and
                // the last gets 1, taken as the sweep's ends, and each curve in between gets an
                // estimate.
                for (int j = 0; j < cS.Count; j++) {
                    if (j == 0) {
                        cutPts.Add(0.0);
                    } else if (j == cS.Count - 1) {
                        cutPts.Add(1.0);
                    } else {
                        List<double> closestPts = new List<double>();

                        int divPts = 100;
                        Point3d[] samplePts = new Point3d[divPts];
                            
                        // Divides the middle curve into 99 equal-length spans and samples the
                        // division points, ends included.
                        double[] intPts = cS[j].DivideByCount(
                            divPts - 1, true, out samplePts);

                        for (int k = 0; k < samplePts.Length; k++) {
                            // Only the first-direction parameter of each closest surface point is
                            // kept. The second-direction value is discarded.
                            slideSrf.ClosestPoint(samplePts[k], out double uCP, out double vCP);
                            closestPts.Add(uCP);
                        }

                        List<double> xVal = new List<double>();
                        List<int> yVal = new List<int>();

                        // Tallies how often each exact parameter value occurs. Values are compared
                        // with ==, so parameters differing in the last bit count separately.
                        for (int l = 0; l < closestPts.Count; l++) {
                            bool added = false;
                            for (int m = 0; m < xVal.Count; m++) {
                                if (xVal[m] == closestPts[l]) {
                                    yVal[m] += 1;
                                    added = true;
                                    break;
                                }
                            }

                            if (!added) {
                                xVal.Add(closestPts[l]);
                                yVal.Add(1);
                            }
                        }

                        double[] x = xVal.ToArray();
                        int[] y = yVal.ToArray();
                        // Sorting the counts ascending, with the values as companions, moves the
                        // most frequent parameter to the end, and that value becomes the curve's
                        // position. If several values share the top count, for instance when all
                        // samples differ, the sort does not fix which one ends last.
                        Array.Sort(y, x);

                        cutPts.Add(x[x.Length - 1]);
                    }
                }

                // Maps each decoded factor to a surface parameter by interpolating between the
                // positions of the two curves bounding its span.
                for (int j = 0; j < f.Count; j++) {
                    double vecOne = ceilIds[j];
                    double vecTwo = ceilIds[j] + 1;
                    double ptOne = cutPts[ceilIds[j]];
                    double ptTwo = cutPts[ceilIds[j] + 1];

                    // vecTwo - vecOne is always 1, so this is ptOne + decPt * (ptTwo - ptOne).
                    // With cutPts 0, 0.3, 0.7, 1, factor 2.5 gives 0.7 + 0.5 * 0.3 = 0.85. The
                    // result overwrites f[j]; the decoded index and fraction were stored earlier.
                    f[j] = ptOne + decPts[j] * (ptTwo - ptOne) / (vecTwo - vecOne);

                    // On the 0 to 1 domain, ParameterAt returns the value unchanged, and IsoCurve
                    // direction 1 takes the curve at that constant first-direction parameter.
                    double uDec = slideSrf.Domain(0).ParameterAt(f[j]);
                    Curve tween = slideSrf.IsoCurve(1, uDec);
                    tweens.Add(tween);
                }

                // One tween per factor, in factor order.
                DA.SetDataList(0, tweens);
            }
        }

        protected override Bitmap Icon
        {
            get {
                return Properties.Resources.PfTwnThruCrvsCrvIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while existing definitions that use
        /// it still load.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Grasshopper matches saved components by this GUID, so it must stay unchanged for
        /// existing definitions to open with this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("3b45ea8d-2d0f-42e8-a82d-05871425f842"); }
        }
    }
}
