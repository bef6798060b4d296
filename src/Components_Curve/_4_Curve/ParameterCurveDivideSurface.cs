/*
 * Draws isocurves on a surface at normalized parameters. Each V value gives a curve running in the
 * U direction, and each U value gives a curve running in the V direction. The surface domain is
 * first set to 0 to 1 in both directions, so the inputs act as fractions of the surface. Each list
 * is then walked once, and the curves are output in input order, without sorting and with
 * duplicates kept.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace Braravel.Components.Components_Curve._4_Curve
{
    /// <summary>
    /// Represents a Braravel Grasshopper component.
    /// </summary>
    public class ParameterCurveDivideSurface : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterCurveDivideSurface"/> class.
        /// </summary>
        public ParameterCurveDivideSurface()
            : base("Parameter Curve Divide Surface", "ParamCrvDivSrf", "Generate a grid of curves on a surface from domain dividing {u} and {v} parameters, or generate a surface isocurve.", "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Both parameter lists are optional, so either output can stay empty while the other is
        /// filled.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to divide", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain for curves flowing in the surface {v} direction, use one parameter value to make a surface isocurve ({u}0.0 = Surface start, {u}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine 
                + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain for curves flowing in the surface {u} direction, use one parameter value to make a surface isocurve ({v}0.0 = Surface start, {v}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine
                + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }
        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves U", "U", "Resulting division curves on surface flowing in {u} direction", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curves V", "V", "Resulting division curves on surface flowing in {v} direction", GH_ParamAccess.list);
        }
        
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface gSurface = null;
            // With no surface, or an invalid one, the solve stops with no output.
            if (!DA.GetData(0, ref gSurface) || !gSurface.IsValid) return;

            Surface Surface = null;
            gSurface.CastTo(out Surface);

            DA.GetData(0, ref Surface);
            List<double> ParametersU = new List<double>();
            // An unconnected list leaves this empty, and the matching loop below then runs zero
            // times.
            DA.GetDataList(1, ParametersU);

            List<double> ParametersV = new List<double>();
            DA.GetDataList(2, ParametersV);

            // After this both domains are 0 to 1, so ParameterAt returns its argument unchanged: a
            // V input of 0.25 stays 0.25. Values outside 0 to 1 are passed to IsoCurve without
            // clamping.
            Interval UV = new Interval(0, 1);
            Surface.SetDomain(0, UV);
            Surface.SetDomain(1, UV);

            //Create V isocurves along the surface flowing in the U direction.
            List<Curve> UCs = new List<Curve>();

            for (int i = 0; i < ParametersV.Count; i++)
            {
                double rlv = Surface.Domain(1).ParameterAt(ParametersV[i]);
                // Direction 0 holds v fixed and lets u vary, so the isocurve runs in the U
                // direction; this is why V parameters fill the U output.
                Curve round = Surface.IsoCurve(0, rlv);
                UCs.Add(round);
            }

            //Create U isocurves along the surface flowing in the V direction.
            List<Curve> VCs = new List<Curve>();
            for (int i = 0; i < ParametersU.Count; i++)
            {
                double rlv = Surface.Domain(0).ParameterAt(ParametersU[i]);
                // Direction 1 holds u fixed and lets v vary, which gives curves in the V
                // direction.
                Curve round = Surface.IsoCurve(1, rlv);
                VCs.Add(round);
            }
            // Each output list has one curve per value in the parameter list of the other
            // direction.
            DA.SetDataList(0, UCs);
            DA.SetDataList(1, VCs);
        }
        
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfCrvDivSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Places the component in the fourth section of its tab panel.
            get { return GH_Exposure.quarternary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by this id.
            get { return new Guid("85fe1e05-bc1d-4c04-924c-1ce6b1258f7d"); }
        }
    }
}
