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
    /// Braravel Curve Degree
    /// </summary>
    public class CurveDegree : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CurveDegree class.
        /// </summary>
        public CurveDegree()
          : base("Curve Degree", "CrvDeg",
              "Get the degree value of a curve.",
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
            pManager.AddCurveParameter("Curve", "C", "Curve to get the degree value of", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            pManager.AddIntegerParameter("Degree", "D", "Degree value of the curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
			// An empty or invalid input ends the solve without setting the output.
			GH_Curve iGhC = null;
			// set input (with if statements to make sure data is correct)
			if (!DA.GetData(0, ref iGhC)) return;
			if (!iGhC.IsValid) return;
			
            Curve iCrv = null;
            // The cast and the second GetData both fill iCrv from input 0; keeping either one
            // alone is enough.
            iGhC.CastTo(out iCrv);
            // The degree is read from the curve as given, not from its NURBS form.
            DA.GetData(0, ref iCrv);

            // set output
            DA.SetData(0, iCrv.Degree);
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure
        {
            // Every component in this group shares the septenary panel row.
            get { return GH_Exposure.septenary; }
        }

        /// <summary>
        /// Gets the icon for this component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfCrvDegIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved files to this component by this ID, so it must stay fixed.
            get { return new Guid("41f43104-c70e-48d0-a336-36da01af23c3"); }
        }
    }
}
