/*
 * Fills the holes of an open mesh and reports whether the result is closed. SolveInstance first
 * merges coincident vertices and makes the normals consistent. It then turns each naked-edge loop
 * into a polyline, builds a patch mesh from it, optionally turns the patch's triangles into quads,
 * and appends the patch. A second merge joins each patch to its rim, and the closed state after
 * that pass sets the boolean output.
 */
using System;
using System.Linq;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;

using Braravel.Properties;


namespace Braravel.Components.Components_Mesh._4_Mesh
{
  public class CloseMesh_OBSOLETE_2 : GH_Component
  {
    public CloseMesh_OBSOLETE_2 () : base (
      "Close Mesh",
      "ClsMsh",
      "Close an open mesh by filling its openings with new mesh faces, if mesh is already closed it will output with no change.",
      "Braravel",
      "Mesh"
    ) { }
    protected override System.Drawing.Bitmap Icon { get { return Braravel.Properties.Resources.PfClsMshIcon; } }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    /// <summary>
    /// Grasshopper finds this component in saved definitions by this Guid, so it must stay the
    /// same.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid ("b0ac23e6-9bce-4c8d-906d-b78786b88ca4"); } }
    protected override void RegisterInputParams (GH_InputParamManager pManager)
    {
      pManager.AddMeshParameter ("Mesh", "M", "Mesh to close", GH_ParamAccess.item);
      pManager.AddBooleanParameter ("Quadrangulate", "Q", "Make quad mesh faces where possible", GH_ParamAccess.item, true);
    }
    protected override void RegisterOutputParams (GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter ("Closed", "C", "Resulting closed mesh", GH_ParamAccess.item);
      pManager.AddBooleanParameter ("Result Boolean", "R", "True if open mesh was closed, False if mesh did not close or already was closed", GH_ParamAccess.item);
    }
    protected override void SolveInstance (IGH_DataAccess DA)
    {
      Mesh nonClosedMesh = new Mesh(); DA.GetData (0, ref nonClosedMesh);
      bool quad = false; DA.GetData (1, ref quad);

      nonClosedMesh.Normals.ComputeNormals();
      nonClosedMesh.FaceNormals.ComputeFaceNormals();
      // Merging vertices that share a position, ignoring normals and colors, stops split seams
      // from showing up as naked edges that would then be filled.
      nonClosedMesh.Vertices.CombineIdentical(true, true);
      nonClosedMesh.UnifyNormals();
      nonClosedMesh.Normals.ComputeNormals();
      nonClosedMesh.FaceNormals.ComputeFaceNormals();

      bool meshWasClosed = false;

      if (!nonClosedMesh.IsClosed)
      {
        var outlines = nonClosedMesh.GetNakedEdges();
        for (int i=0; i < outlines.Length; i++)
        {
          var killer = Mesh.CreateFromClosedPolyline(outlines[i]);
          // The break leaves every hole after the first failed one unfilled.
          if (killer == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh hole could not be closed."); break; }
          // The angle tolerance is 2 degrees, converted to radians as the method expects.
          if (quad) { killer.Faces.ConvertTrianglesToQuads(2.0 * RhinoMath.ToRadians(1.0), 0.0); }
          nonClosedMesh.Append(killer);
        }

        nonClosedMesh.Normals.ComputeNormals();
        nonClosedMesh.FaceNormals.ComputeFaceNormals();
        // After Append the patch vertices are separate copies at the rim positions; merging them
        // stitches patch and mesh together, otherwise those edges stay naked and IsClosed stays
        // false.
        nonClosedMesh.Vertices.CombineIdentical(true, true);
        nonClosedMesh.UnifyNormals();
        nonClosedMesh.Normals.ComputeNormals();
        nonClosedMesh.FaceNormals.ComputeFaceNormals();
        nonClosedMesh.Compact();

        if (!nonClosedMesh.IsClosed) { meshWasClosed = false; }
        else { meshWasClosed = true; }
      }
      else { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh is already closed."); meshWasClosed = false; }
      
      DA.SetData(0, nonClosedMesh);
      DA.SetData(1, meshWasClosed);
    }
  }
}
