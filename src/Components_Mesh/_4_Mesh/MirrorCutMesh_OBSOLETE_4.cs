/*
 * A Grasshopper component that cuts a mesh at a plane parallel to a mirror plane, shifts the kept
 * part, reflects it across the mirror plane and outputs both halves. It can also bridge the cut
 * edge towards the mirror plane with a strip of quads. SolveInstance reads the inputs and can
 * first merge nearby vertices through the nested RTreeHelper. It then either splits the mesh
 * (types 0 and 3) or deletes the vertices on the negative side of the reach plane (types 1, 2, 4
 * and 5). Types 3 to 5, and type 0 with zero reach and offset, fill the output list at once; the
 * other intersected cases leave it empty, and that empty list is what sends them into the
 * strip-building block. Joined results can be welded a second time before the meshes, the split
 * index, both derived planes and the intersection flag are written out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper.Kernel;

using Braravel.Properties;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
  /// <summary>
  /// Everything happens in SolveInstance; the two nested classes only support the radius search
  /// used when welding vertices.
  /// </summary>
  public class MirrorCutMesh_OBSOLETE_4 : GH_Component
  {


    /// <summary>
    /// Initializes a new instance of the MirrorCutMesh class.
    /// </summary>
    public MirrorCutMesh_OBSOLETE_4 ()
      : base( "Mirror Cut Mesh" , "MirCutMsh" ,
              "Cut a mesh with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side.",
              "Braravel" , "Mesh" )
    {
    }



    protected override void RegisterInputParams ( GH_InputParamManager pManager )
    {
      pManager.AddMeshParameter( "Mesh" , "M" , "Mesh to mirror cut" , GH_ParamAccess.item );
      pManager.AddPlaneParameter( "Mirror Plane" , "MP" , "Plane that the kept side of the mesh cut gets mirrored across" , GH_ParamAccess.item );
      pManager.AddNumberParameter( "Reach" , "R" , "Parts of the mesh within this distance from the mirror plane will be additionally cut away" , GH_ParamAccess.item , 0.0 );
      pManager.AddNumberParameter( "Offset" , "O" , "Distance to offset the kept parts of the mesh from the mirror plane (or offset from the reach if reach in not zero)" , GH_ParamAccess.item , 0.0 );
      pManager.AddBooleanParameter( "Flip" , "F" , "Flip the mirror direction" , GH_ParamAccess.item , false );
      pManager.AddBooleanParameter( "Join" , "J" , "Join the mirror cut mesh" , GH_ParamAccess.item , true );
      pManager.AddBooleanParameter( "Keep" , "K" , "Keep the mesh and mirror it normally if it is mirror cut into non-existence" , GH_ParamAccess.item , false );
      // Values 0 to 2 and 3 to 5 use the same three cut methods in the same order, so a value and
      // the same value plus 3 cut identically; they differ only in whether a connection strip is
      // built.
      pManager.AddIntegerParameter( "Connection Type" , "T" , "Determines how the mirror cut meshes are connected" + Environment.NewLine + Environment.NewLine +
                                                                  "0 = Split faces, with connection" + Environment.NewLine +
                                                                  "1 = Remove faces, with connection" + Environment.NewLine +
                                                                  "2 = Shrink faces, with connection" + Environment.NewLine +
                                                                  "3 = Split faces, without connection" + Environment.NewLine +
                                                                  "4 = Remove faces, without connection" + Environment.NewLine +
                                                                  "5 = Shrink faces, without connection" , GH_ParamAccess.item , 2 );
      // One is added to this value later and the result is used as the in-plane scale factor of
      // the connection's inner edge, so the default -0.5 becomes a factor of 0.5.
      pManager.AddNumberParameter( "Bulge" , "B" , "Bulge factor for the mirror cut mesh connections (-B = Negative Bulge, 0.0 = No Bulge, +B = Positive Bulge)" , GH_ParamAccess.item , -0.5 );
      // This sets the number of quad bands between the cut edge and its scaled copy; the code
      // requests Divisions − 1 in-between curves.
      pManager.AddIntegerParameter( "Divisions" , "D" , "Number of mesh faces per side of the mesh connection" , GH_ParamAccess.item , 1 );
      pManager.AddNumberParameter( "Weld Vertices" , "W" , "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine + "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)" , GH_ParamAccess.item , 0.01 );
    }


    protected override void RegisterOutputParams ( GH_OutputParamManager pManager )
    {
      pManager.AddMeshParameter( "Mirror Cut" , "M" , "Resulting mirror cut meshes" , GH_ParamAccess.list );
      // The index is half the output count because the unjoined list holds all kept pieces first
      // and then all mirrored pieces.
      pManager.AddIntegerParameter( "Split Index" , "i" , "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine +
                                                              "To split the mirror cut mesh set at the mirror use this as the index input on Grasshopper's Split List component." , GH_ParamAccess.item );

      pManager.AddPlaneParameter( "Reach Plane" , "RP" , "The plane at the reach distance" , GH_ParamAccess.item );
      pManager.AddPlaneParameter( "Offset Plane" , "OP" , "The plane at the offset distance" , GH_ParamAccess.item );

      pManager.AddBooleanParameter( "Intersected" , "I" , "True if the mesh was intersected by the mirror cut, False if the mesh was not intersected by the mirror cut" , GH_ParamAccess.item );
    }


    protected override void SolveInstance ( IGH_DataAccess DA )
    {
      // Input
      Mesh mesh = new Mesh();
      DA.GetData( 0 , ref mesh );
      Plane mirrorPlane = new Plane();
      DA.GetData( 1 , ref mirrorPlane );
      double reach = 0.0;
      DA.GetData( 2 , ref reach );
      double offset = 0.0;
      DA.GetData( 3 , ref offset );
      bool flip = false;
      DA.GetData( 4 , ref flip );
      bool join = false;
      DA.GetData( 5 , ref join );
      bool keep = false;
      DA.GetData( 6 , ref keep );
      int type = 0;
      DA.GetData( 7 , ref type );
      double bulge = 0.0;
      DA.GetData( 8 , ref bulge );
      int divisions = 0;
      DA.GetData( 9 , ref divisions );
      double weld = 0.0;
      DA.GetData( 10 , ref weld );


      List<Mesh> meshes = new List<Mesh>();


      // Check Connection Type
      if ( type < 0 || type > 5 )
      {
        // Out-of-range values do not stop the solve; they fall back to type 0 after the warning.
        AddRuntimeMessage( GH_RuntimeMessageLevel.Warning , "Valid connection type values are 0,1,2,3,4,5. Split faces, with connection type will be used because the current connection value is not in this range." );
        type = 0;
      }


      // Weld Vertices > 0
      if ( weld != 0 )
      {
        // A negative weld distance is used as its absolute value, so -0.02 welds the same as 0.02.
        weld = Math.Abs( weld );

        // Weldig
        mesh.Faces.CullDegenerateFaces();
        // Cleanup runs before the tree is built, so the removed and newIndex arrays below are
        // sized from the cleaned vertex count that the faces reference.
        mesh.Vertices.CullUnused();
        mesh.Vertices.CombineIdentical( true , true );

        RTreeHelper rtreeMesh = new RTreeHelper( mesh );
        Point3dList points = rtreeMesh.Points;

        // removed marks vertices that already belong to a cluster; newIndex maps each old vertex
        // index to its vertex in weldMesh.
        bool[] removed = new bool[mesh.Vertices.Count];
        int[] newIndex = new int[mesh.Vertices.Count];

        Mesh weldMesh = new Mesh();

        // Loop through all vertices and get the closest group of points for each vertex. Then get the average point of that group and add that to the weld mesh.
        for ( int i = 0 ; i < rtreeMesh.Points.Count ; i++ )
        {
          // A vertex that was swallowed by an earlier cluster does not start a new one, so each
          // old vertex ends up in exactly one cluster.
          if ( !removed[i] )
          {
            // These are the closest points' indices
            List<int> closestIndices = rtreeMesh.IndicesInRange( points[i] , weld );
            // The search point itself is at distance zero and has not been removed, so the list
            // keeps at least that index and the average below never divides by zero.
            closestIndices.RemoveAll( index => removed[index] );

            // Calculate the average point for the closest points
            Point3d averagePoint = new Point3d( 0 , 0 , 0 );
            foreach ( int index in closestIndices )
            {
              averagePoint += points[index];
              removed[index] = true;
              newIndex[index] = weldMesh.Vertices.Count;
            }
            // Example: vertices at (0,0,0) and (0.005,0,0) with weld 0.01 form one cluster, become
            // a single vertex at (0.0025,0,0), and both map to that same new index.
            weldMesh.Vertices.Add( averagePoint / closestIndices.Count );
          }
        }

        // Adding faces to the mesh
        foreach ( MeshFace face in mesh.Faces )
        {
          // Faces are rebuilt by remapping their corners; a face whose corners fell into one
          // cluster becomes degenerate.
          int a = newIndex[face.A];
          int b = newIndex[face.B];
          int c = newIndex[face.C];

          if ( face.IsTriangle )
            weldMesh.Faces.AddFace( a , b , c );
          else
          {
            int d = newIndex[face.D];
            weldMesh.Faces.AddFace( a , b , c , d );
          }
        }

        mesh = weldMesh;
      }


      // Fixing thickness, negative thickness values are not allowed, add a small number which is either negative or positive depending on where the mesh should move
      bulge++;
      // Example: an input of -1 turns into a factor of 0, which would collapse the scaled edge to
      // a point, so it is replaced with -0.001.
      if ( bulge == 0 )
        bulge = -0.001;

      
      // Flipping direction
      if ( flip )
        mirrorPlane.Flip();


      // Base commands
      Plane reachPlane = new Plane( mirrorPlane );
      // The reach plane is the mirror plane moved along its own normal, so reach 2 puts it 2 units
      // along the mirror plane's Z axis, after any flip.
      if ( reach != 0 )
        reachPlane.Transform( Transform.Translation( mirrorPlane.ZAxis * reach ) );

      Plane offsetPlane = new Plane( reachPlane );
      // The offset plane is measured from the reach plane: reach 2 and offset 1 place it 3 units
      // from the mirror plane.
      if ( offset != 0 )
        offsetPlane.Transform( Transform.Translation( mirrorPlane.ZAxis * offset ) );

      
      bool intersected = false;
      Mesh main = new Mesh();
      if ( type == 0 || type == 3 )
      {
        // Split returning nothing is read as the plane missing the mesh, which leads to the
        // not-intersected branch.
        Mesh[] temp = mesh.Split( reachPlane );
        if ( temp == null || temp.Length == 0 )
        {
          intersected = false;
          if ( keep )
          {
            // With Keep on, the whole mesh is shifted by the offset and mirrored, whichever side
            // it lies on.
            Mesh meshA = mesh.DuplicateMesh();
            meshA.Transform( Transform.Translation( mirrorPlane.ZAxis * offset ) );
            meshes.Add( meshA );
            Mesh meshB = meshA.DuplicateMesh();
            // Mirroring reverses face winding, so all three Flip arguments (vertex normals, face
            // normals and face orientation) are set to restore normals that agree with the new
            // winding.
            meshB.Transform( Transform.Mirror( mirrorPlane ) );
            meshB.Flip( true , true , true );
            meshes.Add( meshB );
          }
          else
          {
            // Check if mesh is kept
            Point3d point = new Point3d( mesh.Vertices[0] );
            // Without Keep, the first vertex alone decides the side: zero or a positive signed
            // distance means the uncut mesh is kept and mirrored; otherwise a single null is
            // output.
            double distance = reachPlane.DistanceTo( point );
            if ( distance >= 0 )
            {
              Mesh meshA = mesh.DuplicateMesh();
              meshA.Transform( Transform.Translation( mirrorPlane.ZAxis * offset ) );
              meshes.Add( meshA );
              Mesh meshB = meshA.DuplicateMesh();
              meshB.Transform( Transform.Mirror( mirrorPlane ) );
              meshB.Flip( true , true , true );
              meshes.Add( meshB );
            }
            else
              meshes.Add( null );
          }
        }
        else
        {
          intersected = true;

          // Keep only one side of the cut
          main = temp[0].DuplicateMesh();
          // Only the first piece returned by Split is kept, and it is shifted by the offset along
          // the mirror normal.
          main.Transform( Transform.Translation( mirrorPlane.ZAxis * offset ) );

          // Mirror the mesh across the mirror plane if the user wants all the side of the mesh. If they don't then skip.
          // Also if the user does not want to add a strip between both the meshes then skip mirroring.
          if ( type == 3 || ( type == 0 && reach == 0 && offset == 0 ) )
          {
            // Also get the mesh's mirror
            Mesh meshA = main.DuplicateMesh();
            // For type 3, and for type 0 with zero reach and offset, no strip is needed, so the
            // mirrored copy is finished here and the strip block is skipped.
            meshA.Transform( Transform.Mirror( mirrorPlane ) );
            meshA.Flip( true , true , true );

            // Both meshes are broken into disjoint pieces, so the join step can pair the i-th kept
            // piece with the i-th mirrored piece.
            Mesh[] splitMesh = main.SplitDisjointPieces();
            Mesh[] splitMeshFlip = meshA.SplitDisjointPieces();

            if ( !join )
            {
              meshes.AddRange( splitMesh );
              meshes.AddRange( splitMeshFlip );
            }
            else
            {
              for ( int i = 0 ; i < splitMesh.Length ; i++ )
              {
                splitMesh[i].Append( splitMeshFlip[i] );
                meshes.Add( splitMesh[i] );
              }
            }
          }
        }
      }


      // Cutting mesh normally
      if ( type == 1 || type == 4 || type == 2 || type == 5 )
      {
        // Types 1, 2, 4 and 5 cut without splitting faces: every vertex with a negative signed
        // distance to the reach plane is collected for removal.
        Point3d[] vertexPoints = mesh.Vertices.ToPoint3dArray();

        List<int> culledPointIndices = new List<int>();

        for ( int i = 0 ; i < vertexPoints.Length ; i++ )
        {
          double dist = reachPlane.DistanceTo( vertexPoints[i] );

          if ( dist < 0 )
            culledPointIndices.Add( i );
        }


        main = mesh.DuplicateMesh();
        // Passing false to Remove deletes every face that uses a removed vertex (types 1 and 4);
        // passing true lets faces shrink around the missing vertices instead (types 2 and 5).
        if ( type == 1 || type == 4 )
          main.Vertices.Remove( culledPointIndices , false );
        if ( type == 2 || type == 5 )
          main.Vertices.Remove( culledPointIndices , true );
        
        // Check if mesh is kept
        if ( main.Faces.Count() == mesh.Faces.Count() )
        {
          // An unchanged face count means no face was affected by the cut, so the mesh is treated
          // as not intersected and is shifted and mirrored whole.
          intersected = false;

          Mesh meshA = mesh.DuplicateMesh();
          meshA.Transform( Transform.Translation( mirrorPlane.ZAxis * offset ) );
          meshes.Add( meshA );
          Mesh meshB = meshA.DuplicateMesh();
          meshB.Transform( Transform.Mirror( mirrorPlane ) );
          meshB.Flip( true , true , true );
          meshes.Add( meshB );
        }
        else if ( main.Faces.Count() != 0 && culledPointIndices.Count != 0 && main.IsValid )
        {
          // An intersection needs surviving faces, at least one culled vertex and a valid result;
          // anything else falls through to the Keep-or-null branch.
          intersected = true;

          main.Transform( Transform.Translation( mirrorPlane.ZAxis * offset ) );

          // Mirror the mesh across the mirror plane if the user wants all the side of the mesh. If they don't then skip.
          // Also if the user does not want to add a strip between both the meshes then skip mirroring.
          if ( type == 4 || type == 5 )
          {
            // Also get the mesh's mirror
            Mesh meshA = main.DuplicateMesh();
            meshA.Transform( Transform.Mirror( mirrorPlane ) );
            meshA.Flip( true , true , true );

            Mesh[] splitMesh = main.SplitDisjointPieces();
            Mesh[] splitMeshFlip = meshA.SplitDisjointPieces();

            if ( !join )
            {
              meshes.AddRange( splitMesh );
              meshes.AddRange( splitMeshFlip );
            }
            else
            {
              for ( int i = 0 ; i < splitMesh.Length ; i++ )
              {
                splitMesh[i].Append( splitMeshFlip[i] );
                meshes.Add( splitMesh[i] );
              }
            }
          }
        }
        else
        {
          intersected = false;
          if ( keep )
          {
            Mesh meshA = mesh.DuplicateMesh();
            meshA.Transform( Transform.Translation( mirrorPlane.ZAxis * offset ) );
            meshes.Add( meshA );
            Mesh meshB = meshA.DuplicateMesh();
            meshB.Transform( Transform.Mirror( mirrorPlane ) );
            meshB.Flip( true , true , true );
            meshes.Add( meshB );
          }
          else
            meshes.Add( null );
        }
      }


      // Connect mesh
      if ( meshes.Count == 0 )
      {
        // Check Naked Edges
        List<NurbsCurve> curves = new List<NurbsCurve>();

        // The kept mesh's boundary is broken into single line segments so each segment can be
        // tested on its own.
        Polyline[] nakedEdges = main.GetNakedEdges();
        List<Line> lineNakedEdges = new List<Line>();
        for ( int i = 0 ; i < nakedEdges.Length ; i++ )
        {
          lineNakedEdges.AddRange( nakedEdges[i].GetSegments() );
        }

        // If the input mesh was closed, it had no boundary before the cut, so every naked segment
        // of the cut part is treated as cut edge.
        if ( mesh.IsClosed )
        {
          for ( int i = 0 ; i < lineNakedEdges.Count ; i++ )
          {
            curves.Add( lineNakedEdges[i].ToNurbsCurve() );
          }
        }
        else
        {
          // Offset
          if ( type == 0 )
          {
            for ( int i = 0 ; i < lineNakedEdges.Count ; i++ )
            {
              // After the shift, type 0's cut edge lies on the offset plane; a segment is kept
              // when its midpoint is within document tolerance of that plane on either side.
              double dist = offsetPlane.DistanceTo( lineNakedEdges[i].PointAt( 0.5 ) );
              if ( dist <= GH_Component.DocumentTolerance() && dist >= -GH_Component.DocumentTolerance() )
              {
                curves.Add( lineNakedEdges[i].ToNurbsCurve() );
              }
            }
          }


          // Cut
          if ( type == 1 || type == 2 )
          {
            // For types 1 and 2, the input mesh is shifted by the same offset so its original
            // boundary lines up with the kept part's boundary.
            mesh.Transform( Transform.Translation( mirrorPlane.ZAxis * offset ) );
            Polyline[] nakedEdgesMesh = mesh.GetNakedEdges();
            List<Line> lineNakedEdgesMesh = new List<Line>();
            for ( int i = 0 ; i < nakedEdgesMesh.Length ; i++ )
            {
              lineNakedEdgesMesh.AddRange( nakedEdgesMesh[i].GetSegments() );
            }

            Point3dList mainCenterPoints = new Point3dList();
            for ( int i = 0 ; i < lineNakedEdgesMesh.Count ; i++ )
            {
              mainCenterPoints.Add( lineNakedEdgesMesh[i].PointAt( 0.5 ) );
            }
            for ( int i = 0 ; i < lineNakedEdges.Count ; i++ )
            {
              int index = mainCenterPoints.ClosestIndex( lineNakedEdges[i].PointAt( 0.5 ) );
              double dist = mainCenterPoints[index].DistanceTo( lineNakedEdges[i].PointAt( 0.5 ) );
              // A segment whose midpoint lies at least tolerance away from every original boundary
              // midpoint is treated as newly cut edge; segments that match an original one are
              // skipped.
              if ( dist >= GH_Component.DocumentTolerance() )
              {
                curves.Add( lineNakedEdges[i].ToNurbsCurve() );
              }
            }
          }
        }


        // Join the naked edges
        Curve[] joinedCurves = Curve.JoinCurves( curves );


        // Scale copy of edges
        List<Curve> curvesScaled = new List<Curve>();
        for ( int i = 0 ; i < joinedCurves.Length ; i++ )
        {
          Curve curve = joinedCurves[i].DuplicateCurve();
          // The copy is projected flat onto the mirror plane before scaling, so the inner edge of
          // the strip lies in the mirror plane.
          curve.Transform( Transform.PlanarProjection( mirrorPlane ) );
          Point3d[] tempPoint;
          // Averaging ten division points gives an approximate centre of the edge loop, which
          // serves as the origin for scaling.
          curve.DivideByCount( 10 , true , out tempPoint );
          Point3d centerPoint = new Point3d( 0 , 0 , 0 );
          for ( int j = 0 ; j < tempPoint.Length ; j++ )
          {
            centerPoint += tempPoint[j];
          }
          centerPoint /= tempPoint.Length;
          Plane plane = new Plane( centerPoint , mirrorPlane.XAxis , mirrorPlane.YAxis );
          // Scaling uses only the mirror plane's X and Y axes: with factor 0.5, a projected loop 4
          // units wide becomes 2 units wide around its centre.
          curve.Transform( Transform.Scale( plane , bulge , bulge , 1 ) );
          curvesScaled.Add( curve );
        }


        // Create Tween Curves
        for ( int i = 0 ; i < joinedCurves.Length ; i++ )
        {
          List<Curve> tweenCurves = new List<Curve>();
          tweenCurves.Add( joinedCurves[i] );
          // With Divisions 3, two in-between curves are requested, so the list holds four curves
          // and the strip gets three bands.
          Curve[] tempTween = Curve.CreateTweenCurves( joinedCurves[i] , curvesScaled[i] , divisions - 1 );
          tweenCurves.AddRange( tempTween );
          tweenCurves.Add( curvesScaled[i] );

          // Add the edges to the main mesh
          List<Polyline> edges = new List<Polyline>();
          for ( int j = 0 ; j < tweenCurves.Count ; j++ )
          {
            Polyline polyline;
            // Each curve is read as a polyline so its corner points can be used directly as strip
            // vertices.
            tweenCurves[j].TryGetPolyline( out polyline );
            edges.Add( polyline );
          }
          Mesh connect = new Mesh();
          // Each pair of neighbouring polylines makes one band; the band's vertices alternate
          // between the two polylines.
          for ( int j = 0 ; j < edges.Count - 1 ; j++ )
          {
            Mesh temp = new Mesh();
            temp.Vertices.Add( edges[j].PointAt( 0 ) );
            temp.Vertices.Add( edges[j + 1].PointAt( 0 ) );
            for ( int k = 0 ; k < edges[j].SegmentCount ; k++ )
            {
              temp.Vertices.Add( edges[j].PointAt( k + 1 ) );
              temp.Vertices.Add( edges[j + 1].PointAt( k + 1 ) );
              // Vertex 2k comes from the outer polyline and 2k+1 from the inner one, so three
              // segments give faces (0,1,3,2), (2,3,5,4) and (4,5,7,6); both polylines need the
              // same number of points.
              temp.Faces.AddFace( k * 2 , k * 2 + 1 , k * 2 + 3 , k * 2 + 2 );
            }
            connect.Append( temp );
          }

          main.Append( connect );
          // Merging identical vertices ties the strip to the cut edge, because the first polyline
          // shares its points with that edge.
          main.Vertices.CombineIdentical( true , true );
        }

        // Flipped mesh
        Mesh mainFlip = main.DuplicateMesh();
        // The mirrored copy includes the strip, so its inner edge meets the original's inner edge
        // in the mirror plane.
        mainFlip.Transform( Transform.Mirror( mirrorPlane ) );
        mainFlip.Flip( true , true , true );


        // Add to the list of meshes
        Mesh[] mainArray = main.SplitDisjointPieces();
        Mesh[] mainFlipArray = mainFlip.SplitDisjointPieces();
        // The kept and mirrored meshes are indexed together here, which relies on both splitting
        // into the same number of pieces.
        for ( int i = 0 ; i < mainArray.Length ; i++ )
        {
          mainArray[i].Vertices.CombineIdentical( true , true );
          mainArray[i].UnifyNormals();

          mainFlipArray[i].Vertices.CombineIdentical( true , true );
          mainFlipArray[i].UnifyNormals();
        }
        
        if ( !join )
        {
          meshes.AddRange( mainArray );
          meshes.AddRange( mainFlipArray );
        }
        else
        {
          // When joining, each kept piece absorbs the mirrored piece at the same index, so the
          // output holds one mesh per piece.
          for ( int i = 0 ; i < mainArray.Length ; i++ )
          {
            mainArray[i].Append( mainFlipArray[i] );
            meshes.Add( mainArray[i] );
          }
        }
      }
      

      // Weld Vertices
      if ( meshes[0] != null )
      {
        for ( int j = 0 ; j < meshes.Count ; j++ )
        {
          // Weld Vertices > 0
          mesh = meshes[j];
          // The second weld runs only on joined output: for types 0 to 2, and for type 3 with zero
          // reach and offset, where the two halves meet at the mirror plane and can be fused.
          if ( join && weld != 0 && ( type == 0 || type == 1 || type == 2 || ( type == 3 && reach == 0 && offset == 0 ) ) )
          {
            weld = Math.Abs( weld );

            // Weldig
            mesh.Faces.CullDegenerateFaces();
            mesh.Vertices.CullUnused();
            mesh.Vertices.CombineIdentical( true , true );

            RTreeHelper rtreeMesh = new RTreeHelper( mesh );
            Point3dList points = rtreeMesh.Points;

            bool[] removed = new bool[mesh.Vertices.Count];
            int[] newIndex = new int[mesh.Vertices.Count];

            Mesh weldMesh = new Mesh();

            // Loop through all vertices and get the closest group of points for each vertex. Then get the average point of that group and add that to the weld mesh.
            for ( int i = 0 ; i < rtreeMesh.Points.Count ; i++ )
            {
              if ( !removed[i] )
              {
                // These are the closest points' indices
                List<int> closestIndices = rtreeMesh.IndicesInRange( points[i] , weld );
                closestIndices.RemoveAll( index => removed[index] );

                // Calculate the average point for the closest points
                Point3d averagePoint = new Point3d( 0 , 0 , 0 );
                foreach ( int index in closestIndices )
                {
                  averagePoint += points[index];
                  removed[index] = true;
                  newIndex[index] = weldMesh.Vertices.Count;
                }
                weldMesh.Vertices.Add( averagePoint / closestIndices.Count );
              }
            }

            // Adding faces to the mesh
            foreach ( MeshFace face in mesh.Faces )
            {
              int a = newIndex[face.A];
              int b = newIndex[face.B];
              int c = newIndex[face.C];

              if ( face.IsTriangle )
                weldMesh.Faces.AddFace( a , b , c );
              else
              {
                int d = newIndex[face.D];
                weldMesh.Faces.AddFace( a , b , c , d );
              }
            }

            meshes[j] = weldMesh;
            // Clusters can collapse face corners together, so degenerate faces and orphan vertices
            // are removed before the normals are recomputed and the mesh is compacted.
            meshes[j].Faces.CullDegenerateFaces();
            meshes[j].Vertices.CullUnused();
            meshes[j].Vertices.CombineIdentical( true , true );
            meshes[j].UnifyNormals();
            meshes[j].Normals.ComputeNormals();
            meshes[j].FaceNormals.ComputeFaceNormals();
            meshes[j].Compact();
          }
        }
      }


      // Split Index
      int? splitIndex = null;
      // Example: three kept pieces and three mirrored pieces give six meshes and a split index of
      // 3; a null index is output when Join is true.
      if ( !join )
        splitIndex = meshes.Count / 2;


      // Output
      DA.SetDataList( 0 , meshes );
      DA.SetData( 1 , splitIndex );
      DA.SetData( 2 , reachPlane );
      DA.SetData( 3 , offsetPlane );
      DA.SetData( 4 , intersected );
    }



    /// <summary>
    /// The Exposure property controls where in the panel a component icon 
    /// will appear. There are seven possible locations (primary to septenary), 
    /// each of which can be combined with the GH_Exposure.obscure flag, which 
    /// ensures the component will only be visible on panel dropdowns.
    /// </summary>
    public override GH_Exposure Exposure
    { get { return GH_Exposure.hidden; } }


    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    { get { return Resources.PfMirCutMshIcon; } }


    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    { get { return new Guid( "8b168f22-6c6d-4227-a24e-6c290017abed" ); } }



    /// <summary>
    /// Point3dList and RTree combination
    /// </summary>
    public class RTreeHelper
    {
      /// <summary>
      /// Every vertex is stored twice under the same index i, in Points and as the tree id, so a
      /// search hit can be used directly as an index into Points and into the mesh's vertex list.
      /// </summary>
      public RTreeHelper ( Mesh mesh )
      {
        Points = new Point3dList();
        Tree = new RTree();

        for ( int i = 0 ; i < mesh.Vertices.Count ; i++ )
        {
          Point3d point = new Point3d( mesh.Vertices[i].X , mesh.Vertices[i].Y , mesh.Vertices[i].Z );
          Points.Add( point );
          Tree.Insert( point , i );
        }
      }

      public RTree Tree { get; set; }
      public Point3dList Points { get; set; }


      public List<int> IndicesInRange ( Point3d searchPoint , double range )
      {
        DistanceSearchData search = new DistanceSearchData();
        // The search object is passed as the tag, and the callback fills its id list with each
        // hit.
        Tree.Search( new Sphere( searchPoint , range ) , new EventHandler<RTreeEventArgs>( DistanceCallback ) , search );
        return search.Ids;
      }

      private static void DistanceCallback ( object sender , RTreeEventArgs e )
      {
        // The tag is the DistanceSearchData created in IndicesInRange; each reported id is added
        // to it.
        var t = e.Tag as DistanceSearchData;
        t.Ids.Add( e.Id );
      }
    }


    public class DistanceSearchData
    {
      public DistanceSearchData ()
      {
        // The list starts empty, so a search with no hits returns an empty list rather than null.
        Ids = new List<int>();
      }

      public List<int> Ids { get; set; }
    }
  }
}
