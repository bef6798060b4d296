/*
 * Defines a hidden Grasshopper component that turns one input curve and one or two guide curves
 * into a surface, then returns isocurves of that surface at a list of factors. SolveInstance reads
 * the inputs by index and can rebuild and refit the curve. It raises degree-2 pieces to degree 4,
 * then builds the surface: a two-rail sweep when Guide 2 is given, otherwise a sum surface when
 * Align is true or a one-rail sweep. Each factor is mapped linearly onto the surface's
 * first-direction domain, and the isocurve at that parameter becomes one output curve, in factor
 * order.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._3_Curve {
    public class SlideCurveAlongCurve_OBSOLETE_2 : GH_Component {
        public SlideCurveAlongCurve_OBSOLETE_2()
            : base("Slide Curve Along Curve", "SlideCrvCrv",
            "Slide a curve along a guide curve (or optionally along two guide curves).",
            "Braravel", "Curve") { }

        /// <summary>
        /// The input indices set here are the ones SolveInstance reads: 0 curve, 1 guide 1, 2 guide
        /// 2, 3 factors, 4 align, 5 refit degree, 6 point sample count. Reordering these means
        /// changing every GetData index.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curve", "C", "Curve to slide along guide curve", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to slide along", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to slide along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // Factors come as a list, so one solve yields one slide per factor. The default is a
            // single 0.5, which picks the middle of the surface's first-direction domain.
            pManager.AddNumberParameter("Factor", "F", "Slide factor (0.0 = Slide start, 1.0 = Slide end)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Align", "A", "Align the slide curve to the input curve, when using one guide curve", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped slides, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped slides, with uniform control point distribution.", GH_ParamAccess.item, 0);
            // Only Guide 2 is optional. The remaining inputs either have defaults or make
            // SolveInstance return without output when missing.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddCurveParameter("Slide", "S", "Resulting slide curve along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            // Retrieve Curve data.
            GH_Curve iC = new GH_Curve();
            // A missing or invalid curve ends the solve with no output and no message. Guide 1 is
            // handled the same way below.
            if (!DA.GetData(0, ref iC)) { return; }
            if (!iC.IsValid) { return; }
            Curve c = null; GH_Convert.ToCurve(iC, ref c, GH_Conversion.Both);
            DA.GetData(0, ref c);

            GH_Curve iG1 = new GH_Curve();
            if (!DA.GetData(1, ref iG1)) { return; }
            if (!iG1.IsValid) { return; }
            Curve g1 = null; GH_Convert.ToCurve(iG1, ref g1, GH_Conversion.Both);
            DA.GetData(1, ref g1);

            GH_Curve iG2 = new GH_Curve();
            Curve g2 = null;
            // g2Exists is true only when Guide 2 actually delivers data. g2 stays null otherwise,
            // and that null later selects the one-guide path.
            bool g2Exists = DA.GetData(2, ref iG2);
            if (g2Exists) {
                // A Guide 2 that is supplied but invalid stops the solve rather than falling back
                // to one guide.
                if (!iG2.IsValid) { return; }
                GH_Convert.ToCurve(iG2, ref g2, GH_Conversion.Both);
                DA.GetData(2, ref g2);
            }

            // Retrieve other data.
            List<double> f = new List<double>();
            DA.GetDataList(3, f);

            bool align = false;
            DA.GetData(4, ref align);

            int refitDegree = 0;
            DA.GetData(5, ref refitDegree);

            int pointSampleCount = 0;
            DA.GetData(6, ref pointSampleCount);

            List<Curve> slides = new List<Curve>();

            // Refit & Point Sample.
            if (pointSampleCount > 0) {
                // Point sampling runs before refitting, so a refit works on the rebuilt curve.
                // Rebuild keeps the curve's degree, and a null result leaves c unchanged.
                c = c.Rebuild(pointSampleCount, c.Degree, false) ?? c;
            }
            if (refitDegree > 0) {
                // Refits to the requested degree within document tolerances. When Fit returns
                // null, the previous curve is kept.
                c = c.Fit(refitDegree, DocumentTolerance(), DocumentAngleTolerance()) ?? c;
            }

            // Simplify the Curve.
            // Duplicate c into separate segments.
            Curve cS; // curve spline
            Curve[] segs = c.DuplicateSegments();
            // More than one segment means c is made of joined pieces. Each degree-2 piece is refit
            // to degree 4, and the pieces are rejoined into the first joined curve.
            if (segs.Length > 1) {
                // Get Domain.
                Point3d start = c.PointAtStart;
                // The original start point and domain are saved so the rejoined curve can be given
                // back the same seam and parameter range.
                Interval cInt = c.Domain;

                // Refit each degree 2 segment to degree 4.
                for (int i = 0; i < segs.Length; i++) {
                    if (segs[i].Degree == 2) {
                        segs[i] = segs[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                }

                // Join the altered segments back together.
                Curve[] cJoin = Curve.JoinCurves(segs);

                // Reparameterize the curve seam.
                cJoin[0].ClosestPoint(start, out double cPara);
                // Moves the seam of the joined curve to the parameter nearest the original start.
                // This only has an effect on closed curves.
                cJoin[0].ChangeClosedCurveSeam(cPara);
                // Restoring the original domain keeps the shape curve parameterized over the same
                // interval as the input curve.
                cJoin[0].Domain = cInt;

                cS = cJoin[0];
            } else if (c.Degree == 2) {
                // A single-segment degree-2 curve is fit to degree 4 as well. Curves of any other
                // degree pass through unchanged.
                cS = c.Fit(4, DocumentTolerance(), DocumentAngleTolerance());
            } else {
                cS = c;
            }

            NurbsSurface slideSrf = null;

            // Make the slide surface 
            // Between two guide curves along with a curve
            if (g2 != null) {
                // Adjust g1.
                if (g1.IsClosed && !g2.IsClosed) {
                    // Runs only when exactly one guide is closed: the closed guide is trimmed at
                    // both ends until it opens, so both rails are open for the two-rail sweep.
                    // Pass x removes DocumentTolerance()*x of length from each end of the already
                    // trimmed curve. With a tolerance of 0.01, the passes cut 0.01, then 0.02,
                    // then 0.03 from each end. x reaching 1000 stops the loop after 999 trims,
                    // even if the guide is still closed.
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
                        // MakeIncreasing swaps the bounds if the end point's parameter came out
                        // lower than the start point's, so Trim gets an increasing interval.
                        cut.MakeIncreasing();

                        // Trim g1 with this interval.
                        g1 = g1.Trim(cut);

                        // Give up after 1000 tries.
                        x++;
                        if (x == 1000) {
                            break;
                        }
                    }
                }

                // Adjust g2.
                if (g2.IsClosed && !g1.IsClosed) {
                    // The same trimming loop, for guide 2. The two conditions exclude each other,
                    // so at most one of the two loops runs in a solve.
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

                        // Trim g2 with this interval.
                        g2 = g2.Trim(cut);

                        // Give up after 1000 tries.
                        x++;
                        if (x == 1000) {
                            break;
                        }
                    }
                }

                // Sweep the brep.
                Brep[] slideBrep = Brep.CreateFromSweep(g1, g2, cS, true, DocumentTolerance());
                // A null or empty sweep result reports an error and ends the solve. Afterwards
                // only the first face's surface of the first brep is used.
                if (slideBrep == null || slideBrep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }

                // Extract the surface from the brep.
                slideSrf = slideBrep[0].Surfaces[0].ToNurbsSurface();
            } else {
                // If aligned.
                if (align) {
                    // Use sumsurface.
                    SumSurface srf = SumSurface.Create(cS, g1);

                    // Flip the surface.
                    slideSrf = srf.Transpose().ToNurbsSurface();
                } else {
                    // Sweep the brep.
                    Brep[] slideBrep = Brep.CreateFromSweep(g1, cS, true, DocumentTolerance());
                    // A one-rail sweep of the shape curve along guide 1, used when Align is false.
                    // Failure is reported the same way as for two rails.
                    if (slideBrep == null || slideBrep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }

                    // Extract the surface from the brep.
                    slideSrf = slideBrep[0].Surfaces[0].ToNurbsSurface();
                }
            }

            // Extract a curve from the surface for each factor.
            for (int i = 0; i < f.Count; i++) {
                // ParameterAt maps the factor linearly onto the first-direction domain. For
                // example, a domain of 2 to 6 and a factor of 0.25 give 3. Factors outside 0 to 1
                // are not clamped here.
                double fDec = slideSrf.Domain(0).ParameterAt(f[i]);
                // IsoCurve direction 1 holds that first-direction parameter constant, so the slide
                // runs across the surface in its second direction.
                Curve slide = slideSrf.IsoCurve(1, fDec);
                slides.Add(slide);
            }

            // One output curve per factor, in the same order as the factor list.
            DA.SetDataList(0, slides);
        }

        protected override Bitmap Icon
        {
            get {
                return Properties.Resources.PfSlideCrvCrvIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while definitions that already
        /// contain it still load.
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
            get { return new Guid("fbd1aa3b-660f-426d-843a-0ba683ed6f33"); }
        }
    }
}
