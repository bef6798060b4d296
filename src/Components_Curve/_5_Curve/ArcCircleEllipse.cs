/*
 * Grasshopper component that tries to read one curve as an exact arc, circle or ellipse within a
 * tolerance, using RhinoCommon's TryGetArc, TryGetCircle and TryGetEllipse. The integer selector
 * picks which of the three is tried; values outside 0 to 2 fall back to arc with a warning.
 * Tolerances below RhinoMath.ZeroTolerance are raised to it. On success the recognised primitive
 * is output; on failure a warning is shown and the output is left unset.
 */
using System;
using Rhino;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._5_Curve
{
    /// <summary>
    /// ArcCircleEllipse component
    /// </summary>
    public class ArcCircleEllipse : GH_Component
    {
        /// <summary>
        /// ArcCircleEllipse Constructor
        /// </summary>
        public ArcCircleEllipse()
            : base("Arc/Circle/Ellipse", "ACE", "Get the arc, circle, or ellipse representation of a curve.", "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to get arc, circle, or ellipse", GH_ParamAccess.item);
            // Selector defaults to 0, so an unconnected input tries for an arc.
            pManager.AddIntegerParameter("Get Type", "T", "Determines what type of curve to get"
                + Environment.NewLine + Environment.NewLine + "0 = Arc" + Environment.NewLine + "1 = Circle" + Environment.NewLine + "2 = Ellipse", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Tolerance", "t", "Tolerance to get arc, circle, or ellipse (if omitted RhinoMath " +
                "zero distance tolerance (1.0e-12) is used)", GH_ParamAccess.item, RhinoMath.ZeroTolerance);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output is generic because it may hold an Arc, a Circle or an Ellipse, and these
            // are separate types.
            pManager.AddGenericParameter("Arc/Circle/Ellipse", "ACE", "Resulting arc, circle, or ellipse", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Variable
            GH_Curve crv = null;
            int fromType = 0;
            double tol = RhinoMath.ZeroTolerance;

            // Returns with no output when nothing reaches the curve input.
            if (!DA.GetData(0, ref crv)) return;
            if (crv == null || !crv.IsValid) return;
            // Converts the Grasshopper wrapper into a RhinoCommon Curve, which the TryGet methods
            // need.
            crv.CastTo<Curve>(out Curve preCurve);

            DA.GetData(0, ref preCurve);
            DA.GetData(1, ref fromType);
            DA.GetData(2, ref tol);

            // A zero or negative tolerance, for example -1, becomes ZeroTolerance, so recognition
            // is never asked for anything tighter than that value.
            if (tol < RhinoMath.ZeroTolerance)
            {
                tol = RhinoMath.ZeroTolerance;
            }

            // For example, a selector of 5 gives a warning and is treated as 0, so an arc is
            // tried.
            if (fromType < 0 || fromType > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid get type values are 0,1,2. Arc type will be used " +
                    "because the current get value is not in this range.");
                fromType = 0;
            }

            // Placeholder only: the selector is now in 0 to 2, so exactly one branch below
            // overwrites it.
            object obj = new object();

            if (fromType == 0)
            {
                bool found = preCurve.TryGetArc(out Arc arc, tol);
                // Boxing to object lets the three result types share one variable; null marks a
                // failed match for the check below.
                obj = found ? (object)arc : null;
            }

            if (fromType == 1)
            {
                bool found = preCurve.TryGetCircle(out Circle circle, tol);
                obj = found ? (object)circle : null;
            }

            if (fromType == 2)
            {
                bool found = preCurve.TryGetEllipse(out Ellipse ellipse, tol);
                obj = found ? (object)ellipse : null;
            }

            // On null nothing is written to the output, so downstream components receive no value.
            if (obj == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve could not convert to arc, circle, or ellipse. Try adjusting the tolerance");
            }
            else
            DA.SetData(0, obj);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfGetACEIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1faa35b1-b317-4926-8049-5bc39fdde7e6"); }
        }

        /// <summary>
        /// Places the component in the fifth exposure group of its tab.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
    }
}
