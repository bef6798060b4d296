/*
 * Builds a chain of twisted boxes between four rail curves, sampling each rail at its own list of
 * parameters. SolveInstance reads the rails and the four parameter lists, makes the lists the same
 * length, and reparameterizes every rail to 0–1. Then, for each consecutive pair of list
 * positions, it takes one point per rail at the lower value and one at the upper value as the
 * eight corners of a box. Consecutive boxes therefore share four corners. The Weighted flag
 * chooses between sampling by fraction of arc length and sampling by curve parameter.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;

using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxSweepVariable_OBSOLETE : GH_Component
    {
        public TwistedBoxSweepVariable_OBSOLETE()
            : base("Twisted Box Sweep Variable", "TBoxSweepVar", "Create connected twisted boxes along four rail curves from a separate set of domain dividing parameters for each rail curve.", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Rail order fixes corner order: rail k supplies corners k − 1 and k + 3 (zero-based)
            // of every box.
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve that the first and fifth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Rail curve that the second and sixth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 3", "R³", "Rail curve that the third and seventh corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 3", "R⁴", "Rail curve that the fourth and eigth corners of the twisted boxes are on", GH_ParamAccess.item);
            // The default holds 16 evenly spaced values from 0 to 1 in steps of one fifteenth,
            // which gives 15 boxes, each taking an equal share of the rail.
            pManager.AddNumberParameter("Parameters T1", "t¹", "Division parameters along rail curve one's {t} domain (0.0 = Rail 1 start, 1.0 = Rail 1 end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {t} lists", GH_ParamAccess.list, new List<double>() { 0.000000, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.000000 });
            pManager.AddNumberParameter("Parameters T2", "t²", "Division parameters along rail curve two's {t} domain (0.0 = Rail 2 start, 1.0 = Rail 2 end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {t} lists", GH_ParamAccess.list, new List<double>() { 0.000000, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.000000 });
            pManager.AddNumberParameter("Parameters T3", "t³", "Division parameters along rail curve three's {t} domain (0.0 = Rail 3 start, 1.0 = Rail 3 end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {t} lists", GH_ParamAccess.list, new List<double>() { 0.000000, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.000000 });
            pManager.AddNumberParameter("Parameters T4", "t⁴", "Division parameters along rail curve four's {t} domain (0.0 = Rail 4 start, 1.0 = Rail 4 end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {t} lists", GH_ParamAccess.list, new List<double>() { 0.000000, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.000000 });
            // Only this flag switches how the parameter values are turned into points in the loop
            // below.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distributions are weighted by the input rail curves curvatures", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            var param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting sweep twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each rail is read as a GH_Curve, so a missing or invalid rail ends the solve with no
            // output before any lists are read.
            GH_Curve rail_one = null;
            if (!DA.GetData(0, ref rail_one)) { return; }
            if (!rail_one.IsValid) { return; }
            Curve _rail_one = null;
            rail_one.CastTo(out _rail_one);
            DA.GetData(0, ref _rail_one);

            GH_Curve rail_two = null;
            if (!DA.GetData(1, ref rail_two)) { return; }
            if (!rail_two.IsValid) { return; }
            Curve _rail_two = null;
            rail_two.CastTo(out _rail_two);
            DA.GetData(1, ref _rail_two);

            GH_Curve rail_three = null;
            if (!DA.GetData(2, ref rail_three)) { return; }
            if (!rail_three.IsValid) { return; }
            Curve _rail_three = null;
            rail_three.CastTo(out _rail_three);
            DA.GetData(2, ref _rail_three);

            GH_Curve rail_four = null;
            if (!DA.GetData(3, ref rail_four)) { return; }
            if (!rail_four.IsValid) { return; }
            Curve _rail_four = null;
            rail_four.CastTo(out _rail_four);
            DA.GetData(3, ref _rail_four);

            List<double> T1 = new List<double>();
            DA.GetDataList(4, T1);

            List<double> T2 = new List<double>();
            DA.GetDataList(5, T2);

            List<double> T3 = new List<double>();
            DA.GetDataList(6, T3);

            List<double> T4 = new List<double>();
            DA.GetDataList(7, T4);

            bool weight = false;
            DA.GetData(8, ref weight);

            List<GH_TwistedBox> loft = new List<GH_TwistedBox>();

            // A list with one value gets 0 inserted in front so it still spans one interval. For
            // example, {0.4} becomes {0, 0.4}, which makes one box from the rail start to that
            // point.
            if (T1.Count == 1)
            { T1.Insert(0, 0); }
            if (T2.Count == 1)
            { T2.Insert(0, 0); }
            if (T3.Count == 1)
            { T3.Insert(0, 0); }
            if (T4.Count == 1)
            { T4.Insert(0, 0); }

            int count = 0;

            // count is the longest list length, and it sets the number of boxes to count − 1.
            count = (new List<int>() { T1.Count, T2.Count, T3.Count, T4.Count }).Max();

            // Shorter lists are padded by repeating their last value. For example, T1 = {0, 0.5,
            // 1} with count 5 becomes {0, 0.5, 1, 1, 1}, so the rail-1 corners of the last two
            // boxes collapse onto the rail end.
            if (count > T1.Count)
            {
                Int32 n = Math.Abs(count - T1.Count);
                for (int i = 0; i < n; i++)
                { T1.Add(T1[T1.Count - 1]); }
            }
            if (count > T2.Count)
            {
                Int32 n = Math.Abs(count - T2.Count);
                for (int i = 0; i < n; i++)
                { T2.Add(T2[T2.Count - 1]); }
            }
            if (count > T3.Count)
            {
                Int32 n = Math.Abs(count - T3.Count);
                for (int i = 0; i < n; i++)
                { T3.Add(T3[T3.Count - 1]); }
            }
            if (count > T4.Count)
            {
                Int32 n = Math.Abs(count - T4.Count);
                for (int i = 0; i < n; i++)
                { T4.Add(T4[T4.Count - 1]); }
            }

            // Setting each Domain to 0–1 reparameterizes the rails, so for PointAt below the same
            // values run from start to end on every rail.
            Interval NormalizeDomain = new Interval(0.0, 1.0);
            _rail_one.Domain = NormalizeDomain;
            _rail_two.Domain = NormalizeDomain;
            _rail_three.Domain = NormalizeDomain;
            _rail_four.Domain = NormalizeDomain;

            // Pass i builds box i from positions i and i + 1, so boxes i and i + 1 share the
            // corners at position i + 1.
            for (int i = 0; i < count - 1; i++)
            {
                // Unweighted: PointAtNormalizedLength reads each value as a fraction of arc
                // length, so 0.5 is the point halfway along the rail.
                if (weight == false)
                {
                    GH_TwistedBox box = new GH_TwistedBox();
                    box.Corner(0, _rail_one.PointAtNormalizedLength(T1[i]));
                    box.Corner(1, _rail_two.PointAtNormalizedLength(T2[i]));
                    box.Corner(2, _rail_three.PointAtNormalizedLength(T3[i]));
                    box.Corner(3, _rail_four.PointAtNormalizedLength(T4[i]));

                    box.Corner(4, _rail_one.PointAtNormalizedLength(T1[i + 1]));
                    box.Corner(5, _rail_two.PointAtNormalizedLength(T2[i + 1]));
                    box.Corner(6, _rail_three.PointAtNormalizedLength(T3[i + 1]));
                    box.Corner(7, _rail_four.PointAtNormalizedLength(T4[i + 1]));

                    loft.Add(box);
                }
                else
                {
                    // Weighted: PointAt reads each value as a parameter on the 0–1 domain, so
                    // point spacing follows how the curve is parameterized rather than its length,
                    // and 0.5 need not be the halfway point.
                    GH_TwistedBox box = new GH_TwistedBox();
                    box.Corner(0, _rail_one.PointAt(T1[i]));
                    box.Corner(1, _rail_two.PointAt(T2[i]));
                    box.Corner(2, _rail_three.PointAt(T3[i]));
                    box.Corner(3, _rail_four.PointAt(T4[i]));

                    box.Corner(4, _rail_one.PointAt(T1[i + 1]));
                    box.Corner(5, _rail_two.PointAt(T2[i + 1]));
                    box.Corner(6, _rail_three.PointAt(T3[i + 1]));
                    box.Corner(7, _rail_four.PointAt(T4[i + 1]));

                    loft.Add(box);
                }
            }

            // All boxes go out together as one list, in rail order from the lowest list position
            // to the highest.
            DA.SetDataList(0, loft);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources.PfTBoxSwpVarIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden keeps the component off the ribbon while it stays loadable.
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            // The fixed GUID ties saved documents to this component, so changing it would leave
            // existing instances unresolved.
            get { return new Guid("97be8deb-c0cb-4968-8b12-4664e253dc8c"); }
        }
    }
}
