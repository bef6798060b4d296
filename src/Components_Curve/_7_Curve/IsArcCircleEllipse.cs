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
    /// Braravel Is Arc/Circle/Ellipse
    /// </summary>
    public class IsArcCircleEllipse : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the IsArcCircleEllipse class.
        /// </summary>
        public IsArcCircleEllipse()
          : base("Is Arc/Circle/Ellipse", "IsACE",
              "Test if a curve is an arc, circle, or ellipse as defined by Rhino. Curves can be multiple types.",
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
            pManager.AddCurveParameter("Curve", "C", "Curve to test for arc, circle, or ellipse", GH_ParamAccess.item);
            // The default tolerance is very strict, so curves that are close to the shape but not
            // exact usually test false.
            pManager.AddNumberParameter("Tolerance", "t", "Tolerance to determine if a curve is an arc, circle, or ellipse (if omitted RhinoMath zero distance tolerance (1.0e-12) is used)", GH_ParamAccess.item, 1.0e-12);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            pManager.AddBooleanParameter("Arc", "A", "True if curve is an arc", GH_ParamAccess.item);
			pManager.AddBooleanParameter("Circle", "C", "True if curve is a circle", GH_ParamAccess.item);
			pManager.AddBooleanParameter("Ellipse", "E", "True if curve is an ellipse", GH_ParamAccess.item);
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

            // The input default fills iTol when nothing is connected; the value is passed through
            // unchecked.
            double iTol = 0.0;
            DA.GetData(1, ref iTol);

            // set output
            DA.SetData(0, iCrv.IsArc(iTol));
			// The three tests are independent, so a single curve can be true for more than one
			// shape, for example both circle and ellipse.
			DA.SetData(1, iCrv.IsCircle(iTol));
			DA.SetData(2, iCrv.IsEllipse(iTol));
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
                return Properties.Resources.PfACEIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved files to this component by this ID, so it must stay fixed.
            get { return new Guid("f8636d2a-a1db-4665-b21e-73c66c5f1b30"); }
        }
    }
}
