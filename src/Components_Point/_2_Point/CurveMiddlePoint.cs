/*
 * Finds a middle point of a curve in one of two ways, chosen by a boolean input. By default the
 * middle is by arc length: the point at half the length, with the parameter there found by
 * converting the normalized length 0.5. When the input is true, the middle is the midpoint of the
 * curve's parameter domain. Either way, the tangent is evaluated at the chosen parameter, and the
 * length is measured from the domain start to that parameter.
 */
using System;
using System.Collections.Generic;

// Grasshopper Libraries
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

// Rhino Libraries
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Point._2_Point
{
    public class CurveMiddlePoint : GH_Component
    {
        #region Constructor
        public CurveMiddlePoint()
            : base("Curve Middle Point", "CrvMidPt", "Get the point at the middle of a curves length or domain.", "Braravel", "Point")
        {
        }
        #endregion

        #region GH_Component Methods
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to get middle point of", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Evaluation Type", "E", "If True, the curves domain middle will be evaluated." + Environment.NewLine + "If False, the curves length middle will be evaluated.", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Middle", "M", "Middle point at the curves length or domain", GH_ParamAccess.item);
            pManager.AddVectorParameter("Tangent", "T", "Tangent vector at the curves length or domain middle point", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter", "t", "Parameter value at the curves length or domain middle point", GH_ParamAccess.item);
            pManager.AddNumberParameter("Length", "L", "Length at the curves length or domain middle point", GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // declare variables
            GH_Curve crv = null;
            Curve Crv = null;
            if (!DA.GetData(0, ref crv)) { return; }
            // With no curve or an invalid one, the method returns before any output is set.
            if (!(crv).IsValid) { return; }

            // collect input
            crv.CastTo<Curve>(out Crv);
            DA.GetData(0, ref Crv);
            bool type = new bool();
            DA.GetData(1, ref type);

            // process script
            Point3d mid = new Point3d();
            Vector3d tang = new Vector3d();
            double t = new double();
            double len = new double();
            if(type == false)
            {
                // get curves length middle t parameter
                mid = Crv.PointAtNormalizedLength(.5);

                // convert t parameter
                List<double> ts = new List<double>() { 0.0, 0.5 };
                // The normalized length 0.5 is converted inside the ascending pair {0.0, 0.5}, and
                // only the second result is used as the parameter t.
                double[] tts = Crv.NormalizedLengthParameters((ts.ToArray()), DocumentTolerance());
                t = tts[1];

                // evaluate curve at converted parameter
                tang = Crv.TangentAt(t);

                // evaluate curve length to parameter
                len = Crv.GetLength(new Interval(Crv.Domain.T0, t));
            }
            else if (type == true)
            {
                // get curves domain middle t parameter
                mid = Crv.PointAt(Crv.Domain.Mid);

                // evaluate curve at parmaeter
                t = Crv.Domain.Mid;
                // Example: a domain of [0,10] gives t = 5. The length to t is then whatever the
                // curve's parameterization gives, which is half the total only if the curve is
                // uniformly parameterized.
                tang = Crv.TangentAt(Crv.Domain.Mid);

                // evaluate curve length to parameter
                len = Crv.GetLength(new Interval(Crv.Domain.T0, t));

            }
            

            // set output
            DA.SetData(0, mid);
            // All four outputs are set on every run that passes the curve checks. Each branch
            // fills all four values.
            DA.SetData(1, tang);
            DA.SetData(2, t);
            DA.SetData(3, len);

        }
        #endregion

        #region GH_Component Properties
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            { return Properties.Resources.PfCrvMidPtIcon; }
        }

        /// <summary>
        /// Gets the exposure of the component.
        /// </summary>
        public override GH_Exposure Exposure
        { get { return GH_Exposure.secondary; } }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("2048be23-e376-491a-aaa1-99b4849d5c33"); }
        }
        #endregion
    }
}
