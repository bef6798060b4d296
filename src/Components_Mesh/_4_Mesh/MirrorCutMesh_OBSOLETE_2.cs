using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;

using Rhino;
using Rhino.Geometry;
using Rhino.Collections;

using Braravel.Properties;


namespace Braravel.Components.Components_Mesh._4_Mesh
{
  /// <summary>
  /// Grasshopper component that cuts a mesh at a plane shifted by Reach, moves the kept side by
  /// Offset along the mirror normal, mirrors it across the unshifted mirror plane and outputs both
  /// halves, joined pairwise or as separate lists.
  /// </summary>
  public class MirrorCutMesh_OBSOLETE_2 : GH_Component
  {
    public MirrorCutMesh_OBSOLETE_2 () : base ("Mirror Cut Mesh", "MirCutMsh", "Cut a mesh with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side.", "Braravel", "Mesh") { }
    protected override System.Drawing.Bitmap Icon { get { return Braravel.Properties.Resources.PfMirCutMshIcon; } }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    /// <summary>
    /// Existing definitions find this component by this GUID, so changing it breaks saved files.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("54a8ac91-8aa8-40f4-9161-954fe0a5a5f1"); } }
    protected override void RegisterInputParams (GH_InputParamManager pManager)
    {
      pManager.AddMeshParameter ("Mesh", "M", "Mesh to mirror cut", GH_ParamAccess.item);
      pManager.AddPlaneParameter ("Mirror Plane", "MP", "Plane that the kept side of the mesh cut gets mirrored across", GH_ParamAccess.item);
      pManager.AddNumberParameter ("Reach", "R", "Parts of the mesh within this distance from the mirror plane will be additionally cut away", GH_ParamAccess.item, 0.0);
      pManager.AddNumberParameter ("Offset", "O", "Distance to offset the kept parts of the mesh from the mirror plane (or offset from the reach if reach in not zero)", GH_ParamAccess.item, 0.0);
      pManager.AddBooleanParameter ("Flip", "F", "Flip the mirror direction", GH_ParamAccess.item, false);
      pManager.AddBooleanParameter ("Join", "J", "Join the mirror cut mesh", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter ("Keep", "K", "Keep the mesh and mirror it normally if it is mirror cut into non-existence", GH_ParamAccess.item, false);
      pManager.AddIntegerParameter ("Connection Type", "T", "Determines how the mirror cut meshes are connected" + Environment.NewLine + Environment.NewLine + "0 = Split faces, with connection" + Environment.NewLine + "1 = Remove faces, with connection" + Environment.NewLine + "2 = Shrink faces, with connection" + Environment.NewLine + "3 = Split faces, without connection" + Environment.NewLine + "4 = Remove faces, without connection" + Environment.NewLine + "5 = Shrink faces, without connection", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter ("Bulge", "B", "Bulge factor for the mirror cut mesh connections (-B = Negative Bulge, 0.0 = No Bulge, +B = Positive Bulge)", GH_ParamAccess.item, -0.5);
      pManager.AddIntegerParameter ("Divisions", "D", "Number of mesh faces per side of the mesh connection", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter ("Weld Vertices", "W", "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine + "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)", GH_ParamAccess.item, 0.01);
    }
    protected override void RegisterOutputParams (GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter ("Mirror Cut", "M", "Resulting mirror cut meshes", GH_ParamAccess.list);
      pManager.AddIntegerParameter ("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror cut mesh set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Reach Plane", "RP", "The plane at the reach distance", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Offset Plane", "OP", "The plane at the offset distance", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Intersected", "I", "True if the mesh was intersected by the mirror cut, False if the mesh was not intersected by the mirror cut", GH_ParamAccess.item);
    }
    protected override void SolveInstance (IGH_DataAccess DA)
    {
      // Vertex welding below replaces this mesh reference, so all later steps work on the welded
      // copy.
      Mesh mesh = new Mesh (); DA.GetData(0, ref mesh); // Mesh
      Plane mirrorPlane = new Plane (); DA.GetData(1, ref mirrorPlane); // Mirror Plane
      double reach = 0.0; DA.GetData(2, ref reach); // Reach
      double offset = 0.0; DA.GetData(3, ref offset); // Offset
      bool flip = false; DA.GetData(4, ref flip); // Flip
      bool join = false; DA.GetData(5, ref join); // Join Switch
      bool keep = false; DA.GetData(6, ref keep); // Keep Switch
      int connectionIntVar = 0; DA.GetData(7, ref connectionIntVar); // Connection Type
      double bulge = 0.0; DA.GetData(8, ref bulge); // Bulge
      int divisions = 0; DA.GetData(9, ref divisions); // Divisions
      double weld = 0.0; DA.GetData(10, ref weld); // Weld

      List<Mesh> newMeshes = new List<Mesh> (); // Making list for the resulting mirror cut meshes

      // Out-of-range connection types fall back to 0 so every branch below sees a value from 0 to
      // 5.
      if (connectionIntVar < 0 || connectionIntVar > 5) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid connection type values are 0,1,2,3,4,5. Split faces, with connection type will be used because the current connection value is not in this range."); connectionIntVar = 0; } // Set a check for Connection Type to make sure input value is correct

      // Weld Vertices
      if (weld != 0) // Check to see if weld is not 0
      {
        // A negative weld would give a sphere of negative radius in the range search, so only the
        // magnitude is used.
        weld = Math.Abs(weld); // Make sure weld is positive
        mesh.Faces.CullDegenerateFaces(); // Cull mesh degenerate faces
        mesh.Vertices.CullUnused(); // Cull Unused mesh vertices
        mesh.Vertices.CombineIdentical(true, true); // Combine mesh indentical vertices

        // Make RTree to store mesh points in for spacial searchability
        RTreeHelper RTCloseMesh = new RTreeHelper(mesh);
        // Vertex counts are taken after culling and combining, so these arrays line up with the
        // indices stored in the RTree.
        bool[] visited = new bool[mesh.Vertices.Count]; // Make bool array of visted mesh vertices to those vertices that have already been integrated into another vertex
        int[] indices = new int[mesh.Vertices.Count]; // Make int array of indices for new point values for mesh faces to use

        Mesh wMesh = new Mesh(); // Make a new mesh to store the welded vertices and faces in

        for (int i = 0; i < RTCloseMesh.Points.Count; i++) // for every point of the deletable multi dimensional list
        {
          if (!visited[i])  // check against bool array of visted points to make sure this vertice is not already part of another vertice
          {
            // The search includes vertex i itself, so near is never empty and the division on the
            // next lines never divides by zero.
            List<int> near = RTCloseMesh.IndicesInRange(RTCloseMesh.Points[i], weld); // Check for points within weld input value and make a return list of indices of those points
            near.RemoveAll(j => visited[j]);
            Point3d movePt = new Point3d(0, 0, 0); // Make empty vertex to move to the average position of all ncompassed vertices
            // Vertices an earlier cluster already claimed are left out, so each vertex joins one
            // cluster only.
            foreach (int j in near) { movePt += RTCloseMesh.Points[j]; visited[j] = true; indices[j] = wMesh.Vertices.Count; } // For each near vertice add it to the summative vertex position, mark the vertice as visted, and add its index position to the point list for when the old vertice is re placed by the new
            // Average of the cluster, for example vertices at x = 0 and x = 0.004 with weld 0.01
            // become one vertex at x = 0.002.
            wMesh.Vertices.Add(movePt / near.Count); // Put the averaged vertice pose into the new mesh
          }
        }

        // For each old face of the mesh add th new face with its new vertice point indices assigned
        foreach (MeshFace face in mesh.Faces)
        {
          // Faces are rebuilt through indices so they point at the welded vertices; faces that
          // collapse here are not culled at this stage.
          int a, b, c;
          a = indices[face.A]; // Assign first point index
          b = indices[face.B]; // Assign second point index
          c = indices[face.C];  // Assign third point index
          if (face.IsTriangle) { wMesh.Faces.AddFace(a, b, c); } // Add triangle face to mesh
          else { int d = indices[face.D]; wMesh.Faces.AddFace(a, b, c, d); } // Add quad face to mesh
        }
        mesh = wMesh; // Make the given mesh the welded mesh
      }

      // Bulge becomes a scale factor for the bridge bottom curve, so the default -0.5 gives 0.5
      // and a bulge of 0 gives 1, meaning no shrink.
      bulge = bulge + 1.0; // Add 1 to bulge to make initial bulge a multiplication factor of 1

      // A scale of exactly 0 would flatten the bottom curve to a point, so a tiny negative scale
      // is used instead.
      if (bulge == 0) { bulge = -0.001; } // Check to see if bulge is 0 and set it to be -0.001 if it is.

      // Flip
      if (flip == true) { mirrorPlane.Flip(); } // If flip switch is true make flip the mirror plane

      // Make mirror plane
      Plane MPlatReach = new Plane(mirrorPlane); // Start mirror plane var control factoring reach
      // The cut plane lies Reach units along the mirror normal; the mirror itself always stays on
      // the unshifted mirrorPlane.
      if (reach != 0.0) { MPlatReach.Transform(Transform.Translation(mirrorPlane.ZAxis * reach)); } // Check if reach is 0.0 and if not translate mirror plane to reach value
      Plane MPlatOffset = new Plane(MPlatReach); // Start mirror plane variable controlling offset factoring reach and factoring offset
      // The offset plane is measured from the reach plane and is used for the outputs and for
      // finding edges on the cut.
      if (offset != 0.0) { MPlatOffset.Transform(Transform.Translation(mirrorPlane.ZAxis * offset)); } // Check if offset is 0.0 and if not translate offset plane to offset value

      // Do mirror cut through gh split math system
      bool intersectedMesh = false;
      Mesh splitMesh1 = new Mesh();

      if (connectionIntVar == 0 || connectionIntVar == 3) // Split faces (Strongest mirror cut)
      {

        // Split returns no pieces when the plane misses the mesh; index 0 is then taken as the
        // kept side.
        Mesh[] splitMeshes = mesh.Split(MPlatReach);
        if (splitMeshes == null || splitMeshes.Length == 0)
        {
          intersectedMesh = false;
          // This keep branch keeps the whole mesh and mirrors it; without keep, the mesh is
          // mirrored only when its first vertex is on or in front of the reach plane.
          if (keep == true)  // If kept (that is cut into non existence) check on and mesh is cut into non-existence keep it and mirror it
          {
            var tempHalf1 = mesh.DuplicateMesh();
            tempHalf1.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
            newMeshes.Add(tempHalf1);

            var tempHalf2 = tempHalf1.DuplicateMesh();
            tempHalf2.Transform(Transform.Mirror(mirrorPlane));
            // Mirroring reverses winding, so faces and normals are flipped to keep the copy facing
            // outward.
            tempHalf2.Flip(true, true, true);
            newMeshes.Add(tempHalf2);
          }

          else // Else if not kept (that is cut into non existence) check if mesh is cut into non-existence, and check if mesh isn't past the mirror plane, and if mesh isn't past the mirror plane remove it
          {
            // Only the first vertex is tested, so a mesh with no vertices would fail here.
            Point3d point = (Point3d)mesh.Vertices[0];
            double distance1 = MPlatReach.DistanceTo(point);
            if (distance1 >= 0.0)
            {
              var tempHalf1 = mesh.DuplicateMesh();
              tempHalf1.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
              newMeshes.Add(tempHalf1);

              var tempHalf2 = tempHalf1.DuplicateMesh();
              tempHalf2.Transform(Transform.Mirror(mirrorPlane));
              tempHalf2.Flip(true, true, true);
              newMeshes.Add(tempHalf2);
            }
            else // Mesh is behind mirror plane and would be removed by this
            {
              // A null entry marks that nothing was kept; the weld step below checks newMeshes[0]
              // for it.
              newMeshes.Add(null);
            }
          }
        }
        else
        {
          intersectedMesh = true;

          // Calculate offset cut piece
          splitMesh1 = splitMeshes[0].DuplicateMesh();
          splitMesh1.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));

          // Calculate mirrored male (internal) half
          if (connectionIntVar == 3 || (connectionIntVar == 0 && reach == 0 && offset == 0)) // Makes mirror cut pieces disconnected from each other
          {
            var female = splitMesh1.DuplicateMesh();
            female.Transform(Transform.Mirror(mirrorPlane));
            female.Flip(true, true, true);

            Mesh[] makesKeepMeshesFromFemaleStart = splitMesh1.SplitDisjointPieces();
            Mesh[] makesKeepMeshesFromFemaleEnd = female.SplitDisjointPieces(); // Split the cut mesh't disjoint mesh parts into a different meshes (in case of a non uniformly split mesh)
            if (!join)
            {
              newMeshes.AddRange(makesKeepMeshesFromFemaleStart);
              newMeshes.AddRange(makesKeepMeshesFromFemaleEnd);
            }
            else
            {
              for (int i = 0; i < makesKeepMeshesFromFemaleStart.Length; i++)
              {
                // Pieces are paired by index, which assumes mirroring keeps the same piece order
                // and count on both sides.
                makesKeepMeshesFromFemaleStart[i].Append(makesKeepMeshesFromFemaleEnd[i]);
                newMeshes.Add(makesKeepMeshesFromFemaleStart[i]);
              }
            }
          }
        }
      }

      // Check if mesh (faces) are removed or shrunken before mirroring.
      if (connectionIntVar == 1 || connectionIntVar == 4 || connectionIntVar == 2 || connectionIntVar == 5)
      {
        // Calculate faces to remove or shrink
        var vertices = mesh.Vertices.ToPoint3dArray();
        List<int> selectedIndices = new List<int>(); // Make a list to store which indices of the vertices were removed from the keep half of the meshes
        for (int i = 0; i < vertices.Length; i++)
        {
          // Vertices strictly behind the reach plane are selected for removal; vertices lying on
          // the plane stay.
          if (MPlatReach.DistanceTo(vertices[i]) < 0)
          {
            selectedIndices.Add(i);
          }
        }
        // Delete the indexes of the mesh that are removed
        splitMesh1 = mesh.DuplicateMesh();
        if (connectionIntVar == 1 || connectionIntVar == 4)
        {
          // The boolean picks whether faces are removed or shrunk when their vertices go, telling
          // types 1/4 apart from 2/5.
          splitMesh1.Vertices.Remove(selectedIndices, false);
        }
        if (connectionIntVar == 2 || connectionIntVar == 5)
        {
          splitMesh1.Vertices.Remove(selectedIndices, true);
        }

        // Finish Mirror Cut
        if (splitMesh1.Faces.Count() == mesh.Faces.Count()) // Check if mesh (faces) are removed or shrunken and there are 0 faces to mirror (after deletion) (possibility of outcome from Reach etc.) if there are 0 faces to mirror remove the whole mesh
        {
          intersectedMesh = false;
          var tempHalf1 = mesh.DuplicateMesh();
          tempHalf1.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
          newMeshes.Add(tempHalf1);

          var tempHalf2 = tempHalf1.DuplicateMesh();
          tempHalf2.Transform(Transform.Mirror(mirrorPlane));
          tempHalf2.Flip(true, true, true);
          newMeshes.Add(tempHalf2);
        }
        else if (splitMesh1.Faces.Count() == 0 || selectedIndices.Count == 0 || !splitMesh1.IsValid) // Check if mesh is ended up with no vertices at all and if it is remove the whole mesh
        {
          intersectedMesh = false;
          if (keep == true)  // If kept (that is cut into non existence) check on and mesh is cut into non-existence keep it and mirror it
          {
            var tempHalf1 = mesh.DuplicateMesh();
            tempHalf1.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
            newMeshes.Add(tempHalf1);

            var tempHalf2 = tempHalf1.DuplicateMesh();
            tempHalf2.Transform(Transform.Mirror(mirrorPlane));
            tempHalf2.Flip(true, true, true);
            newMeshes.Add(tempHalf2);
          }
          else // Else if  (that is cut into non existence) isn't on and mesh is ended up with no vertices at all remove it and mirror it
          {
            newMeshes.Add(null);
          }
        }
        else // Else there is a mesh to mirror
        {
          intersectedMesh = true;

          // Calculate offset cut piece
          splitMesh1.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));

          // Calculate mirrored male half
          if (connectionIntVar == 4 || connectionIntVar == 5) // Makes mirror cut pieces disconnected from each other
          {
            // Calculate male half
            var female = splitMesh1.DuplicateMesh();
            female.Transform(Transform.Mirror(mirrorPlane));
            female.Flip(true, true, true);

            Mesh[] makesKeepMeshesFromFemaleStart = splitMesh1.SplitDisjointPieces();
            Mesh[] makesKeepMeshesFromFemaleEnd = female.SplitDisjointPieces(); // Split the cut mesh't disjoint mesh parts into a different meshes (in case of a non uniformly split mesh)
            if (!join)
            {
              newMeshes.AddRange(makesKeepMeshesFromFemaleStart);
              newMeshes.AddRange(makesKeepMeshesFromFemaleEnd);
            }
            else
            {
              for (int i = 0; i < makesKeepMeshesFromFemaleStart.Length; i++)
              {
                makesKeepMeshesFromFemaleStart[i].Append(makesKeepMeshesFromFemaleEnd[i]);
                newMeshes.Add(makesKeepMeshesFromFemaleStart[i]);
              }
            }
          }
        }
      }

