/*
 * Builds a hidden Grasshopper component that makes a strip of twisted boxes from two rail curves,
 * with one division list per rail, much like TwistedBoxStripVariable. It reads the rails, a
 * thickness, both parameter lists and a weighting flag, pads the shorter list, and makes one
 * eight-corner box per index step. It builds the offset rails differently: it lofts the two rails
 * and offsets the lofted surface by the thickness as given, without flipping its sign. Its corner
 * order also differs: corners 0 to 3 form the cross-section at p[i] and corners 4 to 7 the
 * cross-section at p[i+1].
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
    /// Grasshopper component with one list output and no fields; its Guid lets saved definitions
    /// that hold it keep loading.
    /// </summary>
    public class TwistedBoxStripVariable_OBSOLETE : GH_Component
    {
        /// <summary>
        /// The name and nickname are the same as those of TwistedBoxStripVariable; only the Guid
        /// tells them apart.
        /// </summary>
        public TwistedBoxStripVariable_OBSOLETE()
          : base("Twisted Box Strip Variable", "TTBoxStripVar",
              "Create connected twisted boxes along two rail curves from a separate set of domain dividing parameters" +
              " for each rail curve.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The "first and fifth corners" here are corners 0 and 4 in the loop below, which fits
            // this component's cross-section corner order.
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve that the first and fifth corners of the twisted boxes" +
                                                       " are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Rail curve that the second and sixth corners of the twisted boxes" +
                                                       " are on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box strip, offset from the rail curves",
                                                GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("Parameters T1", "t¹", "Division parameters along rail curve one's {t} domain" +
                                                             " (0.0 = Rail 1 start, 1.0 = Rail 1 end)" +
                                                             Environment.NewLine +
                                                             Environment.NewLine + "For best results parameters should be" +
                                                             " between 0 and 1, in numerical order, non duplicate, and" +
                                                             " have the same amount of parameters as" +
                                                             " the parameters {t} t¹ list",
                GH_ParamAccess.list,
                new List<double> { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333,
                    0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1.0 });
            pManager.AddNumberParameter("Parameters T2", "t²", "Division parameters along rail curve two's {t} domain" +
                                                             " (0.0 = Rail 2 start, 1.0 = Rail 2 end)" +
                                                             Environment.NewLine +
                                                             Environment.NewLine + "For best results parameters should be" +
                                                             " between 0 and 1, in numerical order, non duplicate, and" +
                                                             " have the same amount of parameters as" +
                                                             " the parameters {t} t² list",
                GH_ParamAccess.list,
                new List<double> { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333,
                    0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1.0 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input" +
                                                              " rail curves curvatures", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            var tbOutput = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(tbOutput, "Twisted Boxes", "TB", "Resulting strip twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Variable Inputs
            GH_Curve GH_rail1 = null;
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

            var p2 = new List<double>();
            DA.GetDataList(4, p2);

            bool weighted = false;
            DA.GetData(5, ref weighted);

            //Local Variables
            var twistedBoxes = new List<SquishyXMorphs.GH_TwistedBox>();

            #region Check for Single Divisions
            // A single value gets 0.0 put in front, so {0.5} becomes {0.0, 0.5} and one box is
            // made.
            if (p1.Count == 1)
            {
                p1.Insert(0, 0.0);
            }

            if (p2.Count == 1)
            {
                p2.Insert(0, 0.0);
            }
            #endregion

            int maxNumberOfDivisions = 0;
            // This is the longer list's count, and one fewer than it is the number of boxes
            // produced.
            maxNumberOfDivisions = (new List<int>() { p1.Count, p2.Count }).Max();

            // The shorter list is padded with copies of its last value. For example, {0, 0.5, 1}
            // against a five-value list becomes {0, 0.5, 1, 1, 1}, and the last two boxes collapse
            // to zero length on that rail's side.
            if (maxNumberOfDivisions > p1.Count) //if the max number of divisions is larger than the number of parameters in this list
            {
                for (int j = 0, n = Math.Abs(maxNumberOfDivisions - p1.Count); j < n; j++)
                {
                    p1.Add(p1[p1.Count - 1]);
                }
            }

            // Only one of the two padding blocks can run, since the longer list already has
            // maxNumberOfDivisions entries.
            if (maxNumberOfDivisions > p2.Count) //if the max number of divisions is larger than the number of parameters in this list
            {
                for (int j = 0, n = Math.Abs(maxNumberOfDivisions - p2.Count); j < n; j++)
                {
                    p2.Add(p2[p2.Count - 1]);
                }
            }

            // The rails are gathered into a list because the loft takes a sequence of section
            // curves.
            var rail = new List<Curve>() { rail1, rail2 };

            // This is a normal, open loft through the two rails; the first surface of the first
            // resulting Brep is the one offset.
            var srf = Brep.CreateFromLoft(rail, Point3d.Unset, Point3d.Unset, LoftType.Normal, false)[0].Surfaces[0];
            // Surface.Offset moves along the surface normal by the thickness unchanged, so the
            // side the offset lands on follows the loft's normal direction.
            var srfOffset = srf.Offset(thickness, GH_Component.DocumentTolerance());
            var extrudeBrep = srfOffset.ToBrep();
            // The edge order of this Brep decides which index holds which offset rail.
            var edgeCurves = extrudeBrep.DuplicateEdgeCurves();

            // Edge 1 is sampled with rail 2's parameters and edge 3 with rail 1's; edge 3 is
            // reversed so its start lines up with the rails' start.
            var insideRail = edgeCurves[1];
            var outsideRail = edgeCurves[3]; outsideRail.Reverse();

            // A 0..1 domain lets PointAt in the weighted branch take the same inputs as
            // PointAtNormalizedLength.
            var interval = new Interval(0.0, 1.0);
            rail1.Domain = interval;
            rail2.Domain = interval;
            insideRail.Domain = interval;
            outsideRail.Domain = interval;

            // Box i spans from index i to index i+1 in both lists, so consecutive boxes share
            // their end and start cross-sections.
            for (int i = 0; i < maxNumberOfDivisions - 1; i++)
            {
                if (!weighted)
                {
                    var tb = new SquishyXMorphs.GH_TwistedBox();
                    // At p[i] the corners go across the strip in this order: rail 1, rail 2, the
                    // offset beside rail 2, then the offset beside rail 1 (corners 0 to 3). The
                    // same order is repeated at p[i+1] for corners 4 to 7.
                    tb.Corner(0, rail1.PointAtNormalizedLength(p1[i]));
                    tb.Corner(1, rail2.PointAtNormalizedLength(p2[i]));
                    tb.Corner(2, insideRail.PointAtNormalizedLength(p2[i]));
                    tb.Corner(3, outsideRail.PointAtNormalizedLength(p1[i]));
                    tb.Corner(4, rail1.PointAtNormalizedLength(p1[i + 1]));
                    tb.Corner(5, rail2.PointAtNormalizedLength(p2[i + 1]));
                    tb.Corner(6, insideRail.PointAtNormalizedLength(p2[i + 1]));
                    tb.Corner(7, outsideRail.PointAtNormalizedLength(p1[i + 1]));
                    twistedBoxes.Add(tb);
                }
                else
                {
                    // In the weighted branch values are raw curve parameters on the 0..1 domain,
                    // so spacing follows each curve's parameterization rather than arc length.
                    var tb = new SquishyXMorphs.GH_TwistedBox();
                    tb.Corner(0, rail1.PointAt(p1[i]));
                    tb.Corner(1, rail2.PointAt(p2[i]));
                    tb.Corner(2, insideRail.PointAt(p2[i]));
                    tb.Corner(3, outsideRail.PointAt(p1[i]));
                    tb.Corner(4, rail1.PointAt(p1[i + 1]));
                    tb.Corner(5, rail2.PointAt(p2[i + 1]));
                    tb.Corner(6, insideRail.PointAt(p2[i + 1]));
                    tb.Corner(7, outsideRail.PointAt(p1[i + 1]));
                    twistedBoxes.Add(tb);
                }
            }

            DA.SetDataList(0, twistedBoxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfTBoxStripVarIcon; }
        }
        /// <summary>
        /// Hidden exposure keeps the component out of the ribbon, while definitions that already
        /// contain it still open.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// This Guid differs from the current variable strip component's Guid, so each saved
        /// definition reopens with the component it was made with.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("a0897edc-92c6-4051-8c9a-825b0d4d9dd1"); }
        }
    }
}
