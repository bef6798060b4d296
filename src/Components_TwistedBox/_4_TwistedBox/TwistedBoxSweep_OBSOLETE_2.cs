using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Builds one twisted box per pair of neighboring parameters across four rails. Corners 0 to 3
    /// come from t_i and corners 4 to 7 from t_i+1.
    /// </summary>
    public class TwistedBoxSweep_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TwistedBoxSweep_OBSOLETE_2()
          : base("Twisted Box Sweep", "TBoxSweep",
              "Create connected twisted boxes along four rail curves from domain dividing parameters.",
              "Braravel", "Twisted Box")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail 1", "R¹",
                "Rail curve that the first and fifth corners of the twisted boxes are on",
                GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²",
                "Rail curve that the second and sixth corners of the twisted boxes are on",
                GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 3", "R³",
                "Rail curve that the third and seventh corners of the twisted boxes are on",
                GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 3", "R⁴",
                "Rail curve that the fourth and eigth corners of the twisted boxes are on",
                GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameters T", "t",
                "Division parameters along each rail curves {t} domain (0.0 = Curve start, 1.0 = Curve end)" +
                System.Environment.NewLine + System.Environment.NewLine + "For best results parameters " +
                "should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 
                0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1.0 });
            pManager.AddBooleanParameter("Weighted", "W",
                "If True, parameters {t} distribution is weighted by the input rail curves curvatures",
                GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB",
                "Resulting sweep twisted boxes",
                GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // First and fifth corners rail curve.
            Grasshopper.Kernel.Types.GH_Curve ghFirstFifthRail = null;
            if (!DA.GetData(0, ref ghFirstFifthRail) || !ghFirstFifthRail.IsValid)
                return;
            Rhino.Geometry.Curve cornerFirstFifthRail = null;
            ghFirstFifthRail.CastTo(out cornerFirstFifthRail);
            // Reads each rail a second time directly into a Curve, replacing the cast result. The
            // same pattern repeats for each rail below.
            DA.GetData(0, ref cornerFirstFifthRail);
            // Second and sixth corners rail curve.
            Grasshopper.Kernel.Types.GH_Curve ghSecondSixthRail = null;
            if (!DA.GetData(1, ref ghSecondSixthRail) || !ghSecondSixthRail.IsValid)
                return;
            Rhino.Geometry.Curve cornerSecondSixthRail = null;
            ghSecondSixthRail.CastTo(out cornerSecondSixthRail);
            DA.GetData(1, ref cornerSecondSixthRail);
            // Third and seventh corners rail curve.
            Grasshopper.Kernel.Types.GH_Curve ghThirdSeventhRail = null;
            if (!DA.GetData(2, ref ghThirdSeventhRail) || !ghThirdSeventhRail.IsValid)
                return;
            Rhino.Geometry.Curve cornerThirdSeventhRail = null;
            ghThirdSeventhRail.CastTo(out cornerThirdSeventhRail);
            DA.GetData(2, ref cornerThirdSeventhRail);
            // Fourth and eighth corners rail curve.
            Grasshopper.Kernel.Types.GH_Curve ghFourthEigthRail = null;
            if (!DA.GetData(3, ref ghFourthEigthRail) || !ghFourthEigthRail.IsValid)
                return;
            Rhino.Geometry.Curve cornerFourthEigthRail = null;
            ghFourthEigthRail.CastTo(out cornerFourthEigthRail);
            DA.GetData(3, ref cornerFourthEigthRail);

            // Input division params.
            List<double> rParam = new List<double>();
            DA.GetDataList(4, rParam);
            // Weighted.
            bool weighted = false;
            DA.GetData(5, ref weighted);

            // Create output param.
            List<GH_TwistedBox> outputBoxes = new List<GH_TwistedBox>();

            // For single parameter data inputs in grasshopper
            if (rParam.Count == 1) { rParam.Insert(0, 0.0); }
            // Set domains.
            Interval rDomain = new Interval(0.0, 1.0);
            // All four rails are set to 0..1 so that one t value lines up across them. This
            // changes the input curve instances in place.
            cornerFirstFifthRail.Domain = rDomain;
            cornerSecondSixthRail.Domain = rDomain;
            cornerThirdSeventhRail.Domain = rDomain;
            cornerFourthEigthRail.Domain = rDomain;

            // Loop through parameter pairs creating boxes.
            for (int rExt = 0; rExt < rParam.Count - 1; rExt++)
            {
                // Weighted false uses normalized arc length, so equal t steps give equal lengths
                // along each rail. Otherwise t is used as a raw curve parameter.
                if (weighted == false)
                {
                    GH_TwistedBox outputBox = new GH_TwistedBox();
                    outputBox.Corner(0, cornerFirstFifthRail.PointAtNormalizedLength(rParam[rExt]));
                    outputBox.Corner(1, cornerSecondSixthRail.PointAtNormalizedLength(rParam[rExt]));
                    outputBox.Corner(2, cornerThirdSeventhRail.PointAtNormalizedLength(rParam[rExt]));
                    outputBox.Corner(3, cornerFourthEigthRail.PointAtNormalizedLength(rParam[rExt]));
                    outputBox.Corner(4, cornerFirstFifthRail.PointAtNormalizedLength(rParam[rExt + 1]));
                    outputBox.Corner(5, cornerSecondSixthRail.PointAtNormalizedLength(rParam[rExt + 1]));
                    outputBox.Corner(6, cornerThirdSeventhRail.PointAtNormalizedLength(rParam[rExt + 1]));
                    outputBox.Corner(7, cornerFourthEigthRail.PointAtNormalizedLength(rParam[rExt + 1]));
                    outputBoxes.Add(outputBox);
                }
                else
                {
                    GH_TwistedBox outputBox = new GH_TwistedBox();
                    outputBox.Corner(0, cornerFirstFifthRail.PointAt(rParam[rExt]));
                    outputBox.Corner(1, cornerSecondSixthRail.PointAt(rParam[rExt]));
                    outputBox.Corner(2, cornerThirdSeventhRail.PointAt(rParam[rExt]));
                    outputBox.Corner(3, cornerFourthEigthRail.PointAt(rParam[rExt]));
                    outputBox.Corner(4, cornerFirstFifthRail.PointAt(rParam[rExt + 1]));
                    outputBox.Corner(5, cornerSecondSixthRail.PointAt(rParam[rExt + 1]));
                    outputBox.Corner(6, cornerThirdSeventhRail.PointAt(rParam[rExt + 1]));
                    outputBox.Corner(7, cornerFourthEigthRail.PointAt(rParam[rExt + 1]));
                    outputBoxes.Add(outputBox);
                }
            }

            // Hand off the gifts, DO EEEEEEET!!! (set outputs).
            DA.SetDataList(0, outputBoxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBox4CrvsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Kept hidden so old definitions still load, while the component stays off the
                // toolbar.
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Must never change. Saved files find this component by this Guid.
            get { return new Guid("28e1348d-3391-46fe-bbd4-dfc34a869896"); }
        }
    }
}
