/*
 * Defines three Grasshopper components that treat input vectors as points and produce in-between
 * vectors, either pair by pair or along one path through the whole set. Each SolveInstance reads
 * its inputs by parameter index, checks counts and option ranges, then either applies the
 * straight-line formula V[i] + (V[i+1] - V[i]) * f or builds a curve through the points. That
 * curve is a polyline for type 0, or an interpolated curve with chord, square-root or uniform
 * knots for types 1 to 3, and it is either split at the interior points or sampled whole. Curve
 * domains are reset to 0..1 before sampling, so a factor acts either as a curve parameter or as an
 * arc-length fraction. All three components are hidden from the toolbar.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Vector._1_Vector
{
    /// <summary>
    /// Pairwise tweening component: for every consecutive pair of input vectors it emits one tween
    /// per factor, using straight lines or a fixed degree-3 interpolated curve.
    /// </summary>
    public class TweenConsecutiveVectors_OBSOLETE : GH_Component
    {
        public TweenConsecutiveVectors_OBSOLETE()
            : base("Tween Consecutive Vectors", "TwnConVecs",
                "Tween consecutively between a set of vectors.",
                "Braravel", "Vector")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input indices 0, 1 and 2 registered here are the indices SolveInstance reads back,
            // so the order of these calls must stay in step with it.
            pManager.AddVectorParameter("Vectors", "V", "Set of vectors to tween between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Vector at V, 1.0 = Vector at V +1)",
                GH_ParamAccess.list, 0.5);
            // The integer picks the path type; SolveInstance maps 1, 2 and 3 onto
            // knotStyles[inputInterp - 1].
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" +
                                         Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform",
                GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Tween", "T", "Resulting tween vectors", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var inputVectors = new List<Vector3d>();
            var inputFactors = new List<double>();
            int inputInterp = 0;

            DA.GetDataList(0, inputVectors);
            DA.GetDataList(1, inputFactors);
            DA.GetData(2, ref inputInterp);

            // Nullable element type so a single null entry can be output when only one vector is
            // supplied.
            var outputTweens = new List<Vector3d?>();

            // One vector forms no pair; a null is emitted, and the pair loop below then runs zero
            // times because Count - 1 is 0. An empty list also runs zero pair iterations and
            // outputs an empty list.
            if (inputVectors.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Tween Consecutive Vectors requires atleast two vectors. Tweens will be null in lists containing only one vector.");
                outputTweens.Add(null);
            }

            // Out-of-range types fall back to linear rather than indexing knotStyles out of
            // bounds.
            if (inputInterp < 0 || inputInterp > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                inputInterp = 0;
            }

            // With fewer than three vectors there are no interior points to split at, so the
            // straight-line formula is used even when a curve type was chosen.
            if (inputInterp == 0 || inputVectors.Count < 3)
            {
                // Output order is pair-major: every factor for pair 0, then every factor for pair
                // 1, and so on, so 3 vectors and 2 factors give 4 tweens.
                for (int i = 0; i < inputVectors.Count - 1; i++)
                {
                    for (int j = 0; j < inputFactors.Count; j++)
                    {
                        // Factors are not clamped, so values outside 0..1 extrapolate; for V0 =
                        // (0,0,0), V1 = (2,4,0), f = 0.5 gives (1,2,0) and f = 1.5 gives (3,6,0).
                        Vector3d tweenDisplacement = (inputVectors[i + 1] - inputVectors[i]) * inputFactors[j];
                        Vector3d tweenVector = inputVectors[i] + tweenDisplacement;
                        outputTweens.Add(tweenVector);
                    }
                }
            }

            else
            {
                // Each vector is taken as a position so a curve can be interpolated through the
                // tips.
                List<Point3d> consecutivePts = new List<Point3d>();

                for (int i = 0; i < inputVectors.Count; i++)
                {
                    Point3d vectorPt = new Point3d(inputVectors[i]);
                    consecutivePts.Add(vectorPt);
                }

                var knotStyles = new List<CurveKnotStyle>();
                CurveKnotStyle chordKnot = CurveKnotStyle.Chord;
                CurveKnotStyle sqrtKnot = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle uniformKnot = CurveKnotStyle.Uniform;
                knotStyles.Add(chordKnot);
                knotStyles.Add(sqrtKnot);
                knotStyles.Add(uniformKnot);

                // The degree is fixed at 3 here; inputInterp is already known to be 1, 2 or 3 in
                // this branch, so the index is 0, 1 or 2.
                Curve uniformCurve = Curve.CreateInterpolatedCurve(consecutivePts, 3, knotStyles[inputInterp - 1]);

                var paramList = new List<double>();

                // Only interior points are collected; an interpolated curve passes through them,
                // so ClosestPoint returns their own parameters.
                for (int i = 1; i < inputVectors.Count-1; i++)
                {
                    double param = 0;
                    uniformCurve.ClosestPoint(consecutivePts[i], out param);
                    paramList.Add(param);
                }

                // Splitting at the Count - 2 interior parameters is what makes piece i run from
                // vector i to vector i + 1 for the indexing below.
                Curve[] consecutiveCurves = uniformCurve.Split(paramList);

                for (int i = 0; i < inputVectors.Count-1; i++)
                {
                    for (int j = 0; j < inputFactors.Count; j++)
                    {
                        Interval consecutiveDomain = new Interval(0.0, 1.0);
                        // Resetting the piece domain to 0..1 happens before sampling; the factor
                        // itself is used as an arc-length fraction.
                        consecutiveCurves[i].Domain = consecutiveDomain;

                        // Sampling by normalized length spaces tweens by distance along the piece
                        // rather than by curve parameter.
                        Point3d tweenPt = consecutiveCurves[i].PointAtNormalizedLength(inputFactors[j]);
                        Vector3d tweenVector = new Vector3d(tweenPt);

                        outputTweens.Add(tweenVector);
                    }
                }
            }



            // Sets output 0 on every run, including the single-vector case where the list holds
            // one null.
            DA.SetDataList(0, outputTweens);
        }

        /// <summary>
        /// Toolbar icon taken from the assembly resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnConVecsIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden keeps the component loadable in saved definitions while leaving it off the
            // toolbar.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies saved instances by this Guid, so it must not change.
            get { return new Guid("01c76c9e-39b8-4056-a7b2-82b9cb5bb6ca"); }
        }
    }

    /// <summary>
    /// Through-path tweening component: factors address positions along the whole chain of vectors,
    /// either per segment via an index-plus-fraction split or along the entire path when Equalized
    /// is set.
    /// </summary>
    public class TweenThroughVectors_OBSOLETE_4 : GH_Component
    {
        public TweenThroughVectors_OBSOLETE_4()
            : base("Tween Through Vectors", "TwnThruVecs",
                "Tween through a set of vectors.",
                "Braravel", "Vector")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Set of vectors to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Vector at V start, 1.0 = Vector at V end), unless Normalized is False",
                GH_ParamAccess.list, 0.5);
            // This description explains the un-normalized mode: factors are in index units, so 2.5
            // lands halfway between vectors 2 and 3.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Vector at index 0, Index number of last vector = Vector at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one vector to the next vector in the list is:" + Environment.NewLine + "Index number of a vector = the vector at that index, Index number of the next vector = the next vector in the list, factors between the vector index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine +
                                                                                                            "A tween factor of 2.5 will result in a tween vector halfway between the vector at index 2 and the vector at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input vector set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input vector set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" +
                                                            Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Tween", "T", "Resulting tween vector", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Inputs 0 to 6 are read in the same order they are registered.
            var inputVectors = new List<Vector3d>();
            var inputFactors = new List<double>();
            var inputNormalized = false;
            var inputEqualize = false;
            var inputWeighted = false;
            int inputDegree = 0;
            int inputInterp = 0;

            DA.GetDataList(0, inputVectors);
            DA.GetDataList(1, inputFactors);
            DA.GetData(2, ref inputNormalized);
            DA.GetData(3, ref inputEqualize);
            DA.GetData(4, ref inputWeighted);
            DA.GetData(5, ref inputDegree);
            DA.GetData(6, ref inputInterp);

            var outputTweens = new List<Vector3d?>();

            // With one vector there is nothing to interpolate; the method returns before setting
            // any output.
            if (inputVectors.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Tween Through Vectors requires atleast two vectors. Tweens will be null in lists containing only one vector.");
                return;
            }

            if (inputInterp < 0 || inputInterp > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                inputInterp = 0;
            }

            // Negative degrees are made positive; zero or even values then step up by one, so -4
            // becomes 5, 0 becomes 1 and 2 becomes 3.
            inputDegree = Math.Abs(inputDegree);

            if (inputDegree <= 0 || inputDegree % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                inputDegree++;
            }

            // Only a message is raised; weighting is then simply not applied because the linear
            // branch below ignores it. Equalized skips the message because it samples the whole
            // path.
            if (((inputInterp == 0 || inputVectors.Count < 3) || inputDegree == 1) && inputWeighted && !inputEqualize)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
            }

            Point3d tweenPt = new Point3d();
            Vector3d tweenVector = new Vector3d();
            // Shared 0..1 domain applied to the full path and to each split piece, so PointAt
            // factors are fractions of the parameter range.
            Interval tweenPathDomain = new Interval(0.0, 1.0);

            List<Point3d> vectorPts = new List<Point3d>();

            for (int i = 0; i < inputVectors.Count; i++)
            {
                Point3d vectorPt = new Point3d(inputVectors[i]);
                vectorPts.Add(vectorPt);
            }

            NurbsCurve tweenPath = null;

            // The path is built in most cases. It stays null only when linear type with fewer than
            // three vectors, degree 1 and no equalizing all hold, and those inputs take only the
            // straight-line branch below.
            if (!(inputInterp == 0 && inputVectors.Count < 3) || !(inputDegree == 1) || inputEqualize)
            {
                var knotStyles = new List<CurveKnotStyle>();
                CurveKnotStyle chordKnot = CurveKnotStyle.Chord;
                CurveKnotStyle sqrtKnot = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle uniformKnot = CurveKnotStyle.Uniform;
                knotStyles.Add(chordKnot);
                knotStyles.Add(sqrtKnot);
                knotStyles.Add(uniformKnot);

                if (inputInterp == 0)
                {
                    // Type 0 builds a polyline through the points, so the path is degree 1
                    // regardless of the degree input.
                    var dotPath = new Polyline(vectorPts);
                    tweenPath = dotPath.ToNurbsCurve();
                }

                else
                {
                    // inputInterp is 1, 2 or 3 here, so the knot list index is 0, 1 or 2.
                    Curve uniformCurve = Curve.CreateInterpolatedCurve(vectorPts, inputDegree, knotStyles[inputInterp - 1]);
                    tweenPath = uniformCurve.ToNurbsCurve();
                }

                tweenPath.Domain = tweenPathDomain;
            }


            if (!inputEqualize)
            {
                // Normalized factors are scaled from 0..1 to 0..Count-1 index units so both modes
                // share the split that follows; with 5 vectors, 0.5 becomes 2.0.
                if (inputNormalized)
                {
                    var targetDomainStart = 0.0;
                    var targetDomainEnd = 1.0;

                    var factorDomainStart = 0.0;
                    var factorDomainEnd = inputVectors.Count - 1;

                    for (int i = 0; i < inputFactors.Count; i++)
                    {
                        //Normalizing Factors to between 0.0 and Consecutive Vector Count.
                        inputFactors[i] = factorDomainStart + ((inputFactors[i] - targetDomainStart) * (factorDomainEnd - factorDomainStart)) / (targetDomainEnd - targetDomainStart);

                    }
                }

                var normalizedIntervalIndices = new List<int>();
                var normalizedFactors = new List<double>();

                // Each factor is split into a segment index and a fraction within that segment,
                // clamped at both ends of the chain.
                for (int i = 0; i < inputFactors.Count; i++)
                {
                    int index = 0;
                    double factor = 0.0;

                    if (inputFactors[i] <= 0)
                    {
                        index = 0;
                        factor = 0.0;
                    }

                    else if (inputFactors[i] >= inputVectors.Count - 1)
                    {
                        index = inputVectors.Count - 2;
                        factor = 1.0;
                    }

                    else
                    {
                        // Interior factors split into floor and remainder; 2.5 gives segment 2 and
                        // fraction 0.5.
                        index = (int)Math.Floor(inputFactors[i]);
                        factor = inputFactors[i] % 1;
                    }

                    normalizedIntervalIndices.Add(index);
                    normalizedFactors.Add(factor);
                }

                // Curved sampling needs a curved path and at least one interior split point; any
                // other case uses the straight-line formula.
                if (inputInterp != 0 && inputVectors.Count >= 3 && !(inputDegree == 1))
                {
            
                    var paramList = new List<double>();

                    for (int i = 1; i < inputVectors.Count - 1; i++)
                    {
                        double param = 0;
                        tweenPath.ClosestPoint(vectorPts[i], out param);
                        paramList.Add(param);
                    }

                    // Splitting at the interior points gives piece i from vector i to vector i +
                    // 1, matching the segment indices computed above.
                    Curve[] consecutiveCurves = tweenPath.Split(paramList);

                    for (int i = 0; i < inputFactors.Count; i++)
                    {
                        consecutiveCurves[normalizedIntervalIndices[i]].Domain = tweenPathDomain;

                        // Weighted evaluates by curve parameter, so spacing follows the knot style
                        // and curvature; unweighted uses arc-length fraction for even spacing.
                        if (inputWeighted)
                            tweenPt = consecutiveCurves[normalizedIntervalIndices[i]].PointAt(normalizedFactors[i]);

                        else
                            tweenPt = consecutiveCurves[normalizedIntervalIndices[i]].PointAtNormalizedLength(normalizedFactors[i]);

                        tweenVector = new Vector3d(tweenPt);

                        outputTweens.Add(tweenVector);
                    }

                }

                else 
                {
                    for (int i = 0; i < inputFactors.Count; i++)
                    {
                        // Straight-line tween within the chosen segment; the earlier clamping
                        // keeps index + 1 within the list.
                        Vector3d tweenDisplacement = (inputVectors[normalizedIntervalIndices[i] + 1] - inputVectors[normalizedIntervalIndices[i]]) * normalizedFactors[i];
                        tweenVector = inputVectors[normalizedIntervalIndices[i]] + tweenDisplacement;
                        outputTweens.Add(tweenVector);
                    }
                }

            }

            else
            {

                // Equalized mode samples the whole path by one 0..1 value, so index-unit factors
                // are divided by Count - 1; with 5 vectors, 2.0 becomes 0.5.
                if (!inputNormalized)
                {
                    var targetDomainStart = 0.0;
                    var targetDomainEnd = 1.0;

                    var factorDomainStart = 0.0;
                    var factorDomainEnd = inputVectors.Count - 1;

                    for (int i = 0; i < inputFactors.Count; i++)
                    {
                        //Normalizing Factors to between 0.0 and 1.0.
                        inputFactors[i] = targetDomainStart + ((inputFactors[i] - factorDomainStart) * (targetDomainEnd - targetDomainStart)) / (factorDomainEnd - factorDomainStart);

                    }
                }

                // Factors at or past the ends return the path endpoints directly instead of
                // evaluating outside the range.
                for (int j = 0; j < inputFactors.Count; j++)
                {
                    if (inputFactors[j] <= 0)
                    {
                        tweenPt = tweenPath.PointAtStart;
                    }

                    else if (inputFactors[j] >= 1)
                    {
                        tweenPt = tweenPath.PointAtEnd;
                    }

                    else
                    {
                        // Weighted uses the whole-path parameter, so vectors spread by knot
                        // spacing; unweighted uses arc-length fraction, ignoring where the input
                        // vectors sit along the path.
                        if (inputWeighted)
                            tweenPt = tweenPath.PointAt(inputFactors[j]);

                        else
                            tweenPt = tweenPath.PointAtNormalizedLength(inputFactors[j]);
                    }

                    tweenVector = new Vector3d(tweenPt);

                    outputTweens.Add(tweenVector);
                }
            }

            // One output per factor, in factor order.
            DA.SetDataList(0, outputTweens);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnThruVecsIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies saved instances by this Guid, so it must not change.
            get { return new Guid("cd6874fd-060c-41c6-9d9b-b77beb63b67a"); }
        }
    }

    /// <summary>
    /// Pairwise tweening like the first component, with added weighting and degree inputs, and a
    /// straight-line fallback when no curved path applies.
    /// </summary>
    public class TweenConsecutiveVectors_OBSOLETE_2 : GH_Component
    {
        public TweenConsecutiveVectors_OBSOLETE_2()
            : base("Tween Consecutive Vectors", "TwnConVecs",
                "Tween consecutively between a set of vectors.",
                "Braravel", "Vector")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Set of vectors to tween between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Vector at V, 1.0 = Vector at V +1)",
                GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input vector set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" +
                                                            Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Tween", "T", "Resulting tween vectors", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var inputVectors = new List<Vector3d>();
            var inputFactors = new List<double>();
            var inputWeighted = false;
            int inputDegree = 0;
            int inputInterp = 0;

            DA.GetDataList(0, inputVectors);
            DA.GetDataList(1, inputFactors);
            DA.GetData(2, ref inputWeighted);
            DA.GetData(3, ref inputDegree);
            DA.GetData(4, ref inputInterp);

            var outputTweens = new List<Vector3d?>();

            // Unlike the through-path component, a single vector yields one null output instead of
            // an early return. Every other case, including an empty list, goes through the else
            // branch.
            if (inputVectors.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Tween Consecutive Vectors requires atleast two vectors. Tweens will be null in lists containing only one vector.");
                outputTweens.Add(null);
            }

            else
            {
                if (inputInterp < 0 || inputInterp > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    inputInterp = 0;
                }

                inputDegree = Math.Abs(inputDegree);

                // Same degree repair as in the through-path component: absolute value, then even
                // or zero values are raised by one.
                if (inputDegree <= 0 || inputDegree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                        "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    inputDegree++;
                }

                if (((inputInterp == 0 || inputVectors.Count < 3) || inputDegree == 1) && inputWeighted)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                Point3d tweenPt = new Point3d();
                Vector3d tweenVector = new Vector3d();

                Interval tweenPathDomain = new Interval(0.0, 1.0);

                List<Point3d> vectorPts = new List<Point3d>();

                for (int i = 0; i < inputVectors.Count; i++)
                {
                    Point3d vectorPt = new Point3d(inputVectors[i]);
                    vectorPts.Add(vectorPt);
                }

                NurbsCurve tweenPath = null;

                // The path is left null only when a linear type with under three vectors and
                // degree 1 coincide, and that case uses only the straight-line loop below.
                if (!(inputInterp == 0 && inputVectors.Count < 3) || !(inputDegree == 1))
                {
                    var knotStyles = new List<CurveKnotStyle>();
                    CurveKnotStyle chordKnot = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrtKnot = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniformKnot = CurveKnotStyle.Uniform;
                    knotStyles.Add(chordKnot);
                    knotStyles.Add(sqrtKnot);
                    knotStyles.Add(uniformKnot);

                    if (inputInterp == 0)
                    {
                        var dotPath = new Polyline(vectorPts);
                        tweenPath = dotPath.ToNurbsCurve();
                    }

                    else
                    {
                        Curve uniformCurve = Curve.CreateInterpolatedCurve(vectorPts, inputDegree, knotStyles[inputInterp - 1]);
                        tweenPath = uniformCurve.ToNurbsCurve();
                    }

                    tweenPath.Domain = tweenPathDomain;
                }

                // A curved, split path is sampled only for a non-linear type with at least three
                // vectors and degree above 1.
                if (inputInterp != 0 && inputVectors.Count >= 3 && !(inputDegree == 1))
                {
                    var paramList = new List<double>();

                    for (int i = 1; i < inputVectors.Count - 1; i++)
                    {
                        double param = 0;
                        tweenPath.ClosestPoint(vectorPts[i], out param);
                        paramList.Add(param);
                    }

                    // Piece i spans vector i to vector i + 1 because the split uses each interior
                    // point's own parameter.
                    Curve[] consecutiveCurves = tweenPath.Split(paramList);

                    for (int i = 0; i < inputVectors.Count - 1; i++)
                    {
                        for (int j = 0; j < inputFactors.Count; j++)
                        {
                            // The domain reset precedes each evaluation, so factors act as 0..1
                            // parameters for PointAt.
                            consecutiveCurves[i].Domain = tweenPathDomain;

                            if (inputWeighted)
                                tweenPt = consecutiveCurves[i].PointAt(inputFactors[j]);

                            else
                            {
                                // Unweighted factors are clamped to 0..1 in place; the changed
                                // values persist into later pairs, which is harmless because
                                // clamping again leaves them unchanged.
                                if (inputFactors[j] < 0)
                                {
                                    inputFactors[j] = 0.0;
                                }

                                else if (inputFactors[j] > 1)
                                {
                                    inputFactors[j] = 1.0;
                                }

                                tweenPt = consecutiveCurves[i].PointAtNormalizedLength(inputFactors[j]);
                            }

                            tweenVector = new Vector3d(tweenPt);

                            outputTweens.Add(tweenVector);
                        }
                    }
                }

                else
                {
                    // Straight-line fallback with unclamped factors, so values outside 0..1
                    // extrapolate beyond each pair.
                    for (int i = 0; i < inputVectors.Count - 1; i++)
                    {
                        for (int j = 0; j < inputFactors.Count; j++)
                        {
                            Vector3d tweenDisplacement = (inputVectors[i + 1] - inputVectors[i]) * inputFactors[j];
                            tweenVector = inputVectors[i] + tweenDisplacement;
                            outputTweens.Add(tweenVector);
                        }
                    }
                }

                // Output is set only in this branch, after all pairs are processed.
                DA.SetDataList(0, outputTweens);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnConVecsIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies saved instances by this Guid, so it must not change.
            get { return new Guid("fc86d14d-c8be-4182-aaa4-526f2fa3a258"); }
        }
    }
}
