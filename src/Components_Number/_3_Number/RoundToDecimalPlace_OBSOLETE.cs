/*
 * Rounds one number to a number of decimal places using nearest, floor or ceiling rounding, and
 * reports how far the value moved. SolveInstance first validates the round type. It then scales by
 * a power of ten, rounds, and scales back, except where the framework rounding call can take the
 * digit count directly. Hidden from the toolbar, but existing definitions still load it.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;

namespace Braravel.Components.Components_Number._3_Number
{
    public class RoundToDecimalPlace_OBSOLETE : GH_Component
    {
        public RoundToDecimalPlace_OBSOLETE()
            : base("Round To Decimal Place", "RoundD", "Round a number to a decimal place.", "Braravel", "Number") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Number X", "x", "Number to round", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Decimal Place", "d", "Decimal place to round to", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Round Type", "T", "Determines how the number is rounded" + Environment.NewLine + Environment.NewLine + "0 = Nearest" + Environment.NewLine + "1 = Floor" + Environment.NewLine + "2 = Ceiling", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Rounded", "R", "Resulting rounded number from rounding x to the decimal place" + Environment.NewLine + Environment.NewLine + "The decimal places of this number can only be displayed up until the amount set in Grasshopper's formatting options (File>Preferences>Display>Formatting), those settings only change how a number is displayed, they do not change the actual value of the number itself. Additionally, unecessary trailing zeros won't be displayed because of Grasshopper.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Difference", "D", "The difference between the resulting rounded number and the input number x", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double x = 0.0;
            DA.GetData(0, ref x);
            int iD = 0;
            DA.GetData(1, ref iD);
            int iT = 0;
            DA.GetData(2, ref iT);

            // Any type outside 0–2 is replaced by nearest rounding with a warning, so the
            // component still produces a result.
            if (iT < 0 || iT > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid round values are 0,1,2. Nearest rounding will be used because the current round value is not in this range.");
                iT = 0;
            }

            double newX = x;

            if (iT == 0)
            {
                // Math.Round accepts only 0–15 digits and throws otherwise, so other counts,
                // including negative ones, take the scaling path. For example, x = 1234.5 with d =
                // -2 becomes 12.345, rounds to 12, and returns 1200. Midpoints round away from
                // zero, so 2.5 gives 3 and -2.5 gives -3.
                newX = (iD >= 0 && iD <= 15)
                    ? Math.Round(newX, iD, MidpointRounding.AwayFromZero)
                    : Math.Round(newX * Math.Pow(10.0, iD), MidpointRounding.AwayFromZero) / Math.Pow(10.0, iD);
            }
            if (iT == 1)
            {
                // Floor moves toward negative infinity: with d = 1, 2.678 gives 2.6 and -2.61
                // gives -2.7.
                newX = Math.Floor(newX * Math.Pow(10.0, iD)) / Math.Pow(10.0, iD);
            }
            if (iT == 2)
            {
                // Ceiling moves toward positive infinity: with d = 1, 2.61 gives 2.7 and -2.68
                // gives -2.6.
                newX = Math.Ceiling(newX * Math.Pow(10.0, iD)) / Math.Pow(10, iD);
            }

            DA.SetData(0, newX);
            // The difference is unsigned, so rounding up and rounding down by the same amount
            // report the same value.
            DA.SetData(1, Math.Abs(newX - x));
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfRoundDIcon; }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("f637fbf4-7b53-4424-9d03-c3f829a64f2a"); }
        }
    }
}
