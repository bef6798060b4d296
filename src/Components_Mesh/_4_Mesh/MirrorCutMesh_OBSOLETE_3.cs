/*
 * A Grasshopper component that cuts a mesh at a plane set by the mirror plane and the reach
 * distance, moves the kept side by the offset and mirrors it across the mirror plane.
 * SolveInstance does all the work. It reads the inputs, cleans the mesh and derives the reach and
 * offset planes. Then either a plane split (types 0 and 3) or a vertex removal (types 1, 2, 4 and
 * 5) fills meshList or leaves it empty with the kept side in meshBelow. An empty list sends
 * meshBelow through a stage that builds bridging strips from the cut edge before mirroring. A
 * final pass welds nearby naked vertices using the fields history, tempIDList and allPointsFound,
 * which CallBack fills during each RTree search.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Collections;
using System.Linq;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    public class MirrorCutMesh_OBSOLETE_3 : GH_Component
    {
        /// <summary>
        /// Ids that CallBack has already placed in a group, so each naked vertex joins at most one
        /// group; it is reset for every output mesh.
        /// </summary>
        List<int> history;
        /// <summary>
        /// Groups of naked-vertex indices found together within the weld radius; only groups with
        /// more than one member are stored.
        /// </summary>
        List<List<int>> allPointsFound;
        /// <summary>
        /// Ids collected by the current sphere search; replaced before each search so groups don't
        /// mix.
        /// </summary>
        List<int> tempIDList;

        /// <summary>
        /// Initializes a new instance of the MirrorCutMesh_OBSOLETE_3 class.
        /// </summary>
        public MirrorCutMesh_OBSOLETE_3()
          : base("Mirror Cut Mesh", "MirCutMsh",
              "Cut a mesh with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side.",
              "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// SolveInstance reads these inputs by position 0 to 10, so the registration order must
        /// stay in step with the GetData calls.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to mirror cut", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Mirror Plane", "MP", "Plane that the kept side of the mesh cut gets mirrored across", GH_ParamAccess.item);
            pManager.AddNumberParameter("Reach", "R", "Parts of the mesh within this distance from the mirror plane will be additionally cut away", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Offset", "O", "Distance to offset the kept parts of the mesh from the mirror plane (or offset from the reach if reach in not zero)", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut mesh", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Keep", "K", "Keep the mesh and mirror it normally if it is mirror cut into non-existence", GH_ParamAccess.item, false);
            // Types 3 to 5 append the kept side and its mirror directly. Types 1 and 2 go through
            // the bridging stage. Type 0 does too, unless both reach and offset are zero.
            pManager.AddIntegerParameter("Connection Type", "T", "Determines how the mirror cut meshes are connected" + Environment.NewLine + Environment.NewLine
                + "0 = Split faces, with connection" + Environment.NewLine
                + "1 = Remove faces, with connection" + Environment.NewLine
                + "2 = Shrink faces, with connection" + Environment.NewLine
                + "3 = Split faces, without connection" + Environment.NewLine
                + "4 = Remove faces, without connection" + Environment.NewLine
                + "5 = Shrink faces, without connection", GH_ParamAccess.item, 0);
            // The default of -0.5 becomes a scale factor of 0.5 after SolveInstance adds one to
            // it.
            pManager.AddNumberParameter("Bulge", "B", "Bulge factor for the mirror cut mesh connections (-B = Negative Bulge, 0.0 = No Bulge, +B = Positive Bulge)", GH_ParamAccess.item, -0.5);
            pManager.AddIntegerParameter("Divisions", "D", "Number of mesh faces per side of the mesh connection", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Weld Vertices", "W", "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine
                + "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)", GH_ParamAccess.item, 0.01);
        }

        /// <summary>
        /// Outputs are set by index at the end of SolveInstance, in this order.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mirror Cut", "M", "Resulting mirror cut meshes", GH_ParamAccess.list);
            // The unjoined list holds all kept pieces followed by all mirrored pieces, so half the
            // count separates the two groups.
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine
                + "To split the mirror cut mesh set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Reach Plane", "RP", "The plane at the reach distance", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Offset Plane", "OP", "The plane at the offset distance", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mesh was intersected by the mirror cut, False if the mesh was not intersected by the mirror cut", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region global variable collection
            Mesh inputMesh = new Mesh();
            Plane mirrorPlane = new Plane();
            double reach = 0;
            double offset = 0;
            bool flip = false;
            bool join = false;
            bool keep = false;
            int connection = 0;
            double bulge = 0;
            int divisions = 0;
            double weld = 0;

            List<Mesh> meshList = new List<Mesh>();

            // Return values are ignored, so an input that supplies nothing leaves the default
            // assigned above.
            DA.GetData(0, ref inputMesh);
            DA.GetData(1, ref mirrorPlane);
            DA.GetData(2, ref reach);
            DA.GetData(3, ref offset);
            DA.GetData(4, ref flip);
            DA.GetData(5, ref join);
            DA.GetData(6, ref keep);
            DA.GetData(7, ref connection);
            DA.GetData(8, ref bulge);
            DA.GetData(9, ref divisions);
            DA.GetData(10, ref weld);

            // Any type outside 0 to 5 falls back to 0 with a warning instead of matching none of
            // the branches below.
            if (connection < 0 || connection > 5)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid connection type values are 0,1,2,3,4,5. Split faces, with connection type will be used because the current connection value is not in this range.");
                connection = 0;
            }
            #endregion

            // Cleanup before cutting: compute normals, drop degenerate faces and unused vertices,
            // merge coincident vertices, make face orientation consistent, recompute normals and
            // compact.
            inputMesh.Normals.ComputeNormals();
            inputMesh.FaceNormals.ComputeFaceNormals();
            inputMesh.Faces.CullDegenerateFaces();
            inputMesh.Vertices.CullUnused();
            inputMesh.Vertices.CombineIdentical(true, true);
            inputMesh.UnifyNormals();
            inputMesh.Normals.ComputeNormals();
            inputMesh.FaceNormals.ComputeFaceNormals();
            inputMesh.Compact();

            // Bulge becomes a planar scale factor: input 0 gives 1 (same size), -0.5 gives 0.5, 1
            // gives 2. Input -1 would give 0 and collapse the loop to a point, so it is replaced
            // by a tiny negative factor.
            bulge++;
            if (bulge == 0.0)
                bulge = -0.001;

            // flip mirror plane
            if (flip)
                mirrorPlane.Flip();

            // create reach parameter plane
            var reachPlane = new Plane(mirrorPlane);
            // The reach plane is the mirror plane moved along its normal. With reach 2 its origin
            // sits 2 units along ZAxis, and the earlier flip reverses that direction.
            if (reach != 0.0)
                reachPlane.Transform(Transform.Translation(mirrorPlane.ZAxis * reach));

            // create offset parameter plane
            var offsetPlane = new Plane(reachPlane);
            // The offset is measured from the reach plane. For example, reach 2 and offset 1 put
            // this plane 3 units from the mirror plane.
            if (offset != 0.0)
                offsetPlane.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));

            bool intersected = false;

            // Holds the kept side for the bridging stage; it stays empty if no branch below
            // assigns it.
            var meshBelow = new Mesh();
            if (connection == 0 || connection == 3)
            {
                // Split returns the pieces on either side of the plane; null or no pieces means
                // the plane does not cross the mesh.
                var cutMesh = inputMesh.Split(reachPlane);
                if (cutMesh == null || cutMesh.Length == 0)
                {
                    intersected = false;

                    // With Keep, the whole mesh is moved by the offset and added together with its
                    // mirror image.
                    if (keep)
                    {
                        var tempMesh = inputMesh.DuplicateMesh();
                        tempMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                        meshList.Add(tempMesh);

                        var tempMesh2 = tempMesh.DuplicateMesh();
                        tempMesh2.Transform(Transform.Mirror(mirrorPlane));
                        // Mirroring reverses handedness, so the copy's vertex normals, face
                        // normals and face winding are all reversed to match.
                        tempMesh2.Flip(true, true, true);
                        meshList.Add(tempMesh2);
                    }
                    else
                    {
                        // An uncut mesh lies wholly on one side, so the first vertex decides it. A
                        // signed distance of zero or more counts as the positive side of the reach
                        // plane, and the mesh is kept and mirrored.
                        Point3d pointTest = (Point3d)inputMesh.Vertices[0];
                        double comparison = reachPlane.DistanceTo(pointTest);

                        if (comparison >= 0)
                        {
                            var tempMesh = inputMesh.DuplicateMesh();
                            tempMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                            meshList.Add(tempMesh);

                            var tempMesh2 = tempMesh.DuplicateMesh();
                            tempMesh2.Transform(Transform.Mirror(mirrorPlane));
                            tempMesh2.Flip(true, true, true);
                            meshList.Add(tempMesh2);
                        }
                        else
                        {
                            // A null entry marks that nothing was kept; the post-processing guard
                            // at the end tests the first entry for this.
                            meshList.Add(null);
                        }
                    }

                }
                else
                {

                    intersected = true;

                    // The first split piece is taken as the kept side and moved by the offset
                    // before mirroring or bridging.
                    meshBelow = cutMesh[0].DuplicateMesh();
                    meshBelow.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));

                    // Type 3, or type 0 with reach and offset both zero, pairs the halves
                    // directly. Other type 0 cases leave meshList empty, so the bridging stage
                    // runs.
                    if (connection == 3 || (connection == 0 && reach == 0 && offset == 0))
                    {
                        var meshAbove = meshBelow.DuplicateMesh();
                        meshAbove.Transform(Transform.Mirror(mirrorPlane));
                        meshAbove.Flip(true, true, true);
                        // Pieces of the copy are matched to pieces of the original by index, so
                        // with Join piece i is appended to mirrored piece i.
                        var meshBelow1 = meshBelow.SplitDisjointPieces();
                        var meshAbove1 = meshAbove.SplitDisjointPieces();

                        if (!join)
                        {
                            meshList.AddRange(meshBelow1);
                            meshList.AddRange(meshAbove1);
                        }
                        else
                        {
                            for (int i = 0; i < meshBelow1.Length; i++)
                            {
                                meshBelow1[i].Append(meshAbove1[i]);
                                meshList.Add(meshBelow1[i]);
                            }
                        }
                    }
                }
            }

            // The removal types delete whole vertices rather than splitting faces, so the new
            // boundary follows existing edges.
            if (connection == 1 || connection == 4 || connection == 2 || connection == 5)
            {
                var points = inputMesh.Vertices.ToPoint3dArray();

                List<int> intersectedPointsIndex = new List<int>();

                for (int i = 0; i < points.Length; i++)
                {
                    // Vertices with a negative signed distance lie on the cut-away side. With the
                    // plane at z=0 and ZAxis up, z=-0.1 is removed and z=0 stays.
                    if (reachPlane.DistanceTo(points[i]) < 0)
                    {
                        intersectedPointsIndex.Add(i);
                    }
                }

                meshBelow = inputMesh.DuplicateMesh();

                // With the shrink flag false, faces that use a removed vertex are deleted; with it
                // true, quads that lose a vertex are turned into triangles where possible.
                if (connection == 1 || connection == 4)
                    meshBelow.Vertices.Remove(intersectedPointsIndex, false);
                if (connection == 2 || connection == 5)
                    meshBelow.Vertices.Remove(intersectedPointsIndex, true);

                // An unchanged face count is taken to mean the mesh lies wholly on the kept side,
                // so the whole mesh is offset and mirrored.
                if (meshBelow.Faces.Count() == inputMesh.Faces.Count())
                {
                    intersected = false;

                    var tempMesh = inputMesh.DuplicateMesh();
                    tempMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                    meshList.Add(tempMesh);

                    var tempMesh2 = tempMesh.DuplicateMesh();
                    tempMesh2.Transform(Transform.Mirror(mirrorPlane));
                    tempMesh2.Flip(true, true, true);
                    meshList.Add(tempMesh2);
                }
                else if (meshBelow.Faces.Count() == 0 || intersectedPointsIndex.Count == 0 || !meshBelow.IsValid)
                {
                    // Reached when every face went, no vertex lay below the plane, or the
                    // remainder is invalid; Keep then decides between mirroring the whole mesh and
                    // a null marker.
                    intersected = false;

                    if (keep)
                    {
                        var tempMesh = inputMesh.DuplicateMesh();
                        tempMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                        meshList.Add(tempMesh);

                        var tempMesh2 = tempMesh.DuplicateMesh();
                        tempMesh2.Transform(Transform.Mirror(mirrorPlane));
                        tempMesh2.Flip(true, true, true);
                        meshList.Add(tempMesh2);
                    }
                    else
                    {
                        meshList.Add(null);
                    }
                }
                else
                {
                    intersected = true;

                    // The kept side moves by the offset here; types 1 and 2 fall through with it
                    // for bridging.
                    meshBelow.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));

                    // Types 4 and 5 pair the kept side with its mirror directly, without a bridge.
                    if (connection == 4 || connection == 5)
                    {
                        var meshAbove = meshBelow.DuplicateMesh();
                        meshAbove.Transform(Transform.Mirror(mirrorPlane));
                        meshAbove.Flip(true, true, true);
                        var meshBelow1 = meshBelow.SplitDisjointPieces();
                        var meshAbove1 = meshAbove.SplitDisjointPieces();

                        if (!join)
                        {
                            meshList.AddRange(meshBelow1);
                            meshList.AddRange(meshAbove1);
                        }
                        else
                        {
                            for (int i = 0; i < meshBelow1.Length; i++)
                            {
                                meshBelow1[i].Append(meshAbove1[i]);
                                meshList.Add(meshBelow1[i]);
                            }
                        }
                    }
                }
            }

            // build the connection between the kept side and its mirror
            if (meshList.Count == 0)
            {
                // Runs only when no branch added anything, that is, for intersected type 0 with a
                // nonzero reach or offset and for intersected types 1 and 2. Boundary segments of
                // the kept side that came from the cut are collected here.
                var connectionCurves = new List<NurbsCurve>();
                // Each naked-edge polyline is broken into single segments so that each one can be
                // tested on its own.
                var nakedEdges = meshBelow.GetNakedEdges();
                var nakedLines = new List<Line>();

                for (int i = 0; i < nakedEdges.Length; i++)
                    nakedLines.AddRange(nakedEdges[i].GetSegments());

                // A closed input has no boundary of its own, so every naked segment of the kept
                // side came from the cut.
                if (inputMesh.IsClosed)
                {
                    for (int i = 0; i < nakedLines.Count; i++)
                        connectionCurves.Add(nakedLines[i].ToNurbsCurve());
                }
                else
                {
                    // A split edge lay on the reach plane and moved by the offset, so it now lies
                    // on the offset plane. Segments whose midpoints are within document tolerance
                    // of that plane are kept.
                    if (connection == 0)
                    {
                        for (int i = 0; i < nakedLines.Count; i++)
                        {
                            double distance = offsetPlane.DistanceTo(nakedLines[i].PointAt(0.5));
                            if (distance <= DocumentTolerance() && distance >= -DocumentTolerance())
                                connectionCurves.Add(nakedLines[i].ToNurbsCurve());
                        }
                    }

                    // The input is moved by the same offset so its own boundary can be compared in
                    // place. Segments whose midpoints match no original boundary midpoint within
                    // tolerance were created by the removal.
                    if (connection == 1 || connection == 2)
                    {
                        inputMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                        var originalEdges = inputMesh.GetNakedEdges();
                        var originalLines = new List<Line>();

                        for (int i = 0; i < originalEdges.Length; i++)
                            originalLines.AddRange(originalEdges[i].GetSegments());

                        var originalMidpoints = new Point3dList();
                        for (int i = 0; i < originalLines.Count; i++)
                            originalMidpoints.Add(originalLines[i].PointAt(0.5));

                        // keep only the edges that were created by the cut
                        for (int i = 0; i < nakedLines.Count; i++)
                        {
                            int closest = originalMidpoints.ClosestIndex(nakedLines[i].PointAt(0.5));
                            double distance = originalMidpoints[closest].DistanceTo(nakedLines[i].PointAt(0.5));
                            if (distance >= DocumentTolerance())
                                connectionCurves.Add(nakedLines[i].ToNurbsCurve());
                        }
                    }
                }

                // Segments that share endpoints are joined into loops, and each loop gets its own
                // bridge.
                var joinedCurves = Curve.JoinCurves(connectionCurves);
                var scaledCurves = new List<Curve>();

                for (int i = 0; i < joinedCurves.Length; i++)
                {
                    var scaledCurve = joinedCurves[i].DuplicateCurve();
                    // Projecting onto the mirror plane flattens the loop, so the bridge ends on
                    // the plane where the mirror copy meets it.
                    scaledCurve.Transform(Transform.PlanarProjection(mirrorPlane));

                    // Ten divisions give 11 points on an open curve, or 10 on a closed one. Their
                    // average is used as the loop's centre.
                    Point3d[] divisionPoints = new Point3d[11];
                    scaledCurve.DivideByCount(10, true, out divisionPoints);

                    var center = new Point3d(0, 0, 0);
                    for (int j = 0; j < divisionPoints.Length; j++)
                        center += divisionPoints[j];
                    center /= divisionPoints.Length;

                    // Scaling by bulge in X and Y with 1 in Z resizes the flat loop within the
                    // mirror plane around its centre. A factor of 0.5 halves it, and a negative
                    // factor also turns it through the centre.
                    var scalePlane = new Plane(center, mirrorPlane.XAxis, mirrorPlane.YAxis);
                    scaledCurve.Transform(Transform.Scale(scalePlane, bulge, bulge, 1.0));
                    scaledCurves.Add(scaledCurve);
                }

                for (int i = 0; i < joinedCurves.Length; i++)
                {
                    var connectionRows = new List<Curve>();
                    connectionRows.Add(joinedCurves[i]);
                    // Asking for divisions - 1 tween curves gives divisions + 1 rows and so
                    // divisions strips. For example, 3 divisions give 2 tweens, 4 rows and 3
                    // strips.
                    var tweenCurves = Curve.CreateTweenCurves(joinedCurves[i], scaledCurves[i], divisions - 1);
                    connectionRows.AddRange(tweenCurves);
                    connectionRows.Add(scaledCurves[i]);

                    var polylines = new List<Polyline>();
                    for (int j = 0; j < connectionRows.Count; j++)
                    {
                        Polyline polyline;
                        // Rows are read as polylines so their corners can be paired index by index
                        // with the next row; this relies on neighbouring rows having the same
                        // segment count.
                        connectionRows[j].TryGetPolyline(out polyline);
                        polylines.Add(polyline);
                    }

                    var connectionMesh = new Mesh();
                    for (int j = 0; j < polylines.Count - 1; j++)
                    {
                        // Row j supplies the even vertices and row j+1 the odd ones. Segment k
                        // makes the quad (2k, 2k+1, 2k+3, 2k+2), which is 0, 1, 3, 2 for k = 0.
                        var strip = new Mesh();
                        strip.Vertices.Add(polylines[j].PointAt(0));
                        strip.Vertices.Add(polylines[j + 1].PointAt(0));
                        for (int k = 0; k < polylines[j].SegmentCount; k++)
                        {
                            strip.Vertices.Add(polylines[j].PointAt(k + 1));
                            strip.Vertices.Add(polylines[j + 1].PointAt(k + 1));
                            strip.Faces.AddFace(k * 2, k * 2 + 1, k * 2 + 3, k * 2 + 2);
                        }
                        connectionMesh.Append(strip);
                    }
                    // The bridge is appended to the kept side so the mirror below copies both
                    // together.
                    meshBelow.Append(connectionMesh);
                }

                // The kept side and its bridge are mirrored and reoriented the same way as in the
                // direct branches.
                var mirroredMesh = meshBelow.DuplicateMesh();
                mirroredMesh.Transform(Transform.Mirror(mirrorPlane));
                mirroredMesh.Flip(true, true, true);
                var piecesBelow = meshBelow.SplitDisjointPieces();
                var piecesAbove = mirroredMesh.SplitDisjointPieces();

                // CombineIdentical merges bridge vertices that coincide exactly with cut-edge
                // vertices, and UnifyNormals then makes face orientation consistent across each
                // piece.
                for (int i = 0; i < piecesBelow.Length; i++)
                {
                    piecesBelow[i].Vertices.CombineIdentical(true, true);
                    piecesBelow[i].UnifyNormals();
                    piecesAbove[i].Vertices.CombineIdentical(true, true);
                    piecesAbove[i].UnifyNormals();
                }

                // Kept pieces come first and mirrored pieces second, which is the layout that
                // splitIndex divides.
                if (!join)
                {
                    meshList.AddRange(piecesBelow);
                    meshList.AddRange(piecesAbove);
                }
                else
                {
                    for (int i = 0; i < piecesBelow.Length; i++)
                    {
                        piecesBelow[i].Append(piecesAbove[i]);
                        meshList.Add(piecesBelow[i]);
                    }
                }
            }

            // A leading null marks a mesh that was cut away entirely, and post-processing is
            // skipped.
            if (meshList[0] != null)
            {
                for (int k = 0; k < meshList.Count; k++)
                {
                    // Welding only runs on joined results whose halves meet at the mirror plane,
                    // either through a bridge or through a cut with no reach or offset.
                    if (join && (connection == 0 || connection == 1 || connection == 2 || (connection == 3 && reach == 0 && offset == 0)))
                    {
                        // Both fields are shared with CallBack, so they must be fresh before the
                        // searches for this mesh.
                        history = new List<int>();
                        allPointsFound = new List<List<int>>();

                        List<Point3f> points = new List<Point3f>();
                        // Only vertices flagged as lying on a naked edge are inserted, with their
                        // vertex index as the tree id.
                        bool[] mask = meshList[k].GetNakedEdgePointStatus();
                        allPointsFound = new List<List<int>>();

                        RTree rTree = new RTree();
                        for (int i = 0; i < mask.Length; i++)
                        {
                            if (mask[i])
                            {
                                rTree.Insert(meshList[k].Vertices[i], i);
                                points.Add(meshList[k].Vertices[i]);
                            }
                        }

                        for (int i = 0; i < points.Count; i++)
                        {
                            tempIDList = new List<int>();
                            // CallBack gathers the ids inside a sphere of radius weld that are not
                            // yet grouped. A group of one has nothing to weld and is dropped.
                            rTree.Search(new Sphere(points[i], weld), CallBack);
                            if (tempIDList.Count > 1) allPointsFound.Add(tempIDList);

                            // Once every vertex index has been grouped, further searches cannot
                            // add anything.
                            if (history.Count == meshList[k].Vertices.Count)
                            {
                                break;
                            }
                        }

                        // duplicates mesh removal
                        foreach (List<int> tempIndices in allPointsFound)
                        {
                            // Each assignment overwrites the group's first vertex with another
                            // member's position, so it ends at the last member's position.
                            // CombineIdentical then merges vertices that now coincide.
                            for (int i = 1; i < tempIndices.Count; i++)
                                meshList[k].Vertices[tempIndices[0]] = meshList[k].Vertices[tempIndices[i]];
                        }

                        meshList[k].Vertices.CombineIdentical(true, true);
                        meshList[k].UnifyNormals();
                    }

                    // The same cleanup as the input mesh receives, applied to every output mesh.
                    meshList[k].Normals.ComputeNormals();
                    meshList[k].FaceNormals.ComputeFaceNormals();
                    meshList[k].Faces.CullDegenerateFaces();
                    meshList[k].Vertices.CullUnused();
                    meshList[k].Vertices.CombineIdentical(true, true);
                    meshList[k].UnifyNormals();
                    meshList[k].Normals.ComputeNormals();
                    meshList[k].FaceNormals.ComputeFaceNormals();
                    meshList[k].Compact();
                }
            }

            // For example, six unjoined meshes give a split index of 3. With Join the index is
            // null, because kept and mirrored pieces are merged.
            int? splitIndex = meshList.Count / 2;
            if (join)
                splitIndex = null;

            // The output indices match the registration order in RegisterOutputParams.
            DA.SetDataList(0, meshList);
            DA.SetData(1, splitIndex);
            DA.SetData(2, reachPlane);
            DA.SetData(3, offsetPlane);
            DA.SetData(4, intersected);
        }

        /// <summary>
        /// Called by RTree.Search for each hit. An id already in history is ignored, so a vertex
        /// found by two overlapping spheres stays in the first group only.
        /// </summary>
        private void CallBack(object sender, RTreeEventArgs e)
        {
            if (!history.Contains(e.Id))
            {
                tempIDList.Add(e.Id);
                history.Add(e.Id);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfMirCutMshIcon; }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while existing definitions that use
        /// it still load.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Grasshopper uses this id to find the component in saved definitions, so it has to stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("53da07f3-6107-4601-8e04-4a6a8afd4585"); }
        }
    }
}
