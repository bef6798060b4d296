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
  /// Hidden legacy component that outputs the largest and smallest numbers of a list.
  /// </summary>
  public class HighestLowestNumbers_OBSOLETE : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public HighestLowestNumbers_OBSOLETE()
      : base("Highest & Lowest Numbers", "HiLo",
          "Get the highest and lowest values from a set of numbers.",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Numbers", "N", "Set of numbers to get highest and lowest values of", GH_ParamAccess.list);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      // Hidden exposure keeps old definitions loading via the fixed GUID while the component stays
      // out of the toolbar.
      pManager.AddNumberParameter("Highest", "H", "Highest number in the set", GH_ParamAccess.item);
      pManager.AddNumberParameter("Lowest", "L", "Lowest number in the set", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare inputs
      List<double> Numbers = new List<double>();

      // assign Inputs to variables
      DA.GetDataList(0, Numbers);

      // output results here
      DA.SetData(0, Numbers.Max());
      DA.SetData(1, Numbers.Min());
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfHiLoIcon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("f176ee11-3d52-40a2-8161-7f487836140e"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }
  }
}
