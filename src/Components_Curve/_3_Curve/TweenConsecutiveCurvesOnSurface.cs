/*
 * Tweens consecutive pairs from a list of curves across a surface by working in the surface's
 * parameter space. SolveInstance can rebuild and refit each curve, then rejoins polycurves and
 * trims closed curves open. It flattens each curve by replacing its control points with their (u,
 * v) on the surface. The flat curves are lofted, either as one loft through all of them or as one
 * straight loft per pair, and isocurves are taken at the tween factors. Each isocurve's control
 * points are then mapped back through the surface to give 3D curves, which share one domain taken
 * from the inputs.
 */
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;


namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Used to Tween Consecutively Between a Collection of Curves on a Surface.
    /// </summary>
    public class TweenConsecutiveCurvesOnSurface : GH_Component
    {

        /// <summary>
        /// Used to Tween Consecutively Between a Collection of Curves on a Surface.
        /// </summary>
        public TweenConsecutiveCurvesOnSurface()
          : base("Tween Consecutive Curves On Surface", "TwnConCrvsSrf",
              "Tween consecutively between a set of curves on a surface, if curves are not on the surface they will be pulled to it.",
              "Braravel", "Curve")
        {
        }
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            //Base
            pManager.AddCurveParameter("Curves", "C", "Set of curves on surface to tween between", GH_ParamAccess.list); //indx0
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curves on", GH_ParamAccess.item); //indx1
            // Read as a list: each factor is applied to every consecutive pair of curves, so the
            // output holds pairs × factors curves, ordered by pair and then by factor; values are
            // not clamped to 0..1 here.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)", GH_ParamAccess.list, 0.5); //indx2
            //Optional
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false); //indx3
            // The integer is used as an index into the loft-type list built in SolveInstance;
            // values outside 0..3 are reset to 0 there with a warning.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + System.Environment.NewLine + System.Environment.NewLine + "0 = Straight" + System.Environment.NewLine + "1 = Normal" + System.Environment.NewLine + "2 = Tight" + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0); //indx4
            // Defaults to 3, so Refit is on unless set to 0; when Point Sample is also on, the
            // refit runs on the already rebuilt curve.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + System.Environment.NewLine + System.Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 3); //indx5
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + System.Environment.NewLine + System.Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0); //indx6
        }
        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // With Loopback the last pair runs from the final curve back to the first, so 3 curves
            // and 2 factors give 6 tweens instead of 4.
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves on surface", GH_ParamAccess.list); //indx0
        }
        /// <summary>
        /// Each stage hands its results to the next through lists kept in input order, so curve i
        /// of one list stays curve i of the next.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Inputs
            var CurveList = new System.Collections.Generic.List<Rhino.Geometry.Curve>();
            DA.GetDataList(0, CurveList);
            // A missing or invalid surface ends the solve with no output set.
            Grasshopper.Kernel.Types.GH_Surface ghSurface = null; if (!DA.GetData(1, ref ghSurface)) { return; }; if (!ghSurface.IsValid) { return; };
            // CastTo fills SurfaceIn and GetData then reads the same input into it again; this is
            // the object whose domain is changed later, and both flattening and unrolling use it.
            Surface SurfaceIn = null; ghSurface.CastTo<Surface>(out SurfaceIn); DA.GetData(1, ref SurfaceIn);
            var TweenFactorList = new System.Collections.Generic.List<double>();
            DA.GetDataList(2, TweenFactorList);
            var LoopBack = false;
            DA.GetData(3, ref LoopBack);
            var Interp = 0;
            DA.GetData(4, ref Interp);
            var Refit = 0;
            DA.GetData(5, ref Refit);
            var PointSample = 0;
            DA.GetData(6, ref PointSample);

            //Init data
            var curveOutList = new System.Collections.Generic.List<NurbsCurve>();

            //Checks
            if (CurveList.Count == 1)
            {
                // Only a count of exactly one reaches this branch, and the solve then sets no
                // output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                // Out-of-range interpolation falls back to 0 so it stays a valid index into
                // loftMode.
                if (Interp < 0 || Interp > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    Interp = 0;
                }

                //CurveAppends for LoopBack (TweenFactors Should be atleast 2 for this to work as intended!)

                if (LoopBack)
                {
                    // The same curve object is appended, so A, B, C becomes A, B, C, A and gives
                    // three pairs. The straight branch lofts the new last pair directly. The loft
                    // branch drops the copy again and closes the loft instead.
                    CurveList.Add(CurveList[0]);
                }

                //Get Start and End Copies and IDs
                var SourceCurveStarts = new System.Collections.Generic.List<double>();
                // Domains are recorded before any rebuild, refit or trim changes them. At the end
                // the output domain spans the smallest start to the largest end, e.g. inputs on
                // [0, 1] and [2, 5] give [0, 5].
                var SourceCurveEnds = new System.Collections.Generic.List<double>();
                for (int i = 0; i < CurveList.Count; i++)
                {
                    SourceCurveStarts.Add(CurveList[i].Domain.T0);
                    SourceCurveEnds.Add(CurveList[i].Domain.T1);
                }

                //CurveSplits for IsClosed
                var indexer = 1;
                // indexer is not reset per curve. Each trim pass on any curve raises it, so later
                // closed curves start with a larger trim and the closing tolerance after the lofts
                // also grows.
                var pulledCurves = new System.Collections.Generic.List<Curve>();
                for (int i = 0; i < CurveList.Count; i++)
                {
                    //Direct refit curve if True
                    if (PointSample > 0)
                    {
                        // Rebuild to PointSample control points at the curve's own degree; a null
                        // result keeps the curve unchanged.
                        CurveList[i] = CurveList[i].Rebuild(PointSample, CurveList[i].Degree, false) ?? CurveList[i];
                    }
                    //Direct refit curve if True
                    if (Refit > 0)
                    {
                        // Fit at degree Refit within the document tolerances, again keeping the
                        // curve when Fit returns null.
                        CurveList[i] = CurveList[i].Fit(Refit, DocumentTolerance(), DocumentAngleTolerance()) ?? CurveList[i];
                    }

                    Curve connectedCurveOut;
                    // More than one segment means the curve is made of joined pieces, which are
                    // repaired and rejoined below.
                    var splitCurves = CurveList[i].DuplicateSegments();
                    if (splitCurves.Length > 1)
                    {
                        //Joint seam fix
                        var originalCurveStart = CurveList[i].PointAtStart;
                        // Start point and domain are kept so the rejoined curve can be given the
                        // same seam position and parameter range.
                        var originalCurveDomain = CurveList[i].Domain;

                        //Refit before fix
                        for (int j = 0; j < splitCurves.Length; j++)
                        {
                            if (splitCurves[j].Degree == 2)
                            {
                                // Degree-2 segments are refit to degree 4 before joining.
                                splitCurves[j] = splitCurves[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }
                        // Only the first joined curve is used further; if the segments join into
                        // more than one curve, the rest are left out.
                        Curve[] joinedCurves = Curve.JoinCurves(splitCurves);

                        double t;
                        // The seam is moved to the parameter nearest the old start point, then the
                        // old domain is reapplied; ChangeClosedCurveSeam only acts when the joined
                        // curve is closed.
                        joinedCurves[0].ClosestPoint(originalCurveStart, out t);
                        joinedCurves[0].ChangeClosedCurveSeam(t);
                        joinedCurves[0].Domain = originalCurveDomain;
                        connectedCurveOut = joinedCurves[0];
                    }
                    else
                    {
                        if (CurveList[i].Degree == 2)
                        {
                            // A single-segment degree-2 curve is refit to degree 4, the same as in
                            // the segment case.
                            connectedCurveOut = CurveList[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            connectedCurveOut = CurveList[i];
                        }
                    }

                    //ReLimit until entirely open Curves (Helps with the 'Almost Closed' situation!)
                    while (connectedCurveOut.IsClosed)
                    {
                        // Each pass trims tolerance × indexer of length off both ends. With
                        // tolerance 0.01 the first pass trims 0.01 at each end, and a curve still
                        // closed after that is trimmed by 0.02, then 0.03, and so on.
                        var pointOne = connectedCurveOut.PointAtLength(DocumentTolerance() * indexer);
                        var pointTwo = connectedCurveOut.PointAtLength(connectedCurveOut.GetLength() - DocumentTolerance() * indexer);
                        double TOne, TTwo;

                        connectedCurveOut.ClosestPoint(pointOne, out TOne);
                        connectedCurveOut.ClosestPoint(pointTwo, out TTwo);

                        Interval domainOut; domainOut = new Interval(TOne, TTwo);
                        // MakeIncreasing swaps the ends if the closest-point parameters came back
                        // reversed, so Trim gets an increasing interval.
                        domainOut.MakeIncreasing();

                        connectedCurveOut = connectedCurveOut.Trim(domainOut);
                        indexer += 1;
                        //Break at an arbitrary? large number to prevent infinite loops!
                        if (indexer == 1000)
                        {
                            // The pass count is shared over all curves, so the cap of 1000 applies
                            // to the total, not to each curve.
                            break;
                        }
                    }

                    pulledCurves.Add(connectedCurveOut);
                }

                //Curve Flattening
                var surfaceIn = SurfaceIn;
                var surfaceFlatDomain = new Interval(0.0, 1.0);
                // Setting both directions to the unit interval puts every (u, v) found below in
                // 0..1. It also changes the input surface object itself, which the later PointAt
                // calls rely on.
                surfaceIn.SetDomain(0, surfaceFlatDomain); surfaceIn.SetDomain(1, surfaceFlatDomain);

                var flattenedSourceCurves = new System.Collections.Generic.List<NurbsCurve>();
                for (int i = 0; i < pulledCurves.Count; i++)
                {
                    var currentNurbsCurve = pulledCurves[i].ToNurbsCurve();
                    var pointWeights = new System.Collections.Generic.List<Point3d>();
                    var weightValues = new System.Collections.Generic.List<double>();
                    var knotValues = new System.Collections.Generic.List<double>();
                    for (int j = 0; j < currentNurbsCurve.Points.Count; j++)
                    {
                        var pointWeight = currentNurbsCurve.Points[j].Location;
                        double u = 0; double v = 0;
                        // Flattening works on control points, not on curve samples: each control
                        // point is replaced by the (u, v) of its nearest surface point, with z set
                        // to 0.
                        surfaceIn.ClosestPoint(pointWeight, out u, out v);

                        var modifiedpointWeight = new Point3d(u, v, 0);
                        pointWeights.Add(modifiedpointWeight);

                        var weightValue = currentNurbsCurve.Points[j].Weight;
                        weightValues.Add(weightValue);
                    }
                    for (int j = 0; j < currentNurbsCurve.Knots.Count; j++)
                    {
                        var knotValue = currentNurbsCurve.Knots[j];
                        knotValues.Add(knotValue);
                    }

                    // Create only builds a non-periodic curve with the right degree and point
                    // count. Its points, weights and knots are then overwritten from the source,
                    // which relies on the knot counts matching.
                    var remadeNurbsCurve = Rhino.Geometry.NurbsCurve.Create(false, currentNurbsCurve.Degree, pointWeights);
                    for (int k = 0; k < remadeNurbsCurve.Points.Count; k++)
                    {
                        remadeNurbsCurve.Points[k] = new ControlPoint(pointWeights[k], weightValues[k]);
                    }
                    for (int k = 0; k < remadeNurbsCurve.Knots.Count; k++)
                    {
                        remadeNurbsCurve.Knots[k] = knotValues[k];
                    }
                    flattenedSourceCurves.Add(remadeNurbsCurve);
                }

                //Match Lofting modes
                var loftMode = new System.Collections.Generic.List<LoftType>();
                // The list order matches the Interpolation Type numbering, so Interp indexes it
                // directly.
                loftMode.Add(LoftType.Straight);
                loftMode.Add(LoftType.Normal);
                loftMode.Add(LoftType.Tight);
                loftMode.Add(LoftType.Uniform);

                //Main Sequence
                if (Interp > 0)
                {
                    //Base Tween (must output surface)
                    Brep[] baseLoft;
                    if (!LoopBack)
                    {
                        // One loft runs through all flat curves, and its first surface carries
                        // every tween.
                        baseLoft = Brep.CreateFromLoft(flattenedSourceCurves, Point3d.Unset, Point3d.Unset, loftMode[Interp], false);
                    }
                    else
                    {
                        // In loop mode the appended copy of the first curve is left out and the
                        // loft is closed instead, so the surface itself wraps back to the start.
                        var allButFirstFramedSourceCurves = new System.Collections.Generic.List<Curve>();
                        for (int i = 0; i < flattenedSourceCurves.Count - 1; i++)
                        {
                            allButFirstFramedSourceCurves.Add(flattenedSourceCurves[i]);
                        }
                        baseLoft = Brep.CreateFromLoft(allButFirstFramedSourceCurves, Point3d.Unset, Point3d.Unset, loftMode[Interp], true);
                    }

                    // Only the first surface of the first Brep is used. Its domain is set to the
                    // unit square so the parameters computed below and the factors share a 0..1
                    // scale.
                    var tweenSurface = baseLoft[0].Surfaces[0];
                    var tweenSurfaceFlatDomain = new Interval(0.0, 1.0);
                    tweenSurface.SetDomain(0, tweenSurfaceFlatDomain); tweenSurface.SetDomain(1, tweenSurfaceFlatDomain);

                    //NonUniformIsoParameter Calculations
                    var nonUniformIsoParam = new System.Collections.Generic.List<double>();
                    // Each flat curve gets the u parameter at which it sits on the loft, so
                    // factors are spaced per pair and not evenly over the whole surface.
                    for (int i = 0; i < flattenedSourceCurves.Count; i++)
                    {
                        if (i == 0)
                        {
                            // The first curve is pinned to 0 and the last to 1, matching the ends
                            // of the unit domain.
                            nonUniformIsoParam.Add(0.0);
                        }
                        else if (i == flattenedSourceCurves.Count - 1)
                        {
                            nonUniformIsoParam.Add(1.0);
                        }
                        else
                        {
                            var isoU = new System.Collections.Generic.List<double>();

                            var numOfSamplePoints = 100;
                            Point3d[] divisionPoints;
                            // Dividing into 99 segments gives 100 points including both ends, and
                            // each is projected onto the loft for its u.
                            var divisionCurveU = flattenedSourceCurves[i].DivideByCount(numOfSamplePoints - 1, true, out divisionPoints);

                            for (int j = 0; j < divisionPoints.Length; j++)
                            {
                                double u = 0; double v = 0;
                                tweenSurface.ClosestPoint(divisionPoints[j], out u, out v);
                                isoU.Add(u);
                            }
                            var stackedResults = new System.Collections.Generic.List<double>();
                            var countedStackedResults = new System.Collections.Generic.List<int>();
                            // Exactly equal u values are tallied: stackedResults holds each
                            // distinct value and countedStackedResults holds its count at the same
                            // index.
                            for (int j = 0; j < isoU.Count; j++)
                            {
                                var pass = false;
                                for (int k = 0; k < stackedResults.Count; k++)
                                {
                                    if (stackedResults[k] == isoU[j])
                                    {
                                        countedStackedResults[k] += 1;
                                        pass = true;
                                        break;
                                    }
                                }
                                if (!pass)
                                {
                                    stackedResults.Add(isoU[j]);
                                    countedStackedResults.Add(1);
                                }
                            }
                            var stackedResultsArray = stackedResults.ToArray();
                            var countResultsArray = countedStackedResults.ToArray();
                            // Sorting the counts ascending carries the u values with them, so the
                            // last entry is the most frequent u. For example, 60 hits at 0.4 and
                            // 40 at 0.41 give 0.4; the code does not fix which of several tied
                            // values wins.
                            System.Array.Sort(countResultsArray, stackedResultsArray);

                            nonUniformIsoParam.Add(stackedResultsArray[stackedResultsArray.Length - 1]);
                        }
                    }

                    //NonUniformIsoParameter List Lerping
                    for (int i = 0; i < flattenedSourceCurves.Count - 1; i++)
                    {
                        for (int j = 0; j < TweenFactorList.Count; j++)
                        {
                            var oldMin = 0.0;
                            var oldMax = 1.0;
                            var newMin = nonUniformIsoParam[i];
                            var newMax = nonUniformIsoParam[i + 1];
                            var oldValue = TweenFactorList[j];
                            // The factor is mapped from 0..1 into the pair's range; parameters 0,
                            // 0.4, 1 and factor 0.5 give 0.2 for the first pair and 0.7 for the
                            // second.
                            oldValue = newMin + (TweenFactorList[j] - oldMin) * (newMax - newMin) / (oldMax - oldMin);

                            // The domain is already 0..1, so ParameterAt leaves the value
                            // unchanged.
                            var parameter = tweenSurface.Domain(0).ParameterAt(oldValue);
                            // IsoCurve(1, …) holds the first parameter constant, giving the curve
                            // across the loft at that position.
                            var isoCurve = tweenSurface.IsoCurve(1, parameter);
                            var nurbsIsoCurve = isoCurve.ToNurbsCurve();
                            curveOutList.Add(nurbsIsoCurve);
                        }
                    }
                }
                //Straight Interpolation
                if (Interp == 0)
                {
                    //Direct Loft (breaks into loft sequences and outputs nurbscurve)
                    var combinedTweenSurface = new System.Collections.Generic.List<Surface>();
                    // Straight mode lofts each pair on its own, so every pair has its own range
                    // and the factor is used without remapping.
                    for (int i = 0; i < flattenedSourceCurves.Count - 1; i++)
                    {
                        var curvesToLoft = new System.Collections.Generic.List<Curve>();
                        curvesToLoft.Add(flattenedSourceCurves[i]);
                        curvesToLoft.Add(flattenedSourceCurves[i + 1]);

                        // loftMode[Interp] is Straight here, since this branch only runs with
                        // Interp 0.
                        var baseLoft = Brep.CreateFromLoft(curvesToLoft, Point3d.Unset, Point3d.Unset, loftMode[Interp], false);
                        var tweenSurface = baseLoft[0].Surfaces[0];

                        combinedTweenSurface.Add(tweenSurface);
                    }

                    for (int i = 0; i < combinedTweenSurface.Count; i++)
                    {
                        for (int j = 0; j < TweenFactorList.Count; j++)
                        {
                            // ParameterAt turns the normalized factor into a parameter of this
                            // surface's own first domain, which is not reset here.
                            var parameter = combinedTweenSurface[i].Domain(0).ParameterAt(TweenFactorList[j]);
                            var isoCurve = combinedTweenSurface[i].IsoCurve(1, parameter);
                            var nurbsIsoCurve = isoCurve.ToNurbsCurve();
                            curveOutList.Add(nurbsIsoCurve);
                        }
                    }
                }


                //Close Tween Parameters
                for (int i = 0; i < curveOutList.Count; i++)
                {
                    // The tolerance grows with indexer; tolerance 0.01 and indexer 3 allow a 0.06
                    // gap to be closed by moving the end onto the start.
                    if (curveOutList[i].IsClosable(DocumentTolerance() * (indexer * 2)))
                    {
                        curveOutList[i].SetEndPoint(curveOutList[i].PointAtLength(0.0));
                    }
                }


                //Unrolling the Surface onto the Original Curves
                var unrolledTweenCurves = new System.Collections.Generic.List<NurbsCurve>();
                for (int i = 0; i < curveOutList.Count; i++)
                {
                    var pointWeights = new System.Collections.Generic.List<Point3d>();
                    var weightValues = new System.Collections.Generic.List<double>();
                    var knotValues = new System.Collections.Generic.List<double>();

                    for (int j = 0; j < curveOutList[i].Points.Count; j++)
                    {
                        var pointWeight = curveOutList[i].Points[j].Location;
                        // X and Y are read back as (u, v) on the unit-domain surface, which lifts
                        // each flat control point onto the surface in 3D.
                        var TemporaryPoint = SurfaceIn.PointAt(pointWeight.X, pointWeight.Y);
                        pointWeights.Add(TemporaryPoint);

                        var weightValue = curveOutList[i].Points[j].Weight;
                        weightValues.Add(weightValue);
                    }
                    for (int j = 0; j < curveOutList[i].Knots.Count; j++)
                    {
                        var knotValue = curveOutList[i].Knots[j];
                        knotValues.Add(knotValue);
                    }

                    //Rhino Rebuild makes the wrong degree NurbsCurve (extra arc), so it needs to be corrected as such
                    var DegreeCorrector = knotValues.Count - pointWeights.Count + 1;
                    // The degree is derived from the counts, since a curve's knot count is points
                    // + degree − 1; 7 knots and 5 points give degree 3.
                    var remadeNurbsCurve = Rhino.Geometry.NurbsCurve.Create(false, DegreeCorrector, pointWeights);
                    for (int k = 0; k < remadeNurbsCurve.Points.Count; k++)
                    {
                        remadeNurbsCurve.Points[k] = new ControlPoint(pointWeights[k], weightValues[k]);
                    }
                    for (int k = 0; k < remadeNurbsCurve.Knots.Count; k++)
                    {
                        remadeNurbsCurve.Knots[k] = knotValues[k];
                    }

                    //Relimit to match input
                    remadeNurbsCurve.Domain = new Interval(SourceCurveStarts.Min(), SourceCurveEnds.Max());

                    // The domain set just above comes from the recorded input domains, not from
                    // the trimmed curves.
                    unrolledTweenCurves.Add(remadeNurbsCurve);
                }

                //Output
                DA.SetDataList(0, unrolledTweenCurves);
            }
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfTwnConCrvsSrfIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID.
        /// </summary>
        public override System.Guid ComponentGuid { get { return new System.Guid("a17c0bb0-3583-46be-8020-09070e959385"); } }
    }
}
