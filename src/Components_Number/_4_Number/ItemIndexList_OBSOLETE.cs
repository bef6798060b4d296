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
  /// Hidden legacy component that outputs 0 to Count - 1 for any list of items.
  /// </summary>
  public class ItemIndexList_OBSOLETE : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public ItemIndexList_OBSOLETE()
      : base("Item Index List", "iDexList",
          "Creates a list of indices from a list of items.",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      // Generic parameter with list access, so items of any type are counted, only their count
      // matters, and the whole list arrives in one call.
      pManager.AddGenericParameter("List", "L", "List of items to make index list of", GH_ParamAccess.list);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      // Indices are produced as integers but registered as a number output, so downstream they
      // arrive as doubles.
      pManager.AddNumberParameter("Indices", "i", "List of indices for the item list", GH_ParamAccess.list);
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
      List<int> Indices = new List<int>();


      // create code solutions here
      for (int i = 0; i < List.Count; i++)
      {
        // An empty list gives an empty index list; the count alone sets the output.
        Indices.Add(i);
      }


      // output results here
      DA.SetDataList(0, Indices);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfiDexListIcon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("427a8dda-492c-468f-a575-6f1dce54bcb4"); }
    }

    /// <summary>
    /// Hidden exposure keeps saved definitions using the GUID loadable without listing the
    /// component in the toolbar.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }
  }
}
