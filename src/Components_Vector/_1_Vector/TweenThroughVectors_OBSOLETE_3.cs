/*
 * Grasshopper component that returns one vector per factor on a path through an ordered list of
 * vectors. The vectors are used as points. Each factor is either a position across the whole list,
 * or a 0-to-1 fraction when Normalized is set, in which case it is first rescaled to the list's
 * range. Every factor is then split into a segment index and a fraction. These drive either
 * straight-line blending between neighbouring vectors, or arc-length sampling on pieces of a cubic
 * interpolated curve, split at the interior vectors. Outputs follow the factor order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Vector._1_Vector
{
    public class TweenThroughVectors_OBSOLETE_3 : GH_Component
    {
        public TweenThroughVectors_OBSOLETE_3()
            : base("Tween Through Vectors", "TwnThruVecs", "Tween through a set of vectors.", "Braravel", "Vector")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Set of vectors to tween through", GH_ParamAccess.list);
            // Default 0.5 is halfway between vector 0 and vector 1, or halfway along the whole
            // list when Normalized is set.
            pManager.AddNumberParameter("Factor", "F",
                "Tween factor (0.0 = Vector at index 0, Index number of last vector = Vector at last index), unless Normalized is true" + Environment.NewLine + Environment.NewLine +
                                                            "The tween factor range from one vector to the next vector in the list is:" + Environment.NewLine +
                                                            "Index number of a vector = the vector at that index, " +
                                                            "Index number of the next vector = the next vector in the list, " +
                                                            "factors between the vector index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                                                            "For instance:" + Environment.NewLine +
                                                            "A tween factor of 2.5 will result in a tween vector halfway between the vector " +
                                                            "at index 2 and the vector at index 3."
                , GH_ParamAccess.list, 0.5);
            // Normalized changes only how factors are read: 0 maps to the first vector and 1 to
            // the last.
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Vector at V start, Factor 1.0 = Vector at V end)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine +
                                                                    "1 = Chord" + Environment.NewLine +
                                                                    "2 = Square Root" + Environment.NewLine +
                                                                    "3 = Uniform", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Tween", "T", "Resulting tween vector", GH_ParamAccess.list);
        }
        /// <summary>
        /// Inputs are read by position 0 to 3, matching the registration order above.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Vector3d> vectors = new List<Vector3d>();
            DA.GetDataList(0, vectors);
            List<double> factor_in = new List<double>();
            DA.GetDataList(1, factor_in);
            bool normalized = false;
            DA.GetData(2, ref normalized);
            int interpType = 0;
            DA.GetData(3, ref interpType);

            List<Vector3d?> tweens = new List<Vector3d?>();

            // A single vector raises a warning and no output is assigned.
            if (vectors.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Vectors requires atleast two vectors. Tweens will be null in lists containing only one vector.");
            }

            else
            {
                // An invalid type is reported and replaced by 0, so straight-line blending is
                // used.
                if (interpType < 0 || interpType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpType = 0;
                }

                // With inMin 0, inMax 1 and outMin 0 this is factor times (Count-1). With 5
                // vectors, 0.625 becomes 2.5, which is halfway along segment 2, and 1 becomes 4,
                // the last vector. The rescaled value overwrites the entry in factor_in.
                if (normalized)
                {
                    double inMin = 0;
                    double inMax = 1;
                    double outMin = 0;
                    double outMax = vectors.Count - 1;

                    for (int i = 0; i < factor_in.Count; i++)
                    {
                        factor_in[i] = outMin + (factor_in[i] - inMin) * (outMax - outMin) / (inMax - inMin);
                    }
                }

                Vector3d tween = new Vector3d();
                // vectIndex[i] and factor[i] together describe factor_in[i]: the segment start
                // index and the fraction along that segment.
                List<int> vectIndex = new List<int>();
                List<double> factor = new List<double>();

                //setting up the list of nearest vector indexes and the tween factors
                for (int i = 0; i < factor_in.Count; i++)
                {
                    int a = 0;
                    double z = 0;

                    // Clamping keeps the index within 0 to Count-2. Values at or past the end
                    // select the last segment at fraction 1, which is the last vector.
                    if (factor_in[i] <= 0)
                    {
                        a = 0;
                        z = 0;
                    }

                    else if (factor_in[i] >= vectors.Count - 1)
                    {
                        a = vectors.Count - 2;
                        z = 1;
                    }

                    else
                    {
                        a = (int)Math.Floor(factor_in[i]);
                        // Only values strictly between 0 and Count-1 reach here, so % 1 is their
                        // positive fractional part.
                        z = factor_in[i] % 1;
                    }

                    vectIndex.Add(a);
                    factor.Add(z);
                }

                // Example: vectors (0,0,0) and (4,0,0) with rescaled factor 0.75 give (3,0,0). Two
                // vectors always use this branch, because there is no interior point to split at.
                if (interpType == 0 || vectors.Count < 3)
                {
                    for (int i = 0; i < factor_in.Count; i++)
                    {
                        Vector3d normTween = (vectors[vectIndex[i] + 1] - vectors[vectIndex[i]]) * factor[i];
                        tween = vectors[vectIndex[i]] + normTween;
                        tweens.Add(tween);
                    }
                }

                else
                {
                    List<Point3d> cPoints = new List<Point3d>();

                    for (int i = 0; i < vectors.Count; i++)
                    {
                        Point3d cPoint = new Point3d(vectors[i]);
                        cPoints.Add(cPoint);
                    }

                    //possible knot styles
                    List<CurveKnotStyle> knotStyle = new List<CurveKnotStyle>();
                    CurveKnotStyle knotsC = Rhino.Geometry.CurveKnotStyle.Chord;
                    CurveKnotStyle knotsS = Rhino.Geometry.CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle knotsU = Rhino.Geometry.CurveKnotStyle.Uniform;
                    knotStyle.Add(knotsC);
                    knotStyle.Add(knotsS);
                    knotStyle.Add(knotsU);

                    //curve through our control points
                    Curve curve = Rhino.Geometry.Curve.CreateInterpolatedCurve(cPoints, 3, knotStyle[interpType - 1]);
                    // Interior-point parameters split the curve so that piece k runs from point k
                    // to point k+1.
                    List<double> curveParam = new List<double>();

                    for (int i = 1; i < vectors.Count - 1; i++)
                    {
                        double param = 0;
                        curve.ClosestPoint(cPoints[i], out param);
                        curveParam.Add(param);
                    }

                    // The pieces are shared by every factor, and vectIndex picks one piece per
                    // factor.
                    Curve[] subCurve = curve.Split(curveParam);
                    for (int i = 0; i < factor_in.Count; i++)
                    {
                        Interval iVal = new Interval(0, 1);
                        // The selected piece is reparameterized to 0..1 before sampling, which can
                        // happen several times for the same piece.
                        subCurve[vectIndex[i]].Domain = iVal;

                        // The fraction is measured along arc length, not by curve parameter.
                        Point3d pointVal = subCurve[vectIndex[i]].PointAtNormalizedLength(factor[i]);
                        tween = new Vector3d(pointVal);
                        tweens.Add(tween);
                    }
                }

                // Outputs are in factor order, one per factor.
                DA.SetDataList(0, tweens);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnThruVecsIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps it off the toolbar while existing definitions still resolve
            // it.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // This GUID must stay unchanged so that saved definitions keep matching this
            // component.
            get { return new Guid("{a94b16a0-d9c1-41eb-98a2-7302371b84a8}"); }
        }
    }
}
