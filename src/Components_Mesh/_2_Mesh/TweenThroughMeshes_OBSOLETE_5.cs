/*
 * Builds in-between meshes from an ordered list of meshes with matching vertex counts, producing
 * one output mesh per input factor. Each vertex gets a path through its positions across the input
 * meshes: a polyline, or an interpolated curve of the chosen degree and knot style. A factor is
 * turned either into a mesh pair plus a local fraction, or into a position along the whole path
 * when Equalized is set. Vertex positions are then read from a straight blend, a split piece of
 * the path, or the full path. SolveInstance remaps the factor list in place before either colour
 * helper runs, so each helper receives factors already in index space or in 0..1, depending on
 * Equalized. Both helpers return colours ordered vertex by vertex, and SolveInstance writes them
 * back by that layout.
 */
using Braravel.Properties;

using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    /// <summary>
    /// Grasshopper component whose whole computation runs in SolveInstance plus two private colour
    /// helpers; it holds no state between solutions.
    /// </summary>
    public class TweenThroughMeshes_OBSOLETE_5 : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, tab "Braravel" and panel "Mesh" with
        /// the Grasshopper base class.
        /// </summary>
        public TweenThroughMeshes_OBSOLETE_5()
          : base("Tween Through Meshes", "TwnThruMshs",
              "Tween through a set of meshes, meshes must have the same topology. Can also tween mesh vertex colors.",
              "Braravel", "Mesh")
        {
        }


        /// <summary>
        /// The eight inputs are registered in the order that SolveInstance reads them by index, 0
        /// to 7; reordering them here would shift every GetData call.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access, so all meshes arrive in one solve; their order defines the path each
            // vertex follows.
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween through", GH_ParamAccess.list);
            // Each factor in the list yields one output mesh, in the same order, and the colour
            // write-back depends on that one-to-one match.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at M start, 1.0 = Mesh at M end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Mesh at index 0, Index number of last mesh = Mesh at last index)" + Environment.NewLine + Environment.NewLine +
                "The tween factor range from one mesh to the next mesh in the list is:" + Environment.NewLine +
                "Index number of a mesh = the mesh at that index, Index number of the next mesh = the next mesh in the list, factors between the mesh index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                "For instance:" + Environment.NewLine +
                "A tween factor of 2.5 will result in a tween mesh halfway between the mesh at index 2 and the mesh at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input mesh set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input mesh set and the tween path curvature", GH_ParamAccess.item, false);
            // Even, zero or negative values are adjusted in SolveInstance rather than rejected.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Values 1 to 3 pick a knot style by subtracting one from the value; 0 builds a
            // polyline instead of an interpolated curve.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine +
                "0 = Linear" + Environment.NewLine +
                "1 = Chord" + Environment.NewLine +
                "2 = Square Root" + Environment.NewLine +
                "3 = Uniform", GH_ParamAccess.item, 0);
            // 1 routes to TweenThroughMeshColorsFast, 2 to TweenThroughMeshColorsAccurate; 0 skips
            // colours entirely.
            pManager.AddIntegerParameter("Colored Type", "C", "Determines how mesh vertex colors are tweened" + Environment.NewLine + Environment.NewLine +
                "0 = None" + Environment.NewLine +
                "1 = Fast" + Environment.NewLine +
                "2 = Accurate", GH_ParamAccess.item, 0);
        }


        /// <summary>
        /// One output list that holds one mesh per factor.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween mesh", GH_ParamAccess.list);
        }


        /// <summary>
        /// Reads the inputs, validates them, builds a path for each vertex, computes a tween per
        /// factor, optionally blends colours, then finishes normals and outputs the meshes.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If an input provides nothing, GetData leaves these locals at their initial values;
            // registered defaults normally apply first.
            List<Mesh> meshes = new List<Mesh>(); DA.GetDataList(0, meshes);
            List<double> factors = new List<double>(); DA.GetDataList(1, factors);
            bool normalized = false; DA.GetData(2, ref normalized);
            bool equalized = false; DA.GetData(3, ref equalized);
            bool weighted = false; DA.GetData(4, ref weighted);
            int degree = 0; DA.GetData(5, ref degree);
            int interpolation = 0;  DA.GetData(6, ref interpolation);
            int colored = 0; DA.GetData(7, ref colored);


            // Filled in factor order, one mesh per factor; the colour loop indexes this list by
            // factor position.
            List<Mesh> tweens = new List<Mesh>();


            // check if the meshes have the same topology

            // Compares every mesh's vertex count with the first mesh's count, so a set whose counts
            // differ from the first mesh's is rejected before any per-vertex indexing.
            if (meshes.Any(m => m.Vertices.Count != meshes[0].Vertices.Count))
            {
                // Returning early leaves the output empty for this solve.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires meshes to have the same topology.");
                return;
            }

            // A single mesh has no pair to blend toward, and later code reads index realIndex + 1.
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires atleast two meshes. Tweens will be null in lists containing only one mesh.");
                return;
            }


            // throw warnings if needed

            if (interpolation < 0 || interpolation > 3)
            {
                // Out-of-range values are coerced rather than stopping the solve.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolation = 0;
            }

            if (colored < 0 || colored > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid coloring values are 0,1,2. None coloring will be used because the current coloring value is not in this range.");
                // Falls back to no colour tweening.
                colored = 0;
            }

            // Taking the absolute value first means a negative odd degree is kept as its positive,
            // for example -3 becomes 3.
            degree = Math.Abs(degree);
            // Only zero or an even value reaches this branch, and adding one makes it odd: 0
            // becomes 1, 4 becomes 5, and -2 becomes 2, then 3.
            if (degree <= 0 || degree % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                degree += 1;
            }

            // This is only a warning: when not equalized, these cases take the straight-blend
            // branch below, where Weighted has no effect.
            if ((interpolation == 0 || meshes.Count < 3 || degree == 1) && weighted && !equalized)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
            }


            // Every path is reparameterized to 0..1, so a fraction can be passed straight to
            // PointAt.
            Interval domain = new Interval(0, 1);


            // Reused as a scratch reference for each vertex's curve in turn; the list keeps the
            // results.
            NurbsCurve nurbsCurve = null;
            List<NurbsCurve> nurbsCurves = new List<NurbsCurve>();


            // One vertex path is built per vertex in every case except a degree 1, linear path
            // through fewer than three meshes that is not equalized.
            if (!(interpolation == 0 && meshes.Count < 3) || !(degree == 1) || equalized)
            {
                // Indexed by interpolation minus one: 1 gives Chord, 2 gives ChordSquareRoot and 3
                // gives Uniform.
                List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();
                knotStyles.Add(CurveKnotStyle.Chord);
                knotStyles.Add(CurveKnotStyle.ChordSquareRoot);
                knotStyles.Add(CurveKnotStyle.Uniform);

                // The list position of each curve equals its vertex index, and later code reads
                // nurbsCurves[j] for vertex j on that basis.
                for (int i = 0; i < meshes[0].Vertices.Count; i++)
                {
                    List<Point3d> points = new List<Point3d>();

                    for (int j = 0; j < meshes.Count; j++)
                    {
                        // Collects vertex i from each mesh in list order, so the path visits the
                        // meshes in sequence.
                        Point3d point = meshes[j].Vertices[i];
                        points.Add(point);
                    }

                    if (interpolation == 0)
                    {
                        Polyline polyline = new Polyline(points);
                        nurbsCurve = polyline.ToNurbsCurve();
                    }
                    else
                    {
                        // With too few points for the requested degree, this call may fail instead
                        // of returning a curve.
                        Curve notNurbsCurve = Curve.CreateInterpolatedCurve(points, degree, knotStyles[interpolation - 1]);

                        // A null result falls back to a polyline, so every vertex still gets
                        // exactly one curve and the indexing stays aligned.
                        nurbsCurve = notNurbsCurve != null ? notNurbsCurve.ToNurbsCurve() : new Polyline(points).ToNurbsCurve();
                    }

                    // Without this, PointAt would take parameters in the curve's own range rather
                    // than 0..1.
                    nurbsCurve.Domain = domain;
                    nurbsCurves.Add(nurbsCurve);
                }
            }


            if (!equalized)
            {
                // Parallel lists: for each factor, the lower mesh of its pair and the fraction
                // between that mesh and the next one.
                List<int> realIndex = new List<int>();
                List<double> realFactor = new List<double>();

                // remap normalized factors to integers
                if (normalized)
                {
                    // Maps 0..1 onto 0..Count-1. For example, with 5 meshes a factor of 0.5
                    // becomes 0 + 0.5 * 4 / 1 = 2.0, which is exactly mesh 2.
                    double factorMinSource = 0;
                    double factorMaxSource = 1;
                    double indexMinTarget = 0;
                    double indexMaxTarget = meshes.Count - 1;
                    for (int i = 0; i < factors.Count; i++)
                    {
                        // This overwrites the caller's factor list in place, and the colour
                        // helpers later read these remapped values.
                        factors[i] = indexMinTarget + (factors[i] - factorMinSource) * (indexMaxTarget - indexMinTarget) / (factorMaxSource - factorMinSource);
                    }
                }

                for (int i = 0; i < factors.Count; i++)
                {
                    // real mesh index = floor of index factor
                    int index = 0;
                    double factor = 0;
                    // Factors at or below 0 pin to the first mesh; factors at or above the last
                    // index pin to the end of the last pair, with index Count-2 and fraction 1, so
                    // index + 1 is always valid.
                    if (factors[i] <= 0)
                    {
                        index = 0;
                        factor = 0;
                    }
                    else if (factors[i] >= meshes.Count - 1)
                    {
                        index = meshes.Count - 2;
                        factor = 1;
                    }
                    else
                    {
                        // Between the bounds, the floor picks the pair and % 1 keeps the
                        // fractional part. For example, 2.5 gives pair 2–3 at 0.5, and 2.0 gives
                        // pair 2–3 at 0, which is mesh 2.
                        index = (int)Math.Floor(factors[i]);
                        factor = factors[i] % 1;
                    }
                    realIndex.Add(index);
                    realFactor.Add(factor);
                }

                // degree one curves bypass intersections
                if (interpolation == 0 || meshes.Count < 3 || degree == 1)
                {
                    // Each vertex moves straight from the lower mesh of the pair toward the upper
                    // one. For example, vertices (0,0,0) and (2,0,0) at fraction 0.5 give (1,0,0).
                    for (int i = 0; i < factors.Count; i++)
                    {
                        Mesh tween = new Mesh();
                        Point3d[] vPoints = new Point3d[meshes[0].Vertices.Count];
                        Point3d[] vPoint0 = meshes[realIndex[i]].Vertices.ToPoint3dArray();
                        Point3d[] vPoint1 = meshes[realIndex[i] + 1].Vertices.ToPoint3dArray();

                        for (int j = 0; j < vPoint0.Length; j++)
                        {
                            // linear interpolation
                            Vector3d vector = (vPoint1[j] - vPoint0[j]) * realFactor[i];
                            vPoints[j] = vPoint0[j] + vector;
                        }

                        tween.Vertices.AddVertices(vPoints);

                        // Faces are copied from the lower mesh of the pair; their vertex indices
                        // address the tween's vertices, which keep the source order.
                        tween.Faces.AddFaces(meshes[realIndex[i]].Faces.ToArray());
                        tween.Normals.ComputeNormals();
                        tween.FaceNormals.ComputeFaceNormals();
                        // Compact drops unused vertices and invalid faces, so the tween may hold
                        // fewer elements than the source if the faces leave some vertices
                        // unreferenced.
                        tween.Compact();

                        tweens.Add(tween);
                    }
                }
                else
                {
                    // create splits for multiple curves
                    List<Curve> intersections = new List<Curve>();
                    // split curves
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        // Splitting at the closest parameters of the interior meshes (1 to
                        // Count-2) cuts each path into Count-1 pieces, and piece k runs from mesh
                        // k to mesh k+1.
                        List<double> intersectionsParams = new List<double>();
                        for (int j = 1; j < meshes.Count - 1; j++)
                        {
                            double Cp;
                            nurbsCurves[i].ClosestPoint(meshes[j].Vertices[i], out Cp);
                            intersectionsParams.Add(Cp);
                        }

                        // Pieces are appended in flat order per vertex, so the piece for vertex j
                        // and pair k sits at j * (Count-1) + k.
                        Curve[] splits = nurbsCurves[i].Split(intersectionsParams);
                        // If splitting fails or gives the wrong number of pieces, an array of
                        // nulls of the expected length keeps the flat indexing aligned, and those
                        // vertices fall back to a straight blend below.
                        if (splits == null || splits.Length != meshes.Count - 1)
                        {
                            splits = new Curve[meshes.Count - 1];
                        }
                        intersections.AddRange(splits);
                    }

                    // tween meshes
                    for (int i = 0; i < factors.Count; i++)
                    {
                        Mesh tween = new Mesh();
                        Point3d[] vPoints = new Point3d[meshes[0].Vertices.Count];
                        for (int j = 0; j < meshes[0].Vertices.Count; j++)
                        {
                            // Worked index: with 4 meshes there are 3 pieces per vertex, so vertex
                            // 2 in pair 1 reads entry 2 * 3 + 1 = 7.
                            if (intersections[j * (meshes.Count - 1) + realIndex[i]] == null)
                            {
                                Point3d a = meshes[realIndex[i]].Vertices[j];
                                vPoints[j] = a + (meshes[realIndex[i] + 1].Vertices[j] - a) * realFactor[i];
                                continue;
                            }
                            // The piece is reset to 0..1 so the local fraction spans it from start
                            // to end.
                            intersections[j * (meshes.Count - 1) + realIndex[i]].Domain = domain;

                            // Weighted reads the fraction as a curve parameter, so spacing follows
                            // the curve's parameterization; otherwise the fraction is a share of
                            // the piece's arc length.
                            if (weighted)
                            {
                                vPoints[j] = intersections[j * (meshes.Count - 1) + realIndex[i]].PointAt(realFactor[i]);
                            }
                            else
                            {
                                vPoints[j] = intersections[j * (meshes.Count - 1) + realIndex[i]].PointAtNormalizedLength(realFactor[i]);
                            }
                        }

                        tween.Vertices.AddVertices(vPoints);

                        // Faces come from the lower mesh of the pair, as in the straight-blend
                        // branch.
                        tween.Faces.AddFaces(meshes[realIndex[i]].Faces.ToArray());
                        tween.Normals.ComputeNormals();
                        tween.FaceNormals.ComputeFaceNormals();
                        tween.Compact();
                        tweens.Add(tween);
                    }
                }



            }
            else
            {
                // remap normalized factors to integers
                if (!normalized)
                {
                    // Index-space factors are squeezed into 0..1 over the whole path. For example,
                    // with 5 meshes a factor of 2 becomes 2 / 4 = 0.5.
                    double factorMinSource = 0;
                    double factorMaxSource = meshes.Count - 1;
                    double indexMinTarget = 0;
                    double indexMaxTarget = 1;
                    for (int i = 0; i < factors.Count; i++)
                    {
                        // This also modifies the shared factor list in place, so the colour
                        // helpers receive 0..1 values in the equalized case.
                        factors[i] = indexMinTarget + (factors[i] - factorMinSource) * (indexMaxTarget - indexMinTarget) / (factorMaxSource - factorMinSource);
                    }
                }
                else
                {
                    // Normalized factors are only clamped to 0..1, because PointAt and
                    // PointAtNormalizedLength are given them directly.
                    for (int i = 0; i < factors.Count; i++)
                    {
                        if (factors[i] < 0)
                        {
                            factors[i] = 0;
                        }
                        else if (factors[i] > 1)
                        {
                            factors[i] = 1;
                        }
                    }
                }

                // Each vertex is evaluated on its whole path, ignoring where the interior meshes
                // sit on it. Faces come from mesh 0, and normals are computed in the final loop.
                for (int i = 0; i < factors.Count; i++)
                {
                    Mesh tween = new Mesh();
                    Point3d[] vPoints = new Point3d[meshes[0].Vertices.Count];
                    for (int j = 0; j < meshes[0].Vertices.Count; j++)
                    {
                        if (weighted)
                        {
                            vPoints[j] = nurbsCurves[j].PointAt(factors[i]);
                        }
                        else
                        {
                            vPoints[j] = nurbsCurves[j].PointAtNormalizedLength(factors[i]);
                        }

                    }

                    tween.Vertices.AddVertices(vPoints);

                    tween.Faces.AddFaces(meshes[0].Faces.ToArray());
                    tweens.Add(tween);
                }
            }


            // tween vertex colors

            if (colored != 0)
            {
                // Colours are applied only after all tween geometry exists, since they are written
                // into those meshes by index.
                List<Color> colors = new List<Color>();

                // check if there are any meshes without colors
                double colorSum = 0;
                for (int i = 0; i < meshes.Count; i++)
                {
                    // Adds up the colour counts of every mesh to compare against a full set.
                    colorSum += meshes[i].VertexColors.Count;
                }

                // The total must equal vertex count times mesh count; any other total skips
                // colouring with a warning but still outputs the meshes.
                if (colorSum != meshes[0].Vertices.Count * meshes.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Meshes must all have vertex colors assigned to them to tween mesh colors. Tweens will be made without mesh colors.");
                }
                else
                {

                    // The factor list reaching the helpers has already been remapped above: it is
                    // in index space when not equalized and in 0..1 when equalized.
                    if (colored == 1)
                        colors = TweenThroughMeshColorsFast(meshes, factors, equalized);
                    else
                        colors = TweenThroughMeshColorsAccurate(meshes, factors, normalized, equalized, weighted, degree, interpolation);

                    // The helpers append every factor for vertex 0, then every factor for vertex
                    // 1, and so on, so the colour for tween i and vertex j is at j * tweens.Count
                    // + i.
                    for (int i = 0; i < tweens.Count; i++)
                    {
                        for (int j = 0; j < meshes[0].Vertices.Count; j++)
                        {
                            // Worked index: with 3 tweens, vertex 2 of tween 1 reads entry 2 * 3 +
                            // 1 = 7.
                            tweens[i].VertexColors.SetColor(j, colors[j * tweens.Count + i]);
                        }
                    }
                }
            }


            // Runs after colouring for every tween, including the equalized ones, which skipped
            // normals and Compact when they were built.
            for (int i = 0; i < tweens.Count; i++)
            {
                tweens[i].Normals.ComputeNormals();
                tweens[i].FaceNormals.ComputeFaceNormals();
                tweens[i].Compact();
            }
            DA.SetDataList(0, tweens);
        }


        // function does not account for weighted distribution or the locations of the meshes
        private List<Color> TweenThroughMeshColorsFast(List<Mesh> meshes, List<double> factors, bool equalized)
        {
            // Blends each channel straight between the two colours of a pair, ignoring path shape,
            // and returns the colours vertex by vertex with all factors per vertex.
            List<Color> colors = new List<Color>();

            // remap normalized factors to integers
            if (equalized)
            {
                // In the equalized case SolveInstance left factors in 0..1, so they are scaled
                // back to index space to reuse the floor scheme. With 5 meshes, 0.5 becomes 2.0.
                // This writes into the caller's list.
                double factorMinSource = 0;
                double factorMaxSource = 1;
                double indexMinTarget = 0;
                double indexMaxTarget = meshes.Count - 1;
                for (int i = 0; i < factors.Count; i++)
                {
                    factors[i] = indexMinTarget + (factors[i] - factorMinSource) * (indexMaxTarget - indexMinTarget) / (factorMaxSource - factorMinSource);
                }
            }


            // Loops over mesh 0's colour count, and reads the same vertex index from every other
            // mesh.
            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                // A per-vertex copy is iterated, so the shared factor list is not changed inside
                // this loop.
                List<double> factorsCopy = new List<double>();
                factorsCopy.AddRange(factors);

                List<Color> cPoints = new List<Color>();
                for (int j = 0; j < meshes.Count; j++)
                {
                    // Rebuilds each colour from its four channels, giving a list of the vertex's
                    // colours in mesh order.
                    Color point = Color.FromArgb(
                        meshes[j].VertexColors[i].A,
                        meshes[j].VertexColors[i].R,
                        meshes[j].VertexColors[i].G,
                        meshes[j].VertexColors[i].B
                        );
                    cPoints.Add(point);
                }

                List<int> realIndex = new List<int>();
                List<double> realFactor = new List<double>();

                for (int j = 0; j < factorsCopy.Count; j++)
                {
                    // real mesh index = floor of index factor
                    int index = 0;
                    double factor = 0;
                    // Uses the same clamping as the geometry: values at or below 0 take the first
                    // colour, and values at or above the last index take the last colour through
                    // index Count-2 and fraction 1.
                    if (factorsCopy[j] <= 0)
                    {
                        index = 0;
                        factor = 0;
                    }
                    else if (factorsCopy[j] >= cPoints.Count - 1)
                    {
                        index = cPoints.Count - 2;
                        factor = 1;
                    }
                    else
                    {
                        index = (int)Math.Floor(factorsCopy[j]);
                        factor = factorsCopy[j] % 1;
                    }
                    realIndex.Add(index);
                    realFactor.Add(factor);
                }


                // tween vertex colors
                for (int j = 0; j < factorsCopy.Count; j++)
                {
                    int firstA = cPoints[realIndex[j]].A;
                    int firstR = cPoints[realIndex[j]].R;
                    int firstG = cPoints[realIndex[j]].G;
                    int firstB = cPoints[realIndex[j]].B;
                    int secondA = cPoints[realIndex[j] + 1].A;
                    int secondR = cPoints[realIndex[j] + 1].R;
                    int secondG = cPoints[realIndex[j] + 1].G;
                    int secondB = cPoints[realIndex[j] + 1].B;

                    // Convert.ToInt32 rounds to the nearest integer, with ties going to even. For
                    // example, R 100 to 200 at 0.25 gives 125, and blends of values in 0..255 stay
                    // in range.
                    int A = Convert.ToInt32(firstA + realFactor[j] * (secondA - firstA));
                    int R = Convert.ToInt32(firstR + realFactor[j] * (secondR - firstR));
                    int G = Convert.ToInt32(firstG + realFactor[j] * (secondG - firstG));
                    int B = Convert.ToInt32(firstB + realFactor[j] * (secondB - firstB));

                    Color color = Color.FromArgb(A, R, G, B);
                    colors.Add(color);
                }
            }

            return colors;
        }


        /// <summary>
        /// For each vertex, builds a curve through its colours treated as RGB points, evaluates it
        /// like the geometry paths, and blends alpha separately. It returns colours vertex by
        /// vertex with all factors per vertex, and expects factors in index space unless equalized,
        /// where they are 0..1.
        /// </summary>
        private List<Color> TweenThroughMeshColorsAccurate(List<Mesh> meshes, List<double> factors, bool normalized, bool equalized, bool weighted, int degree, int interpolation)
        {
            List<Color> colors = new List<Color>();

            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                // The copy matters because the equalized branch overwrites factorsCopy[j] with a
                // curve parameter.
                List<double> factorsCopy = new List<double>();
                factorsCopy.AddRange(factors);

                List<Color> cPoints = new List<Color>();
                for (int j = 0; j < meshes.Count; j++)
                {
                    // Colours are taken in mesh order, so colour k belongs to mesh k.
                    cPoints.Add(meshes[j].VertexColors[i]);
                }


                Point3d tweenColor = new Point3d();
                Color color = new Color();


                Interval domain = new Interval(0, 1);
                NurbsCurve nurbsCurve = null;
                List<Point3d> nurbsCurvePoints = new List<Point3d>();


                // Same rule as for the geometry: a curve is built unless the path is degree 1,
                // linear, through fewer than three colours and not equalized.
                if (!(interpolation == 0 && cPoints.Count < 3) || !(degree == 1) || equalized)
                {
                    List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();
                    knotStyles.Add(CurveKnotStyle.Chord);
                    knotStyles.Add(CurveKnotStyle.ChordSquareRoot);
                    knotStyles.Add(CurveKnotStyle.Uniform);

                    for (int j = 0; j < cPoints.Count; j++)
                    {
                        int r = cPoints[j].R;
                        int g = cPoints[j].G;
                        int b = cPoints[j].B;

                        // Only R, G and B become coordinates; alpha is never on the curve and is
                        // always blended linearly.
                        Point3d point = new Point3d(r, g, b);
                        nurbsCurvePoints.Add(point);

                    }

                    if (interpolation == 0)
                    {
                        Polyline polyline = new Polyline(nurbsCurvePoints);
                        nurbsCurve = polyline.ToNurbsCurve();
                    }
                    else
                    {
                        // Uses the same knot-style selection and null fallback as the geometry
                        // paths.
                        Curve notNurbsCurve = Curve.CreateInterpolatedCurve(nurbsCurvePoints, degree, knotStyles[interpolation - 1]);

                        nurbsCurve = notNurbsCurve != null ? notNurbsCurve.ToNurbsCurve() : new Polyline(nurbsCurvePoints).ToNurbsCurve();
                    }

                    // Reparameterizing to 0..1 lets the equalized branch compare factors with the
                    // 0 and 1 bounds it adds.
                    nurbsCurve.Domain = domain;
                }


                if (!equalized)
                {
                    List<int> realIndex = new List<int>();
                    List<double> realFactor = new List<double>();

                    for (int j = 0; j < factorsCopy.Count; j++)
                    {
                        // real mesh index = floor of index factor
                        int index = 0;
                        double factor = 0;
                        // Uses the same index-space clamping as the geometry and the fast helper,
                        // so every factor maps to a valid pair.
                        if (factorsCopy[j] <= 0)
                        {
                            index = 0;
                            factor = 0;
                        }
                        else if (factorsCopy[j] >= cPoints.Count - 1)
                        {
                            index = cPoints.Count - 2;
                            factor = 1;
                        }
                        else
                        {
                            index = (int)Math.Floor(factorsCopy[j]);
                            factor = factorsCopy[j] % 1;
                        }
                        realIndex.Add(index);
                        realFactor.Add(factor);
                    }


                    // Equal consecutive colours leave fewer curve pieces than colour pairs, so such
                    // a vertex blends its colours straight.
                    if (interpolation == 0 || cPoints.Count < 3 || degree == 1 || nurbsCurvePoints.Where((p, k) => k > 0 && p == nurbsCurvePoints[k - 1]).Any())
                    {
                        // Straight ARGB blend per pair, identical to the fast helper.
                        for (int j = 0; j < factorsCopy.Count; j++)
                        {
                            int firstA = cPoints[realIndex[j]].A;
                            int firstR = cPoints[realIndex[j]].R;
                            int firstG = cPoints[realIndex[j]].G;
                            int firstB = cPoints[realIndex[j]].B;
                            int secondA = cPoints[realIndex[j] + 1].A;
                            int secondR = cPoints[realIndex[j] + 1].R;
                            int secondG = cPoints[realIndex[j] + 1].G;
                            int secondB = cPoints[realIndex[j] + 1].B;

                            int A = Convert.ToInt32(firstA + realFactor[j] * (secondA - firstA));
                            int R = Convert.ToInt32(firstR + realFactor[j] * (secondR - firstR));
                            int G = Convert.ToInt32(firstG + realFactor[j] * (secondG - firstG));
                            int B = Convert.ToInt32(firstB + realFactor[j] * (secondB - firstB));


                            color = Color.FromArgb(A, R, G, B);
                            colors.Add(color);
                        }
                    }
                    else
                    {

                        // create splits for the curve
                        List<double> intersectionsParams = new List<double>();
                        // Interior colours (1 to Count-2) give the split parameters, so piece k
                        // spans colour k to colour k+1.
                        for (int j = 1; j < cPoints.Count - 1; j++)
                        {
                            double Cp;
                            nurbsCurve.ClosestPoint(nurbsCurvePoints[j], out Cp);
                            intersectionsParams.Add(Cp);
                        }

                        Curve[] splits = nurbsCurve.Split(intersectionsParams);


                        for (int j = 0; j < factorsCopy.Count; j++)
                        {
                            // Reset to 0..1 so the local fraction spans the piece.
                            splits[realIndex[j]].Domain = domain;


                            if (weighted)
                            {
                                // Weighted takes the RGB point at the parameter fraction.
                                tweenColor = splits[realIndex[j]].PointAt(realFactor[j]);

                                Interval domainHalf = new Interval(0, realFactor[j]);
                                // The arc length up to that parameter, divided by the piece's full
                                // length below, replaces the fraction used for alpha. For example,
                                // if the first half of the parameter range covers 30% of the
                                // length, alpha blends at 0.3.
                                double weightedLengthCurve = splits[realIndex[j]].GetLength(domainHalf);


                                // remap curve weight
                                double factorMinSource = 0;
                                double factorMaxSource = splits[realIndex[j]].GetLength();
                                double indexMinTarget = 0;
                                double indexMaxTarget = 1;


                                double realFactorNew = indexMinTarget + (weightedLengthCurve - factorMinSource) * (indexMaxTarget - indexMinTarget) / (factorMaxSource - factorMinSource);
                                realFactor[j] = realFactorNew;
                            }
                            else
                            {
                                // Unweighted takes the point at that share of arc length, and
                                // alpha uses the same fraction unchanged.
                                tweenColor = splits[realIndex[j]].PointAtNormalizedLength(realFactor[j]);
                            }




                            int firstA = cPoints[realIndex[j]].A;
                            int secondA = cPoints[realIndex[j] + 1].A;

                            int A = Convert.ToInt32(firstA + realFactor[j] * (secondA - firstA));
                            // The curve point is rounded per channel; an interpolated curve can
                            // pass outside the 0..255 range of its points.
                            int R = Convert.ToInt32(tweenColor.X);
                            int G = Convert.ToInt32(tweenColor.Y);
                            int B = Convert.ToInt32(tweenColor.Z);

                            // clamp colors
                            R = R > 255 ? 255 : R;
                            // Color.FromArgb rejects channel values outside 0..255, so each
                            // channel is clamped first.
                            R = R < 0 ? 0 : R;
                            G = G > 255 ? 255 : G;
                            G = G < 0 ? 0 : G;
                            B = B > 255 ? 255 : B;
                            B = B < 0 ? 0 : B;

                            color = Color.FromArgb(A, R, G, B);
                            colors.Add(color);
                        }
                    }
                }
                else
                {
                    // Here factorsCopy holds 0..1 values measured along the whole colour curve.
                    for (int j = 0; j < factorsCopy.Count; j++)
                    {

                        // t values for points along the equalized curve
                        if (factorsCopy[j] <= 0)
                        {
                            // Factors outside 0..1 take the curve's end points.
                            tweenColor = nurbsCurve.PointAtStart;
                        }
                        else if (factorsCopy[j] >= 1)
                        {
                            tweenColor = nurbsCurve.PointAtEnd;
                        }
                        else
                        {
                            // Weighted uses the factor as a curve parameter directly, so it is
                            // already in the same space as the closest-point parameters below.
                            if (weighted)
                            {
                                // get t value of weighted t
                                tweenColor = nurbsCurve.PointAt(factorsCopy[j]);
                            }
                            else
                            {
                                // get t value of normalized length
                                tweenColor = nurbsCurve.PointAtNormalizedLength(factorsCopy[j]);

                                // Converts the length fraction into the matching curve parameter,
                                // so the segment search below compares parameters with parameters.
                                double temp = 0;
                                nurbsCurve.NormalizedLengthParameter(factorsCopy[j], out temp);
                                factorsCopy[j] = temp;
                            }
                        }



                        // split nurbscurves and compare t values of closest point
                        List<double> estimatedClosestTs = new List<double>();

                        // add t values bounds
                        estimatedClosestTs.Add(0);
                        // Collects the parameters of the interior colours; with the added 0 and 1
                        // the list has Count+1 entries, one boundary per colour.
                        for (int k = 1; k < cPoints.Count - 1; k++)
                        {
                            double intersectionParam = 0;
                            nurbsCurve.ClosestPoint(nurbsCurvePoints[k], out intersectionParam);
                            estimatedClosestTs.Add(intersectionParam);
                        }
                        estimatedClosestTs.Add(1);


                        // Finds which colour pair the parameter falls in, which is needed for the
                        // alpha blend.
                        int tIndex = 0;
                        if (factorsCopy[j] <= 0)
                        {
                            tIndex = 0;
                        }
                        else if (factorsCopy[j] >= 1)
                        {
                            tIndex = cPoints.Count - 2;
                        }
                        else
                        {
                            // Takes the first boundary at or above the factor and steps back one.
                            // For example, with boundaries [0, 0.4, 1] a factor of 0.6 stops at
                            // k=2, giving pair 1.
                            for (int k = 0; k < estimatedClosestTs.Count; k++)
                            {
                                if (factorsCopy[j] <= estimatedClosestTs[k])
                                {
                                    tIndex = k - 1;
                                    break;
                                }
                            }
                        }


                        // remap factor value between color interval
                        double factorMinSource = 0;
                        double factorMaxSource = estimatedClosestTs[tIndex + 1];
                        double indexMinTarget = 0;
                        double indexMaxTarget = 1;

                        // The parameter is rescaled within its pair; continuing that example, (0.6
                        // - 0.4) / (1 - 0.4) = 0.333.
                        factorMinSource = estimatedClosestTs[tIndex];
                        factorMaxSource = estimatedClosestTs[tIndex + 1];
                        indexMinTarget = 0;
                        indexMaxTarget = 1;

                        double factor = 0;
                        factor = indexMinTarget + (factorsCopy[j] - factorMinSource) * (indexMaxTarget - indexMinTarget) / (factorMaxSource - factorMinSource);
                        // The negated test also turns NaN into 0; NaN arises when both boundaries
                        // coincide and the factor equals them.
                        if (!(factor > 0))
                        {
                            factor = 0;
                        }
                        // A division by coinciding boundaries can also give infinity, which this
                        // caps at 1.
                        if (factor >= 1)
                        {
                            factor = 1;
                        }

                        // lerp colors
                        int firstA = cPoints[tIndex].A;
                        int secondA = cPoints[tIndex + 1].A;
                        int A = Convert.ToInt32(firstA + (secondA - firstA) * factor);
                        int R = Convert.ToInt32(tweenColor.X);
                        int G = Convert.ToInt32(tweenColor.Y);
                        int B = Convert.ToInt32(tweenColor.Z);

                        // clamp colors
                        R = R > 255 ? 255 : R;
                        R = R < 0 ? 0 : R;
                        G = G > 255 ? 255 : G;
                        G = G < 0 ? 0 : G;
                        B = B > 255 ? 255 : B;
                        B = B < 0 ? 0 : B;


                        color = Color.FromArgb(A, R, G, B);
                        colors.Add(color);

                    }

                }

            }

            return colors;
        }

        /// <summary>
        /// Bitmap shown on the component, taken from the project's resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwnThruMshsIcon;
            }
        }


        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }


        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so it must stay
        /// constant.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("221ee6f6-1f1d-4734-9c21-1ebdb5608531"); }
        }
    }
}
