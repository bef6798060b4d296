/*
 * Grasshopper component that returns one mesh at a single position along an ordered mesh list,
 * where the factor counts in mesh indices: its whole part picks the pair and its fractional part
 * the place between them. SolveInstance checks the inputs and splits the factor. It then moves
 * each vertex either in a straight line or along a degree-3 curve fitted through that vertex's
 * positions in all meshes. Finally it rebuilds the mesh with the faces of the pair's first mesh.
 * Near-whole factors return an input mesh directly.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenThroughMeshes_OBSOLETE : GH_Component
    {
        public TweenThroughMeshes_OBSOLETE() : base("Tween Through Meshes", "TwnThruMshs", "Tween through a set of meshes, meshes must have the same topology.", "Braravel", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween through", GH_ParamAccess.list);
            // A single factor, read as a mesh index with a fraction, defaulting to 0.5: halfway
            // between meshes 0 and 1.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at index 0, Index number of last mesh = Mesh at last index)" + System.Environment.NewLine + System.Environment.NewLine + "The tween factor range from one mesh to the next mesh in the list is:" + System.Environment.NewLine + "Index number of a mesh = the mesh at that index, Index number of the next mesh = the next mesh in the list, numbers between the mesh index numbers will be the corresponding tweens." + System.Environment.NewLine + System.Environment.NewLine + "For instance:" + System.Environment.NewLine + "A tween factor of 2.5 will result in a tween mesh halfway between the mesh at index 2 and the mesh at index 3.", GH_ParamAccess.item, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + System.Environment.NewLine + "1 = Chord" + System.Environment.NewLine + "2 = Square Root" + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Get meshes from input
            List<Mesh> meshes = new List<Mesh>();
            DA.GetDataList(0, meshes);

            //Get tween factor
            double factor = 0;
            DA.GetData(1, ref factor);

            //Get interpolation value for the curve path
            int interpolation = 0;
            DA.GetData(2, ref interpolation);

            //Check if vertex counts is the same
            double vertexCounts = 0;
            for (int i = 0; i < meshes.Count; i++)
            {
                vertexCounts += meshes[i].Vertices.Count;
            }
            // Compares the mean vertex count with the first mesh's count, the same check as the
            // consecutive-mesh component.
            if (vertexCounts / meshes.Count != meshes[0].Vertices.Count)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires meshes to have the same topology.");
                return;
            }

            //Check if atleast 2 meshes
            if (meshes.Count == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires atleast two meshes. Tweens will be null in lists containing only one mesh.");
                return;
            }

            //Check if valid interpolation value has been entered
            if (interpolation < 0 || interpolation > 3)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolation = 0;
            }

            //Find tween range
            int meshIndex = 0;
            double remainingFactor = 0;
            // Factors at or below 0 give the first mesh. Factors at or beyond the last index use
            // the final pair with remainder 1. For example, 4 meshes and factor 7 give pair 2,
            // remainder 1, so the result is mesh 3.
            if (factor <= 0)
            {
                meshIndex = 0;
                remainingFactor = 0;
            }
            else if (factor >= meshes.Count - 1)
            {
                meshIndex = meshes.Count - 2;
                remainingFactor = 1;
            }
            else
            {
                // Floor picks the pair and % 1 keeps the fraction. For example, 2.5 gives meshes 2
                // and 3 with remainder 0.5, and 1.0 gives pair 1 with remainder 0.
                meshIndex = (int)System.Math.Floor(factor);
                remainingFactor = factor % 1;
            }

            //Tween
            Point3d[] tweenpts = new Point3d[meshes[0].Vertices.Count];
            // Fewer than three meshes give only one segment, so the straight line is used whatever
            // the interpolation type.
            if (interpolation == 0 || meshes.Count < 3)
            {
                //Tween between each vertex of two adjacent meshes
                Point3d[] pts1 = meshes[meshIndex].Vertices.ToPoint3dArray();
                Point3d[] pts2 = meshes[meshIndex + 1].Vertices.ToPoint3dArray();
                for (int i = 0; i < pts1.Length; i++)
                {
                    Vector3d vector = (pts2[i] - pts1[i]) * remainingFactor;
                    tweenpts[i] = pts1[i] + vector;
                }
            }
            else
            {
                //Tween along path of mesh vertices
                List<CurveKnotStyle> knots = new List<CurveKnotStyle>();
                // The value interpolation - 1 indexes this list; only values 1 to 3 reach this
                // branch after the range check.
                CurveKnotStyle chord = CurveKnotStyle.Chord;
                CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                knots.Add(chord);
                knots.Add(sqrt);
                knots.Add(uniform);
                for (int i = 0; i < meshes[0].Vertices.Count; i++)
                {
                    //Holds point location for each vertex through out the mesh set
                    List<Point3d> pts = new List<Point3d>();

                    //Get the respective mesh vertices
                    for (int j = 0; j < meshes.Count; j++)
                    {
                        Point3d pt = meshes[j].Vertices[i];
                        pts.Add(pt);
                    }

                    //Create tween path curve
                    Curve curve = Curve.CreateInterpolatedCurve(pts, 3, knots[interpolation - 1]);
                    // Degree is fixed at 3 here. If fitting fails, the vertex falls back to a
                    // straight-line move inside its pair.
                    if (curve == null)
                    {
                        tweenpts[i] = pts[meshIndex] + (pts[meshIndex + 1] - pts[meshIndex]) * remainingFactor;
                        continue;
                    }
                    // Only interior positions become cut points, so n positions should give n - 1
                    // pieces, with piece m joining meshes m and m + 1.
                    List<double> curveParams = new List<double>();
                    for (int j = 1; j < pts.Count - 1; j++)
                    {
                        double ptOutParam = 0.0;
                        curve.ClosestPoint(pts[j], out ptOutParam);
                        curveParams.Add(ptOutParam);
                    }

                    //Split curve at points
                    Curve[] splittedCurve = curve.Split(curveParams);
                    // Any other piece count would misalign pieces with pairs, so the straight line
                    // is used instead.
                    if (splittedCurve == null || splittedCurve.Length != pts.Count - 1)
                    {
                        tweenpts[i] = pts[meshIndex] + (pts[meshIndex + 1] - pts[meshIndex]) * remainingFactor;
                        continue;
                    }
                    Interval interval = new Interval(0, 1);
                    // The remainder is read as a fraction of the piece's arc length. For example,
                    // 0.5 is halfway along the curve between the two meshes' positions.
                    splittedCurve[meshIndex].Domain = interval;

                    //Tween point along tween path
                    tweenpts[i] = splittedCurve[meshIndex].PointAtNormalizedLength(remainingFactor);
                }
            }

            //Assemble tween mesh
            Mesh tweenMesh = new Mesh();
            //Only return original mesh if factor is near whole number to prevent crashing, can cause unexpected results
            if (remainingFactor < 0.0001)
            {
                // Near-whole remainders output the input mesh itself, not the computed points. For
                // example, factor 2.00005 gives mesh 2 and the tween points are discarded.
                tweenMesh = meshes[meshIndex];
            }
            else if (remainingFactor > 0.9999)
            {
                tweenMesh = meshes[meshIndex + 1];
            }
            else
            {
                // Vertices are added in input order, with faces copied from the pair's first mesh
                // by index.
                tweenMesh.Vertices.AddVertices(tweenpts);
                tweenMesh.Faces.AddFaces(meshes[meshIndex].Faces.ToArray());
            }

            //Final checks
            tweenMesh.Normals.ComputeNormals();
            // Normals are recomputed for the output mesh before it is tidied and returned.
            tweenMesh.FaceNormals.ComputeFaceNormals();
            tweenMesh.Compact();

            DA.SetData(0, tweenMesh);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfTwnThruMshsIcon;

        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// This Guid identifies the component in saved definitions, so it must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("d1a408d8-13f7-4fca-ac0e-a3644da11808");
    }
}
