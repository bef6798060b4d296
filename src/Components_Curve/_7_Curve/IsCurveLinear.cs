using System;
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
    /// Braravel Is Curve Linear
    /// </summary>
    public class IsCurveLinear : GH_Component
	{
        /// <summary>
        /// Initializes a new instance of the IsCurveLinear class.
        /// </summary>
        public IsCurveLinear()
          : base("Is Curve Linear", "CrvLinr",
              "Test a curve for linearity.",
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
			pManager.AddCurveParameter("Curve", "C", "Curve to test for linearity", GH_ParamAccess.item);
		}
		
		/// <summary>
		/// Registers all the output parameters for this component.
		/// </summary>
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			// Use the pManager object to register your output parameters.
			// Output parameters do not have default values, but they too must have the correct access type.
			pManager.AddBooleanParameter("Linear", "L", "True if curve is linear", GH_ParamAccess.item);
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
			// IsLinear uses its own default tolerance here, since this component takes no
			// tolerance input.
			DA.GetData(0, ref iCrv);

			// set output
			DA.SetData(0, iCrv.IsLinear());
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
                return Properties.Resources.PfCrvLinrIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved files to this component by this ID, so it must stay fixed.
            get { return new Guid("35c2cac0-8af0-40c5-9df5-6f055ebe33b8"); }
        }
	}
}
