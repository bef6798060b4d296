/*
 * Splits one curve into its segments, rebuilds the segments whose degree appears in the search
 * list, and joins the result back into one curve. SolveInstance decides the target degree and
 * control point count either from the inputs or from each matching segment. It replaces a segment
 * only when Curve.Rebuild returns a curve. The degree before and after and a success flag are
 * gathered in one pass, so the output lists line up with the segments. If anything was rebuilt,
 * the joined curve is given the input's start point as its seam and the input's domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class RebuildCurveSegments : GH_Component
    {
        public RebuildCurveSegments()
            : base("Rebuild Curve Segments", "RebCrvSegs",
            "Search a curve for segments at specified degrees and rebuild them to a specified degree and control point count.",
            "Braravel", "Curve")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to rebuild segments of", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Search", "S", "Curve segment degree values to search for", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Degree", "D", "Degree to rebuild the searched segments to (if omitted input curves segment degrees are used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "P", "Control point count to rebuild the searched segments to (if omitted input curves segment control point counts are used)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("End Tangents", "E", "Preserve the end tangents of the rebuilt segments", GH_ParamAccess.item, false);
            
            pManager[2].Optional = true;
            // Degree and Count are both optional and are checked separately at solve time, so
            // either one can fall back to the matching segment's own value while the other is
            // given.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Rebuilt", "R", "Resulting rebuilt segment curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Amount", "A", "Amount of segments that make up the curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degrees R", "rD", "Degree of each segment that makes up the resulting rebuilt segment curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Degrees C", "cD", "Degree of each segment that makes up the input curve", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Booleans", "R", "True if curve segment was rebuilt, False if curve segment was not rebuilt", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve crv = null;
            if (!DA.GetData(0, ref crv) || !crv.IsValid)
                return;

            Curve curve = null;
            crv.CastTo(out curve);

            DA.GetData(0, ref curve);

            List<int> srch = new List<int>();
            DA.GetDataList(1, srch);

            int deg = 0;
            DA.GetData(2, ref deg);

            int point = 0;
            DA.GetData(3, ref point);

            bool endTangs = false;
            DA.GetData(4, ref endTangs);

            // Each flag is false when its input had no data; the loop then takes the degree or the
            // control point count from each matched segment.
            bool degDef = DA.GetData(2, ref deg);
            bool ptsDef = DA.GetData(3, ref point);

            Curve rebuilt;

            List<int> newDeg = new List<int>();
            List<int> origDeg = new List<int>();

            Curve[] segCrvs = curve.DuplicateSegments();

            // One flag per segment, all false at first; a flag is set true only where Rebuild
            // returns a curve.
            bool[] bools = new bool[segCrvs.Length];

            // Zero or one segment leaves nothing to split, so the input passes through unchanged
            // and its own degree fills both degree outputs.
            if (!(segCrvs.Length > 1))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve has no segments, if you want to rebuild it use Rebuild Curve component.");

                rebuilt = curve;

                newDeg.Add(curve.Degree);
                origDeg.Add(curve.Degree);
            }
            else
            {
                Point3d seam = curve.PointAtStart;
                Interval domain = curve.Domain;

                for (int i = 0; i < segCrvs.Length; i++)
                {
                    origDeg.Add(segCrvs[i].Degree);

                    // Only the first search value equal to the segment degree is used. Example:
                    // with Search {1, 2} and segment degrees 1, 3, 2, segments 0 and 2 are rebuilt
                    // and segment 1 is kept.
                    for (int j = 0; j < srch.Count; j++)
                    {
                        if (segCrvs[i].Degree == srch[j])
                        {
                            if (!degDef)
                            {
                                deg = segCrvs[i].Degree;
                            }
                            if (!ptsDef)
                            {
                                // When Count is omitted, the count comes from the segment's NURBS
                                // form; for example, a segment with 4 control points is rebuilt
                                // with 4 points.
                                point = segCrvs[i].ToNurbsCurve().Points.Count;
                            }
                            // endTangs asks Rebuild to keep the segment's start and end tangent
                            // directions.
                            Curve rebuiltSeg = segCrvs[i].Rebuild(point, deg, endTangs);
                            // A null result leaves both the segment and its flag unchanged;
                            // breaking here ends the search for this segment, just as the success
                            // path does.
                            if (rebuiltSeg == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "A segment could not be rebuilt with the given degree and control point count and was kept unchanged.");
                                break;
                            }
                            segCrvs[i] = rebuiltSeg;
                            bools[i] = true;
                            break;
                        }
                    }
                    // This is recorded after any replacement, so it holds the rebuilt degree for
                    // matched segments and the original degree for the rest.
                    newDeg.Add(segCrvs[i].Degree);
                }

                bool boolCheck = bools.Any(x => x);

                if (boolCheck == false)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "No segments of the curve match the search degrees.");
                    rebuilt = curve;
                }
                else
                {
                    // The saved start point and domain are applied to the first joined curve, so a
                    // closed result starts where the input did and keeps the input's parameter
                    // range.
                    Curve[] joined = Curve.JoinCurves(segCrvs);

                    double param;
                    joined[0].ClosestPoint(seam, out param);
                    joined[0].ChangeClosedCurveSeam(param);
                    joined[0].Domain = domain;
                    rebuilt = joined[0];
                }
            }

            DA.SetData(0, rebuilt);
            // Amount reports how many segments were found, not how many were rebuilt.
            DA.SetData(1, segCrvs.Length);
            DA.SetDataList(2, newDeg);
            DA.SetDataList(3, origDeg);
            DA.SetDataList(4, bools);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfRebCrvSegsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("45f8f4d8-6dc1-4f0c-8780-4872a97c03be"); }
        }
    }
}
