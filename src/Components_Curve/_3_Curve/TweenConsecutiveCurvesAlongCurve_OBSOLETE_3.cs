/*
 * Grasshopper component that makes in-between curves across an ordered set of section curves. It
 * sweeps the sections along one or two guide rails and extracts constant-parameter curves from the
 * resulting surface. SolveInstance can first rebuild or refit each section, and it raises degree-2
 * pieces to degree 4. After the sweep it finds the u parameter where each section lies. Then, for
 * each consecutive pair and each factor, it interpolates a u value and extracts the curve at that
 * u. PrudeCurve is applied to multi-segment guides, replacing each joint with a short tangent
 * blend before sweeping.
 */
namespace Braravel.Components.Components_Curve._3_Curve
{
    #region Units
    #region Using Directives

    using System.Collections.Generic;
    using System;
    using Grasshopper.Kernel;
    using Grasshopper.Kernel.Parameters;
    using Grasshopper.Kernel.Types;
    using Rhino.Geometry;
    using Rhino.Collections;
    using Braravel.Properties;
    using System.Linq;
    #endregion
    #endregion

    /// <summary>
    /// Holds no fields; every solve starts from the inputs alone, and PrudeCurve uses only its
    /// arguments.
    /// </summary>
    public class TweenConsecutiveCurvesAlongCurve_OBSOLETE_3 : GH_Component
    {
        /// <summary>
        /// Sets the display name, nickname, description and the "Braravel" category with its
        /// "Curve" subcategory.
        /// </summary>
        public TweenConsecutiveCurvesAlongCurve_OBSOLETE_3()
            : base("Tween Consecutive Curves Along Curve", "TwnConCrvsCrv",
                "Tween consecutively between a set of curves along a guide curve (or optionally along two guide curves).",
                "Braravel", "Curve")
        { }


        /// <summary>
        /// SolveInstance reads inputs by index 0 to 5, so the registration order here must stay in
        /// step with those reads.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves along guide curve to tween between", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // The default 0.5 gives one tween halfway between each consecutive pair. A factor is
            // mapped into the span between the pair's own u values, so 0 and 1 land on those
            // values.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)", GH_ParamAccess.list,0.5);
            // The default 0 leaves Refit off; a positive value is passed to Curve.Fit as the
            // degree.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item,0);
            // The default 0 leaves Point Sample off; a positive value is the point count for
            // Curve.Rebuild, which keeps each curve's existing degree.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item,0);
            // Only Guide 2 is optional; when it is absent the single-rail sweep branch is taken.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Holds (section count − 1) × factor count curves, grouped by pair and ordered by
            // factor within each pair; for example, 4 sections and 3 factors give 9 curves.
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // List order matters: the first section is placed at u 0 and the last at u 1 when
            // parameters are assigned below.
            var curves = new List<Curve>();
            DA.GetDataList(0, curves);

            // Guide 1 is required; if it is missing or invalid, the solve ends without setting any
            // output.
            GH_Curve guideGHComponent = null;
            if (!DA.GetData(1, ref guideGHComponent)) return;
            if (!guideGHComponent.IsValid) return;
            Curve guide  = null;
            guideGHComponent.CastTo(out guide);
            DA.GetData(1, ref guide);

            Curve guide2 = null;
            GH_Curve guide2GHComponent = null;
            // If Guide 2 was not supplied, guide2 stays null, and that null later selects the
            // single-rail sweep.
            bool hasGuide2 = DA.GetData(2, ref guide2GHComponent);
            if (hasGuide2){
                if (!DA.GetData(2, ref guide2GHComponent)) return;
                if (!guide2GHComponent.IsValid) return;
                guide2GHComponent.CastTo(out guide2);
                DA.GetData(2, ref guide2);
            }

            var factors = new List<double>();
            DA.GetDataList(3, factors);

            int repitchFactor = 0;
            DA.GetData(4, ref repitchFactor);

            int sampleFactor = 0;
            DA.GetData(5, ref sampleFactor);

