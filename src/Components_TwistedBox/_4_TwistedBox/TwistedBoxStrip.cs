/*
 * Builds a Grasshopper component that turns two rail curves into a row of connected twisted boxes.
 * SolveInstance reads the rails, a thickness, one list of division parameters and a weighting
 * flag. It builds a ruled surface between the rails and offsets it by the thickness to get two
 * more rails. Each consecutive pair of parameters then picks points on all four rails to make one
 * eight-corner box, so neighbouring boxes share corners. The four rails must be given a 0..1
 * domain before the loop, because the weighted branch reads the parameters as raw curve
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Grasshopper component with one list output; it has no fields, so every value below is
    /// rebuilt on each SolveInstance call.
    /// </summary>
    public class TwistedBoxStrip : GH_Component
    {
        /// <summary>
        /// The last two arguments place the component under the "Braravel" tab in the "Twisted Box"
        /// panel.
        /// </summary>
        public TwistedBoxStrip()
          : base("Twisted Box Strip", "TBoxStrip", 
              "Create connected twisted boxes along two rail curves from domain dividing parameters.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve that the first and fourth corners of the twisted boxes" +
                                                       " are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Rail curve that the second and third corners of the twisted boxes" +
                                                       " are on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box strip, offset from the rail curves",
                                                GH_ParamAccess.item, 2.0);
            // The default holds 16 values stepped by about 1/15, which the loop turns into 15
            // boxes.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along each rail curves {t} domain" +
                                                             " (0.0 = Curve start, 1.0 = Curve end)" +
                                                             Environment.NewLine +
                                                             Environment.NewLine + "For best results parameters should be" +
                                                             " between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list,
                new List<double> { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333,
                    0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1.0 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input" +
                                                              " rail curves curvatures", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output uses the plugin's own twisted box parameter type, so the list carries
            // GH_TwistedBox items.
            var tbOutput = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(tbOutput, "Twisted Boxes", "TB", "Resulting strip twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Variable Inputs
            GH_Curve GH_rail1 = null;
            // The solve stops and leaves the output empty when no rail is supplied or the rail is
            // invalid; rail 2 below is handled the same way.
            if (!DA.GetData(0, ref GH_rail1)) return;
            if (!GH_rail1.IsValid) return;

            Curve rail1 = null;
            GH_rail1.CastTo(out rail1);
            DA.GetData(0, ref rail1);

            GH_Curve GH_rail2 = null;
            if (!DA.GetData(1, ref GH_rail2)) return;
            if (!GH_rail2.IsValid) return;

            Curve rail2 = null;
            GH_rail2.CastTo(out rail2);
            DA.GetData(1, ref rail2);

            double thickness = 0.0;
            DA.GetData(2, ref thickness);

            var p1 = new List<double>();
            DA.GetDataList(3, p1);

            bool weighted = false;
            DA.GetData(4, ref weighted);

            //Local Variables
            var twistedBoxes = new List<SquishyXMorphs.GH_TwistedBox>();

            #region Check for Single Divisions
            // A lone parameter gets 0.0 put in front so there is one pair to make a box from:
            // {0.5} becomes {0.0, 0.5}, which gives one box over the first half of the rails. With
            // an empty list the loop below runs zero times and an empty list is output.
            if (p1.Count == 1)
            {
                p1.Insert(0, 0.0);
            }
            #endregion

            // CreateFromOffsetFace moves along the face normal, so the default 2.0 becomes -2.0
            // and the offset goes to the opposite side of that normal.
            thickness = -thickness; //correct thickness direction to be internal.

            // A ruled surface joins each point of rail 1 straight to the matching point of rail 2;
            // as a Brep it has a single face, which is the face offset next.
            var srf = NurbsSurface.CreateRuledSurface(rail1, rail2).ToBrep();
            var srfOffset = Brep.CreateFromOffsetFace(srf.Faces[0], thickness, GH_Component.DocumentTolerance(), false, false);
            // The edge order of the offset Brep decides which index holds which rail, so the
            // indices below depend on how the surface above is built.
            var edgeCurves = srfOffset.DuplicateEdgeCurves();

            // Edge 0 is used as the offset of rail 1 and edge 2 as the offset of rail 2. Edge 2 is
            // reversed so its start sits beside the rails' start, letting one parameter value pick
            // matching points on all four curves.
            var insideRail = edgeCurves[2];
            var outsideRail = edgeCurves[0];
            insideRail.Reverse();

            // PointAtNormalizedLength works by arc-length fraction whatever the domain, but
            // PointAt in the weighted branch reads raw parameters, so setting every domain to 0..1
            // lets the same 0..1 inputs work there too.
            var interval = new Interval(0.0, 1.0);
            rail1.Domain = interval;
            rail2.Domain = interval;
            insideRail.Domain = interval;
            outsideRail.Domain = interval;

            // Each consecutive pair of parameters gives one box, so n parameters yield n-1 boxes;
            // box i ends where box i+1 starts, which keeps the strip connected.
            for (int i = 0; i < p1.Count - 1; i++)
            {
                if (!weighted)
                {
                    var tb = new SquishyXMorphs.GH_TwistedBox();
                    // Corners 0 to 3 lie on the base rails: rail 1 then rail 2 at p1[i], then back
                    // along rail 2 and rail 1 at p1[i+1]. Corners 4 to 7 repeat that order on the
                    // offset rails.
                    tb.Corner(0, rail1.PointAtNormalizedLength(p1[i]));
                    tb.Corner(1, rail2.PointAtNormalizedLength(p1[i]));
                    tb.Corner(2, rail2.PointAtNormalizedLength(p1[i + 1]));
                    tb.Corner(3, rail1.PointAtNormalizedLength(p1[i + 1]));
                    tb.Corner(4, outsideRail.PointAtNormalizedLength(p1[i]));
                    tb.Corner(5, insideRail.PointAtNormalizedLength(p1[i]));
                    tb.Corner(6, insideRail.PointAtNormalizedLength(p1[i + 1]));
                    tb.Corner(7, outsideRail.PointAtNormalizedLength(p1[i + 1]));
                    twistedBoxes.Add(tb);
                }
                else
                {
                    // In the weighted branch a value is a curve parameter in the 0..1 domain, so
                    // spacing follows the curve's parameterization rather than its length. For
                    // example, 0.5 need not be the halfway point along the curve.
                    var tb = new SquishyXMorphs.GH_TwistedBox();
                    tb.Corner(0, rail1.PointAt(p1[i]));
                    tb.Corner(1, rail2.PointAt(p1[i]));
                    tb.Corner(2, rail2.PointAt(p1[i + 1]));
                    tb.Corner(3, rail1.PointAt(p1[i + 1]));
                    tb.Corner(4, outsideRail.PointAt(p1[i]));
                    tb.Corner(5, insideRail.PointAt(p1[i]));
                    tb.Corner(6, insideRail.PointAt(p1[i + 1]));
                    tb.Corner(7, outsideRail.PointAt(p1[i + 1]));
                    twistedBoxes.Add(tb);
                }
            }

            DA.SetDataList(0, twistedBoxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfTBoxStripIcon; }
        }

        /// <summary>
        /// Puts the component in the fourth section of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Grasshopper stores this Guid in saved definitions to find the component, so changing it
        /// stops existing files from loading it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("6f0601ef-79d0-4160-9abb-9b42a7f13b68"); }
        }
    }
}
