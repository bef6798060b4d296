/*
 * Grasshopper component that builds in-between meshes for every consecutive pair in an ordered
 * mesh list, making one output mesh for each pair and factor, grouped by pair. SolveInstance reads
 * and corrects the settings. For each vertex it then either interpolates the position in a
 * straight line between the two meshes, or fits a curve through that vertex's position in every
 * mesh, cuts the curve into one piece per pair and samples the piece. Faces are copied from the
 * first mesh of each pair, so vertex order must match across all inputs. When vertex colours are
 * requested, one of two helper methods returns a flat list ordered by vertex, which SolveInstance
 * maps back onto the tween meshes by index. The factors list is clamped in place by the colour
 * helpers and by the non-weighted curve branch, so any later step sees the clamped values.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    /// <summary>
    /// Grasshopper component class; the engine calls RegisterInputParams and RegisterOutputParams
    /// once and then SolveInstance for each solution.
    /// </summary>
    public class TweenConsecutiveMeshes : GH_Component
    {
        public TweenConsecutiveMeshes() : base("Tween Consecutive Meshes", "TwnConMshs", "Tween consecutively between a set of meshes, meshes must have the same topology. Can also tween mesh vertex colors.", "Braravel", "Mesh") { }

        /// <summary>
        /// SolveInstance reads these inputs by position, so the order of registration (0 meshes
        /// through 6 colour type) must stay in step with the GetData calls.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween between", GH_ParamAccess.list);
            // Factor is a list, and every factor is applied to every consecutive pair; the default
            // single factor 0.5 gives one midway tween per pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at M, 1.0 = Mesh at M +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input mesh set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
            // Even or non-positive degrees are corrected in SolveInstance, not rejected.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + System.Environment.NewLine + System.Environment.NewLine + "0 = Linear" + System.Environment.NewLine + "1 = Chord"+ System.Environment.NewLine + "2 = Square Root" + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Colored Type", "C", "Determines how mesh vertex colors are tweened" + System.Environment.NewLine + System.Environment.NewLine + "0 = None" + System.Environment.NewLine + "1 = Fast" + System.Environment.NewLine + "2 = Accurate", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output list holds pairs × factors meshes, grouped by pair.
            pManager.AddMeshParameter("Tween", "T", "Resulting tween meshes", GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads the inputs, checks them, builds the tween geometry, optionally colours it, then
        /// recomputes normals before output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> meshes = new List<Mesh>();
            DA.GetDataList(0, meshes);

            //Get tween factors
            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);

            //Get true/false value for weighted tween distribution
            bool weighted = false;
            DA.GetData(2, ref weighted);

            //Get true/false value for loopback
            bool loopback = false;
            DA.GetData(3, ref loopback);

            //Get curvature degree value for the curve path
            int degree = 0;
            DA.GetData(4, ref degree);

            //Get interpolation value for the curve path
            int interpolation = 0;
            DA.GetData(5, ref interpolation);

            //Get colored value
            int colored = 0;
            DA.GetData(6, ref colored);

            List<Mesh> tweenedMeshes = new List<Mesh>();

            //Check if vertex counts is the same
            double vertexCounts = 0;
            for (int i = 0; i < meshes.Count; i++)
            {
                vertexCounts += meshes[i].Vertices.Count;
            }
            // Sums every vertex count and compares the mean with the first mesh's count. For
            // example, counts 100, 100 and 100 give a mean of 100 and pass, while 100 and 120 give
            // 110 and stop the solve.
            if(vertexCounts/meshes.Count != meshes[0].Vertices.Count)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Meshes requires meshes to have the same topology.");
                return;
            }

            //Check if atleast 2 meshes
            if (meshes.Count == 1)
            {
                // A single mesh has no pair to tween between, so nothing is output.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Meshes requires atleast two meshes. Tweens will be null in lists containing only one mesh.");
                return;
            }

            //Check if valid interpolation value has been entered
            if (interpolation < 0 || interpolation > 3)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolation = 0;
            }

            //Check if valid colored value has been entered
            if(colored < 0 || colored > 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid coloring values are 0,1,2. None coloring will be used because the current coloring value is not in this range.");
                colored = 0;
            }

            //Curve fitting algorithm to work out curvature degrees requires odd numbers
            degree = System.Math.Abs(degree);
            // Negative values are made positive first, and then an even or zero value is raised by
            // one. For example, -4 becomes 4 and then 5, 0 becomes 1, and 3 is kept.
            if (degree <= 0 || degree % 2 == 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                degree += 1;
            }

            //Warns that weight distribution is ignored if interpolation type is linear or degree is 1
            if ((!(interpolation != 0 && meshes.Count >= 3) || degree == 1) && weighted == true)
            {
                // Weighting changes only the curve branch, so this warns when linear tweening is
                // used anyway; the solve still continues.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
            }

            //Adds an additional mesh to loop back
            if (loopback == true)
            {
                // Appending the first mesh again adds a last pair from the final mesh back to the
                // first. With loopback, n inputs give n pairs instead of n - 1, and every vertex
                // path ends where it started.
                meshes.Add(meshes[0]);
            }

            //Set domain for curve
            Interval domain = new Interval(0, 1);

            // Reused for each vertex path; it is reassigned before each use.
            NurbsCurve curve = null;

            // The value interpolation - 1 indexes this list: 1 picks chord, 2 square-root chord
            // and 3 uniform knots. The periodic variants are used with loopback so the fitted path
            // is closed.
            List<CurveKnotStyle> knots = new List<CurveKnotStyle>();
            if (interpolation != 0 || meshes.Count >= 3 || degree != 1)
            {
                if(loopback == false)
                {
                    CurveKnotStyle chord = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                    knots.Add(chord);
                    knots.Add(sqrt);
                    knots.Add(uniform);
                }
                else
                {
                    CurveKnotStyle periodic = CurveKnotStyle.ChordPeriodic;
                    CurveKnotStyle periodic_sqrt = CurveKnotStyle.ChordSquareRootPeriodic;
                    CurveKnotStyle periodic_uniform = CurveKnotStyle.UniformPeriodic;
                    knots.Add(periodic);
                    knots.Add(periodic_sqrt);
                    knots.Add(periodic_uniform);
                }
            }

            //Tween between each two consecutive meshes in set
            for (int i = 0; i < meshes.Count-1; i++)
            {
                // Tweens are appended pair by pair and, within a pair, factor by factor, so pair i
                // with factor j lands at index i * factors.Count + j. The colour mapping further
                // down depends on this order.
                for (int j = 0; j < factors.Count; j++)
                {
                    //Holds tweened points for each factor
                    Point3d[] tweenedPts = new Point3d[meshes[0].Vertices.Count];

                    //Linear tween between each vertex of two meshes
                    if (interpolation == 0 || meshes.Count < 3 || degree == 1)
                    {
                        //Use linear tween regardless of weight distribution setting because degree 1 curve fitting doesn't keep defined start and end points
                        Point3d[] pts1 = meshes[i].Vertices.ToPoint3dArray();
                        // The factor is not clamped in this branch, so values outside 0..1
                        // extrapolate along the line. For vertices at (0,0,0) and (10,0,0), factor
                        // 0.25 gives (2.5,0,0) and 1.5 gives (15,0,0).
                        Point3d[] pts2 = meshes[i + 1].Vertices.ToPoint3dArray();
                        for (int k = 0; k < pts1.Length; k++)
                        {
                            Vector3d vector = (pts2[k] - pts1[k]) * factors[j];
                            tweenedPts[k] = pts1[k] + vector;
                        }
                    }
                    //Tween along path of mesh vertices
                    else
                    {
                        // Each vertex gets its own path through its position in every mesh of the
                        // set, including the appended copy with loopback. The path is therefore
                        // rebuilt for every vertex, factor and pair.
                        for (int k = 0; k < meshes[0].Vertices.Count; k++)
                        {
                            //Holds point location for each vertex through out the mesh set
                            List<Point3d> pts = new List<Point3d>();

                            //Get vertex along the path
                            for (int l = 0; l < meshes.Count; l++)
                            {
                                Point3d pt = meshes[l].Vertices[k];
                                pts.Add(pt);
                            }

                            //Create tween path curve
                            if (interpolation == 0) // = Polyline to NurbsCurve, degree 1 equivalent for NurbsCurve.CreateInterpolatedCurve
                            {
                                Polyline polyline = new Polyline(pts);
                                curve = polyline.ToNurbsCurve();
                            }
                            else
                            {
                                // If the curve cannot be fitted, this vertex falls back to the
                                // straight-line tween between meshes i and i + 1.
                                Curve splineCurve = Curve.CreateInterpolatedCurve(pts, degree, knots[interpolation-1]);
                                if (splineCurve == null)
                                {
                                    tweenedPts[k] = pts[i] + (pts[i + 1] - pts[i]) * factors[j];
                                    continue;
                                }
                                curve = splineCurve.ToNurbsCurve();
                            }
                            // Reparameterising to 0..1 puts the closest-point parameters below on
                            // one known scale before splitting.
                            curve.Domain = domain;

                            //Get curve parameters to split curve
                            List<double> curveParams = new List<double>() {0};
                            // Each interior position is projected onto the curve to get its
                            // parameter. Together with the leading 0, these are the cut points,
                            // meant to leave one piece between each two consecutive positions of
                            // this vertex.
                            for (int l = 1; l < pts.Count - 1; l++)
                            {
                                double ptOutParam = 0.0;
                                curve.ClosestPoint(pts[l], out ptOutParam);
                                curveParams.Add(ptOutParam);
                            }

                            //Split curve 
                            Curve[] splittedCurve = curve.Split(curveParams);
                            // Piece i must belong to pair i. If the split gives no pieces or a
                            // different count, for example when positions coincide and cut points
                            // merge, the vertex is tweened in a straight line instead.
                            if (splittedCurve == null || splittedCurve.Length != pts.Count - 1)
                            {
                                tweenedPts[k] = pts[i] + (pts[i + 1] - pts[i]) * factors[j];
                                continue;
                            }
                            // The piece gets domain 0..1 so the factor can be used directly.
                            // Weighted sampling with PointAt follows the curve's own parameter
                            // spacing, so points bunch where the path is parameterised densely.
                            splittedCurve[i].Domain = domain;

                            //Evaluate point from tween path to get tween value
                            if (weighted)
                            {
                                //Tween along weighted distribution of the tween path
                                tweenedPts[k] = splittedCurve[i].PointAt(factors[j]);
                            }
                            else
                            {
                                //Tween along normalized distribution of the tween path
                                if (factors[j] < 0)
                                {
                                    // Clamping writes back into the shared factors list, so later
                                    // vertices and pairs, and both colour helpers, receive the
                                    // clamped value.
                                    factors[j] = 0;
                                }
                                else if (factors[j] > 1)
                                {
                                    factors[j] = 1;
                                }
                                // Non-weighted sampling spaces tweens by arc length, so factor 0.5
                                // lands halfway along the piece's length between the two meshes.
                                tweenedPts[k] = splittedCurve[i].PointAtNormalizedLength(factors[j]);
                            }
                        }
                    }

                    //Output
                    Mesh tweenMesh = new Mesh();
                    // Vertices are added in input order and faces are copied from mesh i by index,
                    // which keeps the face-to-vertex links of the source pair.
                    tweenMesh.Vertices.AddVertices(tweenedPts);
                    tweenMesh.Faces.AddFaces(meshes[i].Faces.ToArray());
                    tweenedMeshes.Add(tweenMesh);
                }
            }

            // Colouring runs after all geometry is built, because it indexes into the finished
            // tweenedMeshes list.
            if(colored != 0)
            {
                //Holds a set of colors for each consecutive tween
                List<Color> tweenColorsPerMesh = new List<Color>();

                //Check if all meshes have vertex colors assigned to them
                double allMeshColored = 0;
                for (int i = 0; i < meshes.Count; i++)
                {
                    allMeshColored += meshes[i].VertexColors.Count;
                }
                // Every mesh, including the appended loopback copy, must carry one colour per
                // vertex. For example, 3 meshes of 100 vertices need 300 colours in total;
                // otherwise the tweens are output uncoloured.
                if (allMeshColored != meshes[0].Vertices.Count * meshes.Count)
                {
                    //Returns a warning message if vertex colors aren't assigned
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Meshes must all have vertex colors assigned to them to tween mesh colors. Tweens will be made without mesh colors.");
                }
                else
                {
                    if(colored == 1)
                    {
                        tweenColorsPerMesh = TweenConsecutiveMeshColorsFast(meshes, factors);
                    }
                    else //if colored == 2
                    {
                        tweenColorsPerMesh = TweenConsecutiveMeshColorsAccurate(meshes, factors, weighted, loopback, degree, interpolation);
                    }
                    for (int i = 0; i < tweenedMeshes.Count; i++)
                    {
                        for (int j = 0; j < meshes[0].Vertices.Count; j++)
                        {
                            // The helpers return colours grouped by vertex: for each vertex, every
                            // pair and factor in the same order as tweenedMeshes. Vertex j of
                            // tween i therefore sits at j * tweenedMeshes.Count + i. With 3 meshes
                            // and 2 factors there are 4 tweens, and vertex 5 of tween 3 reads
                            // entry 23.
                            tweenedMeshes[i].VertexColors.SetColor(j, tweenColorsPerMesh[j * tweenedMeshes.Count + i]);
                        }
                    }
                }
            }

            //Final checks
            for (int i = 0; i < tweenedMeshes.Count; i++)
            {
                // Vertex and face normals are recomputed because the positions changed, and
                // Compact then tidies the mesh storage before output.
                tweenedMeshes[i].Normals.ComputeNormals();
                tweenedMeshes[i].FaceNormals.ComputeFaceNormals();
                tweenedMeshes[i].Compact();
            }  
            DA.SetDataList(0, tweenedMeshes);
        }

        /// <summary>
        /// Interpolates each vertex's ARGB channels in a straight line between consecutive meshes,
        /// without fitting a path. It returns one colour per vertex, pair and factor, ordered by
        /// vertex and then by pair and factor.
        /// </summary>
        private List<Color> TweenConsecutiveMeshColorsFast(List<Mesh> meshes, List<double> factors)
        {
            //Holds a set of colors for each consecutive tween
            List<Color> tweenColorsPerMesh = new List<Color>();

            //Check factor bounds
            for (int i = 0; i < factors.Count; i++)
            {
                // Clamping keeps every channel inside 0..255, which Color.FromArgb requires. It
                // also rewrites the caller's factors list.
                if (factors[i] < 0)
                {
                    factors[i] = 0;
                }
                if (factors[i] > 1)
                {
                    factors[i] = 1;
                }
            }
            List<double> factorsPerVertex = new List<double>();
            factorsPerVertex.AddRange(factors);

            //Tween each vertex colors along consecutive swatches
            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                // Collects vertex i's colour from every mesh, so swatch entries j and j + 1 are
                // the two ends of pair j.
                List<Color> colorSwatch = new List<Color>();
                for (int j = 0; j < meshes.Count; j++)
                {
                    colorSwatch.Add(meshes[j].VertexColors[i]);
                }

                //Find the range of swatches for each tween factor
                for (int j = 0; j < colorSwatch.Count - 1; j++)
                {
                    for (int k = 0; k < factorsPerVertex.Count; k++)
                    {
                        //Perform linear interpolation between consecutive swatches
                        int a = colorSwatch[j].A;
                        int r = colorSwatch[j].R;
                        int g = colorSwatch[j].G;
                        int b = colorSwatch[j].B;
                        int a1 = colorSwatch[j + 1].A;
                        int r1 = colorSwatch[j + 1].R;
                        int g1 = colorSwatch[j + 1].G;
                        int b1 = colorSwatch[j + 1].B;
                        // Convert.ToInt32 rounds halves to the nearest even number. For example,
                        // alpha going from 0 to 255 at factor 0.5 gives 127.5, which becomes 128.
                        int o = Convert.ToInt32(a + factorsPerVertex[k] * (a1 - a));
                        int p = Convert.ToInt32(r + factorsPerVertex[k] * (r1 - r));
                        int q = Convert.ToInt32(g + factorsPerVertex[k] * (g1 - g));
                        int s = Convert.ToInt32(b + factorsPerVertex[k] * (b1 - b));
                        Color color = Color.FromArgb(o, p, q, s);

                        //Add a tweened color
                        tweenColorsPerMesh.Add(color);
                    }
                }
            }
            return tweenColorsPerMesh;
        }

        /// <summary>
        /// Treats each vertex's RGB colours across the meshes as points in a 0..255 cube, fits the
        /// same kind of path as the geometry through them, and samples it per pair and factor.
        /// Alpha is always interpolated along the straight line. The output order matches the fast
        /// helper.
        /// </summary>
        private List<Color> TweenConsecutiveMeshColorsAccurate(List<Mesh> meshes, List<double> factors,bool weighted, bool loopback, int degree, int interpolation)
        {
            //Holds a set of colors for each consecutive tween
            List<Color> tweenColorsPerMesh = new List<Color>();

            //Check factor bounds
            for (int i = 0; i < factors.Count; i++)
            {
                if (factors[i] < 0)
                {
                    factors[i] = 0;
                }
                if (factors[i] > 1)
                {
                    factors[i] = 1;
                }
            }
            List<double> factorsPerVertex = new List<double>();
            factorsPerVertex.AddRange(factors);

            //Tween each vertex colors along consecutive swatches
            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                //Sample colors
                List<Color> colorSwatch = new List<Color>();
                for (int j = 0; j < meshes.Count; j++)
                {
                    colorSwatch.Add(meshes[j].VertexColors[i]);
                }

                //Set tween path
                Point3d pt = new Point3d();
                Color tweenColor = new Color();

                //Set domain for curve
                Interval domain = new Interval(0, 1);

                NurbsCurve curve = null;

                // Holds one RGB point per swatch entry and stays empty when no path is built.
                List<Point3d> pts = new List<Point3d>();

                //Create the tween path unless it is linear with degree 1
                if (interpolation != 0 || colorSwatch.Count >= 3 || degree != 1)
                {
                    //Create tween path
                    //Set loop array
                    List<CurveKnotStyle> knots = new List<CurveKnotStyle>();
                    // Uses the same knot-style mapping as SolveInstance: interpolation - 1 selects
                    // chord, square-root chord or uniform, with the periodic versions when
                    // loopback is on.
                    if (loopback == false)
                    {
                        CurveKnotStyle chord = CurveKnotStyle.Chord;
                        CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                        knots.Add(chord);
                        knots.Add(sqrt);
                        knots.Add(uniform);
                    }
                    else
                    {
                        CurveKnotStyle periodic = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle periodic_sqrt = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle periodic_uniform = CurveKnotStyle.UniformPeriodic;
                        knots.Add(periodic);
                        knots.Add(periodic_sqrt);
                        knots.Add(periodic_uniform);
                    }

                    //Convert color swatch to a list of points
                    for (int j = 0; j < colorSwatch.Count; j++)
                    {
                        int r = colorSwatch[j].R;
                        int g = colorSwatch[j].G;
                        int b = colorSwatch[j].B;
                        // Alpha is left out of the point, so the fitted path shapes only R, G and
                        // B.
                        Point3d col = new Point3d(r, g, b);
                        pts.Add(col);
                    }

                    //Create actual tween path
                    if (interpolation == 0) // = Polyline to NurbsCurve, degree 1 equivalent for NurbsCurve.CreateInterpolatedCurve
                    {
                        Polyline polyline = new Polyline(pts);
                        curve = polyline.ToNurbsCurve();
                    }
                    else
                    {
                        Curve splineCurve = Curve.CreateInterpolatedCurve(pts, degree, knots[interpolation - 1]);
                        // A failed fit leaves curve null, which sends this vertex to the linear
                        // branch below.
                        curve = splineCurve?.ToNurbsCurve();
                    }
                    if (curve != null)
                    {
                        curve.Domain = domain;
                    }
                    // Equal consecutive colours leave fewer path pieces than colour pairs, so such
                    // a vertex tweens straight.
                    for (int j = 1; j < pts.Count; j++) { if (pts[j] == pts[j - 1]) { curve = null; } }
                }

                //Tween pure mesh color values if tween path is one degree linear curve
                if(interpolation == 0 || colorSwatch.Count < 3 || curve == null)
                {
                    //Tween along pure color values
                    for (int j = 0; j < colorSwatch.Count - 1; j++)
                    {
                        // This branch works like the fast helper and is used for linear
                        // interpolation, two-entry swatches, failed fits or repeated consecutive
                        // colours.
                        for (int k = 0; k < factorsPerVertex.Count; k++)
                        {
                            //Perform linear interpolation between color values
                            int a = colorSwatch[j].A;
                            int r = colorSwatch[j].R;
                            int g = colorSwatch[j].G;
                            int b = colorSwatch[j].B;
                            int a1 = colorSwatch[j + 1].A;
                            int r1 = colorSwatch[j + 1].R;
                            int g1 = colorSwatch[j + 1].G;
                            int b1 = colorSwatch[j + 1].B;
                            int o = Convert.ToInt32(a + factorsPerVertex[k] * (a1 - a));
                            int p = Convert.ToInt32(r + factorsPerVertex[k] * (r1 - r));
                            int q = Convert.ToInt32(g + factorsPerVertex[k] * (g1 - g));
                            int s = Convert.ToInt32(b + factorsPerVertex[k] * (b1 - b));
                            tweenColor = Color.FromArgb(o, p, q, s);

                            //Add a tweened color
                            tweenColorsPerMesh.Add(tweenColor);
                        }
                    }
                }
                //Custom tween path if linear interpolation type isn't used
                else
                {
                    //Get curve parameters to split curve
                    List<double> curveParams = new List<double>() { 0 };
                    // After a leading 0, the cut points are the projections of the interior swatch
                    // points, giving one piece per consecutive colour pair.
                    for (int j = 1; j < colorSwatch.Count - 1; j++)
                    {
                        double ptOutParam = 0.0;
                        curve.ClosestPoint(pts[j], out ptOutParam);
                        curveParams.Add(ptOutParam);
                    }

                    //Split curve 
                    Curve[] splittedCurve = curve.Split(curveParams);

                    //For each color swatch defines where the interpolation will occur for the tween path
                    for (int j = 0; j < colorSwatch.Count - 1; j++)
                    {
                        //Tween the color point along the tween path
                        for (int k = 0; k < factorsPerVertex.Count; k++)
                        {
                            //Tween color points along their corresponding color     
                            splittedCurve[j].Domain = domain;

                            // By default alpha moves by the raw factor; the weighted branch
                            // replaces it with the length fraction the sampled point actually sits
                            // at.
                            double alphaFactor = factorsPerVertex[k];

                            if (weighted)
                            {
                                pt = splittedCurve[j].PointAt(factorsPerVertex[k]);

                                //Remap tween factor to weighted curve
                                //Get partial curve length
                                Interval partialDomain = new Interval(0, factorsPerVertex[k]);
                                // The remap divides the length up to parameter f by the piece's
                                // full length. For example, if parameters 0..0.5 cover 3 of 10
                                // units, f = 0.5 gives an alpha factor of 0.3, in step with the
                                // RGB point.
                                double partialCurveLength = splittedCurve[j].GetLength(partialDomain);
                                //Remapping tween factor
                                double inputMin = 0;
                                double inputMax = splittedCurve[j].GetLength();
                                double outputMin = 0;
                                double outputMax = 1;
                                double remappedTweenFactor = outputMin + (((partialCurveLength - inputMin) * (outputMax - outputMin)) / (inputMax - inputMin));
                                alphaFactor = remappedTweenFactor;
                            }
                            else
                            {
                                // Sampling by normalized length already spaces the RGB point by
                                // arc length, so the raw factor is kept for alpha.
                                pt = splittedCurve[j].PointAtNormalizedLength(factorsPerVertex[k]);
                            }

                            //Interpolated alpha value
                            int a = colorSwatch[j].A;
                            int a1 = colorSwatch[j + 1].A;
                            int o = Convert.ToInt32(a + alphaFactor * (a1 - a));

                            //Tweened RGB values from point evaluated from tween path. Point values are clamped between 0 to 255.
                            int p = Convert.ToInt32(pt.X);
                            // Spline pieces can overshoot the input colours, so each channel is
                            // clamped to 0..255 before the Color is built.
                            p = p > 255 ? 255 : p;
                            p = p < 0 ? 0 : p;

                            int q = Convert.ToInt32(pt.Y);
                            q = q > 255 ? 255 : q;
                            q = q < 0 ? 0 : q;

                            int s = Convert.ToInt32(pt.Z);
                            s = s > 255 ? 255 : s;
                            s = s < 0 ? 0 : s;

                            tweenColor = Color.FromArgb(o, p, q, s);

                            //Add a tweened color
                            tweenColorsPerMesh.Add(tweenColor);
                        }
                    }
                }
            }
            return tweenColorsPerMesh;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfTwnConMshsIcon;

        /// <summary>
        /// Secondary exposure places the component in the second group of its subcategory on the
        /// toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// This Guid identifies the component in saved Grasshopper definitions, so it must not
        /// change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("892058f8-5fea-42c4-b9e3-5ede9ea6c357");
    }
}
