using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace Braravel.Components.Components_Curve._7_Curve
{
    /// <summary>
    /// Braravel Is Curve Kinky
    /// </summary>
    public class IsCurveKinky : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the IsCurveKinky class.
        /// </summary>
        public IsCurveKinky()
          : base("Is Curve Kinky", "CrvKinky",
              "Test if a curve has kinks, and gets information about the kinks such as, amount of kinks and the length along curve where each kink exists.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Use the pManager object to register your input parameters.
            // You can often supply default values when creating parameters.
            // All parameters must have the correct access type. If you want 
            // to import lists or trees of values, modify the ParamAccess flag.
            pManager.AddCurveParameter("Curve", "C", "Curve to test for kinks", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            pManager.AddBooleanParameter("Kinked", "K", "True if curve has kinks", GH_ParamAccess.item);
			pManager.AddIntegerParameter("Amount", "A", "Amount of kinks on the curve", GH_ParamAccess.item);
			pManager.AddNumberParameter("Lengths", "L", "Length along the curve where each kink exists", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // An empty or invalid input ends the solve with no outputs set.
            GH_Curve iGhC = null;
            // set input (with if statements to make sure data is correct)
            if (!DA.GetData(0, ref iGhC)) return;
			if (!iGhC.IsValid) return;
            
            Curve iCrv = null;
            iGhC.CastTo(out iCrv);
            DA.GetData(0, ref iCrv);

            // do work
			List<double> kinkParams = new List<double>();
			kinkParams.Add(iCrv.Domain.Min);
			double tKink;
			while (iCrv.GetNextDiscontinuity(Continuity.G1_continuous, kinkParams[kinkParams.Count - 1], iCrv.Domain.Max, out tKink))
				kinkParams.Add(tKink);
			kinkParams.Add(iCrv.Domain.Max);
			// Pieces are cut at the seam too, so a closed curve's pieces start at its start point.
			Curve[] crvSplit = new Curve[kinkParams.Count - 1];
			for (int i = 0; i < crvSplit.Length; i++)
				crvSplit[i] = iCrv.Trim(kinkParams[i], kinkParams[i + 1]);
			bool kinkFound = false;
			int kinkCount = 0;
			List<double?> kinkLength = new List<double?>();
			
			if (crvSplit.Length <= 1)
			{
				kinkFound = false;
				kinkCount = 0;
				// A single null entry is output so the lengths list still holds an item when the
				// curve has no kinks.
				kinkLength.Add(null);
			}
			
			else if (crvSplit.Length > 1 && iCrv.IsClosed)
			{
				kinkFound = true;
				// On a closed curve the seam counts as a kink, so the last cumulative length
				// equals the full curve length.
				kinkCount = crvSplit.Length;
				
				double sumKnkLen = 0.0;
				for (int i = 0; i < crvSplit.Length; i++)
				{
					sumKnkLen = sumKnkLen + crvSplit[i].GetLength();
					kinkLength.Add(sumKnkLen);
				}
			}
			
			else
			{
				kinkFound = true;
				// An open curve has kinks only at interior segment joins; for example, segments of
				// lengths 2, 3 and 4 give kinks at 2 and 5.
				kinkCount = crvSplit.Length - 1;
				
				double sumKnkLen = 0.0;
				for (int i = 0; i < (crvSplit.Length - 1); i++)
				{
					sumKnkLen = sumKnkLen + crvSplit[i].GetLength();
					kinkLength.Add(sumKnkLen);
				}
			}
			
            // set output
            DA.SetData(0, kinkFound);
            DA.SetData(1, kinkCount);
            DA.SetDataList(2, kinkLength);
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        /// <summary>
        /// Gets the icon for this component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfCrvKinkyIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved files to this component by this ID, so it must stay fixed.
            get { return new Guid("b562c6bf-2ca1-460b-a263-4c2253c1f388"); }
        }
    }
}
