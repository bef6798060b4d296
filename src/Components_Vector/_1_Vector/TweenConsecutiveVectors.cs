/*
 * Grasshopper component that treats a list of vectors as points and returns, for every pair of
 * neighbouring vectors, one in-between vector per input factor. SolveInstance reads the six inputs
 * and corrects the interpolation type and degree. It can repeat the first vector at the end to
 * close the path. It then takes one of two routes: blending in a straight line between neighbours,
 * or building a NURBS curve through the points, splitting it at the interior points and sampling
 * each piece. Results are grouped by segment, with the factors in input order inside each group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Vector._1_Vector
{
    public class TweenConsecutiveVectors : GH_Component
    {
        /// <summary>
        /// The last two base arguments place the component on the Braravel tab under the Vector
        /// subcategory.
        /// </summary>
        public TweenConsecutiveVectors()
            : base("Tween Consecutive Vectors", "TwnConVecs", "Tween consecutively between a set of vectors.", "Braravel", "Vector")
        {
        }

        /// <summary>
        /// SolveInstance reads these inputs by position 0 to 5, so the order registered here must
        /// match the indices used there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Set of vectors to tween between", GH_ParamAccess.list);
            // With the default factor of 0.5 and nothing connected, each segment yields its
            // midpoint.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Vector at V, 1.0 = Vector at V +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input vector set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
            // The default degree 3 already passes the odd, positive check in SolveInstance, so it
            // is used unchanged.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine +
                                                                    Environment.NewLine +
                                                                    "0 = Linear" + Environment.NewLine +
                                                                    "1 = Chord" + Environment.NewLine +
                                                                    "2 = Square Root" + Environment.NewLine +
                                                                    "3 = Uniform", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Tween", "T", "Resulting tween vectors", GH_ParamAccess.list);
        }
        /// <summary>
        /// Inputs that are not connected keep the local defaults set below. Corrected values
        /// (interpolation type, degree) only affect this solve and are not written back to the
        /// inputs.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Vector3d> vectors = new List<Vector3d>();
            DA.GetDataList(0, vectors);
            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);
            bool weighted = false;
            DA.GetData(2, ref weighted);
            bool loop = false;
            DA.GetData(3, ref loop);
            int degree_in = 0;
            DA.GetData(4, ref degree_in);
            int interpType = 0;
            DA.GetData(5, ref interpType);

            List<Vector3d?> tweens = new List<Vector3d?>();

            // With exactly one vector only a warning is raised, and the output is not assigned in
            // this branch.
            if (vectors.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Consecutive Vectors requires atleast two vectors. Tweens will be null in lists containing only one vector.");
                tweens.Add(null);
            }

            else
            {
                // An out-of-range type is reported as an error, but solving goes on using
                // straight-line blending.
                if (interpType < 0 || interpType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpType = 0;
                }

                // Examples: -4 becomes 4, which is even, so 5 is used; 0 becomes 1; 7 stays 7.
                // Adding one to zero or to an even number always gives a positive odd degree.
                degree_in = Math.Abs(degree_in);
                if (degree_in <= 0 || degree_in % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree_in += 1;
                }

                // This only reports a message and leaves the flag unchanged. All three cases also
                // take the straight-line branch further down, where the weighted flag is never
                // read.
                if ((interpType == 0 || vectors.Count < 3 || degree_in == 1) && weighted)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                if (loop)
                {
                    // Appending a copy of the first vector adds a closing segment from the last
                    // vector back to the first. With three inputs there are then four points and
                    // three segments.
                    vectors.Add(vectors[0]);
                }

                Point3d tween_p = new Point3d();
                Vector3d t_tween = new Vector3d();
                Interval iVal = new Interval(0, 1);

                // Point i has the same coordinates as vector i, so point and vector indices line
                // up throughout.
                List<Point3d> cPoints = new List<Point3d>();

                for (int i = 0; i < vectors.Count; i++)
                {
                    Point3d cPoint = new Point3d(vectors[i]);
                    cPoints.Add(cPoint);
                }

                NurbsCurve curve = null;
                // Only the curve branch further down samples this curve, and that branch needs a
                // non-linear type, at least three vectors and a degree above 1. This test is
                // wider, so a curve is also built in some cases that end up blending in a straight
                // line.
                if ((interpType != 0 || vectors.Count >= 3) || degree_in != 1)
                {
                    //possible knot styles
                    List<CurveKnotStyle> knotStyle = new List<CurveKnotStyle>();
                    // The list order Chord, ChordSquareRoot, Uniform is indexed by interpType - 1,
                    // so types 1, 2 and 3 map to them in turn. When looping, the periodic variants
                    // are used.
                    if (!loop)
                    {
                        CurveKnotStyle knotsC = Rhino.Geometry.CurveKnotStyle.Chord;
                        CurveKnotStyle knotsS = Rhino.Geometry.CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle knotsU = Rhino.Geometry.CurveKnotStyle.Uniform;
                        knotStyle.Add(knotsC);
                        knotStyle.Add(knotsS);
                        knotStyle.Add(knotsU);
                    }

                    else
                    {
                        CurveKnotStyle knotsC = Rhino.Geometry.CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle knotsS = Rhino.Geometry.CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle knotsU = Rhino.Geometry.CurveKnotStyle.UniformPeriodic;
                        knotStyle.Add(knotsC);
                        knotStyle.Add(knotsS);
                        knotStyle.Add(knotsU);
                    }

                    //curve through our control points
                    if (interpType == 0)
                    {
                        // Type 0 joins the points with straight segments and converts them to
                        // NURBS, so both routes leave a NurbsCurve in the same variable.
                        Polyline pLine = new Polyline(cPoints);
                        curve = pLine.ToNurbsCurve();
                    }

                    else
                    {
                        // The interpolated curve passes through every control point, using the
                        // corrected odd degree and the chosen knot style.
                        Curve intCurve = Rhino.Geometry.Curve.CreateInterpolatedCurve(cPoints, degree_in, knotStyle[interpType - 1]);
                        curve = intCurve.ToNurbsCurve();
                    }

                    // Reparameterizing to 0..1 puts the split parameters found below in that
                    // range.
                    curve.Domain = iVal;
                }

                if ((interpType == 0 || vectors.Count < 3) || degree_in == 1)
                {
                    // Each factor is applied to every segment in turn. Example: vectors (0,0,0),
                    // (10,0,0), (10,10,0) with factors 0.25 and 0.5 give (2.5,0,0), (5,0,0),
                    // (10,2.5,0), (10,5,0). Factors are not clamped here, so 1.5 on the first
                    // segment gives (15,0,0).
                    for (int j = 0; j < vectors.Count - 1; j++)
                    {
                        for (int i = 0; i < factors.Count; i++)
                        {
                            Vector3d normTween = (vectors[j + 1] - vectors[j]) * factors[i];
                            t_tween = vectors[j] + normTween;
                            tweens.Add(t_tween);
                        }
                    }
                }

                else
                {
                    // The list is seeded with 0, the curve start, followed by the parameter of
                    // each interior point. The first and last points are the curve ends and are
                    // not added. Splitting is meant to leave one piece per neighbouring pair, so
                    // that subCurve[j] runs from point j to point j+1.
                    List<double> curveParam = new List<double>(new double[] { 0 });

                    for (int i = 1; i < vectors.Count - 1; i++)
                    {
                        double param = 0;
                        // Each interior point lies on the interpolated curve, so the closest-point
                        // parameter is where the curve passes through it.
                        curve.ClosestPoint(cPoints[i], out param);
                        curveParam.Add(param);
                    }

                    Curve[] subCurve = curve.Split(curveParam);

                    for (int j = 0; j < vectors.Count - 1; j++)
                    {
                        for (int i = 0; i < factors.Count; i++)
                        {
                            // Resetting the piece's domain lets the factor be read directly as a
                            // parameter. Repeating it for every factor leaves the same domain.
                            subCurve[j].Domain = iVal;
                            if (weighted)
                            {
                                // Weighted sampling evaluates by parameter, so spacing follows the
                                // curve's parameterization rather than its length, and the factor
                                // is not clamped.
                                tween_p = subCurve[j].PointAt(factors[i]);
                            }

                            else if (!weighted)
                            {
                                // The clamp writes back into the factors list, so later segments
                                // see the clamped value. That gives the same result as clamping
                                // again, for example -0.2 becomes 0 and 1.3 becomes 1.
                                if (factors[i] < 0)
                                {
                                    factors[i] = 0;
                                }

                                else if (factors[i] > 1)
                                {
                                    factors[i] = 1;
                                }
                                // The factor is taken as a fraction of the piece's arc length, so
                                // 0.5 is halfway along the piece by length.
                                tween_p = subCurve[j].PointAtNormalizedLength(factors[i]);
                            }
                            // The sampled point is turned back into a vector with the same
                            // coordinates.
                            t_tween = new Vector3d(tween_p);
                            tweens.Add(t_tween);
                        }
                    }
                }

                DA.SetDataList(0, tweens);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnConVecsIcon; }
        }

        /// <summary>
        /// Secondary exposure puts the component in the second group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Grasshopper uses this GUID to match the component in saved definitions, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{251db6dd-2e9d-4219-ad76-841f4557ebcf}"); }
        }
    }
}
