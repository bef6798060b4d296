/*
 * Cuts a mesh at a plane shifted from a mirror plane, mirrors the part that remains, and can
 * bridge the cut edges to the mirror plane with generated strip faces before returning the pieces.
 * SolveInstance runs as one pass: read inputs, optionally weld nearby vertices, derive the reach
 * and offset planes, and cut either by splitting or by removing or shrinking faces. It then builds
 * connection strips when neither cut branch produced output, welds again, and writes the outputs.
 * The list of result meshes is the shared state between these stages; the connection stage runs
 * only while it is still empty. RTreeHelper and DistanceSearchData back both weld passes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    /// <summary>
    /// Grasshopper component whose inputs and outputs are read and written by index in
    /// SolveInstance, so the registration order below must match those indices.
    /// </summary>
    public class MirrorCutMesh : GH_Component
    {
        public MirrorCutMesh()
          : base("Mirror Cut Mesh", "MirCutMsh",
              "Cut a mesh with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side.",
              "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input 0; the remaining inputs follow in index order 1 to 10.
            pManager.AddMeshParameter("Mesh", "M", "Mesh to mirror cut", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Mirror Plane", "MP", "Plane that the kept side of the mesh cut gets mirrored across", GH_ParamAccess.item);
            pManager.AddNumberParameter("Reach", "R", "Parts of the mesh within this distance from the mirror plane will be additionally cut away", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Offset", "O", "Distance to offset the kept parts of the mesh from the mirror plane (or offset from the reach if reach in not zero)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut mesh", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Keep", "K", "Keep the mesh and mirror it normally if it is mirror cut into non-existence", GH_ParamAccess.item, false);
            // Input 7; values outside 0 to 5 are replaced by 0 in SolveInstance with a warning.
            pManager.AddIntegerParameter("Connection Type", "T", "Determines how the mirror cut meshes are connected" + Environment.NewLine + Environment.NewLine +
                "0 = Split faces, with connection" + Environment.NewLine +
                "1 = Remove faces, with connection" + Environment.NewLine +
                "2 = Shrink faces, with connection" + Environment.NewLine +
                "3 = Split faces, without connection" + Environment.NewLine +
                "4 = Remove faces, without connection" + Environment.NewLine +
                "5 = Shrink faces, without connection", GH_ParamAccess.item, 2);
            // Input 8; SolveInstance adds 1 to this, so the default -0.5 becomes a scale factor of
            // 0.5 for the connection's inner curve.
            pManager.AddNumberParameter("Bulge", "B", "Bulge factor for the mirror cut mesh connections (-B = Negative Bulge, 0.0 = No Bulge, +B = Positive Bulge)",
                GH_ParamAccess.item, -0.5);
            // Input 9; SolveInstance creates this value minus one tween curves, so 1 gives a
            // single strip of faces.
            pManager.AddIntegerParameter("Divisions", "D", "Number of mesh faces per side of the mesh connection", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Weld Vertices", "W", "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine +
                "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)", GH_ParamAccess.item, 0.01);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 is a list: cut pieces first, then mirrored pieces, unless they are joined
            // pair by pair.
            pManager.AddMeshParameter("Mirror Cut", "M", "Resulting mirror cut meshes", GH_ParamAccess.list);
            // Output 1 is meshes.Count / 2, which is the index where the mirrored pieces start in
            // the unjoined list.
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine +
                "To split the mirror cut mesh set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Reach Plane", "RP", "The plane at the reach distance", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Offset Plane", "OP", "The plane at the offset distance", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mesh was intersected by the mirror cut, False if the mesh was not intersected by the mirror cut", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads inputs, cuts and mirrors, optionally builds connection strips and welds, then sets
        /// the five outputs.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 1. variables and definitions
            var mesh = new Mesh();
            DA.GetData(0, ref mesh);
            var mirrorPlane = new Plane();
            DA.GetData(1, ref mirrorPlane);
            var reach = 0.0;
            DA.GetData(2, ref reach);
            var offset = 0.0;
            DA.GetData(3, ref offset);
            var flipped = false;
            DA.GetData(4, ref flipped);
            var join = false;
            DA.GetData(5, ref join);
            var keep = false;
            DA.GetData(6, ref keep);
            var connectionType = 0;
            DA.GetData(7, ref connectionType);
            var connectionBulge = 0.0;
            DA.GetData(8, ref connectionBulge);
            var connectionDivisions = 0;
            DA.GetData(9, ref connectionDivisions);
            var weldVertices = 0.0;
            DA.GetData(10, ref weldVertices);
            var meshes = new List<Mesh>();
            // 2. check for valid connection type value
            // if connection type value is not valid then give a warning and use 0.
            if (connectionType < 0 || connectionType > 5)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid connection type values are 0,1,2,3,4,5. Split faces, with connection type will be used because the current connection value is not in this range.");
                connectionType = 0;
            }

            #region weld vertices
            // First weld pass on the input mesh. Each unvisited vertex seeds a cluster of
            // unvisited vertices within the weld distance, and the cluster collapses to its
            // average position. For example, with W = 0.01, vertices at (0,0,0) and (0.005,0,0)
            // become one vertex at (0.0025,0,0).
            if (weldVertices != 0)
            {
                // A negative weld distance is treated as its magnitude.
                weldVertices = Math.Abs(weldVertices);
                var tree = new RTreeHelper(mesh);
                // visited stops a vertex from joining two clusters; correspondence maps each old
                // vertex index to its new merged vertex index.
                var visited = new bool[mesh.Vertices.Count];
                var correspondence = new int[mesh.Vertices.Count];
                var newmesh = new Mesh();
                for (int i = 0; i < tree.Points.Count; i++)
                {
                    if (!visited[i])
                    {
                        // get all points near a point in rhino tree within some range
                        var idxs = tree.IndicesInRange(tree.Points[i], weldVertices);
                        // The seed vertex lies at distance zero from itself and is unvisited, so
                        // idxs keeps at least one entry and the average below never divides by
                        // zero.
                        idxs.RemoveAll(idx => visited[idx]);
                        // average their location and mark them visited
                        var avg = new Point3d(0, 0, 0);
                        foreach (var idx in idxs)
                        {
                            avg += tree.Points[idx];
                            visited[idx] = true;
                            correspondence[idx] = newmesh.Vertices.Count;
                        }
                        newmesh.Vertices.Add(avg / idxs.Count);
                    }
                }
                // use correspondence list to make new faces.
                foreach (var face in mesh.Faces)
                {
                    // Faces are rebuilt on the merged vertices, keeping triangles as triangles and
                    // quads as quads.
                    var A = correspondence[face.A];
                    var B = correspondence[face.B];
                    var C = correspondence[face.C];
                    if (face.IsTriangle) newmesh.Faces.AddFace(A, B, C);
                    else
                    {
                        var D = correspondence[face.D];
                        newmesh.Faces.AddFace(A, B, C, D);
                    }
                }
                mesh = newmesh;
                // Faces whose corners merged into the same vertex become degenerate and are culled
                // here.
                mesh.Faces.CullDegenerateFaces();
                mesh.Vertices.CullUnused();
                mesh.Vertices.CombineIdentical(true, true);
            }
            #endregion

            // 3. add 1 to connection bulge
            connectionBulge = connectionBulge + 1;
            // 4. check for connection bulge = 0, if so then set to a small negative value.
            if (connectionBulge == 0) connectionBulge = -0.001;

            #region plane and reach/offset planes
            // Flipping reverses the plane normal, so reach, offset, the kept side and the test of
            // which side a vertex is on all change direction.
            if (flipped) mirrorPlane.Flip();
            // Example: with reach 2 and offset 1, the reach plane lies 2 units along the normal
            // and the offset plane 3 units along it.
            var reachPlane = new Plane(mirrorPlane);
            // The cutting plane is the mirror plane moved along its normal by reach.
            if (reach != 0) reachPlane.Transform(Transform.Translation(mirrorPlane.ZAxis * reach));
            var offsetPlane = new Plane(reachPlane);
            // Moved further by offset, it lies where the open cut edges sit after the offset move.
            if (offset != 0) offsetPlane.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
            var intersected = false;
            var cutMesh = new Mesh();
            #endregion

            #region split and connection type 0/3
            if (connectionType == 0 || connectionType == 3)
            {
                // Connection types 0 and 3 cut along the reach plane with Mesh.Split, and the
                // first resulting piece is taken as the kept part.
                var splitResult = mesh.Split(reachPlane);
                // when the mesh is not intersected by the plane, then the mesh will not be split.
                if (splitResult == null || splitResult.Length == 0)
                {
                    intersected = false;
                    // With Keep on, the whole mesh is shifted by offset and mirrored even though
                    // no cut happened.
                    if (keep)
                    {
                        var dup = mesh.DuplicateMesh();
                        dup.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                        meshes.Add(dup);
                        var mirror = dup.DuplicateMesh();
                        mirror.Transform(Transform.Mirror(mirrorPlane));
                        // Mirroring reverses orientation, so the faces and normals are flipped to
                        // point outward again.
                        mirror.Flip(true, true, true);
                        meshes.Add(mirror);
                    }
                    else
                    {
                        // Without Keep, the signed distance of the first vertex decides the side:
                        // on or in front of the reach plane, the whole mesh is kept and mirrored;
                        // behind it, a null entry is output.
                        var p = (Point3d)mesh.Vertices[0];
                        var t = reachPlane.DistanceTo(p);
                        if (t >= 0)
                        {
                            var dup = mesh.DuplicateMesh();
                            dup.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                            meshes.Add(dup);
                            var mirror = dup.DuplicateMesh();
                            mirror.Transform(Transform.Mirror(mirrorPlane));
                            mirror.Flip(true, true, true);
                            meshes.Add(mirror);
                        }
                        else meshes.Add(null);
                    }
                }
                else
                {
                    // 5. get kept part
                    // 6. move kept part by offset
                    // 7. mirror kept part to make mirrored part
                    intersected = true;
                    cutMesh = splitResult[0].DuplicateMesh();
                    // The kept part is shifted along the mirror normal, so its cut edges move from
                    // the reach plane onto the offset plane.
                    cutMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                    // split and no vertical connection
                    if (connectionType == 3 || (connectionType == 0 && reach == 0 && offset == 0))
                    {
                        var mirror = cutMesh.DuplicateMesh();
                        mirror.Transform(Transform.Mirror(mirrorPlane));
                        mirror.Flip(true, true, true);
                        var cutMeshPieces = cutMesh.SplitDisjointPieces();
                        var mirrorPieces = mirror.SplitDisjointPieces();
                        if (join == false)
                        {
                            meshes.AddRange(cutMeshPieces);
                            meshes.AddRange(mirrorPieces);
                        }
                        else
                        {
                            // Joining pairs the i-th cut piece with the i-th mirrored piece by
                            // index, since the mirror is a transformed copy of the same mesh.
                            for (int i = 0; i < cutMeshPieces.Length; i++)
                            {
                                cutMeshPieces[i].Append(mirrorPieces[i]);
                                meshes.Add(cutMeshPieces[i]);
                            }
                        }
                    }
                }
            }
            #endregion

            #region remove and shrink faces without/with connection
            if (connectionType == 1 || connectionType == 4 || connectionType == 2 || connectionType == 5)
            {
                var verts = mesh.Vertices.ToPoint3dArray();
                var remove = new List<int>();
                // Vertices with a negative signed distance to the reach plane, behind it along the
                // normal, are marked for removal.
                for (int i = 0; i < verts.Length; i++) if (reachPlane.DistanceTo(verts[i]) < 0) remove.Add(i);
                cutMesh = mesh.DuplicateMesh();
                // Passing false removes every face using a removed vertex; passing true shrinks
                // those faces instead (types 2 and 5).
                if (connectionType == 1 || connectionType == 4) cutMesh.Vertices.Remove(remove, false);
                if (connectionType == 2 || connectionType == 5) cutMesh.Vertices.Remove(remove, true);
                // the reason to do this is to avoid tolerance issues that may occour when the mesh boundary is completely lineair along the mirror plane. 
                if (cutMesh.Faces.Count() == mesh.Faces.Count())
                {
                    // An unchanged face count means no face lay behind the reach plane, so the
                    // whole mesh is mirrored as-is regardless of Keep.
                    intersected = false;
                    var dup = mesh.DuplicateMesh();
                    dup.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                    meshes.Add(dup);
                    var mirror = dup.DuplicateMesh();
                    mirror.Transform(Transform.Mirror(mirrorPlane));
                    mirror.Flip(true, true, true);
                    meshes.Add(mirror);
                }
                else
                {
                    // if the mesh is not completely cut away and there is something left of the mesh that was cut away then the mesh was intersected by the plane.
                    if (cutMesh.Faces.Count() == 0 || remove.Count == 0 || !cutMesh.IsValid)
                    {
                        intersected = false;
                        if (keep)
                        {
                            var dup = mesh.DuplicateMesh();
                            dup.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                            meshes.Add(dup);
                            var mirror = dup.DuplicateMesh();
                            mirror.Transform(Transform.Mirror(mirrorPlane));
                            mirror.Flip(true, true, true);
                            meshes.Add(mirror);
                        }
                        else
                        {
                            meshes.Add(null);
                        }
                    }
                    else
                    {
                        intersected = true;
                        cutMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                        // if connection type is 4 or 5, then make a mirror version of the mesh.
                        // split disjoint pieces and join them with their mirrored pieces (if joined).
                        if (connectionType == 4 || connectionType == 5)
                        {
                            var mirror = cutMesh.DuplicateMesh();
                            mirror.Transform(Transform.Mirror(mirrorPlane));
                            mirror.Flip(true, true, true);
                            var cutMeshPieces = cutMesh.SplitDisjointPieces();
                            var mirrorPieces = mirror.SplitDisjointPieces();
                            if (join == false)
                            {
                                meshes.AddRange(cutMeshPieces);
                                meshes.AddRange(mirrorPieces);
                            }
                            else
                            {
                                for (int i = 0; i < cutMeshPieces.Length; i++)
                                {
                                    cutMeshPieces[i].Append(mirrorPieces[i]);
                                    meshes.Add(cutMeshPieces[i]);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region make curves between the original mesh and the mirrored mesh to create surface connections

            // Reached with an empty list only for intersected meshes whose type needs connection
            // faces. cutMesh already holds the kept part moved by offset.
            if (meshes.Count == 0)
            {
                // get naked edges
                var curveOutput = new List<NurbsCurve>();
                // The naked edges of the kept part are broken into line segments so that each
                // segment can be filtered on its own.
                var nakedEdges = cutMesh.GetNakedEdges();
                var linear = new List<Line>();
                for (int i = 0; i < nakedEdges.Length; i++) linear.AddRange(nakedEdges[i].GetSegments());
                // only if the mesh is a closed mesh
                if (mesh.IsClosed)
                {
                    // For a closed input every naked edge of the kept part comes from the cut, so
                    // all of them are used.
                    for (int i = 0; i < linear.Count; i++) curveOutput.Add(linear[i].ToNurbsCurve());
                }
                else
                //only for open meshes
                {
                    if (connectionType == 0)
                    {
                        for (int i = 0; i < linear.Count; i++)
                        {
                            // For an open input under type 0, only segments whose midpoint lies
                            // within document tolerance of the offset plane are cut edges.
                            // Segments on the mesh's own open boundary are skipped.
                            var dis = offsetPlane.DistanceTo(linear[i].PointAt(0.5));
                            if (dis <= Grasshopper.Kernel.GH_Component.DocumentTolerance() && dis >= -Grasshopper.Kernel.GH_Component.DocumentTolerance())
                            {
                                curveOutput.Add(linear[i].ToNurbsCurve());
                            }
                        }
                    }
                    if (connectionType == 1 || connectionType == 2)
                    {
                        // This moves the input mesh itself by offset, so its original boundary
                        // lines up with the shifted kept part.
                        mesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
                        var edgesmore = mesh.GetNakedEdges();
                        var linearmore = new List<Line>();
                        for (int j = 0; j < edgesmore.Length; j++) linearmore.AddRange(edgesmore[j].GetSegments());

                        Point3dList midpoints = new Point3dList();
                        for (int i = 0; i < linearmore.Count; i++) midpoints.Add(linearmore[i].PointAt(0.5));

                        for (int i = 0; i < linear.Count; i++)
                        {
                            // A cut segment is kept only if no original boundary midpoint lies
                            // within tolerance of its midpoint, leaving just the edges opened by
                            // removing or shrinking faces.
                            var closest = midpoints.ClosestIndex(linear[i].PointAt(0.5));
                            double distance = midpoints[closest].DistanceTo(linear[i].PointAt(0.5));
                            if (distance >= Grasshopper.Kernel.GH_Component.DocumentTolerance())
                            {
                                curveOutput.Add(linear[i].ToNurbsCurve());
                            }
                        }
                    }
                }
                // Joined cut-edge loops become the outer rim of each connection strip.
                var joinedcurves = Curve.JoinCurves(curveOutput);
                // create offset curves
                var curveOffset = new List<Curve>();
                for (int i = 0; i < joinedcurves.Length; i++)
                {
                    var joinedcurveDup = joinedcurves[i].DuplicateCurve();
                    // Each rim is projected flat onto the mirror plane and scaled in that plane
                    // about the average of 11 equally spaced points. With the default factor 0.5,
                    // the inner curve is half the rim's size. Factors above 1 widen it, and
                    // negative factors invert it through the centre.
                    joinedcurveDup.Transform(Transform.PlanarProjection(mirrorPlane));
                    Point3d[] pts = new Point3d[11];
                    joinedcurveDup.DivideByCount(10, true, out pts);
                    var midpoint = new Point3d(0, 0, 0);
                    for (int j = 0; j < pts.Length; j++) midpoint += pts[j];
                    midpoint = midpoint / pts.Length;
                    var midplane = new Plane(midpoint, mirrorPlane.XAxis, mirrorPlane.YAxis);
                    joinedcurveDup.Transform(Transform.Scale(midplane, connectionBulge, connectionBulge, 1));
                    curveOffset.Add(joinedcurveDup);
                }
                // blend curves
                for (int j = 0; j < joinedcurves.Length; j++)
                {
                    var curvesToBlend = new List<Curve>();
                    curvesToBlend.Add(joinedcurves[j]);
                    // The rim, the tween curves and the projected curve together give
                    // connectionDivisions + 1 curves, so Divisions is the number of face rows.
                    var outside = Curve.CreateTweenCurves(joinedcurves[j], curveOffset[j], connectionDivisions - 1);
                    curvesToBlend.AddRange(outside);
                    curvesToBlend.Add(curveOffset[j]);

                    var polylinesToBlend = new List<Polyline>();
                    for (int i = 0; i < curvesToBlend.Count; i++)
                    {
                        Polyline pol;
                        // Each curve is read as a polyline; the strip builder needs neighbouring
                        // polylines to have matching segment counts.
                        curvesToBlend[i].TryGetPolyline(out pol);
                        polylinesToBlend.Add(pol);
                    }
                    // make meshes
                    var combinedMesh = new Mesh();
                    for (int i = 0; i < polylinesToBlend.Count - 1; i++)
                    {
                        var make = new Mesh();
                        // Vertices from two neighbouring polylines are interleaved, even indices
                        // from the first and odd from the second. Segment k then becomes the quad
                        // (2k, 2k+1, 2k+3, 2k+2); for k = 0 that is (0, 1, 3, 2).
                        make.Vertices.Add(polylinesToBlend[i].PointAt(0));
                        make.Vertices.Add(polylinesToBlend[i + 1].PointAt(0));
                        for (int k = 0; k < polylinesToBlend[i].SegmentCount; k++)
                        {
                            make.Vertices.Add(polylinesToBlend[i].PointAt(k + 1));
                            make.Vertices.Add(polylinesToBlend[i + 1].PointAt(k + 1));
                            make.Faces.AddFace(k * 2, k * 2 + 1, k * 2 + 3, k * 2 + 2);
                        }
                        combinedMesh.Append(make);
                    }
                    cutMesh.Append(combinedMesh);
                    // Merging identical vertices stitches the strip to the cut edges, since the
                    // rim shares their points.
                    cutMesh.Vertices.CombineIdentical(true, true);
                }
                // mirror, split and weld
                var mirroredmesh = cutMesh.DuplicateMesh();
                mirroredmesh.Transform(Transform.Mirror(mirrorPlane));
                mirroredmesh.Flip(true, true, true);
                var cutMeshPieces = cutMesh.SplitDisjointPieces();
                var mirrorPieces = mirroredmesh.SplitDisjointPieces();
                for (int i = 0; i < cutMeshPieces.Length; i++)
                {
                    // Each piece is welded and given consistent normals before being output or
                    // joined.
                    cutMeshPieces[i].Vertices.CombineIdentical(true, true);
                    cutMeshPieces[i].UnifyNormals();
                    mirrorPieces[i].Vertices.CombineIdentical(true, true);
                    mirrorPieces[i].UnifyNormals();
                }
                if (join == false)
                {
                    meshes.AddRange(cutMeshPieces);
                    meshes.AddRange(mirrorPieces);
                }
                else
                {
                    for (int i = 0; i < cutMeshPieces.Length; i++)
                    {
                        cutMeshPieces[i].Append(mirrorPieces[i]);
                        meshes.Add(cutMeshPieces[i]);
                    }
                }
            }
            #endregion

            #region weld vertices
            // weld vertices within proximity of eachother.
            if (meshes[0] != null)
            {
                for (int k = 0; k < meshes.Count; k++)
                {
                    // The second weld pass runs only on joined output with a non-zero weld
                    // distance, for types 0, 1 and 2, and for type 3 when reach and offset are
                    // both zero. It uses the same clustering as the first pass.
                    if (join && weldVertices != 0 && (connectionType == 0 || connectionType == 1 || connectionType == 2 || ((connectionType == 3 && reach == 0 && offset == 0))))
                    {
                        weldVertices = Math.Abs(weldVertices);
                        var tree = new RTreeHelper(meshes[k]);
                        var visited = new bool[meshes[k].Vertices.Count];
                        var correspondence = new int[meshes[k].Vertices.Count];
                        var newmesh = new Mesh();
                        for (int i = 0; i < tree.Points.Count; i++)
                        {
                            if (!visited[i])
                            {
                                // get all points near a point in rhino tree within some range
                                var idxs = tree.IndicesInRange(tree.Points[i], weldVertices);
                                idxs.RemoveAll(idx => visited[idx]);
                                // average their location and mark them visited
                                var avg = new Point3d(0, 0, 0);
                                foreach (var idx in idxs)
                                {
                                    avg += tree.Points[idx];
                                    visited[idx] = true;
                                    correspondence[idx] = newmesh.Vertices.Count;
                                }
                                newmesh.Vertices.Add(avg / idxs.Count);
                            }
                        }
                        foreach (var face in meshes[k].Faces)
                        {
                            var A = correspondence[face.A];
                            var B = correspondence[face.B];
                            var C = correspondence[face.C];
                            if (face.IsTriangle) newmesh.Faces.AddFace(A, B, C);
                            else
                            {
                                var D = correspondence[face.D];
                                newmesh.Faces.AddFace(A, B, C, D);
                            }
                        }
                        meshes[k] = newmesh;
                        meshes[k].Faces.CullDegenerateFaces();
                        meshes[k].Vertices.CullUnused();
                        meshes[k].Vertices.CombineIdentical(true, true);
                        // After welding, normals are made consistent and recomputed, and Compact
                        // drops unused data.
                        meshes[k].UnifyNormals();
                        meshes[k].Normals.ComputeNormals();
                        meshes[k].FaceNormals.ComputeFaceNormals();
                        meshes[k].Compact();
                    }
                }
            }
            #endregion

            #region output
            int? split = null;
            // For unjoined output this index splits the list between cut pieces and mirrored
            // pieces. For example, 3 cut and 3 mirrored pieces give 3. Joined output has no split
            // point, so it is null.
            split = meshes.Count / 2;
            if (join == true) split = null;
            DA.SetDataList(0, meshes);
            DA.SetData(1, split);
            DA.SetData(2, reachPlane);
            DA.SetData(3, offsetPlane);
            DA.SetData(4, intersected);
            #endregion
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfMirCutMshIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Places the component in the fourth exposure group of its panel.
            get { return GH_Exposure.quarternary; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this GUID when loading saved definitions, so
            // it must stay constant.
            get { return new Guid("607f1aff-2ee7-41d0-b371-cc7c72c9c10c"); }
        }

        // helper classes for welding mesh vertices within a proximity of eachother.
        public class RTreeHelper
        {
            /// <summary>
            /// Copies each mesh vertex into Points and inserts it into the RTree with its vertex
            /// index as id. A tree id is therefore also a Points index and a vertex index.
            /// </summary>
            public RTreeHelper(Mesh mesh)
            {
                Points = new Point3dList();
                Tree = new RTree();

                for (int i = 0; i < mesh.Vertices.Count; i++)
                {
                    var pt = new Point3d(mesh.Vertices[i].X, mesh.Vertices[i].Y, mesh.Vertices[i].Z);
                    Points.Add(pt);
                    Tree.Insert(pt, i);
                }
            }

            public RTree Tree { get; set; }
            public Point3dList Points { get; set; }

            /// <summary>
            /// Returns the ids of every vertex inside a sphere of the given radius around
            /// searchPoint, including a vertex at searchPoint itself.
            /// </summary>
            public List<int> IndicesInRange(Point3d searchPoint, double range)
            {
                var data = new DistanceSearchData();
                Tree.Search(new Sphere(searchPoint, range), DistanceCallback, data);
                return data.Ids;
            }

            /// <summary>
            /// Search hands the DistanceSearchData passed to it back here as the event tag, and
            /// each hit's id is appended to it.
            /// </summary>
            private static void DistanceCallback(object sender, RTreeEventArgs e)
            {
                var data = e.Tag as DistanceSearchData;
                data.Ids.Add(e.Id);
            }
        }
        /// <summary>
        /// Collects the ids found during one RTree search; each search uses a new instance.
        /// </summary>
        public class DistanceSearchData
        {
            public DistanceSearchData()
            {
                Ids = new List<int>();
            }

            public List<int> Ids { get; set; }
        }
    }
}
