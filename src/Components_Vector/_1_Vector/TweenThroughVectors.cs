/*
 * Evaluates tween vectors along a path that passes through the tips of a list of input vectors,
 * producing one tween per input factor. SolveInstance reads the inputs and corrects out-of-range
 * interpolation and degree values. It can close the list by appending the first vector, then turns
 * each vector into a point so a polyline or interpolated NURBS path can be built through them.
 * Factors are rescaled to one of two forms: a span index plus a fraction, which is blended
 * linearly or evaluated on that span's sub-curve, or a single 0 to 1 parameter over the whole path
 * when Equalized is set.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Braravel.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Braravel.Components.Components_Vector._1_Vector
{
    public class TweenThroughVectors : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TweenThroughVectors()
            : base("Tween Through Vectors", "TwnThruVecs",
                "Tween through a set of vectors.",
                "Braravel", "Vector")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Set of vectors to tween through", GH_ParamAccess.list);
            // Factors are read as a list with a default of 0.5, and SolveInstance produces one
            // tween for each factor, in list order.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Vector at V start, " +
                "1.0 = Vector at V end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            // Defaults to true, so factors are read on a 0 to 1 scale unless this is switched off.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Vector at index 0, " +
                "Index number of last vector = Vector at last index)" + Environment.NewLine + Environment.NewLine +
                "The tween factor range from one vector to the next vector in the list is:" + Environment.NewLine +
                "Index number of a vector = the vector at that index, Index number of the next vector = the next vector " +
                "in the list, factors between the vector index numbers will be the corresponding tweens." + Environment.NewLine +
                Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween vector halfway " +
                "between the vector at index 2 and the vector at index 3.",GH_ParamAccess.item, true);
            // When true, SolveInstance evaluates every factor on the whole path with a 0 to 1
            // domain rather than span by span.
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the " +
                "locations of the input vector set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input vector set and the tween path curvature",
                GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine +
                "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number",
                GH_ParamAccess.item, 3);
            // The value selects a knot style through interpol - 1, so 1, 2 and 3 map to the three
            // styles built in SolveInstance, and values outside 0 to 3 fall back to 0.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + 
                "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform",
                GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Holds one vector per input factor, and stays empty when only one vector is supplied.
            pManager.AddVectorParameter("Tween", "T", "Resulting tween vector", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Vector3d> vectors = new List<Vector3d>();
            DA.GetDataList(0, vectors);
            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);
            bool normalized = false;
            DA.GetData(2, ref normalized);
            bool equalized = false;
            DA.GetData(3, ref equalized);
            bool weighted = false;
            DA.GetData(4, ref weighted);
            bool loop = false;
            DA.GetData(5, ref loop);
            int degree = 0;
            DA.GetData(6, ref degree);
            int interpol = 0;
            DA.GetData(7, ref interpol);
            // Nullable entries are collected here and written out as one list at the end.
            List<Vector3d?> tweens = new List<Vector3d?>();
            // A single vector leaves no span to tween across, so the error is raised and no output
            // is set.
            if (vectors.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Vectors requires atleast two vectors. " +
                    "Tweens will be null in lists containing only one vector.");
            }
            else
            {
                if (interpol < 0 || interpol > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. " +
                        "Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpol = 0;
                }
                // Abs runs before the check, so only zero and even values are adjusted; adding one
                // turns 0 into 1 and 4 into 5.
                degree = Math.Abs(degree);
                if (degree <= 0 || degree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. " +
                        "The next highest positive odd number will be used.");
                    degree++;
                }
                // This uses the same linear, short-list or degree 1 condition that later selects
                // plain linear blending, where Weighted has no effect; with Equalized on, Weighted
                // still changes how the whole path is sampled.
                if ((!(interpol != 0 && vectors.Count >= 3) || degree == 1) && weighted && !equalized)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, " +
                        "weighted distribution requires a tween path with curvature.");
                }
                // Appending the first vector closes the list with a span from the last vector back
                // to the first, and raises Count, so factor ranges based on Count - 1 grow by one.
                if (loop)
                {
                    vectors.Add(vectors[0]);
                }

                Point3d pointOnTweenPath = new Point3d();
                Vector3d tween = new Vector3d();
                Interval domain01 = new Interval(0.0, 1.0);
                List<Point3d> points = new List<Point3d>();
                for (int i = 0; i < vectors.Count; i++)
                {
                    // Each vector becomes the point at its tip measured from the origin, so the
                    // path lies in vector space and points on it convert straight back into
                    // vectors.
                    Point3d vectorAsPoint = new Point3d(vectors[i]);
                    points.Add(vectorAsPoint);
                }
                NurbsCurve tweenPath = null;
                // The path is built in every case except linear interpolation of fewer than three
                // vectors at degree 1 with Equalized off. The equalized branch relies on it existing.
                if (!(interpol == 0 && vectors.Count < 3) || !(degree == 1) || equalized)
                {
                    // The three styles are stored in the order chord, square root, uniform so that
                    // interpol 1 to 3 can index them with interpol - 1; a looped list uses the
                    // periodic variants.
                    List<CurveKnotStyle> curveKnots = new List<CurveKnotStyle>();
                    if (!loop)
                    {
                        CurveKnotStyle chordStyle = CurveKnotStyle.Chord;
                        CurveKnotStyle sqrtStyle = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle uniformStyle = CurveKnotStyle.Uniform;
                        curveKnots.Add(chordStyle);
                        curveKnots.Add(sqrtStyle);
                        curveKnots.Add(uniformStyle);
                    }
                    else
                    {
                        CurveKnotStyle periodicChordStyle = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle periodicSqrtStyle = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle periodicUniformStyle = CurveKnotStyle.UniformPeriodic;
                        curveKnots.Add(periodicChordStyle);
                        curveKnots.Add(periodicSqrtStyle);
                        curveKnots.Add(periodicUniformStyle);
                    }
                    if (interpol == 0)
                    {
                        // Linear interpolation ignores degree and knot style and joins the points
                        // with straight segments.
                        Polyline tweenPolyline = new Polyline(points);
                        tweenPath = tweenPolyline.ToNurbsCurve();
                    }
                    else
                    {
                        Curve tween3dPath = Curve.CreateInterpolatedCurve(points, degree, curveKnots[interpol - 1]);
                        tweenPath = tween3dPath.ToNurbsCurve();
                    }
                    // A 0 to 1 domain lets the equalized branch use factors directly as curve
                    // parameters.
                    tweenPath.Domain = domain01;
                }
                
                if (!equalized)
                {
                    // Normalized factors are stretched from 0 to 1 onto 0 to Count - 1 so that
                    // whole numbers land on vector indexes; with four vectors, 0.5 becomes 1.5.
                    if (normalized)
                    {
                        double startingFactor = 0.0;
                        double endingFactor = 1.0;
                        double newStartingFactor = 0.0;
                        double newEndingFactor = vectors.Count - 1;
                        for (int i = 0; i < factors.Count; i++)
                        {
                            factors[i] = newStartingFactor + ((factors[i] - startingFactor) * (newEndingFactor - 
                                newStartingFactor) / (endingFactor - startingFactor));
                        }
                    }
                    List<int> vectorIndexes = new List<int>();
                    List<double> fractionals = new List<double>();
                    for (int i = 0; i < factors.Count; i++)
                    {
                        int index = 0;
                        double strength = 0.0;
                        // Each factor is split into a span index and a fraction within that span,
                        // clamped at both ends. With four vectors, 1.5 gives index 1 and fraction
                        // 0.5, while 3 or more gives index 2 and fraction 1, which is the last
                        // vector.
                        if (factors[i] <= 0.0)
                        {
                            index = 0;
                            strength = 0.0;
                        }
                        else if (factors[i] >= vectors.Count - 1)
                        {
                            index = vectors.Count - 2;
                            strength = 1.0;
                        }
                        else
                        {
                            index = (int)Math.Floor(factors[i]);
                            strength = factors[i] % 1.0;
                        }
                        vectorIndexes.Add(index);
                        fractionals.Add(strength);
                    }
                    // Linear interpolation, fewer than three vectors or degree 1 fall back to a
                    // straight blend between the two vectors bounding the span.
                    if (!(interpol != 0 && vectors.Count >= 3) || degree == 1)
                    {
                        for (int i = 0; i < factors.Count; i++)
                        {
                            Vector3d changeIntoTweenVector = (vectors[vectorIndexes[i] + 1] - vectors[vectorIndexes[i]]) * 
                                fractionals[i];
                            tween = vectors[vectorIndexes[i]] + changeIntoTweenVector;
                            tweens.Add(tween);
                        }
                    }
                    else
                    {
                        // The path is cut at parameter 0 and at the closest-point parameter of
                        // each interior input point, and subCurves is then read by span index, one
                        // sub-curve per pair of neighbouring vectors.
                        List<double> curveParameters = new List<double>() { 0 };
                        for (int i = 1; i < vectors.Count - 1; i++)
                        {
                            double coordinateParameter = 0.0;
                            tweenPath.ClosestPoint(points[i], out coordinateParameter);
                            curveParameters.Add(coordinateParameter);
                        }
                        Curve[] subCurves = tweenPath.Split(curveParameters);
                        for (int i = 0; i < factors.Count; i++)
                        {
                            // Resetting the sub-curve's domain to 0 to 1 lets the span fraction
                            // serve directly as a parameter in the weighted case.
                            subCurves[vectorIndexes[i]].Domain = domain01;
                            // Weighted sampling follows the curve's parameterization, so spacing
                            // varies with knot style and curvature, while the unweighted case
                            // measures the fraction as arc length along the span.
                            if (weighted)
                            {
                                pointOnTweenPath = subCurves[vectorIndexes[i]].PointAt(fractionals[i]);
                            }
                            else
                            {
                                pointOnTweenPath = subCurves[vectorIndexes[i]].PointAtNormalizedLength(fractionals[i]);
                            }
                            tween = new Vector3d(pointOnTweenPath);
                            tweens.Add(tween);
                        }
                    }
                }
                else
                {
                    // Equalized works on the whole path, so index-scale factors are squeezed back
                    // to 0 to 1; with four vectors, 1.5 becomes 0.5.
                    if (!normalized)
                    {
                        double startingFactor = 0.0;
                        double endingFactor = vectors.Count - 1;
                        double newStartingFactor = 0.0;
                        double newEndingFactor = 1.0;
                        for (int i = 0; i < factors.Count; i++)
                        {
                            factors[i] = newStartingFactor + ((factors[i] - startingFactor) * (newEndingFactor - 
                                newStartingFactor) / (endingFactor - startingFactor));
                        }
                    }
                    for (int i = 0; i < factors.Count; i++)
                    {
                        // Factors outside 0 to 1 are clamped to the path ends instead of being
                        // extrapolated.
                        if (factors[i] <= 0.0)
                        {
                            pointOnTweenPath = tweenPath.PointAtStart;
                        }
                        else if (factors[i] >= 1.0)
                        {
                            pointOnTweenPath = tweenPath.PointAtEnd;
                        }
                        else
                        {
                            // The input vectors only shape the path here, so tween spacing does
                            // not depend on where each vector sits along it.
                            if (weighted)
                            {
                                pointOnTweenPath = tweenPath.PointAt(factors[i]);
                            }
                            else
                            {
                                pointOnTweenPath = tweenPath.PointAtNormalizedLength(factors[i]);
                            }
                        }
                        tween = new Vector3d(pointOnTweenPath);
                        tweens.Add(tween);
                    }
                }
                // All tweens are written in a single call, in the same order as the factors.
                DA.SetDataList(0, tweens);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The icon is read from the project's embedded resources.
                return Resources.PfTwnThruVecsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("be1b187d-005a-468a-8a4f-0b6fc4d08eda"); }
        }
        public override GH_Exposure Exposure
        {
            // Primary exposure places the component in the first group of its panel.
            get { return GH_Exposure.primary; }
        }
    }
}
