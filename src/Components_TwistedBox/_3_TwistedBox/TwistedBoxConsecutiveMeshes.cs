/*
 * Builds layered twisted boxes between a list of meshes that share vertex order and face layout.
 * For each consecutive pair of meshes it makes one intermediate mesh per {w} value and stores them
 * all in one flat list, segment by segment. Each intermediate mesh comes either from a straight
 * per-vertex blend or from a curve threaded through the matching vertex of every mesh. A second
 * pass pairs neighbouring intermediate meshes within each segment and turns every face into an
 * eight-corner box. Inputs are checked and corrected first, and Loopback appends the first mesh so
 * the last segment returns to the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;

using Rhino.Geometry;

using SquishyXMorphs;

using Braravel.Properties;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Braravel Component Twisted Box Consecutive Meshes
    /// </summary>
    public class TwistedBoxConsecutiveMeshes : GH_Component
    {
        /// <summary>
        /// Input order fixes the indices 0 to 5 read in SolveInstance. The defaults give three
        /// layers at 0, 0.5 and 1, a degree 3 path and linear interpolation.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to create twisted box array between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters between each meshes {w} domain ({w}0.0 = Mesh at M, {w}1.0 = Mesh at M +1)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {w} distribution is weighted by the input mesh set and the interpolation path curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the parameters {w} interpolation path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the {w} interpolation path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {w} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox resultTB = new Parameter_TwistedBox();
            // The single output at index 0 is filled by SetDataList at the end of SolveInstance.
            pManager.AddParameter(resultTB, "Twisted Boxes", "TB", "Resulting twisted box array consecutively between meshes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> Meshes = new List<Mesh>();
            DA.GetDataList(0, Meshes);

            List<double> W = new List<double>();
            DA.GetDataList(1, W);

            bool Weighted = false;
            DA.GetData(2, ref Weighted);

            bool Loop = false;
            DA.GetData(3, ref Loop);

            int Degree = 0;
            DA.GetData(4, ref Degree);

            int Interpolation = 0;
            DA.GetData(5, ref Interpolation);

            List<GH_TwistedBox> resultTBs = new List<GH_TwistedBox>();

            // Sums the vertex counts and compares the mean to the first mesh's count. For example,
            // counts 8, 8, 8 give 24 / 3 = 8 and pass, while 8 and 6 give 7 and fail.
            double checkTopology = 0.0;
            for (int i = 0; i < Meshes.Count; i++)
            {
                checkTopology += Meshes[i].Vertices.Count;
            }
            if ((checkTopology / Meshes.Count) != Meshes[0].Vertices.Count)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Consecutive Meshes requires meshes to have the same topology.");
            }
            else
            {
                if (Meshes.Count == 1)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Consecutive Meshes requires atleast two meshes.");
                }
                else
                {
                    // Out-of-range interpolation codes fall back to 0, which sends every vertex
                    // down the straight blend below.
                    if (Interpolation < 0 || Interpolation > 3)
                    {
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                        Interpolation = 0;
                    }

                    // The sign is dropped first, then a zero or even value steps up by one. So -4
                    // becomes 4 and then 5, 0 becomes 1, and 3 stays 3.
                    Degree = Math.Abs(Degree);
                    if (Degree <= 0 || Degree % 2 == 0)
                    {
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                        Degree = Degree + 1;
                    }

                    // Uses the same test as the branch choice inside the loop, but runs before
                    // Loopback appends a mesh. So with two meshes and Loopback on, the warning can
                    // appear even though the curved path is then used.
                    if ((!(Interpolation != 0 && Meshes.Count >= 3) || Degree == 1) && Weighted == true)
                    {
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires a {w} interpolation path with curvature.");
                    }

                    if (Loop == true)
                    {
                        // The repeated first mesh adds a closing segment. It also raises the mesh
                        // count, which the curve branch needs to reach three or more.
                        Meshes.Add(Meshes[0]);
                    }

                    if (W.Count == 1)
                    {
                        // A lone value becomes a pair with 0.0 in front, e.g. {0.7} becomes {0.0,
                        // 0.7}, so each segment still gets two layers and one row of boxes.
                        W.Insert(0, 0.0);
                    }

                    List<Mesh> intermediateMeshes = new List<Mesh>();

                    // Curves and their split pieces are reparameterized to this 0 to 1 domain, so
                    // a {w} value can be used directly as a curve parameter.
                    Interval Domain = new Interval(0.0, 1.0);
                    NurbsCurve nurbsCrv = null;
                    List<CurveKnotStyle> curveStyles = new List<CurveKnotStyle>();
                    // Fills the knot styles whenever a curved path could be needed. The list is
                    // indexed by Interpolation - 1, so 1 picks chord, 2 square-root chord and 3
                    // uniform, with periodic variants when looping so the curve closes.
                    if (!(Interpolation == 0 && Meshes.Count < 3 && Degree == 1))
                    {
                        if (Loop == false)
                        {
                            curveStyles.Add(CurveKnotStyle.Chord);
                            curveStyles.Add(CurveKnotStyle.ChordSquareRoot);
                            curveStyles.Add(CurveKnotStyle.Uniform);
                        }
                        else
                        {
                            curveStyles.Add(CurveKnotStyle.ChordPeriodic);
                            curveStyles.Add(CurveKnotStyle.ChordSquareRootPeriodic);
                            curveStyles.Add(CurveKnotStyle.UniformPeriodic);
                        }
                    }




                    // Works segment by segment: with W.Count values per segment, the mesh for
                    // segment i and value j lands at index W.Count * i + j, which the box pass
                    // relies on.
                    for (int i = 0; i < (Meshes.Count - 1); i++)
                    {
                        for (int j = 0; j < W.Count; j++)
                        {
                            Point3d[] intermediatePoints = new Point3d[Meshes[0].Vertices.Count];

                            // Uses a straight blend whenever interpolation is linear, there are
                            // fewer than three meshes, or the degree is 1. Values outside 0 to 1
                            // extrapolate past the pair.
                            if (!(Interpolation != 0 && Meshes.Count >= 3) || Degree == 1)
                            {
                                Point3d[] pointMeshA = Meshes[i].Vertices.ToPoint3dArray();
                                Point3d[] pointMeshB = Meshes[i + 1].Vertices.ToPoint3dArray();
                                for (int k = 0; k < pointMeshA.Length; k++)
                                {
                                    // For example, A = (0,0,0), B = (10,0,0) and w = 0.25 give a
                                    // move of (2.5,0,0) and a point at (2.5,0,0).
                                    Vector3d move = (pointMeshB[k] - pointMeshA[k]) * W[j];
                                    intermediatePoints[k] = pointMeshA[k] + move;
                                }
                            }
                            else
                            {
                                // On the curved path each vertex index is handled alone, with a
                                // curve threaded through that vertex on every mesh, including the
                                // appended copy when looping.
                                for (int k = 0; k < Meshes[0].Vertices.Count; k++)
                                {
                                    List<Point3d> vertices = new List<Point3d>();
                                    for (int l = 0; l < Meshes.Count; l++)
                                    {
                                        Point3d point = Meshes[l].Vertices[k];
                                        vertices.Add(point);
                                    }

                                    if (Interpolation == 0)
                                    {
                                        Polyline pLine = new Polyline(vertices);
                                        nurbsCrv = pLine.ToNurbsCurve();
                                    }
                                    else
                                    {
                                        Curve crv = Curve.CreateInterpolatedCurve(vertices, Degree, curveStyles[Interpolation - 1]);
                                        // Repeated points can leave no path; this vertex is then
                                        // blended straight from mesh i to mesh i + 1.
                                        if (crv == null)
                                        {
                                            intermediatePoints[k] = vertices[i] + (vertices[i + 1] - vertices[i]) * W[j];
                                            continue;
                                        }
                                        nurbsCrv = crv.ToNurbsCurve();
                                    }
                                    nurbsCrv.Domain = Domain;

                                    // The parameters start at 0.0, followed by the closest-point
                                    // parameter of each interior vertex, so the curve is cut at
                                    // each mesh between the first and last.
                                    List<double> parameters = new List<double> { 0.0 };
                                    for (int l = 1; l < vertices.Count - 1; l++)
                                    {
                                        double par = (0.0);
                                        nurbsCrv.ClosestPoint(vertices[l], out par);
                                        parameters.Add(par);
                                    }

                                    // Expects one piece per consecutive pair, e.g. four meshes
                                    // give two interior cuts and three pieces. Any other result
                                    // falls back to the straight blend for this vertex.
                                    Curve[] splitCrv = nurbsCrv.Split(parameters);
                                    if (splitCrv == null || splitCrv.Length != vertices.Count - 1)
                                    {
                                        intermediatePoints[k] = vertices[i] + (vertices[i + 1] - vertices[i]) * W[j];
                                        continue;
                                    }
                                    // Piece i runs from mesh i to mesh i + 1, and reparameterizing
                                    // it lets W[j] address it directly.
                                    splitCrv[i].Domain = Domain;
                                    if (Weighted == true)
                                    {
                                        // When weighted, W[j] is a curve parameter, so the spacing
                                        // follows how the curve's parameterization stretches
                                        // through bends rather than equal lengths.
                                        intermediatePoints[k] = splitCrv[i].PointAt(W[j]);
                                    }
                                    else
                                    {
                                        // When unweighted, W[j] is clamped to 0 to 1 and used as a
                                        // fraction of the piece's arc length. The clamp writes
                                        // back into W, so later vertices and segments see the
                                        // clamped value.
                                        if (W[j] < 0.0)
                                        {
                                            W[j] = 0.0;
                                        }
                                        else if (W[j] > 1.0)
                                        {
                                            W[j] = 1.0;
                                        }
                                        intermediatePoints[k] = splitCrv[i].PointAtNormalizedLength(W[j]);
                                    }
                                }
                            }

                            // Rebuilds a mesh from the new points and the faces of mesh i. The
                            // points line up with those faces because every mesh shares the same
                            // vertex order.
                            Mesh intermediateMesh = new Mesh();
                            intermediateMesh.Vertices.AddVertices(intermediatePoints);
                            intermediateMesh.Faces.AddFaces(Meshes[i].Faces.ToArray());
                            intermediateMesh.Normals.ComputeNormals();
                            intermediateMesh.FaceNormals.ComputeFaceNormals();
                            intermediateMesh.Compact();
                            intermediateMeshes.Add(intermediateMesh);
                        }
                    }

                    // In the second pass, boxes join layer j to layer j + 1 only inside one
                    // segment.
                    for (int i = 0; i < (Meshes.Count - 1); i++)
                    {
                        // Runs from W.Count * i up to but not including the segment's last layer,
                        // so no box bridges two segments. With three values and i = 1, the pairs
                        // are (3,4) and (4,5).
                        for (int j = (W.Count * i); j < (W.Count * i + (W.Count - 1)); j++)
                        {
                            // Corner points are read through each intermediate mesh's own face
                            // indices, not through the input meshes' faces.
                            Point3d[] meshAPts = intermediateMeshes[j].Vertices.ToPoint3dArray();
                            Point3d[] meshBPts = intermediateMeshes[j + 1].Vertices.ToPoint3dArray();
                            for (int k = 0; k < Meshes[0].Faces.Count; k++)
                            {
                                // The face type comes from the first mesh. A quad gives corners A,
                                // B, C, D on the lower layer, then the same corners on the upper
                                // layer.
                                if (Meshes[0].Faces[k].IsQuad)
                                {
                                    List<Point3d> pointList = new List<Point3d>();
                                    pointList.Add(meshAPts[intermediateMeshes[j].Faces[k].A]);
                                    pointList.Add(meshAPts[intermediateMeshes[j].Faces[k].B]);
                                    pointList.Add(meshAPts[intermediateMeshes[j].Faces[k].C]);
                                    pointList.Add(meshAPts[intermediateMeshes[j].Faces[k].D]);
                                    pointList.Add(meshBPts[intermediateMeshes[j + 1].Faces[k].A]);
                                    pointList.Add(meshBPts[intermediateMeshes[j + 1].Faces[k].B]);
                                    pointList.Add(meshBPts[intermediateMeshes[j + 1].Faces[k].C]);
                                    pointList.Add(meshBPts[intermediateMeshes[j + 1].Faces[k].D]);

                                    GH_TwistedBox singleTB = new GH_TwistedBox(pointList);
                                    resultTBs.Add(singleTB);
                                }
                                else
                                {
                                    // A triangle repeats corner A as the fourth corner on each
                                    // layer, so two pairs of box corners coincide.
                                    List<Point3d> pointList = new List<Point3d>();
                                    pointList.Add(meshAPts[intermediateMeshes[j].Faces[k].A]);
                                    pointList.Add(meshAPts[intermediateMeshes[j].Faces[k].B]);
                                    pointList.Add(meshAPts[intermediateMeshes[j].Faces[k].C]);
                                    pointList.Add(meshAPts[intermediateMeshes[j].Faces[k].A]);
                                    pointList.Add(meshBPts[intermediateMeshes[j + 1].Faces[k].A]);
                                    pointList.Add(meshBPts[intermediateMeshes[j + 1].Faces[k].B]);
                                    pointList.Add(meshBPts[intermediateMeshes[j + 1].Faces[k].C]);
                                    pointList.Add(meshBPts[intermediateMeshes[j + 1].Faces[k].A]);

                                    GH_TwistedBox singleTB = new GH_TwistedBox(pointList);
                                    resultTBs.Add(singleTB);
                                }
                            }
                        }
                    }

                    // Outputs (W.Count - 1) boxes per face per segment, ordered by segment, then
                    // layer, then face.
                    DA.SetDataList(0, resultTBs);
                }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTBoxConMshsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Places the component in the third tier of its panel.
            get { return GH_Exposure.tertiary; }
        }

        public override Guid ComponentGuid
        {
            // A fixed identity that Grasshopper uses to recognise saved instances, so changing it
            // breaks existing definitions.
            get { return (new Guid("0921a7f3-aa09-44f4-8759-979fc57db303")); }
        }

        /// <summary>
        /// Sets the name, nickname and description, then the Braravel tab and the Twisted Box
        /// panel.
        /// </summary>
        public TwistedBoxConsecutiveMeshes() : base("Twisted Box Consecutive Meshes", "TBoxConMshs", "Create a layered array of connected twisted boxes consecutively between a set of meshes from the faces, works on quad and triangle faces. Meshes must have the same topology.", "Braravel", "Twisted Box")
        {
        }
    }
}
