using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using Grasshopper.Kernel;

using Braravel.Properties;
using System.Windows.Forms;
using System.Linq;

namespace Braravel.Components.Components_Number._4_Number
{
  /// <summary>
  /// Hidden legacy component that outputs the last valid index of a list, which is Count - 1.
  /// </summary>
  public class LastIndex_OBSOLETE : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public LastIndex_OBSOLETE()
      : base("Last Index", "LstDex",
          "The last index of a list (list length -1).",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      // Generic list access, so any item type is accepted and only the count is used.
      pManager.AddGenericParameter("List", "L", "List of data to obtain the last index of", GH_ParamAccess.list);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddIntegerParameter("Index", "i", "The last index of the list", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare inputs
      List<object> List = new List<object>();

      // assign Inputs to variables
      DA.GetDataList(0, List);

      // create output container variables and set correct type
      int Index = 0;


      // create code solutions here
      if (List.Count == 0)
      {
        Index = 0;
      }
      else
      {
        Index = List.Count - 1;
      }


      // output results here
      DA.SetData(0, Index);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfLstDexIcon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("10f18afd-1d05-406b-bdeb-acf75fabf50b"); }
    }

    /// <summary>
    /// Hidden exposure leaves the component loadable from saved definitions by its GUID while
    /// keeping it off the toolbar.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }
  }
}
