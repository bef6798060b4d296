/*
 * Blends a list of meshes pair by pair inside a Grasshopper component. For each consecutive pair
 * it builds one new mesh whose vertices move from the first mesh toward the second by a per-vertex
 * factor, and whose faces are copied from the first. SolveInstance reads and corrects the inputs,
 * can append the first mesh again so the sequence closes, and for each vertex index either moves
 * straight or follows a curve through that vertex in every mesh. Vertex colours are blended
 * afterwards by one of two helpers, which return one flat list grouped by vertex that
 * SolveInstance unpacks into the blend meshes. The helpers clamp the shared factor list in place,
 * so they see the values SolveInstance left there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using System.Linq;
using GH = Grasshopper;
using Braravel.Properties;


namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class BlendConsecutiveMeshes : GH_Component
    {
        /// <summary>
        /// Registers the component under the Braravel tab and Mesh panel, with its display name,
        /// short name and description.
        /// </summary>
        public BlendConsecutiveMeshes() : base("Blend Consecutive Meshes", "BlndConMshs",
            "Blend consecutively between a set of meshes by their vertices with a set of blend factors where each factor " +
            "controls the blend amount between each set of vertices which share the same vertex index from mesh to mesh, meshes must " +
            "have the same topology. Can also blend mesh vertex colors.", "Braravel", "Mesh"){ }

        /// <summary>
        /// SolveInstance reads these inputs by position, so the order of registration sets each
        /// index, from 0 for meshes to 6 for colour type. Weighted, Loopback, Degree, Interpolation
        /// and Colored Type have defaults and may stay unconnected.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes to blend between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factors", "F", "Blend factors, one factor for each set of vertices which share the same vertex index from mesh to mesh" + Environment.NewLine +
                "(0.0 = Mesh at M vertices, 1.0 = Mesh at M +1 vertices)", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Weighted", "W", "If True, blend distribution is weighted by the input mesh sets vertices and the vertex blend paths curvatures", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the blend path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
            // Even or non-positive degrees are corrected in SolveInstance rather than rejected.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the vertex blend paths, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the vertex blend paths are interpolated" + Environment.NewLine + Environment.NewLine +
                "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", 
                GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Colored Type", "C", "Determines how mesh vertex colors are blended" + Environment.NewLine + Environment.NewLine +
                "0 = None" + Environment.NewLine + "1 = Fast" + Environment.NewLine + "2 = Accurate", 
                GH_ParamAccess.item, 0);
        }
        
        /// <summary>
        /// A single output list holding one mesh per consecutive pair of inputs, plus one more when
        /// Loopback is on.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Blend", "B", "Resulting blend meshes", GH_ParamAccess.list);
        }

        /// <summary>
        /// On an error message the method returns without setting the output, so the output stays
        /// empty.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> meshesList = new List<Mesh>();
            DA.GetDataList(0, meshesList);
            List<double> factorsList = new List<double>();
            DA.GetDataList(1, factorsList);
            bool weighted = false;
            DA.GetData(2, ref weighted);
            bool loopback = false;
            DA.GetData(3, ref loopback);            
            int degree = 0;
            DA.GetData(4, ref degree);
            int interpolation = 0;
            DA.GetData(5, ref interpolation);
            int colored = 0;
            DA.GetData(6, ref colored);
            
            List<Mesh> meshes = new List<Mesh>();
            // The vertex total over all meshes is used both for the check below and as the number
            // of factors needed.
            double verticesCountSum = 0; for(int i = 0; i < meshesList.Count; i++){ verticesCountSum += meshesList[i].Vertices.Count; }
            // Compares the average vertex count with the first mesh's count. For example, three
            // meshes of 100 vertices give 300 / 3 = 100 and pass. Vertex counts are the only thing
            // this measures.
            if (verticesCountSum/meshesList.Count != meshesList[0].Vertices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Blend Consecutive Meshes requires meshes to have the same topology.");
            }
            else if(meshesList.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Blend Consecutive Meshes requires atleast two meshes. Blends will be null in lists containing only one mesh.");
            }
            else
            {
                // Out-of-range choices fall back to a default with a warning instead of stopping
                // the solve.
                if (interpolation < 0 || interpolation > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolation = 0;
                }
                if(colored < 0 || colored > 2)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid coloring values are 0,1,2. None coloring will be used because the current coloring value is not in this range.");
                    colored = 0;
                }

                // A negative degree is made positive first, and then one is added to any zero or
                // even result: 4 becomes 5, 0 becomes 1, and -2 becomes 2 and then 3.
                degree = Math.Abs(degree);
                if (degree <= 0 || degree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree++;
                }
                // This only warns and leaves the weighted flag as it is. The mesh count used here
                // is taken before Loopback appends a mesh.
                if ((!(interpolation != 0 && meshesList.Count >= 3) || degree == 1) && weighted)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 vertex blend paths cannot be weighted, weighted distribution requires a vertex blend path with curvature.");
                }
                // Factors are read by vertex index, so missing ones are filled by repeating the
                // last one. The target is the total over all meshes rather than one mesh's count.
                // Two meshes of 4 vertices with one factor give 8 equal factors, of which indices
                // 0 to 3 are used.
                if(factorsList.Count < verticesCountSum)
                {
                    double factorsToAdd = Math.Abs(factorsList.Count - verticesCountSum);
                    for (int i = 0; i < factorsToAdd; i++) { factorsList.Add(factorsList[factorsList.Count - 1]); }
                }
                // Appending the first mesh adds a final pair from the last mesh back to the first.
                // One more blend is then produced, and curve paths return to their start.
                if (loopback){meshesList.Add(meshesList[0]);} 
                
                Interval domain = new Interval(0.0, 1.0);
                NurbsCurve curve = null;
                List<CurveKnotStyle> knotStyleList = new List<CurveKnotStyle>();
                // Interpolation values 1, 2 and 3 pick from this list by value minus one. With
                // Loopback the periodic styles are chosen, which close the path.
                if (!(interpolation == 0 && meshesList.Count < 3) || degree != 1)
                {
                    if (!loopback)
                    {                        
                        CurveKnotStyle chord = CurveKnotStyle.Chord;
                        CurveKnotStyle sqrtChord = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                        knotStyleList.Add(chord); knotStyleList.Add(sqrtChord); knotStyleList.Add(uniform);
                    }
                    else
                    {                        
                        CurveKnotStyle chordClosed = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle sqrtChordClosed = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle uniformClosed = CurveKnotStyle.UniformPeriodic;
                        knotStyleList.Add(chordClosed); knotStyleList.Add(sqrtChordClosed); knotStyleList.Add(uniformClosed);
                    }
                }

                // One pass per consecutive pair i and i+1, and each pass yields one blend mesh.
                for (int i = 0; i < meshesList.Count - 1; i++) 
                {
                    // The array is sized from the first mesh, and every mesh is indexed with the
                    // same vertex order.
                    Point3d[] vertices = new Point3d[meshesList[0].Vertices.Count];

                    // Curves are used only with three or more meshes, counting the Loopback copy,
                    // and a degree above 1. Otherwise each vertex moves on a straight line.
                    if ((interpolation != 0 && meshesList.Count >= 3) && degree != 1)
                    {
                        for (int j = 0; j < meshesList[0].Vertices.Count; j++)
                        {
                            // The path runs through vertex j of every mesh in order, so piece i of
                            // the curve lies between mesh i and mesh i+1.
                            List<Point3d> vertexBlendPath = new List<Point3d>();
                            for (int k = 0; k < meshesList.Count; k++)
                            {
                                Point3d vertexPosition = meshesList[k].Vertices[j];
                                vertexBlendPath.Add(vertexPosition);
                            }
                        
                            if (interpolation == 0)
                            {
                                Polyline polyline = new Polyline(vertexBlendPath);
                                curve = polyline.ToNurbsCurve();
                            }
                            else
                            {
                                Curve interpCurve = Curve.CreateInterpolatedCurve(vertexBlendPath, degree, knotStyleList[interpolation - 1]);
                                // Repeated points can leave no path, or fewer pieces than pairs below; this
                                // vertex is then blended straight from mesh i to mesh i+1.
                                if (interpCurve == null)
                                {
                                    vertices[j] = vertexBlendPath[i] + (vertexBlendPath[i + 1] - vertexBlendPath[i]) * factorsList[j];
                                    continue;
                                }
                                curve = interpCurve.ToNurbsCurve();
                            }
                            // Setting the domain to 0..1 puts the split parameters below on a
                            // common scale.
                            curve.Domain = domain;
                            // Splits at 0 and at the closest-curve parameter of every interior
                            // path point, so that the pieces come out one per consecutive pair.
                            List<double> localCurveMeshSplits = new List<double>(new double[] { 0.0 });
                            for (int k = 1; k < vertexBlendPath.Count - 1; k++)
                            {
                                double blendCurveParam = 0.0;
                                curve.ClosestPoint(vertexBlendPath[k], out blendCurveParam);
                                localCurveMeshSplits.Add(blendCurveParam);
                            }
                            Curve[] splitCurves = curve.Split(localCurveMeshSplits);
                            // When the pieces do not come out one per pair, this vertex falls back
                            // to the straight blend between mesh i and mesh i+1.
                            if (splitCurves == null || splitCurves.Length != vertexBlendPath.Count - 1)
                            {
                                vertices[j] = vertexBlendPath[i] + (vertexBlendPath[i + 1] - vertexBlendPath[i]) * factorsList[j];
                                continue;
                            }
                            // Reparametrising the piece to 0..1 lets the factor serve as a curve
                            // parameter.
                            splitCurves[i].Domain = domain;

                            // When weighted, the factor is a raw curve parameter, so equal steps
                            // follow the curve's parameter spacing rather than its length. The
                            // factor is not clamped here.
                            if (weighted)
                            {
                                vertices[j] = splitCurves[i].PointAt(factorsList[j]);
                            }
                            else
                            {
                                // When unweighted, the factor is clamped into 0..1 in the shared
                                // list, so later passes and the colour helpers read the clamped
                                // value. A factor of 0.5 then lands halfway along the piece's
                                // length.
                                if(factorsList[j] < 0)
                                { 
                                    factorsList[j] = 0;
                                }
                                else if (factorsList[j] > 1)
                                {
                                    factorsList[j] = 1;
                                }
                                vertices[j] = splitCurves[i].PointAtNormalizedLength(factorsList[j]);
                            }
                        }                                                             
                    }
                    else
                    {
                        // The straight blend is A + (B - A) × f. For A = (0,0,0), B = (10,0,0) and
                        // f = 0.25 it gives (2.5,0,0). Factors outside 0..1 are not clamped here,
                        // so they extrapolate past either mesh.
                        Point3d[] vertexA = meshesList[i].Vertices.ToPoint3dArray();
                        Point3d[] vertexB = meshesList[i + 1].Vertices.ToPoint3dArray();
                        for (int j = 0; j < vertexA.Length; j++)
                        {
                            Vector3d moveVector = (vertexB[j] - vertexA[j]) * factorsList[j];
                            vertices[j] = vertexA[j] + moveVector;
                        }
                    }
                    // Faces of mesh i are reused unchanged. Their vertex indices still apply
                    // because the new vertex array keeps the same count and order.
                    Mesh blendMesh = new Mesh();
                    blendMesh.Vertices.AddVertices(vertices);
                    blendMesh.Faces.AddFaces(meshesList[i].Faces.ToArray());
                    meshes.Add(blendMesh);
                }

                // Colours are blended only after all geometry is built, and the helpers receive
                // the factor list as the geometry loop left it.
                if (colored != 0)
                {
                    List<Color> colors = new List<Color>();
                    double vertexColorsCountSum = 0; for(int i = 0; i < meshesList.Count; i++){ vertexColorsCountSum += meshesList[i].VertexColors.Count; }
                    // Each mesh must carry one colour per vertex, so the total must equal the
                    // vertex count times the mesh count, with the Loopback copy included.
                    if(vertexColorsCountSum != meshesList[0].Vertices.Count*meshesList.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Meshes must all have vertex colors assigned to them to blend mesh colors. Blends will be made without mesh colors.");
                    }
                    else
                    {
                        if (colored == 1) { colors = TweenConsecutiveMeshColorsFast(meshesList, factorsList); }
                        else { colors = TweenConsecutiveMeshColorsAccurate(meshesList, factorsList, weighted, loopback, degree, interpolation); }
                        // The helpers return colours grouped by vertex, with one entry per pair
                        // inside each group, so vertex j of blend i sits at j × blendCount + i.
                        // With 3 meshes there are 2 blends, and vertex 5 of blend 1 is entry 11.
                        for (int i = 0; i < meshes.Count; i++) { for (int j = 0; j < meshesList[0].Vertices.Count; j++) { meshes[i].VertexColors.SetColor(j, colors[j*meshes.Count + i]); } }
                    }                    
                }

                // Normals come from the final vertex positions. Compaction runs last, after
                // colours have been set by their original vertex indices.
                for(int i = 0; i < meshes.Count; i++)
                {
                    meshes[i].Normals.ComputeNormals();
                    meshes[i].FaceNormals.ComputeFaceNormals();
                    meshes[i].Compact();
                }
                DA.SetDataList(0, meshes);
            }
        }


        /// <summary>
        /// Blends each vertex colour in a straight line between consecutive meshes, with one lerp
        /// per ARGB channel using that vertex's factor. Factors are first clamped to 0..1 in the
        /// caller's list and then copied. The result holds one colour per consecutive pair for each
        /// vertex, in the order SolveInstance unpacks.
        /// </summary>
        private List<Color> TweenConsecutiveMeshColorsFast(List<Mesh> meshes, List<double> factors)
        {
            List<Color> finalColors = new List<Color>();

            for (int i = 0; i < meshes[0].Vertices.Count; i++)
            {
                // These writes change the caller's list, not a copy.
                if(factors[i] < 0) {factors[i] = 0;}
                if(factors[i] > 1) {factors[i] = 1;}
            }
            List<double> factorsCleaned = new List<double>();
            factorsCleaned.AddRange(factors);           
            
            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                List<Color> colors = new List<Color>();
                for (int j = 0; j < meshes.Count; j++) { colors.Add(meshes[j].VertexColors[i]); }

                for (int j = 0; j < colors.Count - 1; j++)
                {
                    int alphaA = colors[j].A;
                    int redA = colors[j].R;
                    int greenA = colors[j].G;
                    int blueA = colors[j].B;
                    int alphaB = colors[j+1].A;
                    int redB = colors[j+1].R;
                    int greenB = colors[j+1].G;
                    int blueB = colors[j+1].B;

                    // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
                    // Red 100 to 200 with factor 0.25 gives 125. With the factor in 0..1, the
                    // result stays between the two channel values.
                    int alphaInterp = Convert.ToInt32(alphaA + factorsCleaned[i] * (alphaB - alphaA));
                    int redInterp = Convert.ToInt32(redA + factorsCleaned[i] * (redB - redA));
                    int greenInterp = Convert.ToInt32(greenA + factorsCleaned[i] * (greenB - greenA));
                    int blueInterp = Convert.ToInt32(blueA + factorsCleaned[i] * (blueB - blueA));

                    Color finalColor = Color.FromArgb(alphaInterp,redInterp,greenInterp,blueInterp);
                    finalColors.Add(finalColor);
                }
            }
            return finalColors;
        }

        /// <summary>
        /// Blends each vertex colour along a curve through that vertex's colours in every mesh,
        /// with red, green and blue taken as x, y and z. It uses the same degree, knot style and
        /// Loopback choice as the geometry, and alpha is always blended linearly. When a vertex's
        /// path cannot be used, it falls back to the same lerp as the fast helper, and the output
        /// layout matches that helper.
        /// </summary>
        private List<Color> TweenConsecutiveMeshColorsAccurate(List<Mesh> meshes, List<double> factors, bool weighted, bool loopback, int degree, int interpolation)
        {            
            List<Color> finalColors = new List<Color>();

            for (int i = 0; i < meshes[0].Vertices.Count; i++)
            {
                if (factors[i] < 0) { factors[i] = 0; }
                if (factors[i] > 1) { factors[i] = 1; }
            }
            // The copy lets the weighted branch overwrite a factor without touching the caller's
            // list.
            List<double> factorsCleaned = new List<double>();
            factorsCleaned.AddRange(factors);
            
            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                List<Color> colors = new List<Color>();
                for (int j = 0; j < meshes.Count; j++) { colors.Add(meshes[j].VertexColors[i]); }

                Interval domain = new Interval(0.0, 1.0);
                NurbsCurve curve = null;
                List<Point3d> points = new List<Point3d>();
                List<double> localCurveMeshSplits = new List<double>();
                List<CurveKnotStyle> knotStyleList = new List<CurveKnotStyle>();
                // This mirrors the geometry guard. With linear interpolation, fewer than three
                // colours and degree 1, no curve is built and the straight blend below is used.
                if (!(interpolation == 0 && colors.Count < 3) || degree != 1)
                {
                    if (!loopback)
                    {
                        CurveKnotStyle chord = CurveKnotStyle.Chord;
                        CurveKnotStyle sqrtChord = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                        knotStyleList.Add(chord); knotStyleList.Add(sqrtChord); knotStyleList.Add(uniform);
                    }
                    else
                    {
                        CurveKnotStyle chordClosed = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle sqrtChordClosed = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle uniformClosed = CurveKnotStyle.UniformPeriodic;
                        knotStyleList.Add(chordClosed); knotStyleList.Add(sqrtChordClosed); knotStyleList.Add(uniformClosed);
                    }

                    for (int j = 0; j < colors.Count; j++)
                    {
                        int red = colors[j].R;
                        int green = colors[j].G;
                        int blue = colors[j].B;
                        // Colours become points so curve tools can work in colour space, and alpha
                        // stays out of the path.
                        Point3d pointColor = new Point3d(red, green, blue);
                        points.Add(pointColor);
                    }

                    if (interpolation == 0)
                    {
                        Polyline polyline = new Polyline(points);
                        curve = polyline.ToNurbsCurve();
                    }
                    else
                    {
                        Curve interpCurve = Curve.CreateInterpolatedCurve(points, degree, knotStyleList[interpolation - 1]);
                        curve = interpCurve?.ToNurbsCurve();
                    }
                    if (curve != null)
                    {
                        curve.Domain = domain;
                    }
                    // Equal consecutive colours leave fewer path pieces than colour pairs, so such
                    // a vertex blends straight.
                    for (int j = 1; j < points.Count; j++) { if (points[j] == points[j - 1]) { curve = null; } }
                }
                
                // The straight blend is used when the path is linear, too short, or missing.
                if (interpolation == 0 || colors.Count < 3 || curve == null)
                {
                    for (int j = 0; j < colors.Count - 1; j++)
                    {
                        int alphaA = colors[j].A;
                        int redA = colors[j].R;
                        int greenA = colors[j].G;
                        int blueA = colors[j].B;
                        int alphaB = colors[j + 1].A;
                        int redB = colors[j + 1].R;
                        int greenB = colors[j + 1].G;
                        int blueB = colors[j + 1].B;

                        int alphaInterp = Convert.ToInt32(alphaA + factorsCleaned[i] * (alphaB - alphaA));
                        int redInterp = Convert.ToInt32(redA + factorsCleaned[i] * (redB - redA));
                        int greenInterp = Convert.ToInt32(greenA + factorsCleaned[i] * (greenB - greenA));
                        int blueInterp = Convert.ToInt32(blueA + factorsCleaned[i] * (blueB - blueA));

                        Color finalColor = Color.FromArgb(alphaInterp, redInterp, greenInterp, blueInterp);
                        finalColors.Add(finalColor);
                    }
                }
                else
                {
                    // As with vertex paths, the curve is split at 0 and at each interior colour's
                    // closest-curve parameter, giving one piece per pair.
                    localCurveMeshSplits = new List<double>(new double[] { 0.0 });
                    for (int j = 1; j < colors.Count - 1; j++)
                    {
                        double blendCurveParam = 0.0;
                        curve.ClosestPoint(points[j], out blendCurveParam);
                        localCurveMeshSplits.Add(blendCurveParam);
                    }
                    Curve[] splitCurves = curve.Split(localCurveMeshSplits);

                    for (int j = 0; j < colors.Count - 1; j++)
                    {
                        // The clamped factor is restored at the start of each pair, because the
                        // weighted branch overwrites it.
                        factorsCleaned[i] = factors[i];
                        splitCurves[j].Domain = domain;
                        Point3d pointColor;

                        if (weighted)
                        {
                                // When weighted, RGB come from the factor used as a curve
                                // parameter. Alpha comes from the share of the piece's length up
                                // to that parameter.
                                pointColor = splitCurves[j].PointAt(factorsCleaned[i]);
                                Interval tempDomain = new Interval(0, factorsCleaned[i]);
                                double tempLength = splitCurves[j].GetLength(tempDomain);
                                double maxInLength = 0.0;
                                double maxOutLength = splitCurves[j].GetLength();
                                double minValue = 0.0;
                                double maxValue = 1.0;
                                // The factor is remapped from arc length in 0..segment length to
                                // 0..1. For example, a segment of length 10 whose part from 0 to
                                // the factor measures 4 gives 0.4. The value stored in
                                // factorsCleaned[i] is replaced, and alpha below uses the replaced
                                // value; each pair starts again from the factor as given.
                                double weightedFactor = minValue + (tempLength - maxInLength) * (maxValue - minValue) / (maxOutLength - maxInLength);
                                factorsCleaned[i] = weightedFactor;
                        }
                        else
                        {
                            // When unweighted, RGB come from the point at that fraction of the
                            // piece's length, and alpha uses the factor as given.
                            pointColor = splitCurves[j].PointAtNormalizedLength(factorsCleaned[i]);
                        }

                        int alphaA = colors[j].A;
                        int alphaB = colors[j + 1].A;
                        int alphaInterp = Convert.ToInt32(alphaA + factorsCleaned[i] * (alphaB - alphaA));
                        int red = Convert.ToInt32(pointColor.X);
                        int green = Convert.ToInt32(pointColor.Y);
                        int blue = Convert.ToInt32(pointColor.Z);
                        // Interpolated curves can swing beyond the colours they pass through, so
                        // each channel is clamped into 0..255 before the colour is built.
                        red = red > 255 ? 255 : red; red = red < 0 ? 0 : red;
                        green = green > 255 ? 255 : green; green = green < 0 ? 0 : green;
                        blue = blue > 255 ? 255 : blue; blue = blue < 0 ? 0 : blue;

                        Color finalColor = Color.FromArgb(alphaInterp, red, green, blue);
                        finalColors.Add(finalColor);
                    }                 
                }
            }
            return finalColors;
        }

        protected override System.Drawing.Bitmap Icon
        {
            // The component's icon, read from the assembly's resources.
            get { return Resources.PfBlndConMshsIcon; }
        }
        public override GH.Kernel.GH_Exposure Exposure
        {
            // Places the component in the secondary group of its panel.
            get { return GH_Exposure.secondary; }
        }
        public override Guid ComponentGuid
        {
            // The fixed identifier Grasshopper uses to recognise this component in saved
            // definitions, so it must stay the same.
            get { return new Guid("55320376-e308-4aae-a4c5-c1d07843759c"); }
        }
    }
}
