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
    /// Braravel Is Curve Segmented
    /// </summary>
    public class IsCurveSegmented : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the IsCurveSegmented class.
        /// </summary>
        public IsCurveSegmented()
          : base("Is Curve Segmented", "CrvSegs",
              "Test if a curve has segments, and gets information about the segments such as, amount of segments, length of each segment, and degree of each segment.",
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
            pManager.AddCurveParameter("Curve", "C", "Curve to test for segments, and get segment information of.", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            pManager.AddBooleanParameter("Segments", "S", "True if curve has more than one segment", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Amount", "A", "Amount of segments that make up the curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Lengths", "L", "Length of each segment that makes up the curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Degrees", "D", "Degree of each segment that makes up the curve", GH_ParamAccess.list);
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
			Curve[] crvSplit = iCrv.DuplicateSegments();
			List<Curve> crvSplitList = crvSplit.ToList();
			
			bool segs = false;
            List<double> lengths = new List<double>();
			List<int> degrees = new List<int>();
			int segCount = crvSplitList.Count;
			// A curve with zero or one segment is reported as one segment whose length and degree
			// are those of the whole curve, so the lists are never empty.
			if (segCount <= 1)
			{
				segs = false;
				segCount = 1;
				lengths.Add(iCrv.GetLength());
				degrees.Add(iCrv.Degree);
			}
			
			else
			{
				segs = true;
				// Each entry in the lists matches one segment, in curve order.
				for (int i = 0; i < crvSplitList.Count; i++)
				{
					lengths.Add(crvSplit[i].GetLength());
					degrees.Add(crvSplit[i].Degree);
				}
			}
			
			
            // set output
            DA.SetData(0, segs);
            DA.SetData(1, segCount);
            DA.SetDataList(2, lengths);
            DA.SetDataList(3, degrees);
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
                return Properties.Resources.PfCrvSegsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved files to this component by this ID, so it must stay fixed.
            get { return new Guid("cdd068bd-af38-405f-ac15-886f0b82a376"); }
        }
    }
}
