/*
 * Opens or shortens a curve by trimming it between two points measured in from its ends. For a
 * closed curve, the seam is first moved to the Seam parameter, so the removed gap sits around that
 * point; an open curve simply loses a piece at each end. The length is taken either as arc length
 * or as a fraction of the total length. Zero lengths and lengths of half the curve or more are
 * handled before any trim.
 */
using System;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class OpenCurve : GH_Component
    {
        public OpenCurve() : base("Open Curve", "OpnCrv", "Open a closed curve from its seam, or shorten an open curve from its ends.", "Braravel", "Curve") {}

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to open", GH_ParamAccess.item);
            // The default is the document tolerance read when the inputs are registered.
            pManager.AddNumberParameter("Length", "L", "Length of curve to remove, from each side of the seam for closed curves, from each end for open curves." + System.Environment.NewLine + "(if omitted document tolerance is used)", GH_ParamAccess.item, DocumentTolerance());
            pManager.AddBooleanParameter("Normalized", "N", "If True, the length input is used as normalized length (0.5 = Curve middle)." + System.Environment.NewLine + "If False, the length input is used as actual length (Curve length/2 = Curve middle).", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Seam", "t", "Parameter to adjust the opening location (seam) for a closed curve", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Opened", "O", "Resulting opened curve", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if closed curve was opened, False if curve did not open or already was opened", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve GH_crv = null;
            // Without a valid curve, the solve returns and no outputs are set.
            if (!DA.GetData(0, ref GH_crv)) return;
            if (!GH_crv.IsValid) return;
            Curve crv = null;
            GH_crv.CastTo(out crv);

            DA.GetData(0, ref crv);

            double length = 0.0;
            DA.GetData(1, ref length);

            bool normalized = false;
            DA.GetData(2, ref normalized);

            double seam = 0.0;
            DA.GetData(3, ref seam);

            Curve opened = null;
            bool? closed = new bool?();

            // The domain is saved and reassigned after the seam change, so the seam input and the
            // trim parameters refer to the same interval as the input curve.
            Interval cpy = crv.Domain;
            crv.ChangeClosedCurveSeam(seam);
            crv.Domain = cpy;

            // The sign is ignored: -0.2 behaves like 0.2.
            double lengthvar = Math.Abs(length);

            if (normalized == false)
            {
                // At or beyond half the length, no trim happens: Opened stays null and the Result
                // output is null.
                if (lengthvar >= (crv.GetLength() / 2.0))
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Opening length shouldn't be larger than half the length of the curve.");
                    lengthvar = crv.GetLength() / 2.0;
                    closed = new bool?();
                }
                else if (lengthvar == 0.0)
                {
                    // A zero length returns the curve with its seam moved but not trimmed, and
                    // Result is false.
                    closed = false;
                    opened = crv;
                }
                else
                {
                    // Result reports whether the curve was closed before trimming.
                    if (crv.IsClosed == false)
                    {
                        closed = false;
                    }
                    if (crv.IsClosed == true)
                    {
                        closed = true;
                    }

                    // Example: length 10 on a curve 100 long gives points at 10 and 90, leaving an
                    // 80-long middle piece. On a closed curve this removes 20 centred on the seam.
                    Point3d lengthpoint1 = crv.PointAtLength(lengthvar);
                    Point3d lengthpoint2 = crv.PointAtLength((crv.GetLength() - lengthvar));

                    double parameter1;
                    // ClosestPoint turns the length points back into parameters, and
                    // MakeIncreasing orders them so Trim keeps the span between them.
                    crv.ClosestPoint(lengthpoint1, out parameter1);

                    double parameter2;
                    crv.ClosestPoint(lengthpoint2, out parameter2);

                    Interval crvinterval = new Interval(parameter1, parameter2);
                    crvinterval.MakeIncreasing();
                    opened = crv.Trim(crvinterval);
                }
            }
            else
            {
                // The normalized case mirrors the arc-length one: 0.1 keeps the part from 0.1 to
                // 0.9 of the length, and 0.5 or more gives no trim and null outputs.
                if (lengthvar >= 0.5)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Normalized opening length shouldn't be larger than half the normalized length of the curve.");
                    lengthvar = 0.5;
                    closed = new bool?();
                }
                else if (lengthvar == 0.0)
                {
                    closed = false;
                    opened = crv;
                }
                else
                {
                    if (crv.IsClosed == false)
                    {
                        closed = false;
                    }
                    if (crv.IsClosed == true)
                    {
                        closed = true;
                    }

                    Point3d lengthpoint1 = crv.PointAtNormalizedLength(lengthvar);
                    Point3d lengthpoint2 = crv.PointAtNormalizedLength((1.0 - lengthvar));

                    double parameter1;
                    crv.ClosestPoint(lengthpoint1, out parameter1);

                    double parameter2;
                    crv.ClosestPoint(lengthpoint2, out parameter2);

                    Interval crvinterval = new Interval(parameter1, parameter2);
                    crvinterval.MakeIncreasing();
                    opened = crv.Trim(crvinterval);
                }
            }
            // If no trim was made and the length was not zero, both outputs are null.
            DA.SetData(0, opened);
            DA.SetData(1, closed);
        }

        protected override Bitmap Icon { get { return Properties.Resources.PfOpnCrvIcon; } }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        public override Guid ComponentGuid { get { return new Guid("E18138C4-2CC5-4262-B651-AE44D443D151"); } }
    }
}
