/*
 * Sweeps section curves along one rail, or along two rails when the optional second rail is
 * connected. The output is the first underlying surface of the sweep, one surface that is not
 * split at kinks. Before the two-rail sweep, a closed rail paired with an open one is trimmed back
 * from its seam until it is open. Every rail made of more than one segment goes through
 * PrudeCurve, which cuts back each joint and bridges it with a tangent blend so the rail loses its
 * sharp corners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class UnsplitSweepSurface : GH_Component
    {
        public UnsplitSweepSurface()
          : base("Unsplit Sweep Surface", "UnsplitSwp",
              "Create an untrimmed swept surface through a set of section curves or surfaces along a rail curve (or optionally along two rail curves) which doesn't split into a polysurface(Brep) at kinks.",
              "Braravel", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Sections", "S", "Section curves or surfaces to sweep through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve to sweep along (best if flowing from first Section in S to last Section in S)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Optional second rail curve to sweep along (best if flowing in the direction of Rail 1)", GH_ParamAccess.item);
            // Because rail 2 is optional, the component can solve with it unconnected. GetData on
            // it then returns false and the one-rail sweep is used.
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", 
                "Resulting untrimmed single unsplit swept surface" + System.Environment.NewLine + System.Environment.NewLine +
                "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component.", 
                GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> sections = new List<Curve>();
            DA.GetDataList(0, sections);

            GH_Curve rail1Goo = null;
            // Rail 1 is required, so a missing or invalid rail ends the solve with no output.
            if (!DA.GetData(1, ref rail1Goo) || !rail1Goo.IsValid) { return; }

            Curve rail1 = null;
            rail1Goo.CastTo(out rail1);
            DA.GetData(1, ref rail1);

            GH_Curve rail2Goo = null;
            Curve rail2 = null;

            // The return value records whether rail 2 has data. Only then is rail 2 read again,
            // checked and converted.
            bool rail2Boolean = DA.GetData(2, ref rail2Goo);

            if (rail2Boolean == true)
            {
                if (!DA.GetData(2, ref rail2Goo) || !rail2Goo.IsValid) { return; }

                rail2Goo.CastTo(out rail2);
                DA.GetData(2, ref rail2);
            }

            Surface unsplitSurface = null;

            if (rail2 != null)
            {
                // Only the mixed case is trimmed. If both rails are closed, or both are open, they
                // go to the sweep unchanged.
                if (rail1.IsClosed && rail2.IsClosed == false)
                {
                    int counter = 1;
                    // Each pass cuts from both sides of the seam by DocumentTolerance times
                    // counter, measured on the already trimmed curve. With a tolerance of 0.001,
                    // the first pass trims 0.001 from each end and the second trims 0.002 more.
                    // The loop stops once the rail is open or counter reaches 1000.
                    while (rail1.IsClosed)
                    {
                        Point3d pt1 = rail1.PointAtLength(GH_Component.DocumentTolerance() * counter);
                        Point3d pt2 = rail1.PointAtLength(rail1.GetLength() - (GH_Component.DocumentTolerance() * counter));     
                        double t1 = new double();
                        // ClosestPoint turns the two points back into curve parameters, because
                        // Trim takes a parameter interval.
                        rail1.ClosestPoint(pt1,out t1);
                        double t2 = new double();
                        rail1.ClosestPoint(pt2, out t2);
                        Interval interval = new Interval(t1, t2);
                        // MakeIncreasing swaps the ends when t1 is above t2, so the interval
                        // handed to Trim runs from low to high.
                        interval.MakeIncreasing();
                        rail1 = rail1.Trim(interval);
                        counter = counter + 1;

                        if(counter == 1000)
                        {
                            break;
                        }
                    }
                }

                // This is the same trimming as above, for the case where rail 2 is the closed
                // rail.
                if (rail2.IsClosed && rail1.IsClosed == false)
                {
                    int counter = 1;
                    while (rail2.IsClosed)
                    {
                        Point3d pt1 = rail2.PointAtLength(GH_Component.DocumentTolerance() * counter);
                        Point3d pt2 = rail2.PointAtLength(rail2.GetLength() - (GH_Component.DocumentTolerance() * counter));
                        double t1 = new double();
                        rail2.ClosestPoint(pt1, out t1);
                        double t2 = new double();
                        rail2.ClosestPoint(pt2, out t2);
                        Interval interval = new Interval(t1, t2);
                        interval.MakeIncreasing();
                        rail2 = rail2.Trim(interval);
                        counter = counter + 1;

                        if (counter == 1000)
                        {
                            break;
                        }
                    }

                }

                NurbsCurve railNurbsCurve1 = rail1.ToNurbsCurve();
                // Only rails that break into more than one segment have joints to round. A
                // one-segment rail goes to the sweep in its plain NURBS form.
                Curve[] rail1Segments = rail1.DuplicateSegments();
                if (rail1Segments.Length > 1)
                {
                    // 0.01 is the largest length cut from each side of every joint, in model
                    // units. PrudeCurve shrinks it further next to short segments.
                    railNurbsCurve1 = PrudeCurve(railNurbsCurve1, 0.01);
                }

                NurbsCurve railNurbsCurve2 = rail2.ToNurbsCurve();
                Curve[] rail2Segments = rail2.DuplicateSegments();
                if (rail2Segments.Length > 1)
                {
                    railNurbsCurve2 = PrudeCurve(railNurbsCurve2, 0.01);
                }

                // Two-rail sweep called with the closed argument set to true and the document
                // tolerance.
                var brep2 = Brep.CreateFromSweep(railNurbsCurve1, railNurbsCurve2, sections, true, GH_Component.DocumentTolerance());
                if (brep2 != null && brep2.Length > 0 && brep2[0].Surfaces.Count > 0) { unsplitSurface = brep2[0].Surfaces[0]; }
            }
            else
            {
                NurbsCurve railNurbsCurve = rail1.ToNurbsCurve();
                Curve[] rail1Segments = rail1.DuplicateSegments();
                if (rail1Segments.Length > 1)
                {
                    railNurbsCurve = PrudeCurve(railNurbsCurve, 0.01);
                }

                // One-rail sweep called with the same closed argument and tolerance as the
                // two-rail case.
                var brep1 = Brep.CreateFromSweep(railNurbsCurve, sections, true, GH_Component.DocumentTolerance());
                if (brep1 != null && brep1.Length > 0 && brep1[0].Surfaces.Count > 0) { unsplitSurface = brep1[0].Surfaces[0]; }
            }

            // Reached when the sweep returned nothing usable in either branch.
            if (unsplitSurface == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unsplit swept surface could not be made.");
                return;
            }
            else
            {
                DA.SetData(0, unsplitSurface);
                return;
            }
        }
        /// <summary>
        /// Rounds the corners of a multi-segment curve. At each joint, both segments are cut back
        /// by the smaller of length and 49.9% of either segment's original length. Each gap is then
        /// bridged with a tangent blend curve. The trimmed segments and the blends are joined, and
        /// the first joined curve is returned as NURBS. Example: for segments of 10 and 0.02 with
        /// length 0.01, the cut at their shared joint is min(4.99, 0.00998, 0.01) = 0.00998.
        /// </summary>
        public NurbsCurve PrudeCurve(NurbsCurve curve, double length)
        {
            NurbsCurve modifiedCurve = null;
            List<Curve> modCurveParts = new List<Curve>();

            var parts = curve.DuplicateSegments();
            var curveParts = parts.ToList();

            // With a single segment or a non-positive length there is nothing to round, so the
            // input is returned in its NURBS form.
            if (curveParts.Count <= 1 || length <= 0)
            {
                modifiedCurve = curve.ToNurbsCurve();
                return modifiedCurve;
            }

            // Lengths are stored before any segment is changed, so every cut is sized from the
            // original segment lengths.
            List<double> curvePartsLength = new List<double>();
            for (int i = 0; i < curveParts.Count; i++)
            {
                curvePartsLength.Add(curveParts[i].GetLength());
            }

            // An open curve keeps its outer start and end points; only its inner joints are cut.
            if (curve.IsClosed == false)
            {
                //prune all parts
                for (int i = 0; i < (curveParts.Count); i++)
                {
                   
                    // Index i + 1 always exists here, because the early return guarantees at least
                    // two segments.
                    if (i == 0)
                    {
                        //first curve
                        double minVal1 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[i + 1] * 0.499);
                        double finalLength1 = Math.Min(minVal1, length);
                        // The end point is moved back along the segment by finalLength1. Each cut
                        // is at most 49.9% of the segment, so the start and end cuts on one
                        // segment together stay below its full length.
                        curveParts[i].SetEndPoint(curveParts[i].PointAtLength(curveParts[i].GetLength() - finalLength1));
                        modCurveParts.Add(curveParts[i]);

                    }
                    else if (i == (curveParts.Count - 1))
                    {
                        //last curve
                        double minVal2 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[i - 1] * 0.499);
                        double finalLength2 = Math.Min(minVal2, length);
                        curveParts[i].SetStartPoint(curveParts[i].PointAtLength(finalLength2));
                        modCurveParts.Add(curveParts[i]);
                    }
                    else
                    {
                        //middle curve
                        double minVal1 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[i + 1] * 0.499);
                        double finalLength1 = Math.Min(minVal1, length);
                        double minVal2 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[i - 1] * 0.499);
                        double finalLength2 = Math.Min(minVal2, length);

                        curveParts[i].SetEndPoint(curveParts[i].PointAtLength(curveParts[i].GetLength() - finalLength1));
                        curveParts[i].SetStartPoint(curveParts[i].PointAtLength(finalLength2));
                        modCurveParts.Add(curveParts[i]);
                    }
                }

                // join curveparts
                List<Curve> modCurveParts2 = new List<Curve>();
                // The trimmed segments come first in the join list, and the blends for joints 0 to
                // n−2 are added after them.
                modCurveParts2.AddRange(curveParts);
                for (int i = 0; i < (curveParts.Count - 1); i++)
                {
                    // Bridges the end of segment i to the start of segment i + 1 with tangent
                    // continuity and a bulge of 0.5 at both ends.
                    Curve blendCurve = Curve.CreateBlendCurve(curveParts[i], curveParts[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                    modCurveParts2.Add(blendCurve);
                }

                // Only the first curve that JoinCurves returns is kept.
                var modCurveParts3 = Curve.JoinCurves(modCurveParts2);
                modifiedCurve = modCurveParts3[0].ToNurbsCurve();

                return modifiedCurve;
            }

            else
            {

                //prune all parts
                for (int i = 0; i < (curveParts.Count); i++)
                {
                    if (i == 0)
                    {
                        //first curve
                        double minVal1 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[i + 1] * 0.499);
                        double finalLength1 = Math.Min(minVal1, length);

                        // On a closed curve the seam is also a joint. The first segment's
                        // neighbour across it is the last segment, so the start cut is sized
                        // against that segment.
                        double minVal2 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[curveParts.Count - 1] * 0.499);
                        double finalLength2 = Math.Min(minVal2, length);

                        curveParts[i].SetEndPoint(curveParts[i].PointAtLength(curveParts[i].GetLength() - finalLength1));
                        curveParts[i].SetStartPoint(curveParts[i].PointAtLength(finalLength2));
                        modCurveParts.Add(curveParts[i]);

                    }
                    else if (i == (curveParts.Count - 1))
                    {
                        //last curve
                        double minVal1 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[0] * 0.499);
                        // Likewise, the last segment's end cut is sized against the first segment
                        // across the seam.
                        double finalLength1 = Math.Min(minVal1, length);

                        double minVal2 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[i - 1] * 0.499);
                        double finalLength2 = Math.Min(minVal2, length);


                        curveParts[i].SetEndPoint(curveParts[i].PointAtLength(curveParts[i].GetLength() - finalLength1));
                        curveParts[i].SetStartPoint(curveParts[i].PointAtLength(finalLength2));
                        modCurveParts.Add(curveParts[i]);
                    }
                    else
                    {
                        //middle curve
                        double minVal1 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[i + 1] * 0.499);
                        double finalLength1 = Math.Min(minVal1, length);
                        double minVal2 = Math.Min(curvePartsLength[i] * 0.499, curvePartsLength[i - 1] * 0.499);
                        double finalLength2 = Math.Min(minVal2, length);

                        curveParts[i].SetEndPoint(curveParts[i].PointAtLength(curveParts[i].GetLength() - finalLength1));
                        curveParts[i].SetStartPoint(curveParts[i].PointAtLength(finalLength2));
                        modCurveParts.Add(curveParts[i]);
                    }
                }

                // join curveparts
                List<Curve> modCurveParts2 = new List<Curve>();
                modCurveParts2.AddRange(curveParts);
                List<Curve> modCurveParts3 = new List<Curve>();
                modCurveParts3.AddRange(curveParts);
                // Repeating segment 0 at the end lets the loop below pair the last segment with
                // the first. This way n segments get n blends and the seam is bridged too.
                modCurveParts3.Add(curveParts[0]);

                for (int i = 0; i < (curveParts.Count); i++)
                {
                    Curve blendCurve = Curve.CreateBlendCurve(modCurveParts3[i], modCurveParts3[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                    modCurveParts2.Add(blendCurve);
                }

                // As in the open case, only the first joined curve is returned.
                var modCurveParts4 = Curve.JoinCurves(modCurveParts2);
                modifiedCurve = modCurveParts4[0].ToNurbsCurve();

                return modifiedCurve;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfSwpUnsplitIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("d89671df-2f4e-44e6-bfc7-fc32783b027e");
            }
        }
    }
}
