/*
 * Splits one curve into its segments, refits the segments whose degree appears in the search list,
 * and joins them back into a single curve. SolveInstance reads the inputs and walks the segments
 * once. For each match it calls Curve.Fit with the chosen degree, the deviation tolerance and the
 * document angle tolerance, and keeps the original segment if fitting returns null. The degree
 * before and after and a success flag are gathered for each segment in that same pass, so the
 * three output lists stay index-aligned. When at least one segment was fit, the joined curve gets
 * its seam moved back to the input's start point and its domain reset to the input's domain.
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
    public class FitCurveSegments : GH_Component
    {
        public FitCurveSegments()
            : base("Fit Curve Segments", "FitCrvSegs",
            "Search a curve for segments at specified degrees and fit new curve segments through them to a specified degree, without changing the general shape.",
            "Braravel", "Curve")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to fit segments of", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Search", "S", "Curve segment degree values to search for", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Degree", "D", "Degree to fit the searched segments to (if omitted input curves segment degrees are used)", GH_ParamAccess.item);

            // The default is taken from the document tolerance when the parameter is registered,
            // not when the component solves.
            pManager.AddNumberParameter("Deviation Tolerance", "d", "Tolerance distance the fit curve is allowed to deviate from the curve to fit (if omitted document tolerance is used)", GH_ParamAccess.item, DocumentTolerance());

            // Only Degree may be left empty; its absence is detected at solve time so each
            // matching segment can fall back to its own degree.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Fitted", "F", "Resulting fitted segment curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Amount", "A", "Amount of segments that make up the curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degrees F", "fD", "Degree of each segment that makes up the resulting fitted segment curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Degrees C", "cD", "Degree of each segment that makes up the input curve", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Booleans", "R", "True if curve segment was fit, False if curve segment was not fit", GH_ParamAccess.list);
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

            double dev = 0.0;
            DA.GetData(3, ref dev);

            // GetData returns false when Degree has no data, and that switches the loop below to
            // use each matching segment's own degree.
            bool def = DA.GetData(2, ref deg);

            Curve fit;

            List<int> newDeg = new List<int>();
            List<int> origDeg = new List<int>();

            Curve[] segCrvs = curve.DuplicateSegments();
            // One flag per segment, all false at first; a flag is set true only where a fit
            // succeeds.
            bool[] bools = new bool[segCrvs.Length];

            // Zero or one segment leaves nothing to split, so the input curve passes through
            // unchanged and its own degree is reported on both degree outputs.
            if (!(segCrvs.Length > 1))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve has no segments, if you want to fit it use Fit Curve component.");

                fit = curve;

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

                    // The search stops at the first value equal to the segment degree, so a
                    // duplicate in Search never triggers a second fit. Example: with Search {3},
                    // Degree omitted and segment degrees 1, 3, 3, segment 0 is left alone and
                    // segments 1 and 2 are refit at degree 3.
                    for (int j = 0; j < srch.Count; j++)
                    {
                        if (segCrvs[i].Degree == srch[j])
                        {
                            if (!def)
                            {
                                // deg is overwritten on every match, so each segment keeps its own
                                // degree when Degree was not given.
                                deg = segCrvs[i].Degree;
                            }
                            Curve fitSeg = segCrvs[i].Fit(deg, dev, DocumentAngleTolerance());
                            if (fitSeg != null)
                            {
                                segCrvs[i] = fitSeg;
                                bools[i] = true;
                            }
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "A curve segment could not be fit and was kept unchanged.");
                            }
                            break;
                        }
                    }
                    // This is recorded after any replacement, so it holds the fitted degree for
                    // matched segments and the original degree for the rest.
                    newDeg.Add(segCrvs[i].Degree);
                }

                bool boolCheck = bools.Any(x => x);

                if (boolCheck == false)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "No segments of the curve match the search degrees.");
                    fit = curve;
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
                    fit = joined[0];
                }
            }

            DA.SetData(0, fit);
            // Amount reports how many segments were found, not how many were fit.
            DA.SetData(1, segCrvs.Length);
            DA.SetDataList(2, newDeg);
            DA.SetDataList(3, origDeg);
            DA.SetDataList(4, bools);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfFitCrvSegsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get{ return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("7ae4d22c-c064-4758-bd42-461c2f70869c"); }
        }
    }
}
