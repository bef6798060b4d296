/*
 * Produces tweens along one or two guide rails for factors read against the whole set of sections:
 * the integer part of a factor picks a section, and its fraction is the blend toward the next one.
 * SolveInstance splits each factor into a pair index and an in-pair delta. It then prepares the
 * sections (point-count rebuild, degree-2 parts refit to degree 4, optional same-degree refit),
 * sweeps them into a surface reparameterized to [0,1], and finds each section's U position on it.
 * Each delta is scaled into the U span of its pair, and the isocurve at that U is returned, one
 * per factor in input order.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// A component with hidden exposure. All of its work happens in SolveInstance.
    /// </summary>
    public class TweenThroughCurvesAlongCurve_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughCurvesAlongCurve class.
        /// </summary>
        public TweenThroughCurvesAlongCurve_OBSOLETE()
          : base("Tween Through Curves Along Curve", "TwnThruCrvsCrv",
              "Tween through a set of curves along a guide curve (or optionally along two guide curves).",
              "Braravel", "Curve")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruCrvsCrvIcon;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("bd3fa7df-5076-4194-984f-5dd200c11f3c"); }
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// The registration order fixes the indices SolveInstance reads: 0 curves, 1 first guide, 2
        /// optional second guide, 3 factors, 4 refit switch and 5 sample point count.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves along guide curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // The default of 0.5 gives one tween halfway between the curves at index 0 and index
            // 1.
            pManager.AddNumberParameter("Factor", "F", string.Concat("Tween factor (0.0 = Curve at index 0, Index number of last curve = Curve at last index)",
                Environment.NewLine, Environment.NewLine, "The tween factor range from one curve to the next curve in the list is:", Environment.NewLine,
                "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, numbers between the curve index numbers will be the corresponding tweens.",
                Environment.NewLine, Environment.NewLine, "For instance:", Environment.NewLine, "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3."), GH_ParamAccess.list, 0.5);
            // When true, each prepared section is fitted again at its own degree within the
            // document tolerances.
            pManager.AddBooleanParameter("Refit", "R", string.Concat("Optional Refit match method.", Environment.NewLine, "(False = Off, True = On)", Environment.NewLine, Environment.NewLine, "If true, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature without changing their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution."), GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Sample Point", "P", string.Concat("Optional Sample Point match method.", Environment.NewLine, "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) ", Environment.NewLine, Environment.NewLine, "If an integer greater than zero, Sample Point match method is used. When input curves are sampled their control points are recreated by equally dividing by the input integer. Sample point results in looser shaped tweens, with uniform control point distribution."), GH_ParamAccess.item, 0);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve along curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads the inputs and returns with no output when the first guide is missing or invalid.
        /// It writes one tween per factor only when the curve count is not exactly one and the
        /// sweep succeeds.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Rhino.Geometry.Curve> curvesList = new List<Rhino.Geometry.Curve>();
            DA.GetDataList(0, curvesList);

            GH_Curve guideGH = null;
            // The guide is read as goo first, so an invalid curve stops the solve before it is
            // cast.
            if (!DA.GetData(1, ref guideGH) || !guideGH.IsValid)
                return;
            Rhino.Geometry.Curve guide = null;
            guideGH.CastTo(out guide);
            DA.GetData(1, ref guide);

            GH_Curve guide2GH = null;
            Rhino.Geometry.Curve guide2 = null;
            // A false result here means no second guide is connected. guide2 then stays null and
            // the single-rail sweep is used.
            bool twoGuides = DA.GetData(2, ref guide2GH);
            if (twoGuides)
            {
                if (!DA.GetData(2, ref guide2GH) || !guide2GH.IsValid)
                    return;
                guide2GH.CastTo(out guide2);
                DA.GetData(2, ref guide2);
            }

            List<double> Factor = new List<double>();
            DA.GetDataList(3, Factor);

            bool refit = false;
            DA.GetData(4, ref refit);
            int pointsample = 0;
            DA.GetData(5, ref pointsample);

            List<Rhino.Geometry.Curve> tweens = new List<Rhino.Geometry.Curve>();

            //Too few curves
            if (curvesList.Count == 1)
            {
                // A single curve gives no pair to tween between, so only a remark is raised and
                // the output stays unset.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                //Factor translate
                List<int> highestCrvIndex = new List<int>();
                List<double> highestCrvDelta = new List<double>();
                for (int i = 0; i < Factor.Count; i++)
                {
                    int index;
                    double delta;
                    // Factors at or below 0 are clamped to the start of the first pair.
                    if (Factor[i] <= 0)
                    {
                        index = 0;
                        delta = 0;
                    }
                    else if (Factor[i] >= curvesList.Count - 1)
                    {
                        index = curvesList.Count - 2;
                        delta = 1;
                    }
                    else
                    {
                        // Otherwise the floor is the pair index and the fractional part is the
                        // delta. F = 2.5 gives index 2 with delta 0.5, and F = 2.0 gives index 2
                        // with delta 0, which is the curve at index 2 itself.
                        index = (int)Math.Floor(Factor[i]);
                        // The delta is the blend within the pair; the tween section reads it
                        // as the offset from the index.
                        delta = Factor[i] % 1;
                    }
                    highestCrvIndex.Add(index);
                    highestCrvDelta.Add(delta);
                }

                //Prepare the input curves for sweeping
                List<Rhino.Geometry.Curve> crvs = new List<Rhino.Geometry.Curve>();
                for (int i = 0; i < curvesList.Count; i++)
                {
                    if (pointsample > 0)
                        curvesList[i] = (Rhino.Geometry.Curve)curvesList[i].Rebuild(pointsample, curvesList[i].Degree, false) ?? curvesList[i];
                    Rhino.Geometry.Curve c;

                    Rhino.Geometry.Curve[] segments = curvesList[i].DuplicateSegments();
                    // Multi-segment sections have their degree-2 segments refit to degree 4 and
                    // are then rejoined. Only the first joined curve is kept.
                    if (segments.Length > 1)
                    {
                        //Ensures grade 3 or higher curves
                        for (int k = 0; k < segments.Length; ++k)
                        {
                            if (segments[k].Degree == 2)//If degree 2, rebuild to lowest grade 3
                            {
                                segments[k] = segments[k].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        //Join lowest grade 3 curves
                        var joined = Rhino.Geometry.Curve.JoinCurves(segments);

                        //Output the first curve in the array with grade 3 or higher and reproducable hopefully as input
                        c = joined[0];
                    }
                    else
                    {
                        if (curvesList[i].Degree == 2)//If degree 2, rebuild to lowest grade 3
                        {
                            c = curvesList[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            c = curvesList[i];
                        }
                    }

                    // The refit runs after the degree step, so it fits c again at its current
                    // degree within the document tolerances.
                    if (refit)
                        c = c.Fit(c.Degree, DocumentTolerance(), DocumentAngleTolerance());

                    crvs.Add(c);
                }

                Surface tweenSrf = null;
                if (guide2 != null)
                {
                    //If first guide is closed and the second is not, open the first guide by trimming its ends
                    if (guide.IsClosed == true && guide2.IsClosed == false)
                    {
                        int startNudgeFactor = 1;
                        while (guide.IsClosed == true)
                        {
                            Point3d startPt = guide.PointAtLength(DocumentTolerance() * startNudgeFactor);
                            Point3d endPt = guide.PointAtLength(guide.GetLength() - DocumentTolerance() * startNudgeFactor);
                            double startPtParam;
                            guide.ClosestPoint(startPt, out startPtParam);
                            double endPtParam;
                            guide.ClosestPoint(endPt, out endPtParam);
                            Interval startEnd = new Interval(startPtParam, endPtParam);
                            startEnd.MakeIncreasing();
                            guide = guide.Trim(startEnd);
                            startNudgeFactor += 1;
                            if (startNudgeFactor == 1000)
                                break;
                        }
                    }
                    //If second guide is closed and the first is not, open the second guide by trimming its ends
                    if (guide2.IsClosed == true && guide.IsClosed == false)
                    {
                        int startNudgeFactor = 1;
                        while (guide2.IsClosed == true)
                        {
                            Point3d startPt = guide2.PointAtLength(DocumentTolerance() * startNudgeFactor);
                            Point3d endPt = guide2.PointAtLength(guide2.GetLength() - DocumentTolerance() * startNudgeFactor);
                            double startPtParam;
                            guide2.ClosestPoint(startPt, out startPtParam);
                            double endPtParam;
                            guide2.ClosestPoint(endPt, out endPtParam);
                            Interval startEnd = new Interval(startPtParam, endPtParam);
                            startEnd.MakeIncreasing();
                            guide2 = guide2.Trim(startEnd);
                            startNudgeFactor += 1;
                            if (startNudgeFactor == 1000)
                                break;
                        }
                    }

                    // The guides go into the sweep as given, with true passed as the sweep's
                    // closed flag. The first face of the first brep becomes the tween surface.
                    Brep[] tweenLine = Brep.CreateFromSweep(guide, guide2, crvs, true, DocumentTolerance());
                    if (tweenLine == null || tweenLine.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    tweenSrf = tweenLine[0].Surfaces[0];
                }
                else
                {
                    // This is the single-rail sweep with the same closed flag and the same
                    // first-face choice.
                    Brep[] tweenLine = Brep.CreateFromSweep(guide, crvs, true, DocumentTolerance());
                    if (tweenLine == null || tweenLine.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    tweenSrf = tweenLine[0].Surfaces[0];
                }

                //Fix to parametric interval to ensure direct relation to tween factor
                Interval i2 = new Interval(0.0, 1.0);
                // Setting both directions to [0,1] makes a U value directly the fraction along the
                // sweep.
                tweenSrf.SetDomain(0, i2);
                tweenSrf.SetDomain(1, i2);

                //Distance lerp translation list
                List<double> lerpTransVal = new List<double>();

                //Compute ClosestPoints and chainlengths for translated blend factor
                for (int i = 0; i < crvs.Count; i++)
                {
                    // The first and last sections are pinned to the ends of the sweep, U = 0 and U
                    // = 1.
                    if (i == 0)
                    {
                        lerpTransVal.Add(0.0);
                    }
                    else if (i == crvs.Count - 1)
                    {
                        lerpTransVal.Add(1.0);
                    }
                    else
                    {
                        List<double> closestPtsVUMAP = new List<double>();

                        //Create array list of points from curve based on sample count
                        int refitCrvArrayCount = 100;
                        Point3d[] refitClosestPtis = new Point3d[refitCrvArrayCount];
                        // Each inner section is divided into 99 pieces, which gives 100 sample
                        // points including both ends.
                        double[] refitCrvParam = crvs[i].DivideByCount(refitCrvArrayCount - 1, true, out refitClosestPtis);

                        //Loop linear closest points from split point and get estimated U VMap
                        for (int c = 0; c < refitClosestPtis.Length; c++)
                        {
                            double closestU = 0;
                            double closestV = 0;
                            // Only the U of each closest surface point is kept, since U locates
                            // the section along the sweep.
                            tweenSrf.ClosestPoint(refitClosestPtis[c], out closestU, out closestV);
                            closestPtsVUMAP.Add(closestU);
                        }

                        //Get U values and count them
                        List<double> closestU_vals = new List<double>();
                        List<int> closestUValsCounting = new List<int>();
                        // Exact-equality tally: for example, U samples 0.3, 0.3 and 0.31 give the
                        // values [0.3, 0.31] with counts [2, 1].
                        for (int v = 0; v < closestPtsVUMAP.Count; v++)
                        {
                            bool found = false;
                            for (int vCount = 0; vCount < closestU_vals.Count; vCount++)
                            {
                                if (closestU_vals[vCount] == closestPtsVUMAP[v])
                                {
                                    closestUValsCounting[vCount] += 1;
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                closestU_vals.Add(closestPtsVUMAP[v]);
                                closestUValsCounting.Add(1);
                            }
                        }

                        //Convert lists to arrays
                        double[] closestUValsCountingArray = closestU_vals.ToArray();
                        int[] closestUValsCountingArray2 = closestUValsCounting.ToArray();

                        //Sort counting array from splitpoint value array
                        System.Array.Sort(closestUValsCountingArray2, closestUValsCountingArray);

                        lerpTransVal.Add(closestUValsCountingArray[closestUValsCountingArray.Length - 1]);
                    }
                }

                //Tween section
                for (int i = 0; i < Factor.Count; i++)
                {
                    double oldMin = highestCrvIndex[i];
                    double oldMax = highestCrvIndex[i] + 1;
                    // index and index + 1 select the U positions of the pair's two sections. With
                    // at least two curves, the index never exceeds count − 2, so index + 1 stays
                    // inside lerpTransVal.
                    double newMin = lerpTransVal[highestCrvIndex[i]];
                    double newMax = lerpTransVal[highestCrvIndex[i] + 1];

                    // oldMax − oldMin is always 1, so this is newMin + delta·(newMax − newMin).
                    // For example, lerpTransVal [0, 0.3, 0.7, 1] with F = 2.5 gives U = 0.7 +
                    // 0.5·0.3 = 0.85. The mapped value overwrites the factor in the list.
                    Factor[i] = newMin + (highestCrvDelta[i] * (newMax - newMin) / (oldMax - oldMin));
                    double u = tweenSrf.Domain(0).ParameterAt(Factor[i]);
                    // Direction 1 holds U constant, giving the sweep's cross-section at u. The
                    // isocurve keeps the domain the surface gives it.
                    Rhino.Geometry.Curve isoCrv = tweenSrf.IsoCurve(1, u);
                    tweens.Add(isoCrv);
                }
                DA.SetDataList(0, tweens);
            }
        }
    }
}