      // Check to see if mesh split or was removed, and if not, use alternative mirror cut method (where split or remove fails because mesh isn't closed)
      if (newMeshes.Count == 0)
      {
        // Get outlines of cut mesh (the mirror cut outlines)

        List<NurbsCurve> importantCrvs = new List<NurbsCurve>();

        // splitMesh1 here is already offset, so its naked edges are the edges to bridge from.
        Polyline[] outlinesMeshEnd1 = splitMesh1.GetNakedEdges();
        List<Line> splitMeshEnd1NakedSegments = new List<Line>();
        for (int i = 0; i < outlinesMeshEnd1.Length; i++)
        {
          splitMeshEnd1NakedSegments.AddRange(outlinesMeshEnd1[i].GetSegments());
        }

        if (mesh.IsClosed == true) // If the mesh is closed (shouldn't be because otherwise the mesh would have already been mirrored by now)
        {
          // Just extract all the outline curves onto the mirror plane
          for (int i = 0; i < splitMeshEnd1NakedSegments.Count; i++)
          {
            importantCrvs.Add(splitMeshEnd1NakedSegments[i].ToNurbsCurve());
          }
        }
        else // if the mesh isn't closed
        {

          // Find outline curves that are on the mirror plane
          if (connectionIntVar == 0)
          {
            for (int i = 0; i < splitMeshEnd1NakedSegments.Count; i++)
            {
              // For type 0, only naked segments whose midpoint lies within document tolerance of
              // the offset plane count as cut edges.
              var dist = MPlatOffset.DistanceTo(splitMeshEnd1NakedSegments[i].PointAt(0.5));
              if (dist <= Grasshopper.Kernel.GH_Component.DocumentTolerance() && dist >= -Grasshopper.Kernel.GH_Component.DocumentTolerance()) { importantCrvs.Add(splitMeshEnd1NakedSegments[i].ToNurbsCurve()); }
            }
          }

          // Find curves that are in points that are also in another outline piece (so if they are laying along against another outline curve along the mirror) the only points that are not also in another outline are points that are outline/connections of the mesh to the mirror
          if (connectionIntVar == 1 || connectionIntVar == 2)
          {
            // This moves the input mesh itself by the offset so its naked edges line up with those
            // of the offset piece.
            mesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
            Polyline[] outlinesMeshEnd2 = mesh.GetNakedEdges();
            List<Line> splitMeshEnd2NakedSegments = new List<Line>();
            for (int i = 0; i < outlinesMeshEnd2.Length; i++)
            {
              splitMeshEnd2NakedSegments.AddRange(outlinesMeshEnd2[i].GetSegments());
            }

            var centerPtsMeshEnd2 = new Point3dList();
            for (int i = 0; i < splitMeshEnd2NakedSegments.Count; i++)
            {
              centerPtsMeshEnd2.Add(splitMeshEnd2NakedSegments[i].PointAt(0.5));
            }
            for (int i = 0; i < splitMeshEnd1NakedSegments.Count; i++)
            {
              var index = centerPtsMeshEnd2.ClosestIndex(splitMeshEnd1NakedSegments[i].PointAt(0.5));
              double dist;
              dist = centerPtsMeshEnd2[index].DistanceTo(splitMeshEnd1NakedSegments[i].PointAt(0.5));
              // Segments with no matching midpoint on the original naked edges were made by
              // removing faces, so they are the cut outline to bridge.
              if (dist >= Grasshopper.Kernel.GH_Component.DocumentTolerance()) { importantCrvs.Add(splitMeshEnd1NakedSegments[i].ToNurbsCurve()); }
            }
          }
        }

        // Joined outlines; each loop becomes one bridge strip.
        var fuckedUpBounce = Curve.JoinCurves(importantCrvs);

        List<Curve> fuckedUpBounceBottom = new List<Curve>();
        for (int i = 0; i < fuckedUpBounce.Length; i++)
        {
          Curve test = fuckedUpBounce[i].DuplicateCurve();
          // The bottom curve is the outline flattened onto the mirror plane and scaled in-plane by
          // bulge about the centre of 11 sample points.
          test.Transform(Transform.PlanarProjection(mirrorPlane));
          Point3d[] div = new Point3d[11];
          test.DivideByCount(10, true, out div);
          Point3d center = new Point3d(0, 0, 0);
          for (int j = 0; j < div.Length; j++)
          {
            center = center + div[j];
          }
          center = center / div.Length;
          Plane centerPlane = new Plane(center, mirrorPlane.XAxis, mirrorPlane.YAxis);
          test.Transform(Transform.Scale(centerPlane, bulge, bulge, 1.0));
          fuckedUpBounceBottom.Add(test);
        }
        for (int i = 0; i < fuckedUpBounce.Length; i++)
        {
          List<Curve> outsAndInsCrv = new List<Curve>();
          outsAndInsCrv.Add(fuckedUpBounce[i]); // Add original curve
          // divisions - 1 tweens give divisions bands between the outline and the bottom curve, so
          // divisions 1 gives a single band.
          Curve[] tweens = Curve.CreateTweenCurves(fuckedUpBounce[i], fuckedUpBounceBottom[i], divisions - 1); // Make tweens
          outsAndInsCrv.AddRange(tweens); // Add tween curves
          outsAndInsCrv.Add(fuckedUpBounceBottom[i]); // Add bottom curve
          // Convert crvs to polylines
          List<Polyline> outsAndInsPolylines = new List<Polyline>();
          for (int j = 0; j < outsAndInsCrv.Count; j++)
          {
            Polyline poly;
            // The bridge expects every curve to convert to a polyline with matching segment
            // counts; the return value of TryGetPolyline is ignored.
            outsAndInsCrv[j].TryGetPolyline(out poly);
            outsAndInsPolylines.Add(poly);
          }

          // Make mesh from polylines
          Mesh outsAndInsMesh = new Mesh();
          for (int j = 0; j < outsAndInsPolylines.Count - 1; j++)
          {
            Mesh tempStripMesh = new Mesh();
            tempStripMesh.Vertices.Add(outsAndInsPolylines[j].PointAt (0)); // a
            tempStripMesh.Vertices.Add(outsAndInsPolylines[j+1].PointAt (0)); // b
            for (int k = 0; k < outsAndInsPolylines[j].SegmentCount; k++)
            {
              tempStripMesh.Vertices.Add(outsAndInsPolylines[j].PointAt (k+1)); // a1
              tempStripMesh.Vertices.Add(outsAndInsPolylines[j+1].PointAt (k+1)); // b1
              // Vertices alternate upper, lower per step, so quad k joins 2k, 2k+1, 2k+3, 2k+2,
              // for example k = 0 gives 0, 1, 3, 2.
              tempStripMesh.Faces.AddFace(k*2,k*2+1,k*2+3,k*2+2);
            }
            outsAndInsMesh.Append(tempStripMesh);
          }

          splitMesh1.Append(outsAndInsMesh);
        }

        // Mirror the connected cut piece
        var mirroredHalf = splitMesh1.DuplicateMesh();
        mirroredHalf.Transform(Transform.Mirror(mirrorPlane));
        mirroredHalf.Flip(true, true, true);

        Mesh[] keptPieces = splitMesh1.SplitDisjointPieces();
        Mesh[] mirroredPieces = mirroredHalf.SplitDisjointPieces();
        for (int i = 0; i < keptPieces.Length; i++)
        {
          // Combining vertices joins the bridge strips to the cut edges so that UnifyNormals can
          // orient them together.
          keptPieces[i].Vertices.CombineIdentical(true, true);
          keptPieces[i].UnifyNormals();
          mirroredPieces[i].Vertices.CombineIdentical(true, true);
          mirroredPieces[i].UnifyNormals();
        }
        if (!join)
        {
          newMeshes.AddRange(keptPieces);
          newMeshes.AddRange(mirroredPieces);
        }
        else
        {
          for (int i = 0; i < keptPieces.Length; i++)
          {
            keptPieces[i].Append(mirroredPieces[i]);
            newMeshes.Add(keptPieces[i]);
          }
        }
      }

