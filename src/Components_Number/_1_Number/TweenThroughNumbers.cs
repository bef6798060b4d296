using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;

namespace Braravel.Components.Components_Number._1_Number
{
    /// <summary>
    /// Blends through a list of numbers by one or more factors; each factor yields one tween,
    /// either by list position or evenly across the value range.
    /// </summary>
    public class TweenThroughNumbers : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughNumbers class.
        /// </summary>
        public TweenThroughNumbers()
          : base("Tween Through Numbers", "TwnThruNums",
              "Tween through a set of numbers.",
              "Braravel", "Number")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Numbers", "N", "Set of numbers to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Number at N start, 1.0 = Number at N end), unless Normalized is False.", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Number at index 0, Index number of last number = Number at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one number to the next number in the list is:" + Environment.NewLine + "Index number of a number = the number at that index, Index number of the next number = the next number in the list, factors between the number index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween number halfway between the number at index 2 and the number at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated between the extremes of the input number set without considering the locations of the input number set", GH_ParamAccess.item, false);
            // With Loopback on, the first number is appended to the end, so the unnormalized
            // factor range grows by one.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Tween", "T", "Resulting tween number", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> Numbers = new List<double>();
            DA.GetDataList(0, Numbers);
            List<double> Factors = new List<double>();
            DA.GetDataList(1, Factors);
            bool Normalized = false;
            DA.GetData(2, ref Normalized);
            bool Equalized = false;
            DA.GetData(3, ref Equalized);
            bool Loopback = false;
            DA.GetData(4, ref Loopback);

            // Nullable so the output list type allows null tweens; when fewer than two numbers
            // arrive, nothing is set and the output stays empty.
            List<double?> TweenList = new List<double?>();

            // Only a count of exactly one is rejected; an empty list passes through, and with no
            // numbers any indexing or Min/Max below would throw.
            if (Numbers.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Tween Through Numbers requires atleast two numbers. Tweens will be null in lists containing only one number.");
            }
            else
            {
                if (Loopback == true)
                {
                    // Closing the loop this way adds one segment, from the last number back to the
                    // first, so Numbers.Count - 1 covers it.
                    Numbers.Add(Numbers[0]);
                }

                double Tween = 0.0;

                if (Normalized == true)
                {
                    //factor input list values are normalized to 0 and 1 by the equation
                    //f = Amin + (F - Xmin)(Amax - Amin)/(Xmax - Xmin)
                    //Amin = 0.0, Amax = (maximum non-zero number index), Xmin = 0.0, Xmax = 1.0
                    double Xmin = 0.0;
                    double Xmax = 1.0;
                    double Amin = 0.0;
                    // Maps a 0..1 factor onto 0..last index; for five numbers, 0.5 becomes 2.0,
                    // the middle entry.
                    double Amax = (double)(Numbers.Count - 1); ;

                    for (int f = 0; f < Factors.Count; f++)
                    {
                        // Factors are rescaled in place, so the Equalized branch below sees
                        // index-space values too.
                        Factors[f] = Amin + ((Factors[f] - Xmin) * (Amax - Amin) / (Xmax - Xmin));
                    }
                }

                if (Equalized == false)
                {
                    //numbers tween through numbers based on their index values, not their actual numeric values.
                    for (int f = 0; f < Factors.Count; f++)
                    {
                        int ninx = 0;
                        double n = 0.0;

                        //down
                        if (Factors[f] <= 0.0)
                        {
                            ninx = 0;
                            n = 0.0;
                        }
                        //up
                        else if (Factors[f] >= Numbers.Count - 1)
                        {
                            // Factors past the end clamp to the last segment at its far end,
                            // giving the last number exactly.
                            ninx = Numbers.Count - 2;
                            n = 1.0;
                        }
                        //middle
                        else
                        {
                            // 2.5 gives segment 2 at fraction 0.5, halfway between Numbers[2] and
                            // Numbers[3].
                            ninx = (int)Math.Floor(Factors[f]);
                            n = Factors[f] % 1;
                        }

                        double m = (Numbers[ninx + 1] - Numbers[ninx]) * n;
                        Tween = Numbers[ninx] + m;

                        TweenList.Add(Tween);
                    }
                }
                else
                {
                    //numbers tween through numbers based on their actual numeric values, so the interval is equal between them along the numbers actual range along the number line, regardless of where they are within that range.
                    //factor input list values are normalized to minimum and maximum numbers by the equation
                    //f = Amin + (F - Xmin)(Amax - Amin)/(Xmax - Xmin)
                    //Amin = Min Number, Amax = Max Number, Xmin = 0.0, Xmax = (maximum non-zero number index)

                    double Xmin = 0.0;
                    // Here the factor in index space is mapped linearly from min to max value,
                    // ignoring order; with numbers {10, 0, 4} a factor of 1.0 gives 5.
                    double Xmax = (double)(Numbers.Count - 1);
                    double Amin = Numbers.Min();
                    double Amax = Numbers.Max();

                    for (int f = 0; f < Factors.Count; f++)
                    {
                        Tween = Amin + ((Factors[f] - Xmin) * (Amax - Amin) / (Xmax - Xmin));

                        // Clamping keeps factors outside 0..last index from extrapolating beyond
                        // the input extremes.
                        if (Tween < Numbers.Min())
                        {
                            Tween = Numbers.Min();
                        }
                        if (Tween > Numbers.Max())
                        {
                            Tween = Numbers.Max();
                        }

                        TweenList.Add(Tween);
                    }

                }

                DA.SetDataList(0, TweenList);
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnThruNumsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("911b678a-7022-4615-8354-d3fa5a8e0248"); }
        }
    }
}
