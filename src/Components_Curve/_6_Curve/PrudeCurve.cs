/*
 * Removes kinks by cutting back each segment of a curve near its joints and bridging the gaps with
 * blend curves. The curve is broken into segments, and a G1 discontinuity search decides whether
 * there is anything to do. Otherwise each segment is shortened at every joint end by a length
 * capped at L and at just under half of each original segment length meeting there. Blends of the
 * chosen continuity then connect neighbours, with an extra blend across the seam of a closed
 * curve. Segments and blends are joined, and the first joined curve is returned as NURBS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using System.Windows.Forms;
using Braravel.Properties;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class PrudeCurve : GH_Component
    {

        public PrudeCurve()
            : base("Prude Curve", "PrudeCrv", "Removes the kinky parts of a curve " +
                "(discontinuities) by blending the curve segments togther, if curve " +
                "already has no kinks it will output with no change.", "Braravel", "Curve")
        {
        }

        //Parameter Names and Descriptions

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to remove kinks from"
                , GH_ParamAccess.item);

            // The default is read from the document tolerance when the inputs are registered, so
            // an omitted length cuts back each joint end by at most that small amount.
            pManager.AddNumberParameter("Length", "L", "Length along curve from"
                    + " kink to blend start (if omitted document tolerance is used)",
                GH_ParamAccess.item, GH_Component.DocumentTolerance());

            // The number is used as an index into the blendType list below, where 0 is Tangency
            // and 1 is Curvature.
            pManager.AddIntegerParameter("Blend Type", "T", "Determines how kinks "
                + "are blended" + Environment.NewLine + Environment.NewLine +
                "0 = Tangency" + Environment.NewLine + "1 = Curvature",
                GH_ParamAccess.item, 0);

            pManager.AddNumberParameter("Bulge", "B", "Bulge factor for kink blend",
                GH_ParamAccess.item, 0.5);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddCurveParameter("Prude", "P", "Resulting curve without kinks",
                GH_ParamAccess.item);

            pManager.AddBooleanParameter("Result Boolean", "R", "True if kinks were"
                + " removed from curve, False if curve already had no kinks",
                GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Declaring input variables
            Curve C = null;
            GH_Curve ghCurve = null;
            if (!DA.GetData(0, ref ghCurve)) { return; }
            if (!ghCurve.IsValid) { return; }
            ghCurve.CastTo<Curve>(out C);
            DA.GetData(0, ref C);

            double L = 0.0;
            DA.GetData(1, ref L);

            int T = 0;
            DA.GetData(2, ref T);

            double B = 0.0;
            DA.GetData(3, ref B);

            //Declaring output variables
            NurbsCurve prudeCurve = null;
            bool intersected = false;

            //Defining blend type options
            List<BlendContinuity> blendType = new List<BlendContinuity>();
            BlendContinuity type1 = BlendContinuity.Tangency;
            BlendContinuity type2 = BlendContinuity.Curvature;
            blendType.Add(type1);
            blendType.Add(type2);

            //Error for blend type values not defined as described above
            if (T < 0 || T > 1)
            {
                // Invalid values
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid blend type values are 0,1. Tangency blend type will be" +
                    " used because the current blend value is not in this range.");

                // Falling back to 0 keeps blendType[T] in range.
                T = 0;
            }

            //Outputing a curve without directional change
            List<Curve> curveOne = new List<Curve>();
            // DuplicateSegments yields the pieces between the curve's joints; a polyline of three
            // lines, for example, gives three line segments.
            Curve[] curveTwo = C.DuplicateSegments();
            List<Curve> curveSegments = curveTwo.ToList();

            // A closed curve is also tested at its seam, an open one only at its inner joints.
            double tKink;
            bool kinked = C.GetNextDiscontinuity(C.IsClosed ? Continuity.G1_locus_continuous : Continuity.G1_continuous,
                C.Domain.Min, C.Domain.Max, out tKink);

            // A single segment or tangent-continuous joints have no kinks, and a zero or negative
            // length or bulge gives no usable blend, so the curve is passed through as NURBS and
            // reported unchanged.
            if (curveSegments.Count <= 1 || !kinked || L <= 0.0 || B <= 0.0)
            {
                prudeCurve = C.ToNurbsCurve();
                intersected = false;
                
            }
            else
            {
                // Set only when at least one joint is kinked; every joint is still blended.
                intersected = true;

                // Lengths are recorded before any trimming, so every cut is sized from the
                // original lengths even after a neighbouring segment has already been shortened.
                List<double> segmentLengths = new List<double>();

                for (int i = 0; i < curveSegments.Count; i++)
                {

                    //Getting segment lengths
                    segmentLengths.Add(curveSegments[i].GetLength());

                }

                if (C.IsClosed == false)
                {

                    //Trimming segments according to tolerance value (truncating them)
                    for (int i = 0; i < curveSegments.Count; i++)
                    {

                        // The guard above leaves at least two segments here, so the [i + 1] and [i
                        // - 1] lookups stay in range.
                        if (i == 0)
                        {

                            // The cut at a joint is the smallest of L and 0.499 of each segment
                            // meeting there. The factor 0.499 keeps the two cuts on one segment
                            // below its length, so its new ends cannot cross. For example, lengths
                            // 10 and 4 with L = 3 give min(4.99, 1.996) = 1.996, and then
                            // min(1.996, 3) = 1.996.
                            double lengthTrimBeforeKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[i + 1] * 0.499);
                            double lengthTrimBeforeKink2 = Math.Min(lengthTrimBeforeKink1, L);

                            // The new end is the point the cut length short of the full length,
                            // measured by arc length from the start.
                            curveSegments[i].SetEndPoint(curveSegments[i].PointAtLength
                                (curveSegments[i].GetLength() - lengthTrimBeforeKink2));

                            curveOne.Add(curveSegments[i]);

                        }
                        else if (i == curveSegments.Count - 1)
                        {

                            double lengthTrimAfterKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[i - 1] * 0.499);
                            double lengthTrimAfterKink2 = Math.Min(lengthTrimAfterKink1, L);

                            // On an open curve, the last segment is cut only at its start; its
                            // free end, like the first segment's start, stays where it was.
                            curveSegments[i].SetStartPoint(curveSegments[i].PointAtLength(lengthTrimAfterKink2));

                            curveOne.Add(curveSegments[i]);
                        }
                        else
                        {
                            double lengthTrimBeforeKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[i + 1] * 0.499);
                            double lengthTrimBeforeKink2 = Math.Min(lengthTrimBeforeKink1, L);

                            double lengthTrimAfterKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[i - 1] * 0.499);
                            double lengthTrimAfterKink2 = Math.Min(lengthTrimAfterKink1, L);

                            // The end is moved first and the start second; the new start is
                            // measured from the start, so the earlier end cut does not shift it.
                            curveSegments[i].SetEndPoint(curveSegments[i].PointAtLength
                                (curveSegments[i].GetLength() - lengthTrimBeforeKink2));

                            curveSegments[i].SetStartPoint(curveSegments[i].PointAtLength(lengthTrimAfterKink2));

                            curveOne.Add(curveSegments[i]);
                        }
                    }

                    //Creating blends and joining with truncated curves
                    List<Curve> curveFour = new List<Curve>();
                    curveFour.AddRange(curveSegments);

                    // An open curve has one joint fewer than it has segments, so each segment is
                    // blended only to the next one.
                    for (int i = 0; i < curveSegments.Count - 1; i++)
                    {
                        // CreateBlendCurve bridges from the end of the first curve to the start of
                        // the second, with bulge B on both sides.
                        Curve blendCurve = Curve.CreateBlendCurve(curveSegments[i], curveSegments[i + 1], blendType[T], B, B);
                        curveFour.Add(blendCurve);
                    }

                    // JoinCurves merges the segments and blends wherever their ends touch, and the
                    // first joined curve is taken as the result.
                    Curve[] curveFive = Curve.JoinCurves(curveFour);
                    prudeCurve = curveFive[0].ToNurbsCurve();

                }
                else
                {
                    //Trimming segments according to tolerance value (truncating them)
                    for (int i = 0; i < curveSegments.Count; i++)
                    {

                        if (i == 0)
                        {

                            double lengthTrimBeforeKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[i + 1] * 0.499);
                            double lengthTrimBeforeKink2 = Math.Min(lengthTrimBeforeKink1, L);
                            // On a closed curve, the first segment's start meets the last
                            // segment's end at the seam, so its start cut is sized against the
                            // last segment.
                            double lengthTrimAfterKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[curveSegments.Count - 1] * 0.499);
                            double lengthTrimAfterKink2 = Math.Min(lengthTrimAfterKink1, L);

                            curveSegments[i].SetEndPoint(curveSegments[i].PointAtLength
                                (curveSegments[i].GetLength() - lengthTrimBeforeKink2));

                            curveSegments[i].SetStartPoint(curveSegments[i].PointAtLength(lengthTrimAfterKink2));

                            curveOne.Add(curveSegments[i]);

                        }
                        else if (i == curveSegments.Count - 1)
                        {

                            // Likewise, the last segment's end cut is sized against the first
                            // segment, the one across the seam.
                            double lengthTrimBeforeKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[0] * 0.499);
                            double lengthTrimBeforeKink2 = Math.Min(lengthTrimBeforeKink1, L);
                            double lengthTrimAfterKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[i - 1] * 0.499);
                            double lengthTrimAfterKink2 = Math.Min(lengthTrimAfterKink1, L);

                            curveSegments[i].SetEndPoint(curveSegments[i].PointAtLength
                                (curveSegments[i].GetLength() - lengthTrimBeforeKink2));

                            curveSegments[i].SetStartPoint(curveSegments[i].PointAtLength(lengthTrimAfterKink2));

                            curveOne.Add(curveSegments[i]);
                        }
                        else
                        {
                            double lengthTrimBeforeKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[i + 1] * 0.499);
                            double lengthTrimBeforeKink2 = Math.Min(lengthTrimBeforeKink1, L);

                            double lengthTrimAfterKink1 = Math.Min(segmentLengths[i] * 0.499, segmentLengths[i - 1] * 0.499);
                            double lengthTrimAfterKink2 = Math.Min(lengthTrimAfterKink1, L);

                            curveSegments[i].SetEndPoint(curveSegments[i].PointAtLength
                                (curveSegments[i].GetLength() - lengthTrimBeforeKink2));

                            curveSegments[i].SetStartPoint(curveSegments[i].PointAtLength(lengthTrimAfterKink2));

                            curveOne.Add(curveSegments[i]);
                        }
                    }

                    //Creating blends and joining with truncated curves
                    List<Curve> curveTwoPointFive = new List<Curve>();
                    // This list gathers the truncated segments and then every blend for the final
                    // join.
                    curveTwoPointFive.AddRange(curveSegments);

                    List<Curve> curveFour = new List<Curve>();
                    curveFour.AddRange(curveSegments);
                    // Appending the first segment again lets curveFour[i + 1] wrap at the last
                    // index, so the final blend crosses the seam. For example, three segments give
                    // blends (0,1), (1,2) and (2,0).
                    curveFour.Add(curveSegments[0]);

                    for (int i = 0; i < curveSegments.Count; i++)
                    {
                        Curve blendCurve = Curve.CreateBlendCurve(curveFour[i], curveFour[i + 1], blendType[T], B, B);
                        curveTwoPointFive.Add(blendCurve);
                    }

                    Curve[] curveFive = Curve.JoinCurves(curveTwoPointFive);
                    prudeCurve = curveFive[0].ToNurbsCurve();
                }
            }

            //Setting output data
            DA.SetData(0, prudeCurve);
            DA.SetData(1, intersected);
        }

        //Icon, Exposure, & GUID

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfPrudeCrvIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        public override System.Guid ComponentGuid
        {
            // Grasshopper uses this GUID to identify the component in saved definitions, so it
            // must stay the same.
            get { return new System.Guid("31de0644-5f01-4706-ab19-dc148215029c"); }
        }
    }
}
