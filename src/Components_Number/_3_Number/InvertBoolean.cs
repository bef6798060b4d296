/*
 * Flips a boolean and also reports the flipped value as an integer. SolveInstance branches on the
 * input and overwrites the same variable with its opposite. It sets the number to 1 when the
 * result is true and 0 when it is false, then writes both outputs.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;

namespace Braravel.Components.Components_Number._3_Number
{
    public class InvertBoolean: GH_Component
    {
        public InvertBoolean()
            : base("Invert Boolean", "InvBool", "Invert a boolean by making a true boolean false or a false boolean true.", "Braravel", "Number") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Boolean", "B", "Boolean to invert", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Inverted", "I", "Resulting inverted boolean", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number", "N", "Numerical representation of the inverted boolean", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool iBoolean = false;
            DA.GetData(0, ref iBoolean);

            int nBoolNum = 0;
            // An input of true yields false and 0, and an input of false yields true and 1. N
            // therefore always describes the inverted output, not the input.
            if (iBoolean == true)
            {
                iBoolean = false;
                nBoolNum = 0;
            }
            else
            {
                iBoolean = true;
                nBoolNum = 1;
            }

            DA.SetData(0, iBoolean);
            DA.SetData(1, nBoolNum);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfInvBoolIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        public override Guid ComponentGuid
        {
            // Kept fixed so saved definitions keep resolving to this class.
            get { return new Guid("97d34b02-402b-4a49-be6b-13fe853b1991"); }
        }
    }
}
