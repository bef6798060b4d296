/*
 * Builds meshes tweened along a whole ordered list of meshes that share vertex order, producing
 * one output mesh per factor. SolveInstance validates the inputs as the consecutive variant does,
 * then builds one path per vertex index through that vertex's position in every mesh. Without
 * Equalized, each factor is mapped to a pair index and a local 0..1 value. The vertex is then
 * blended in a straight line between that pair, or read from that pair's trimmed piece of the
 * path. With Equalized, the factor is read along the whole path at once. Results reuse an input
 * mesh's faces, or are the input mesh itself when the factor lands exactly on one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenThroughMeshes_OBSOLETE_4 : GH_Component
    {
        public TweenThroughMeshes_OBSOLETE_4()
            : base("Tween Through Meshes", "TwnThruMshs", "Tween through a set of meshes, meshes must have the same topology.", "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween through", GH_ParamAccess.list);

            // The default of 0.5 is normalized, so with 5 meshes it is stretched to 2.0 and lands
            // on the mesh at index 2.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at M start, 1.0 = Mesh at M end), unless Normalized is False", GH_ParamAccess.list, 0.5);

            // True treats factors as 0..1 across the whole list; false treats them as mesh-index
            // units. Both modes convert to whichever scale the chosen branch needs.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Mesh at index 0, Index number of last mesh = Mesh at last index)" + Environment.NewLine + Environment.NewLine +
                "The tween factor range from one mesh to the next mesh in the list is:" + Environment.NewLine +
                "Index number of a mesh = the mesh at that index, Index number of the next mesh = the next mesh in the list, factors between the mesh index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                "For instance:" + Environment.NewLine +
                "A tween factor of 2.5 will result in a tween mesh halfway between the mesh at index 2 and the mesh at index 3.", GH_ParamAccess.item, true);
            // When true, the factor is not snapped to the input meshes: the paths through them are
            // read as single curves.
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input mesh set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input mesh set and the tween path curvature", GH_ParamAccess.item, false);

            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0 );
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> meshes = new List<Mesh>();
            DA.GetDataList(0, meshes);

            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);

            bool normalized = false;
            DA.GetData(2, ref normalized);

            bool equalized = false;
            DA.GetData(3, ref equalized);

            bool weighted = false;
            DA.GetData(4, ref weighted);

            int degree = 0;
            DA.GetData(5, ref degree);

            int type = 0;
            DA.GetData(6, ref type);

            List<Mesh> tweenList = new List<Mesh>();
            

            // The total is a double so the average keeps its fraction; counts 4, 4 and 5 average
            // to 4.33, which is not 4, and the error is raised.
            double vertexCountTotal = 0;

            for (int i = 0; i < meshes.Count; i++)
            {
                vertexCountTotal = vertexCountTotal + meshes[i].Vertices.Count;
            }

            
            if ((vertexCountTotal / meshes.Count) != meshes[0].Vertices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires meshes to have the same topology.");
            }
            else
            {
                if (meshes.Count == 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires atleast two meshes. Tweens will be null in lists containing only one mesh.");
                }
                else
                {
                    if ((type < 0) || (type > 3))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                        type = 0;
                    }

                    // The absolute value is taken first, then an even value is raised by one: −4
                    // becomes 5, 0 becomes 1, and 5 stays 5.
                    degree = Math.Abs(degree);
                    if ((degree <= 0) || (degree % 2 == 0))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                        degree = degree + 1;
                    }

                    // The warning is skipped when Equalized is set, because equalized mode never
                    // takes the straight-line branch that ignores weighting.
                    if ((!(type != 0 && meshes.Count >= 3) || degree == 1) && weighted && !equalized)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                    }
                    

                    Interval domain = new Interval(0.0, 1.0);
                    Rhino.Geometry.NurbsCurve tweenPath = null;
                    
                    // The list holds one path per vertex index, in vertex order, each
                    // reparameterized to 0..1. Both the trimmed-piece branch and the equalized
                    // branch index it by vertex.
                    List<Rhino.Geometry.NurbsCurve> pointPaths = new List<Rhino.Geometry.NurbsCurve>();
                    
                    Rhino.Geometry.CurveKnotStyle uniform = Rhino.Geometry.CurveKnotStyle.Uniform;
                    Rhino.Geometry.CurveKnotStyle chord = Rhino.Geometry.CurveKnotStyle.Chord;
                    Rhino.Geometry.CurveKnotStyle sqrRt = Rhino.Geometry.CurveKnotStyle.ChordSquareRoot;

                    List< Rhino.Geometry.CurveKnotStyle> interpolation = new List<Rhino.Geometry.CurveKnotStyle>();


                    // Equalized mode reads the paths, so it forces them to be built; otherwise
                    // they are built unless the straight-line case is certain. interpolation[type
                    // − 1] maps 1 to Chord, 2 to ChordSquareRoot and 3 to Uniform.
                    if (equalized || !(type == 0 && meshes.Count < 3 && degree == 1))
                    {     
                        interpolation.Add(chord);
                        interpolation.Add(sqrRt);
                        interpolation.Add(uniform);

                        for (int i = 0; i < meshes[0].Vertices.Count; i++)
                        {
                            List<Point3d> vertices = new List<Point3d>();

                            for (int j = 0; j < meshes.Count; j++)
                            {
                                Rhino.Geometry.Point3d temp = (Rhino.Geometry.Point3d)meshes[j].Vertices[i];

                                vertices.Add(temp);
                            }

                            if (type == 0)
                            {
                                Rhino.Geometry.Polyline tweenLine = new Polyline(vertices);
                                tweenPath = tweenLine.ToNurbsCurve();
                            }
                            else
                            {
                                Rhino.Geometry.Curve tweenCurve = Rhino.Geometry.Curve.CreateInterpolatedCurve(vertices, degree, interpolation[type - 1]);
                                // If interpolation fails, a polyline through the same points is
                                // used instead, so each vertex still gets a path.
                                if (tweenCurve == null)
                                {
                                    tweenCurve = new Polyline(vertices).ToNurbsCurve();
                                }
                                tweenPath = tweenCurve.ToNurbsCurve();
                            }
                            tweenPath.Domain = domain;

                            pointPaths.Add(tweenPath);
                        }
                    }


                    if (!equalized)
                    {
                        // Normalized factors are stretched to index units: with 4 meshes, 0.5 × 3
                        // = 1.5.
                        if (normalized)
                        {
                            double initialLow = 0.0;
                            double initialHigh = 1.0;

                            double goalLow = 0.0;
                            double goalHigh = meshes.Count - 1;

                            for (int i = 0; i < factors.Count; i++)
                            {
                                factors[i] = goalLow + (factors[i] - initialLow) * (goalHigh - goalLow) / (initialHigh - initialLow);
                            }

                        }

                        List<int> segmentNumber = new List<int>();
                        List<double> segmentFactor = new List<double>();

                        // Each index-unit factor is split into a pair index and a local 0..1
                        // value. For example, 1.5 gives pair 1 at 0.5. Values at or below 0 clamp
                        // to pair 0 at 0; values at or above count − 1 clamp to the last pair at
                        // 1, so 3.2 with 4 meshes gives pair 2 at 1.0.
                        for (int i = 0; i < factors.Count; i++)
                        {
                            int temp1 = 0;
                            double temp2 = 0.0;

                            if (factors[i] <= 0.0)
                            { 
                                temp1 = 0;
                                temp2 = 0.0;
                            }
                            else if(factors[i]>= (meshes.Count-1))
                            {
                                temp1 = meshes.Count-2;
                                temp2 = 1.0;
                            }
                            else
                            {
                                temp1 = (int)Math.Floor(factors[i]);
                                temp2 = factors[i] % 1;
                            }

                            segmentNumber.Add(temp1);
                            segmentFactor.Add(temp2);
                        }
                        

                        // This is the same straight-line test as the consecutive variant: type 0,
                        // fewer than three meshes, or degree 1.
                        if (!(type != 0 && meshes.Count >= 3) || degree == 1)
                        {
                            for (int i = 0; i < factors.Count; i++)
                            {
                                Rhino.Geometry.Mesh tweenMesh = new Rhino.Geometry.Mesh();


                                Rhino.Geometry.Point3d[] tweenArray = new Point3d[meshes[0].Vertices.Count];

                                Rhino.Geometry.Point3d[] p1 = meshes[segmentNumber[i]].Vertices.ToPoint3dArray();
                                Rhino.Geometry.Point3d[] p2 = meshes[segmentNumber[i]+1].Vertices.ToPoint3dArray();

                                for (int j = 0; j < p1.Length; j++)
                                {
                                    Rhino.Geometry.Vector3d difference = (p2[j] - p1[j]) * segmentFactor[i];
                                    tweenArray[j] = p1[j] + difference;
                                }

                                // Local values within 0.0001 of either end return the input mesh
                                // object itself instead of a rebuilt copy.
                                if (segmentFactor[i] < .0001)
                                {
                                    tweenMesh = meshes[segmentNumber[i]];
                                }
                                else if (segmentFactor[i] > .9999)
                                {
                                    tweenMesh = meshes[segmentNumber[i] + 1];
                                }
                                else
                                {
                            
                                        tweenMesh.Vertices.AddVertices(tweenArray);
                                        tweenMesh.Faces.AddFaces(meshes[segmentNumber[i]].Faces.ToArray());
                                }

                            tweenMesh.Normals.ComputeNormals();
                            tweenMesh.FaceNormals.ComputeFaceNormals();
                            tweenMesh.Compact();

                            tweenList.Add(tweenMesh);
                            }
                        }
                        else
                        {
                            // This flat list of trimmed pieces is stored vertex by vertex, with
                            // count − 1 pieces per vertex. The piece for pair s of vertex j sits
                            // at (count − 1) × j + s, so with 4 meshes, vertex 2 pair 1 is entry
                            // 7.
                            List<Rhino.Geometry.Curve> segmentPath = new List<Rhino.Geometry.Curve>();

                            for (int i = 0; i < meshes[0].Vertices.Count; i++)
                            {
                                List<double> splitParameters = new List<double>();
                                // Split parameters run from the path start, through the
                                // closest-point parameter of each interior mesh's vertex, to the
                                // path end. That gives count parameters and count − 1 consecutive
                                // trims.
                                splitParameters.Add(pointPaths[i].Domain.Min);
                                for (int j = 1; j < meshes.Count-1; j++)
                                {
                                    double temp = 0.0;
                                    pointPaths[i].ClosestPoint((Point3d)meshes[j].Vertices[i], out temp);

                                    splitParameters.Add(temp);
                                }

                                splitParameters.Add(pointPaths[i].Domain.Max);
                                for (int j = 0; j < meshes.Count - 1; j++)
                                {
                                    segmentPath.Add(pointPaths[i].Trim(splitParameters[j], splitParameters[j + 1]));
                                }
                            }

                            for (int i = 0; i < factors.Count; i++)
                            {
                                Rhino.Geometry.Mesh tweenMesh = new Rhino.Geometry.Mesh();

                                Rhino.Geometry.Point3d[] tweenArray = new Point3d[meshes[0].Vertices.Count];

                                for (int j = 0; j < meshes[0].Vertices.Count; j++)
                                {
                                    // If the piece is null or has zero length, the vertex stays at
                                    // its position in the pair's first mesh instead of being
                                    // evaluated.
                                    if (segmentPath[((meshes.Count - 1) * j) + segmentNumber[i]] == null || segmentPath[((meshes.Count - 1) * j) + segmentNumber[i]].GetLength() <= 0.0)
                                    {
                                        tweenArray[j] = (Point3d)meshes[segmentNumber[i]].Vertices[j];
                                        continue;
                                    }
                                    // Resetting the piece's domain lets the local factor serve
                                    // directly as its parameter.
                                    segmentPath[((meshes.Count-1)*j)+segmentNumber[i]].Domain = domain;
                                    // Weighted reads at the parameter, so spacing follows the
                                    // curve's parameterization; unweighted reads at a share of the
                                    // piece's length.
                                    if (weighted)
                                    {
                                        tweenArray[j] = segmentPath[((meshes.Count - 1) * j) + segmentNumber[i]].PointAt(segmentFactor[i]);
                                    }
                                    else
                                    {
                                        tweenArray[j] = segmentPath[((meshes.Count - 1) * j) + segmentNumber[i]].PointAtNormalizedLength(segmentFactor[i]);
                                    }
                                }

                                // Exact ends return the input mesh. The clamping above makes 0 and
                                // 1 common for out-of-range factors.
                                if (segmentFactor[i] <= 0.0)
                                {
                                    tweenMesh = meshes[segmentNumber[i]];
                                }
                                else if (segmentFactor[i] >= 1.0)
                                {
                                    tweenMesh = meshes[segmentNumber[i] + 1];
                                }
                                else
                                {
                                    tweenMesh.Vertices.AddVertices(tweenArray);
                                    tweenMesh.Faces.AddFaces(meshes[segmentNumber[i]].Faces.ToArray());
                                }
                                tweenMesh.Normals.ComputeNormals();
                                tweenMesh.FaceNormals.ComputeFaceNormals();
                                tweenMesh.Compact();

                                tweenList.Add(tweenMesh);
                            }

                        }

                    }

                    else//Equalized
                    {
                        // Equalized evaluates on 0..1 paths, so index-unit factors are divided by
                        // count − 1: with 5 meshes, 2.0 becomes 0.5.
                        if (!normalized)
                        {
                            double initialLow = 0.0;
                            double initialHigh = meshes.Count - 1;

                            double goalLow = 0.0;
                            double goalHigh = 1.0;

                            for (int i = 0; i < factors.Count; i++)
                            {
                                factors[i] = goalLow + (factors[i] - initialLow) * (goalHigh - goalLow) / (initialHigh - initialLow);
                            }

                        }

                        for (int i = 0; i < factors.Count; i++)
                        {
                            Rhino.Geometry.Mesh tweenMesh = new Rhino.Geometry.Mesh();

                            Rhino.Geometry.Point3d[] tweenArray = new Point3d[meshes[0].Vertices.Count];

                            // Each vertex is read along its full path. Interior meshes shape the
                            // path, but the factor is not snapped to them, so unweighted 0.5 is
                            // the path's length midpoint wherever the middle mesh lies.
                            for (int j = 0; j < meshes[0].Vertices.Count; j++)
                            {
                                if (weighted)
                                {
                                    tweenArray[j] = pointPaths[j].PointAt(factors[i]);
                                }
                                else
                                {
                                    tweenArray[j] = pointPaths[j].PointAtNormalizedLength(factors[i]);
                                }
                            }

                            // Factors at or beyond the ends return the first or last input mesh
                            // itself.
                            if (factors[i] <= 0.0)
                            {
                                tweenMesh = meshes[0];
                            }
                            else if (factors[i] >= 1.0)
                            {
                                tweenMesh = meshes[meshes.Count - 1];
                            }
                            else
                            {
                                tweenMesh.Vertices.AddVertices(tweenArray);
                                tweenMesh.Faces.AddFaces(meshes[0].Faces.ToArray());
                            }
                            tweenMesh.Normals.ComputeNormals();
                            tweenMesh.FaceNormals.ComputeFaceNormals();
                            tweenMesh.Compact();

                            tweenList.Add(tweenMesh);
                        }
                    }

                    DA.SetDataList(0, tweenList);
                }
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return (Properties.Resources.PfTwnThruMshsIcon);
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
            get { return new Guid("{10E0B463-E23D-43b9-A9DD-A63D3174FBD9}"); }
        }
    }
}
