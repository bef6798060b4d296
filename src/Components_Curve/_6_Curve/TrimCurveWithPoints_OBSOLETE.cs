/*
 * Cuts a curve into pieces, one for each consecutive pair of points or parameters, keeping the
 * part between the two. Points are projected onto the curve with ClosestPoint. If any parameters
 * remain after pairing, they are used as given and the points are ignored. A lone value is paired
 * with the curve start, an odd trailing value is dropped, and each pair is sorted before trimming.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class TrimCurveWithPoints_OBSOLETE : GH_Component
    {
        public TrimCurveWithPoints_OBSOLETE()
            : base("Trim Curve With Points", "TrimCrvPts", "Trim (remove) the parts of a curve outside of every two points (or optionally every two parameters), if points are not on the curve they will be pulled to it.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to trim", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "P", "Points to trim with (even number of points)", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Optional parameters to trim with instead of points (will override points if points are also input)", GH_ParamAccess.list);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Trimmed", "T", "Resulting trimmed curves", GH_ParamAccess.list);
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

            List<Point3d> pts = new List<Point3d>();
            DA.GetDataList(1, pts);

            List<double> pars = new List<double>();
            DA.GetDataList(2, pars);

            //check if points or parameters are input, if points and parameters are input the parameters will be used
            double countC;
            
            // A single point is paired with the curve's start point, so the piece runs from the
            // start to that point.
            if (pts.Count == 1){
            Point3d start = curve.PointAtNormalizedLength(0.0);
            pts.Insert(0, start);
            }

            if (pars.Count == 1)
            {
                // A single parameter is paired with 0.0, whatever the curve's domain is.
                double zero = 0.0;
                pars.Insert(0, zero);
            }

            // A trailing entry with no partner is dropped. Five points give the pairs (0,1) and
            // (2,3), and so two curves.
            if (pts.Count % 2 != 0)
            {
                pts.RemoveAt(pts.Count - 1);
            }

            if (pars.Count % 2 != 0)
            {
                pars.RemoveAt(pars.Count - 1);
            }

            countC = pts.Count;

            // Parameters take precedence over points when any remain. With neither, the loop does
            // not run and the output list is empty.
            if (pars.Count != 0)
            {
                countC = pars.Count;
            }

            List<Curve> closedCrv = new List<Curve>();
            for (int i = 0; i < countC; i = i + 2)
            {
                double ptT1;
                double ptT2;
                if (pars.Count != 0)
                {
                    ptT1 = pars[i];
                    ptT2 = pars[i + 1];
                }
                else
                {
                    curve.ClosestPoint(pts[i], out ptT1);
                    curve.ClosestPoint(pts[i + 1], out ptT2);

                    // On a closed curve a projection landing on the domain end is moved to the
                    // domain start, which is the same point on the seam.
                    if (ptT1 == curve.Domain[1] && curve.IsClosed)
                    {
                        ptT1 = curve.Domain[0];
                    }

                    if (ptT2 == curve.Domain[1] && curve.IsClosed)
                    {
                        ptT2 = curve.Domain[0];
                    }
                }

                // MakeIncreasing lets a pair be given in either order. Trim then keeps the part
                // between the two parameters.
                Interval dom1 = new Interval(ptT1, ptT2);
                dom1.MakeIncreasing();

                Curve closed = curve.Trim(dom1);
                closedCrv.Add(closed);
            }


            DA.SetDataList(0, closedCrv);
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTrimCrvPtsIcon;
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
                return new Guid("92689a03-a722-4ba3-ac18-42bb2d70c77b");
            }
        }
    }
}
