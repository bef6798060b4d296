/*
 * Opens a closed curve at a chosen seam, or shortens an open curve, by cutting the same amount off
 * both ends. SolveInstance moves the seam to the Seam parameter and restores the domain. It then
 * finds the points lying the opening length in from the start and from the end, measured either as
 * real length or as a fraction of the total. ClosestPoint converts these to parameters, and the
 * curve is trimmed to the part between them. A length of half the curve or more gives an error and
 * no curve; a length of 0 returns the curve unchanged.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class OpenCurve_OBSOLETE : GH_Component
    {
        public OpenCurve_OBSOLETE()
            : base("Open Curve", "OpnCrv", "Open a closed curve from its seam, or shorten an open curve from its ends.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to open", GH_ParamAccess.item);
            // The default length is the document tolerance, so the curve is opened by a tiny gap
            // when no length is supplied.
            pManager.AddNumberParameter("Length", "L", "Length of curve to remove, from each side of the seam for closed curves, from each end for open curves." + Environment.NewLine + "(if omitted document tolerance is used)", GH_ParamAccess.item, GH_Component.DocumentTolerance());
            pManager.AddBooleanParameter("Normalized", "N", "If True, the length input is used as normalized length (0.5 = Curve middle)." + Environment.NewLine + "If False, the length input is used as actual length (Curve length/2 = Curve middle).", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Seam", "t", "Parameter to adjust the opening location (seam) for a closed curve", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Opened", "O", "Resulting opened curve", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if closed curve was opened, False if curve did not open or already was opened", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Get input 
            GH_Curve ghcurve = null;
            if (!DA.GetData(0, ref ghcurve) || !ghcurve.IsValid)
                return;

            Curve curve = null;
            ghcurve.CastTo(out curve);

            DA.GetData(0, ref curve);

            double length = 0.0;
            DA.GetData(1, ref length);

            bool normLen = false;
            DA.GetData(2, ref normLen);

            double seam = 0.0;
            DA.GetData(3, ref seam);

            // Define output
            Curve open = null;

            // Nullable so that the Result output is empty when the length is rejected.
            bool? result = null;

            // shift starting point of curve by parameter given
            Interval dom = curve.Domain;
            // Restoring the saved domain keeps the Seam value and the trim parameters in the
            // curve's input range.
            curve.ChangeClosedCurveSeam(seam);
            curve.Domain = dom;

            // check absolute value of the length 
            double openLen = Math.Abs(length);

            if (!normLen)
            {
                // check if curve is too short to open
                if (openLen >= (curve.GetLength() / 2.0))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Opening length is larger than half the length of the curve.");

                    openLen = curve.GetLength() / 2.0;
                    result = null;
                }
                else if (openLen == 0)
                {

                    // A zero length passes the curve through unchanged with a false result.
                    result = false;
                    open = curve;
                }
                else
                {
                    // Result is true only for a closed curve. An open curve is still shortened but
                    // reports false.
                    if (!curve.IsClosed) { result = false; }
                    if (curve.IsClosed) { result = true; }
                    // find the points that are the opening length away from the start and from the end, then trim the curve between them
                    Point3d pt0 = curve.PointAtLength(openLen);
                    // Example: on a curve 10 long with length 2, pt0 lies 2 from the start and pt1
                    // lies 8 from the start. The kept part spans 2 to 8, which removes 2 on each
                    // side of the seam.
                    Point3d pt1 = curve.PointAtLength(curve.GetLength() - openLen);

                    double param0;
                    curve.ClosestPoint(pt0, out param0);

                    double param1;
                    curve.ClosestPoint(pt1, out param1);

                    // MakeIncreasing sorts the interval, so the trim keeps the middle section
                    // whichever parameter is smaller.
                    Interval normOpenDom = new Interval(param0, param1);

                    normOpenDom.MakeIncreasing();
                    open = curve.Trim(normOpenDom);
                }
            }
            else
            {
                // check if curve is too short to open
                if (openLen >= 0.5)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Normalized opening length is larger than half the normalized length of the curve.");

                    openLen = 0.5;
                    result = null;
                }
                else if (openLen == 0)
                {

                    result = false;
                    open = curve;
                }
                else
                {

                    if (!curve.IsClosed) { result = false; }
                    if (curve.IsClosed) { result = true; }
                    // find the points that are the opening length away from the start and from the end, then trim the curve between them
                    Point3d pt0 = curve.PointAtNormalizedLength(openLen);
                    Point3d pt1 = curve.PointAtNormalizedLength(1 - openLen);

                    double param0;
                    curve.ClosestPoint(pt0, out param0);

                    double param1;
                    curve.ClosestPoint(pt1, out param1);

                    Interval normOpenDom = new Interval(param0, param1);

                    normOpenDom.MakeIncreasing();
                    open = curve.Trim(normOpenDom);
                }
            }

            DA.SetData(0, open);
            DA.SetData(1, result);
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfOpnCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("72f5bf67-50e8-45b9-b6f5-112c45973f6e");
            }
        }
    }
}
