/*
 * Builds a layered tube of twisted boxes around one curve. Curve frames are taken at the u
 * stations, and an outer and an inner circle are placed in each frame; the inner radius is
 * diameter / 2 minus thickness. Each set of circles is lofted into a surface. Grid points on the
 * two surfaces are blended by the w values to form layers through the wall. Eight corner lists,
 * all indexed alike, are then zipped into one box per u, v and w cell. The component is hidden
 * from the toolbar but is still registered under its Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Holds no fields, so nothing carries over between solutions; each solve rebuilds every box
    /// from the current inputs.
    /// </summary>
    public class TwistedBoxTube_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TwistedBoxTube_OBSOLETE()
          : base("Twisted Box Tube", "TBoxTube",
              "Create a layered tube array of connected twisted boxes along a curve from domain dividing parameters.",
              "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // SolveInstance reads inputs by index in registration order: curve 0, u 1, v 2, w 3,
            // weighted 4, diameter 5, thickness 6, offset 7, rotations 8 and 9. Inserting or
            // reordering an input shifts every read.
            pManager.AddCurveParameter("Curve", "C",
                "Curve to create twisted box tube array around",
                GH_ParamAccess.item);
            // The 31 default values split the curve into 30 segments; n values always give n - 1
            // rows of boxes along u.
            pManager.AddNumberParameter("Parameters U", "u",
                "Division parameters along curve {u} domain (0.0 = Curve start, 1.0 = Curve end)" + 
                System.Environment.NewLine + System.Environment.NewLine + "For best results {u} " +
                "parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.033333, 0.066667, 0.1, 0.133333, 0.166667,
                0.2, 0.233333, 0.266667, 0.3, 0.333333, 0.366667 ,0.4, 0.433333, 0.466667, 0.5, 0.533333, 0.566667,
                0.6, 0.633333, 0.666667, 0.7, 0.733333, 0.766667, 0.8, 0.833333, 0.866667, 0.9, 0.933333, 0.966667, 1.0});
            // v is read straight off the lofted surfaces' second direction, reset to 0..1, so the
            // 7 defaults give 6 boxes around the tube.
            pManager.AddNumberParameter("Parameters V", "v",
                "Division parameters around curve {v} domain (0.0 = Revolve min, 1.0 = Revolve max)" + 
                System.Environment.NewLine + System.Environment.NewLine + "For best results {v} parameters " + 
                "should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.166667, 0.333333, 0.5, 0.666667, 0.833333, 1.0});
            // w blends each outer surface point toward its inner partner: 0 lands on the outer
            // surface and 1 on the inner one. The defaults 0, 0.5, 1 give two layers through the
            // wall.
            pManager.AddNumberParameter("Parameters W", "w",
                "Division parameters along thickness {w} domain (0.0 = Diameter, 1.0 = Thickness)" + 
                System.Environment.NewLine + System.Environment.NewLine + "For best results {w} parameters " + 
                "should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.5, 1.0 });
            pManager.AddBooleanParameter("Weighted", "W",
                "If True, parameters {u} distribution is weighted by the input curves curvature",
                GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Diameter", "D",
                "Outer diameter of the twisted box tube array",
                GH_ParamAccess.item, 4.0);
            // With the defaults 4 and 2 the inner radius is 4 / 2 - 2 = 0, which SolveInstance
            // raises to the document tolerance.
            pManager.AddNumberParameter("Thickness", "T",
                "Thickness of the twisted box tube array, offset inward from the outer diameter corners",
                GH_ParamAccess.item, 2.0);
            // T0 and T1 are used as x and y coordinates in each curve frame, so the section
            // circles are centered at that point of the frame plane rather than on the curve.
            pManager.AddIntervalParameter("Offset", "O",
                "Domain defined offset center location of the twisted box tube array in relation to the curve" + System.Environment.NewLine +
                "(0.0 to 0.0 = centered on curve)",
                GH_ParamAccess.item, new Interval(0.0, 0.0)); ;
            // Given in degrees and converted with PI / 180. It turns each circle about its own
            // center, which moves where v = 0 starts on the circle.
            pManager.AddNumberParameter("Rotation 1", "R¹",
                "Rotation of the twisted box tube array around the diameter centers, in degrees",
                GH_ParamAccess.item, 0.0);
            // Turns the circles about the frame origin, which is the curve point, so an offset
            // center swings around the curve. With a zero offset both rotations use the same axis.
            pManager.AddNumberParameter("Rotation 2", "R²",
                "Rotation of the twisted box tube array around the curve, in degrees" + System.Environment.NewLine +
                "(if the twisted box tube array is centered on the curve the effect will look the same as rotation 1)",
                GH_ParamAccess.item, 0.0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // A single list output, filled with one box per cell in w, then u, then v order.
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB",
                "Resulting twisted box tube array along curve",
                GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input curve.
            Grasshopper.Kernel.Types.GH_Curve ghCrv = null;
            // A missing or invalid curve ends the solve with no boxes set.
            if (!DA.GetData(0, ref ghCrv) || !ghCrv.IsValid)
                return;
            // crv is the curve that every later step evaluates; its domain is rewritten further
            // down.
            Rhino.Geometry.Curve crv = null;
            ghCrv.CastTo(out crv);
            DA.GetData(0, ref crv);

            // Input division params.
            List<double> uParam = new List<double>();
            // The lists keep their input order; nothing sorts them or removes repeats, so a
            // repeated v or w value gives boxes with zero width in that direction.
            DA.GetDataList(1, uParam);
            List<double> vParam = new List<double>();
            DA.GetDataList(2, vParam);
            List<double> wParam = new List<double>();
            DA.GetDataList(3, wParam);
            // Weighted.
            bool weighted = false;
            // When true, u values are used as raw curve parameters; when false they are treated as
            // fractions of arc length.
            DA.GetData(4, ref weighted);
            // Outer diameter.
            double diameter = 0;
            DA.GetData(5, ref diameter);
            // Thickness.
            double thickness = 0;
            DA.GetData(6, ref thickness);
            // Center offset in relation to curve.
            Interval offset = new Interval();
            // Only the two ends of this interval, T0 and T1, are used.
            DA.GetData(7, ref offset);
            // Rotation 1.
            double rotEvenOdd = 0;
            DA.GetData(8, ref rotEvenOdd);
            // Rotation 2.
            double rot = 0;
            DA.GetData(9, ref rot);
            
            // For single parameter data inputs in grasshopper
            if (uParam.Count == 1) { uParam.Insert(0, 0.0); }
            // A single value becomes the pair [0, value], giving one segment from 0 to that value;
            // u and w get the same treatment.
            if (vParam.Count == 1) { vParam.Insert(0, 0.0); }
            if (wParam.Count == 1) { wParam.Insert(0, 0.0); }

            // Tube array trueParam inputs based on u parameters.
            Interval uDomain = new Interval(0.0, 1.0);
            // Reparameterizing to 0..1 lets raw u values in weighted mode run from curve start (0)
            // to curve end (1), whatever the original parameter range.
            crv.Domain = uDomain;
            List<double> trueParams = new List<double>();
            // Each u becomes a curve parameter in trueParams. In the unweighted branch
            // NormalizedLengthParameters turns arc-length fractions into parameters. The target
            // value is paired with 0 and read back from index 1. A u of 0 is paired with 1 instead
            // and read from index 0, so the two entries are never both 0. Example: u = 0.25 gives
            // [0, 0.25], and index 1 is the parameter a quarter of the way along the length.
            for (int uu = 0; uu < uParam.Count; uu++)
            {
                // Raw parameters follow the curve's own parameter spacing, so equal u steps need
                // not give equal lengths.
                if (weighted == true)
                {
                    trueParams.Add(uParam[uu]);
                }
                else
                {
                    // Get parameter.
                    double curParam = 0.0;

                    // Create a parameter list to feed the next function.
                    List<double> curParamList = new List<double>();
                    // Input parameter was 0.0.
                    if (uParam[uu] == 0.0)
                    {
                        // Add 0.0 parameter.
                        curParamList.Add(uParam[uu]);
                        // Add 1.0 parameter.
                        curParamList.Add(1.0);
                        // Curve array length parameters.
                        double[] curvePointLength = crv.NormalizedLengthParameters(curParamList.ToArray(), 
                            GH_Component.DocumentTolerance());
                        // Get the first curve array length parameter.
                        curParam = curvePointLength[0];
                    }
                    // Input parameter was not 0.0.
                    else
                    {
                        // Add 0.0 parameter.
                        curParamList.Add(0.0);
                        // Add uParam[uu] parameter.
                        curParamList.Add(uParam[uu]);
                        // Curve array length parameters.
                        double[] curvePointLength = crv.NormalizedLengthParameters(curParamList.ToArray(), 
                            GH_Component.DocumentTolerance());
                        // Get the second curve array length parameter.
                        curParam = curvePointLength[1];
                    }
                    // Add trueParam.
                    trueParams.Add(curParam);
                }
            }

            // List of evaluated curve normalized length planes.
            List<Plane> crvPlanes = new List<Plane>();
            // Each GetPerpendicularFrames call gets a list that starts at parameter 0, so every
            // plane is built from the same starting frame at the curve start. The frame for the
            // wanted parameter is then picked by index.
            for (int tp = 0; tp < trueParams.Count; tp++)
            {
                // Curve array parameters.
                List<double> curveParams = new List<double>();
                Plane curveFrame = new Plane();
                // Get the curve parameters based on trueParams[tp].
                if (trueParams[tp] == 0.0)
                {
                    // A parameter of 0 is listed with 1.0 after it, giving two distinct entries,
                    // and the frame at index 0 is kept.
                    curveParams.Add(trueParams[tp]);
                    curveParams.Add(1.0);
                    Plane[] crvFrames = crv.GetPerpendicularFrames(curveParams);
                    curveFrame = crvFrames[0];
                }
                else
                {
                    curveParams.Add(0.0);
                    curveParams.Add(trueParams[tp]);
                    Plane[] crvFrames = crv.GetPerpendicularFrames(curveParams);
                    curveFrame = crvFrames[1];
                }
                // crvPlanes keeps the order of uParam, one plane per u value.
                crvPlanes.Add(curveFrame);
            }

            // Creation of revolved circle curves around curve array.
            List<NurbsCurve> revolveCrvsOuter = new List<NurbsCurve>();
            // For each plane, an outer and an inner circle are both centered at (offset.T0,
            // offset.T1) in that plane. Rotation 1 spins a circle about the plane's Z axis through
            // its own center. Rotation 2 then turns it about the same axis direction through the
            // curve point. The two lists hold one NurbsCurve per u value, in u order, and become
            // the loft sections.
            List<NurbsCurve> revolveCrvsInner = new List<NurbsCurve>();
            // Per curve array.
            for (int cp = 0; cp < crvPlanes.Count; cp++)
            {
                // Outer
                Circle revolveCrvOuter = new Circle(crvPlanes[cp],
                    crvPlanes[cp].PointAt(offset.T0, offset.T1), diameter / 2);
                // Rotation 1 transformation.
                revolveCrvOuter.Transform(Transform.Rotation((Math.PI / 180) * rotEvenOdd,
                    crvPlanes[cp].ZAxis, crvPlanes[cp].PointAt(offset.T0, offset.T1)));
                // Rotation 2 transformation.
                revolveCrvOuter.Transform(Transform.Rotation((Math.PI / 180) * rot,
                    crvPlanes[cp].ZAxis, crvPlanes[cp].Origin));
                // Add as NurbsCurve.
                revolveCrvsOuter.Add(revolveCrvOuter.ToNurbsCurve());

                // Inner
                double innerRadius = diameter / 2 - thickness;
                // If radius is not above tolerance, reset to tolerance.
                if (innerRadius <= GH_Component.DocumentTolerance())
                    innerRadius = GH_Component.DocumentTolerance();
                // The inner radius is raised to the document tolerance when it would be zero or
                // negative. Example: diameter 6 and thickness 1 give 2, while the defaults 4 and 2
                // give 0 and fall back to tolerance.
                Circle revolveCrvInner = new Circle(crvPlanes[cp],
                    crvPlanes[cp].PointAt(offset.T0, offset.T1), innerRadius);
                // Rotation 1 transformation.
                revolveCrvInner.Transform(Transform.Rotation((Math.PI / 180) * rotEvenOdd,
                    crvPlanes[cp].ZAxis, crvPlanes[cp].PointAt(offset.T0, offset.T1)));
                // Rotation 2 transformation.
                revolveCrvInner.Transform(Transform.Rotation((Math.PI / 180) * rot,
                    crvPlanes[cp].ZAxis, crvPlanes[cp].Origin));
                // Add as NurbsCurve.
                revolveCrvsInner.Add(revolveCrvInner.ToNurbsCurve());
            }

            // Create lofted surface capping sides of tube array.
            Surface capSurf1 = null;
            // capSurf1 receives the outer loft and capSurf2 the inner one; both get a surface on
            // either path below.
            Surface capSurf2 = null;
            // The loft is closed only on a closed curve whose first and last u values are 0 and 1,
            // in either order, so the first and last sections coincide.
            bool closedLoft = (crv.IsClosed == true && uParam[0] == 0 && uParam[uParam.Count - 1] == 1) ||
                (crv.IsClosed == true && uParam[0] == 1 && uParam[uParam.Count - 1] == 0);
            // Outer
            if (closedLoft)
            {
                // Here the last section sits where the first one does, so it is dropped and the
                // loft closes back onto the first section.
                revolveCrvsOuter.RemoveAt(revolveCrvsOuter.Count - 1);
                Brep[] capLoftBreps1 = Brep.CreateFromLoft(revolveCrvsOuter, Point3d.Unset,
                    Point3d.Unset, LoftType.Uniform, true);
                // Only the first face of the first loft result is used.
                capSurf1 = capLoftBreps1[0].Surfaces[0];
            }
            // Inner
            if (closedLoft)
            {
                revolveCrvsInner.RemoveAt(revolveCrvsInner.Count - 1);
                Brep[] capLoftBreps2 = Brep.CreateFromLoft(revolveCrvsInner, Point3d.Unset,
                    Point3d.Unset, LoftType.Uniform, true);
                capSurf2 = capLoftBreps2[0].Surfaces[0];
            }
            else
            {
                // Open case: both the outer and the inner loft pass through every section, first
                // to last.
                Brep[] capLoftBreps1 = Brep.CreateFromLoft(revolveCrvsOuter, Point3d.Unset,
                    Point3d.Unset, LoftType.Uniform, false);
                capSurf1 = capLoftBreps1[0].Surfaces[0];
                Brep[] capLoftBreps2 = Brep.CreateFromLoft(revolveCrvsInner, Point3d.Unset,
                    Point3d.Unset, LoftType.Uniform, false);
                capSurf2 = capLoftBreps2[0].Surfaces[0];
            }

            // NurbsSurfaces.
            NurbsSurface capNurbs1 = capSurf1.ToNurbsSurface();
            // All PointAt calls below run on these NURBS forms of the two loft surfaces.
            NurbsSurface capNurbs2 = capSurf2.ToNurbsSurface();
            // Sets both surface domains to 0..1 so the raw v values can be used directly with
            // PointAt, while u values are mapped to the evenly spaced loft sections. Note that u
            // here is the loft direction, not arc length along the curve.
            capNurbs1.SetDomain(0, uDomain);
            capNurbs1.SetDomain(1, uDomain);
            capNurbs2.SetDomain(0, uDomain);
            capNurbs2.SetDomain(1, uDomain);
            // A uniform loft places section i at i / (count - 1) of its domain.
            for (int us = 0; us < uParam.Count; us++)
                uParam[us] = (double)us / (uParam.Count - 1);

            // A0.
            List<Point3d> A0Outer = new List<Point3d>();
            // A takes (u_i, v_j), B (u_i, v_j+1), C (u_i+1, v_j+1) and D (u_i+1, v_j). Suffix 0
            // blends with w_k and suffix 1 with w_k+1. Outer and Inner lists hold the same grid
            // point on the two surfaces at matching indices.
            List<Point3d> A0Inner = new List<Point3d>();
            // u runs in the outer loop and v in the inner one, so grid point (i, j) lands at index
            // i * (vCount - 1) + j.
            for (int uuA0 = 0; uuA0 < uParam.Count - 1; uuA0++)
            {
                for (int vvA0 = 0; vvA0 < vParam.Count - 1; vvA0++)
                {
                    Point3d pt0uA0 = capNurbs1.PointAt(uParam[uuA0], vParam[vvA0]);
                    Point3d pt0uA0inner = capNurbs2.PointAt(uParam[uuA0], vParam[vvA0]);
                    A0Outer.Add(pt0uA0);
                    A0Inner.Add(pt0uA0inner);
                }
            }
            List<Point3d> A0 = new List<Point3d>();
            // Each w value appends a full copy of the grid, so layer k starts at index k * (uCount
            // - 1) * (vCount - 1).
            for (int wwA0 = 0; wwA0 < wParam.Count - 1; wwA0++)
            {
                for (int lsA0 = 0; lsA0 < A0Outer.Count; lsA0++)
                {
                    // outer + (inner - outer) * w moves along the straight segment between the two
                    // surfaces; w = 0.5 gives the midpoint.
                    Vector3d directA0 = (A0Inner[lsA0] - A0Outer[lsA0]) * wParam[wwA0];
                    Point3d ptsA0 = A0Outer[lsA0] + directA0;
                    A0.Add(ptsA0);
                }
            }

            // B0.
            List<Point3d> B0Outer = new List<Point3d>();
            List<Point3d> B0Inner = new List<Point3d>();
            for (int uuB0 = 0; uuB0 < uParam.Count - 1; uuB0++)
            {
                // Starting v at 1 shifts B one step around the circle from A, giving each cell's
                // second v edge.
                for (int vvB0 = 1; vvB0 < vParam.Count; vvB0++)
                {
                    Point3d pt0uB0 = capNurbs1.PointAt(uParam[uuB0], vParam[vvB0]);
                    Point3d pt0uB0inner = capNurbs2.PointAt(uParam[uuB0], vParam[vvB0]);
                    B0Outer.Add(pt0uB0);
                    B0Inner.Add(pt0uB0inner);
                }
            }
            List<Point3d> B0 = new List<Point3d>();
            for (int wwB0 = 0; wwB0 < wParam.Count - 1; wwB0++)
            {
                for (int lsB0 = 0; lsB0 < B0Outer.Count; lsB0++)
                {
                    Vector3d directB0 = (B0Inner[lsB0] - B0Outer[lsB0]) * wParam[wwB0];
                    Point3d ptsB0 = B0Outer[lsB0] + directB0;
                    B0.Add(ptsB0);
                }
            }

            // C0.
            List<Point3d> C0Outer = new List<Point3d>();
            List<Point3d> C0Inner = new List<Point3d>();
            // Starting u at 1 puts C and D on the next section, the far end of each cell.
            for (int uuC0 = 1; uuC0 < uParam.Count; uuC0++)
            {
                for (int vvC0 = 1; vvC0 < vParam.Count; vvC0++)
                {
                    Point3d pt0uC0 = capNurbs1.PointAt(uParam[uuC0], vParam[vvC0]);
                    Point3d pt0uC0inner = capNurbs2.PointAt(uParam[uuC0], vParam[vvC0]);
                    C0Outer.Add(pt0uC0);
                    C0Inner.Add(pt0uC0inner);
                }
            }
            List<Point3d> C0 = new List<Point3d>();
            for (int wwC0 = 0; wwC0 < wParam.Count - 1; wwC0++)
            {
                for (int lsC0 = 0; lsC0 < C0Outer.Count; lsC0++)
                {
                    Vector3d directC0 = (C0Inner[lsC0] - C0Outer[lsC0]) * wParam[wwC0];
                    Point3d ptsC0 = C0Outer[lsC0] + directC0;
                    C0.Add(ptsC0);
                }
            }

            // D0
            List<Point3d> D0Outer = new List<Point3d>();
            List<Point3d> D0Inner = new List<Point3d>();
            for (int uuD0 = 1; uuD0 < uParam.Count; uuD0++)
            {
                for (int vvD0 = 0; vvD0 < vParam.Count - 1; vvD0++)
                {
                    Point3d pt0uD0 = capNurbs1.PointAt(uParam[uuD0], vParam[vvD0]);
                    Point3d pt0uD0inner = capNurbs2.PointAt(uParam[uuD0], vParam[vvD0]);
                    D0Outer.Add(pt0uD0);
                    D0Inner.Add(pt0uD0inner);
                }
            }
            List<Point3d> D0 = new List<Point3d>();
            for (int wwD0 = 0; wwD0 < wParam.Count - 1; wwD0++)
            {
                for (int lsD0 = 0; lsD0 < D0Outer.Count; lsD0++)
                {
                    Vector3d directD0 = (D0Inner[lsD0] - D0Outer[lsD0]) * wParam[wwD0];
                    Point3d ptsD0 = D0Outer[lsD0] + directD0;
                    D0.Add(ptsD0);
                }
            }

            // A1.
            List<Point3d> A1Outer = new List<Point3d>();
            List<Point3d> A1Inner = new List<Point3d>();
            for (int uuA1 = 0; uuA1 < uParam.Count - 1; uuA1++)
            {
                for (int vvA1 = 0; vvA1 < vParam.Count - 1; vvA1++)
                {
                    Point3d pt0uA1 = capNurbs1.PointAt(uParam[uuA1], vParam[vvA1]);
                    Point3d pt0uA1inner = capNurbs2.PointAt(uParam[uuA1], vParam[vvA1]);
                    A1Outer.Add(pt0uA1);
                    A1Inner.Add(pt0uA1inner);
                }
            }
            List<Point3d> A1 = new List<Point3d>();
            // Layer-1 groups start w at 1, so each point sits one w step deeper into the wall than
            // its layer-0 partner.
            for (int wwA1 = 1; wwA1 < wParam.Count; wwA1++)
            {
                for (int lsA1 = 0; lsA1 < A1Outer.Count; lsA1++)
                {
                    Vector3d directA1 = (A1Inner[lsA1] - A1Outer[lsA1]) * wParam[wwA1];
                    Point3d ptsA1 = A1Outer[lsA1] + directA1;
                    A1.Add(ptsA1);
                }
            }

            // B1.
            List<Point3d> B1Outer = new List<Point3d>();
            List<Point3d> B1Inner = new List<Point3d>();
            for (int uuB1 = 0; uuB1 < uParam.Count - 1; uuB1++)
            {
                for (int vvB1 = 1; vvB1 < vParam.Count; vvB1++)
                {
                    Point3d pt0uB1 = capNurbs1.PointAt(uParam[uuB1], vParam[vvB1]);
                    Point3d pt0uB1inner = capNurbs2.PointAt(uParam[uuB1], vParam[vvB1]);
                    B1Outer.Add(pt0uB1);
                    B1Inner.Add(pt0uB1inner);
                }
            }
            List<Point3d> B1 = new List<Point3d>();
            // Same one-step-deeper w range as A1, applied to the B points.
            for (int wwB1 = 1; wwB1 < wParam.Count; wwB1++)
            {
                for (int lsB1 = 0; lsB1 < B1Outer.Count; lsB1++)
                {
                    Vector3d directB1 = (B1Inner[lsB1] - B1Outer[lsB1]) * wParam[wwB1];
                    Point3d ptsB1 = B1Outer[lsB1] + directB1;
                    B1.Add(ptsB1);
                }
            }

            // C1.
            List<Point3d> C1Outer = new List<Point3d>();
            List<Point3d> C1Inner = new List<Point3d>();
            for (int uuC1 = 1; uuC1 < uParam.Count; uuC1++)
            {
                for (int vvC1 = 1; vvC1 < vParam.Count; vvC1++)
                {
                    Point3d pt0uC1 = capNurbs1.PointAt(uParam[uuC1], vParam[vvC1]);
                    Point3d pt0uC1inner = capNurbs2.PointAt(uParam[uuC1], vParam[vvC1]);
                    C1Outer.Add(pt0uC1);
                    C1Inner.Add(pt0uC1inner);
                }
            }
            List<Point3d> C1 = new List<Point3d>();
            for (int wwC1 = 1; wwC1 < wParam.Count; wwC1++)
            {
                for (int lsC1 = 0; lsC1 < C1Outer.Count; lsC1++)
                {
                    Vector3d directC1 = (C1Inner[lsC1] - C1Outer[lsC1]) * wParam[wwC1];
                    Point3d ptsC1 = C1Outer[lsC1] + directC1;
                    C1.Add(ptsC1);
                }
            }

            // D1
            List<Point3d> D1Outer = new List<Point3d>();
            List<Point3d> D1Inner = new List<Point3d>();
            for (int uuD1 = 1; uuD1 < uParam.Count; uuD1++)
            {
                for (int vvD1 = 0; vvD1 < vParam.Count - 1; vvD1++)
                {
                    Point3d pt0uD1 = capNurbs1.PointAt(uParam[uuD1], vParam[vvD1]);
                    Point3d pt0uD1inner = capNurbs2.PointAt(uParam[uuD1], vParam[vvD1]);
                    D1Outer.Add(pt0uD1);
                    D1Inner.Add(pt0uD1inner);
                }
            }
            List<Point3d> D1 = new List<Point3d>();
            // D1 closes the set: with all eight lists built alike, each has (uCount - 1) * (vCount
            // - 1) * (wCount - 1) entries.
            for (int wwD1 = 1; wwD1 < wParam.Count; wwD1++)
            {
                for (int lsD1 = 0; lsD1 < D1Outer.Count; lsD1++)
                {
                    Vector3d directD1 = (D1Inner[lsD1] - D1Outer[lsD1]) * wParam[wwD1];
                    Point3d ptsD1 = D1Outer[lsD1] + directD1;
                    D1.Add(ptsD1);
                }
            }

            // Tycoo shelvesss have lot's of combinations.
            double tyC = (uParam.Count - 1) * (vParam.Count - 1) * (wParam.Count - 1);

            // Create boxaenders!! haha :)
            List<GH_TwistedBox> boxList = new List<GH_TwistedBox>();
            // tyC equals the length of every corner list, so one index picks the same cell in all
            // eight. The defaults give 30 * 6 * 2 = 360 boxes.
            for (int tycooninja = 0; tycooninja < tyC; tycooninja++)
            {
                // Corners 0 to 3 lie at u_i and 4 to 7 at u_i+1. Each set is ordered (v_j, w_k),
                // (v_j+1, w_k), (v_j+1, w_k+1), (v_j, w_k+1), so corner n + 4 is corner n moved
                // one u step.
                List<Point3d> corners = new List<Point3d>();
                corners.Add(A0[tycooninja]);
                corners.Add(B0[tycooninja]);
                corners.Add(B1[tycooninja]);
                corners.Add(A1[tycooninja]);
                corners.Add(D0[tycooninja]);
                corners.Add(C0[tycooninja]);
                corners.Add(C1[tycooninja]);
                corners.Add(D1[tycooninja]);

                // As a heap.
                GH_TwistedBox curBox = new GH_TwistedBox(corners);
                // create list of bricks for use later.
                boxList.Add(curBox);
            }

            // Hand off the gifts, DO EEEEEEET!!! (set outputs).
            DA.SetDataList(0, boxList);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBoxTubeIcon;
            }
        }

        /// <summary>
        /// Hidden keeps the component off the toolbar, while files that already hold it can still
        /// find it by the Guid below.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("aeb3a603-7ba0-4382-b8f7-5538face60ce"); }
        }
    }
}
