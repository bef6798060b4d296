/*
 * Builds twisted boxes between each adjacent pair in an ordered list of rail curves. A loft
 * through all the rails supplies surface normals. For each pair, both rails are sampled at the
 * parameter list. The normal at each sample, scaled by the thickness, gives its offset corner, and
 * consecutive samples are joined into boxes. N rails and m parameters give (N − 1) × (m − 1) boxes
 * in one flat list, strip by strip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using SquishyXMorphs;
using System.Drawing;
using Rhino.Geometry;


namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxStrips_OBSOLETE : GH_Component
    {
        public TwistedBoxStrips_OBSOLETE()
            : base("Twisted Box Strips", "TBoxStrips",
                   "Create connected twisted boxes along a set of rail curves from domain dividing parameters.",
                   "Braravel", "Twisted Box")
        {

        }

        #region Registration

        /// <summary>
        /// SolveInstance reads these by index: 0 rails, 1 thickness, 2 parameters, 3 weighted.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rails", "R", "Set of rail curves that the twisted boxes flow between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box strips, offset from the rail curves", GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along each rail curves {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1.0 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input rail curves curvatures", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            var param1 = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(param1, "Twisted Boxes", "TB", "Resulting strip twisted boxes", GH_ParamAccess.list);
        }

        #endregion

        #region Solution

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> Rails = new List<Curve>();
            DA.GetDataList(0, Rails);

            double thick = 0;
            DA.GetData(1, ref thick);

            List<double> ts = new List<double>();
            DA.GetDataList(2, ts);

            bool weighted = false;
            DA.GetData(3, ref weighted);

            List<GH_TwistedBox> tb = new List<GH_TwistedBox>();

            // One parameter t expands to [0, t], so each strip gets a single box from the rail
            // start to t.
            if (ts.Count == 1)
            {
                ts.Insert(0, 0.0);
            }

            // A single loft through all the rails gives one surface shared by every strip, and
            // only its first surface is used for normals. Normals therefore change smoothly across
            // rails instead of being computed per pair.
            Brep loftedSurface = Brep.CreateFromLoft(Rails, Point3d.Unset, Point3d.Unset, LoftType.Normal, closed: false)[0];
            Surface surfaceObj = loftedSurface.Surfaces[0];

            Interval domainPara = new Interval(0, 1);

            //For all rail domain indexs using their values
            for (int i = 0; i < Rails.Count - 1; i += 1)
            {
                Curve rail1 = Rails[i];
                Curve rail2 = Rails[i + 1];

                // The rails in the input list are reparameterized in place to 0..1 so the weighted
                // branch can pass the values directly to PointAt.
                rail1.Domain = domainPara;
                rail2.Domain = domainPara;

                var tbStripPtA = new List<Point3d>();
                var tbStripPtB = new List<Point3d>();

                var tbStripVec1 = new List<Vector3d>();
                var tbStripVec2 = new List<Vector3d>();

                for (int j = 0; j < ts.Count; j += 1)
                {
                    Point3d pointA = new Point3d();
                    Point3d pointB = new Point3d();

                    // Unweighted values are fractions of arc length; weighted values are raw curve
                    // parameters, so spacing follows the curve's parameterization.
                    if (weighted == false)
                    {
                        pointA = rail1.PointAtNormalizedLength(ts[j]);
                        pointB = rail2.PointAtNormalizedLength(ts[j]);
                    }
                    else
                    {
                        pointA = rail1.PointAt(ts[j]);
                        pointB = rail2.PointAt(ts[j]);
                    }

                    

                    double parraUPointA = 0.0;
                    double parraVPointA = 0.0;
                    // The rail points lie on the loft, so the closest point is at or near the
                    // sample. Its u,v give the surface normal there, which NormalAt returns with
                    // unit length; scaling by thick makes the offset exactly that distance along
                    // the normal, and the sign of thick picks the side.
                    surfaceObj.ClosestPoint(pointA, out parraUPointA, out parraVPointA);

                    var vector1 = (surfaceObj.NormalAt(parraUPointA, parraVPointA)) * thick;

                    double parraUPointB = 0.0;
                    double parraVPointB = 0.0;
                    surfaceObj.ClosestPoint(pointB, out parraUPointB, out parraVPointB);

                    var vector2 = (surfaceObj.NormalAt(parraUPointB, parraVPointB)) * thick;

                    tbStripPtA.Add(pointA);
                    tbStripPtB.Add(pointB);
                    tbStripVec1.Add(vector1);
                    tbStripVec2.Add(vector2);
                }

                // Sampling finishes before any box is built, so box k can read the points and
                // offset vectors at indices k and k + 1.
                for (int k = 0; k < ts.Count - 1; k += 1)
                {
                    //Create temp TwistedBox
                    var tempObj = new GH_TwistedBox();

                    //Set its points
                    tempObj.Corner(0, tbStripPtA[k]);
                    tempObj.Corner(1, tbStripPtB[k]);
                    // Corner 2 offsets the rail-2 point and corner 3 offsets the rail-1 point,
                    // keeping the same corner order as the two-rail strip components.
                    tempObj.Corner(2, tbStripPtB[k] + tbStripVec2[k]);
                    tempObj.Corner(3, tbStripPtA[k] + tbStripVec1[k]);

                    tempObj.Corner(4, tbStripPtA[k + 1]);
                    tempObj.Corner(5, tbStripPtB[k + 1]);
                    tempObj.Corner(6, tbStripPtB[k + 1] + tbStripVec2[k + 1]);
                    tempObj.Corner(7, tbStripPtA[k + 1] + tbStripVec1[k + 1]);

                    tb.Add(tempObj);
                }
            }

            DA.SetDataList(0, tb);
        }

        #endregion

        #region Assets

        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfTBoxStripsIcon; }
        }

        /// <summary>
        /// Hidden keeps this component off the toolbar while existing documents can still load it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Saved documents find this component by this id, so it must not change.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("3fe92bb5-bf9e-419a-a633-6ddc67080379"); }
        }

        #endregion
    }
}