            var results = new List<Curve>();
            // A single curve has no pair to tween, so it gets an error and no output.
            if (curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                // Each input's domain is recorded before any rebuild or refit. Every tween later
                // gets the span from the smallest start to the largest end; for example, domains
                // [0,1] and [2,5] give [0,5].
                var minDomain = new List<double>();
                var maxDomain = new List<double>();
                for (int i = 0; i < curves.Count; i++)
                {
                    minDomain.Add(curves[i].Domain.T0);
                    maxDomain.Add(curves[i].Domain.T1);
                }
                var gGeo = new List<Curve>();
                for (int i = 0; i < curves.Count; i++)
                {
                    // When both options are on, Point Sample runs before Refit, so Fit works on
                    // the rebuilt curve. A null from either call stops the whole solve.
                    if (sampleFactor > 0)
                    {
                        curves[i] = curves[i].Rebuild(sampleFactor, curves[i].Degree, false);
                        if (curves[i] == null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Point Sample could not rebuild a curve. Use more sample points than the curve degree.");
                            return;
                        }
                    }
                    if (repitchFactor > 0)
                    {
                        curves[i] = curves[i].Fit(repitchFactor, DocumentTolerance(), DocumentAngleTolerance());
                        if (curves[i] == null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Refit could not fit a curve with the given degree.");
                            return;
                        }
                    }
                    Curve outCrv;
                    // A multi-segment section has each degree-2 segment refit to degree 4 and the
                    // segments rejoined. The seam is then moved to the parameter nearest the
                    // original start point and the original domain is restored, so the section
                    // keeps its start and its parameter range.
                    var xx = curves[i].DuplicateSegments();
                    if (xx.Length > 1)
                    {
                        var startPoint = curves[i].PointAtStart;
                        var dom = curves[i].Domain;
                        for (int j = 0; j < xx.Length; j++)
                        {
                            if (xx[j].Degree == 2)
                            {
                                xx[j] = xx[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }
                        var yy = Curve.JoinCurves(xx);
                        double t;
                        yy[0].ClosestPoint(startPoint, out t);
                        yy[0].ChangeClosedCurveSeam(t);
                        yy[0].Domain = dom;
                        outCrv = yy[0];
                    }
                    else
                    {
                        // A single-segment degree-2 section is likewise fit to degree 4; other
                        // sections are used as they are.
                        if (curves[i].Degree == 2)
                        {
                            outCrv = curves[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }                   
                        else outCrv = curves[i];
                    }
                    // gGeo keeps the processed sections in input order; const_params below is
                    // indexed the same way.
                    gGeo.Add(outCrv);
                }
                Surface sweep = null;
                
                if (guide2 != null) 
                {
                    // When only Guide 1 is closed, it is trimmed at both ends until it is open.
                    // Pass n trims the already trimmed curve to the points tolerance × n in from
                    // each end. With tolerance 0.01, pass 1 cuts 0.01 from each end and pass 2
                    // cuts 0.02 more. The counter stops after at most 999 passes.
                    if (guide.IsClosed && !guide2.IsClosed)
                    {
                        int index = 1;
                        while (guide.IsClosed)
                        {
                            var g0 = guide.PointAtLength(DocumentTolerance() * index);
                            var g1 = guide.PointAtLength(guide.GetLength() - DocumentTolerance() * index);
                            double t0;
                            guide.ClosestPoint(g0,out t0);
                            double t1;
                            guide.ClosestPoint(g1,out t1);
                            var intersection = new Interval(t0,t1);
                            intersection.MakeIncreasing();
                            guide = guide.Trim(intersection);
                            index++;
                            if (index == 1000)
                            {
                                break;
                            }
                        }
                    }
                    // This applies the same repeated end trimming to Guide 2 when it is the only
                    // closed guide.
                    if (guide2.IsClosed && !guide.IsClosed)
                    {
                        int index = 1;
                        while (guide2.IsClosed)
                        {
                            var g0 = guide2.PointAtLength(DocumentTolerance() * index);
                            var g1 = guide2.PointAtLength(guide2.GetLength() - DocumentTolerance() * index);
                            double t0;
                            guide2.ClosestPoint(g0,out t0);
                            double t1;
                            guide2.ClosestPoint(g1,out t1);
                            var intersection = new Interval(t0,t1);
                            intersection.MakeIncreasing();
                            guide2 = guide2.Trim(intersection);
                            index++;
                            if (index == 1000)
                            {
                                break;
                            }
                        }
                    }
                    // A guide made of several segments is smoothed by PrudeCurve with a joint
                    // distance of 0.01; a single-segment guide is used as its NURBS form directly.
                    var train1 = guide.ToNurbsCurve();
                    var trainSegs1 = guide.DuplicateSegments();
                    if (trainSegs1.Length > 1)
                    {
                        train1 = PrudeCurve(train1, 0.01);
                    }

                    var train2 = guide2.ToNurbsCurve();
                    var trainSegs2 = guide2.DuplicateSegments();
                    if (trainSegs2.Length > 1)
                    {
                        train2 = PrudeCurve(train2, 0.01);
                    }


                    // Only the underlying surface of the first face of the first returned brep is
                    // kept; any other breps or faces are ignored.
                    var brep = Brep.CreateFromSweep(train1, train2, gGeo, true, DocumentTolerance());
                    if (brep == null || brep.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The sweep through the curves and guides failed.");
                        return;
                    }
                    sweep = brep[0].Surfaces[0];
                }
                else
                {
                    var train1 = guide.ToNurbsCurve();
                    var trainSegs1 = guide.DuplicateSegments();
                    if (trainSegs1.Length > 1)
                    {
                        train1 = PrudeCurve(train1, 0.01);
                    }
                    // Single-rail branch: the guide gets the same PrudeCurve treatment, and again
                    // only the first face's surface is used.
                    var brep = Brep.CreateFromSweep(train1, gGeo, true, DocumentTolerance());
                    if (brep == null || brep.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The sweep through the curves and guide failed.");
                        return;
                    }
                    sweep = brep[0].Surfaces[0];
                   
                }
                // Both directions are reparameterised to [0,1], so u values act as fractions along
                // the sweep and ParameterAt below returns its input unchanged.
                Interval infaceDom = new Interval(0, 1);

                sweep.SetDomain(0, infaceDom);
                sweep.SetDomain(1, infaceDom);

                // const_params[i] is the u value of section i: 0 for the first, 1 for the last,
                // and for interior sections the u value most of its sample points project to.
                var const_params = new List<double>();
                for (int i = 0; i < gGeo.Count; i++)
                {
                    if (i == 0) const_params.Add(0);
                    else if (i == gGeo.Count - 1) const_params.Add(1);
                    else
                    {
                        var dist = new List<double>();
                        int divs = 100;
                        var pts = new Point3d[divs];
                        // This gives 100 points including both ends (99 spans); each is projected
                        // onto the surface and only its u is kept.
                        var pars2 = gGeo[i].DivideByCount(divs - 1, true, out pts);
                        for (int k = 0; k < pts.Length; k++)
                        {
                            double u;
                            double v;
                            sweep.ClosestPoint(pts[k], out u, out v);
                            dist.Add(u);
                            
                        }
                        // Distinct u values are tallied by exact equality. For example, u values
                        // 0.4, 0.4, 0.41 give bins 0.4 → 2 and 0.41 → 1.
                        var orderedU = new List<double>();
                        var otherCounts = new List<int>();
                        for (int f = 0; f < dist.Count; f++)
                        {
                            bool same = false;
                            for (int lookUp = 0; lookUp < orderedU.Count; lookUp++)
                            {
                                if (orderedU[lookUp] == dist[f])
                                {
                                    otherCounts[lookUp]++;
                                    same = true;
                                    break;
                                }
                            }
                            if (!same)
                            {
                                orderedU.Add(dist[f]);
                                otherCounts.Add(1);
                            }
                        }
                        double[] orderedBin = orderedU.ToArray();
                        int[] numBin = otherCounts.ToArray();
                        // Sorting the counts ascending carries the u values along, so the last
                        // entry is the u with the largest count: 0.4 in the example.
                        Array.Sort(numBin, orderedBin);
                        const_params.Add(orderedBin[orderedBin.Length - 1]);
                    }
                }

                // The outer loop walks consecutive section pairs and the inner loop walks the
                // factors. For u values 0.2 and 0.6 with factor 0.25, the result is 0.2 + 0.25 ×
                // 0.4 = 0.3. Factors outside [0,1] fall outside the pair's span.
                for (int vertCount = 0; vertCount < gGeo.Count -1; vertCount++)
                {
                    for (int counter = 0; counter < factors.Count; counter++)
                    {
                        double NewMin = 0.0;
                        double NewMax = 1.0;

                        double OldValue = const_params[vertCount];
                        double OldValue2 = const_params[vertCount + 1];

                        double Myparam = factors[(counter)];

                        Myparam = OldValue + (factors[(counter)] - NewMin) * (OldValue2 - OldValue) / (NewMax - NewMin);

                        var param = sweep.Domain(0).ParameterAt(Myparam);
                        // Direction 1 extracts the curve that runs in v at the constant u just
                        // computed.
                        var crv = sweep.IsoCurve(1, param);
                        crv.Domain = new Interval(minDomain.Min(),maxDomain.Max());
                        results.Add(crv);
                    }
                }
                // Output is set only here; every earlier return leaves the output empty.
                DA.SetDataList(0,results);
            }
        }
        /// <summary>
        /// Returns a NURBS copy unchanged for a single segment or a non-positive length. Otherwise
        /// each segment is pulled back at every joint by min(length, 49.9% of itself, 49.9% of its
        /// neighbour). The gaps are bridged with tangent blends of bulge 0.5, the pieces are
        /// joined, and the first joined curve is returned. The 49.9% cap keeps the two cuts on any
        /// segment below its full length.
        /// </summary>
        public NurbsCurve PrudeCurve(NurbsCurve curve, double length)
        {
            NurbsCurve outCrv = null;
            var resultSegs = new List<Curve>();
            //a single or multi segmented curve needs to be passed through "PrudeCurve"
            var segments = curve.DuplicateSegments();
            var inputSegs = segments.ToList();
            //before being fed into the section and rail as input.
            if (inputSegs.Count <= 1 || length <= 0)
            {
                outCrv = curve.ToNurbsCurve();
            }
            else
            {
                // Lengths are taken before any trimming, so each cap depends only on original
                // segment lengths. For example, a 10-unit segment next to a 0.004-unit one, with
                // length 0.01, is trimmed by min(0.01, 4.99, 0.001996) = 0.001996.
                var lengths = new List<double>();
                for (int i = 0; i < inputSegs.Count; i++)
                {
                    lengths.Add(inputSegs[i].GetLength());
                }

                // On an open curve the first segment is trimmed only at its end, the last only at
                // its start, and middle segments at both ends.
                if (!curve.IsClosed)
                {
                    for (int i = 0; i < inputSegs.Count; i++)
                    {
                        if (i == 0)
                        {
                            var dist0 = Math.Min(lengths[i] * 0.499, lengths[i + 1] * 0.499);
                            var dist = Math.Min(dist0, length);
                            inputSegs[i].SetEndPoint(inputSegs[i].PointAtLength(inputSegs[i].GetLength() - dist));
                            resultSegs.Add(inputSegs[i]);
                        }
                        else if (i == inputSegs.Count - 1)
                        {
                            var dist0 = Math.Min(lengths[i] * 0.499, lengths[i - 1] * 0.499);
                            var dist = Math.Min(dist0, length);
                            inputSegs[i].SetStartPoint(inputSegs[i].PointAtLength(dist));
                            resultSegs.Add(inputSegs[i]);
                        }
                        else
                        {
                            var dist0 = Math.Min(lengths[i] * 0.499, lengths[i + 1] * 0.499);
                            var dist = Math.Min(dist0, length);
                            var dist1 = Math.Min(lengths[i] * 0.499, lengths[i - 1] * 0.499);
                            var dist2 = Math.Min(dist1, length);
                            inputSegs[i].SetEndPoint(inputSegs[i].PointAtLength(inputSegs[i].GetLength() - dist));
                            inputSegs[i].SetStartPoint(inputSegs[i].PointAtLength(dist2));
                            resultSegs.Add(inputSegs[i]);
                        }
                    }
                    // One tangent blend is made for each adjacent pair, and the blends are joined
                    // with the trimmed segments.
                    var ilCrvs = new List<Curve>();
                    ilCrvs.AddRange(inputSegs);
                    for (int i = 0; i < inputSegs.Count - 1; i++)
                    {
                        var transition = Curve.CreateBlendCurve(inputSegs[i], inputSegs[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                        ilCrvs.Add(transition);
                    }
                    var tans2 = Curve.JoinCurves(ilCrvs);
                    outCrv = tans2[0].ToNurbsCurve();
                }
                else
                {
                    // On a closed curve the first and last segments also meet at the seam, so
                    // every segment is trimmed at both ends, using the opposite end segment as the
                    // neighbour there.
                    for (int i = 0; i < inputSegs.Count; i++)
                    {
                        if (i == 0)
                        {
                            var dist0 = Math.Min(lengths[i] * 0.499, lengths[i + 1] * 0.499);
                            var dist = Math.Min(dist0, length);
                            var dist1 = Math.Min(lengths[i] * 0.499, lengths[inputSegs.Count - 1] * 0.499);
                            var dist2 = Math.Min(dist1, length);
                            inputSegs[i].SetEndPoint(inputSegs[i].PointAtLength(inputSegs[i].GetLength() - dist));
                            inputSegs[i].SetStartPoint(inputSegs[i].PointAtLength(dist2));
                            resultSegs.Add(inputSegs[i]);
                        }
                        else if (i == inputSegs.Count - 1)
                        {
                            var dist0 = Math.Min(lengths[i] * 0.499, lengths[0] * 0.499);
                            var dist = Math.Min(dist0, length);
                            var dist1 = Math.Min(lengths[i] * 0.499, lengths[i - 1] * 0.499);
                            var dist2 = Math.Min(dist1, length);
                            inputSegs[i].SetEndPoint(inputSegs[i].PointAtLength(inputSegs[i].GetLength() - dist));
                            inputSegs[i].SetStartPoint(inputSegs[i].PointAtLength(dist2));
                            resultSegs.Add(inputSegs[i]);
                        }
                        else
                        {
                            var dist0 = Math.Min(lengths[i] * 0.499, lengths[i + 1] * 0.499);
                            var dist = Math.Min(dist0, length);
                            var dist1 = Math.Min(lengths[i] * 0.499, lengths[i - 1] * 0.499);
                            var dist2 = Math.Min(dist1, length);
                            inputSegs[i].SetEndPoint(inputSegs[i].PointAtLength(inputSegs[i].GetLength() - dist));
                            inputSegs[i].SetStartPoint(inputSegs[i].PointAtLength(dist2));
                            resultSegs.Add(inputSegs[i]);
                        }
                    }
                    var ilCrvs = new List<Curve>();
                    ilCrvs.AddRange(inputSegs);
                    // Appending the first segment lets the loop's last pass blend the final
                    // segment back into the first, closing the gap at the seam.
                    var ilCrvsClosed = new List<Curve>();
                    ilCrvsClosed.AddRange(inputSegs);
                    ilCrvsClosed.Add(inputSegs[0]);
                    for (int i = 0; i < inputSegs.Count; i++)
                    {
                        var transition = Curve.CreateBlendCurve(ilCrvsClosed[i], ilCrvsClosed[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                        ilCrvs.Add(transition);
                    }
                    var tans2 = Curve.JoinCurves(ilCrvs);
                    outCrv = tans2[0].ToNurbsCurve();
                }
            }
            return outCrv;
        }

        /// <summary>
        /// The toolbar icon is taken from the assembly's resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfTwnConCrvsCrvIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar while definitions that already
            // contain it still load.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies this component in saved definitions by this GUID, so changing
            // it breaks loading of existing files.
            get { return new Guid("53493ecf-5863-4495-b40e-7c171a83480b"); }
        }
    }
}
