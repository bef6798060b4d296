/*
 * Produces a curve partway along one or two guide curves. The input curve is optionally
 * point-sampled and then refit, and any degree-2 pieces are refit to degree 4. That curve is then
 * turned into a NURBS surface. With two guides, or one guide without Align, it is swept along the
 * guides. With one guide and Align set, a sum surface of the curve and the guide is built instead.
 * The factor is mapped into the surface's first-direction domain, and the isocurve at that
 * constant parameter becomes the output, with the input curve's original domain restored.
 * PrudeCurve prepares multi-segment guides for sweeping by pulling every segment end back from its
 * joints and bridging each gap with a blend curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Grasshopper component with seven inputs and one list output; all work happens in
    /// SolveInstance, which calls PrudeCurve for multi-segment guides.
    /// </summary>
    public class SlideCurveAlongCurve : GH_Component
    {
        #region Public Constructors

        public SlideCurveAlongCurve()
            : base("Slide Curve Along Curve", "SlideCrvCrv", "Slide a curve along a guide curve (or optionally along two guide curves).", "Braravel", "Curve")
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Registration order fixes the indices SolveInstance reads: 0 curve, 1 first guide, 2
        /// second guide, 3 factor (default 0.5), 4 align (default false), 5 refit degree and 6
        /// point-sample count (both default 0, meaning off).
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to slide along guide curve", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to slide along", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to slide along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Slide factor (0.0 = Slide start, 1.0 = Slide end)", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Align", "A", "Align the slide curve to the input curve, when using one guide curve", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped slides, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped slides, with uniform control point distribution.", GH_ParamAccess.item, 0);

            // Only the second guide may be left empty; a missing required input makes GetData fail
            // and the solve returns with no output.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Declared as a list, but factor is an item input, so each solve writes at most one
            // curve into it.
            pManager.AddCurveParameter("Slid", "S", "Resulting curve slid along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve input_crv_GH = null;
            // A missing or invalid curve ends the solve without a message or output.
            if (!DA.GetData(0, ref input_crv_GH))
                return;
            if (!input_crv_GH.IsValid)
                return;

            Curve input_crv = null;
            // Unwraps the Grasshopper goo into a RhinoCommon curve so its geometry methods can be
            // used.
            input_crv_GH.CastTo<Curve>(out input_crv);
            DA.GetData(0, ref input_crv);

            GH_Curve guide_1_crv_GH = null;
            if (!DA.GetData(1, ref guide_1_crv_GH))
                return;
            if (!guide_1_crv_GH.IsValid)
                return;

            Curve guide_1_crv = null;
            guide_1_crv_GH.CastTo<Curve>(out guide_1_crv);
            DA.GetData(1, ref guide_1_crv);

            GH_Curve guide_2_crv_GH = null;
            Curve guide_2_crv = null;
            // The result tells whether a second guide was supplied; when it was not, guide_2_crv
            // stays null, and that null later selects the one-guide branch.
            bool guide_2_bool = DA.GetData(2, ref guide_2_crv_GH);
            if (guide_2_bool)
            {
                if (!DA.GetData(2, ref guide_2_crv_GH))
                    return;
                if (!guide_2_crv_GH.IsValid)
                    return;

                guide_2_crv_GH.CastTo<Curve>(out guide_2_crv);
                DA.GetData(2, ref guide_2_crv);
            }

            // The output loop makes one curve per entry here, so if the factor cannot be read the
            // list stays empty and nothing is output.
            List<double> factor = new List<double>();
            double factor_value = 0.5;
            if (DA.GetData(3, ref factor_value))
                factor.Add(factor_value);

            bool align = false;
            DA.GetData(4, ref align);

            int refit = 0;
            DA.GetData(5, ref refit);

            int pointsample = 0;
            DA.GetData(6, ref pointsample);

            List<Curve> sliding_curves = new List<Curve>();

            // Get input curve t domain
            double in_t0 = input_crv.Domain.T0;
            // The domain is captured before any rebuild or fit, so every output can be given the
            // input curve's parameter range at the end.
            double in_t1 = input_crv.Domain.T1;

            // Sampling runs before refitting, so with both enabled the fit works on the rebuilt
            // curve. Rebuild returns null when it cannot produce the curve, for example 3 points
            // on a degree-3 curve, and that ends the solve with this error.
            if (pointsample > 0)
            {
                input_crv = input_crv.Rebuild(pointsample, input_crv.Degree, false);
                if (input_crv == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Point Sample must be greater than the curve degree.");
                    return;
                }
            }
            if (refit > 0)
            {
                // The refit value is the degree of the fitted curve; if Fit returns null, the
                // current curve is kept.
                input_crv = input_crv.Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? input_crv;
            }

            Curve slide_crv;

            // A polycurve is split so that each degree-2 piece can be refit to degree 4 on its own
            // before the pieces are joined again.
            Curve[] crvsegs1 = input_crv.DuplicateSegments();
            if (crvsegs1.Length > 1)
            {
                // Joining can move the seam and reset the parameters, so the start point and
                // domain are kept. The joined curve is then reseamed at the parameter closest to
                // the old start and given the old domain back.
                Point3d first_pt = input_crv.PointAtStart;
                // keep interval
                Interval dom_temp = input_crv.Domain;

                for (int c = 0; c < crvsegs1.Length; c++)
                {
                    if (crvsegs1[c].Degree == 2)
                    {
                        // Degree-2 pieces are replaced by degree-4 fits within the document's
                        // distance and angle tolerances.
                        crvsegs1[c] = crvsegs1[c].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                }

                // Only the first curve returned by the join is used from here on.
                Curve[] rebuildcrv = Curve.JoinCurves(crvsegs1);

                double t;
                rebuildcrv[0].ClosestPoint(first_pt, out t);
                rebuildcrv[0].ChangeClosedCurveSeam(t);
                rebuildcrv[0].Domain = dom_temp;
                slide_crv = rebuildcrv[0];
            }
            else
            {
                // A single-segment degree-2 curve gets the same degree-4 refit; other degrees are
                // used as they are.
                if (input_crv.Degree == 2)
                {
                    slide_crv = input_crv.Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                }
                else
                {
                    slide_crv = input_crv;
                }
            }

            // Holds the surface whose isocurves become the output; exactly one of the three
            // branches below assigns it.
            NurbsSurface NS = null;

            if (!(guide_2_crv == null))
            {
                // When exactly one guide is closed, that guide is opened by trimming it to the
                // span from c1 tolerances after its start to c1 tolerances before its end. For
                // example, with tolerance 0.01 and c1 = 1 it keeps lengths 0.01 to L − 0.01. The
                // loop repeats with larger cuts while the curve stays closed, up to 999 passes.
                // When both guides are closed or both are open, they are swept as they are.
                if (guide_1_crv.IsClosed && !guide_2_crv.IsClosed)
                {
                    for (int c1 = 1; guide_1_crv.IsClosed; c1++)
                    {
                        Point3d cut0 = guide_1_crv.PointAtLength(DocumentTolerance() * c1);
                        Point3d cut1 = guide_1_crv.PointAtLength(guide_1_crv.GetLength() - (DocumentTolerance() * c1));
                        double tcut0;
                        guide_1_crv.ClosestPoint(cut0, out tcut0);
                        double tcut1;
                        guide_1_crv.ClosestPoint(cut1, out tcut1);
                        Interval cut = new Interval(tcut0, tcut1);
                        cut.MakeIncreasing();
                        guide_1_crv = guide_1_crv.Trim(cut);

                        // Break if c1 somehow gets really high (watchmojo!)
                        if (c1 == 999) { break; }
                    }
                }

                // Mirror of the step above, opening the second guide when only it is closed.
                if (guide_2_crv.IsClosed && !guide_1_crv.IsClosed)
                {
                    for (int c1 = 1; guide_2_crv.IsClosed; c1++)
                    {
                        Point3d cut0 = guide_2_crv.PointAtLength(DocumentTolerance() * c1);
                        Point3d cut1 = guide_2_crv.PointAtLength(guide_2_crv.GetLength() - (DocumentTolerance() * c1));
                        double tcut0;
                        guide_2_crv.ClosestPoint(cut0, out tcut0);
                        double tcut1;
                        guide_2_crv.ClosestPoint(cut1, out tcut1);
                        Interval cut = new Interval(tcut0, tcut1);
                        cut.MakeIncreasing();
                        guide_2_crv = guide_2_crv.Trim(cut);

                        // Break if c1 somehow gets really high (watchmojo!)
                        if (c1 == 999) { break; }
                    }
                }

                // Each guide is converted to NURBS for the sweep. A guide with more than one
                // segment first has its joints replaced by blends, 0.01 long at most per side,
                // through PrudeCurve.
                NurbsCurve guide_1_C = guide_1_crv.ToNurbsCurve();
                Curve[] crvsegs2 = guide_1_crv.DuplicateSegments();
                if (crvsegs2.Length > 1)
                {
                    guide_1_C = PrudeCurve(guide_1_C, 0.01);
                }

                NurbsCurve guide_2_C = guide_2_crv.ToNurbsCurve();
                Curve[] crvsegs3 = guide_2_crv.DuplicateSegments();
                if (crvsegs3.Length > 1)
                {
                    guide_2_C = PrudeCurve(guide_2_C, 0.01);
                }

                // Only the first Brep and its first face are used; a sweep that returns no Brep
                // ends the solve with an error.
                Brep[] sweep = Brep.CreateFromSweep(guide_1_C, guide_2_C, slide_crv, true, DocumentTolerance());
                if (sweep == null || sweep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                Brep SLD = sweep[0];

                // Only the first surface of the first Brep is used. It is converted to NURBS so
                // that its domain and isocurves can be read below.
                NS = SLD.Surfaces[0].ToNurbsSurface();
            }
            else
            {
                if (align)
                {
                    // The sum surface carries the slide curve along the guide by translation only.
                    // The guide is used as given here, without PrudeCurve.
                    SumSurface SLD = SumSurface.Create(slide_crv, guide_1_crv);
                    // The sum surface's first direction follows the slide curve, and Transpose
                    // swaps the directions. After the swap, the factor picks a position along the
                    // guide, matching the isocurve extraction below.
                    NS = SLD.Transpose().ToNurbsSurface();
                }
                else
                {
                    NurbsCurve guide_1_C = guide_1_crv.ToNurbsCurve();
                    Curve[] crvsegs2 = guide_1_crv.DuplicateSegments();
                    if (crvsegs2.Length > 1)
                    {
                        guide_1_C = PrudeCurve(guide_1_C, 0.01);
                    }

                    // One-rail sweep of the prepared slide curve along the first guide.
                    Brep[] sweep = Brep.CreateFromSweep(guide_1_C, slide_crv, true, DocumentTolerance());
                    if (sweep == null || sweep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    Brep SLD = sweep[0];

                    NS = SLD.Surfaces[0].ToNurbsSurface();
                }
            }

            for (int i = 0; i < factor.Count; i++)
            {
                // ParameterAt maps the normalised factor linearly onto the first-direction domain:
                // for a domain of [2, 6], factor 0.25 gives 2 + 0.25 × 4 = 3.
                double factortruelocationfactor = NS.Domain(0).ParameterAt(factor[i]);
                // Direction 1 holds the first parameter constant, so the isocurve runs across the
                // surface at the chosen position.
                Curve slidingcurve = NS.IsoCurve(1, factortruelocationfactor);
                // Each output takes the input curve's original parameter range rather than the
                // surface's own.
                slidingcurve.Domain = new Interval(in_t0, in_t1);
                sliding_curves.Add(slidingcurve);

            }

            DA.SetDataList(0, sliding_curves);
        }

        /// <summary>
        /// Pulls back every segment end that touches another segment and bridges each gap with a
        /// position-continuous blend. Each cut is the smallest of the given length and 49.9% of
        /// each of the two touching segments' lengths, so no segment loses half its length from
        /// either end. For example, segments 10 and 0.015 long with length 0.01 give a cut of
        /// min(4.99, 0.007485, 0.01) = 0.007485. Open curves keep their outer endpoints, while
        /// closed curves treat the last and first segments as neighbours. With one segment or a
        /// non-positive length, the curve is returned as a NURBS curve without changes.
        /// </summary>
        public NurbsCurve PrudeCurve(NurbsCurve curve, double length)
        {
            NurbsCurve outcrv = null;

            List<Curve> prudedcrv = new List<Curve>();

            Curve[] crvsegs = curve.DuplicateSegments();
            List<Curve> crvlist = crvsegs.ToList();

            if (crvlist.Count <= 1 || length <= 0)
            {
                outcrv = curve.ToNurbsCurve();
                return outcrv;
            }

            // Lengths are measured before any segment is adjusted, so each cut uses the
            // neighbour's original length, not its shortened one.
            List<double> crvlengths = new List<double>();
            for (int c = 0; c < crvlist.Count; c++)
            {
                crvlengths.Add(crvlist[c].GetLength());
            }

            if (curve.IsClosed == false)
            {
                for (int i = 0; i < crvlist.Count; i++)
                {
                    if (i == 0)
                    {
                        // The first segment of an open curve is cut only at its end, which touches
                        // segment 1.
                        double length1 = Math.Min(crvlengths[i] * 0.499, crvlengths[i + 1] * 0.499);
                        double length2 = Math.Min(length1, length);

                        // Moves the segment's end to the point lying the cut length before it,
                        // measured from the start.
                        crvlist[i].SetEndPoint(crvlist[i].PointAtLength(crvlist[i].GetLength() - length2));
                        prudedcrv.Add(crvlist[i]);
                    }

                    else if (i == crvlist.Count - 1)
                    {
                        // The last segment of an open curve is cut only at its start, which
                        // touches the segment before it.
                        double lengthb1 = Math.Min(crvlengths[i] * 0.499, crvlengths[i - 1] * 0.499);
                        double lengthb2 = Math.Min(lengthb1, length);

                        crvlist[i].SetStartPoint(crvlist[i].PointAtLength(lengthb2));
                        prudedcrv.Add(crvlist[i]);
                    }

                    else
                    {
                        double lengthc1e = Math.Min(crvlengths[i] * 0.499, crvlengths[i + 1] * 0.499);
                        double lengthc2e = Math.Min(lengthc1e, length);

                        double lengthc1s = Math.Min(crvlengths[i] * 0.499, crvlengths[i - 1] * 0.499);
                        double lengthc2s = Math.Min(lengthc1s, length);

                        // The end is moved first, so the start point is then measured on the
                        // already adjusted segment.
                        crvlist[i].SetEndPoint(crvlist[i].PointAtLength(crvlist[i].GetLength() - lengthc2e));
                        crvlist[i].SetStartPoint(crvlist[i].PointAtLength(lengthc2s));
                        prudedcrv.Add(crvlist[i]);
                    }
                }

                // The adjusted segments come first, followed by one blend per adjacent pair, and
                // JoinCurves assembles them into one curve.
                List<Curve> blendedlist = new List<Curve>();
                blendedlist.AddRange(crvlist);

                for (int b = 0; b < crvlist.Count - 1; b++)
                {
                    // Blends from the end of segment b to the start of segment b + 1 with position
                    // continuity and a bulge of 0.5 at each side.
                    Curve blendB = Curve.CreateBlendCurve(crvlist[b], crvlist[b + 1], BlendContinuity.Position, 0.5, 0.5);
                    blendedlist.Add(blendB);
                }

                Curve[] finalcrv1 = Curve.JoinCurves(blendedlist);

                // Only the first joined curve is returned.
                outcrv = finalcrv1[0].ToNurbsCurve();
            }

            else
            {

                // Closed curves are cut at both ends of every segment. The start of segment 0 is
                // measured against the last segment, and the end of the last segment against
                // segment 0.
                for (int j = 0; j < crvlist.Count; j++)
                {
                    if (j == 0)
                    {
                        double lengthd1e = Math.Min(crvlengths[j] * 0.499, crvlengths[j + 1] * 0.499);
                        double lengthd2e = Math.Min(lengthd1e, length);

                        double lengthd1s = Math.Min(crvlengths[j] * 0.499, crvlengths[crvlist.Count - 1] * 0.499);
                        double lengthd2s = Math.Min(lengthd1s, length);

                        crvlist[j].SetEndPoint(crvlist[j].PointAtLength(crvlist[j].GetLength() - lengthd2e));
                        crvlist[j].SetStartPoint(crvlist[j].PointAtLength(lengthd2s));
                        prudedcrv.Add(crvlist[j]);
                    }

                    else if (j == crvlist.Count - 1)
                    {
                        double lengthe1e = Math.Min(crvlengths[j] * 0.499, crvlengths[0] * 0.499);
                        double lengthe2e = Math.Min(lengthe1e, length);

                        double lengthe1s = Math.Min(crvlengths[j] * 0.499, crvlengths[j - 1] * 0.499);
                        double lengthe2s = Math.Min(lengthe1s, length);

                        crvlist[j].SetEndPoint(crvlist[j].PointAtLength(crvlist[j].GetLength() - lengthe2e));
                        crvlist[j].SetStartPoint(crvlist[j].PointAtLength(lengthe2s));
                        prudedcrv.Add(crvlist[j]);
                    }

                    else
                    {
                        double lengthf1e = Math.Min(crvlengths[j] * 0.499, crvlengths[j + 1] * 0.499);
                        double lengthf2e = Math.Min(lengthf1e, length);

                        double lengthf1s = Math.Min(crvlengths[j] * 0.499, crvlengths[j - 1] * 0.499);
                        double lengthf2s = Math.Min(lengthf1s, length);

                        crvlist[j].SetEndPoint(crvlist[j].PointAtLength(crvlist[j].GetLength() - lengthf2e));
                        crvlist[j].SetStartPoint(crvlist[j].PointAtLength(lengthf2s));
                        prudedcrv.Add(crvlist[j]);
                    }
                }

                List<Curve> blendedlistc = new List<Curve>();
                blendedlistc.AddRange(crvlist);

                // Appending segment 0 again makes the final pair (last, first), giving one blend
                // per joint including the closing one: 3 segments give blends 0–1, 1–2 and 2–0.
                List<Curve> blendedlistc1 = new List<Curve>();
                blendedlistc1.AddRange(crvlist);
                blendedlistc1.Add(crvlist[0]);

                for (int b = 0; b < crvlist.Count; b++)
                {
                    Curve blendBc = Curve.CreateBlendCurve(blendedlistc1[b], blendedlistc1[b + 1], BlendContinuity.Position, 0.5, 0.5);
                    blendedlistc.Add(blendBc);
                }
                Curve[] finalcrv2 = Curve.JoinCurves(blendedlistc);

                outcrv = finalcrv2[0].ToNurbsCurve();
            }

            return outcrv;
        }

        /// <summary>
        /// Returns Braravel's icon to display in the ribbon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfSlideCrvCrvIcon; }
        }

        #endregion Protected Methods

        #region Public Properties

        /// <summary>
        /// Specifies the component's exposure setting.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        /// <summary>
        /// Gets the ComponentGuid. ComponentGuid is the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8271972a-a327-4a22-a62f-b71cac4b643a"); }
        }

        #endregion Public Properties
    }
}
