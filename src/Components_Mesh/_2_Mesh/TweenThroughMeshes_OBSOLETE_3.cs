/*
 * Produces one tween mesh per factor along an ordered list of meshes with matching vertex order,
 * where a factor's whole part picks a consecutive pair and its fractional part the position
 * between them. When Normalized is set, factors are first rescaled from 0..1 to the index range.
 * They are then clamped and split into parallel floor and remainder lists. The straight-line
 * branch blends vertices between the pair, while the spline branch builds one cubic curve per
 * vertex through all meshes, splits each into one span per pair, keeps the spans in a flat list
 * and samples the chosen span for every factor. Remainders very close to 0 or 1 return an input
 * mesh itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

//Tween through a set of meshes, each mesh must have the same face topology as the others.

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenThroughMeshes_OBSOLETE_3 : GH_Component
    {
        public TweenThroughMeshes_OBSOLETE_3()
            : base("Tween Through Meshes", "TwnThruMshs",
                "Tween through a set of meshes, meshes must have the same topology.",
                "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at index 0, Index number of last mesh = Mesh at last index), unless Normalized is true" + Environment.NewLine
                + Environment.NewLine + "The tween factor range from one mesh to the next mesh in the list is:" + Environment.NewLine + "Index number of a mesh = the mesh at that index, Index number of the next mesh = the next mesh in the list, factors between the mesh index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine
                + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween mesh halfway between the mesh at index 2 and the mesh at index 3.", GH_ParamAccess.list, 0.5);
            // When true, 0 means the first mesh and 1 the last, whatever the number of meshes.
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Mesh at M start, Factor 1.0 = Mesh at M end)", GH_ParamAccess.item, false);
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
            bool normalizedCheck = false;
            DA.GetData(2, ref normalizedCheck);
            var interType = 0;
            DA.GetData(3, ref interType);

            var vertexCountTotal = 0.0;
            for (int i = 0; i < meshes.Count; i++)
            {
                vertexCountTotal += meshes[i].Vertices.Count;
            }
            // Vertex counts are compared through their mean against the first mesh; the total is a
            // double so a fractional mean is not truncated by the division.
            if ((vertexCountTotal / meshes.Count) != meshes[0].Vertices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires meshes to have the same topology.");
                return;
            }
            // Two meshes is the minimum, since each factor reads the meshes at floor and floor +
            // 1.
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires atleast two meshes. Tweens will be null in lists containing only one mesh.");
                return;
            }
            // Resetting to 0 keeps interType - 1 a valid index into the knot style list.
            if (interType < 0 || interType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interType = 0;
            }
            if (normalizedCheck)
            {
                var iValOld = new Interval(0.0, 1.0);
                var iValNew = new Interval(0.0, meshes.Count - 1);
                for (int i = 0; i < factors.Count; i++)
                {
                    // Rescaling maps 0..1 onto 0..Count - 1, i.e. the factor times Count - 1: with
                    // 5 meshes, 0.5 becomes 2.0 and 1.0 becomes 4.0. It rewrites the list in place
                    // before the floor and remainder split below, which relies on it; values
                    // outside 0..1 map outside the range and are clamped there.
                    factors[i] = iValNew.ParameterAt(iValOld.NormalizedParameterAt(factors[i]));
                }
            }

            var resultMeshes = new List<Mesh>();
            var factorFloorList = new List<int>();
            var factorRemainderList = new List<double>();
            // With 4 meshes, 2.5 gives floor 2 and remainder 0.5, any value at or below 0 gives
            // the first mesh, and any value at or above 3 gives floor 2 with remainder 1, the last
            // mesh.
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
                    // Clamping to the last pair keeps floor + 1 a valid mesh index.
                    factorFloor = meshes.Count - 2;
                    factorRemainder = 1.0;
                }
                else
                {
                    factorFloor = (int)Math.Floor(factors[i]);
                    // Only positive values below Count - 1 get here, so % 1 is the plain fraction,
                    // e.g. 1.75 % 1 = 0.75.
                    factorRemainder = factors[i] % 1;
                }
                factorFloorList.Add(factorFloor);
                factorRemainderList.Add(factorRemainder);
            }

            // Two meshes always use the straight-line blend.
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
                    // For a near-whole remainder the input mesh at floor or floor + 1 is returned
                    // in place of the blend, and the normal and compact calls then act on that
                    // input mesh.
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
                // Read through interType - 1: 1 picks Chord, 2 ChordSquareRoot and 3 Uniform; 0
                // never gets here.
                knotStyle.Add(k1);
                knotStyle.Add(k2);
                knotStyle.Add(k0);

                // One curve per vertex, built once and reused by every factor; null results are
                // kept so index k stays aligned with vertex k.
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

                // Flat layout with Count - 1 spans per vertex: span s of vertex k sits at k *
                // (Count - 1) + s.
                var resultCurves = new List<Curve>();
                for (int q = 0; q < meshes[0].Vertices.Count; q++)
                {
                    if (tweenList[q] == null)
                    {
                        // A null array of Count - 1 entries keeps the stride when no curve was
                        // made.
                        resultCurves.AddRange(new Curve[meshes.Count - 1]);
                        continue;
                    }
                    var splitParameters = new List<double>();
                    // Interior meshes 1 to Count - 2 give the split parameters, so an intact split
                    // has exactly Count - 1 spans.
                    for (int l = 1; l < meshes.Count - 1; l++)
                    {
                        double t = 0;
                        tweenList[q].ClosestPoint(meshes[l].Vertices[q], out t);
                        splitParameters.Add(t);
                    }
                    Curve[] crvs = tweenList[q].Split(splitParameters);
                    // Any other outcome is replaced by Count - 1 nulls so later index arithmetic
                    // still lines up.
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
                        var iVal = new Interval(0.0, 1.0);
                        // Example: with 4 meshes, vertex 5 and floor 2 read slot 17; a null there
                        // gives a straight blend between the pair.
                        if (resultCurves[k * (meshes.Count - 1) + factorFloorList[q]] == null)
                        {
                            Point3d a = meshes[factorFloorList[q]].Vertices[k];
                            tweenVerts[k] = a + (meshes[factorFloorList[q] + 1].Vertices[k] - a) * factorRemainderList[q];
                            continue;
                        }
                        // With the domain set to 0..1, the remainder is taken as a fraction of the
                        // span's arc length.
                        resultCurves[k * (meshes.Count - 1) + factorFloorList[q]].Domain = iVal;
                        tweenVerts[k] = resultCurves[k * (meshes.Count - 1) + factorFloorList[q]].PointAtNormalizedLength(factorRemainderList[q]);
                    }
                    // This shortcut discards the sampled vertices for remainders below 0.0001 or
                    // above 0.9999.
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
            get { return new Guid("97f49794-ea5f-42be-9497-7547b58b5876"); }
        }
    }
}
