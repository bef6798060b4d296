/*
 * Builds layers of eight-point twisted boxes filling the space between two surfaces on a grid of
 * u, v and w parameters. SolveInstance reads both surfaces and can rebuild them to a shared
 * control point count and then refit them to a shared degree. It then resets both domains to 0..1,
 * so the same u,v numbers address matching positions on each surface. For each of a box's eight
 * corners it evaluates a grid of points on A and B and interpolates linearly between each A point
 * and its B point at a w value. The eight resulting lists are indexed alike, so entry k of each
 * list gives one corner of box k.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxTwoSurfaces : GH_Component
    {
        public TwistedBoxTwoSurfaces()
            : base("Twisted Box Two Surfaces", "TBox2Srfs",
                "Create a layered array of connected twisted boxes between surfaces from domain dividing parameters.",
                "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            #region register input

            pManager.AddSurfaceParameter("Surface A", "A", "Surface to create twisted box array from", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface B", "B", "Surface to create twisted box array to", GH_ParamAccess.item);
            // With the default five values, each direction splits into four intervals. Together
            // with the default v and w lists this gives 4 × 4 × 2 = 32 boxes.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domains ({u}0.0 = Surface starts, {u}1.0 = Surface ends)" + 
                Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", 
                GH_ParamAccess.list, new List<double>{0.0,0.25,0.5,0.75,1.0});
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domains ({v}0.0 = Surface starts, {v}1.0 = Surface ends)" + 
                Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", 
                GH_ParamAccess.list, new List<double>{0.0,0.25,0.5,0.75,1.0});
            // A w value is a fraction of the straight segment from a point on Surface A to the
            // point with the same u,v on Surface B. It is not a parameter of either surface.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters between surfaces {w} domain ({w}0.0 = Surface A, {w}1.0 = Surface B)" + 
                Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", 
                GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
            // Applied after Point Sample when both inputs are set, so Fit then works on the
            // rebuilt surfaces.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine + 
                "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.", 
                GH_ParamAccess.item, 0);
            // This value is read into the variable perimeter below and becomes the control point
            // count per direction passed to Rebuild.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.", 
                GH_ParamAccess.item, 0);

            #endregion
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            #region register output

            var p0 = new Parameter_TwistedBox();

            // The list is ordered by w layer outermost, then u interval, then v interval.
            pManager.AddParameter(p0, "Twisted Boxes", "TB", "Resulting twisted box array between surfaces", GH_ParamAccess.list);

            #endregion
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region inputs

            GH_Surface gH_sA = null;
            // If either surface is missing or invalid, the method returns before any output is
            // set.
            if (!DA.GetData<GH_Surface>(0, ref gH_sA) || !gH_sA.IsValid)
                return;
            Surface srfA = null;
            gH_sA.CastTo<Surface>(out srfA);
            // srfA is first filled from the goo by CastTo and then read again from input 0 by
            // GetData.
            DA.GetData(0, ref srfA);

            GH_Surface gH_sB = null;
            if (!DA.GetData<GH_Surface>(1, ref gH_sB) || !gH_sB.IsValid)
                return;
            Surface srfB = null;
            gH_sB.CastTo<Surface>(out srfB);
            DA.GetData(1, ref srfB);

            List<double> iu = new List<double>();
            DA.GetDataList(2, iu);

            List<double> iv = new List<double>();
            DA.GetDataList(3, iv);

            List<double> iw = new List<double>();
            DA.GetDataList(4, iw);

            int refit = 0;
            DA.GetData(5, ref refit);

            int perimeter = 0;
            DA.GetData(6, ref perimeter);

            #endregion inputs

            #region outputs

            List<GH_TwistedBox> twBoxs = new List<GH_TwistedBox>();
            
            #endregion

            #region options/checks

            //loop size
            if (iu.Count == 1)
            {
                // A single value is padded with 0.0 in front so there is at least one interval: u
                // = {0.6} becomes {0, 0.6}. The v and w lists below are handled the same way.
                iu.Insert(0, 0.0);
            }

            if (iv.Count == 1)
            {
                iv.Insert(0, 0.0);
            }

            if (iw.Count == 1)
            {
                iw.Insert(0, 0.0);
            }

            //boxes count
            double bx_Count = (iu.Count - 1) * (iv.Count - 1) * (iw.Count - 1);

            //match number of control points
            if (perimeter > 0)
            {
                // Both surfaces keep their own degrees but get the same control point count per
                // direction. This makes their parameter spacing more alike, so matching u,v points
                // line up better. Rebuild can return null, for example when the count is too
                // small for the degree. In that case the previous surface is kept.
                var rebuiltA = srfA.Rebuild(srfA.Degree(0), srfA.Degree(1), perimeter, perimeter);
                if (rebuiltA != null)
                {
                    srfA = rebuiltA;
                }
                // Surface B is rebuilt independently of A. If only one of the two calls returns
                // null, the surfaces no longer share a control point count.
                var rebuiltB = srfB.Rebuild(srfB.Degree(0), srfB.Degree(1), perimeter, perimeter);
                if (rebuiltB != null)
                {
                    srfB = rebuiltB;
                }
            }

            //match surface degree
            if (refit > 0)
            {
                // The refit integer is used as both the u and the v degree, with the document
                // tolerance as the fit tolerance. A null result keeps the current surface.
                var tmpSrf = srfA.Fit(refit, refit, GH_Component.DocumentTolerance());
                if (tmpSrf != null)
                {
                    srfA = tmpSrf;
                }

                var tmpSrf2 = srfB.Fit(refit, refit, GH_Component.DocumentTolerance());
                if (tmpSrf2 != null)
                {
                    srfB = tmpSrf2;
                }
            }

            //domain start and end
            var domStEnd = new Interval(0.0, 1.0);
            // This comes after Rebuild and Fit so that it applies to the surfaces they produced.
            // After it, u,v inputs read as fractions of each surface's domain.
            srfA.SetDomain(0, domStEnd);
            srfA.SetDomain(1, domStEnd);
            srfB.SetDomain(0, domStEnd);
            srfB.SetDomain(1, domStEnd);

            //evaluate surface A
            var evalSrfA00 = new List<Point3d>();
            var evalSrfA01 = new List<Point3d>();
            // Group 0 is the lower-u, lower-v corner of each cell. i runs over u intervals in the
            // outer loop and j over v in the inner loop, so cell (i, j) sits at index i × (v count
            // - 1) + j. With 4 v intervals, cell (1, 2) is at index 6. A matching point is taken
            // at the same u,v on B.
            for (int i = 0; i < iu.Count - 1; i++)
            {
                for (int j = 0; j < iv.Count - 1; j++)
                {
                    var evalSrfA_tmp = srfA.PointAt(iu[i], iv[j]);
                    var evalSrfB_tmp = srfB.PointAt(iu[i], iv[j]);
                    evalSrfA00.Add(evalSrfA_tmp);
                    evalSrfA01.Add(evalSrfB_tmp);
                }
            }

            //evaluate Division W 01
            var evalSrfW01 = new List<Point3d>();
            // Each W list repeats the cell grid once per w layer, with the layer outermost. With
            // 16 cells, entry 22 is layer 1, cell 6. Groups 0 to 3 use iw[i], the lower w value of
            // each layer.
            for (int i = 0; i < iw.Count - 1; i++)
            {
                for (int j = 0; j < evalSrfA00.Count; j++)
                {
                    // For A = (0,0,0), B = (0,0,10) and w = 0.5 the point is (0,0,5).
                    var evalSrfVec_tmp = (evalSrfA01[j] - evalSrfA00[j]) * iw[i];
                    var evalSrfW_tmp = evalSrfA00[j] + evalSrfVec_tmp;
                    evalSrfW01.Add(evalSrfW_tmp);
                }
            }

            //evaluate surface A
            var evalSrfA10 = new List<Point3d>();
            var evalSrfA11 = new List<Point3d>();
            for (int i = 0; i < iu.Count - 1; i++)
            {
                // j starts at 1, shifting v by one, so this group holds each cell's lower-u,
                // upper-v corner.
                for (int j = 1; j < iv.Count; j++)
                {
                    var evalSrfA_tmp = srfA.PointAt(iu[i], iv[j]);
                    var evalSrfB_tmp = srfB.PointAt(iu[i], iv[j]);
                    evalSrfA10.Add(evalSrfA_tmp);
                    evalSrfA11.Add(evalSrfB_tmp);
                }
            }

            //evaluate Division W 11
            var evalSrfW11 = new List<Point3d>();
            for (int i = 0; i < iw.Count - 1; i++)
            {
                for (int j = 0; j < evalSrfA10.Count; j++)
                {
                    var evalSrfVec_tmp = (evalSrfA11[j] - evalSrfA10[j]) * iw[i];
                    var evalSrfW_tmp = evalSrfA10[j] + evalSrfVec_tmp;
                    evalSrfW11.Add(evalSrfW_tmp);
                }
            }

            //evaluate surface A
            var evalSrfA20 = new List<Point3d>();
            var evalSrfA21 = new List<Point3d>();
            // Both u and v are shifted here, giving the upper-u, upper-v corner.
            for (int i = 1; i < iu.Count; i++)
            {
                for (int j = 1; j < iv.Count; j++)
                {
                    var evalSrfA_tmp = srfA.PointAt(iu[i], iv[j]);
                    var evalSrfB_tmp = srfB.PointAt(iu[i], iv[j]);
                    evalSrfA20.Add(evalSrfA_tmp);
                    evalSrfA21.Add(evalSrfB_tmp);
                }
            }

            //evaluate Division W 21
            var evalSrfW21 = new List<Point3d>();
            for (int i = 0; i < iw.Count - 1; i++)
            {
                for (int j = 0; j < evalSrfA20.Count; j++)
                {
                    var evalSrfVec_tmp = (evalSrfA21[j] - evalSrfA20[j]) * iw[i];
                    var evalSrfW_tmp = evalSrfA20[j] + evalSrfVec_tmp;
                    evalSrfW21.Add(evalSrfW_tmp);
                }
            }

            //evaluate surface A
            var evalSrfA30 = new List<Point3d>();
            var evalSrfA31 = new List<Point3d>();
            // Only u is shifted here, giving the upper-u, lower-v corner.
            for (int i = 1; i < iu.Count; i++)
            {
                for (int j = 0; j < iv.Count - 1; j++)
                {
                    var evalSrfA_tmp = srfA.PointAt(iu[i], iv[j]);
                    var evalSrfB_tmp = srfB.PointAt(iu[i], iv[j]);
                    evalSrfA30.Add(evalSrfA_tmp);
                    evalSrfA31.Add(evalSrfB_tmp);
                }
            }

            //evaluate Division W 31
            var evalSrfW31 = new List<Point3d>();
            for (int i = 0; i < iw.Count - 1; i++)
            {
                for (int j = 0; j < evalSrfA30.Count; j++)
                {
                    var evalSrfVec_tmp = (evalSrfA31[j] - evalSrfA30[j]) * iw[i];
                    var evalSrfW_tmp = evalSrfA30[j] + evalSrfVec_tmp;
                    evalSrfW31.Add(evalSrfW_tmp);
                }
            }

            //evaluate surface A
            var evalSrfA40 = new List<Point3d>();
            var evalSrfA41 = new List<Point3d>();
            // Groups 4 to 7 evaluate the same u,v corners as groups 0 to 3, in the same order.
            // Only their W lists differ.
            for (int i = 0; i < iu.Count - 1; i++)
            {
                for (int j = 0; j < iv.Count - 1; j++)
                {
                    var evalSrfA_tmp = srfA.PointAt(iu[i], iv[j]);
                    var evalSrfB_tmp = srfB.PointAt(iu[i], iv[j]);
                    evalSrfA40.Add(evalSrfA_tmp);
                    evalSrfA41.Add(evalSrfB_tmp);
                }
            }

            //evaluate Division W 41
            var evalSrfW41 = new List<Point3d>();
            // Starting at 1 takes iw[i], the upper w value of each layer. The layer count stays w
            // count - 1, so entry k lines up with entry k of the lower-layer lists.
            for (int i = 1; i < iw.Count; i++)
            {
                for (int j = 0; j < evalSrfA40.Count; j++)
                {
                    var evalSrfVec_tmp = (evalSrfA41[j] - evalSrfA40[j]) * iw[i];
                    var evalSrfW_tmp = evalSrfA40[j] + evalSrfVec_tmp;
                    evalSrfW41.Add(evalSrfW_tmp);
                }
            }

            //evaluate surface A
            var evalSrfA50 = new List<Point3d>();
            var evalSrfA51 = new List<Point3d>();
            for (int i = 0; i < iu.Count - 1; i++)
            {
                for (int j = 1; j < iv.Count; j++)
                {
                    var evalSrfA_tmp = srfA.PointAt(iu[i], iv[j]);
                    var evalSrfB_tmp = srfB.PointAt(iu[i], iv[j]);
                    evalSrfA50.Add(evalSrfA_tmp);
                    evalSrfA51.Add(evalSrfB_tmp);
                }
            }

            //evaluate Division W 51
            var evalSrfW51 = new List<Point3d>();
            for (int i = 1; i < iw.Count; i++)
            {
                for (int j = 0; j < evalSrfA50.Count; j++)
                {
                    var evalSrfVec_tmp = (evalSrfA51[j] - evalSrfA50[j]) * iw[i];
                    var evalSrfW_tmp = evalSrfA50[j] + evalSrfVec_tmp;
                    evalSrfW51.Add(evalSrfW_tmp);
                }
            }

            //evaluate surface A
            var evalSrfA60 = new List<Point3d>();
            var evalSrfA61 = new List<Point3d>();
            for (int i = 1; i < iu.Count; i++)
            {
                for (int j = 1; j < iv.Count; j++)
                {
                    var evalSrfA_tmp = srfA.PointAt(iu[i], iv[j]);
                    var evalSrfB_tmp = srfB.PointAt(iu[i], iv[j]);
                    evalSrfA60.Add(evalSrfA_tmp);
                    evalSrfA61.Add(evalSrfB_tmp);
                }
            }

            //evaluate Division W 61
            var evalSrfW61 = new List<Point3d>();
            for (int i = 1; i < iw.Count; i++)
            {
                for (int j = 0; j < evalSrfA60.Count; j++)
                {
                    var evalSrfVec_tmp = (evalSrfA61[j] - evalSrfA60[j]) * iw[i];
                    var evalSrfW_tmp = evalSrfA60[j] + evalSrfVec_tmp;
                    evalSrfW61.Add(evalSrfW_tmp);
                }
            }

            //evaluate surface A
            var evalSrfA70 = new List<Point3d>();
            var evalSrfA71 = new List<Point3d>();
            for (int i = 1; i < iu.Count; i++)
            {
                for (int j = 0; j < iv.Count - 1; j++)
                {
                    var evalSrfA_tmp = srfA.PointAt(iu[i], iv[j]);
                    var evalSrfB_tmp = srfB.PointAt(iu[i], iv[j]);
                    evalSrfA70.Add(evalSrfA_tmp);
                    evalSrfA71.Add(evalSrfB_tmp);
                }
            }

            //evaluate Division W 71
            var evalSrfW71 = new List<Point3d>();
            for (int i = 1; i < iw.Count; i++)
            {
                for (int j = 0; j < evalSrfA70.Count; j++)
                {
                    var evalSrfVec_tmp = (evalSrfA71[j] - evalSrfA70[j]) * iw[i];
                    var evalSrfW_tmp = evalSrfA70[j] + evalSrfVec_tmp;
                    evalSrfW71.Add(evalSrfW_tmp);
                }
            }

            //join points together to create boxes
            for (int i = 0; i < bx_Count; i++)
            {
                // bx_Count equals the length of each W list, (u count - 1) × (v count - 1) × (w
                // count - 1). The lower layer comes first, in the order lower-u/lower-v,
                // upper-u/lower-v, upper-u/upper-v, lower-u/upper-v, followed by the same four
                // corners on the upper layer.
                var pts = new List<Point3d>
                    {
                        evalSrfW01[i],evalSrfW31[i],evalSrfW21[i],evalSrfW11[i],
                        evalSrfW41[i],evalSrfW71[i], evalSrfW61[i],evalSrfW51[i]
                    };

                //new boxes along parameters
                var tBox = new GH_TwistedBox(pts);
                twBoxs.Add(tBox);
            }

            #endregion

            #region outputs

            // This is reached only when both surface inputs were read and valid.
            DA.SetDataList(0, twBoxs);

            #endregion
        }

        protected override Bitmap Icon
        {
            get { return Resources.PfTBoxsBtwnSrfsIcon; }
        }

        public override GH_Exposure Exposure
        {
            // This places the component in the third section of its toolbar panel.
            get { return GH_Exposure.tertiary; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this Guid, so it must stay unchanged.
            get { return new Guid("634205fc-2f23-43c3-97f1-b8aea702a91b"); }
        }
    }
}
