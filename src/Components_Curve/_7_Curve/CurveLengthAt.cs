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
    /// Braravel Curve Length At
    /// </summary>
    public class CurveLengthAt : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CurveLengthAt class.
        /// </summary>
        public CurveLengthAt()
          : base("Curve Length At", "CrvLenAt",
              "Get the length along a curve from its start to a point on the curve (or optionally to a parameter on the curve), if point is not on the curve it will be pulled to it.",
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
            pManager.AddCurveParameter("Curve", "C", "Curve to get length along", GH_ParamAccess.item);
			pManager.AddPointParameter("Point", "P", "Point on curve to get length to", GH_ParamAccess.item);
			pManager.AddNumberParameter("Parameter", "t", "Optional parameter on curve to get length to instead of a point (will override point if a point is also input)", GH_ParamAccess.item);
			pManager.AddBooleanParameter("Normalized", "N", "If true, the length output is normalized (0.0 - 1.0)", GH_ParamAccess.item, false);
			// Point and parameter inputs are both optional; when neither is given the point
			// defaults to the origin and is pulled to the curve.
			pManager[1].Optional = true;
			pManager[2].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
			pManager.AddNumberParameter("Length", "L", "Length along curve from start to the point on curve", GH_ParamAccess.item);
			pManager.AddNumberParameter("Parameter", "t", "Curve parameter at the point on curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // An empty or invalid curve input ends the solve with no outputs set.
            GH_Curve iGhC = null;
            // set input (with if statements to make sure data is correct)
            if (!DA.GetData(0, ref iGhC)) return;
			if (!iGhC.IsValid) return;
            
            Curve iCrv = null;
            iGhC.CastTo(out iCrv);
            DA.GetData(0, ref iCrv);

            Point3d iPt = new Point3d();
            DA.GetData(1, ref iPt);

            double iPar = 0.0;
            // This first read only fills iPar; whether a parameter was actually supplied is tested
            // again below.
            DA.GetData(2, ref iPar);

            bool iNorm = false;
            DA.GetData(3, ref iNorm);

            // do work
            // point to get length to
            double iParam = 0.0;
            // A supplied parameter takes precedence over the point and is used as given, with no
            // clamping to the domain.
            if (DA.GetData(2, ref iPar))
            {
                iParam = iPar;
            }
            else
            {
                iCrv.ClosestPoint(iPt, out iParam);
                // On a closed curve the closest point at the seam can come back as the domain end;
                // it is snapped to the domain start so the length reads 0, not the full length.
                if (iParam == iCrv.Domain[1] && iCrv.IsClosed)
                {
                    iParam = iCrv.Domain[0];
                }
            }
            // length to the point
            Interval pCrvDom = new Interval(iCrv.Domain.Min, iParam);
            // MakeIncreasing flips a reversed interval, so a parameter below Domain.Min measures
            // from that parameter up to the start instead of failing.
            pCrvDom.MakeIncreasing();
            double endCrvLength = 0.0;
            if (!iNorm)
            {
                endCrvLength = iCrv.GetLength(pCrvDom);
            }
            if (iNorm)
            {
                double endCrvLength1 = iCrv.GetLength(pCrvDom);
                double endCrvLength2 = iCrv.GetLength();
                // old range
                double OldMin = 0.0;
                double OldMax = endCrvLength2;
                // new range
                double NewMin = 0.0;
                double NewMax = 1.0;
                // This is a linear remap from [0, total length] to [0, 1]; for example, 2.5 along
                // a 10-long curve gives 0.25. A zero-length curve divides by zero here.
                endCrvLength = (((endCrvLength1 - OldMin) * (NewMax - NewMin)) / (OldMax - OldMin)) + NewMin;
            }
            // set output
            DA.SetData(0, endCrvLength);
            // The parameter output is the one actually used, so it shows the seam snap or the raw
            // override.
            DA.SetData(1, iParam);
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
                return Properties.Resources.PfCrvLenAtIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved files to this component by this ID, so it must stay fixed.
            get { return new Guid("fe502a6c-31bc-4089-821d-05de68d7fe76"); }
        }
    }
}
