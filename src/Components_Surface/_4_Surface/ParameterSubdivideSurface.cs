/*
 * Cuts a surface into a grid of sub-surfaces between consecutive {u} and {v} division parameters,
 * given as fractions from 0 to 1. SolveInstance reads the surface and rescales both of its domains
 * to 0 to 1 so the parameters act as fractions. It then trims the surface once for each pair of
 * adjacent {u} values combined with each pair of adjacent {v} values. With n {u} values and m {v}
 * values the output holds (n-1)*(m-1) surfaces, grouped by {u} band with {v} varying fastest.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class ParameterSubdivideSurface : GH_Component
    {

        public ParameterSubdivideSurface()
            : base
            (
                "Parameter Subdivide Surface",
                "ParamSubDivSrf",
                "Generate a grid of subdivision surfaces on a surface from domain dividing {u} and {v} parameters.",
                "Braravel",
                "Surface"
            ) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // With the default lists of 0, 0.25, 0.5, 0.75 and 1.0 in both directions, the output
            // is a 4 by 4 grid of 16 sub-surfaces.
            pManager.AddSurfaceParameter("Surface", "S", "Surface to divide", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain " +
                                        "({u}0.0 = Surface start, {u}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain " +
                                        "({v}0.0 = Surface start, {v}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Subdivided", "S", "Resulting subdivision surfaces", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface gH_Surface = null;
            // Stops with no output when the surface input is missing or not valid.
            if (!DA.GetData(0, ref gH_Surface) || !gH_Surface.IsValid) return;

            Surface sourceSurface = null;
            gH_Surface.CastTo(out sourceSurface);

            DA.GetData(0, ref sourceSurface);
            List<double> parametersU = new List<double>();
            DA.GetDataList(1, parametersU);
            List<double> parametersV = new List<double>();
            DA.GetDataList(2, parametersV);

            // A single parameter p becomes the pair 0.0, p, which gives one band from the start of
            // the domain to p. An empty list stays empty, so no surfaces are produced.
            if (parametersU.Count == 1){ parametersU.Insert(0, 0.0); }
            if (parametersV.Count == 1) { parametersV.Insert(0, 0.0); }

            // Setting both domains to 0 to 1 lets the parameters act as fractions of the surface;
            // for example, on a {u} domain of 0 to 20, the parameter 0.25 now points to what was
            // 5.
            Interval subdDomain = new Interval(0.0, 1.0);
            sourceSurface.SetDomain(0, subdDomain);
            sourceSurface.SetDomain(1, subdDomain);

            List<Surface> subdivisions = new List<Surface>();
            // Each step pairs entry u with entry u + 1, so the parameters are used in the order
            // given, with no sorting and no removal of duplicates. For example, {u} 0, 0.5, 1 with
            // {v} 0, 1 gives the rectangles [0,0.5]x[0,1] and [0.5,1]x[0,1].
            for (int u = 0; u < parametersU.Count - 1; u++)
            {
                for (int v = 0; v < parametersV.Count - 1; v++)
                {
                    Interval domainU = new Interval(parametersU[u], parametersU[u + 1]);
                    Interval domainV = new Interval(parametersV[v], parametersV[v + 1]);

                    // Trim cuts out the part of the surface over the {u} by {v} parameter
                    // rectangle built just above.
                    Surface subSrf = sourceSurface.Trim(domainU, domainV);
                    subdivisions.Add(subSrf);
                }
            }

            DA.SetDataList(0, subdivisions);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfSubDivSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{9FD66DF0-1C55-4D58-BF22-E74441BEEC41}"); }
        }
    }
}
