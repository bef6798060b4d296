/*
 * Makes twisted boxes in strips between neighbouring curves of an ordered rail list, with an
 * option to close the last rail back to the first. The rails are lofted once into a reference
 * surface. For each neighbouring pair of rails, points are sampled at every division parameter.
 * Each point gets the loft normal at its closest surface point, scaled by the thickness.
 * Neighbouring samples on the two rails form the lower face of a box, and the same points moved by
 * their normals form its upper face.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{

    public class TwistedBoxStrips : GH_Component
    {

        public TwistedBoxStrips()
          : base("Twisted Box Strips", "TBoxStrips", "Create connected twisted boxes along a set of rail curves from domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List order matters: boxes are built between rail n and rail n + 1 only.
            pManager.AddCurveParameter("Rails", "R", "Set of rail curves that the twisted boxes flow between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box strips, offset from the rail curves", GH_ParamAccess.item, 2.00);

            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along each rail curves {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.000, 0.066667, 0.133333, 0.200, 0.266667, 0.333333, 0.400, 0.466667, 0.533333, 0.600, 0.666667, 0.733333, 0.800, 0.866667, 0.933333, 1.000 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input rail curves curvatures", GH_ParamAccess.item, false);
            // When true, the first rail is also paired with the last one.
            pManager.AddBooleanParameter("Closed", "C", "Closed strips, if true the last rail curve will connect back to the first rail curve as twisted boxes", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            var param_twistedbox = new Parameter_TwistedBox();
            pManager.AddParameter(param_twistedbox, "Twisted Boxes", "TB", "Resulting strip twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var railCurves = new List<Curve>();
            DA.GetDataList(0, railCurves);

            var thickness = 0.00;
            DA.GetData(1, ref thickness);

            var domainParameters = new List<double>();
            DA.GetDataList(2, domainParameters);
            var weigh = false;
            DA.GetData(3, ref weigh);
            var isClosed = false;
            DA.GetData(4, ref isClosed);



            var twistedBoxList = new List<GH_TwistedBox>();
            // This adds the first rail again at the end, so the pair loop also covers last →
            // first. The closed case needs at least one rail for railCurves[0].
            if (isClosed) { railCurves.Add(railCurves[0]); }
            if (domainParameters.Count == 1) { domainParameters.Insert(0, 0); }

            Brep[] ankleBrep;
            // An open loft uses every rail. In the closed case the appended copy is left out, and
            // the loft's own closed flag joins the last rail to the first.
            if (!isClosed)
            {
                ankleBrep = Brep.CreateFromLoft(railCurves, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
            }
            else
            {
                var nonclosedRailCurves = new List<Curve>();
                for (int i = 0; i < railCurves.Count - 1; i++)
                {
                    nonclosedRailCurves.Add(railCurves[i]);
                }

                ankleBrep = Brep.CreateFromLoft(nonclosedRailCurves, Point3d.Unset, Point3d.Unset, LoftType.Normal, true);
            }
            // The first surface of the first loft result is used only to get normals. Box points
            // still lie on the rails.
            var ankle = ankleBrep[0].Surfaces[0];

            // The number of pairs is rails − 1, plus one when closed. With 3 rails and 16
            // parameters: open gives 2 × 15 = 30 boxes, and closed gives 3 × 15 = 45.
            for (int i = 0; i < railCurves.Count - 1; i++)
            {
                var curve1 = railCurves[i];
                var curve2 = railCurves[i + 1];
                // This sets the domain on the rail objects themselves. In the closed case the
                // first rail shows up twice and gets the same [0, 1] domain both times.
                curve1.Domain = new Interval(0.0, 1.0);
                curve2.Domain = new Interval(0.0, 1.0);

                var recordListPoints3 = new List<Point3d>();
                var recordListPoints4 = new List<Point3d>();

                var recordListVectors3 = new List<Vector3d>();
                var recordListVectors4 = new List<Vector3d>();

                for (int k = 0; k < domainParameters.Count; k++)
                {
                    Point3d pt1 = new Point3d();
                    Point3d pt2 = new Point3d();
                    // Without weighting, t is a fraction of arc length. With weighting, t is
                    // passed as a raw parameter on the [0, 1] domain set above.
                    if (!weigh)
                    {
                        pt1 = curve1.PointAtNormalizedLength(domainParameters[k]);
                        pt2 = curve2.PointAtNormalizedLength(domainParameters[k]);
                    }
                    else
                    {
                        pt1 = curve1.PointAt(domainParameters[k]);
                        pt2 = curve2.PointAt(domainParameters[k]);
                    }


                    double cp1Param = 0.0;
                    double cp2Param = 0.0;
                    // The normal is taken at the loft point closest to each sample and scaled by
                    // the thickness. A thickness of 0 makes the upper corners equal the lower
                    // ones, and a negative thickness puts them on the other side.
                    ankle.ClosestPoint(pt1, out cp1Param, out cp2Param);
                    var normal1 = ankle.NormalAt(cp1Param, cp2Param) * thickness;
                    double cp3Param = 0.0;
                    double cp4Param = 0.0;
                    ankle.ClosestPoint(pt2, out cp3Param, out cp4Param);
                    var normal2 = ankle.NormalAt(cp3Param, cp4Param) * thickness;

                    recordListPoints3.Add(pt1);
                    recordListPoints4.Add(pt2);
                    recordListVectors3.Add(normal1);
                    recordListVectors4.Add(normal2);
                }
                // Corners 0–3 run rail 1 at k, rail 2 at k, rail 2 at k+1, rail 1 at k+1. Corners
                // 4–7 are the same points moved by their normals, so boxes k and k+1 share a face.
                for (int k = 0; k < domainParameters.Count - 1; k++)
                {
                    var t3 = new GH_TwistedBox();
                    t3.Corner(0, recordListPoints3[k]);
                    t3.Corner(1, recordListPoints4[k]);
                    t3.Corner(2, recordListPoints4[k + 1]);
                    t3.Corner(3, recordListPoints3[k + 1]);
                    t3.Corner(4, recordListPoints3[k] + recordListVectors3[k]);
                    t3.Corner(5, recordListPoints4[k] + recordListVectors4[k]);
                    t3.Corner(6, recordListPoints4[k + 1] + recordListVectors4[k + 1]);
                    t3.Corner(7, recordListPoints3[k + 1] + recordListVectors3[k + 1]);

                    twistedBoxList.Add(t3);
                }

            }



            DA.SetDataList(0, twistedBoxList);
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
            // quarternary puts the component in the fourth group of its toolbar panel.
            get { return GH_Exposure.quarternary; }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper finds this component in saved files by this GUID, so changing it breaks
            // those files.
            get { return new Guid("a49e7a97-e0e8-4ee8-90fb-5717116a8a4a"); }
        }
    }
}
