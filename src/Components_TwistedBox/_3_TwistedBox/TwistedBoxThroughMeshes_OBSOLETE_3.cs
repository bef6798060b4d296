/*
 * Builds layers of twisted boxes between a stack of meshes whose vertices and faces line up index
 * by index. Each requested parameter becomes one in-between mesh, made in one of three ways: a
 * straight blend of two neighbouring meshes, a sample of one per-vertex curve segment, or, when
 * equalized, a sample of the whole per-vertex curve. The per-vertex curves are built once from the
 * same vertex index of every input mesh, and the curved and equalized branches both read them.
 * Each pair of consecutive in-between meshes is then walked face by face, and each face yields one
 * eight-corner twisted box from the lower and upper layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using Braravel.Properties;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Grasshopper component whose whole work happens in SolveInstance; it keeps no state between
    /// solutions.
    /// </summary>
    public class TwistedBoxThroughMeshes_OBSOLETE_3 : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, tab and panel that Grasshopper shows
        /// for this component.
        /// </summary>
        public TwistedBoxThroughMeshes_OBSOLETE_3() : base("Twisted Box Through Meshes", "TBoxThruMshs", "Create a layered array of connected twisted boxes through a set of meshes from the faces, works on quad and triangle faces. Meshes must have the same topology.", "Braravel", "Twisted Box") { }
        /// <summary>
        /// Input order matters: SolveInstance reads meshes, parameters, normalized, equalized,
        /// weighted, degree and interpolation by positions 0 to 6, so reordering here must be
        /// mirrored there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to create twisted box array through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters through meshes {w} domain ({w}0.0 = Mesh at M start, {w}1.0 = Mesh at M end), unless Normalized is False" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, 0.5, 1 });
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for {w} parameters are ({w}0.0 = Mesh at index 0, {w}Index number of last mesh = Mesh at last index)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and the index of the last mesh, in numerical order, and non duplicate", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, parameters {w} distribution is evaluated along the interpolation path without considering the locations of the input mesh set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {w} distribution is weighted by the input mesh set and the interpolation path curvature", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the {w} interpolation path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {w} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }
        /// <summary>
        /// The single output uses the plugin's twisted box parameter so that GH_TwistedBox values
        /// are passed on as that type.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox boxParam = new Parameter_TwistedBox();
            pManager.AddParameter(boxParam, "Twisted Boxes", "TB", "Resulting twisted box array through meshes", GH_ParamAccess.list);
        }
        /// <summary>
        /// Reads inputs, checks them, builds one mesh per parameter into the points list, then
        /// turns each consecutive pair of those meshes into boxes.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> meshes = new List<Mesh>();
            DA.GetDataList(0, meshes);
            List<double> cParam = new List<double>();
            DA.GetDataList(1, cParam);
            bool normalized = false;
            DA.GetData(2, ref normalized);
            bool equalized = false;
            DA.GetData(3, ref equalized);
            bool weighted = false;
            DA.GetData(4, ref weighted);
            int degree = 0;
            DA.GetData(5, ref degree);
            int interpolation = 0;
            DA.GetData(6, ref interpolation);

            List<GH_TwistedBox> twistedBoxes = new List<GH_TwistedBox>();

            #region constraints

            // Sums vertex counts so the average can be compared with the first mesh; a set where
            // every mesh has the first mesh's count passes.
            double totalVertices = 0;
            for (int i = 0; i < meshes.Count; i++)
            {
                totalVertices += meshes[i].Vertices.Count;
            }
            if (totalVertices / meshes.Count != meshes[0].Vertices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Meshes requires meshes to have the same topology.");
                return;
            }

            // Reached after the vertex check, which a single mesh always passes because the
            // average then equals its own count.
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Meshes requires atleast two meshes.");
                return;
            }

            if (interpolation < 0 || interpolation > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolation = 0;
            }

            // Negative degrees are mirrored first, so -3 becomes 3; then 0 becomes 1 and an even
            // value such as 4 becomes 5, and -2 ends as 3.
            degree = Math.Abs(degree);
            if (degree <= 0 || degree % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                degree += 1;
            }

            // This condition matches the one that later selects straight blending, so weighting is
            // reported as having no effect exactly when the straight branch will run without
            // equalizing.
            if ((!(interpolation != 0 && meshes.Count >= 3) || degree == 1) && weighted && !equalized)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires a {w} interpolation path with curvature.");
            }

            #endregion
            // A lone parameter would give one layer and no boxes, so 0 is put in front: {0.5}
            // becomes {0, 0.5}, which yields one layer of boxes.
            if (cParam.Count == 1)
            {
                cParam.Insert(0, 0);
            }
            // Holds one mesh per parameter, in parameter order; the box loop at the end pairs
            // neighbours from this list.
            List<Mesh> points = new List<Mesh>();
            Interval domain = new Interval(0, 1);
            NurbsCurve path = null;
            List<NurbsCurve> paths = new List<NurbsCurve>();
            List<CurveKnotStyle> knots = new List<CurveKnotStyle>();
            // Per-vertex paths are skipped only for non-equalized linear interpolation through two
            // meshes at degree 1. Both the curved branch and the equalized branch read paths[j],
            // and both are reached only when paths were built here.
            if (!(interpolation == 0 && meshes.Count < 3 && degree == 1) || equalized)
            {
                // Only the three curve styles are listed because interpolation value 0 takes the
                // polyline path instead.
                knots.Add(CurveKnotStyle.Chord);
                knots.Add(CurveKnotStyle.ChordSquareRoot);
                knots.Add(CurveKnotStyle.Uniform);
                // One path per vertex index, running through that vertex in every input mesh in
                // list order.
                for (int i = 0; i < meshes[0].Vertices.Count; i++)
                {
                    List<Point3d> temp = new List<Point3d>();
                    for (int j = 0; j < meshes.Count; j++)
                    {
                        Point3d p = meshes[j].Vertices[i];
                        temp.Add(p);
                    }
                    if (interpolation == 0)
                    {
                        path = new Polyline(temp).ToNurbsCurve();
                    }
                    else
                    {
                        // The knot list has no entry for linear, so interpolation 1, 2 and 3 map
                        // to entries 0, 1 and 2: Chord, ChordSquareRoot and Uniform.
                        // Points that leave no interpolated path (too few distinct ones) get the straight
                        // path through them instead.
                        Curve interpolated = Curve.CreateInterpolatedCurve(temp, degree, knots[interpolation - 1]);
                        path = interpolated == null ? new Polyline(temp).ToNurbsCurve() : interpolated.ToNurbsCurve();
                    }
                    // Resetting each path to 0 to 1 lets equalized parameters be used directly as
                    // curve parameters.
                    path.Domain = domain;
                    paths.Add(path);
                }
            }

            if (!equalized)
            {
                // Maps the 0 to 1 range onto mesh indices: with 4 meshes, 0.5 becomes 0 + 0.5 × 3
                // = 1.5.
                if (normalized)
                {
                    double minimum_a = 0;
                    double maximum_a = 1;
                    double minimum_b = 0;
                    double maximum_b = meshes.Count - 1;
                    for (int i = 0; i < cParam.Count; ++i)
                    {
                        cParam[i] = minimum_b + (cParam[i] - minimum_a) * (maximum_b - minimum_b) / (maximum_a - minimum_a);
                    }
                }

                List<int> indices = new List<int>();
                List<double> locations = new List<double>();

                // Splits each index-space value into a segment (the lower mesh) and a fraction
                // within it, e.g. 1.5 gives segment 1 at 0.5.
                for (int i = 0; i < cParam.Count; i++)
                {
                    int temp1 = 0;
                    double temp2 = 0;
                    // Values at or below 0 clamp to the start of the first segment.
                    if (cParam[i] <= 0)
                    {
                        temp1 = 0;
                        temp2 = 0;
                    }
                    else if (cParam[i] >= meshes.Count - 1)
                    {
                        temp1 = meshes.Count - 2;
                        temp2 = 1;
                    }
                    else
                    {
                        temp1 = (int)Math.Floor(cParam[i]);
                        temp2 = cParam[i] % 1;
                    }
                    indices.Add(temp1);
                    locations.Add(temp2);
                }
                // Straight blending is used for linear interpolation, for fewer than three meshes,
                // or at degree 1.
                if (!(interpolation != 0 && meshes.Count >= 3) || degree == 1)
                {
                    for (int i = 0; i < cParam.Count; i++)
                    {
                        Mesh mesh = new Mesh();
                        Point3d[] morphed = new Point3d[meshes[0].Vertices.Count];
                        Point3d[] A = meshes[indices[i]].Vertices.ToPoint3dArray();
                        Point3d[] B = meshes[indices[i] + 1].Vertices.ToPoint3dArray();
                        for (int j = 0; j < A.Length; j++)
                        {
                            // Moves each vertex the given fraction along the line to its partner
                            // in the next mesh: fraction 0.25 places it a quarter of the way from
                            // A to B.
                            Vector3d temp = (B[j] - A[j]) * locations[i];
                            morphed[j] = A[j] + temp;
                        }
                        // Fractions within 0.0001 of either end take the input mesh itself instead
                        // of the blended vertices.
                        if (locations[i] < 0.0001)
                        {
                            mesh = meshes[indices[i]];
                        }
                        else if (locations[i] > 0.9999)
                        {
                            mesh = meshes[indices[i] + 1];
                        }
                        else
                        {
                            mesh.Vertices.AddVertices(morphed);
                            // Faces come from the lower mesh; because morphed keeps the vertex
                            // order, its face indices still point at the right vertices.
                            mesh.Faces.AddFaces(meshes[indices[i]].Faces.ToArray());
                        }
                        mesh.Normals.ComputeNormals();
                        mesh.FaceNormals.ComputeFaceNormals();
                        mesh.Compact();
                        points.Add(mesh);
                    }
                }
                else
                {
                    // Each vertex path is cut at the points nearest to the intermediate meshes,
                    // giving one piece per mesh-to-mesh segment.
                    List<Curve> curves = new List<Curve>();
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        List<double> parameters = new List<double>();
                        // Only inner meshes are used as cut points, since the path already starts
                        // at the first mesh and ends at the last.
                        for (int j = 1; j < meshes.Count - 1; j++)
                        {
                            double t;
                            paths[i].ClosestPoint(meshes[j].Vertices[i], out t);
                            parameters.Add(t);
                        }
                        Curve[] temp2 = paths[i].Split(parameters);
                        // A path through repeated points splits into fewer pieces; its pieces are left
                        // empty and blended straight below.
                        if (temp2 == null || temp2.Length != meshes.Count - 1)
                        {
                            temp2 = new Curve[meshes.Count - 1];
                        }
                        // Pieces are stored flat, count - 1 per vertex, so vertex i's piece for
                        // segment s sits at i × (count - 1) + s; with 4 meshes, vertex 2 segment 1
                        // is entry 7.
                        curves.AddRange(temp2);
                    }

                    for (int j = 0; j < cParam.Count; j++)
                    {
                        Mesh mesh = new Mesh();
                        Point3d[] morphed = new Point3d[meshes[0].Vertices.Count];
                        for (int i = 0; i < meshes[0].Vertices.Count; i++)
                        {
                            if (curves[i * (meshes.Count - 1) + indices[j]] == null)
                            {
                                Point3d pa = meshes[indices[j]].Vertices[i];
                                Point3d pb = meshes[indices[j] + 1].Vertices[i];
                                morphed[i] = pa + (pb - pa) * locations[j];
                                continue;
                            }
                            // Setting the piece's domain to 0 to 1 makes the fraction usable as a
                            // parameter on that piece alone.
                            curves[i * (meshes.Count - 1) + indices[j]].Domain = domain;
                            if (weighted)
                            {
                                // Weighted sampling follows the curve's own parametrization, so
                                // spacing follows how the interpolation distributes parameter
                                // along the piece.
                                morphed[i] = curves[i * (meshes.Count - 1) + indices[j]].PointAt(locations[j]);
                            }
                            else
                            {
                                // Unweighted sampling spaces points by arc length, so a fraction
                                // of 0.5 lands halfway along the piece's length.
                                morphed[i] = curves[i * (meshes.Count - 1) + indices[j]].PointAtNormalizedLength(locations[j]);
                            }
                        }
                        // Unlike the straight branch, only exact ends reuse the input meshes here.
                        if (locations[j] <= 0)
                        {
                            mesh = meshes[indices[j]];
                        }
                        else if (locations[j] >= 1)
                        {
                            mesh = meshes[indices[j] + 1];
                        }
                        else
                        {
                            mesh.Vertices.AddVertices(morphed);
                            mesh.Faces.AddFaces(meshes[indices[j]].Faces.ToArray());
                        }
                        mesh.Normals.ComputeNormals();
                        mesh.FaceNormals.ComputeFaceNormals();
                        mesh.Compact();
                        points.Add(mesh);
                    }
                }
            }
            else
            {
                // Equalized sampling runs over the whole path on 0 to 1, so unnormalized values
                // are scaled down: with 4 meshes, 1.5 becomes 1.5 / 3 = 0.5.
                if (!normalized)
                {
                    double minimum_a = 0;
                    double maximum_a = meshes.Count - 1;
                    double minimum_b = 0;
                    double maximum_b = 1;
                    for (int i = 0; i < cParam.Count; ++i)
                    {
                        cParam[i] = minimum_b + (cParam[i] - minimum_a) * (maximum_b - minimum_b) / (maximum_a - minimum_a);
                    }
                }

                // Each parameter samples every vertex path at the same place; where the inner
                // meshes lie on those paths is not taken into account.
                for (int i = 0; i < cParam.Count; i++)
                {
                    Mesh mesh = new Mesh();
                    Point3d[] morphed = new Point3d[meshes[0].Vertices.Count];
                    for (int j = 0; j < meshes[0].Vertices.Count; j++)
                    {
                        if (weighted)
                        {
                            morphed[j] = paths[j].PointAt(cParam[i]);
                        }
                        else
                        {
                            morphed[j] = paths[j].PointAtNormalizedLength(cParam[i]);
                        }
                    }
                    // Parameters at or beyond either end reuse the first or last input mesh in
                    // place of the sampled points.
                    if (cParam[i] <= 0)
                    {
                        mesh = meshes[0];
                    }
                    else if (cParam[i] >= 1)
                    {
                        mesh = meshes[meshes.Count - 1];
                    }
                    else
                    {
                        mesh.Vertices.AddVertices(morphed);
                        mesh.Faces.AddFaces(meshes[0].Faces.ToArray());
                    }
                    mesh.Normals.ComputeNormals();
                    mesh.FaceNormals.ComputeFaceNormals();
                    mesh.Compact();
                    points.Add(mesh);
                }
            }

            // With n layers this makes n - 1 box layers, each holding one box per face of the
            // first mesh.
            for (int i = 0; i < points.Count - 1; i++)
            {
                Point3d[] start = points[i].Vertices.ToPoint3dArray();
                Point3d[] end = points[i + 1].Vertices.ToPoint3dArray();
                for (int f = 0; f < meshes[0].Faces.Count; f++)
                {
                    // Quad faces give four bottom corners from the lower layer and four top
                    // corners, in the same order, from the upper layer.
                    if (meshes[0].Faces[f].IsQuad)
                    {
                        List<Point3d> points2 = new List<Point3d>();

                        points2.Add(start[points[i].Faces[f].A]);
                        points2.Add(start[points[i].Faces[f].B]);
                        points2.Add(start[points[i].Faces[f].C]);
                        points2.Add(start[points[i].Faces[f].D]);
                        points2.Add(end[points[i + 1].Faces[f].A]);
                        points2.Add(end[points[i + 1].Faces[f].B]);
                        points2.Add(end[points[i + 1].Faces[f].C]);
                        points2.Add(end[points[i + 1].Faces[f].D]);

                        GH_TwistedBox box = new GH_TwistedBox(points2);
                        twistedBoxes.Add(box);
                    }
                    else
                    {
                        // Triangle faces repeat corner A as the fourth point on both levels, so
                        // the box has a collapsed edge there.
                        List<Point3d> points2 = new List<Point3d>();

                        points2.Add(start[points[i].Faces[f].A]);
                        points2.Add(start[points[i].Faces[f].B]);
                        points2.Add(start[points[i].Faces[f].C]);
                        points2.Add(start[points[i].Faces[f].A]);
                        points2.Add(end[points[i + 1].Faces[f].A]);
                        points2.Add(end[points[i + 1].Faces[f].B]);
                        points2.Add(end[points[i + 1].Faces[f].C]);
                        points2.Add(end[points[i + 1].Faces[f].A]);

                        GH_TwistedBox box = new GH_TwistedBox(points2);
                        twistedBoxes.Add(box);
                    }
                }
            }
            DA.SetDataList(0, twistedBoxes);
        }
        protected override System.Drawing.Bitmap Icon => Resources.PfTBoxThruMshsIcon;
        /// <summary>
        /// Hidden keeps the component off the toolbar panels while saved definitions that use it
        /// still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// This identifier is what saved definitions use to find the component, so it has to stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("41f0ddc6-0f12-4ea1-b7fd-e58ef8ce8bbb");
    }
}
