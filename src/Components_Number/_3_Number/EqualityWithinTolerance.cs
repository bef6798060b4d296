using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Number._3_Number
{
  /// <summary>
  /// Grasshopper component that tests whether two numbers differ by no more than a tolerance.
  /// </summary>
  public class EqualityWithinTolerance : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the EqualityWithinTolerance class.
    /// </summary>
    public EqualityWithinTolerance()
      : base("Equality Within Tolerance", "EqualsT",
          "Test for equality of two numbers within a tolerance (|A - B| <= t).",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("First Number", "A", "Number to compare", GH_ParamAccess.item);
      pManager.AddNumberParameter("Second Number", "B", "Number to compare to", GH_ParamAccess.item);
      // The default tolerance is read from the document when the parameters are registered, so an
      // unconnected tolerance takes that value.
      pManager.AddNumberParameter("Tolerance", "t", "Acceptable maximum difference between A and B to be considered as equal (if omitted document tolerance is used)", GH_ParamAccess.item, DocumentTolerance());
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      // Use the pManager object to register your output parameters.
      // Output parameters do not have default values, but they too must have the correct access type.
      pManager.AddBooleanParameter("Equality", "=", "True if A is within the tolerance of B", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Inequality", "≠", "True if A is not within the tolerance of B", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare inputs
      double A = 0.0;
      double B = 0.0;
      double Tolerance = 0.0;

      // assign Inputs to variables
      DA.GetData(0, ref A);
      DA.GetData(1, ref B);
      DA.GetData(2, ref Tolerance);

      // create output container variables and set correct type
      bool Equality = false;
      bool Inequality = false;

      // create code solutions here
      if (Math.Abs(A - B) <= Tolerance)
      {
        Equality = true;
      }
      else
      {
        Equality = false;
      }
      // Inequality is always the negation of Equality, so the two outputs never agree.
      if (Equality)
      {
        Inequality = false;
      }
      else
      {
        Inequality = true;
      }

      // output results here
      DA.SetData(0, Equality);
      DA.SetData(1, Inequality);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfEqualsTIcon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("d6d8d3b1-0bce-4143-97b6-00b16a171b8a"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary; }
    }
  }
}
