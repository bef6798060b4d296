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
  /// Grasshopper component that outputs its single input minus one.
  /// </summary>
  public class XMinusOne : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public XMinusOne()
      : base("X Minus One", "x-1",
          "Subtract one from x.",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      // Item access, so SolveInstance runs once per number and the output keeps the input's list
      // and tree structure.
      pManager.AddNumberParameter("Number X", "x", "Number x to subtract one from", GH_ParamAccess.item);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Minus One", "-1", "Result of x minus one", GH_ParamAccess.item);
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
      double MinusOne = 0.0;


      // create code solutions here


      MinusOne = NumberX - 1;


      // output results here
      DA.SetData(0, MinusOne);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfXminus1Icon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("b78c896e-3d79-45c1-a5a6-874127689757"); }
    }

    /// <summary>
    /// Tertiary exposure keeps this in the same panel band as the plus-one and rounding components.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary; }
    }
  }
}
