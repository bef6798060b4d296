/*
 * Builds a curve partway between two curves by sweeping them as a closed set of cross-sections
 * along one or two guide rails and extracting an isocurve of the swept surface at the requested
 * factor. SolveInstance reads and validates the inputs, optionally resamples and refits both
 * section curves, and raises degree-2 spans with a degree-4 fit. It then opens a closed guide when
 * only one of two guides is closed and blends kinked multi-segment guides through PrudeCurve.
 * Finally it sweeps and samples the surface, giving the result the combined parameter range of the
 * original section curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Grasshopper component with one curve output; all geometry work happens in SolveInstance, and
    /// PrudeCurve is its only helper.
    /// </summary>
    public class TweenTwoCurvesAlongCurve : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, and the "Braravel" tab with its
        /// "Curve" panel.
        /// </summary>
        public TweenTwoCurvesAlongCurve() : base("Tween Two Curves Along Curve", "Twn2CrvsCrv", "Tween between two curves along a guide curve (or optionally along two guide curves).", "Braravel", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve A", "A", "Curve along guide curve to tween from", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve B", "B", "Curve along guide curve to tween to", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from Curve A to Curve B)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve A, 1.0 = Curve B)", GH_ParamAccess.item, 0.5);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
            // Only Guide 2 is optional; Factor, Refit and Point Sample fall back to their
            // registered defaults of 0.5, 0 and 0 when unconnected.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve along curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //START INPUT
            GH_Curve GH_CurveA = null;
            // Each required curve is fetched as a GH_Curve so the component can stop silently on
            // missing or invalid data before casting to a Rhino Curve.
            if (!DA.GetData(0, ref GH_CurveA)) { return; }
            if (!GH_CurveA.IsValid) { return; }
            Curve curveA = null;
            GH_CurveA.CastTo(out curveA);
            DA.GetData(0, ref curveA);

            GH_Curve GH_CurveB = null;
            if (!DA.GetData(1, ref GH_CurveB)) { return; }
            if (!GH_CurveB.IsValid) { return; }
            Curve curveB = null;
            GH_CurveB.CastTo(out curveB);
            DA.GetData(1, ref curveB);

            GH_Curve GH_G1 = null;
            if (!DA.GetData(2, ref GH_G1)) { return; }
            if (!GH_G1.IsValid) { return; }
            Curve g1Curve = null;
            GH_G1.CastTo(out g1Curve);
            DA.GetData(2, ref g1Curve);

            GH_Curve GH_G2 = null;
            Curve g2Curve = null;
            // The boolean records whether a second guide was supplied; g2Curve stays null
            // otherwise, and that null later selects the single-rail sweep.
            bool g2CrvBool = DA.GetData(3, ref GH_G2);
            if (g2CrvBool)
            {
                if (!DA.GetData(3, ref GH_G2)) { return; }
                if (!GH_G2.IsValid) { return; }
                GH_G2.CastTo(out g2Curve);
                DA.GetData(3, ref g2Curve);
            }

            double tween = 0.0;
            DA.GetData(4, ref tween);

            int refit = 0;
            DA.GetData(5, ref refit);

            int numPts = 0;
            DA.GetData(6, ref numPts);
            //END INPUT

            //MAIN
            //START VARIABLES
            //get input curves, params and domains
            List<Curve> crvLs = new List<Curve>() { curveA, curveB };
            // Parameter domains are captured before any rebuild or fit changes them, so the output
            // can be given the original combined range.
            List<double> crvLsT0s = new List<double>();
            List<double> crvLsT1s = new List<double>();
            for (int i = 0; i < crvLs.Count; i++)
            {
                crvLsT0s.Add(crvLs[i].Domain.T0);
                crvLsT1s.Add(crvLs[i].Domain.T1);
            }

            //START MATCHING
            //refit or match - match before we do anything else
            List<Curve> crvLsMch = new List<Curve>();
            for (int i = 0; i < crvLs.Count; i++)
            {
                //rebuild control points from point samples
                if (numPts > 0)
                {
                    // Point Sample runs before Refit, so when both are positive the sampled curve
                    // is the one that gets fitted. A null rebuild is treated as the point count
                    // being too small for the curve's degree, and the whole solve ends with an
                    // error.
                    NurbsCurve rebuilt = crvLs[i].Rebuild(numPts, crvLs[i].Degree, false);
                    if (rebuilt == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Point Sample count is too low for the curve degree."); return; }
                    crvLs[i] = rebuilt;
                }

                //refit curve
                if (refit > 0)
                {
                    // When Fit returns null, the curve from the previous step is kept instead of
                    // failing.
                    crvLs[i] = crvLs[i].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? crvLs[i];
                }

                //make smooth
                Curve crvSm;
                // Segment count decides the smoothing path: multi-segment curves are handled span
                // by span, while single-span curves are only checked for degree 2.
                Curve[] segs = crvLs[i].DuplicateSegments();

                //if curve has multiple segments convert degree 2 segments to degree 3 and join
                if (segs.Length > 1)
                {
                    //get previous seam T
                    Point3d seamPt = crvLs[i].PointAtStart;
                    // Start point and domain are stored before the segments are rejoined, so the
                    // joined curve can be re-seamed and re-parameterised to match the input.
                    Interval domS = crvLs[i].Domain;
                    for (int j = 0; j < segs.Length; j++)
                    {
                        if (segs[j].Degree == 2)
                        {
                            // Each degree-2 segment is replaced by a fit with degree argument 4;
                            // segments of other degrees are left as they are.
                            segs[j] = segs[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                    }
                    Curve[] joined = Curve.JoinCurves(segs); //join curves 
                    double seamT;
                    // Only the first joined result is used. Its seam is moved to the parameter
                    // closest to the original start point, and then the original domain is
                    // reapplied.
                    joined[0].ClosestPoint(seamPt, out seamT);
                    joined[0].ChangeClosedCurveSeam(seamT);
                    joined[0].Domain = domS;
                    crvSm = joined[0];
                }
                //if curve is degree 2, convert to degree 3
                else if (crvLs[i].Degree == 2)
                {
                    crvSm = crvLs[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                }
                else
                {
                    crvSm = crvLs[i];
                }

                //add to output list
                crvLsMch.Add(crvSm);
            }

            //START SWEEP
            Surface surf = null;
            // The sweep type follows the optional guide: two rails when Guide 2 was given,
            // otherwise one rail.
            if (g2Curve != null)
            {
                // make sure closed guides are open
                if (g1Curve.IsClosed && !g2Curve.IsClosed)
                {
                    // The loop trims tolerance × dim1 of length from both ends of the closed guide
                    // and repeats until it is open. Each pass trims the already-trimmed curve by a
                    // larger amount, e.g. tolerance 0.01 removes 0.01 then 0.02 from each end. It
                    // stops after 999 passes.
                    int dim1 = 1;
                    while (g1Curve.IsClosed)
                    {
                        Point3d seamPt0 = g1Curve.PointAtLength(DocumentTolerance() * dim1);
                        Point3d seamPt1 = g1Curve.PointAtLength(g1Curve.GetLength() - (DocumentTolerance() * dim1));

                        double valOpenT0;
                        g1Curve.ClosestPoint(seamPt0, out valOpenT0);
                        double valOpenT1;
                        g1Curve.ClosestPoint(seamPt1, out valOpenT1);
                        Interval domS = new Interval(valOpenT0, valOpenT1);
                        // The two closest-point parameters may come back reversed, so the interval
                        // is made increasing before trimming.
                        domS.MakeIncreasing();
                        g1Curve = g1Curve.Trim(domS);
                        dim1++;
                        if (dim1 == 1000) { break; }
                    }
                }
                // Same opening procedure applied to Guide 2; it runs only when Guide 2 is closed
                // and Guide 1 is open, so two closed guides are left unchanged.
                if (g2Curve.IsClosed && !g1Curve.IsClosed)
                {
                    int dim1 = 1;
                    while (g2Curve.IsClosed)
                    {
                        Point3d seamPt0 = g2Curve.PointAtLength(DocumentTolerance() * dim1);
                        Point3d seamPt1 = g2Curve.PointAtLength(g2Curve.GetLength() - (DocumentTolerance() * dim1));

                        double valOpenT0;
                        g2Curve.ClosestPoint(seamPt0, out valOpenT0);
                        double valOpenT1;
                        g2Curve.ClosestPoint(seamPt1, out valOpenT1);
                        Interval domS = new Interval(valOpenT0, valOpenT1);
                        domS.MakeIncreasing();
                        g2Curve = g2Curve.Trim(domS);
                        dim1++;
                        if (dim1 == 1000) { break; }
                    }
                }

                //convert guide curves to nurbs curve if necessary (ie curve is made of multiple segments)
                NurbsCurve g1CurveSm = g1Curve.ToNurbsCurve();
                Curve[] crvs1 = g1Curve.DuplicateSegments();
                if (crvs1.Length > 1)
                {
                    g1CurveSm = PrudeCurve(g1CurveSm, 0.01);
                }
                NurbsCurve g2CurveSm = g2Curve.ToNurbsCurve();
                Curve[] crvs2 = g2Curve.DuplicateSegments();
                if (crvs2.Length > 1)
                {
                    g2CurveSm = PrudeCurve(g2CurveSm, 0.01);
                }

                //sweep at guides
                Brep[] guideBreps = Brep.CreateFromSweep(g1CurveSm, g2CurveSm, crvLsMch, true, DocumentTolerance());
                if (guideBreps == null || guideBreps.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                surf = guideBreps[0].Surfaces[0];
            }
            else
            {
                NurbsCurve g1CurveSm = g1Curve.ToNurbsCurve();
                Curve[] crvs1 = g1Curve.DuplicateSegments();
                if (crvs1.Length > 1)
                {
                    g1CurveSm = PrudeCurve(g1CurveSm, 0.01);
                }

                //else do sweep1
                Brep[] guideBreps = Brep.CreateFromSweep(g1CurveSm, crvLsMch, true, DocumentTolerance());
                if (guideBreps == null || guideBreps.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                surf = guideBreps[0].Surfaces[0];
            }

            //START TWEEN
            //calculate the tween
            double tweenT = surf.Domain(0).ParameterAt(tween);
            Curve curveC = surf.IsoCurve(1, tweenT);
            // The tween gets the lowest start and highest end of the two input domains recorded
            // before matching, e.g. [0, 1] and [2, 5] give [0, 5].
            curveC.Domain = new Interval(crvLsT0s.Min(), crvLsT1s.Max());

            //outputs
            DA.SetData(0, curveC);
        }

        #region Utilities
        //Help functions
        public NurbsCurve PrudeCurve(NurbsCurve curve, double length)
        {
            NurbsCurve outputCurve = null;

            List<Curve> oefCrvLs = new List<Curve>();
            Curve[] crvs = curve.DuplicateSegments();
            List<Curve> crvLs = crvs.ToList();
            if (crvLs.Count <= 1 || length <= 0)
            {
                outputCurve = curve.ToNurbsCurve();
            }
            else
            {
                // Lengths are measured before any trimming, so every trim amount depends on the
                // original segment lengths rather than on already shortened ones.
                List<double> crvLns = new List<double>();
                for (int i = 0; i < crvLs.Count; i++)
                {
                    crvLns.Add(crvLs[i].GetLength());
                }

                //if its open the outer ends stay, if its closed edit both ends of all segments
                if (!curve.IsClosed)
                {
                    for (int i = 0; i < crvLs.Count; i++)
                    {
                        if (i == 0) //start
                        {
                            // The trim at a joint is the smaller of the requested length and 49.9%
                            // of the shorter neighbouring segment, so the two trims on one segment
                            // can never meet. With lengths 10 and 0.5 and length 0.01 the trim is
                            // 0.01, but a 0.005 segment caps it at 0.002495.
                            double d0 = Math.Min(crvLns[i] * 0.499, crvLns[i + 1] * 0.499);
                            double w = Math.Min(d0, length);
                            // SetEndPoint and SetStartPoint change the segment in place, so crvLs
                            // now holds the shortened segments used for blending.
                            crvLs[i].SetEndPoint(crvLs[i].PointAtLength(crvLs[i].GetLength() - w));
                            oefCrvLs.Add(crvLs[i]);
                        }
                        else if (i == crvLs.Count - 1) //end
                        {
                            double d0 = Math.Min(crvLns[i] * 0.499, crvLns[i - 1] * 0.499);
                            double w = Math.Min(d0, length);
                            crvLs[i].SetStartPoint(crvLs[i].PointAtLength(w));
                            oefCrvLs.Add(crvLs[i]);
                        }
                        else //everything else - both ends
                        {
                            double d0 = Math.Min(crvLns[i] * 0.499, crvLns[i + 1] * 0.499);
                            double wE = Math.Min(d0, length);
                            double dS = Math.Min(crvLns[i] * 0.499, crvLns[i - 1] * 0.499);
                            double wS = Math.Min(dS, length);

                            // The end is trimmed before the start, and the start point is then
                            // measured along the already shortened segment; the trim amounts still
                            // come from the original lengths.
                            crvLs[i].SetEndPoint(crvLs[i].PointAtLength(crvLs[i].GetLength() - wE));
                            crvLs[i].SetStartPoint(crvLs[i].PointAtLength(wS));

                            oefCrvLs.Add(crvLs[i]);
                        }
                    }

                    List<Curve> crvLst = new List<Curve>();
                    crvLst.AddRange(crvLs);
                    // One blend per interior joint; the blends and trimmed segments go into a
                    // single list for joining, and only the first joined curve is returned.
                    for (int i = 0; i < crvLs.Count - 1; i++)
                    {
                        Curve cra = Curve.CreateBlendCurve(crvLs[i], crvLs[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                        crvLst.Add(cra);
                    }
                    Curve[] crvdJoin = Curve.JoinCurves(crvLst);
                    outputCurve = crvdJoin[0].ToNurbsCurve();
                }
                else
                {
                    // On a closed curve every segment is trimmed at both ends, because the first
                    // and last segments also meet at the seam.
                    for (int i = 0; i < crvLs.Count; i++)
                    {
                        if (i == 0) //start
                        {
                            double d0 = Math.Min(crvLns[i] * 0.499, crvLns[i + 1] * 0.499);
                            double wE = Math.Min(d0, length);
                            // The first segment's start-end trim is capped by the last segment's
                            // length, since that is its neighbour across the seam.
                            double dS = Math.Min(crvLns[i] * 0.499, crvLns[crvLs.Count - 1] * 0.499);
                            double wS = Math.Min(dS, length);
                            crvLs[i].SetEndPoint(crvLs[i].PointAtLength(crvLs[i].GetLength() - wE));
                            crvLs[i].SetStartPoint(crvLs[i].PointAtLength(wS));
                            oefCrvLs.Add(crvLs[i]);
                        }
                        else if (i == crvLs.Count - 1) //end
                        {
                            // The last segment's end trim is capped by the first segment's length,
                            // mirroring the seam rule above.
                            double d0 = Math.Min(crvLns[i] * 0.499, crvLns[0] * 0.499);
                            double wE = Math.Min(d0, length);
                            double dS = Math.Min(crvLns[i] * 0.499, crvLns[i - 1] * 0.499);
                            double wS = Math.Min(dS, length);
                            crvLs[i].SetEndPoint(crvLs[i].PointAtLength(crvLs[i].GetLength() - wE));
                            crvLs[i].SetStartPoint(crvLs[i].PointAtLength(wS));
                            oefCrvLs.Add(crvLs[i]);
                        }
                        else //everything else - both ends
                        {
                            double d0 = Math.Min(crvLns[i] * 0.499, crvLns[i + 1] * 0.499);
                            double wE = Math.Min(d0, length);
                            double dS = Math.Min(crvLns[i] * 0.499, crvLns[i - 1] * 0.499);
                            double wS = Math.Min(dS, length);
                            crvLs[i].SetEndPoint(crvLs[i].PointAtLength(crvLs[i].GetLength() - wE));
                            crvLs[i].SetStartPoint(crvLs[i].PointAtLength(wS));
                            oefCrvLs.Add(crvLs[i]);
                        }
                    }
                    List<Curve> crvLst = new List<Curve>();
                    crvLst.AddRange(crvLs);
                    List<Curve> crvLsf = new List<Curve>();
                    crvLsf.AddRange(crvLs); //duplicate list
                    crvLsf.Add(crvLs[0]); //repeat the first segment so the last blend closes the loop
                    // With the first segment appended to crvLsf, n segments give n blends,
                    // including one across the seam.
                    for (int i = 0; i < crvLs.Count; i++)
                    {
                        Curve cra = Curve.CreateBlendCurve(crvLsf[i], crvLsf[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                        crvLst.Add(cra);
                    }
                    Curve[] crvdJoin = Curve.JoinCurves(crvLst);
                    outputCurve = crvdJoin[0].ToNurbsCurve();
                }
            }

            return outputCurve;
        }
        #endregion

        /// <summary>
        /// Toolbar icon taken from the project's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfTwn2CrvsCrvIcon;

        /// <summary>
        /// Places the component in the third section group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Grasshopper uses this GUID to identify the component in saved definitions, so it must
        /// stay the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("46d13553-452b-4011-9a2c-f0a103fb0fff");
    }
}
