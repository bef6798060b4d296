/*
 * Builds a strip of twisted boxes between two rail curves, with one shared list of division
 * parameters applied to both rails. It forms a ruled surface between the rails and offsets it by
 * the negated thickness, then uses two edges of that offset surface as the outer rails. Each
 * consecutive pair of parameters produces one eight-cornered box, and its last four corners equal
 * the first four corners of the next box.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using SquishyXMorphs;
using System.Drawing;
using Rhino.Geometry;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxStrip_OBSOLETE_2 : GH_Component
    {
        public TwistedBoxStrip_OBSOLETE_2()
            : base("Twisted Box Strip", "TBoxStrip",
                   "Create connected twisted boxes along two rail curves from domain dividing parameters.",
                   "Braravel", "Twisted Box")
        {
            
        }

        #region Registration

        /// <summary>
        /// SolveInstance reads these inputs back by index (0 and 1 rails, 2 thickness, 3
        /// parameters, 4 weighted), so reordering them here means changing every index there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve that the first and fifth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Rail curve that the second and sixth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box strip, offset from the rail curves", GH_ParamAccess.item, 2.0);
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

        /// <summary>
        /// If either rail is missing or invalid, the method returns early and produces no output
        /// for this solution.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve curveGHCrv1 = null;
            if (!DA.GetData(0, ref curveGHCrv1)) return;
            if (!curveGHCrv1.IsValid) return;


            Curve railCrv1 = null;
            curveGHCrv1.CastTo(out railCrv1);
            DA.GetData(0, ref railCrv1);

            GH_Curve curveGHCrv2 = null;
            if (!DA.GetData(1, ref curveGHCrv2)) return;
            if (!curveGHCrv2.IsValid) return;


            Curve railCrv2 = null;
            curveGHCrv2.CastTo(out railCrv2);
            DA.GetData(1, ref railCrv2);

            double thick = 0;
            DA.GetData(2, ref thick);

            List<double> ts = new List<double>();
            DA.GetDataList(3, ts);

            bool weighted = false;
            DA.GetData(4, ref weighted);

            List<GH_TwistedBox> tb = new List<GH_TwistedBox>();


            // A lone parameter t is turned into [0, t], giving exactly one box from the start of
            // each rail up to t.
            if (ts.Count == 1)
            {
                ts.Insert(0, 0.0);
            }

            thick = -thick; //Inverse the tickness (To Match Component one)

            //Get curves on the two set planar rail curves
            Brep brepCrv1 = NurbsSurface.CreateRuledSurface(railCrv1, railCrv2).ToBrep();

            // The face is offset on one side only and no solid is made; the negated thickness
            // places the offset against the ruled surface's normal.
            Brep brepCrvOffset1 = Brep.CreateFromOffsetFace(brepCrv1.Faces[0], thick, GH_Component.DocumentTolerance(), false, false);

            Curve[] brepCrvOffset1Edges1 = brepCrvOffset1.DuplicateEdgeCurves();

            // Edge 0 of the offset face is used opposite rail 1 and edge 2 opposite rail 2. Edge 2
            // is reversed because it runs backward around the face boundary; without that, its
            // parameter 0 would sit at the far end.
            Curve surfaceRail1 = brepCrvOffset1Edges1[2];
            Curve surfaceRail2 = brepCrvOffset1Edges1[0];
            surfaceRail1.Reverse();

            //Force new domain all together

            Interval tempDomainGH = new Interval(0, 1);

            // A common 0..1 domain lets the same input value address matching positions on all
            // four curves when PointAt is used.
            railCrv1.Domain = tempDomainGH;
            railCrv2.Domain = tempDomainGH;
            surfaceRail1.Domain = tempDomainGH;
            surfaceRail2.Domain = tempDomainGH;

            


            //Create Twisted Box
            for (int i = 0; i < ts.Count - 1; i += 1)
            {
                // In this branch each value is a fraction of arc length, so 0.5 is the midpoint by
                // length of every rail, whatever the curve's parameterization.
                if (weighted == false)
                {
                    GH_TwistedBox tempObj = new GH_TwistedBox();

                    // Corners 0–3 go rail 1, rail 2, offset of rail 2, offset of rail 1 at ts[i],
                    // and corners 4–7 repeat that order at ts[i + 1].
                    tempObj.Corner(0, railCrv1.PointAtNormalizedLength(ts[i]));
                    tempObj.Corner(1, railCrv2.PointAtNormalizedLength(ts[i]));
                    tempObj.Corner(2, surfaceRail1.PointAtNormalizedLength(ts[i]));
                    tempObj.Corner(3, surfaceRail2.PointAtNormalizedLength(ts[i]));

                    tempObj.Corner(4, railCrv1.PointAtNormalizedLength(ts[i + 1]));
                    tempObj.Corner(5, railCrv2.PointAtNormalizedLength(ts[i + 1]));
                    tempObj.Corner(6, surfaceRail1.PointAtNormalizedLength(ts[i + 1]));
                    tempObj.Corner(7, surfaceRail2.PointAtNormalizedLength(ts[i + 1]));

                    tb.Add(tempObj);
                }
                else
                {
                    GH_TwistedBox tempObj = new GH_TwistedBox();

                    // In this branch values are curve parameters on the forced 0..1 domain, so
                    // point spacing follows how each curve is parameterized.
                    tempObj.Corner(0, railCrv1.PointAt(ts[i]));
                    tempObj.Corner(1, railCrv2.PointAt(ts[i]));
                    tempObj.Corner(2, surfaceRail1.PointAt(ts[i]));
                    tempObj.Corner(3, surfaceRail2.PointAt(ts[i]));

                    tempObj.Corner(4, railCrv1.PointAt(ts[i + 1]));
                    tempObj.Corner(5, railCrv2.PointAt(ts[i + 1]));
                    tempObj.Corner(6, surfaceRail1.PointAt(ts[i + 1]));
                    tempObj.Corner(7, surfaceRail2.PointAt(ts[i + 1]));

                    tb.Add(tempObj);
                }
            }

            DA.SetDataList(0, tb);
        }

        #endregion

        #region Assets

        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfTBoxStripIcon; }
        }

        /// <summary>
        /// Hidden removes the component from the toolbar but keeps it available to documents that
        /// already use it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// This id ties saved Grasshopper documents to this component and must stay fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("7bfd7897-6e94-4644-bc69-7fd24ea184d7"); }
        }

        #endregion
    }
}
