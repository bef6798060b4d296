using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
  /// <summary>
  /// Close a mesh with polyline edges by creating new faces. If the mesh is already closed it will output with no change.
  /// </summary>
  public class CloseMesh : GH_Component
  {
    #region Initialization

    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public CloseMesh()
      : base("Close Mesh", "ClsMsh",
          "Close an open mesh by filling its openings with new mesh faces," +
          " if mesh is already closed it will output with no change.",
          "Braravel", "Mesh")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M",
        "Mesh to close", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Quadrangulate", "Q",
        "Make quad mesh faces where possible",
        GH_ParamAccess.item, true);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter("Closed", "C",
        "Resulting closed mesh", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Amount", "A",
        "Amount of openings in the input mesh", GH_ParamAccess.item);
      pManager.AddCurveParameter("Openings", "O",
        "Opening polyline outlines of the input mesh",
        GH_ParamAccess.list);
      pManager.AddBooleanParameter("Result Boolean", "R",
        "True for each opening in the mesh that was closed," +
        " False for each opening in the mesh that was not closed or the entire mesh already was closed",
        GH_ParamAccess.list);
      pManager.HideParameter(2);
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

      Mesh inputMesh = new Mesh();
      bool quadFaces = false;

      DA.GetData(0, ref inputMesh);
      DA.GetData(1, ref quadFaces);

      // Vertices are welded and normals unified before the holes are found. This lets naked edges
      // follow the real openings and not seams between duplicate vertices.
      inputMesh.Normals.ComputeNormals();
      inputMesh.FaceNormals.ComputeFaceNormals();
      inputMesh.Vertices.CombineIdentical(true, true);
      inputMesh.UnifyNormals();
      inputMesh.Normals.ComputeNormals();
      inputMesh.FaceNormals.ComputeFaceNormals();

      #endregion

      int n = 0;
      List<bool> isClosed = new List<bool>();
      List<Polyline> openings = new List<Polyline>();

      // A closed mesh gets a single false in the result list and zero openings, as the output
      // description says.
      if (inputMesh.IsClosed)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "Mesh is already closed.");
        n = 0;
        isClosed.Add(false);
      }
      else
      {
        Polyline[] holes = inputMesh.GetNakedEdges();
        openings = holes.ToList();
        // Holes, openings and results share one order, so result i belongs to opening i. A hole
        // that fails to fill still gets an entry.
        n = holes.Length;

        for (int i = 0; i < holes.Length; i++)
        {
          Mesh newMesh = Mesh.CreateFromClosedPolyline(holes[i]);
          if (newMesh == null)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
              "Mesh hole could not be closed.");
            isClosed.Add(false);
            continue;
          }
          if (quadFaces == true)
            newMesh.Faces.ConvertTrianglesToQuads(2 * Math.PI / 180, 0);
          inputMesh.Append(newMesh);
          isClosed.Add(true);
        }

        inputMesh.Normals.ComputeNormals();
        inputMesh.FaceNormals.ComputeFaceNormals();
        // Welding after the append joins each fill patch to the boundary vertices it was built
        // from, so the openings actually close.
        inputMesh.Vertices.CombineIdentical(true, true);
        inputMesh.UnifyNormals();
        inputMesh.Normals.ComputeNormals();
        inputMesh.FaceNormals.ComputeFaceNormals();
        inputMesh.Compact();
      }

      #region Set Outputs

      DA.SetData(0, inputMesh);
      DA.SetData(1, n);
      DA.SetDataList(2, openings);
      DA.SetDataList(3, isClosed);

      #endregion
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
        return Properties.Resources.PfClsMshIcon;
      }
    }

    /// <summary>
    /// Gets the exposure level of this component.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quarternary; }
    }

    /// <summary>
    /// GUID for this component
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("0a9e4e7f-9053-4990-b35a-a898e3cc1c5f"); }
    }

    #endregion
  }
}
