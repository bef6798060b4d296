using System;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using Grasshopper.Kernel;

using Braravel.Properties;
using System.Windows.Forms;

namespace Braravel.Components.Components_Number._3_Number
{
  /// <summary>
  /// Grasshopper component that outputs its single input plus one.
  /// </summary>
  public class XPlusOne : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public XPlusOne()
      : base("X Plus One", "x+1",
          "Add one to x.",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      // Item access, so Grasshopper calls SolveInstance once per number and the list structure of
      // the input carries through to the output.
      pManager.AddNumberParameter("Number X", "x", "Number x to add one to", GH_ParamAccess.item);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Plus One", "+1", "Result of x plus one", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare inputs
      double NumberX = 0.0;

      // assign Inputs to variables
      DA.GetData(0, ref NumberX);


      // create output container variables and set correct type
      double PlusOne = 0.0;


      // create code solutions here
      

      PlusOne = NumberX + 1;


      // output results here
      DA.SetData(0, PlusOne);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfXplus1Icon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("5d40990e-7c72-48d8-bd6b-0a1896089ad2"); }
    }

    /// <summary>
    /// Tertiary exposure places this in the same panel band as the other rounding components.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary; }
    }
  }
}
