using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using Grasshopper.Kernel;

using Braravel.Properties;
using System.Windows.Forms;

namespace Braravel.Components.Components_Number._4_Number
{
  /// <summary>
  /// Grasshopper component that splits numbers into odd and even lists, optionally padding with
  /// nulls so both lists keep the input's length and order.
  /// </summary>
  public class OddEvenNumbers : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public OddEvenNumbers()
      : base("Odd & Even Numbers", "OddEveNums",
          "Split a set of numbers into odd and even number sets with the option of using null placeholders in the split number sets.",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Numbers", "N", "Set of numbers to split into odd and even numbers", GH_ParamAccess.list);
      pManager.AddBooleanParameter("Placeholders", "P", "Use null placeholders in each resulting number set for values that go into the opposite number set so that the resulting number sets orders and lengths are the same as the input set of numbers", GH_ParamAccess.item, false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Odd", "O", "Resulting odd number set", GH_ParamAccess.list);
      pManager.AddNumberParameter("Even", "E", "Resulting even number set", GH_ParamAccess.list);
      
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare inputs
      List<double> Numbers = new List<double>();
      bool Placeholders = false;

      // assign Inputs to variables
      DA.GetDataList(0, Numbers);
      DA.GetData(1, ref Placeholders);

      // create output container variables and set correct type
      List<double?> Odd = new List<double?> { };
      List<double?> Even = new List<double?> { };

      // create code solutions here
      for (int i = 0; i < Numbers.Count; i++)
      {
        // The remainder is tested against zero rather than 1, so negative odds such as -3
        // (remainder -1) count as odd. Any fraction counts as odd too: 2.5 % 2 = 0.5.
        if (Numbers[i] % 2 != 0)
        {
          Odd.Add(Numbers[i]);

          // With placeholders, each number adds one entry to both lists, so index i in either
          // output matches input index i.
          if (Placeholders)
          {
            // Nullable doubles let null placeholders sit in the list; Grasshopper outputs them as
            // empty items.
            Even.Add(null);
          }
        }
        else
        {
          Even.Add(Numbers[i]);

          if (Placeholders)
          {
            Odd.Add(null);
          }
        }
      }

      // output results here
      DA.SetDataList(0, Odd);
      DA.SetDataList(1, Even);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfOddEveNumsIcon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("7947c84f-e744-4909-b95c-f9d32f6c0661"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quarternary; }
    }
  }
}
