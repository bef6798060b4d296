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
  /// Grasshopper component that turns a number list into running sums and fits them to a domain, so
  /// a repeating wave becomes a steadily rising series with the same step proportions.
  /// </summary>
  public class LinearizeNumbers : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public LinearizeNumbers()
      : base("Linearize Numbers", "LinearNums",
          "Linearize a set of numbers so a repeating wave type number set is remapped to increasing increments between a domain bounds, while maintaining the interval proportions between numbers.",
          "Braravel", "Number")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddNumberParameter("Numbers", "N", "Set of numbers to linearize", GH_ParamAccess.list);
      pManager.AddIntervalParameter("Domain", "I", "The domain bounds to linearize the number set between", GH_ParamAccess.item, new Interval(0.0,1.0));

    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Linearized", "L", "Resulting linearized set of numbers", GH_ParamAccess.list);
      pManager.AddIntervalParameter("Actual", "A", "The actual domain range of the linearized set of numbers before fitting between the domain bounds", GH_ParamAccess.item);
      pManager.AddIntervalParameter("Original", "O", "The original domain range of the set of numbers", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare inputs
      List<double> Numbers = new List<double>();
      Interval Domain = new Interval();

      // assign Inputs to variables
      DA.GetDataList(0, Numbers);
      DA.GetData(1, ref Domain);

      // create output container variables and set correct type
      Interval OriginalRange = new Interval(Numbers.Min(), Numbers.Max());
      // Running sums start from the first number: [1, -1, 2] gives 1, 0, 2.
      double Sum = Numbers[0];
      List<double> Collector = new List<double>();
      Collector.Add(Sum);

      // create code solutions here

      for (int i = 0; i < (Numbers.Count - 1); i++)
      {
        Sum = Sum + Numbers[i + 1];
        Collector.Add(Sum);
      }

      // Actual range is taken before fitting, so it reports the raw running-sum bounds.
      Interval ActualRange = new Interval(Collector.Min(), Collector.Max());

      // When all sums are equal, the remap would divide by zero, so each value is instead clamped
      // to 0..1, ignoring the domain. For example 0.4 stays, 3 becomes 1 and -2 becomes 0.
      if (Collector.Min() == Collector.Max())
      {
        for (int i = 0; i < Collector.Count; i++)
        {
          if (Collector[i] >= 1)
          {
            Collector[i] = 1.0;
          }
          else if (Collector[i] <= 0)
          {
            Collector[i] = 0.0;
          }
          else
          {
            Collector[i] = Collector[i];
          }
        }
      }
      else
      {
        double minX = Collector.Min();
        double maxX = Collector.Max();
        double minY = Domain.T0;
        double maxY = Domain.T1;
        for (int i = 0; i < Collector.Count; i++)
        {
          // Linear fit of the sums to the domain: sums 0..2 into [0, 1] send 1 to 0.5. A reversed
          // domain reverses the order.
          Collector[i] = minY + (Collector[i] - minX) * (maxY - minY) / (maxX - minX);
        }
      }

      // output results here
      DA.SetDataList(0, Collector);
      DA.SetData(1, ActualRange);
      DA.SetData(2, OriginalRange);
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfLinearNumsIcon;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("67e18135-2965-487f-b9b9-9a2659a75596"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quarternary; }
    }
  }
}
