/*
 * Produces one tween mesh per factor by walking along an ordered list of meshes with matching
 * vertex order: the factor's whole part picks the pair and its fractional part the position
 * between them. Factors are first clamped and split into parallel floor and remainder lists, which
 * both branches read by the same index. The straight-line branch blends each vertex between the
 * pair; the spline branch first builds, once, a cubic curve per vertex through all meshes, cuts it
 * into one span per pair, stores the spans in a flat list, then samples the chosen span for each
 * factor. Remainders very close to 0 or 1 return an input mesh instead of a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

//Tween through a set of meshes, each mesh must have the same face topology as the others.

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenThroughMeshes_OBSOLETE_2 : GH_Component
    {
        public TweenThroughMeshes_OBSOLETE_2()
            : base("Tween Through Meshes", "TwnThruMshs",
                "Tween through a set of meshes, meshes must have the same topology.",
                "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween through", GH_ParamAccess.list);
            // One value spans the whole list: with 4 meshes it runs from 0 to 3, and values
            // outside that range are clamped further down.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at index 0, Index number of last mesh = Mesh at last index)" + Environment.NewLine
                + Environment.NewLine + "The tween factor range from one mesh to the next mesh in the list is:" + Environment.NewLine + "Index number of a mesh = the mesh at that index, Index number of the next mesh = the next mesh in the list, numbers between the mesh index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine
                + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween mesh halfway between the mesh at index 2 and the mesh at index 3.", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var meshes = new List<Mesh>();
            DA.GetDataList(0, meshes);
            var factors = new List<double>();
            DA.GetDataList(1, factors);
            var interType = 0;
            DA.GetData(2, ref interType);

            // Vertex counts are checked through their mean: three meshes of 8 vertices give 24 / 3
            // = 8, matching the first mesh; the total is a double so a mean such as 17 / 2 = 8.5
            // is not truncated to 8.
            var vertexCountTotal = 0.0;
            for (int i = 0; i < meshes.Count; i++)
            {
                vertexCountTotal += meshes[i].Vertices.Count;
            }
            if ((vertexCountTotal / meshes.Count) != meshes[0].Vertices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires meshes to have the same topology.");
                return;
            }
            // At least two meshes are needed because every factor reads the mesh at floor and the
            // one at floor + 1.
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires atleast two meshes. Tweens will be null in lists containing only one mesh.");
                return;
            }
            // Falling back to 0 keeps interType - 1 a valid knot style index in the spline branch.
            if (interType < 0 || interType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interType = 0;
            }

            var resultMeshes = new List<Mesh>();
            var factorFloorList = new List<int>();
            var factorRemainderList = new List<double>();
            // Each factor becomes a pair index and a 0..1 position. With 4 meshes, 2.5 gives floor
            // 2 and remainder 0.5; -1 gives floor 0 and remainder 0, the first mesh; 7 gives floor
            // 2 and remainder 1, the last mesh.
            for (int i = 0; i < factors.Count; i++)
            {
                var factorFloor = 0;
                var factorRemainder = 0.0;
                if (factors[i] <= 0.0)
                {
                    factorFloor = 0;
                    factorRemainder = 0.0;
                }
                else if (factors[i] >= meshes.Count - 1)
                {
                    // The last pair is used instead of floor Count - 1 so that floor + 1 still
                    // names a mesh; an exact 3.0 with 4 meshes also lands here.
                    factorFloor = meshes.Count - 2;
                    factorRemainder = 1.0;
                }
                else
                {
                    factorFloor = (int)Math.Floor(factors[i]);
                    // Only positive values below Count - 1 reach here, so % 1 gives the plain
                    // fraction, e.g. 2.5 % 1 = 0.5.
                    factorRemainder = factors[i] % 1;
                }
                factorFloorList.Add(factorFloor);
                factorRemainderList.Add(factorRemainder);
            }

            // Two meshes always take the straight-line path, whatever the interpolation type.
            if (interType == 0 || meshes.Count < 3)
            {
                for (int q = 0; q < factors.Count; q++)
                {
                    var tweenMesh = new Mesh();
                    Point3d[] tweenVerts = new Point3d[meshes[0].Vertices.Count];
                    Point3d[] verticesA = meshes[factorFloorList[q]].Vertices.ToPoint3dArray();
                    Point3d[] verticesB = meshes[factorFloorList[q] + 1].Vertices.ToPoint3dArray();
                    for (int k = 0; k < verticesA.Length; k++)
                    {
                        Vector3d vTween = (verticesB[k] - verticesA[k]) * factorRemainderList[q];
                        tweenVerts[k] = verticesA[k] + vTween;
                    }
                    // A near-whole remainder outputs the input mesh at floor or floor + 1 itself
                    // in place of the computed vertices, and the normal and compact calls below
                    // then run on that input mesh.
                    if (factorRemainderList[q] < 0.0001)
                    {
                        tweenMesh = meshes[factorFloorList[q]];
                    }
                    else if (factorRemainderList[q] > 0.9999)
                    {
                        tweenMesh = meshes[factorFloorList[q] + 1];
                    }
                    else
                    {
                        tweenMesh.Vertices.AddVertices(tweenVerts);
                        tweenMesh.Faces.AddFaces(meshes[factorFloorList[q]].Faces.ToArray());
                    }
                    tweenMesh.Normals.ComputeNormals();
                    tweenMesh.FaceNormals.ComputeFaceNormals();
                    tweenMesh.Compact();

                    resultMeshes.Add(tweenMesh);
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
                // Read through interType - 1, so 1 picks Chord, 2 ChordSquareRoot and 3 Uniform; 0
                // never reaches this branch.
                knotStyle.Add(k1);
                knotStyle.Add(k2);
                knotStyle.Add(k0);

                // One cubic curve per vertex through its position in every mesh, built once and
                // shared by all factors; a null result is still added so index k keeps matching
                // vertex k.
                var tweenList = new List<Curve>();
                for (int k = 0; k < meshes[0].Vertices.Count; k++)
                {
                    var verticesA = new List<Point3d>();
                    for (int l = 0; l < meshes.Count; l++)
                    {
                        Point3d t = meshes[l].Vertices[k];
                        verticesA.Add(t);
                    }
                    var tween = Curve.CreateInterpolatedCurve(verticesA, 3, knotStyle[interType - 1]);
                    tweenList.Add(tween);
                }

                // Flat list with Count - 1 slots per vertex: span s of vertex k sits at k * (Count
                // - 1) + s, so with 4 meshes span 2 of vertex 5 is at 17.
                var resultCurves = new List<Curve>();
                for (int q = 0; q < meshes[0].Vertices.Count; q++)
                {
                    // A missing curve still fills its Count - 1 slots with null so the stride of
                    // the flat list stays intact.
                    if (tweenList[q] == null)
                    {
                        for (int l = 0; l < meshes.Count - 1; l++)
                        {
                            resultCurves.Add(null);
                        }
                        continue;
                    }
                    var splitParameters = new List<double>();
                    // The positions in meshes 1 to Count - 2 supply the split points, giving Count
                    // - 1 spans in mesh order.
                    for (int l = 1; l < meshes.Count - 1; l++)
                    {
                        double t = 0;
                        tweenList[q].ClosestPoint(meshes[l].Vertices[q], out t);
                        splitParameters.Add(t);
                    }
                    Curve[] crvs = tweenList[q].Split(splitParameters);
                    // A failed split, or a span count other than Count - 1, is replaced by that
                    // many nulls to keep the stride; those vertices get a straight blend when
                    // sampled.
                    if (crvs == null || crvs.Length != meshes.Count - 1)
                    {
                        crvs = new Curve[meshes.Count - 1];
                    }
                    resultCurves.AddRange(crvs);
                }

                for (int q = 0; q < factors.Count; q++)
                {
                    var tweenMesh = new Mesh();
                    Point3d[] tweenVerts = new Point3d[meshes[0].Vertices.Count];
                    for (int k = 0; k < meshes[0].Vertices.Count; k++)
                    {
                        // A null span means this vertex is blended on a straight line between the
                        // pair, as in the linear branch.
                        if (resultCurves[k * (meshes.Count - 1) + factorFloorList[q]] == null)
                        {
                            Point3d a = meshes[factorFloorList[q]].Vertices[k];
                            Point3d b = meshes[factorFloorList[q] + 1].Vertices[k];
                            tweenVerts[k] = a + (b - a) * factorRemainderList[q];
                            continue;
                        }
                        var iVal = new Interval(0.0, 1.0);
                        // With the domain set to 0..1, the remainder is read as a fraction of the
                        // span's arc length.
                        resultCurves[k * (meshes.Count - 1) + factorFloorList[q]].Domain = iVal;
                        tweenVerts[k] = resultCurves[k * (meshes.Count - 1) + factorFloorList[q]].PointAtNormalizedLength(factorRemainderList[q]);
                    }
                    // The same near-whole shortcut as the linear branch, which discards the curve
                    // samples just computed.
                    if (factorRemainderList[q] < 0.0001)
                    {
                        tweenMesh = meshes[factorFloorList[q]];
                    }
                    else if (factorRemainderList[q] > 0.9999)
                    {
                        tweenMesh = meshes[factorFloorList[q] + 1];
                    }
                    else
                    {
                        tweenMesh.Vertices.AddVertices(tweenVerts);
                        tweenMesh.Faces.AddFaces(meshes[factorFloorList[q]].Faces.ToArray());
                    }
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
                return Properties.Resources.PfTwnThruMshsIcon;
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
            get { return new Guid("ff858bb6-0b02-43ce-b5e5-5da0fa14f6ef"); }
        }
    }
}
