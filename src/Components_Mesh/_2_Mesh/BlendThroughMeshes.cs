/*
 * Builds a Grasshopper component that blends a list of meshes into one mesh. Each vertex index
 * moves along its own path, which runs through that vertex's position in every input mesh in list
 * order, and one factor is given per vertex index. SolveInstance reads and corrects the inputs,
 * can append the first mesh again to close the paths, and then builds one path curve per vertex
 * index: a polyline or an interpolated curve, reparameterized to 0..1. Without Equalized, each
 * factor becomes a segment index plus a fraction, evaluated on a straight segment or on a split
 * piece of the path; with Equalized, it is a 0..1 position along the whole path. The result reuses
 * the first mesh's faces, and when coloring is on, one of two color helpers blends vertex colors
 * using the factors list as SolveInstance has already rescaled it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    /// <summary>
    /// A Grasshopper component whose inputs are read by position in SolveInstance, so the
    /// registration order below fixes what indices 0 through 8 mean.
    /// </summary>
    public class BlendThroughMeshes : GH_Component
    {
        //Constructor
        public BlendThroughMeshes() : base("Blend Through Meshes", "BlndThruMshs",
            "Blend through a set of meshes by their vertices with a set of blend factors where each factor controls " +
            "the blend amount through each set of vertices which share the same vertex index across the meshes, meshes must have the same topology." +
            " Can also blend mesh vertex colors.", "Braravel", "Mesh") { }

        //Input/Outputs
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Registration order matches the DA index used for each value in SolveInstance: meshes
            // 0, factors 1, normalized 2, equalized 3, weighted 4, loopback 5, degree 6,
            // interpolation 7, colored 8.
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to blend through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factors", "F", "Blend factors, one factor for each set of vertices which share the " +
            "same vertex index across the meshes" + Environment.NewLine + "(0.0 = Mesh at M start vertices, 1.0 = Mesh at M end " +
            "vertices), unless Normalized is False", GH_ParamAccess.list);
            // Defaults to true, so factors are read in 0..1 unless this is set False;
            // SolveInstance then rescales them into or out of the 0..Count-1 index range depending
            // on Equalized.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Mesh at index 0 vertices, " +
            "Index number of last mesh = Mesh at last index vertices)" + Environment.NewLine + Environment.NewLine +
            "The blend factor range from one mesh's vertices to the next mesh's vertices "
            + "in the list is:" + Environment.NewLine +
            "Index number of a mesh = the vertices of the mesh at that index, Index number of the next "+
            "mesh = the vertices of the next mesh in the list, factors between the mesh index "+
            "numbers will be the corresponding mesh vertex blends." + Environment.NewLine + Environment.NewLine +
            "For instance:" + Environment.NewLine+"A blend factor of 2.5 will result in blend mesh"+
            " vertices halfway between the mesh at index 2's vertices and a mesh at index 3's vertices.",
            GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, blend distribution is evaluated along the vertex " +
            "blend paths without considering the locations of the input mesh sets vertices",
            GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, blend distribution is weighted by the input mesh sets " +
            "vertices and the vertex blend paths curvatures",
            GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the blend path to continue from the end back to the start" +
            " as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the blend factor range maximum by 1)",
            GH_ParamAccess.item, false);
            // Non-positive or even values are corrected in SolveInstance: the absolute value is
            // taken, and 1 is added if the result is zero or even.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the vertex blend paths, degree should be a positive odd number",
            GH_ParamAccess.item, 3);
            // Values 1 to 3 pick an entry of the knot-style list in SolveInstance by interpolation
            // - 1; out-of-range values fall back to 0.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the vertex blend paths are interpolated" + Environment.NewLine + Environment.NewLine+
            "0 = Linear" +Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform",
            GH_ParamAccess.item, 0);
            // A value of 1 calls TweenThroughMeshColorsFast and 2 calls
            // TweenThroughMeshColorsAccurate; any other value is reset to 0 and no colors are
            // blended.
            pManager.AddIntegerParameter("Colored Type", "C", "Determines how mesh vertex colors are blended" + Environment.NewLine + Environment.NewLine+
            "0 = None" + Environment.NewLine + "1 = Fast" + Environment.NewLine + "2 = Accurate", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Registered as a list, but SolveInstance sets a single mesh at index 0.
            pManager.AddMeshParameter("Blend", "B", "Resulting blend mesh", GH_ParamAccess.list);
        }

        //Main
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Variable declarations
            List<Mesh> meshes = new List<Mesh> { };
            // Held as a double so the mean vertex count below is not an integer division; it is
            // also the target length when the factors list is padded.
            double sumSetVertexCount = 0;
            DA.GetDataList(0, meshes);
            List<double> factors = new List<double> { };
            DA.GetDataList(1,factors);
            bool normalized = false;
            DA.GetData(2, ref normalized);
            bool equalized = false;
            DA.GetData(3, ref equalized);
            bool weighted = false;
            DA.GetData(4, ref weighted);
            bool loopback = false;
            DA.GetData(5, ref loopback);
            int degree = 0;
            DA.GetData(6, ref degree);
            int interpolation = 0;
            DA.GetData(7, ref interpolation);
            int colored = 0;
            DA.GetData(8, ref colored);
            // Starts empty; vertices and faces are added in whichever blend branch runs.
            Mesh Blend = new Mesh();
            //Check errors
            for (int i = 0; i < meshes.Count; i++)
            {
                sumSetVertexCount += meshes[i].Vertices.Count;
            }
            // Compares the mean vertex count with the first mesh's count, and any difference stops
            // the solve. Only vertex counts are looked at; faces are not compared.
            if (sumSetVertexCount / meshes.Count != meshes[0].Vertices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "Blend Through Meshes requires meshes to have the same topology.");
                return;
            }
            // Runs after the count check, which a single mesh always passes; with one mesh there
            // is no segment to blend along.
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "Blend Through Meshes requires atleast two meshes. Blends will be null in lists containing only one mesh.");
                return;
            }
            if (interpolation < 0 || interpolation > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolation = 0;
            }
            if (colored < 0 || colored > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "Valid coloring values are 0,1,2. None coloring will be used because the current coloring value is not in this range.");
                colored = 0;
            }
            // Example: -4 becomes 4, which is even, so it ends as 5; 0 ends as 1; 7 is kept.
            degree = Math.Abs(degree);
            if (degree <= 0 || degree % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                degree += 1;
            }
            // This only warns. The straight-line branches below never read the Weighted flag, so
            // the blend goes ahead unweighted.
            if (((interpolation == 0 || meshes.Count < 3) || degree == 1) && weighted && !equalized)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "Linear interpolation and degree 1 vertex blend paths cannot be weighted, weighted distribution requires a vertex blend path with curvature.");
            }
            // Pads the list with copies of the last factor up to the summed vertex count of all
            // meshes, which is at least the per-mesh count the loops read. Example: two 4-vertex
            // meshes and factors {0.5} give eight entries of 0.5, so every vertex index uses 0.5.
            if (factors.Count < sumSetVertexCount)
            {
                double factorCountSub = Math.Abs(factors.Count - sumSetVertexCount);
                for (int i = 0; i < factorCountSub; i++)
                {
                    factors.Add(factors[factors.Count - 1]);
                }
            }
            // Appending the first mesh again makes each vertex path return to its start and adds
            // one to meshes.Count, which widens the index range by 1. The color count check later
            // also counts this copy.
            if (loopback)
            {
                meshes.Add(meshes[0]);
            }
            // Every path curve is reparameterized to this 0..1 domain, so factors and split
            // parameters share one scale.
            Interval domain = new Interval(0.0, 1.0);
            NurbsCurve curve = null;
            List<NurbsCurve> curves = new List<NurbsCurve>();
            // Curves are built unless all of these hold: not equalized, linear interpolation with
            // fewer than three meshes, and degree 1. Whenever a branch below reads curves, this
            // condition is true.
            if (equalized || !(interpolation == 0 && meshes.Count < 3) || degree != 1)
            {
                List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();
                // Entry 0 serves interpolation 1, entry 1 serves 2 and entry 2 serves 3. With
                // loopback the periodic styles are used, so the interpolated path is built as a
                // closed curve.
                if (!loopback)
                {
                    CurveKnotStyle knotStyle0 = CurveKnotStyle.Chord;
                    CurveKnotStyle knotStyle1 = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle knotStyle2 = CurveKnotStyle.Uniform;
                    knotStyles.Add(knotStyle0);
                    knotStyles.Add(knotStyle1);
                    knotStyles.Add(knotStyle2);
                }
                else
                {
                    CurveKnotStyle knotStyle0 = CurveKnotStyle.ChordPeriodic;
                    CurveKnotStyle knotStyle1 = CurveKnotStyle.ChordSquareRootPeriodic;
                    CurveKnotStyle knotStyle2 = CurveKnotStyle.UniformPeriodic;
                    knotStyles.Add(knotStyle0);
                    knotStyles.Add(knotStyle1);
                    knotStyles.Add(knotStyle2);
                }
                // One path per vertex index i, through vertex i of each mesh in list order, so
                // curves[i] lines up with vertex i.
                for (int i = 0; i < meshes[0].Vertices.Count; i++)
                {
                    List<Point3d> controlPoints = new List<Point3d> { };
                    for (int j = 0; j < meshes.Count; j++)
                    {
                        Point3d controlPoint = meshes[j].Vertices[i];
                        controlPoints.Add(controlPoint);
                    }
                    // Linear interpolation gives a polyline, whose corners sit exactly on the
                    // meshes' vertices.
                    if (interpolation == 0)
                    {
                        Polyline pLine = new Polyline(controlPoints);
                        curve = pLine.ToNurbsCurve();
                    }
                    else
                    {
                        Curve crv = Curve.CreateInterpolatedCurve(controlPoints, degree, knotStyles[interpolation - 1]);
                        // If the interpolated curve comes back null, a polyline through the same
                        // points is used, so every vertex index still gets a curve.
                        curve = crv != null ? crv.ToNurbsCurve() : new Polyline(controlPoints).ToNurbsCurve();
                    }
                    // Assigning the domain rescales the curve's parameters to 0..1 without
                    // changing its shape.
                    curve.Domain = domain;
                    curves.Add(curve);
                }
            }
            //Blend point by factor and closest knots, no curves created
            #region First
            if (!equalized)
            {
                List<int> lowIndices;
                List<double> incrementRemainders;
                // Maps 0..1 onto 0..Count-1 so that a factor counts meshes. Example: with three
                // meshes, 0.75 becomes 0.75 * 2 = 1.5. Only the first Vertices.Count entries are
                // rescaled.
                if (normalized)
                {
                    double oMin = 0.0;
                    double oMax = 1.0;
                    double nMin = 0.0;
                    double nMax = meshes.Count - 1;
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        factors[i] = (nMin + (factors[i] - oMin) * (nMax - nMin) / (oMax - oMin));

                    }
                }
                lowIndices = new List<int> { };
                incrementRemainders = new List<double> { };
                // Splits each index-space factor into the mesh before it (lowIndex) and the
                // fraction toward the next mesh. Example with three meshes: 1.5 gives lowIndex 1
                // and remainder 0.5; 5 clamps to lowIndex 1 and remainder 1.0; -2 clamps to 0 and
                // 0.0. lowIndex + 1 therefore always stays a valid mesh index.
                for (int i = 0; i < meshes[0].Vertices.Count; i++)
                {
                    int lowIndex = 0;
                    double incrementRemainder = 0.0;
                    if (factors[i] <= 0)
                    {
                        lowIndex = 0;
                        incrementRemainder = 0.0;
                    }
                    else if (factors[i] >= meshes.Count-1)
                    {
                        lowIndex = meshes.Count - 2;
                        incrementRemainder = 1.0;
                    }
                    else
                    {
                        lowIndex = (int)Math.Floor(factors[i]);
                        // The factor is positive here, so % 1 leaves its fractional part in 0..1.
                        incrementRemainder = factors[i] % 1;
                    }
                    lowIndices.Add(lowIndex);
                    incrementRemainders.Add(incrementRemainder);
                }
                //Blend point by factor and closest knots, no curves created
                #region Second
                if (((interpolation == 0 || meshes.Count < 3) || degree == 1))
                {
                    // Straight-line case: each vertex moves along the segment between its
                    // positions in meshes lowIndex and lowIndex + 1; a remainder of 0.25 places it
                    // a quarter of the way along.
                    Point3d[] blendVertices = new Point3d[meshes[0].Vertices.Count];
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        Point3d a = meshes[lowIndices[i]].Vertices[i];
                        Point3d b = meshes[lowIndices[i] + 1].Vertices[i];
                        Vector3d ab = (b - a) * incrementRemainders[i];
                        blendVertices[i] = a + ab;
                    }
                    Blend.Vertices.AddVertices(blendVertices);
                    // Faces are copied from the first mesh, so the blended vertices must follow
                    // the same vertex order in every mesh.
                    Blend.Faces.AddFaces(meshes[0].Faces.ToArray());
                    Blend.Normals.ComputeNormals();
                    Blend.FaceNormals.ComputeFaceNormals();
                    Blend.Compact();
                }
                #endregion
                //Blend point by factor and closest knots, curves need splitting at closest points to knots
                #region Third
                else
                {
                    List<Curve> splitCurves = new List<Curve> { };
                    Point3d[] blendVertices;
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        // The split points are parameter 0 plus the closest parameter on the path
                        // to each interior mesh's vertex, so each piece runs between two
                        // consecutive meshes.
                        List<double> splits = new List<double> { 0 };
                        for (int j = 1; j < meshes.Count - 1; j++)
                        {
                            double closestPointOnCrv = 0;
                            curves[i].ClosestPoint(meshes[j].Vertices[i], out closestPointOnCrv);
                            splits.Add(closestPointOnCrv);
                        }
                        Curve[] splitCurve = curves[i].Split(splits);
                        // The flat splitCurves list is indexed as i * (Count - 1) + lowIndex, so
                        // each vertex must add exactly Count - 1 pieces. Any other result from
                        // Split is replaced by SplitBySegments, which always returns that many
                        // pieces, possibly with null entries.
                        if (splitCurve == null || splitCurve.Length != meshes.Count - 1)
                        {
                            splitCurve = SplitBySegments(curves[i], splits, meshes.Count - 1);
                        }
                        splitCurves.AddRange(splitCurve);
                    }
                    blendVertices = new Point3d[meshes[0].Vertices.Count];
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        // A null piece, left where two split parameters did not increase, falls
                        // back to the straight blend between the two meshes.
                        if (splitCurves[i * (meshes.Count - 1) + lowIndices[i]] == null)
                        {
                            Point3d a = meshes[lowIndices[i]].Vertices[i];
                            Point3d b = meshes[lowIndices[i] + 1].Vertices[i];
                            blendVertices[i] = a + (b - a) * incrementRemainders[i];
                            continue;
                        }
                        // Reparameterizing the piece to 0..1 lets the remainder serve directly as
                        // its parameter.
                        splitCurves[i * (meshes.Count - 1) + lowIndices[i]].Domain = domain;
                        // Weighted evaluates by parameter, so spacing follows the curve's
                        // parameterization. Otherwise the remainder is a fraction of the piece's
                        // arc length.
                        if (weighted)
                        {
                            blendVertices[i] = splitCurves[i * (meshes.Count - 1) + lowIndices[i]].PointAt(incrementRemainders[i]);
                        }
                        else
                        {
                            blendVertices[i] = splitCurves[i * (meshes.Count - 1) + lowIndices[i]].PointAtNormalizedLength(incrementRemainders[i]);
                        }
                    }
                    Blend.Vertices.AddVertices(blendVertices);
                    Blend.Faces.AddFaces(meshes[0].Faces.ToArray());
                    Blend.Normals.ComputeNormals();
                    Blend.FaceNormals.ComputeFaceNormals();
                    Blend.Compact();
                }
                #endregion
            }
            #endregion
            //Blend point by factor, no knot calculations
            #region Fourth
            else
            {
                Point3d[] blendVertices;
                // Equalized reads a factor as a position along the whole path. Non-normalized
                // factors are divided down from 0..Count-1; with four meshes, 1.5 becomes 0.5.
                if (!normalized)
                {
                    double oMin = 0.0;
                    double oMax = meshes.Count - 1;
                    double nMin = 0;
                    double nMax = 1;
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        factors[i] = (nMin + (factors[i] - oMin) * (nMax - nMin) / (oMax - oMin));

                    }
                }
                else
                {
                    // Normalized factors are clamped to 0..1 instead.
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        if (factors[i]<0)
                        {
                            factors[i] = 0;
                        }
                        else if (factors[i]>1)
                        {
                            factors[i] = 1;
                        }
                    }
                }
                blendVertices = new Point3d[meshes[0].Vertices.Count];
                // Each vertex is evaluated on its full, unsplit path, so where the input meshes'
                // vertices lie along the path does not shape the spacing.
                for (int i = 0; i < meshes[0].Vertices.Count; i++)
                {
                    if (weighted)
                    {
                        blendVertices[i] = curves[i].PointAt(factors[i]);
                    }
                    else
                    {
                        blendVertices[i] = curves[i].PointAtNormalizedLength(factors[i]);
                    }
                    
                }
                Blend.Vertices.AddVertices(blendVertices);
                Blend.Faces.AddFaces(meshes[0].Faces.ToArray());
                Blend.Normals.ComputeNormals();
                Blend.FaceNormals.ComputeFaceNormals();
                Blend.Compact();
            }
            #endregion
            #region Seventh/Eighth/Ninth
            // Colors are blended after the geometry, using the factors list as rescaled above:
            // index space without Equalized, 0..1 with it.
            if (colored != 0)
            {
                List<Color> colors = new List<Color> { };
                double setColoredZero = 0;
                for (int i = 0; i < meshes.Count; i++)
                {
                    setColoredZero += meshes[i].VertexColors.Count;
                }
                // Every mesh, including a loopback copy, must carry one color per vertex;
                // otherwise the mesh is output without colors.
                if (setColoredZero != meshes[0].Vertices.Count*meshes.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "Meshes must all have vertex colors assigned to them to blend mesh colors. Blends will be made without mesh colors.");
                }
                else
                {
                    if (colored == 1)
                    {
                        // The Fast helper receives the same list object and, when equalized,
                        // rescales it in place.
                        colors = TweenThroughMeshColorsFast(meshes, factors, equalized);
                    }
                    else
                    {
                        colors = TweenThroughMeshColorsAccurate(meshes, factors, normalized, equalized, weighted, loopback,
                            degree, interpolation);
                    }

                    // Colors are written by vertex index, matching the order of the blended
                    // vertices.
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        Blend.VertexColors.SetColor(i, colors[i]);
                    }
                }
            }
            #endregion
            // Runs after the colors are set, on every path that reaches this point.
            Blend.Normals.ComputeNormals();
            Blend.FaceNormals.ComputeFaceNormals();
            Blend.Compact();
            DA.SetData(0, Blend);
        }

        /// <summary>
        /// Cuts a curve into count pieces between consecutive split parameters; the last piece ends
        /// at the curve's domain end. Example: splits {0, 0.4, 0.7} with count 3 give pieces
        /// 0..0.4, 0.4..0.7 and 0.7..1. A piece whose end does not exceed its start is null, so
        /// callers check for null before use.
        /// </summary>
        private static Curve[] SplitBySegments(Curve crv, List<double> splits, int count)
        {
            Curve[] pieces = new Curve[count];
            for (int k = 0; k < count; k++)
            {
                double t0 = splits[k];
                double t1 = k + 1 < splits.Count ? splits[k + 1] : crv.Domain.Max;
                pieces[k] = t1 > t0 ? crv.Trim(t0, t1) : null;
            }
            return pieces;
        }

        //Color Tweening Method Fast
        #region Fifth
        private List<Color> TweenThroughMeshColorsFast(List<Mesh> meshes, List<double> factors, bool equalized)
        {
            // Blends the A, R, G and B channels in a straight line between the colors of the two
            // meshes on either side of the factor, using the same lowIndex and remainder rule as
            // the geometry.
            List<Color> resultColors = new List<Color> { };
            // Equalized factors arrive in 0..1 and are stretched back into mesh-index space; this
            // writes into the caller's factors list.
            if (equalized)
            {
                double oMin = 0.0;
                double oMax = 1.0;
                double nMin = 0.0;
                double nMax = meshes.Count - 1;
                for (int i = 0; i < factors.Count; i++)
                {
                    factors[i] = (nMin + (factors[i] - oMin) * (nMax - nMin) / (oMax - oMin));

                }
            }
            List<double> increments = new List<double> { };
            // The per-vertex loop reads this copy, which starts from the already rescaled values.
            increments.AddRange(factors);
            
            // Loops over the first mesh's color count, which SolveInstance checked equals its
            // vertex count.
            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                List<Color> colors = new List<Color> { };
                for (int j = 0; j < meshes.Count; j++)
                {
                    colors.Add(meshes[j].VertexColors[i]);
                }
                int lowIndex = 0;
                double incrementRemainder = 0.0;
                if (increments[i] <= 0)
                {
                    lowIndex = 0;
                    incrementRemainder = 0.0;
                }
                else if (increments[i] >= colors.Count-1)
                {
                    lowIndex = colors.Count - 2;
                    incrementRemainder = 1.0;
                }
                else
                {
                    lowIndex = (int)Math.Floor(increments[i]);
                    incrementRemainder = increments[i] % 1;
                }
                int aLow = colors[lowIndex].A;
                int rLow = colors[lowIndex].R;
                int gLow = colors[lowIndex].G;
                int bLow = colors[lowIndex].B;
                int aHigh = colors[lowIndex + 1].A;
                int rHigh = colors[lowIndex + 1].R;
                int gHigh = colors[lowIndex + 1].G;
                int bHigh = colors[lowIndex + 1].B;
                // Convert.ToInt32 rounds to the nearest integer, with ties going to even. Example:
                // low 0, high 255 and remainder 0.5 give 127.5, which becomes 128.
                int aBlend = Convert.ToInt32(aLow + incrementRemainder * (aHigh - aLow));
                int rBlend = Convert.ToInt32(rLow + incrementRemainder * (rHigh - rLow));
                int gBlend = Convert.ToInt32(gLow + incrementRemainder * (gHigh - gLow));
                int bBlend = Convert.ToInt32(bLow + incrementRemainder * (bHigh - bLow));
                Color blend = Color.FromArgb(aBlend, rBlend, gBlend, bBlend);
                resultColors.Add(blend);
            }
            return resultColors;
        }
        #endregion

        //Color Tweening Method Accurate
        #region Sixth/Seventh
        private List<Color> TweenThroughMeshColorsAccurate(List<Mesh> meshes, List<double> factors, bool normalized,
            bool equalized, bool weighted, bool loopback, int degree, int interpolation)
        {
            // Treats each color as a point (R, G, B) and blends it along a path through color
            // space, built the same way as the vertex paths. Alpha is not part of the point, so it
            // is interpolated separately.
            List<Color> resultColors = new List<Color> { };
            List<double> increments = new List<double> { };
            increments.AddRange(factors);
            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                List<Color> colors = new List<Color> { };
                for (int j = 0; j < meshes.Count; j++)
                {
                    colors.Add(meshes[j].VertexColors[i]);
                }

                Point3d blendPoint = new Point3d();
                Color blendColor = new Color();
                Interval domain = new Interval(0.0, 1.0);
                NurbsCurve curve = null;
                List<Point3d> controlPoints = new List<Point3d> { };
                // Mirrors the vertex-curve condition in SolveInstance, with the color count in
                // place of the mesh count, so every branch that reads curve has one.
                if (equalized || !(interpolation == 0 && colors.Count < 3) || degree != 1)
                {
                    List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();
                    if (!loopback)
                    {
                        CurveKnotStyle knotStyle0 = CurveKnotStyle.Chord;
                        CurveKnotStyle knotStyle1 = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle knotStyle2 = CurveKnotStyle.Uniform;
                        knotStyles.Add(knotStyle0);
                        knotStyles.Add(knotStyle1);
                        knotStyles.Add(knotStyle2);
                    }
                    else
                    {
                        CurveKnotStyle knotStyle0 = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle knotStyle1 = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle knotStyle2 = CurveKnotStyle.UniformPeriodic;
                        knotStyles.Add(knotStyle0);
                        knotStyles.Add(knotStyle1);
                        knotStyles.Add(knotStyle2);
                    }
                    for (int j = 0; j < colors.Count; j++)
                    {
                        int R = colors[j].R;
                        int G = colors[j].G;
                        int B = colors[j].B;
                        // Channel values 0..255 become coordinates, so lengths on this path are
                        // distances in RGB space.
                        Point3d controlPoint = new Point3d(R, G, B);
                        controlPoints.Add(controlPoint);
                    }
                    if (interpolation == 0)
                    {
                        Polyline pLine = new Polyline(controlPoints);
                        curve = pLine.ToNurbsCurve();
                    }
                    else
                    {
                        Curve crv = Curve.CreateInterpolatedCurve(controlPoints, degree, knotStyles[interpolation - 1]);
                        curve = crv != null ? crv.ToNurbsCurve() : new Polyline(controlPoints).ToNurbsCurve();
                    }
                    curve.Domain = domain;
                }
                //Blend color by factor and closest knots, no curves created
                #region Sixth
                if (!equalized)
                {
                    int lowIndex = 0;
                    double incrementRemainder = 0.0;
                    if (increments[i] <= 0)
                    {
                        lowIndex = 0;
                        incrementRemainder = 0.0;
                    }
                    else if (increments[i] >= colors.Count-1)
                    {
                        lowIndex = colors.Count - 2;
                        incrementRemainder = 1.0;
                    }
                    else
                    {
                        lowIndex = (int)Math.Floor(increments[i]);
                        incrementRemainder = increments[i] % 1;
                    }
                    // Straight case: channel-by-channel interpolation, the same as the Fast
                    // helper.
                    if (((interpolation == 0 || colors.Count < 3) || degree == 1))
                    {
                        int aLow = colors[lowIndex].A;
                        int rLow = colors[lowIndex].R;
                        int gLow = colors[lowIndex].G;
                        int bLow = colors[lowIndex].B;
                        int aHigh = colors[lowIndex + 1].A;
                        int rHigh = colors[lowIndex + 1].R;
                        int gHigh = colors[lowIndex + 1].G;
                        int bHigh = colors[lowIndex + 1].B;
                        int aBlend = Convert.ToInt32(aLow + incrementRemainder * (aHigh - aLow));
                        int rBlend = Convert.ToInt32(rLow + incrementRemainder * (rHigh - rLow));
                        int gBlend = Convert.ToInt32(gLow + incrementRemainder * (gHigh - gLow));
                        int bBlend = Convert.ToInt32(bLow + incrementRemainder * (bHigh - bLow));
                        blendColor = Color.FromArgb(aBlend, rBlend, gBlend, bBlend);
                        resultColors.Add(blendColor);
                    }
                    else
                    {
                        // Splits the color path at the closest parameters to the interior colors,
                        // giving one piece per pair of neighboring meshes.
                        List<double> splits = new List<double> { 0 };
                        for (int j = 1; j < colors.Count - 1; j++)
                        {
                            double closestPointOnCrv = 0;
                            curve.ClosestPoint(controlPoints[j], out closestPointOnCrv);
                            splits.Add(closestPointOnCrv);
                        }
                        Curve[] splitCurve = curve.Split(splits);
                        if (splitCurve == null || splitCurve.Length != colors.Count - 1)
                        {
                            splitCurve = SplitBySegments(curve, splits, colors.Count - 1);
                        }
                        // With one piece per segment, lowIndex selects the piece between colors
                        // lowIndex and lowIndex + 1; a missing or empty piece joins equal colors.
                        if (splitCurve[lowIndex] == null || splitCurve[lowIndex].GetLength() <= 0.0)
                        {
                            blendPoint = controlPoints[lowIndex];
                        }
                        else if (weighted)
                        {
                            // Evaluates the piece by parameter, then replaces the remainder with
                            // the arc-length fraction up to that parameter, so alpha follows how
                            // far along the piece the RGB point sits. Example: if 3 of a piece's
                            // 10 units lie before parameter 0.5, alpha uses 0.3.
                            splitCurve[lowIndex].Domain = domain;
                            blendPoint = splitCurve[lowIndex].PointAt(incrementRemainder);
                            Interval prevKnot = new Interval(0.0,incrementRemainder);
                            double prevKnotLength = splitCurve[lowIndex].GetLength(prevKnot);
                            double oMin = 0.0;
                            double oMax = splitCurve[lowIndex].GetLength();
                            double nMin = 0.0;
                            double nMax = 1.0;
                            double incrementAlt = (nMin + (prevKnotLength - oMin) * (nMax - nMin) / (oMax - oMin));
                            incrementRemainder = incrementAlt;
                        }
                        else
                        {
                            // The unweighted point already sits at the remainder's fraction of arc
                            // length, so that same fraction drives alpha unchanged.
                            splitCurve[lowIndex].Domain = domain;
                            blendPoint = splitCurve[lowIndex].PointAtNormalizedLength(incrementRemainder);
                        }
                        int aLow = colors[lowIndex].A;
                        int aHigh = colors[lowIndex + 1].A;
                        int aBlend = Convert.ToInt32(aLow + incrementRemainder * (aHigh - aLow));
                        // Coordinates are rounded back to channel values and clamped to 0..255,
                        // because an interpolated curve can overshoot its control points.
                        int Ralt = Convert.ToInt32(blendPoint.X);
                        int Galt = Convert.ToInt32(blendPoint.Y);
                        int Balt = Convert.ToInt32(blendPoint.Z);
                        Ralt = Ralt > 255 ? 255 : Ralt;
                        Ralt = Ralt < 0 ? 0 : Ralt;
                        Galt = Galt > 255 ? 255 : Galt;
                        Galt = Galt < 0 ? 0 : Galt;
                        Balt = Balt > 255 ? 255 : Balt;
                        Balt = Balt < 0 ? 0 : Balt;
                        blendColor = Color.FromArgb(aBlend, Ralt, Galt, Balt);
                        resultColors.Add(blendColor);
                    }
                }
                #endregion
                //Blend color by factor and closest knots, curves need splitting at closest points to knots
                #region Seventh
                else
                {
                    // Equalized case: increments lie in 0..1 along the whole color path. The ends
                    // are taken exactly; inner values are evaluated by parameter or by arc length.
                    if (increments[i] <= 0)
                    {
                        blendPoint = curve.PointAtStart;
                    }
                    else if (increments[i] >= 1)
                    {
                        blendPoint = curve.PointAtEnd;
                    }
                    else
                    {
                        if (weighted)
                        {
                            blendPoint = curve.PointAt(increments[i]);
                        }
                        else
                        {
                            blendPoint = curve.PointAtNormalizedLength(increments[i]);
                            // Converts the arc-length fraction into a curve parameter so it can be
                            // compared with the split parameters below.
                            double normalizedParameter = 0.0;
                            curve.NormalizedLengthParameter(increments[i], out normalizedParameter);
                            increments[i] = normalizedParameter;
                        }
                    }
                    // Splits at 0, at the interior colors' closest parameters and at 1, which
                    // brackets each color segment in parameter space.
                    List<double> splits = new List<double>();
                    splits.Add(0);
                    for (int j = 1; j < colors.Count - 1; j++)
                    {
                        double closestPointOnCrv = 0;
                        curve.ClosestPoint(controlPoints[j], out closestPointOnCrv);
                        splits.Add(closestPointOnCrv);
                    }
                    splits.Add(1);
                    int lowIndex = 0;
                    if (increments[i] <= 0)
                    {
                        lowIndex = 0;
                    }
                    else if (increments[i] >= 1)
                    {
                        lowIndex = colors.Count - 2;
                    }
                    else
                    {
                        // Finds the first split at or beyond the parameter; the segment starts one
                        // index before it. Example: splits {0, 0.4, 1} and 0.7 stop at index 2,
                        // giving lowIndex 1.
                        for (int j = 0; j < splits.Count; j++)
                        {
                            if (increments[i] <= splits[j])
                            {
                                lowIndex = j - 1;
                                break;
                            }
                        }
                    }
                    double incrementAlt = 0.0;
                    double normalizedParameterLowIndex = splits[lowIndex];
                    double normalizedParameterHighIndex = splits[lowIndex + 1];
                    double nMin = 0.0;
                    double nMax = 1.0;
                    // Rescales the parameter to a fraction inside its segment; in the example,
                    // (0.7 - 0.4) / 0.6 = 0.5.
                    incrementAlt = nMin +
                        (increments[i] - normalizedParameterLowIndex)*(nMax - nMin)/(normalizedParameterHighIndex - normalizedParameterLowIndex);
                    // Written as !(> 0) so that a NaN from two equal split parameters also becomes
                    // 0; values at or above 1 are clamped to 1 below.
                    if (!(incrementAlt > 0))
                    {
                        incrementAlt = 0;
                    }
                    if (incrementAlt>= 1)
                    {
                        incrementAlt = 1;
                    }
                    int aLow = colors[lowIndex].A;
                    int aHigh = colors[lowIndex + 1].A;
                    // Only alpha uses the segment fraction; R, G and B come from the point on the
                    // path.
                    int aBlend = Convert.ToInt32(aLow + (aHigh - aLow)*incrementAlt);
                    int Ralt = Convert.ToInt32(blendPoint.X);
                    int Galt = Convert.ToInt32(blendPoint.Y);
                    int Balt = Convert.ToInt32(blendPoint.Z);
                    Ralt = Ralt > 255 ? 255 : Ralt;
                    Ralt = Ralt < 0 ? 0 : Ralt;
                    Galt = Galt > 255 ? 255 : Galt;
                    Galt = Galt < 0 ? 0 : Galt;
                    Balt = Balt > 255 ? 255 : Balt;
                    Balt = Balt < 0 ? 0 : Balt;
                    blendColor = Color.FromArgb(aBlend, Ralt, Galt, Balt);
                    resultColors.Add(blendColor);
                }
                #endregion
            }
            return resultColors;
        }
        #endregion

        //Properties
        protected override Bitmap Icon => Properties.Resources.PfBlndThruMshsIcon;
        /// <summary>
        /// Places the component in the secondary group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Grasshopper identifies the component type by this Guid, so saved definitions depend on
        /// it staying the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("dd4df18c-f68a-4612-9d31-41b623ee856d");
    }
}
