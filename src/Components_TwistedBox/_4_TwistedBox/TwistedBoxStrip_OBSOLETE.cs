/*
 * Makes a strip of twisted boxes between two rail curves, one box for each pair of neighbouring
 * division parameters. The two rails are lofted into a surface, and that surface is offset by the
 * thickness. Two edges of the offset surface serve as the rails' offset counterparts. The rails
 * and both offset edges get a unit domain, and all four curves are sampled at t[i] and t[i+1] to
 * make the two ends of each box. Sampling is by arc-length fraction, or by raw curve parameter
 * when Weighted is set.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{

    public class TwistedBoxStrip_OBSOLETE : GH_Component
    {

        public TwistedBoxStrip_OBSOLETE()
          : base("Twisted Box Strip", "TBoxStrip", "Create connected twisted boxes along two rail curves from domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Matches the corner layout below: corners 0 and 4 come from Rail 1, and corners 1 and
            // 5 from Rail 2.
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve that the first and fifth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Rail curve that the second and sixth corners of the twisted boxes are on", GH_ParamAccess.item);

            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box strip, offset from the rail curves", GH_ParamAccess.item, 2.00);

            // Sixteen default values give fifteen boxes, one per neighbouring pair.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along each rail curves {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.000, 0.066667, 0.133333, 0.200, 0.266667, 0.333333, 0.400, 0.466667, 0.533333, 0.600, 0.666667, 0.733333, 0.800, 0.866667, 0.933333, 1.000 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input rail curves curvatures", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            var param_twistedbox = new Parameter_TwistedBox();
            pManager.AddParameter(param_twistedbox, "Twisted Boxes", "TB", "Resulting strip twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve rail1 = null;
            // If a rail is missing or invalid, the solution ends with no output.
            if (!DA.GetData(0, ref rail1) || !rail1.IsValid) return;
            Curve rail1c = null;
            rail1.CastTo(out rail1c);
            DA.GetData(0, ref rail1c);

            GH_Curve rail2 = null;
            if (!DA.GetData(1, ref rail2) || !rail2.IsValid) return;
            Curve rail2c = null;
            rail2.CastTo(out rail2c);
            DA.GetData(1, ref rail2c);

            var thickness = 0.00;
            DA.GetData(2, ref thickness);
            var domainParameters = new List<double>();
            DA.GetDataList(3, domainParameters);
            var weigh = false;
            DA.GetData(4, ref weigh);

            var twistedBoxList = new List<GH_TwistedBox>();


            // One value becomes [0, value], so one box still forms, from the curve start to that
            // parameter.
            if (domainParameters.Count == 1) { domainParameters.Insert(0, 0); }


            var railankle = new List<Curve>() { rail1c, rail2c };
            // The loft surface is only a base for the offset; the box corners on the rails are
            // sampled from the rail curves themselves.
            var railankleBrep = Brep.CreateFromLoft(railankle, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);


            var ankle = railankleBrep[0].Surfaces[0];
            var ankleOffset = ankle.Offset(thickness, GH_Component.DocumentTolerance());

            var preankleBrep = ankleOffset.ToBrep();
            // Edges at index 1 and 3 of the offset surface's brep are sampled as the offset rails,
            // for corners 2/6 and 3/7. Edge 3 is reversed, so parameter 0 on it is taken from its
            // other end.
            var ankleBrep = preankleBrep.DuplicateEdgeCurves();
            var curvePoint1 = ankleBrep[1];
            var curvePoint2 = ankleBrep[3];
            curvePoint2.Reverse();



            // A unit domain means the weighted branch's PointAt receives t directly, with 0 at the
            // start and 1 at the end of each curve.
            var interval = new Interval(0.0, 1.0);
            rail1c.Domain = interval;
            rail2c.Domain = interval;
            curvePoint1.Domain = interval;
            curvePoint2.Domain = interval;



            // Box i spans t[i] to t[i+1]. Neighbouring boxes share their end corners, since both
            // compute the same points at the shared parameter.
            for (int i = 0; i < domainParameters.Count - 1; i++)
            {
                // PointAtNormalizedLength treats t as a fraction of arc length, so 0.5 is halfway
                // along. The weighted branch uses the curve's own parameter spacing.
                if (!weigh)
                {

                    var t = new GH_TwistedBox();

                    t.Corner(0, rail1c.PointAtNormalizedLength(domainParameters[i]));
                    t.Corner(1, rail2c.PointAtNormalizedLength(domainParameters[i]));
                    t.Corner(2, curvePoint1.PointAtNormalizedLength(domainParameters[i]));
                    t.Corner(3, curvePoint2.PointAtNormalizedLength(domainParameters[i]));
                    t.Corner(4, rail1c.PointAtNormalizedLength(domainParameters[i + 1]));
                    t.Corner(5, rail2c.PointAtNormalizedLength(domainParameters[i + 1]));
                    t.Corner(6, curvePoint1.PointAtNormalizedLength(domainParameters[i + 1]));
                    t.Corner(7, curvePoint2.PointAtNormalizedLength(domainParameters[i + 1]));

                    twistedBoxList.Add(t);
                }
                else
                {
                    var t2 = new GH_TwistedBox();

                    t2.Corner(0, rail1c.PointAt(domainParameters[i]));
                    t2.Corner(1, rail2c.PointAt(domainParameters[i]));
                    t2.Corner(2, curvePoint1.PointAt(domainParameters[i]));
                    t2.Corner(3, curvePoint2.PointAt(domainParameters[i]));
                    t2.Corner(4, rail1c.PointAt(domainParameters[i + 1]));
                    t2.Corner(5, rail2c.PointAt(domainParameters[i + 1]));
                    t2.Corner(6, curvePoint1.PointAt(domainParameters[i + 1]));
                    t2.Corner(7, curvePoint2.PointAt(domainParameters[i + 1]));

                    twistedBoxList.Add(t2);
                }

            }


            DA.SetDataList(0, twistedBoxList);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxStripIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper finds this component in saved files by this GUID.
            get { return new Guid("c3af4baf-efa9-4941-94de-c7f3e2fcf76b"); }
        }
    }
}
