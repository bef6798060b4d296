using System;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using Grasshopper.Kernel;

using Braravel.Properties;
using System.Windows.Forms;
using System.Drawing;

namespace Braravel.Components.Components_Number._3_Number
{
  /// <summary>
  /// Grasshopper component that rounds a number to a multiple of a factor, for example 17 to factor
  /// 5 gives 15, 15 or 20 for nearest, floor and ceiling.
  /// </summary>
  public class RoundToFactor : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public RoundToFactor()
      : base("Round To Factor", "RoundF",
          "Round a number to a multiplication factor.",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Number X", "x", "Number to round", GH_ParamAccess.item);
      pManager.AddNumberParameter("Factor", "f", "Multiplication factor to round to", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Round Type", "T", "Determines how the number is rounded" + Environment.NewLine + Environment.NewLine +
        "0 = Nearest" + Environment.NewLine + "1 = Floor" + Environment.NewLine + "2 = Ceiling", GH_ParamAccess.item, 0);

    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Rounded", "R", "Resulting rounded number from rounding x to the multiplication factor" + Environment.NewLine + Environment.NewLine +
        "The decimal places of this number can only be displayed up until the amount set in Grasshopper's formatting options (File>Preferences>Display>Formatting), those settings only change how a number is displayed, they do not change the actual value of the number itself. Additionally, unecessary trailing zeros won't be displayed because of Grasshopper.", GH_ParamAccess.item);
      pManager.AddNumberParameter("Difference", "D", "The difference between the resulting rounded number and the input number x", GH_ParamAccess.item);
      pManager.AddNumberParameter("Multiplier R", "rM", "The number of times the multiplication factor fits into the resulting rounded number", GH_ParamAccess.item);
      pManager.AddNumberParameter("Multiplier X", "xM", "The number of times the multiplication factor fits into the input number x", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare inputs
      double NumberX = 0.0;
      double Factor = 0.0;
      int RoundType = 0;

      // assign Inputs to variables
      DA.GetData(0, ref NumberX);
      DA.GetData(1, ref Factor);
      DA.GetData(2, ref RoundType);

      // Out-of-range round types fall back to nearest rounding with a warning, so exactly one
      // branch below runs.
      if (RoundType < 0 || RoundType > 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid round values are 0,1,2. Nearest rounding will be used because the current round value is not in this range.");
        RoundType = 0;
      }

      // create output container variables and set correct type
      double RoundedNumber = 0.0;

      // create code solutions here
      double FactorMulti = NumberX / Factor;

      // The quotient x / f is rounded, then scaled back by f: 17 / 5 = 3.4 rounds to 3, giving 15.
      // A factor of 0 makes the quotient infinite or NaN, and that flows into every output.
      if (RoundType == 0)
      {
        // Halfway quotients round away from zero, so 12.5 with factor 5 gives 15 and -12.5 gives
        // -15.
        RoundedNumber = Factor * Math.Round(FactorMulti, MidpointRounding.AwayFromZero);
      }
      if (RoundType == 1)
      {
        // Floor works on the quotient, so a negative factor reverses the direction: 17 with factor
        // -5 gives quotient -3.4, floor -4, result 20.
        RoundedNumber = Factor * Math.Floor(FactorMulti);
      }
      if (RoundType == 2)
      {
        RoundedNumber = Factor * Math.Ceiling(FactorMulti);
      }

      // output results here
      DA.SetData(0, RoundedNumber);
      DA.SetData(1, Math.Abs(RoundedNumber - NumberX));
      // Multiplier R is a whole number for nearest, floor and ceiling, apart from floating-point
      // error; Multiplier X keeps the fractional quotient, 3.4 in the example above.
      DA.SetData(2, RoundedNumber / Factor);
      DA.SetData(3, NumberX / Factor);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfRoundFIcon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("1b080278-beb6-49a0-af3d-dc40d2a73595"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary; }
    }
  }
}
