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
  /// Grasshopper component that rounds one number to a given decimal place, flooring or ceiling at
  /// that place when asked.
  /// </summary>
  public class RoundToDecimalPlace : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public RoundToDecimalPlace()
      : base("Round To Decimal Place", "RoundD",
          "Round a number to a decimal place or truncate a number at a decimal place.",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Number X", "x", "Number to round", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Decimal Place", "d", "Decimal place to round to", GH_ParamAccess.item);
      // Round Type defaults to 0, so an unconnected input gives nearest rounding.
      pManager.AddIntegerParameter("Round Type", "T", "Determines how the number is rounded" + Environment.NewLine + Environment.NewLine +
        "0 = Nearest" + Environment.NewLine + "1 = Floor / Truncate" + Environment.NewLine + "2 = Ceiling", GH_ParamAccess.item, 0);
      
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Rounded", "R", "Resulting rounded number from rounding x to the decimal place" + Environment.NewLine + Environment.NewLine + 
        "The decimal places of this number can only be displayed up until the amount set in Grasshopper's formatting options (File>Preferences>Display>Formatting), those settings only change how a number is displayed, they do not change the actual value of the number itself. Additionally, unecessary trailing zeros won't be displayed because of Grasshopper.", GH_ParamAccess.item);
      pManager.AddNumberParameter("Difference", "D", "The difference between the resulting rounded number and the input number x", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare inputs
      double NumberX = 0.0;
      int DecimalPlace = 0;
      int RoundType = 0;

      // assign Inputs to variables
      DA.GetData(0, ref NumberX);
      DA.GetData(1, ref DecimalPlace);
      DA.GetData(2, ref RoundType);

      // Any round type outside 0 to 2 falls back to nearest rounding with a warning, so the three
      // branches below always see 0, 1 or 2.
      if (RoundType < 0 || RoundType > 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid round values are 0,1,2. Nearest rounding will be used because the current round value is not in this range.");
        RoundType = 0;
      }

      // create output container variables and set correct type
      double RoundedNumber = NumberX;

      // create code solutions here
      if (RoundType == 0)
      {
        // Midpoints round away from zero, so 2.345 to two places is meant to give 2.35 rather than
        // the banker's 2.34; a place below 0 or above 15, which Math.Round refuses, is scaled by
        // a power of ten as in the floor branch.
        RoundedNumber = (DecimalPlace >= 0 && DecimalPlace <= 15)
          ? Math.Round(RoundedNumber, DecimalPlace, MidpointRounding.AwayFromZero)
          : Math.Round(RoundedNumber * Math.Pow(10, DecimalPlace), MidpointRounding.AwayFromZero) / Math.Pow(10, DecimalPlace);
      }
      if (RoundType == 1)
      {
        // Scales by a power of ten, floors, and scales back: 3.789 at place 2 becomes floor(378.9)
        // = 378, then 3.78. A negative place floors to tens, hundreds and so on.
        RoundedNumber = Math.Floor(RoundedNumber * Math.Pow(10, DecimalPlace)) / Math.Pow(10, DecimalPlace);
      }
      if (RoundType == 2)
      {
        // Same scaling as the floor branch but upward: 3.781 at place 2 becomes ceiling(378.1) =
        // 379, then 3.79.
        RoundedNumber = Math.Ceiling(RoundedNumber * Math.Pow(10, DecimalPlace)) / Math.Pow(10, DecimalPlace);
      }

      // output results here
      DA.SetData(0, RoundedNumber);
      // Difference is always non-negative, whichever way the rounding moved the number.
      DA.SetData(1, Math.Abs(RoundedNumber - NumberX));
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfRoundDIcon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("175ec4c9-2b7f-4e08-9417-51350db4372c"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary; }
    }
  }
}
