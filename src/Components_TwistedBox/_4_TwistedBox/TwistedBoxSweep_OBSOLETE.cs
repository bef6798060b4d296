/*
 * Builds a chain of twisted boxes between four rail curves, one rail for each corner track.
 * SolveInstance requires all four rails and sets their domains to 0..1. For each pair of
 * consecutive t values it samples every rail at both values, placing corners 0-3 at t[i] and 4-7
 * at t[i+1]. n parameters give n-1 boxes, each sharing four corners with its neighbour.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino.Geometry;
using SquishyXMorphs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Represents the OBSOLETE TwistedBoxSweep component
    /// </summary>
    public class TwistedBoxSweep_OBSOLETE : GH_Component
    {
        public TwistedBoxSweep_OBSOLETE()
            : base(
                "Twisted Box Sweep",
                "TBoxSweep",
                "Create connected twisted boxes between four rail curves from domain dividing parameters.",
                "Braravel",
                "Twisted Box"
                )
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Rail k fills zero-based corners k-1 and k+3, so the order of the four inputs sets
            // the corner order around each box.
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve that the first and fifth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Rail curve that the second and sixth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 3", "R³", "Rail curve that the third and seventh corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 4", "R⁴", "Rail curve that the fourth and eigth corners of the twisted boxes are on", GH_ParamAccess.item);

            // The 16 default values give 15 boxes.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along each rail curves {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1 });
            pManager.AddBooleanParameter("Normalized", "N", "If True, the parameters {t} input is used as normalized lengths (0.5 = Curve middle)." + Environment.NewLine + "If False, the parameters {t} input is used as curve parameters. (0.5 = Domain middle).", GH_ParamAccess.item, true);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox tbox_param1 = new Parameter_TwistedBox();
            pManager.AddParameter(tbox_param1, "Twisted Boxes", "TB", "Resulting swept twisted boxes", GH_ParamAccess.list);

        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Get the input data from Grasshopper first
            GH_Curve gh_crv1 = null;
            // Every rail is required: a missing or invalid one ends the method with no output.
            if (!DA.GetData(0, ref gh_crv1)) { return; }
            if (!gh_crv1.IsValid) { return; }
            Curve rail1 = null;
            gh_crv1.CastTo(out rail1);
            DA.GetData(0, ref rail1);

            GH_Curve gh_crv2 = null;
            if (!DA.GetData(1, ref gh_crv2)) { return; }
            if (!gh_crv2.IsValid) { return; }
            Curve rail2 = null;
            gh_crv2.CastTo(out rail2);
            DA.GetData(1, ref rail2);

            GH_Curve gh_crv3 = null;
            if (!DA.GetData(2, ref gh_crv3)) { return; }
            if (!gh_crv3.IsValid) { return; }
            Curve rail3 = null;
            gh_crv3.CastTo(out rail3);
            DA.GetData(2, ref rail3);

            GH_Curve gh_crv4 = null;
            if (!DA.GetData(3, ref gh_crv4)) { return; }
            if (!gh_crv4.IsValid) { return; }
            Curve rail4 = null;
            gh_crv4.CastTo(out rail4);
            DA.GetData(3, ref rail4);

            List<double> tList_input = new List<double>();
            DA.GetDataList(4, tList_input);
            bool normalizedlength = false;
            DA.GetData(5, ref normalizedlength);

            // SQUISHY VARIABLES AND FUNCTIONS NOW
            List<GH_TwistedBox> TwistedBoxCrvList = new List<GH_TwistedBox>();

            // Insert 0 if user's list starts with one number
            if (tList_input.Count == 1) { tList_input.Insert(0, 0.0); }

            // Setting the rails' own domains to 0..1 lets PointAt read t as a fraction of each
            // domain. A single t such as {0.25} has just become {0, 0.25}, giving one box.
            Interval domain01 = new Interval(0, 1);
            rail1.Domain = domain01;
            rail2.Domain = domain01;
            rail3.Domain = domain01;
            rail4.Domain = domain01;

            // CreateTwistedBox
            for (int i = 0; i < tList_input.Count - 1; i++)
            {
                // Arc-length fractions place matching corners at the same proportion of each
                // rail's length, even for rails of different lengths; t 0.5 lands halfway along
                // each rail.
                if (normalizedlength)
                {
                    GH_TwistedBox gh_tbox = new GH_TwistedBox();
                    // Corners 0-3 come from t[i] and 4-7 from t[i+1] on the same rails, so the top
                    // corners of one box equal the bottom corners of the next.
                    gh_tbox.Corner(0, rail1.PointAtNormalizedLength(tList_input[i]));
                    gh_tbox.Corner(1, rail2.PointAtNormalizedLength(tList_input[i]));
                    gh_tbox.Corner(2, rail3.PointAtNormalizedLength(tList_input[i]));
                    gh_tbox.Corner(3, rail4.PointAtNormalizedLength(tList_input[i]));
                    gh_tbox.Corner(4, rail1.PointAtNormalizedLength(tList_input[i + 1]));
                    gh_tbox.Corner(5, rail2.PointAtNormalizedLength(tList_input[i + 1]));
                    gh_tbox.Corner(6, rail3.PointAtNormalizedLength(tList_input[i + 1]));
                    gh_tbox.Corner(7, rail4.PointAtNormalizedLength(tList_input[i + 1]));
                    TwistedBoxCrvList.Add(gh_tbox);
                }
                else
                {
                    GH_TwistedBox gh_tbox = new GH_TwistedBox();
                    // Parameter sampling follows each rail's own parameterization, so on unevenly
                    // parameterized rails the four corners can sit at different proportions of
                    // their lengths.
                    gh_tbox.Corner(0, rail1.PointAt(tList_input[i]));
                    gh_tbox.Corner(1, rail2.PointAt(tList_input[i]));
                    gh_tbox.Corner(2, rail3.PointAt(tList_input[i]));
                    gh_tbox.Corner(3, rail4.PointAt(tList_input[i]));
                    gh_tbox.Corner(4, rail1.PointAt(tList_input[i + 1]));
                    gh_tbox.Corner(5, rail2.PointAt(tList_input[i + 1]));
                    gh_tbox.Corner(6, rail3.PointAt(tList_input[i + 1]));
                    gh_tbox.Corner(7, rail4.PointAt(tList_input[i + 1]));
                    TwistedBoxCrvList.Add(gh_tbox);
                }
            }

            //finally, let send the output to Grasshopper

            DA.SetDataList(0, TwistedBoxCrvList);
        }

        protected override System.Drawing.Bitmap Icon => Resources.PfTBox4CrvsIcon;

        /// <summary>
        /// Hidden keeps the component out of the toolbar panels, while saved definitions can still
        /// load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Saved definitions refer to the component by this GUID, so it must not change.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("e2a62e76-ef2b-401d-9c10-c6f7c45bbe03"); } }
    }
}
