using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using Grasshopper.Kernel;

using Braravel.Properties;
using System.Windows.Forms;
using System.Linq;

namespace Braravel.Components.Components_Number._3_Number
{
  /// <summary>
  /// Grasshopper component that snaps each number in x to the closest value in y, optionally after
  /// linearly remapping x onto y's min-max range.
  /// </summary>
  public class RoundToNearest : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public RoundToNearest()
      : base("Round To Nearest", "RoundN",
          "Round numbers in x to the nearest numbers in y with the option of remapping number set x to the domain bounds of number set y.",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Numbers X", "x", "Set of numbers to round", GH_ParamAccess.list);
      // With duplicate y values, which duplicate wins a tie is not specified, because the sorts
      // below are unstable.
      pManager.AddNumberParameter("Numbers Y", "y", "Set of numbers to round nearest to (best to not have duplicate y values)", GH_ParamAccess.list);
      pManager.AddBooleanParameter("Remap x", "R", "Remap number set x to the domain bounds of number set y", GH_ParamAccess.item, false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Nearest", "N", "Resulting numbers in y nearest to each number in x (if Remap(R) is set to true then numbers in y nearest to each remapped number x)", GH_ParamAccess.list);
      pManager.AddIntegerParameter("Index", "i", "Index of number in y nearest to each number in x (if Remap(R) is set to true then index of number in y nearest to each remapped number in x)", GH_ParamAccess.list);
      pManager.AddNumberParameter("Difference", "D", "The difference between the resulting nearest number set and the input number set x", GH_ParamAccess.list);
      pManager.AddNumberParameter("Remapped x", "xR", "Remapped number set x to the domain bounds of number set y if Remap(R) is true. Same number as number set x if Remap(R) is false", GH_ParamAccess.list);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare inputs
      List<double> NumbersX = new List<double>();
      List<double> NumbersY = new List<double>();
      bool Remap = false;

      // assign Inputs to variables
      DA.GetDataList(0, NumbersX);
      DA.GetDataList(1, NumbersY);
      DA.GetData(2, ref Remap);

      // create output container variables and set correct type
      List<double> nX = new List<double>(NumbersX);

      // create code solutions here
      if (Remap && (NumbersX.Min() != NumbersX.Max()))
      {
        double minX = NumbersX.Min();
        double maxX = NumbersX.Max();
        double minY = NumbersY.Min();
        double maxY = NumbersY.Max();
        for (int i = 0; i < NumbersX.Count; i++)
        {
          // Linear remap: with x in [0, 10] and y in [100, 200], x = 5 maps to 100 + 5 * 100 / 10
          // = 150.
          NumbersX[i] = minY + (NumbersX[i] - minX) * (maxY - minY) / (maxX - minX);
        }
      }
      double[] Nearest = new double[NumbersX.Count];
      int[] Index = new int[NumbersX.Count];
      for (int i = 0; i < NumbersX.Count; i++)
      {
        // Ys is copied afresh each pass because Array.Sort reorders it together with the key
        // array.
        double[] Ys = NumbersY.ToArray();
        double[] DiffsA = new double[Ys.Length];
        double[] DiffsB = new double[Ys.Length];
        int[] Indices = new int[Ys.Length];
        for (int j = 0; j < Ys.Length; j++)
        {
          // Two identical distance arrays are needed because each Array.Sort consumes its key
          // array; one pairs with values, the other with indices.
          DiffsA[j] = Math.Abs(NumbersX[i] - NumbersY[j]);
          DiffsB[j] = Math.Abs(NumbersX[i] - NumbersY[j]);
          Indices[j] = j;
        }
        // After sorting by distance, element 0 is the nearest y. An empty y list leaves Ys empty
        // and this index throws.
        Array.Sort(DiffsA, Ys);
        Nearest[i] = Ys[0];
        // Sorted separately from the values, so with tied distances the index and the nearest
        // value may point at different equal-distance entries.
        Array.Sort(DiffsB, Indices);
        Index[i] = Indices[0];
      }

      List<double> Difference = new List<double>();

      for (int i = 0; i < Nearest.Length; i++)
      {
        // Difference is taken against the original x, not the remapped one, so with remapping it
        // includes the shift from the remap.
        double Ai = Math.Abs(Nearest[i] - nX[i]);
        Difference.Add(Ai);
      }
      

      // output results here
      DA.SetDataList(0, Nearest);
      DA.SetDataList(1, Index);
      DA.SetDataList(2, Difference);
      // Outputs the remapped x, or the unchanged x when remapping was off or skipped.
      DA.SetDataList(3, NumbersX);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfRoundNIcon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("cde2120d-71de-46da-b34b-4b2f46bcde57"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary; }
    }
  }
}
