using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._7_Curve
{
    /// <summary>
    /// Braravel Curve Spans
    /// </summary>
    public class CurveSpans : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CurveSpans class.
        /// </summary>
        public CurveSpans()
          : base("Curve Spans", "CrvSpans",
              "Gets the curve sub-domain for each span in a curve and gets information about the spans such as, amount of spans, length of each span, degree of each span, and curve parameters at the span ends.",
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
            pManager.AddCurveParameter("Curve", "C", "Curve to get span information of", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            pManager.AddIntervalParameter("Sub-Domains", "S", "Curve sub-domain for each span that makes up the curve" + Environment.NewLine + Environment.NewLine + "To extract each span as a separate curve use these as the Domain(D) input on Grasshopper's Sub Curve component.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Amount", "A", "Amount of spans that make up the curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Lengths", "L", "Length of each span that makes up the curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Degrees", "D", "Degree of each span that makes up the curve", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Curve parameters at the span ends" + Environment.NewLine + Environment.NewLine + "To get the point between each span use these as the Parameters(t) input on Grasshopper's Evaluate Curve component.", GH_ParamAccess.list);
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
			int spanCount = iCrv.SpanCount;
			// interval domains
			List<Interval> spanDomains = new List<Interval>();
			// SpanCount and SpanDomain come from the curve as given, so a polycurve reports its
			// own spans.
			for (int i = 0; i < spanCount; i++)
			{
				Interval spanInt = iCrv.SpanDomain(i);
				spanDomains.Add(spanInt);
			}
			// set of curve parameters at the span ends
			List<double> paramPoints = new List<double>();
			// The parameter list holds the start of the first span followed by the end of every
			// span, so it has one more entry than there are spans; for example, 3 spans give 4
			// parameters.
			paramPoints.Add(spanDomains[0].T0);
			for (int i = 0; i < spanCount; i++)
			{
				double pPnt = spanDomains[i].T1;
				paramPoints.Add(pPnt);
			}
			// curve split at curve parameters
			Curve[] curveSplits = iCrv.Split(paramPoints);
			// length and degree info from spans
			List<double> lengths = new List<double>();
			List<int> degrees = new List<int>();
			for (int i = 0; i < curveSplits.Length; i++)
			{
				// Lengths and degrees are read from the split pieces, not from the sub-domains.
				lengths.Add(curveSplits[i].GetLength());
				degrees.Add(curveSplits[i].Degree);
			}
			
            // set output
            DA.SetDataList(0, spanDomains);
            DA.SetData(1, spanCount);
            DA.SetDataList(2, lengths);
            DA.SetDataList(3, degrees);
            DA.SetDataList(4, paramPoints);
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
                return Properties.Resources.PfCrvSpansIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved files to this component by this ID, so it must stay fixed.
            get { return new Guid("c03bb392-fe6b-40c8-af4a-f1da2a21dfc7"); }
        }
    }
}
