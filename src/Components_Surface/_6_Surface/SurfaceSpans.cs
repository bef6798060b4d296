/*
 * Splits a surface into its knot spans and reports data for each span. The span vector for each
 * direction holds the span boundary parameters in order, so n spans give n + 1 values. One double
 * loop pairs every u span with every v span to build the sub-domains, and it trims the surface to
 * each of them to measure that span's approximate size and degree. A second loop pairs every
 * boundary value to build a uv grid. All per-span lists share one order, u outer and v inner, so
 * item i in each list describes the same span.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;


namespace Braravel.Components.Components_Surface._6_Surface
{
    /// <summary>
    /// Gets the surface sub-domain²s for each span in a surface and gets information about the spans such as, sub-domains of each span, amount of spans in each direction, lengths of each span, degrees of each span, isocurve span parameters, and surface parameter coordinates at the span ends.
    /// </summary>
    public class SurfaceSpans : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SurfaceSpans class.
        /// </summary>
        public SurfaceSpans()
            : base("Surface Spans", "Srfpans",
                "Gets the surface sub-domain²s for each span in a surface and gets information about the spans such as, sub-domains of each span, amount of spans in each direction, lengths of each span, degrees of each span, isocurve span parameters, and surface parameter coordinates at the span ends.",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to get span information of", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Outputs 0 to 2 and 5 to 8 are parallel lists holding uA times vA items; outputs 9 to
            // 11 hold boundary values rather than spans, so they have one more entry per
            // direction.
            pManager.AddInterval2DParameter("Sub-Domain²s", "S²", "Surface sub-domain² for each span that makes up the surface" + Environment.NewLine + Environment.NewLine + "To extract each span as a separate surface use these as the Domain(D) input on Grasshopper's Isotrim component.", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Sub-Domain U", "uS", "Domain in {u} direction of each span that makes up the surface", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Sub-Domain V", "vS", "Domain in {v} direction of each span that makes up the surface", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Amount U", "uA", "Amount of spans in the {u} direction that make up the surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Amount V", "vA", "Amount of spans in the {v} direction that make up the surface", GH_ParamAccess.item);
            pManager.AddNumberParameter("Lengths U", "uL", "Approximate length in {u} direction of each span that makes up the surface", GH_ParamAccess.list);
            pManager.AddNumberParameter("Lengths V", "vL", "Approximate length in {v} direction of each span that makes up the surface", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Degrees U", "uD", "Degree in {u} direction of each span that makes up the surface", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Degrees V", "vD", "Degree in {v} direction of each span that makes up the surface", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters U", "u", "Parameter in {u} direction of each span isocurve that makes up the surface", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters V", "v", "Parameter in {v} direction of each span isocurve that makes up the surface", GH_ParamAccess.list);
            pManager.AddPointParameter("Parameters UV", "uv", "Surface parameter coordinates at the span ends" + Environment.NewLine + Environment.NewLine + "To get the point between each span use these as the Point(uv) input on Grasshopper's Evaluate Surface component.", GH_ParamAccess.list);
            // Output 11 holds parameter coordinates packed into points rather than world
            // positions, so its preview is turned off.
            pManager.HideParameter(11);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Missing or invalid input ends the solve with all outputs unset.
            GH_Surface inputSrf = null;
            if (!DA.GetData(0, ref inputSrf) || !inputSrf.IsValid) return;

            Surface srfGeo = null;
            inputSrf.CastTo<Surface>(out srfGeo);
            DA.GetData(0, ref srfGeo);

            List<UVInterval> subDomainsSquared = new List<UVInterval>();
            List<Interval> subDomainsU = new List<Interval>();
            List<Interval> subDomainsV = new List<Interval>();
            List<double> lengthsU = new List<double>();
            List<double> lengthsV = new List<double>();
            List<int> degreesU = new List<int>();
            List<int> degreesV = new List<int>();
            List<Point3d> spanPoints = new List<Point3d>();

            // Each array holds the distinct span boundaries in order. For example, spansU = [0,
            // 0.5, 1] and spansV = [0, 1] describe a surface with two u spans and one v span.
            double[] spansU = srfGeo.GetSpanVector(0);
            double[] spansV = srfGeo.GetSpanVector(1);

            // The loops stop at Length - 1 because span x is bounded by entries x and x + 1. In
            // the example above this yields [0,0.5]x[0,1] and then [0.5,1]x[0,1].
            for (int x = 0; x < spansU.Length - 1; x++)
            {
                for (int y = 0; y < spansV.Length - 1; y++)
                {
                    Interval domainU = new Interval(spansU[x], spansU[x + 1]);
                    Interval domainV = new Interval(spansV[y], spansV[y + 1]);
                    UVInterval subDomSqr = new UVInterval(domainU, domainV);

                    // Trimming to the span's sub-domain gives a surface whose size and degree
                    // describe that span alone.
                    Surface subSrf = srfGeo.Trim(domainU, domainV);
                    double lenU = 0.0;
                    double lenV = 0.0;
                    // GetSurfaceSize returns an approximate width and height, which is why the
                    // length outputs are described as approximate.
                    subSrf.GetSurfaceSize(out lenU, out lenV);

                    subDomainsSquared.Add(subDomSqr);
                    subDomainsU.Add(domainU);
                    subDomainsV.Add(domainV);
                    lengthsU.Add(lenU);
                    lengthsV.Add(lenV);
                    degreesU.Add(subSrf.Degree(0));
                    degreesV.Add(subSrf.Degree(1));
                }
            }

            // Unlike the span loop, this one covers every boundary value, giving a full grid of u
            // by v boundaries; the example yields 3 times 2 = 6 points, each with z = 0 and with v
            // varying fastest.
            for (int u = 0; u < spansU.Length; u++)
            {
                for (int v = 0; v < spansV.Length; v++)
                {
                    Point3d spanPts = new Point3d(spansU[u], spansV[v], 0);
                    spanPoints.Add(spanPts);
                }
            }

            DA.SetDataList(0, subDomainsSquared);
            DA.SetDataList(1, subDomainsU);
            DA.SetDataList(2, subDomainsV);
            // Span counts are one less than the boundary counts, so the example reports 2 and 1.
            DA.SetData(3, spansU.Length - 1);
            DA.SetData(4, spansV.Length - 1);
            DA.SetDataList(5, lengthsU);
            DA.SetDataList(6, lengthsV);
            DA.SetDataList(7, degreesU);
            DA.SetDataList(8, degreesV);
            // The raw boundary arrays are output as the isocurve parameters, including both ends
            // of each domain.
            DA.SetDataList(9, spansU);
            DA.SetDataList(10, spansV);
            DA.SetDataList(11, spanPoints);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfSrfSpansIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("cc1447ca-e567-4c3f-b65b-8e600585d341"); }
        }
    }
}
