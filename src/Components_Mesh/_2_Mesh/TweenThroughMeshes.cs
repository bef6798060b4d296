using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenThroughMeshes : GH_Component
    {
        public TweenThroughMeshes()
            : base("Tween Through Meshes", "TwnThruMshs", "Tween through a set of meshes, meshes must have the same topology. Can also tween mesh vertex colors.", "Braravel", "Mesh") { }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Access inputs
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
            bool loopback = false;
            DA.GetData(5, ref loopback);
            int degree = 0;
            DA.GetData(6, ref degree);
            int interpolation = 0;
            DA.GetData(7, ref interpolation);
            int coloring = 0;
            DA.GetData(8, ref coloring);

            // Create output
            var tweens = new List<Mesh>();

            // Get sum of vertex count per mesh
            double vertexCountSum = default(double);
            for (int i = 0; i < meshes.Count; i++) { vertexCountSum += meshes[i].Vertices.Count; }

            // Solve...
            // Check if meshes have same topology
            if (vertexCountSum / meshes.Count != meshes[0].Vertices.Count) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires meshes to have the same topology."); }
            // Check if there are more than one meshes in the meshes input list
            else if (meshes.Count == 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Meshes requires atleast two meshes. Tweens will be null in lists containing only one mesh."); }
            else
            {
                // Deal with interpolation input
                if (interpolation < 0 || interpolation > 3) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range."); interpolation = 0; }
                // Deal with coloring input
                if (coloring < 0 || coloring > 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid coloring values are 0,1,2. None coloring will be used because the current coloring value is not in this range."); coloring = 0; }

                // Deal with degree input
                degree = Math.Abs(degree);
                // A negative degree has already been made positive, so only zero or an even value
                // reaches this branch. Adding one gives the next odd number: -4 becomes 4 and then
                // 5, and 0 becomes 1. The steps below depend on degree being positive and odd.
                if (degree <= 0 || degree % 2 == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used."); degree += 1; }

                // Check if weighted boolean is true and the the linear interpolation or degree one tween path is being used 
                if ((interpolation == 0 || meshes.Count < 3 || degree == 1) && weighted && !equalized) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature."); }

                // Duplicate first mesh and add it onto the original mesh list to loopback if loopback boolean is true
                if (loopback) { meshes.Add(meshes[0]); }

                // Create standard quick interval
                Interval intervalStandard = new Interval(0, 1);

                // Create empty tween path for potential use later
                NurbsCurve tweenPath = null;
                // Create empty curves that represents which vertex positons to tween through if referencing the degree one tween path
                List<NurbsCurve> vertexCurves = new List<NurbsCurve>();
                // Create empty list of curve knot styles for tween paths
                List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();
                // Create list of curve knot styles
                if (!loopback) { CurveKnotStyle knotstyle00 = CurveKnotStyle.Chord, knotstyle01 = CurveKnotStyle.ChordSquareRoot, knotstyle02 = CurveKnotStyle.Uniform; knotStyles.Add(knotstyle00); knotStyles.Add(knotstyle01); knotStyles.Add(knotstyle02); }
                else { CurveKnotStyle knotstyle10 = CurveKnotStyle.ChordPeriodic, knotstyle11 = CurveKnotStyle.ChordSquareRootPeriodic, knotstyle12 = CurveKnotStyle.UniformPeriodic; knotStyles.Add(knotstyle10); knotStyles.Add(knotstyle11); knotStyles.Add(knotstyle12); }

                // If either referencing vertex positions directly or building a nonlinear tween path create tween path curves and/or curves for vertex position references
                if (equalized || interpolation != 0 || meshes.Count >= 3 || degree != 1)
                {
                    // Create tween path curves and/or curves for vertex position references where each curve is one vertex position through all meshes
                    for (int i = 0; i < meshes[0].Vertices.Count; i++)
                    {
                        // Create a list to hold the vertex positions for the current curve in the sequence
                        List<Point3d> bakeVertices = new List<Point3d>();

                        // Add vertices to list
                        for (int j = 0; j < meshes.Count; j++)
                        {
                            Point3d vertexPoint = (Point3d)meshes[j].Vertices[i];
                            bakeVertices.Add(vertexPoint);
                        }
                        // Interpolation 0 joins the vertex positions with straight segments. Any
                        // other value fits a curve of the given degree through them.
                        if (interpolation == 0) { Polyline curvePoly = new Polyline(bakeVertices); tweenPath = curvePoly.ToNurbsCurve(); }
                        else { Curve curve = Curve.CreateInterpolatedCurve(bakeVertices, degree, knotStyles[interpolation - 1]); tweenPath = curve != null ? curve.ToNurbsCurve() : new Polyline(bakeVertices).ToNurbsCurve(); }
                        // A 0 to 1 domain lets factors in that range be used directly as curve
                        // parameters.
                        tweenPath.Domain = intervalStandard;

                        // Add tween path curve to list
                        vertexCurves.Add(tweenPath);
                    }
                }

                // Deal with the various mesh backup representation factor scenarios
                if (!equalized)
                {
                    // Origins and percentages
                    List<int> isOrigins;
                    List<double> factorNs;
                    if (normalized)
                    {
                        // Origin and endpoints of the factor values
                        double factorsDomainA = 0, factorsDomainB = 1;
                        // Origin and endpoints of the mesh indices
                        double meshesDomainW = 0, meshesDomainZ = meshes.Count - 1;

                        // Refit factor values
                        for (int i = 0; i < factors.Count; i++) { factors[i] = meshesDomainW + ((factors[i] - factorsDomainA) * (meshesDomainZ - meshesDomainW)) / (factorsDomainB - factorsDomainA); }
                    }

                    // Create empty lists
                    isOrigins = new List<int>();
                    factorNs = new List<double>();

                    // Find the appropriate origins for each factor and recalibrate factor values for being between two indexes
                    for (int i = 0; i < factors.Count; i++)
                    {
                        // Create origin value
                        int isOrigin = default(int);
                        double factorN = default(double);

                        // If the factor value is negative always use the first mesh at index 0 and have interpolation occur from 0 to 1
                        if (factors[i] <= 0) { isOrigin = 0; factorN = 0; }
                        // If the factor value is the index (or beyond the index) of the last item in the list always use the second to last mesh in the list in normalized domain 1 to 2 which is equivalent to the last mesh in normalized domain 0 to 1
                        else if (factors[i] >= meshes.Count - 1) { isOrigin = meshes.Count - 2; factorN = 1; }
                        // For anything in between find the index by rounding down to the nearest integer and find the factor value by calculating the remainder
                        else { isOrigin = (int)Math.Floor(factors[i]); factorN = factors[i] % 1; }

                        // Add origin value to list
                        isOrigins.Add(isOrigin);
                        factorNs.Add(factorN);
                    }

                    // First choose to use linear interpolation or a higher degree curve based off of tween mesh path
                    if ((interpolation == 0 || meshes.Count < 3) || degree == 1)
                    {
                        // Create tweens and add them to the list output
                        for (int i = 0; i < factors.Count; i++)
                        {
                            // Create a mesh
                            Mesh mesh = new Mesh();

                            // Create points
                            Point3d[] points = new Point3d[meshes[0].Vertices.Count];
                            Point3d[] vertices1 = meshes[isOrigins[i]].Vertices.ToPoint3dArray();
                            Point3d[] vertices2 = meshes[isOrigins[i] + 1].Vertices.ToPoint3dArray();

                            for (int j = 0; j < vertices1.Length; j++)
                            {
                                // This is straight-line interpolation between the same vertex in
                                // two neighbouring meshes. A fraction of 0 gives the origin mesh
                                // and 1 gives the next mesh.
                                Vector3d tweenVector = (vertices2[j] - vertices1[j]) * factorNs[i];
                                points[j] = vertices1[j] + tweenVector;
                            }

                            // Add mesh values
                            mesh.Vertices.AddVertices(points);
                            // Faces come from the origin mesh. This works because every mesh is
                            // assumed to share vertex numbering.
                            mesh.Faces.AddFaces(meshes[isOrigins[i]].Faces.ToArray());
                            // Sort mesh
                            mesh.Normals.ComputeNormals();
                            mesh.FaceNormals.ComputeFaceNormals();
                            // Compact drops unused vertices, so the vertex count can fall below
                            // the input count when some vertices are unreferenced.
                            mesh.Compact();

                            // Add tween to list
                            tweens.Add(mesh);
                        }
                    }
                    // Use a tween path geometry if a Lenear interpolation or a degree one tween path isn't being used
                    else
                    {
                        // Create empty list to hold curves representative of vertex sequences
                        List<Curve> tweenSegments = new List<Curve>();

                        // Each vertex curve is split at the parameters closest to the interior
                        // meshes' vertices. This gives meshes.Count - 1 pieces per vertex,
                        // appended in vertex order. The indexing below, j * (meshes.Count - 1) +
                        // origin, depends on that count and that order.
                        for (int i = 0; i < meshes[0].Vertices.Count; i++)
                        {
                            // Find domain splits for tween segments to retrieve vertex positon intervals from vertex sequence curves
                            List<double> domainSplits = new List<double>() { 0 };
                            for (int j = 1; j < meshes.Count - 1; j++)
                            {
                                // Find closest points on the curve per each vertex
                                double closestParameter = default(double);
                                vertexCurves[i].ClosestPoint(meshes[j].Vertices[i], out closestParameter);

                                // Add closest parameters to dommain split list
                                domainSplits.Add(closestParameter);


                            }
                            // Split the sequence curve to retrieve vertex position interval curves
                            var splitCurves = vertexCurves[i].Split(domainSplits);
                            // A vertex repeated in consecutive meshes gives fewer pieces; its pieces are left empty and tweened straight
                            if (splitCurves == null || splitCurves.Length != meshes.Count - 1) { splitCurves = new Curve[meshes.Count - 1]; }
                            // Add split curves to the tween vertex interval curves list
                            tweenSegments.AddRange(splitCurves);
                        }

                        // Create tweens and add them to the list output
                        for (int i = 0; i < factors.Count; i++)
                        {
                            // Create a mesh
                            Mesh mesh = new Mesh();

                            // Create points
                            Point3d[] points = new Point3d[meshes[0].Vertices.Count];

                            for (int j = 0; j < meshes[0].Vertices.Count; j++)
                            {
                                // The segment keeps the parameters of the whole curve after the
                                // split. Resetting it to 0 to 1 lets factorN, which is always in 0
                                // to 1, be used directly as the segment parameter.
                                if (tweenSegments[j * (meshes.Count - 1) + isOrigins[i]] == null) { Point3d origin = meshes[isOrigins[i]].Vertices[j]; points[j] = origin + (meshes[isOrigins[i] + 1].Vertices[j] - origin) * factorNs[i]; continue; }
                                tweenSegments[j * (meshes.Count - 1) + isOrigins[i]].Domain = intervalStandard;
                                // Weighted evaluates by curve parameter, so tweens bunch where the
                                // parameterisation is dense. Otherwise PointAtNormalizedLength
                                // spaces tweens by arc length within the segment.
                                if (weighted) { points[j] = tweenSegments[j * (meshes.Count - 1) + isOrigins[i]].PointAt(factorNs[i]); }
                                else { points[j] = tweenSegments[j * (meshes.Count - 1) + isOrigins[i]].PointAtNormalizedLength(factorNs[i]); }
                            }

                            // Add mesh values
                            mesh.Vertices.AddVertices(points);
                            mesh.Faces.AddFaces(meshes[isOrigins[i]].Faces.ToArray());
                            // Sort mesh
                            mesh.Normals.ComputeNormals();
                            mesh.FaceNormals.ComputeFaceNormals();
                            mesh.Compact();

                            // Add tween to list
                            tweens.Add(mesh);
                        }
                    }
                }
                // Create a normalized tween path where all meshes are evenly spread along the tween path
                else
                {
                    // For equalized tweens, index-style factors are mapped onto the whole path's 0
                    // to 1 domain. With 5 meshes, factor 2 becomes 0.5. As above, the list is
                    // changed in place.
                    if (!normalized)
                    {
                        // Refit factor values from standard domain 0 to last index of mesh to normalized domain 0 to 1
                        // Origin and endpoints of the factor values
                        double factorsDomainA = 0, factorsDomainB = meshes.Count - 1;
                        // Origin and endpoints of the mesh indices
                        double meshesDomainW = 0, meshesDomainZ = 1;

                        // Refit factor values
                        for (int i = 0; i < factors.Count; i++) { factors[i] = meshesDomainW + ((factors[i] - factorsDomainA) * (meshesDomainZ - meshesDomainW)) / (factorsDomainB - factorsDomainA); }
                    }
                    // If the tween factor representation is already in the normalized format, range it to 0 to 1
                    else
                    {
                        // Values are clamped so that evaluation never leaves the curve domain.
                        for (int i = 0; i < factors.Count; i++) { if (factors[i] < 0) { factors[i] = 0; } else if (factors[i] > 1) { factors[i] = 1; } }
                    }

                    // Create tweens and add them to the list output
                    for (int i = 0; i < factors.Count; i++)
                    {
                        // Create a mesh
                        Mesh mesh = new Mesh();

                        // Create points
                        Point3d[] points = new Point3d[meshes[0].Vertices.Count];

                        for (int j = 0; j < meshes[0].Vertices.Count; j++)
                        {
                            // In equalized mode the tween is taken along the full vertex curve, so
                            // the input meshes do not act as stopping points. Weighted again means
                            // by parameter instead of by arc length.
                            if (weighted) { points[j] = vertexCurves[j].PointAt(factors[i]); }
                            else { points[j] = vertexCurves[j].PointAtNormalizedLength(factors[i]); }
                        }

                        // Add mesh values
                        mesh.Vertices.AddVertices(points);
                        // All tweens here take their faces from mesh 0.
                        mesh.Faces.AddFaces(meshes[0].Faces.ToArray());

                        // Add tween to list
                        tweens.Add(mesh);
                    }
                }

                // Check if vertex color interpolation option was picked
                if (coloring != 0)
                {
                    // Create list to hold vertex color values
                    List<Color> vertexColors = new List<Color>();
                    
                    // Check if the current selection of meshes all have colors
                    double vertexColorSum = default(double);
                    // Each mesh must carry one colour per vertex. The total must equal vertex
                    // count times mesh count, including an appended loopback mesh, before colours
                    // are tweened.
                    for (int i = 0; i < meshes.Count; i++) { vertexColorSum += meshes[i].VertexColors.Count; }
                    if (vertexColorSum != meshes[0].Vertices.Count * meshes.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Meshes must all have vertex colors assigned to them to tween mesh colors. Tweens will be made without mesh colors.");
                    }
                    else
                    {
                        // Recalculate mesh vertex colors if specified in Colored Type in input list
                        if (coloring == 1) { vertexColors = TweenThroughMeshColorsFast(meshes, factors, equalized); }
                        else { vertexColors = TweenThroughMeshColorsAccurate(meshes, factors, normalized, equalized, weighted, loopback, degree, interpolation); }
                        
                        // Append tweened vertex colors onto output tween meshes
                        for (int i = 0; i < tweens.Count; i++) { for (int j = 0; j < meshes[0].Vertices.Count; j++) { tweens[i].VertexColors.SetColor(j, vertexColors[j * tweens.Count + i]); } }
                    }
                }

                // Sort tweened meshes
                for (int i = 0; i < tweens.Count; i++) { tweens[i].Normals.ComputeNormals(); tweens[i].FaceNormals.ComputeFaceNormals(); tweens[i].Compact(); }

                // Write outputs
                DA.SetDataList(0, tweens);
            }
        }

        /// <summary>
        /// Colours are blended channel by channel in a straight line between neighbouring meshes,
        /// ignoring the tween path's shape. In equalized mode, 0 to 1 factors are first mapped back
        /// to indices: 0.5 with 5 meshes gives 2. This rewrites the caller's factor list.
        /// </summary>
        private List<Color> TweenThroughMeshColorsFast(List<Mesh> meshes, List<double> factors, bool equalized)
        {
            // Create a list to hold the new tweened mesh colors
            List<Color> tweenedVertexColors = new List<Color>();

            // Create independent variable if the tween will be evenly distributed along the tween path or based off of the input mesh set
            List<double> tempFactors;

            // Find new tween factors that will produce a equal distribution of tweens along the tween path
            if (equalized)
            {
                // Refit factor values from normalized domain 0 to 1 to standard domain 0 to last index of mesh
                // Origin and endpoints of the factor values
                double factorsDomainA = 0, factorsDomainB = 1;
                // Origin and endpoints of the mesh indices
                double meshesDomainW = 0, meshesDomainZ = meshes.Count - 1;

                // Refit factor values
                for (int i = 0; i < factors.Count; i++) { factors[i] = meshesDomainW + ((factors[i] - factorsDomainA) * (meshesDomainZ - meshesDomainW)) / (factorsDomainB - factorsDomainA); }
            }

            // Apply independent variable
            tempFactors = new List<double>();
            // From here on, the work uses a copy, so the per-vertex loop reads the same factors
            // for every vertex.
            tempFactors.AddRange(factors);

            // Loop through the list
            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                // Origins and percentages 
                List<Color> currentVertexColorSequence = new List<Color>();
                List<int> isOrigins;
                List<double> factorNs;

                // Separate mesh vertex colors from vertex color sequence
                for (int j = 0; j < meshes.Count; j++) { currentVertexColorSequence.Add(meshes[j].VertexColors[i]); }

                // Create empty lists
                isOrigins = new List<int>();
                factorNs = new List<double>();

                // Find appropriate origins for mesh vertecolors points in each tween
                for (int j = 0; j < tempFactors.Count; j++)
                {
                    int isOrigin = default(int);
                    double factorN = default(double);

                    // If the tween factor is negative always use the first mesh at index 0 and have interop from 0 to 1
                    if (tempFactors[j] <= 0) { isOrigin = 0; factorN = 0; }
                    // If the tween factor is the index (or beyond the index) of the last item in the list always use the second to last mesh in the list in normalized domain 1 to 2 which is equivalent to the last tween point in normalized domain 0 to 1
                    else if (tempFactors[j] >= currentVertexColorSequence.Count - 1) { isOrigin = currentVertexColorSequence.Count - 2; factorN = 1; }
                    // For anything in between find the index by rounding down to the nearest integer and find the tween factor by calculactin the remainder
                    else { isOrigin = (int)Math.Floor(tempFactors[j]); factorN = tempFactors[j] % 1; }

                    // Add origin value to list
                    isOrigins.Add(isOrigin);
                    factorNs.Add(factorN);
                }

                for (int j = 0; j < tempFactors.Count; j++)
                {
                    // Seperate ARGB 0 to 255 values so that they can be worked with
                    int vertexColorA0 = currentVertexColorSequence[isOrigins[j]].A;
                    int vertexColorR0 = currentVertexColorSequence[isOrigins[j]].R;
                    int vertexColorG0 = currentVertexColorSequence[isOrigins[j]].G;
                    int vertexColorB0 = currentVertexColorSequence[isOrigins[j]].B;
                    int vertexColorA1 = currentVertexColorSequence[isOrigins[j] + 1].A;
                    int vertexColorR1 = currentVertexColorSequence[isOrigins[j] + 1].R;
                    int vertexColorG1 = currentVertexColorSequence[isOrigins[j] + 1].G;
                    int vertexColorB1 = currentVertexColorSequence[isOrigins[j] + 1].B;

                    // Evaluate the interpolated vertex color value
                    int tweenVertexColorA = Convert.ToInt32(vertexColorA0 + factorNs[j] * (vertexColorA1 - vertexColorA0));
                    int tweenVertexColorR = Convert.ToInt32(vertexColorR0 + factorNs[j] * (vertexColorR1 - vertexColorR0));
                    int tweenVertexColorG = Convert.ToInt32(vertexColorG0 + factorNs[j] * (vertexColorG1 - vertexColorG0));
                    int tweenVertexColorB = Convert.ToInt32(vertexColorB0 + factorNs[j] * (vertexColorB1 - vertexColorB0));

                    // Assign the interpolated exact color value to the tweened vertex color using the appropriate aggregation methodology
                    Color tweenVertexColor = Color.FromArgb(tweenVertexColorA, tweenVertexColorR, tweenVertexColorG, tweenVertexColorB);

                    // Add the new tweened vertex color to the tween mesh vertex color list
                    tweenedVertexColors.Add(tweenVertexColor);
                }
            }
            return tweenedVertexColors;
        }
        
        /// <summary>
        /// Each vertex's colour sequence is treated as points in RGB space, with red, green and
        /// blue as X, Y and Z. A path is built through them the same way as for vertex positions,
        /// so colours follow the same kind of curve. Alpha is not part of the point and is blended
        /// linearly.
        /// </summary>
        private List<Color> TweenThroughMeshColorsAccurate(List<Mesh> meshes, List<double> factors, bool normalized, bool equalized, bool weighted, bool loopback, int degree, int interpolation)
        {
            // Create a list to hold the new tweened mesh colors
            List<Color> tweenedVertexColors = new List<Color>();

            // Create independent variable if the tween will be evenly distributed along the tween path or based off of the input mesh set
            List<double> tempFactors = new List<double>();
            // The factors are copied because the equalized branch rewrites entries while it
            // evaluates them.
            tempFactors.AddRange(factors);
            
            // Loop through the list
            for (int j = 0; j < meshes[0].VertexColors.Count; j++)
            {
                // Restore the factors for this vertex, as the equalized branch rewrites them
                tempFactors = new List<double>(factors);
                // Create a list to hold the current set of vertex color values over the swquence of meshes
                List<Color> currentVertexColorSequence = new List<Color>();
                // Create point variable to hold vertex point values
                Point3d pt = default(Point3d);
                // Create color variable to hold new colors
                Color tweenVertexColor = default(Color);
                // Create empty tween path for potential use later
                Interval intervalStandard = new Interval(0, 1);
                NurbsCurve tweenPath = null;
                // Create empty list of bake points for potential use depending on what tween path to use
                List<Point3d> bakePoints = new List<Point3d>();

                // Separate mesh vertex colors from vertex color sequence
                for (int i = 0; i < meshes.Count; i++) { currentVertexColorSequence.Add(meshes[i].VertexColors[j]); }

                // If either referencing vertex positions directly or building a nonlinear tween path create tween path curves and/or curves for vertex position references
                if (equalized || interpolation != 0 || meshes.Count >= 3 || degree != 1)
                {
                    // Create list of curve knot styles for tween paths
                    List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();
                    // Create list of curve knot styles
                    if (!loopback) { CurveKnotStyle knotstyle00 = CurveKnotStyle.Chord, knotstyle01 = CurveKnotStyle.ChordSquareRoot, knotstyle02 = CurveKnotStyle.Uniform; knotStyles.Add(knotstyle00); knotStyles.Add(knotstyle01); knotStyles.Add(knotstyle02); }
                    else { CurveKnotStyle knotstyle10 = CurveKnotStyle.ChordPeriodic, knotstyle11 = CurveKnotStyle.ChordSquareRootPeriodic, knotstyle12 = CurveKnotStyle.UniformPeriodic; knotStyles.Add(knotstyle10); knotStyles.Add(knotstyle11); knotStyles.Add(knotstyle12); }

                    // Add color values to tween path control points list
                    for (int i = 0; i < currentVertexColorSequence.Count; i++) { int r = currentVertexColorSequence[i].R, g = currentVertexColorSequence[i].G, b = currentVertexColorSequence[i].B; Point3d vertexColor = new Point3d(r, g, b); bakePoints.Add(vertexColor); }

                    // Set tween curve based off of specified interplation value
                    if (interpolation == 0) { Polyline curvePoly = new Polyline(bakePoints); tweenPath = curvePoly.ToNurbsCurve(); }
                    else { Curve currentTweenPath = Curve.CreateInterpolatedCurve(bakePoints, degree, knotStyles[interpolation - 1]); tweenPath = currentTweenPath != null ? currentTweenPath.ToNurbsCurve() : new Polyline(bakePoints).ToNurbsCurve(); }
                    tweenPath.Domain = intervalStandard;
                }

                // Create tween mesh vertex colors if tweening based on original domain or original parameter remapped tween factor values
                if (!equalized)
                {
                    // Origins and percentages
                    List<int> isOrigins;
                    List<double> factorNs;
                    
                    // Create empty lists
                    isOrigins = new List<int>();
                    factorNs = new List<double>();

                    // Find the appropriate origins for each factor and recalibrate factor values for being between two indexes
                    for (int i = 0; i < tempFactors.Count; i++)
                    {
                        // Create origin value
                        int isOrigin = default(int);
                        double factorN = default(double);

                        // If the factor value is negative always use the first mesh at index 0 and have interpolation occur from 0 to 1
                        if (tempFactors[i] <= 0) { isOrigin = 0; factorN = 0; }
                        // If the factor value is the index (or beyond the index) of the last item in the list always use the second to last mesh in the list in normalized domain 1 to 2 which is equivalent to the last mesh in normalized domain 0 to 1
                        else if (tempFactors[i] >= currentVertexColorSequence.Count - 1) { isOrigin = currentVertexColorSequence.Count - 2; factorN = 1; }
                        // For anything in between find the index by rounding down to the nearest integer and find the factor value by calculating the remainder
                        else { isOrigin = (int)Math.Floor(tempFactors[i]); factorN = tempFactors[i] % 1; }

                        // Add origin value to list
                        isOrigins.Add(isOrigin);
                        factorNs.Add(factorN);
                    }

                    // Choose to use linear interpolation or a higher degree curve based off of tween mesh path; equal consecutive colours leave fewer curve pieces, so they also go straight
                    if ((interpolation == 0 || currentVertexColorSequence.Count < 3) || degree == 1 || bakePoints.Where((p, k) => k > 0 && p == bakePoints[k - 1]).Any())
                    {
                        // Create tweens and add them to the list output
                        for (int i = 0; i < tempFactors.Count; i++)
                        {
                            // Seperate ARGB 0 to 255 values so that they can be worked with
                            int vertexColorA0 = currentVertexColorSequence[isOrigins[i]].A;
                            int vertexColorR0 = currentVertexColorSequence[isOrigins[i]].R;
                            int vertexColorG0 = currentVertexColorSequence[isOrigins[i]].G;
                            int vertexColorB0 = currentVertexColorSequence[isOrigins[i]].B;
                            int vertexColorA1 = currentVertexColorSequence[isOrigins[i] + 1].A;
                            int vertexColorR1 = currentVertexColorSequence[isOrigins[i] + 1].R;
                            int vertexColorG1 = currentVertexColorSequence[isOrigins[i] + 1].G;
                            int vertexColorB1 = currentVertexColorSequence[isOrigins[i] + 1].B;

                            // Evaluate the interpolated vertex color value
                            int tweenVertexColorA = Convert.ToInt32(vertexColorA0 + factorNs[i] * (vertexColorA1 - vertexColorA0));
                            int tweenVertexColorR = Convert.ToInt32(vertexColorR0 + factorNs[i] * (vertexColorR1 - vertexColorR0));
                            int tweenVertexColorG = Convert.ToInt32(vertexColorG0 + factorNs[i] * (vertexColorG1 - vertexColorG0));
                            int tweenVertexColorB = Convert.ToInt32(vertexColorB0 + factorNs[i] * (vertexColorB1 - vertexColorB0));

                            // Assign the interpolated exact color value to the tweened vertex color using the appropriate aggregation methodology
                            tweenVertexColor = Color.FromArgb(tweenVertexColorA, tweenVertexColorR, tweenVertexColorG, tweenVertexColorB);

                            // Add the new tweened vertex color to the tween mesh vertex color list
                            tweenedVertexColors.Add(tweenVertexColor);
                        }
                    }
                    // Use a higher degree curve based off of tween mesh path
                    else
                    {
                        // Find domain splits for tween segments to retrieve mesh vertex color value intervals from vertex color sequence curve
                        List<double> domainSplits = new List<double>() { 0 };
                        for (int i = 1; i < currentVertexColorSequence.Count - 1; i++)
                        {
                            // Find closest points on the curve per each index
                            double closestParameter = default(double);
                            tweenPath.ClosestPoint(bakePoints[i], out closestParameter);

                            // Add closest parameters to dommain split list
                            domainSplits.Add(closestParameter);
                        }
                        // Split the sequence curve to retrieve vertex position interval curves
                        var parameterSplitCurves = tweenPath.Split(domainSplits);

                        // Create tween mesh vertex colors and add them to the list output
                        for (int i = 0; i < tempFactors.Count; i++)
                        {
                            // Set interval of current segments
                            parameterSplitCurves[isOrigins[i]].Domain = intervalStandard;

                            // Evaluate point values
                            if (weighted) { pt = parameterSplitCurves[isOrigins[i]].PointAt(factorNs[i]); Interval currentInterval = new Interval(0, factorNs[i]); var currentLength = parameterSplitCurves[isOrigins[i]].GetLength(currentInterval); var generalLength = parameterSplitCurves[isOrigins[i]].GetLength(); double yMin = 0, xMin = 0, xMax = generalLength, yMax = 1; factorNs[i] = yMin + (currentLength - xMin) * (yMax - yMin) / (xMax - xMin); }
                            else { pt = parameterSplitCurves[isOrigins[i]].PointAtNormalizedLength(factorNs[i]); }

                            // Seperate ARGB 0 to 255 values so that they can be worked with
                            int vertexColorA0 = currentVertexColorSequence[isOrigins[i]].A;
                            int vertexColorA1 = currentVertexColorSequence[isOrigins[i] + 1].A;

                            // Evaluate tween alpha
                            int tweenVertexColorA = Convert.ToInt32(vertexColorA0 + factorNs[i] * (vertexColorA1 - vertexColorA0));

                            // Seperate tween vertex color position values
                            int tweenVertexColorR = Convert.ToInt32(pt.X);
                            int tweenVertexColorG = Convert.ToInt32(pt.Y);
                            int tweenVertexColorB = Convert.ToInt32(pt.Z);

                            // Range tween vertex color position values so that they are in 0 to 255 domain
                            tweenVertexColorR = tweenVertexColorR > 255 ? 255 : tweenVertexColorR; tweenVertexColorR = tweenVertexColorR < 0 ? 0 : tweenVertexColorR;
                            tweenVertexColorG = tweenVertexColorG > 255 ? 255 : tweenVertexColorG; tweenVertexColorG = tweenVertexColorG < 0 ? 0 : tweenVertexColorG;
                            tweenVertexColorB = tweenVertexColorB > 255 ? 255 : tweenVertexColorB; tweenVertexColorB = tweenVertexColorB < 0 ? 0 : tweenVertexColorB;

                            // Assign the interpolated exact color value to the tweened vertex color using the appropriate aggregation methodology
                            tweenVertexColor = Color.FromArgb(tweenVertexColorA, tweenVertexColorR, tweenVertexColorG, tweenVertexColorB);

                            // Add the new tweened vertex color to the tween mesh vertex color list
                            tweenedVertexColors.Add(tweenVertexColor);
                        }
                    }
                }
                // Create tween mesh vertex colors if tweening based on normalized domain tween factors
                else
                {
                    // Create tweens and add them to the list output
                    for (int i = 0; i < tempFactors.Count; i++)
                    {
                        // Evaluate point values of current tween
                        if (tempFactors[i] <= 0) { pt = tweenPath.PointAtStart; }
                        else if (tempFactors[i] >= 1) { pt = tweenPath.PointAtEnd; }
                        else { if (weighted) { pt = tweenPath.PointAt(tempFactors[i]); } else { pt = tweenPath.PointAtNormalizedLength(tempFactors[i]); double newTweenFactor = default(double); tweenPath.NormalizedLengthParameter(tempFactors[i], out newTweenFactor); tempFactors[i] = newTweenFactor; }}
                            
                        // Create domain split list
                        List<double> domainSplits = new List<double>() {0};
                        for (int k = 1; k < currentVertexColorSequence.Count - 1; k++)
                        {
                            // Find closest points on the curve per each index
                            double closestParameter = default(double);
                            tweenPath.ClosestPoint(bakePoints[k], out closestParameter);

                            // Add closest parameters to dommain split list
                            domainSplits.Add(closestParameter);
                        }
                        // The closing 1 bounds the last segment, so every index has an upper
                        // split.
                        domainSplits.Add(1);
                
                        // Find the correct scaling value to use for evaluating the temporary tween factor
                        int vertexIndex = 0;
                        if (tempFactors[i] <= 0) { vertexIndex = 0; }
                        else if (tempFactors[i] >= 1) { vertexIndex = currentVertexColorSequence.Count - 2; }
                        else { for (int h = 0; h < domainSplits.Count; h++) { if (tempFactors[i] <= domainSplits[h]) { vertexIndex = h - 1; break; } } }
                            
                        // Refit tempFactors
                        double tweenFactor = 0;
                        double xNormalMin = domainSplits[vertexIndex], xNormalMax = domainSplits[vertexIndex + 1];
                        double yNormalMin = 0, yNormalMax = 1;
                        // The position inside the segment is rescaled to 0 to 1 for alpha. With
                        // splits 0.4 and 0.7, a factor of 0.55 gives 0.5. It is clamped in case
                        // the factor sits outside the pair.
                        tweenFactor = yNormalMin + ((tempFactors[i] - xNormalMin) * (yNormalMax - yNormalMin)) / (xNormalMax - xNormalMin);
                        if (!(tweenFactor > 0)) { tweenFactor = 0; }
                        if (tweenFactor >= 1) { tweenFactor = 1; }

                        // Seperate ARGB 0 to 255 values so that they can be worked with
                        int vertexColorA0 = currentVertexColorSequence[vertexIndex].A;
                        int vertexColorA1 = currentVertexColorSequence[vertexIndex + 1].A;

                        // Evaluate tween alpha
                        int tweenVertexColorA = Convert.ToInt32(vertexColorA0 + (vertexColorA1 - vertexColorA0) * tweenFactor);

                        // Seperate tween vertex color position values
                        int tweenVertexColorR = Convert.ToInt32(pt.X);
                        int tweenVertexColorG = Convert.ToInt32(pt.Y);
                        int tweenVertexColorB = Convert.ToInt32(pt.Z);

                        // Range tween vertex color position values so that they are in 0 to 255 domain
                        tweenVertexColorR = tweenVertexColorR > 255 ? 255 : tweenVertexColorR; tweenVertexColorR = tweenVertexColorR < 0 ? 0 : tweenVertexColorR;
                        tweenVertexColorG = tweenVertexColorG > 255 ? 255 : tweenVertexColorG; tweenVertexColorG = tweenVertexColorG < 0 ? 0 : tweenVertexColorG;
                        tweenVertexColorB = tweenVertexColorB > 255 ? 255 : tweenVertexColorB; tweenVertexColorB = tweenVertexColorB < 0 ? 0 : tweenVertexColorB;

                        // Assign the interpolated exact color value to the tweened vertex color using the appropriate aggregation methodology
                        tweenVertexColor = Color.FromArgb(tweenVertexColorA, tweenVertexColorR, tweenVertexColorG, tweenVertexColorB);

                        // Add the new tweened vertex color to the tween mesh vertex color list
                        tweenedVertexColors.Add(tweenVertexColor);
                    }
                }
            }
            return tweenedVertexColors;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfTwnThruMshsIcon;

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// This identifier is what saved definitions use to find the component, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("a436d947-ec25-49a9-910f-a6ed5a4afd59");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to tween through", GH_ParamAccess.list);
            // The default factor 0.5 is read as normalized, because Normalized defaults to true.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh at M start, 1.0 = Mesh at M end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Mesh at index 0, Index number of last mesh = Mesh at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one mesh to the next mesh in the list is:" + Environment.NewLine + "Index number of a mesh = the mesh at that index, Index number of the next mesh = the next mesh in the list, factors between the mesh index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween mesh halfway between the mesh at index 2 and the mesh at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input mesh set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input mesh set and the tween path curvature", GH_ParamAccess.item, false);
            // Loopback appends the first mesh, so index-style factors reach one index further.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);
            // Even or non-positive values are adjusted to the next positive odd number in
            // SolveInstance.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Values outside 0 to 3 fall back to linear with a warning.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // Values outside 0 to 2 fall back to no colouring with a warning.
            pManager.AddIntegerParameter("Colored Type", "C", "Determines how mesh vertex colors are tweened" + Environment.NewLine + Environment.NewLine + "0 = None" + Environment.NewLine + "1 = Fast" + Environment.NewLine + "2 = Accurate", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween mesh", GH_ParamAccess.list);
        }
    }
}
