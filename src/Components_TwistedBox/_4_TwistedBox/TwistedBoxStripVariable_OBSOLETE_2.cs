/*
 * Builds a strip of eight-cornered twisted boxes between two rail curves, where each rail has its
 * own list of division parameters. SolveInstance reads the rails, thickness and both parameter
 * lists, then pads the shorter list so both have the same count. It forms a ruled surface between
 * the rails and offsets it by the thickness to get two offset rails. Consecutive parameter pairs
 * then become one box each: corners 0–3 sit at the earlier parameter and corners 4–7 at the next
 * one, so neighbouring boxes share a face.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using SquishyXMorphs;
using System.Drawing;
using Rhino.Geometry;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;


namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxStripVariable_OBSOLETE_2 : GH_Component
    {
        public TwistedBoxStripVariable_OBSOLETE_2()
            : base("Twisted Box Strip Variable", "TTBoxStripVar",
                   "Create connected twisted boxes along two rail curves from a separate set of domain dividing parameters for each rail curve.",
                   "Braravel", "Twisted Box")
        {

        }

        #region Registration

        /// <summary>
        /// Inputs are read back by position in SolveInstance (0 rail 1, 1 rail 2, 2 thickness, 3
        /// and 4 the two parameter lists, 5 weighted), so reordering them here means changing every
        /// index there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve that the first and fifth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Rail curve that the second and sixth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box strip, offset from the rail curves", GH_ParamAccess.item, 2.0);
            // The default list holds 16 values from 0 to 1 in steps of about 1/15, which gives 15
            // boxes.
            pManager.AddNumberParameter("Parameters T1", "t¹", "Division parameters along rail curve one's {t} domain (0.0 = Rail 1 start, 1.0 = Rail 1 end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the parameters {t} t¹ list", GH_ParamAccess.list, new List<double>() { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1.0 });
            pManager.AddNumberParameter("Parameters T2", "t²", "Division parameters along rail curve two's {t} domain (0.0 = Rail 2 start, 1.0 = Rail 2 end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the parameters {t} t² list", GH_ParamAccess.list, new List<double>() { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1.0 });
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
        /// A missing or invalid rail returns before SetDataList, so the output stays empty for that
        /// solution instead of raising an error.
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

            List<double> rail1T = new List<double>();
            DA.GetDataList(3, rail1T);

            List<double> rail2T = new List<double>();
            DA.GetDataList(4, rail2T);

            bool weighted = false;
            DA.GetData(5, ref weighted);

            List<GH_TwistedBox> tb = new List<GH_TwistedBox>();

            // A single parameter t becomes [0, t], so one box spans from the rail start to t; for
            // example, [0.5] gives one box over the first half of each rail.
            if (rail1T.Count == 1)
            {
                rail1T.Insert(0, 0.0);
            }

            if (rail2T.Count == 1)
            {
                rail2T.Insert(0, 0.0);
            }


            //Variables
            thick = -thick; //Inverse the tickness (To Match Component one)
            int maxTValue = 0;

            var tList = new List<int>();
            tList.Add(rail1T.Count);
            tList.Add(rail2T.Count);

            // Both lists are brought up to the larger count by repeating their last value. For
            // example, 3 values on rail 1 and 5 on rail 2 give rail1T = [a, b, c, c, c]. The last
            // two boxes then have both of their rail-1 corners at c, so they taper to an edge on
            // that side.
            maxTValue = tList.Max();


            //Get Max amount of parameters between both surfaces

            if (maxTValue > rail1T.Count)
            {
                for (int i = Math.Abs(maxTValue - rail1T.Count); i > 0; i -= 1)
                {
                    rail1T.Add(rail1T[rail1T.Count - 1]);
                }
            }

            if (maxTValue > rail2T.Count)
            {
                for (int i = Math.Abs(maxTValue - rail2T.Count); i > 0; i -= 1)
                {
                    rail2T.Add(rail2T[rail2T.Count - 1]);
                }
            }



            //Get curves on the two set planar rail curves
            Brep brepCrv1 = NurbsSurface.CreateRuledSurface(railCrv1, railCrv2).ToBrep();

            // The offset is a single-sided open surface (no solid). Because the thickness was
            // negated above, it moves against the ruled face's normal by the given distance.
            Brep brepCrvOffset1 = Brep.CreateFromOffsetFace(brepCrv1.Faces[0], thick, GH_Component.DocumentTolerance(), false, false);

            Curve[] brepCrvOffset1Edges1 = brepCrvOffset1.DuplicateEdgeCurves();

            // The code relies on edge 2 of the offset face lying opposite rail 2 and edge 0
            // opposite rail 1. Edge 2 runs backward around the face loop, so it is reversed to run
            // the same way as its rail; without that, the parameters would map to the wrong end.
            Curve surfaceRail1 = brepCrvOffset1Edges1[2];
            Curve surfaceRail2 = brepCrvOffset1Edges1[0];
            surfaceRail1.Reverse();

            //Force new domain all together

            Interval tempDomainGH = new Interval(0, 1);

            // Setting every curve to the 0..1 domain lets the weighted branch pass the raw input
            // values straight to PointAt; the arc-length branch does not depend on the domain.
            railCrv1.Domain = tempDomainGH;
            railCrv2.Domain = tempDomainGH;
            surfaceRail1.Domain = tempDomainGH;
            surfaceRail2.Domain = tempDomainGH;




            //Create Twisted Box
            for (int i = 0; i < maxTValue - 1; i += 1)
            {
                // PointAtNormalizedLength treats each value as a fraction of the curve's length,
                // so equal steps give equally long segments on each rail.
                if (weighted == false)
                {
                    GH_TwistedBox tempObj = new GH_TwistedBox();

                    tempObj.Corner(0, railCrv1.PointAtNormalizedLength(rail1T[i]));
                    tempObj.Corner(1, railCrv2.PointAtNormalizedLength(rail2T[i]));
                    // Corner 2 is on the offset of rail 2 and uses rail 2's parameters, and corner
                    // 3 is on the offset of rail 1, so corners 0–3 go rail 1, rail 2, offset 2,
                    // offset 1.
                    tempObj.Corner(2, surfaceRail1.PointAtNormalizedLength(rail2T[i]));
                    tempObj.Corner(3, surfaceRail2.PointAtNormalizedLength(rail1T[i]));

                    tempObj.Corner(4, railCrv1.PointAtNormalizedLength(rail1T[i + 1]));
                    tempObj.Corner(5, railCrv2.PointAtNormalizedLength(rail2T[i + 1]));
                    tempObj.Corner(6, surfaceRail1.PointAtNormalizedLength(rail2T[i + 1]));
                    tempObj.Corner(7, surfaceRail2.PointAtNormalizedLength(rail1T[i + 1]));

                    tb.Add(tempObj);
                }
                else
                {
                    // Here each value is evaluated as a curve parameter on the 0..1 domain, so the
                    // spacing follows the curve's parameterization rather than its length.
                    GH_TwistedBox tempObj = new GH_TwistedBox();

                    tempObj.Corner(0, railCrv1.PointAt(rail1T[i]));
                    tempObj.Corner(1, railCrv2.PointAt(rail2T[i]));
                    tempObj.Corner(2, surfaceRail1.PointAt(rail2T[i]));
                    tempObj.Corner(3, surfaceRail2.PointAt(rail1T[i]));

                    tempObj.Corner(4, railCrv1.PointAt(rail1T[i + 1]));
                    tempObj.Corner(5, railCrv2.PointAt(rail2T[i + 1]));
                    tempObj.Corner(6, surfaceRail1.PointAt(rail2T[i + 1]));
                    tempObj.Corner(7, surfaceRail2.PointAt(rail1T[i + 1]));

                    tb.Add(tempObj);
                }
            }

            // One flat list is output, ordered from the start of the rails to their end.
            DA.SetDataList(0, tb);

        }

        #endregion

        #region Assets

        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfTBoxStripVarIcon; }
        }

        /// <summary>
        /// Hidden keeps the component off the toolbar while it can still be used in documents that
        /// already contain it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Grasshopper uses this id to match saved documents to the component, so changing it stops
        /// existing files from loading it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("29f81864-e68d-4111-b8f2-78b24dc82d83"); }
        }

        #endregion
    }
}
