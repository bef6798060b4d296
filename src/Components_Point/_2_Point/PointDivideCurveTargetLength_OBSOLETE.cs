/*
 * Hidden Grasshopper component that places points at equal arc-length spacing chosen to be close
 * to a target length. SolveInstance uses Rhino's DivideByLength only to get a point count, derives
 * two candidate spacings from the curve length, picks one by division type and walks the curve by
 * arc length to place points. Parameters and tangents are then recovered from those points by
 * closest-point projection. The first entry is pinned to the exact curve start, and closed curves
 * can optionally repeat the end point.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Point._2_Point
{
    public class PointDivideCurveTargetLength_OBSOLETE : GH_Component
    {
        public PointDivideCurveTargetLength_OBSOLETE() : base("Point Divide Curve Target Length", "PtDivCrvTarg", "Divide a curve into equal lengths that are as close as possible to a target length.", "Braravel", "Point") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to divide", GH_ParamAccess.item);
            pManager.AddNumberParameter("Target", "T", "Target length of curve divisions", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Division Type", "D", $@"Determines which closest division length is used

0 = Nearest (The closest length to the target length)
1 = Floor (The closest length smaller than or equal to the target length)
2 = Ceiling (The closest length larger than or equal to the target length)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("End Point", "E", "If the curve is closed, include the end point (point that is duplicate with the start point)", GH_ParamAccess.item, false);



        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Division points at equal lengths along the curve", GH_ParamAccess.list);
            pManager.AddVectorParameter("Tangents", "T", "Tangent vectors at division points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Parameter values at division points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Length", "L", "The length value used for the divisions", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gh_crv = null;
            if (!DA.GetData(0, ref gh_crv)) { return; }
            if (!gh_crv.IsValid) { return; }
            Curve crv = null;
            gh_crv.CastTo(out crv);
            DA.GetData(0, ref crv);
            double targetLength = 0;
            DA.GetData(1, ref targetLength);
            int divisionType = 0;
            DA.GetData(2, ref divisionType);
            bool endPoint = false;
            DA.GetData(3, ref endPoint);

            // Out-of-range division types fall back to Nearest with a remark rather than stopping
            // the solve.
            if (divisionType < 0 || divisionType > 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid division type values are 0,1,2. Nearest division type will be used because the current division value is not in this range.");
                divisionType = 0;
            }

            List<Point3d> ptList = new List<Point3d>();
            double param = 0;

            // Only the number of returned parameters is used; the parameter values themselves are
            // not read.
            double[] parameters = crv.DivideByLength(targetLength, true);
            double numPoints = parameters.Length;

            // floorDiv spreads numPoints equal segments over the length and ceilDiv one segment
            // fewer, giving the shorter and the longer candidate spacing; if a 10-unit curve with
            // target 3 gives 4 parameters, floorDiv = 2.5 and ceilDiv ≈ 3.33, deviations 0.5 and
            // 0.33, so Nearest picks ceilDiv.
            double floorDiv = crv.GetLength() / numPoints;
            double ceilDiv = crv.GetLength() / (numPoints - 1);
            double divFloorDiv = Math.Abs(floorDiv - targetLength);
            double divCeilDiv = Math.Abs(ceilDiv - targetLength);

            // True only when ceilDiv equals the target exactly; then the longer spacing is used
            // whatever the division type.
            if (Math.Abs(ceilDiv - targetLength) <= 0)
            {
                for (int i = 0; i < numPoints - 1; i++)
                {
                    Point3d pt = crv.PointAtLength(ceilDiv * i);
                    ptList.Add(pt);
                }
                param = ceilDiv;
            }
            else
            {
                // Floor spacing places numPoints points starting at length 0; with 2.5 spacing
                // that is 0, 2.5, 5 and 7.5.
                if (divisionType == 1 || (divisionType == 0 && divFloorDiv < divCeilDiv))
                {
                    for (int i = 0; i < numPoints; i++)
                    {
                        Point3d pt = crv.PointAtLength(floorDiv * i);
                        ptList.Add(pt);
                    }
                    param = floorDiv;
                }
                // Ceiling spacing places one point fewer; with 3.33 spacing that is 0, 3.33 and
                // 6.67, and the open-curve end added below closes the last segment.
                if (divisionType == 2 || (divisionType == 0 && divFloorDiv > divCeilDiv))
                {
                    for (int i = 0; i < numPoints - 1; i++)
                    {
                        Point3d pt = crv.PointAtLength(ceilDiv * i);
                        ptList.Add(pt);
                    }
                    param = ceilDiv;
                }
            }

            // On a closed curve the end coincides with the start, so it is only appended further
            // down when End Point is set.
            if (!crv.IsClosed)
            {
                ptList.Add(crv.PointAtEnd);
            }



            List<double> parameterList = new List<double>();
            List<Vector3d> tangentList = new List<Vector3d>();
            for (int i = 0; i < ptList.Count; i++)
            {
                double t = 0;
                // Each parameter is found by projecting the placed point back onto the curve, and
                // the tangent is taken at that projected parameter.
                crv.ClosestPoint(ptList[i], out t);
                parameterList.Add(t);
                tangentList.Add(crv.TangentAt(t));
            }

            // On a closed curve the start point also lies at the domain end, so projection could
            // return either; the first entry is overwritten with the exact start point, the domain
            // start and its tangent.
            ptList[0] = crv.PointAtStart;
            parameterList[0] = crv.Domain[0];
            tangentList[0] = crv.TangentAt(crv.Domain[0]);

            // Appends the seam point with the domain end parameter, so the first and last points
            // coincide but carry different parameters.
            if (endPoint && crv.IsClosed)
            {
                ptList.Add(crv.PointAtEnd);
                parameterList.Add(crv.Domain[1]);
                tangentList.Add(crv.TangentAt(crv.Domain[1]));
            }

            DA.SetDataList(0, ptList);
            DA.SetDataList(1, tangentList);
            DA.SetDataList(2, parameterList);
            // Outputs the spacing chosen above, not the target length.
            DA.SetData(3, param);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfPtDivCrvTargIcon;
        /// <summary>
        /// Hidden exposure keeps it off the toolbar, while the fixed ComponentGuid below still lets
        /// saved definitions load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            get { return new Guid("e1b89505-ed21-4042-898b-dbf18243b7da"); }
        }
    }
}
