/*
 * A Grasshopper component that cuts a mesh at a plane offset from a mirror plane, moves the kept
 * side, mirrors it and can bridge the cut boundary to the mirror plane with lofted quad strips.
 * SolveInstance cleans the input and builds the reach and offset planes. It then cuts the mesh by
 * the connection type: a plane split for 0 and 3, and vertex removal for 1, 2, 4 and 5. Types 0 to
 * 2 that cut the mesh leave the output list empty, and a later block builds connection strips from
 * the naked edges before mirroring. When joining, naked vertices within the weld tolerance are
 * merged by an RTree search whose CallBack fills the history, tempIDList and allPointsFound
 * fields, which are reset before each output mesh is searched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
  /// <summary>
  /// Component to split a mesh and mirror it to combine it with one of the two splits
  /// </summary>
  public class MirrorCutMesh_OBSOLETE : GH_Component
  {
    #region Initialization

    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public MirrorCutMesh_OBSOLETE()
      : base("Mirror Cut Mesh", "MirCutMsh",
          "Cut a mesh with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side.",
          "Braravel", "Mesh")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // The order of registration sets the input indices 0 to 10 that SolveInstance reads with
      // GetData.
      pManager.AddMeshParameter("Mesh", "M",
        "Mesh to mirror cut", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Mirror Plane", "MP",
        "Plane that the kept side of the mesh cut gets mirrored across", GH_ParamAccess.item);
      pManager.AddNumberParameter("Reach", "R",
        "Parts of the mesh within this distance from the mirror plane will be additionally cut away",
        GH_ParamAccess.item, 0.0);
      pManager.AddNumberParameter("Offset", "O",
        "Distance to offset the kept parts of the mesh from the mirror plane (or offset from the reach if reach in not zero)",
        GH_ParamAccess.item, 0.0);
      pManager.AddBooleanParameter("Flip", "F",
        "Flip the mirror direction",
        GH_ParamAccess.item, false);
      pManager.AddBooleanParameter("Join", "J",
        "Join the mirror cut mesh",
        GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("Keep", "K",
        "Keep the mesh and mirror it normally if it is mirror cut into non-existence",
        GH_ParamAccess.item, false);
      // Types 0 and 3 split faces with the plane, 1 and 4 remove the faces of cut-away vertices,
      // and 2 and 5 shrink them. Types 0 to 2 also build connection strips when the cut leaves a
      // gap.
      pManager.AddIntegerParameter("Connection Type", "T",
        "Determines how the mirror cut meshes are connected" + System.Environment.NewLine + System.Environment.NewLine +
        "0 = Split faces, with connection" + System.Environment.NewLine +
        "1 = Remove faces, with connection" + System.Environment.NewLine +
        "2 = Shrink faces, with connection" + System.Environment.NewLine +
        "3 = Split faces, without connection" + System.Environment.NewLine +
        "4 = Remove faces, without connection" + System.Environment.NewLine +
        "5 = Shrink faces, without connection",
        GH_ParamAccess.item, 0);
      // The bulge is turned into a scale factor of 1 + B for the connection loop, so the default
      // -0.5 scales the loop to half its size.
      pManager.AddNumberParameter("Bulge", "B",
        "Bulge factor for the mirror cut mesh connections (-B = Negative Bulge, 0.0 = No Bulge, +B = Positive Bulge)",
        GH_ParamAccess.item, -0.5);
      // D - 1 tween curves are made between the cut loop and its scaled copy, so D = 1 gives a
      // single strip of quads.
      pManager.AddIntegerParameter("Divisions", "D",
        "Number of mesh edge loop divisions per side of the mesh connection",
        GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Weld Tolerance", "t",
        "The welding tolerance for the mesh joining if J is true (you won't need to change this unless join is true but does not make properly welded meshes)",
        GH_ParamAccess.item, 0.01);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter("Mirror Cut", "M",
        "Resulting mirror cut meshes", GH_ParamAccess.list);
      // When not joined, the output list holds every kept piece first and then every mirrored
      // piece, so half the count splits them.
      pManager.AddIntegerParameter(
        "Split Index", "i",
        "The splitting index (only if Join is false)" + System.Environment.NewLine +
        System.Environment.NewLine +
        "To split the mirror cut mesh set at the mirror use this as the index input on Grasshopper's Split List component.",
        GH_ParamAccess.item);
      pManager.AddPlaneParameter("Reach Plane", "RP",
        "The plane at the reach distance", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Offset Plane", "OP",
        "The plane at the offset distance", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Intersected", "I",
        "True if the mesh was intersected by the mirror cut," +
        " False if the mesh was not intersected by the mirror cut",
        GH_ParamAccess.item);
    }

    #endregion

    #region Core

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">
    /// The DA object can be used to retrieve data from input parameters and to store data in output parameters.
    /// </param>
    protected override void SolveInstance(
      IGH_DataAccess DA)
    {
      #region Gather Inputs

      // These defaults stay in place only if GetData finds no data for an input.
      Mesh theMesh = new Mesh();
      Plane mirrorPlane = new Plane();
      double reach = 0.0;
      double offset = 0.0;
      bool flip = false;
      bool join = false;
      bool keep = false;
      int connectionType = 0;
      double geoMulti = 0.0;
      int polySegCount = 0;
      double jointW = 0.0;

      DA.GetData(0, ref theMesh);
      DA.GetData(1, ref mirrorPlane);
      DA.GetData(2, ref reach);
      DA.GetData(3, ref offset);
      DA.GetData(4, ref flip);
      DA.GetData(5, ref join);
      DA.GetData(6, ref keep);
      DA.GetData(7, ref connectionType);
      DA.GetData(8, ref geoMulti);
      DA.GetData(9, ref polySegCount);
      DA.GetData(10, ref jointW);

      // Cleaning and welding first makes naked-edge detection and the vertex indices used later
      // work on a consistent, welded mesh.
      theMesh.Normals.ComputeNormals();
      theMesh.FaceNormals.ComputeFaceNormals();
      theMesh.Faces.CullDegenerateFaces();
      theMesh.Vertices.CullUnused();
      theMesh.Vertices.CombineIdentical(true, true);
      theMesh.UnifyNormals();
      theMesh.Normals.ComputeNormals();
      theMesh.FaceNormals.ComputeFaceNormals();
      theMesh.Compact();

      #endregion

      // Out-of-range types fall back to 0 instead of stopping the solve.
      if (connectionType < 0 || connectionType > 5)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "Valid connection type values are 0,1,2,3,4,5. " +
          "Split faces, with connection type will be used because the current connection value is not in this range.");
        connectionType = 0;
      }

      List<Mesh> outs = new List<Mesh>();

      // Bulge B becomes scale 1 + B: B = -0.5 gives 0.5 and B = 0 gives 1, so the scaled loop
      // equals the original. B = -1 would give 0, which is replaced by -0.001 so that the scale
      // never collapses to zero.
      geoMulti += 1.0;
      if (geoMulti == 0.0) geoMulti = -0.001;

      // Flipping reverses ZAxis, which changes the kept side and the direction in which reach and
      // offset move.
      if (flip) mirrorPlane.Flip();

      // With reach 2 the reach plane lies 2 units along the mirror plane's ZAxis. A reach of 0
      // leaves it on the mirror plane.
      Plane reachPlane = new Plane(mirrorPlane);
      if (reach != 0.0)
      {
        reachPlane.Transform(Transform.Translation(mirrorPlane.ZAxis * reach));
      }

      // The offset plane is stacked on the reach plane: reach 2 and offset 1 put it 3 units from
      // the mirror plane. This is where the cut edge ends up after the kept side is moved by
      // offset.
      Plane offsetPlane = new Plane(reachPlane);
      if (offset != 0.0)
      {
        offsetPlane.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
      }

      bool intersected = false;

      Mesh spltMesh = new Mesh();
      if (connectionType == 0 || connectionType == 3)
      {
        // The first piece returned by Split is treated as the kept side below.
        Mesh[] splt = theMesh.Split(reachPlane);

        // A null or empty result means the reach plane did not cut the mesh.
        if (splt == null || splt.Length == 0)
        {
          intersected = false;
          if (keep)
          {
            // Flip(true, true, true) reverses vertex normals, face normals and face orientation,
            // so the mirrored copy faces the opposite way from its source and its normals match
            // its new orientation.
            Mesh dupA = theMesh.DuplicateMesh();
            dupA.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
            outs.Add(dupA);
            Mesh dupB = dupA.DuplicateMesh();
            dupB.Transform(Transform.Mirror(mirrorPlane));
            dupB.Flip(true, true, true);
            outs.Add(dupB);
          }
          else
          {
            // With no cut, the side of the first vertex is used to decide whether the whole mesh
            // lies on the kept (positive Z) side of the reach plane.
            Point3d vert = theMesh.Vertices[0];
            double test = reachPlane.DistanceTo(vert);
            if (test >= 0.0)
            {
              Mesh dupA = theMesh.DuplicateMesh();
              dupA.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
              outs.Add(dupA);
              Mesh dupB = dupA.DuplicateMesh();
              dupB.Transform(Transform.Mirror(mirrorPlane));
              dupB.Flip(true, true, true);
              outs.Add(dupB);
            }
            else
            {
              // A null entry marks the mesh as cut away, and it also makes the final cleanup loop
              // skip.
              outs.Add(null);
            }
          }
        }
        else
        {
          intersected = true;
          // The kept piece is moved by offset only, so its cut edge moves from the reach plane to
          // the offset plane.
          spltMesh = splt[0].DuplicateMesh();
          spltMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));

          // No bridge is needed when connections are off (type 3), or when type 0 has zero reach
          // and offset, because the cut edge already lies on the mirror plane. Type 0 with a reach
          // or offset leaves the list empty for the bridging block.
          if (connectionType == 3 || (connectionType == 0 && reach == 0.0 && offset == 0.0))
          {
            Mesh dup = spltMesh.DuplicateMesh();
            dup.Transform(Transform.Mirror(mirrorPlane));
            dup.Flip(true, true, true);

            // Joining pairs piece i with mirrored piece i, which relies on both splits giving the
            // same pieces in the same order.
            Mesh[] spltDup = spltMesh.SplitDisjointPieces();
            Mesh[] mirrorDupSpltDup = dup.SplitDisjointPieces();

            if (!join)
            {
              outs.AddRange(spltDup);
              outs.AddRange(mirrorDupSpltDup);
            }
            else
            {
              for (int i = 0; i < spltDup.Length; i++)
              {
                spltDup[i].Append(mirrorDupSpltDup[i]);
                outs.Add(spltDup[i]);
              }
            }
          }
        }
      }

      if (connectionType == 1 || connectionType == 4 || connectionType == 2 || connectionType == 5)
      {
        Point3d[] verts = theMesh.Vertices.ToPoint3dArray();
        List<int> delIndices = new List<int>();
        for (int i = 0; i < verts.Length; i++)
        {
          // Vertices with a negative distance lie behind the reach plane and are removed.
          double test = reachPlane.DistanceTo(verts[i]);
          if (test < 0.0)
          {
            delIndices.Add(i);
          }
        }

        spltMesh = theMesh.DuplicateMesh();
        // Remove with shrinkFaces false drops every face that uses a removed vertex, while true is
        // used for the shrink types.
        if (connectionType == 1 || connectionType == 4)
          spltMesh.Vertices.Remove(delIndices, false);
        if (connectionType == 2 || connectionType == 5)
          spltMesh.Vertices.Remove(delIndices, true);

        // An unchanged face count means the removal did not touch any face, so the whole mesh is
        // moved and mirrored, whatever keep is.
        if (spltMesh.Faces.Count() == theMesh.Faces.Count())
        {
          intersected = false;
          Mesh dupA = theMesh.DuplicateMesh();
          dupA.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
          outs.Add(dupA);
          Mesh dupB = dupA.DuplicateMesh();
          dupB.Transform(Transform.Mirror(mirrorPlane));
          dupB.Flip(true, true, true);
          outs.Add(dupB);
        }
        else if (spltMesh.Faces.Count() == 0 || delIndices.Count == 0 || !spltMesh.IsValid)
        {
          intersected = false;
          if (keep)
          {
            Mesh dupA = theMesh.DuplicateMesh();
            dupA.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
            outs.Add(dupA);
            Mesh dupB = dupA.DuplicateMesh();
            dupB.Transform(Transform.Mirror(mirrorPlane));
            dupB.Flip(true, true, true);
            outs.Add(dupB);
          }
          else
          {
            outs.Add(null);
          }
        }
        else
        {
          intersected = true;
          spltMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));

          // Types 1 and 2 fall through to the bridging block with the list still empty.
          if (connectionType == 4 || connectionType == 5)
          {
            Mesh dup = spltMesh.DuplicateMesh();
            dup.Transform(Transform.Mirror(mirrorPlane));
            dup.Flip(true, true, true);

            Mesh[] spltDup = spltMesh.SplitDisjointPieces();
            Mesh[] mirrorDupSpltDup = dup.SplitDisjointPieces();

            if (!join)
            {
              outs.AddRange(spltDup);
              outs.AddRange(mirrorDupSpltDup);
            }
            else
            {
              for (int i = 0; i < spltDup.Length; i++)
              {
                spltDup[i].Append(mirrorDupSpltDup[i]);
                outs.Add(spltDup[i]);
              }
            }
          }
        }
      }

      // The list is empty here when a with-connection type (0, 1 or 2) cut the mesh: type 0 with a
      // reach or offset, or types 1 and 2.
      if (outs.Count == 0)
      {
        List<NurbsCurve> nurbCrvs = new List<NurbsCurve>();
        // The naked edges of the moved kept piece are broken into line segments, so that the
        // segments along the cut can be picked out below.
        Polyline[] polis = spltMesh.GetNakedEdges();
        List<Line> lines = new List<Line>();

        for (int i = 0; i < polis.Length; i++)
        {
          lines.AddRange(polis[i].GetSegments());
        }

        // On a closed input every naked edge of the piece comes from the cut, so all segments are
        // used.
        if (theMesh.IsClosed)
        {
          for (int i = 0; i < lines.Count; i++)
          {
            nurbCrvs.Add(lines[i].ToNurbsCurve());
          }
        }
        else
        {
          // For type 0, only segments whose midpoint lies within document tolerance of the offset
          // plane are used, since that is where the moved cut edge lies.
          if (connectionType == 0)
          {
            for (int i = 0; i < lines.Count; i++)
            {
              double test = offsetPlane.DistanceTo(lines[i].PointAt(0.5));
              if (test <= DocumentTolerance() && test >= -DocumentTolerance())
                nurbCrvs.Add(lines[i].ToNurbsCurve());
            }
          }

          // For types 1 and 2 the original boundary is moved by the same offset, and any segment
          // whose midpoint is at least document tolerance from every original boundary midpoint is
          // taken as a new cut edge.
          if (connectionType == 1 || connectionType == 2)
          {
            theMesh.Transform(Transform.Translation(mirrorPlane.ZAxis * offset));
            Polyline[] theMeshPolis = theMesh.GetNakedEdges();
            List<Line> theMeshLines = new List<Line>();
            for (int i = 0; i < theMeshPolis.Length; i++)
            {
              theMeshLines.AddRange(theMeshPolis[i].GetSegments());
            }
            Point3dList theMeshPoints = new Point3dList();
            for (int i = 0; i < theMeshLines.Count; i++)
            {
              theMeshPoints.Add(theMeshLines[i].PointAt(0.5));
            }
            for (int i = 0; i < lines.Count; i++)
            {
              int testIndex = theMeshPoints.ClosestIndex(lines[i].PointAt(0.5));
              double testDist = theMeshPoints[testIndex].DistanceTo(lines[i].PointAt(0.5));
              if (testDist >= DocumentTolerance())
                nurbCrvs.Add(lines[i].ToNurbsCurve());
            }
          }
        }

        // Each joined loop is projected onto the mirror plane and then scaled in the plane's X and
        // Y about the centroid of its division points. With geoMulti 0.5 the projected loop
        // shrinks halfway toward that centroid. Because the copy lies on the mirror plane, it
        // coincides with its mirror image.
        Curve[] joinedCrvs = Curve.JoinCurves(nurbCrvs);
        List<Curve> scaledJoinedCrvs = new List<Curve>();
        for (int i = 0; i < joinedCrvs.Length; i++)
        {
          Curve dupJoinedCurve = joinedCrvs[i].DuplicateCurve();
          dupJoinedCurve.Transform(Transform.PlanarProjection(mirrorPlane));
          Point3d[] points = new Point3d[]
          { new Point3d(), new Point3d(), new Point3d(), new Point3d(), new Point3d(), new Point3d(),
            new Point3d(), new Point3d(), new Point3d(), new Point3d(), new Point3d() };
          // The preallocated array is replaced by the out parameter, and the centroid averages
          // whatever points DivideByCount returns.
          dupJoinedCurve.DivideByCount(10, true, out points);
          Point3d centroid = new Point3d(0.0, 0.0, 0.0);
          for (int j = 0; j < points.Length; j++)
          {
            centroid += points[j];
          }
          centroid /= (double)points.Length;
          Plane scalePlane = new Plane(centroid, mirrorPlane.XAxis, mirrorPlane.YAxis);
          dupJoinedCurve.Transform(Transform.Scale(scalePlane, geoMulti, geoMulti, 1.0));
          scaledJoinedCrvs.Add(dupJoinedCurve);
        }

        for (int i = 0; i < joinedCrvs.Length; i++)
        {
          List<Curve> allCrvs = new List<Curve>();
          allCrvs.Add(joinedCrvs[i]);
          // Each loop's curve list runs from the cut loop through the tweens to the scaled loop,
          // so neighbouring entries can be bridged in order.
          Curve[] TweenCrvs = Curve.CreateTweenCurves(joinedCrvs[i], scaledJoinedCrvs[i], polySegCount - 1);
          allCrvs.AddRange(TweenCrvs);
          allCrvs.Add(scaledJoinedCrvs[i]);

          List<Polyline> allPolylines = new List<Polyline>();
          for (int j = 0; j < allCrvs.Count; j++)
          {
            Polyline pCrv;
            // The result of TryGetPolyline is not checked, so each curve is assumed to be
            // polyline-shaped, and neighbouring polylines are assumed to have the same point
            // count.
            allCrvs[j].TryGetPolyline(out pCrv);
            allPolylines.Add(pCrv);
          }

          Mesh loftM = new Mesh();
          // Each strip interleaves the points of two neighbouring polylines: 2k on ring j and 2k+1
          // on ring j+1. Quad (2k, 2k+1, 2k+3, 2k+2) spans segment k, so a 4-segment loop gives 10
          // vertices and 4 quads.
          for (int j = 0; j < allPolylines.Count - 1; j++)
          {
            Mesh loftPipeMesh = new Mesh();
            loftPipeMesh.Vertices.Add(allPolylines[j].PointAt(0.0));
            loftPipeMesh.Vertices.Add(allPolylines[j + 1].PointAt(0.0));
            for (int k = 0; k < allPolylines[j].SegmentCount; k++)
            {
              loftPipeMesh.Vertices.Add(allPolylines[j].PointAt(k + 1));
              loftPipeMesh.Vertices.Add(allPolylines[j + 1].PointAt(k + 1));
              loftPipeMesh.Faces.AddFace(k * 2, k * 2 + 1, k * 2 + 3, k * 2 + 2);
            }
            loftM.Append(loftPipeMesh);
          }
          spltMesh.Append(loftM);
        }

        // The strips, now part of the kept piece, are mirrored along with it. The pieces are then
        // welded and unified one by one, and paired by index as before.
        Mesh dup = spltMesh.DuplicateMesh();
        dup.Transform(Transform.Mirror(mirrorPlane));
        dup.Flip(true, true, true);

        Mesh[] spltDup = spltMesh.SplitDisjointPieces();
        Mesh[] mirrorDupSpltDup = dup.SplitDisjointPieces();

        for (int i = 0; i < spltDup.Length; i++)
        {
          spltDup[i].Vertices.CombineIdentical(true, true);
          spltDup[i].UnifyNormals();
          mirrorDupSpltDup[i].Vertices.CombineIdentical(true, true);
          mirrorDupSpltDup[i].UnifyNormals();
        }

        if (!join)
        {
          outs.AddRange(spltDup);
          outs.AddRange(mirrorDupSpltDup);
        }
        else
        {
          for (int i = 0; i < spltDup.Length; i++)
          {
            spltDup[i].Append(mirrorDupSpltDup[i]);
            outs.Add(spltDup[i]);
          }
        }
      }

      // A null first entry means nothing was produced, so cleanup is skipped and null is output.
      if (outs[0] != null)
      {
        for (int i = 0; i < outs.Count; i++)
        {
          // Welding by tolerance applies only when joining with connection types 0 to 2, or type 3
          // with no reach and offset.
          if (join && ((connectionType == 0 || connectionType == 1 ||
            connectionType == 2) || (connectionType == 3 && reach == 0.0 && offset == 0.0)))
          {
            // The search fields are reset for each output mesh, because CallBack and the group
            // list depend on them.
            this.history = new List<int>();
            allPointsFound = new List<List<int>>();

            List<Point3f> pts = new List<Point3f>();
            // Only naked-edge vertices are indexed, with each vertex index stored as the RTree id.
            bool[] nueStat = outs[i].GetNakedEdgePointStatus();
            this.allPointsFound = new List<List<int>>();
            RTree rTree = new RTree();

            for (int m = 0; m < nueStat.Length; m++)
            {
              if (nueStat[m])
              {
                rTree.Insert(outs[i].Vertices[m], m);
                pts.Add(outs[i].Vertices[m]);
              }
            }

            for (int k = 0; k < pts.Count; k++)
            {
              this.tempIDList = new List<int>();
              // Each search gathers the unclaimed naked vertices within the weld tolerance of a
              // point, and only groups with more than one member are kept.
              rTree.Search(new Sphere(pts[k], jointW), this.CallBack);
              if (this.tempIDList.Count > 1) this.allPointsFound.Add(this.tempIDList);

              // The loop stops early once every vertex of the mesh has been claimed by some group.
              if (this.history.Count == outs[i].Vertices.Count) { break; }
            }

            // Each assignment overwrites the vertex at list[0], so it ends at the position of the
            // group's last member. CombineIdentical then merges vertices that now share a
            // position.
            foreach (List<int> list in this.allPointsFound)
            { for (int j = 1; j < list.Count; j++) outs[i].Vertices[list[0]] = outs[i].Vertices[list[j]]; }

            outs[i].Vertices.CombineIdentical(true, true);
            outs[i].UnifyNormals();
          }

          // Every non-null output is cleaned, welded and compacted the same way as the input.
          outs[i].Normals.ComputeNormals();
          outs[i].FaceNormals.ComputeFaceNormals();
          outs[i].Faces.CullDegenerateFaces();
          outs[i].Vertices.CullUnused();
          outs[i].Vertices.CombineIdentical(true, true);
          outs[i].UnifyNormals();
          outs[i].Normals.ComputeNormals();
          outs[i].FaceNormals.ComputeFaceNormals();
          outs[i].Compact();
        }
      }

      // The split index is null when joining, so that output stays empty.
      int? splitIndex = outs.Count / 2;
      if (join)
      {
        splitIndex = null;
      }

      DA.SetDataList(0, outs);
      DA.SetData(1, splitIndex);
      DA.SetData(2, reachPlane);
      DA.SetData(3, offsetPlane);
      DA.SetData(4, intersected);
    }

    #endregion

    #region Callback

    /// <summary>
    /// Adds each found id to the current group unless it already belongs to an earlier group of the
    /// same mesh, so every vertex joins at most one group.
    /// </summary>
    void CallBack(object sender, RTreeEventArgs e)
    {
      if (!this.history.Contains(e.Id))
      {
        this.tempIDList.Add(e.Id);
        this.history.Add(e.Id);
      }
      return;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.PfMirCutMshIcon;
      }
    }

    /// <summary>
    /// Gets the exposure level of this component.
    /// </summary>
    public override GH_Exposure Exposure
    {
      // Hidden exposure keeps the component off the toolbar.
      get { return GH_Exposure.hidden; }
    }

    /// <summary>
    /// GUID for this component
    /// </summary>
    public override Guid ComponentGuid
    {
      // The GUID identifies the component in saved definitions, so it has to stay fixed.
      get { return new Guid("f709dd8c-ddcf-4f77-a498-b47b3e6d6367"); }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Ids already claimed by a group while searching the current output mesh.
    /// </summary>
    List<int> history;

    /// <summary>
    /// Groups of vertex indices to be welded together in the current output mesh.
    /// </summary>
    List<List<int>> allPointsFound;

    /// <summary>
    /// Ids collected by CallBack during a single sphere search.
    /// </summary>
    List<int> tempIDList;

    #endregion
  }
}
