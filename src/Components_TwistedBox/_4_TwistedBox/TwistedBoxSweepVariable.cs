/*
 * Builds a chain of twisted boxes between four rail curves, each divided by its own list of
 * values. SolveInstance reads the rails and brings the four lists to a common length by repeating
 * each shorter list's last value. It then resets every rail's domain to 0..1 and, for each
 * consecutive index pair, takes two points from every rail. Corners 0 and 3 lie on Rail 1, 1 and 2
 * on Rail 2, 5 and 6 on Rail 3, and 4 and 7 on Rail 4, so the longest list's N values give N-1
 * boxes.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel.Types;
using SquishyXMorphs;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxSweepVariable : GH_Component
    {

        public TwistedBoxSweepVariable()
          : base("Twisted Box Sweep Variable", "TBoxSweepVar",
            "Create connected twisted boxes along four rail curves from a separate set of domain dividing parameters for each rail curve.",
            "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve that the first and fourth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Rail curve that the second and third corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 3", "R³", "Rail curve that the sixth and seventh corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 4", "R⁴", "Rail curve that the fifth and eighth corners of the twisted boxes are on", GH_ParamAccess.item);
            // The default for each of the four lists is the same 16 evenly spaced values from 0 to
            // 1, which gives 15 boxes.
            pManager.AddNumberParameter("Parameters T1", "t¹", "Division parameters along rail curve one's {t} domain (0.0 = Rail 1 start, 1.0 = Rail 1 end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {t} lists", GH_ParamAccess.list, new List<double>() { 0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1 });
            pManager.AddNumberParameter("Parameters T2", "t²", "Division parameters along rail curve two's {t} domain (0.0 = Rail 2 start, 1.0 = Rail 2 end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {t} lists", GH_ParamAccess.list, new List<double>() { 0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1 });
            pManager.AddNumberParameter("Parameters T3", "t³", "Division parameters along rail curve three's {t} domain (0.0 = Rail 3 start, 1.0 = Rail 3 end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {t} lists", GH_ParamAccess.list, new List<double>() { 0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1 });
            pManager.AddNumberParameter("Parameters T4", "t⁴", "Division parameters along rail curve four's {t} domain (0.0 = Rail 4 start, 1.0 = Rail 4 end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {t} lists", GH_ParamAccess.list, new List<double>() { 0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1 });
            // When Weighted is true, each rail's list is read as raw curve parameters instead of
            // fractions of arc length.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distributions are weighted by the input rail curves curvatures", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param_LayeredGeometry = new Parameter_TwistedBox();
            pManager.AddParameter(param_LayeredGeometry, "Twisted Boxes", "TB", "Resulting sweep twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gH_Rail1 = null;
            // A missing or invalid rail stops the solve with no output; the rails are checked in
            // order from Rail 1 to Rail 4.
            if (!DA.GetData(0, ref gH_Rail1) || !gH_Rail1.IsValid)
            {
                return;
            }

            Curve curve_Rail1 = null;
            gH_Rail1.CastTo<Curve>(out curve_Rail1);
            DA.GetData(0, ref curve_Rail1);

            GH_Curve gH_Rail2 = null;
            if (!DA.GetData(1, ref gH_Rail2) || !gH_Rail2.IsValid)
            {
                return;
            }

            Curve curve_Rail2 = null;
            gH_Rail2.CastTo<Curve>(out curve_Rail2);
            DA.GetData(1, ref curve_Rail2);

            GH_Curve gH_Rail3 = null;
            if (!DA.GetData(2, ref gH_Rail3) || !gH_Rail3.IsValid)
            {
                return;
            }

            Curve curve_Rail3 = null;
            gH_Rail3.CastTo<Curve>(out curve_Rail3);
            DA.GetData(2, ref curve_Rail3);

            GH_Curve gH_Rail4 = null;
            if (!DA.GetData(3, ref gH_Rail4) || !gH_Rail4.IsValid)
            {
                return;
            }

            Curve curve_Rail4 = null;
            gH_Rail4.CastTo<Curve>(out curve_Rail4);
            DA.GetData(3, ref curve_Rail4);

            List<double> param_T1 = new List<double>();
            DA.GetDataList(4, param_T1);

            List<double> param_T2 = new List<double>();
            DA.GetDataList(5, param_T2);

            List<double> param_T3 = new List<double>();
            DA.GetDataList(6, param_T3);

            List<double> param_T4 = new List<double>();
            DA.GetDataList(7, param_T4);

            bool bool_Weighted = false;
            DA.GetData(8, ref bool_Weighted);

            List<GH_TwistedBox> boxes = new List<GH_TwistedBox> { };

            // Each single-value list becomes {0, value}, so that rail gets one segment from its
            // start. This runs before the lengths are compared, so such a list counts as two
            // entries.
            if (param_T1.Count == 1)
            {
                param_T1.Insert(0, 0);
            }

            if (param_T2.Count == 1)
            {
                param_T2.Insert(0, 0);
            }

            if (param_T3.Count == 1)
            {
                param_T3.Insert(0, 0);
            }

            if (param_T4.Count == 1)
            {
                param_T4.Insert(0, 0);
            }

            //Get max count from List
            int int_Max = 0;
            // Collects the four list lengths so that int_Max is the longest; for example, counts
            // 16, 16, 10 and 16 give 16.
            List<int> listIntMax = new List<int>();
            listIntMax.Add(param_T1.Count);
            listIntMax.Add(param_T2.Count);
            listIntMax.Add(param_T3.Count);
            listIntMax.Add(param_T4.Count);
            //Get max count from List
            int_Max = listIntMax.Max();


            // A shorter list is padded by repeating its last value up to int_Max. For example, [0,
            // 0.5, 1] padded to five becomes [0, 0.5, 1, 1, 1], so the extra boxes have both of
            // that rail's corners at the same end point.
            if (int_Max>param_T1.Count)
            {
                int int_DifferenceAbsolute_T1 = Math.Abs(int_Max - param_T1.Count);

                for (int i = 0; i < int_DifferenceAbsolute_T1; i++)
                {
                    param_T1.Add(param_T1[param_T1.Count - 1]);
                }
            }

            // Applies the same last-value padding to the Rail 2 list.
            if (int_Max > param_T2.Count)
            {
                int int_DifferenceAbsolute_T2 = Math.Abs(int_Max - param_T2.Count);

                for (int i = 0; i < int_DifferenceAbsolute_T2; i++)
                {
                    param_T2.Add(param_T2[param_T2.Count - 1]);
                }
            }

            // Applies the same last-value padding to the Rail 3 list.
            if (int_Max > param_T3.Count)
            {
                int int_DifferenceAbsolute_T3 = Math.Abs(int_Max - param_T3.Count);

                for (int i = 0; i < int_DifferenceAbsolute_T3; i++)
                {
                    param_T3.Add(param_T3[param_T3.Count - 1]);
                }
            }

            // Applies the same last-value padding to the Rail 4 list.
            if (int_Max > param_T4.Count)
            {
                int int_DifferenceAbsolute_T4 = Math.Abs(int_Max - param_T4.Count);

                for (int i = 0; i < int_DifferenceAbsolute_T4; i++)
                {
                    param_T4.Add(param_T4[param_T4.Count - 1]);
                }
            }

            Interval domain_01 = new Interval(0, 1);
            // Reparameterizing every rail to 0..1 means that, in weighted mode, each list's values
            // are fractions of its own rail's domain.
            curve_Rail1.Domain = domain_01;
            curve_Rail2.Domain = domain_01;
            curve_Rail3.Domain = domain_01;
            curve_Rail4.Domain = domain_01;

            // Builds int_Max-1 boxes, where box i joins index i to index i+1 on each rail. After
            // padding, all four lists have int_Max entries, so both indices stay in range.
            for (int i = 0; i < int_Max-1; i++)
            {
                // Each rail uses its own list, so one box can sit at different length fractions on
                // different rails, such as 0.2 on Rail 1 and 0.3 on Rail 3.
                if (bool_Weighted != true)
                {
                    GH_TwistedBox boxCorners = new GH_TwistedBox();
                    // The first face (corners 0-3) is bounded by Rail 1 and Rail 2 and the
                    // opposite face (corners 4-7) by Rail 4 and Rail 3, matched index for index.
                    boxCorners.Corner(0, curve_Rail1.PointAtNormalizedLength(param_T1[i]));
                    boxCorners.Corner(1, curve_Rail2.PointAtNormalizedLength(param_T2[i]));
                    boxCorners.Corner(2, curve_Rail2.PointAtNormalizedLength(param_T2[i + 1]));
                    boxCorners.Corner(3, curve_Rail1.PointAtNormalizedLength(param_T1[i + 1]));
                    boxCorners.Corner(4, curve_Rail4.PointAtNormalizedLength(param_T4[i]));
                    boxCorners.Corner(5, curve_Rail3.PointAtNormalizedLength(param_T3[i]));
                    boxCorners.Corner(6, curve_Rail3.PointAtNormalizedLength(param_T3[i + 1]));
                    boxCorners.Corner(7, curve_Rail4.PointAtNormalizedLength(param_T4[i + 1]));
                    boxes.Add(boxCorners);
                }
                else
                {
                    GH_TwistedBox boxCorners = new GH_TwistedBox();
                    // PointAt reads the values as raw parameters on each rail's 0..1 domain, so
                    // the spacing follows each rail's parameterization instead of its length.
                    boxCorners.Corner(0, curve_Rail1.PointAt(param_T1[i]));
                    boxCorners.Corner(1, curve_Rail2.PointAt(param_T2[i]));
                    boxCorners.Corner(2, curve_Rail2.PointAt(param_T2[i + 1]));
                    boxCorners.Corner(3, curve_Rail1.PointAt(param_T1[i + 1]));
                    boxCorners.Corner(4, curve_Rail4.PointAt(param_T4[i]));
                    boxCorners.Corner(5, curve_Rail3.PointAt(param_T3[i]));
                    boxCorners.Corner(6, curve_Rail3.PointAt(param_T3[i + 1]));
                    boxCorners.Corner(7, curve_Rail4.PointAt(param_T4[i + 1]));
                    boxes.Add(boxCorners);
                }
            }            

            // Boxes are output in index order along the rails.
            DA.SetDataList(0, boxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBoxSwpVarIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Quarternary exposure places the component in the fourth section of its toolbar
            // panel.
            get { return GH_Exposure.quarternary; }
        }


        public override Guid ComponentGuid
        {
            // This value must stay fixed so that saved definitions keep resolving to this
            // component.
            get { return new Guid("44697cf0-27df-4926-914c-65aa6ef78a91"); }
        }
    }
}
