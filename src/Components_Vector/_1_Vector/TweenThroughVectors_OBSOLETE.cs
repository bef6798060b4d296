/*
 * Grasshopper component that returns a single vector on a path through an ordered list of vectors.
 * One factor locates it: its whole-number part picks the segment and its fraction gives the
 * position inside that segment. SolveInstance clamps the factor to the list's range. It then
 * either blends in a straight line between the two chosen vectors, or builds a cubic curve through
 * all of them, splits it at the interior vectors and samples the chosen piece by arc length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Vector._1_Vector
{
    public class TweenThroughVectors_OBSOLETE : GH_Component
    {
        public TweenThroughVectors_OBSOLETE()
            : base("Tween Through Vectors", "TwnThruVecs", "Tween through a set of vectors.", "Braravel", "Vector")
        {
        }

        /// <summary>
        /// SolveInstance reads these inputs by position 0 to 2, so the order here must match.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", "Set of vectors to tween through", GH_ParamAccess.list);
            // The default 0.5 gives the point halfway between vector 0 and vector 1.
            pManager.AddNumberParameter("Factor", "F",
                "Tween factor (0.0 = Vector at index 0, Index number of last vector = Vector at last index)" + Environment.NewLine + Environment.NewLine +
                                                            "The tween factor range from one vector to the next vector in the list is:" + Environment.NewLine +
                                                            "Index number of a vector = the vector at that index, " +
                                                            "Index number of the next vector = the next vector in the list, " +
                                                            "numbers between the vector index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                                                            "For instance:" + Environment.NewLine +
                                                            "A tween factor of 2.5 will result in a tween vector halfway between the vector " +
                                                            "at index 2 and the vector at index 3."
                , GH_ParamAccess.item, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine +
                                                                    "1 = Chord" + Environment.NewLine +
                                                                    "2 = Square Root" + Environment.NewLine +
                                                                    "3 = Uniform", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Item access: one factor in gives one vector out.
            pManager.AddVectorParameter("Tween", "T", "Resulting tween vector", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Vector3d> vectors = new List<Vector3d>();
            DA.GetDataList(0, vectors);
            double factor = 0;
            DA.GetData(1, ref factor);
            int interpType = 0;
            DA.GetData(2, ref interpType);

            // With exactly one vector only a warning is raised, and the output is left unset.
            if (vectors.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Vectors requires atleast two vectors. Tweens will be null in lists containing only one vector.");
            }

            else
            {
                // An out-of-range type is reported and replaced by 0, so straight-line blending is
                // used.
                if (interpType < 0 || interpType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpType = 0;
                }

                Vector3d tween = new Vector3d();

                int vectIndex = 0;
                double cFactor = 0;

                // Example with 5 vectors: 2.5 gives segment 2 at 0.5; 3.0 gives segment 3 at 0,
                // which is vector 3; 7 is at least 4, so segment 3 at 1, which is vector 4; -1
                // gives segment 0 at 0, which is vector 0.
                if (factor <= 0)
                {
                    vectIndex = 0;
                    cFactor = 0;
                }

                else if (factor >= vectors.Count - 1)
                {
                    vectIndex = vectors.Count - 2;
                    cFactor = 1;
                }

                else
                {
                    vectIndex = (int)Math.Floor(factor);
                    // The factor here is strictly between 0 and Count-1, so % 1 gives its positive
                    // fractional part.
                    cFactor = factor % 1;
                }

                // With two vectors there is no interior point to split at, so straight-line
                // blending is used whatever type was asked for.
                if (interpType == 0 || vectors.Count < 3)
                {
                    Vector3d normTween = (vectors[vectIndex + 1] - vectors[vectIndex]) * cFactor;
                    tween = vectors[vectIndex] + normTween;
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
                    // Interior points supply the split parameters, so that piece k runs from point
                    // k to point k+1 and vectIndex selects the right one.
                    List<double> curveParam = new List<double>();

                    for (int i = 1; i < vectors.Count - 1; i++)
                    {
                        double param = 0;
                        curve.ClosestPoint(cPoints[i], out param);
                        curveParam.Add(param);
                    }

                    Curve[] subCurve = curve.Split(curveParam);
                    Interval iVal = new Interval(0, 1);
                    // Only the chosen piece is reparameterized, because it is the only one
                    // sampled.
                    subCurve[vectIndex].Domain = iVal;

                    // The fraction is measured along the piece's arc length rather than by
                    // parameter.
                    Point3d pointVal = subCurve[vectIndex].PointAtNormalizedLength(cFactor);
                    tween = new Vector3d(pointVal);
                }

                DA.SetData(0, tween);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnThruVecsIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar, but saved definitions that use
            // it still load through its GUID.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{5f8a2219-1372-4ded-9265-e8d2cd64d863}"); }
        }
    }
}
