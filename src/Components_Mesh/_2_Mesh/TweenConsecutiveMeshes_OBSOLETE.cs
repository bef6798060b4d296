/*
 * Turns an ordered list of meshes that share vertex order into in-between meshes for every
 * consecutive pair, producing one mesh per factor for each pair. Each tween vertex is either a
 * straight-line blend of the same vertex in the two neighbouring meshes, or a point on a cubic
 * curve interpolated through that vertex's positions in all meshes and cut into one span per pair.
 * The tween reuses the faces of the first mesh of its pair, so vertex k must stand for the same
 * point in every mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

//Tween through a set of meshes, each mesh must have the same face topology as the others.

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenConsecutiveMeshes_OBSOLETE : GH_Component
    {
        public TweenConsecutiveMeshes_OBSOLETE()
            : base("Tween Consecutive Meshes", "TwnConMshs",
                "Tween consecutively between a set of meshes, meshes must have the same topology.",
                "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween between", GH_ParamAccess.list);
            // Factors are not clamped; on the straight-line path a factor of 1.5 places each
            // vertex half a step beyond the second mesh of the pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at M, 1.0 = Mesh at M +1)", GH_ParamAccess.list, 0.5);
            // A value of 0 gives straight-line tweens, and so does any value when fewer than three
            // meshes are given; values 1 to 3 choose the knot style of the interpolating curve.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween meshes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var meshes = new List<Mesh>();
            DA.GetDataList(0, meshes);
            var factor = new List<double>();
            DA.GetDataList(1, factor);
            var interType = 0;
            DA.GetData(2, ref interType);

            // Only vertex counts are compared, not faces; the loops below read vertex k of every
            // mesh up to the first mesh's count, which relies on equal counts.
            if (meshes.Any(m => m.Vertices.Count != meshes[0].Vertices.Count))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Meshes requires meshes to have the same topology.");
                return;
            }
            // One mesh has no pair to tween; an empty list passes both checks and simply yields an
            // empty output.
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Meshes requires atleast two meshes. Tweens will be null in lists containing only one mesh.");
                return;
            }
            // Falling back to 0 also keeps the index interType - 1 used further down within the
            // three knot styles.
            if (interType < 0 || interType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interType = 0;
            }

            var resultMeshes = new List<Mesh>();
            // Output is pair-major: with 3 meshes and factors {0.25, 0.75}, the list holds pair 0
            // at 0.25, pair 0 at 0.75, pair 1 at 0.25, then pair 1 at 0.75.
            for (int i = 0; i < meshes.Count - 1; i++)
            {
                for (int j = 0; j < factor.Count; j++)
                {
                    Point3d[] tweenVerts = new Point3d[meshes[0].Vertices.Count];

                    // Two meshes always take this path, whatever the interpolation type.
                    if (interType == 0 || meshes.Count < 3)
                    {
                        Point3d[] verticesA = meshes[i].Vertices.ToPoint3dArray();
                        Point3d[] verticesB = meshes[i + 1].Vertices.ToPoint3dArray();
                        for (int k = 0; k < verticesA.Length; k++)
                        {
                            // Example: a vertex at (0,0,0) in mesh i and (2,0,0) in mesh i+1 with
                            // factor 0.25 gives (0.5,0,0).
                            Vector3d vTween = (verticesB[k] - verticesA[k]) * factor[j];
                            tweenVerts[k] = verticesA[k] + vTween;
                        }
                    }
                    else
                    {
                        var knotStyle = new List<CurveKnotStyle>();
                        // 1 = Chord
                        CurveKnotStyle k1 = CurveKnotStyle.Chord;
                        // 2 = SquareRoot
                        CurveKnotStyle k2 = CurveKnotStyle.ChordSquareRoot;
                        // 0 = Uniform
                        CurveKnotStyle k0 = CurveKnotStyle.Uniform;
                        // Read through interType - 1, so 1 picks Chord, 2 ChordSquareRoot and 3
                        // Uniform; a value of 0 never reaches this branch.
                        knotStyle.Add(k1);
                        knotStyle.Add(k2);
                        knotStyle.Add(k0);

                        // Because this loop sits inside both outer loops, every vertex's curve is
                        // rebuilt for each pair and each factor.
                        for (int k = 0; k < meshes[0].Vertices.Count; k++)
                        {
                            var verticesA = new List<Point3d>();
                            for (int l = 0; l < meshes.Count; l++)
                            {
                                Point3d t = meshes[l].Vertices[k];
                                verticesA.Add(t);
                            }
                            // A degree-3 curve through vertex k's position in every mesh, so the
                            // path between meshes i and i+1 also follows the positions in the
                            // other meshes.
                            var tween = Curve.CreateInterpolatedCurve(verticesA, 3, knotStyle[interType - 1]);

                            var splitParameters = new List<double>();
                            // Splitting at the closest points to the interior positions yields one
                            // piece per consecutive pair: 4 meshes give two split parameters and
                            // three pieces, and piece i runs from mesh i to mesh i+1.
                            for (int l = 1; l < verticesA.Count - 1; l++)
                            {
                                double t = 0;
                                tween?.ClosestPoint(verticesA[l], out t);
                                splitParameters.Add(t);
                            }
                            Curve[] crvs = tween?.Split(splitParameters);
                            // No curve (a vertex that never moves) or fewer spans (a vertex
                            // repeated in consecutive meshes) leaves this vertex on a straight line.
                            if (crvs == null || crvs.Length != verticesA.Count - 1)
                            {
                                tweenVerts[k] = verticesA[i] + (verticesA[i + 1] - verticesA[i]) * factor[j];
                                continue;
                            }
                            var iVal = new Interval(0.0, 1.0);
                            // After the domain is set to 0..1, the factor is read as a fraction of
                            // the piece's arc length, so 0.5 lands halfway along the curve between
                            // the two meshes.
                            crvs[i].Domain = iVal;
                            tweenVerts[k] = crvs[i].PointAtNormalizedLength(factor[j]);
                        }
                    }

                    var tweenMesh = new Mesh();
                    tweenMesh.Vertices.AddVertices(tweenVerts);
                    // The vertex array keeps the input vertex order, so face indices copied from
                    // mesh i stay valid.
                    tweenMesh.Faces.AddFaces(meshes[i].Faces.ToArray());
                    tweenMesh.Normals.ComputeNormals();
                    tweenMesh.FaceNormals.ComputeFaceNormals();
                    tweenMesh.Compact();

                    resultMeshes.Add(tweenMesh);
                }
            }
            DA.SetDataList(0, resultMeshes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConMshsIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this Guid, so it must stay unchanged.
            get { return new Guid("b1aed7e3-338e-4006-b412-71da29b5966d"); }
        }
    }
}
