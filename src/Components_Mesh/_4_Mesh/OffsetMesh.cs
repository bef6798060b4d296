using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
  public class OffsetMesh : GH_Component
  {


    /// <summary>
    /// Initializes a new instance of the OffsetMesh class.
    /// </summary>
    public OffsetMesh ()
      : base( "Offset Mesh" , "OffMsh" , 
              "Offset a mesh with the option of offsetting both sides at different distances and creating a solid.",
              "Braravel" , "Mesh" )
    {
    }


    protected override void RegisterInputParams ( GH_InputParamManager pManager )
    {
      pManager.AddMeshParameter( "Mesh" , "M" , "Mesh to offset" , GH_ParamAccess.item );
      pManager.AddNumberParameter( "Distance" , "D" , "Offset distance" , GH_ParamAccess.item , 1.0 );
      pManager.AddNumberParameter( "Both Sides" , "B" , "Optional offset distance to offset both sides, use the inverse number of the distance to offset in the opposite direction" + Environment.NewLine + 
                                                        "(so if distance is a positive number then use a negative number and vice versa)" , GH_ParamAccess.item , 0.0 );
      pManager.AddBooleanParameter( "Create Solid" , "C" , "If True, create a solid offset" , GH_ParamAccess.item , true );
    }


    protected override void RegisterOutputParams ( GH_OutputParamManager pManager )
    {
      pManager.AddMeshParameter( "Offset" , "O" , "Resulting offset mesh" , GH_ParamAccess.list );
    }


    protected override void SolveInstance ( IGH_DataAccess DA )
    {
      // Input
      Mesh mesh = new Mesh();
      if ( !DA.GetData( 0 , ref mesh ) )
        return;
      double dist = 0.0;
      DA.GetData( 1 , ref dist );
      double distContinue = 0.0;
      DA.GetData( 2 , ref distContinue );
      bool solid = false;
      DA.GetData( 3 , ref solid );


      // Output
      List<Mesh> meshes = new List<Mesh>();


      // ---
      if ( dist == 0 )
      {
        meshes.Add( mesh );
      }

      // One side
      else if ( distContinue == 0 && !solid )
      {
        // The distance is negated before offsetting, so a positive distance moves opposite to the
        // mesh's offset direction.
        Mesh meshA = mesh.Offset( -dist );
        meshes.Add( meshA );
      }

      // One side - solid
      else if ( distContinue == 0 & solid )
      {
        Mesh meshA = mesh.Offset( -dist , true );
        meshes.Add( meshA );
      }

      // Different distances
      else if ( distContinue != 0 && !solid )
      {
        Mesh meshA = mesh.Offset( -dist );
        Mesh meshB = mesh.Offset( -distContinue );
        meshes.Add( meshA );
        meshes.Add( meshB );
      }

      // Different distances – solid
      else if ( distContinue != 0 & solid )
      {
        Mesh meshA = mesh.Offset( -dist );
        // The first offset is offset again by the remaining gap so the solid spans from -dist to
        // -distContinue; for example dist 1 and distContinue -2 give a second step of 3, ending 2
        // units on the other side.
        Mesh meshB = meshA.Offset( -distContinue + dist , true );
        meshes.Add( meshB );
      }



      for ( int i = 0 ; i < meshes.Count ; i++ )
      {
        // Normals are recomputed and the mesh compacted on every output, including an unchanged
        // input when the distance is zero.
        meshes[i].Normals.ComputeNormals();
        meshes[i].FaceNormals.ComputeFaceNormals();
        meshes[i].Compact();
      }


      // Output
      DA.SetDataList( 0 , meshes );
    }



    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    { get { return Resources.PfOffMshIcon; } }


    /// <summary>
    /// The Exposure property controls where in the panel a component icon 
    /// will appear. There are seven possible locations (primary to septenary), 
    /// each of which can be combined with the GH_Exposure.obscure flag, which 
    /// ensures the component will only be visible on panel dropdowns.
    /// </summary>
    public override GH_Exposure Exposure
    { get { return GH_Exposure.quarternary; } }



    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    { get { return new Guid( "190d3566-6d9c-42c8-8dbb-23cf72ab0651" ); } }
  }
}
