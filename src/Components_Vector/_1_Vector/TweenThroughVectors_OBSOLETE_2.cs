/*
 * Grasshopper component that takes an ordered list of vectors and a list of factors, and returns
 * one vector on the path through them for each factor. The vectors are used as points. For each
 * factor, the whole-number part picks a segment and the fraction gives the position inside it. All
 * factors are first turned into two parallel lists of segment index and fraction. These are then
 * used either for straight-line blending or for sampling by arc length on pieces of a cubic
 * interpolated curve, split at the interior vectors. Output order follows the factor order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Vector._1_Vector
{
    public class TweenThroughVectors_OBSOLETE_2 : GH_Component
    {
        public TweenThroughVectors_OBSOLETE_2()
            : base("Tween Through Vectors", "TwnThruVecs", "Tween through a set of vectors.", "Braravel", "Vector")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Set of vectors to tween through", GH_ParamAccess.list);
            // List access: every factor produces its own output vector.
            pManager.AddNumberParameter("Factor", "F",
                "Tween factor (0.0 = Vector at index 0, Index number of last vector = Vector at last index)" + Environment.NewLine + Environment.NewLine +
                                                            "The tween factor range from one vector to the next vector in the list is:" + Environment.NewLine +
                                                            "Index number of a vector = the vector at that index, " +
                                                            "Index number of the next vector = the next vector in the list, " +
                                                            "numbers between the vector index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                                                            "For instance:" + Environment.NewLine +
                                                            "A tween factor of 2.5 will result in a tween vector halfway between the vector " +
                                                            "at index 2 and the vector at index 3."
                , GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine +
                                                                    "1 = Chord" + Environment.NewLine +
                                                                    "2 = Square Root" + Environment.NewLine +
                                                                    "3 = Uniform", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // One output vector per input factor, in the same order.
            pManager.AddVectorParameter("Tween", "T", "Resulting tween vector", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Vector3d> vectors = new List<Vector3d>();
            DA.GetDataList(0, vectors);
            List<double> factor = new List<double>();
            DA.GetDataList(1, factor);
            int interpType = 0;
            DA.GetData(2, ref interpType);

            List<Vector3d?> tweens = new List<Vector3d?>();

            // With exactly one vector only a warning is raised, and no output is assigned.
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

                Vector3d tween = new Vector3d();

                // vectIndex[i] and cFactor[i] belong together and both describe factor[i], so the
                // two lists always have the same length as factor.
                List<int> vectIndex = new List<int>();
                List<double> cFactor = new List<double>();

                //setting up the list of nearest vector indexes and the tween factors
                for (int i = 0; i < factor.Count; i++)
                {
                    int a = 0;
                    double z = 0;

                    // Example with 4 vectors: 1.25 gives segment 1 at 0.25; 3 or more gives
                    // segment 2 at 1, which is the last vector; 0 or less gives segment 0 at 0.
                    if (factor[i] <= 0)
                    {
                        a = 0;
                        z = 0;
                    }

                    else if (factor[i] >= vectors.Count - 1)
                    {
                        a = vectors.Count - 2;
                        z = 1;
                    }

                    else
                    {
                        a = (int)Math.Floor(factor[i]);
                        // Values reaching here are strictly positive, so % 1 yields the fractional
                        // part.
                        z = factor[i] % 1;
                    }

                    vectIndex.Add(a);
                    cFactor.Add(z);
                }

                // Example: vectors (0,0,0), (10,0,0), (10,10,0) and factor 1.5 give segment 1 at
                // 0.5, which is (10,5,0). With only two vectors this route is taken for every
                // type, because there is no interior point to split at.
                if (interpType == 0 || vectors.Count < 3)
                {
                    for (int i = 0; i < factor.Count; i++)
                    {
                        Vector3d normTween = (vectors[vectIndex[i] + 1] - vectors[vectIndex[i]]) * cFactor[i];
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
                    // Interior points become the split parameters, so piece k covers point k to
                    // point k+1.
                    List<double> curveParam = new List<double>();

                    for (int i = 1; i < vectors.Count - 1; i++)
                    {
                        double param = 0;
                        curve.ClosestPoint(cPoints[i], out param);
                        curveParam.Add(param);
                    }

                    // The pieces are shared by every factor. Several factors can select the same
                    // piece and reset its domain again.
                    Curve[] subCurve = curve.Split(curveParam);
                    for (int i = 0; i < factor.Count; i++)
                    {
                        Interval iVal = new Interval(0, 1);
                        subCurve[vectIndex[i]].Domain = iVal;

                        // The fraction is taken along arc length, so equal fractions give equal
                        // distances within a piece.
                        Point3d pointVal = subCurve[vectIndex[i]].PointAtNormalizedLength(cFactor[i]);
                        tween = new Vector3d(pointVal);
                        tweens.Add(tween);
                    }
                }

                // The list is passed in factor order, so output i matches input factor i.
                DA.SetDataList(0, tweens);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnThruVecsIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden from the toolbar; the GUID below still lets saved definitions find it.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{0bc8529a-18c3-42d3-a058-c394cf9e2b49}"); }
        }
    }
}