      // Weld newly formed mirror cut meshes
      if (newMeshes[0] != null)
      {
        for (int Nw = 0; Nw < newMeshes.Count; Nw++)
        {
          // Welding after the cut runs only when the pieces are joined and the connection type
          // puts both halves together at the mirror.
          if (join && weld != 0 && (connectionIntVar == 0 || connectionIntVar == 1 || connectionIntVar == 2 || (connectionIntVar == 3 && (reach == 0 && offset == 0))))
          {
            weld = Math.Abs(weld); // Make sure weld is positive
            newMeshes[Nw].Faces.CullDegenerateFaces(); // Cull mesh degenerate faces
            newMeshes[Nw].Vertices.CullUnused(); // Cull Unused mesh vertices
            newMeshes[Nw].Vertices.CombineIdentical(true, true); // Combine mesh indentical vertices

            // Make RTree to store mesh points in for spacial searchability
            RTreeHelper RTCloseMesh = new RTreeHelper(newMeshes[Nw]);
            bool[] visited = new bool[newMeshes[Nw].Vertices.Count]; // Make bool array of visted mesh vertices to those vertices that have already been integrated into another vertex
            int[] indices = new int[newMeshes[Nw].Vertices.Count]; // Make int array of indices for new point values for mesh faces to use

            Mesh wMesh = new Mesh(); // Make a new mesh to store the welded vertices and faces in

            for (int i = 0; i < RTCloseMesh.Points.Count; i++) // for every point of the deletable multi dimensional list
            {
              if (!visited[i])  // check against bool array of visted points to make sure this vertice is not already part of another vertice
              {
                List<int> near = RTCloseMesh.IndicesInRange(RTCloseMesh.Points[i], weld); // Check for points within weld input value and make a return list of indices of those points
                near.RemoveAll(j => visited[j]);
                Point3d movePt = new Point3d(0, 0, 0); // Make empty vertex to move to the average position of all ncompassed vertices
                foreach (int j in near) { movePt += RTCloseMesh.Points[j]; visited[j] = true; indices[j] = wMesh.Vertices.Count; } // For each near vertice add it to the summative vertex position, mark the vertice as visted, and add its index position to the point list for when the old vertice is re placed by the new
                wMesh.Vertices.Add(movePt / near.Count); // Put the averaged vertice pose into the new mesh
              }
            }

            // For each old face of the mesh add th new face with its new vertice point indices assigned
            foreach (MeshFace face in newMeshes[Nw].Faces)
            {
              int a, b, c;
              a = indices[face.A]; // Assign first point index
              b = indices[face.B]; // Assign second point index
              c = indices[face.C];  // Assign third point index
              if (face.IsTriangle) { wMesh.Faces.AddFace(a, b, c); } // Add triangle face to mesh
              else { int d = indices[face.D]; wMesh.Faces.AddFace(a, b, c, d); } // Add quad face to mesh
            }
            newMeshes[Nw] = wMesh; // Make the given mesh the welded mesh
            newMeshes[Nw].Faces.CullDegenerateFaces(); // Cull mesh degenerate faces
            newMeshes[Nw].Vertices.CullUnused(); // Cull Unused mesh vertices
            newMeshes[Nw].Vertices.CombineIdentical(true, true); // Combine mesh indentical vertices
            newMeshes[Nw].UnifyNormals();
            newMeshes[Nw].Normals.ComputeNormals();
            newMeshes[Nw].FaceNormals.ComputeFaceNormals();
            newMeshes[Nw].Compact();
          }
        }
      }

