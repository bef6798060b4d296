using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._3_Curve {
    /// <summary>
    /// Grasshopper component that sweeps one curve along one or two guides and returns the single
    /// isocurve at one factor in 0..1.
    /// </summary>
    public class SlideCurveAlongCurve_OBSOLETE : GH_Component {
        public SlideCurveAlongCurve_OBSOLETE()
            : base("Slide Curve Along Curve", "SlideCrvCrv",
            "Slide a curve along a guide curve (or optionally along two guide curves).",
            "Braravel", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curve", "C", "Curve to slide along guide curve", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to slide along", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to slide along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // The factor is applied to the u domain of the swept surface as a normalised
            // parameter, so 0 and 1 give the surface edges.
            pManager.AddNumberParameter("Factor", "F", "Slide factor (0.0 = Slide start, 1.0 = Slide end)", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Align", "A", "Align with slide curve to the input curve to slide, when using one guide curve", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Refit", "R", "Optional Refit method." + Environment.NewLine + "(False = Off, True = On)" + Environment.NewLine + Environment.NewLine + "If true, Refit method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature without changing their shapes. Refit results in tighter shaped slides, with curvature based control point distribution.", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Sample Point", "P", "Optional Sample Point method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Sample Point method is used. When input curves are sampled their control points are recreated by equally dividing by the input integer. Sample point results in looser shaped slides, with uniform control point distribution.", GH_ParamAccess.item, 0);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddCurveParameter("Slide", "S", "Resulting slide curve along curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            // Retrieve Curve data.
            GH_Curve iC = new GH_Curve();
            // A missing or invalid input curve ends the solve with no output.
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
            // An unconnected second guide leaves g2 null and selects the single-rail branch.
            bool g2Exists = DA.GetData(2, ref iG2);
            if (g2Exists) {
                if (!iG2.IsValid) { return; }
                GH_Convert.ToCurve(iG2, ref g2, GH_Conversion.Both);
                DA.GetData(2, ref g2);
            }

            // Retrieve other data.
            double f = 0.0;
            DA.GetData(3, ref f);

            bool align = false;
            DA.GetData(4, ref align);

            bool refit = false;
            DA.GetData(5, ref refit);

            int pointSample = 0;
            DA.GetData(6, ref pointSample);

            // Sample Point.
            if (pointSample > 0) {
                // Resampling keeps the original degree; only the control point count changes.
                c = c.Rebuild(pointSample, c.Degree, false) ?? c;
            }

            // Simplify the Curve.
            // Duplicate c into separate segments.
            Curve cS; // curve spline
            Curve[] segs = c.DuplicateSegments();
            // Degree 2 spans are raised to degree 4 before joining; only the first joined curve is
            // used.
            if (segs.Length > 1) {
                // Refit each degree 2 segment to degree 4.
                for (int i = 0; i < segs.Length; i++) {
                    if (segs[i].Degree == 2) {
                        segs[i] = segs[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                }

                // Join the altered segments back together.
                Curve[] cJoin = Curve.JoinCurves(segs);
                cS = cJoin[0];
            } else if (c.Degree == 2) {
                cS = c.Fit(4, DocumentTolerance(), DocumentAngleTolerance());
            } else {
                cS = c;
            }

            // Refit.
            if (refit) {
                // Refit keeps the curve's current degree and only redistributes control points
                // within document tolerance.
                cS = cS.Fit(cS.Degree, DocumentTolerance(), DocumentAngleTolerance());
            }

            Curve slide;
            NurbsSurface slideSrf = null;
            double fDec = 0.0;

            // Make the slide surface 
            // Between two guide curves along with a curve
            if (g2Exists || g2 != null) {
                // Adjust g1 and g2 so they are roughly the same shape.
                // This is basically a curve simplification script...

                // Adjust g1.
                if (g1.IsClosed && !g2.IsClosed) {
                    int x = 1;
                    // The closed guide is opened by trimming an increasing amount from both seam
                    // ends, and the loop gives up after 999 passes.
                    while (g1.IsClosed) {
                        // Get the points at "DocumentTolerance" from the start and end of g1.
                        Point3d start = g1.PointAtLength(DocumentTolerance() * x);
                        Point3d end = g1.PointAtLength(g1.GetLength() - DocumentTolerance() * x);

                        // Get the parameters of those points.
                        g1.ClosestPoint(start, out double sPara);
                        g1.ClosestPoint(end, out double ePara);

                        // Make an interval with these parameters.
                        Interval cut = new Interval(sPara, ePara);
                        // Trim needs an increasing interval, and the two closest-point parameters
                        // may come back reversed.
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
                    int x = 1;
                    // This mirrors the g1 loop for a closed g2 beside an open g1.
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
                    if (slideBrep == null || slideBrep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }

                    // Extract the surface from the brep.
                    slideSrf = slideBrep[0].Surfaces[0].ToNurbsSurface();
                }
            }

            // Extract a curve from the surface.
            fDec = slideSrf.Domain(0).ParameterAt(f);
            slide = slideSrf.IsoCurve(1, fDec);

            DA.SetData(0, slide);
        }

        protected override Bitmap Icon
        {
            get {
                return Properties.Resources.PfSlideCrvCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("201b7fe0-bab8-4d7e-b589-2580a8589f60"); }
        }
    }
}
