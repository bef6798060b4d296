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
    /// Braravel Curve Length Between
    /// </summary>
    public class CurveLengthBetween : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CurveLengthBetween class.
        /// </summary>
        public CurveLengthBetween()
          : base("Curve Length Between", "CrvLenBtwn",
              "Get the lengths along a curve between points on the curve (or optionally parameters on the curve), if points are not on the curve they will be pulled to it.",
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
            pManager.AddCurveParameter("Curve", "C", "Curve to get lengths along", GH_ParamAccess.item);
			pManager.AddPointParameter("Points", "P", "Set of points on curve to get lengths between", GH_ParamAccess.list);
			pManager.AddNumberParameter("Parameters", "t", "Optional set of parameters on curve to get lengths between instead of points (will override points if points are also input)", GH_ParamAccess.list);
			pManager.AddBooleanParameter("Normalized", "N", "If true, the lengths output is normalized (0.0 - 1.0)", GH_ParamAccess.item, false);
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
			pManager.AddNumberParameter("Lengths", "L", "Lengths along curve between points on curve", GH_ParamAccess.list);
			pManager.AddNumberParameter("Parameters", "t", "Curve parameters at the points on curve", GH_ParamAccess.list);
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

            List<Point3d> iPts = new List<Point3d>();
            DA.GetDataList(1, iPts);

            List<double> iParams = new List<double>();
            DA.GetDataList(2, iParams);

            bool iNorm = false;
            DA.GetData(3, ref iNorm);

            // do work
			List<double> lengthsBetween = new List<double>();
			List<double> crvParams = new List<double>();
			
			// compute
			double count = iPts.Count;
			// Any nonempty parameter list replaces the points entirely, and its length sets how
			// many entries are processed.
			if (iParams.Count != 0)
			{
				count = iParams.Count;
			}
			
			for (int i = 0; i < count; i++)
			{
				// point to get length to
				double crvParam = 0.0;
				if (iParams.Count != 0)
				{
					crvParam = iParams[i];
				}
				else
				{
					iCrv.ClosestPoint(iPts[i], out crvParam);
					// A point at the seam of a closed curve is moved to the domain start, so it
					// counts as length 0 and not the full length.
					if (crvParam == iCrv.Domain[1] && iCrv.IsClosed)
					{
						crvParam = iCrv.Domain[0];
					}
				}
				// Parameters are kept in input order and are not sorted, so the lengths follow the
				// order in which they were given.
				crvParams.Add(crvParam);
			}
			
			// N parameters give N-1 lengths, one for each consecutive pair; fewer than two inputs
			// give an empty length list.
			for (int i = 0; i < count - 1.0; i++)
			{
				double na = crvParams[i];
				double nb = crvParams[i+1];
				
				Interval domainA = new Interval(iCrv.Domain.Min, na);
				Interval domainB = new Interval(iCrv.Domain.Min, nb);
				// Each length is measured from the curve start, and the pair difference gives the
				// span; MakeIncreasing keeps a parameter below Min usable.
				domainA.MakeIncreasing();
				domainB.MakeIncreasing();
				
				// length to the point
				if (!iNorm)
				{
					double lA = iCrv.GetLength(domainA);
					double lB = iCrv.GetLength(domainB);
					// Abs makes each length non-negative even when the pair runs backward along
					// the curve; for example, lengths of 7 then 3 from the start give 4.
					double l = Math.Abs(lB - lA);
					lengthsBetween.Add(l);
				}
				if (iNorm)
				{
					double lengthA = iCrv.GetLength(domainA);
					double lengthB = iCrv.GetLength(domainB);
					double crvLength = iCrv.GetLength();
					// old range
					double OldMin = 0.0;
					double OldMax = crvLength;
					// new range
					double NewMin = 0.0;
					double NewMax = 1.0;
					// Both ends are divided by the total length, so the result is the fraction of
					// the curve between them; for example, 3 and 7 on a 10-long curve give 0.4.
					double normA = ((lengthA - OldMin) * (NewMax - NewMin)) / (OldMax - OldMin) + NewMin;
					double normB = ((lengthB - OldMin) * (NewMax - NewMin)) / (OldMax - OldMin) + NewMin;
					double l = Math.Abs(normB - normA);
					lengthsBetween.Add(l);
				}
			}
			
            // set output
            DA.SetDataList(0, lengthsBetween);
            DA.SetDataList(1, crvParams);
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
                return Properties.Resources.PfCrvLenBtwnIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved files to this component by this ID, so it must stay fixed.
            get { return new Guid("0f1b9b0c-4a67-47b2-8fad-6a06d70f7699"); }
        }
    }
}
