/*
 * Builds twisted-box strips between neighbouring rail curves. For every adjacent pair of rails and
 * every adjacent pair of division parameters it makes one box. The box's lower four corners lie on
 * the two rails, and its upper four are those points pushed along the normal of a surface lofted
 * through all rails. The loft is built once and used only to read normals; the points come from
 * the rails themselves. With r rails and n parameters the output holds (r-1)(n-1) boxes; for
 * example, 3 rails with the 16 default values give 30.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxStrips_OBSOLETE_2
    : GH_Component
    {
        public TwistedBoxStrips_OBSOLETE_2()
          : base("Twisted Box Strips", "TBoxStrips",
              "Create connected twisted boxes along a set of rail curves from domain dividing parameters.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rails", "R", "Set of rail curves that the twisted boxes flow between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box strips, offset from the rail curves", GH_ParamAccess.item, 2.0);
            // The default is 16 evenly spaced values from 0 to 1 in steps of 1/15.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along each rail curves {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.000000, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.000000, });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input rail curves curvatures", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting strip twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> rails = new List<Curve>();
            DA.GetDataList(0, rails);
            double thickness = 0;
            DA.GetData(1, ref thickness);
            List<double> tParamsIn = new List<double>();
            DA.GetDataList(2, tParamsIn);
            bool weighted = false;
            DA.GetData(3, ref weighted);
            List<GH_TwistedBox> twBoxes = new List<GH_TwistedBox>();

            // A lone parameter becomes [0, t], giving one box per rail pair from the rail start to
            // t.
            if (tParamsIn.Count == 1)
            {
                tParamsIn.Insert(0, 0.0);
            }

            // The loft runs through all rails in list order and is not closed. Only the first
            // face's surface is kept, and it serves solely as the reference for offset directions.
            Brep[] loftSrf = Brep.CreateFromLoft(rails, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
            Surface loftSrfRes = loftSrf[0].Surfaces[0];
            Interval railInterval = new Interval(0.0, 1.0);

            for (int i = 0; i < rails.Count - 1; i++)
            {
                Curve crvFrom = rails[i];
                Curve crvTo = rails[i + 1];
                // Both rails get a 0..1 domain, so in weighted mode t is a plain parameter on
                // each. This changes the input curves, and inner rails are set twice, once as the
                // "to" rail and once as the "from" rail.
                crvFrom.Domain = railInterval;
                crvTo.Domain = railInterval;

                List<Point3d> crvFromPts = new List<Point3d>();
                List<Point3d> crvToPts = new List<Point3d>();
                List<Vector3d> crvFromVecs = new List<Vector3d>();
                List<Vector3d> crvToVecs = new List<Vector3d>();

                for (int j = 0; j < tParamsIn.Count; j++)
                {
                    Point3d crvFromPt = new Point3d();
                    Point3d crvToPt = new Point3d();

                    // Unweighted reads t as a fraction of arc length on each rail; weighted reads
                    // it as a raw parameter.
                    if (!weighted)
                    {
                        crvFromPt = crvFrom.PointAtNormalizedLength(tParamsIn[j]);
                        crvToPt = crvTo.PointAtNormalizedLength(tParamsIn[j]);
                    }
                    else
                    {
                        crvFromPt = crvFrom.PointAt(tParamsIn[j]);
                        crvToPt = crvTo.PointAt(tParamsIn[j]);
                    }

                    double crvFromU = 0;
                    double crvFromV = 0;
                    // The offset is the loft normal at the surface point closest to the rail
                    // point, scaled by the thickness. Thickness 2 lifts each corner two units
                    // along that normal, and a negative value lifts it to the other side.
                    loftSrfRes.ClosestPoint(crvFromPt, out crvFromU, out crvFromV);
                    Vector3d crvFromVec = loftSrfRes.NormalAt(crvFromU, crvFromV) * thickness;
                    double crvToU = 0;
                    double crvToV = 0;
                    loftSrfRes.ClosestPoint(crvToPt, out crvToU, out crvToV);
                    Vector3d crvToVec = loftSrfRes.NormalAt(crvToU, crvToV) * thickness;

                    crvFromPts.Add(crvFromPt);
                    crvToPts.Add(crvToPt);
                    crvFromVecs.Add(crvFromVec);
                    crvToVecs.Add(crvToVec);
                }

                // Corners 0–3 run from rail, to rail, to rail at the next t, then from rail at the
                // next t. Corners 4–7 repeat that order with each point moved by its own offset
                // vector.
                for (int j = 0; j < tParamsIn.Count - 1; j++)
                {
                    GH_TwistedBox twBox = new GH_TwistedBox();
                    twBox.Corner(0, crvFromPts[j]);
                    twBox.Corner(1, crvToPts[j]);
                    twBox.Corner(2, crvToPts[j + 1]);
                    twBox.Corner(3, crvFromPts[j + 1]);
                    twBox.Corner(4, crvFromPts[j] + crvFromVecs[j]);
                    twBox.Corner(5, crvToPts[j] + crvToVecs[j]);
                    twBox.Corner(6, crvToPts[j + 1] + crvToVecs[j + 1]);
                    twBox.Corner(7, crvFromPts[j + 1] + crvFromVecs[j + 1]);
                    twBoxes.Add(twBox);
                }
            }

            DA.SetDataList(0, twBoxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxStripsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("f5dc53c1-023a-4c59-bf51-a83d6e003987"); }
        }
    }
}