      // Calculate split index
      int? splitIndex = newMeshes.Count / 2;
      if (join == true) { splitIndex = null; }

      // Outputs
      DA.SetDataList(0, newMeshes); // Mirror cut mesh (output)
      DA.SetData(1, splitIndex); // Mesh split index (output)
      DA.SetData(2, MPlatReach); // Reach Plane (output)
      DA.SetData(3, MPlatOffset); // Offset Plane (output)
      DA.SetData(4, intersectedMesh); // Boolean if mesh was intersected
    }

    // Worker classes and structures

    public class RTreeHelper
    {
      public RTree Tree { get; set; }
      public Point3dList Points { get; set; }

      public RTreeHelper (Mesh mesh)
      {
        Points = new Point3dList ();
        Tree = new RTree ();

        for (int i = 0; i < mesh.Vertices.Count; ++i)
        {
          Point3d p = new Point3d (mesh.Vertices[i].X, mesh.Vertices[i].Y, mesh.Vertices[i].Z);
          Points.Add (p); Tree.Insert (p, i);
        }
      }

      public List<int> IndicesInRange (Point3d searchPoint, double range)
      {
        DistanceSearchData data = new DistanceSearchData();
        // The RTree search returns ids of points whose boxes touch the sphere, so ids are gathered
        // in the Tag through the callback.
        Tree.Search (new Sphere (searchPoint, range), new EventHandler <RTreeEventArgs> (DistanceCallback), data); return data.Ids;
      }

      private static void DistanceCallback (Object sender, RTreeEventArgs e)
      {
        DistanceSearchData data = e.Tag as DistanceSearchData; data.Ids.Add (e.Id);
      }
    }

    public class DistanceSearchData
    {
      public List <int> Ids { get; set; }
      public DistanceSearchData ()
      {
        Ids = new List <int> ();
      }
    }
  }
}
