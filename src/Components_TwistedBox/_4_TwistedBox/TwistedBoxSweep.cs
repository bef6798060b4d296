/*
 * Sweeps a row of connected twisted boxes along four rail curves, one box for each pair of
 * neighbouring t values. SolveInstance reads each rail as a GH_Curve and stops if any is missing
 * or invalid. It then gets a Rhino curve for each rail and resets each curve's domain to 0–1. For
 * every t interval it sets four corners at the interval's start value and four at its end value.
 * The Weighted flag chooses whether t is read along arc length or along the curve parameter.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;

using SquishyXMorphs;
using Rhino.DocObjects;
using Rhino.Collections;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Braravel Twisted Box Node.  Sub class of GH_Component which is sub class of IGH_DocumentObject.
    /// </summary>
    public class TwistedBoxSweep : GH_Component
    {
        #region Constructor
        public TwistedBoxSweep()
            : base("Twisted Box Sweep", "TBoxSweep", "Create connected twisted boxes along four rail curves from domain dividing parameters.", "Braravel", "Twisted Box")
        { }
        #endregion

        #region Override Properties/Methods
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Rail 1 gives corners 0 and 3, rail 2 corners 1 and 2, rail 3 corners 5 and 6, and
            // rail 4 corners 4 and 7. So the order the rails are connected in decides which rail
            // feeds which corner.
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve that the first and fourth corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Rail curve that the second and third corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 3", "R³", "Rail curve that the sixth and seventh corners of the twisted boxes are on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 3", "R⁴", "Rail curve that the fifth and eighth corners of the twisted boxes are on", GH_ParamAccess.item);
            // The default is 16 evenly spaced values from 0 to 1, which gives 15 boxes.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along each rail curves {t} domain (0.0 = Curve start, 1.0 = Curve end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>(new double[] { 0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1 }));
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input rail curves curvatures", GH_ParamAccess.item, false);
        }
        #endregion

        #region Override Properties/Methods
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox newOut = new Parameter_TwistedBox();
            pManager.AddParameter(newOut, "Twisted Boxes", "TB", "Resulting sweep twisted boxes", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA"> The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region Grasshopper GH_Curve Cast
            GH_Curve railOne = null;
            // Returning here leaves the output empty, so all four rails must be present and valid
            // before any box is built.
            if (!DA.GetData(0, ref railOne)) return;
            if (!railOne.IsValid) return;

            Rhino.Geometry.Curve railOneRhinoC = null;
            // CastTo fills the Rhino curve from the GH_Curve; the following GetData then reads the
            // same input straight into that variable.
            railOne.CastTo(out railOneRhinoC);

            DA.GetData(0, ref railOneRhinoC);

            GH_Curve railTwo = null;
            if (!DA.GetData(1, ref railTwo)) return;
            if (!railTwo.IsValid) return;

            Rhino.Geometry.Curve railTwoRhinoC = null;
            railTwo.CastTo(out railTwoRhinoC);

            DA.GetData(1, ref railTwoRhinoC);

            GH_Curve railThree = null;
            if (!DA.GetData(2, ref railThree)) return;
            if (!railThree.IsValid) return;

            Rhino.Geometry.Curve railThreeRhinoC = null;
            railThree.CastTo(out railThreeRhinoC);

            DA.GetData(2, ref railThreeRhinoC);

            GH_Curve railFour = null;
            if (!DA.GetData(3, ref railFour)) return;
            if (!railFour.IsValid) return;

            Rhino.Geometry.Curve railFourRhinoC = null;
            railFour.CastTo(out railFourRhinoC);

            DA.GetData(3, ref railFourRhinoC);


            #endregion



            List<double> parameters = new List<double>();
            DA.GetDataList(4, parameters);
            bool doWeighted = false;
            DA.GetData(5, ref doWeighted);


            List<GH_TwistedBox> OutBox = new List<GH_TwistedBox>();

            // A single value cannot bound a box, so 0 is put in front: [0.5] becomes [0, 0.5],
            // giving one box over the first half of the rails.
            if (parameters.Count == 1)
            {
                parameters.Insert(0, (double)0);
            }
            Interval interval = new Interval(0.0, 1.0);

            // With a 0–1 domain, PointAt in the weighted branch reads t directly as a fraction of
            // the parameter range. PointAtNormalizedLength always takes a 0–1 length fraction,
            // whatever the domain.
            railOneRhinoC.Domain = interval;
            railTwoRhinoC.Domain = interval;
            railThreeRhinoC.Domain = interval;
            railFourRhinoC.Domain = interval;

            // The end corners 3, 2, 6 and 7 of box x are evaluated at the same t as the start
            // corners 0, 1, 5 and 4 of box x + 1, so neighbouring boxes share a face.
            for (int x = 0; x < (parameters.Count - 1); x++)
            {
                // With Weighted off, each t is read as a fraction of arc length. Equal steps then
                // give equal lengths along each rail. With it on, t is a plain curve parameter,
                // so spacing follows the curve's parameterisation.
                if (!doWeighted) 
                {
                GH_TwistedBox tempBox = new GH_TwistedBox();
                // For example, t = 0.5 places the corner halfway along the rail's length, wherever
                // that falls in its parameter range.
                tempBox.Corner(0, railOneRhinoC.PointAtNormalizedLength(parameters[x]));
                tempBox.Corner(1, railTwoRhinoC.PointAtNormalizedLength(parameters[x]));
                tempBox.Corner(2, railTwoRhinoC.PointAtNormalizedLength(parameters[x + 1]));
                tempBox.Corner(3, railOneRhinoC.PointAtNormalizedLength(parameters[x + 1]));
                tempBox.Corner(4, railFourRhinoC.PointAtNormalizedLength(parameters[x]));
                tempBox.Corner(5, railThreeRhinoC.PointAtNormalizedLength(parameters[x]));
                tempBox.Corner(6, railThreeRhinoC.PointAtNormalizedLength(parameters[x + 1]));
                tempBox.Corner(7, railFourRhinoC.PointAtNormalizedLength(parameters[x + 1]));

                OutBox.Add(tempBox);
                }

                else
                {
                    GH_TwistedBox tempBox = new GH_TwistedBox();
                    // For example, t = 0.5 is the middle of the 0–1 domain, which can lie away
                    // from the halfway length on an unevenly parameterised rail.
                    tempBox.Corner(0, railOneRhinoC.PointAt(parameters[x]));
                    tempBox.Corner(1, railTwoRhinoC.PointAt(parameters[x]));
                    tempBox.Corner(2, railTwoRhinoC.PointAt(parameters[x + 1]));
                    tempBox.Corner(3, railOneRhinoC.PointAt(parameters[x + 1]));
                    tempBox.Corner(4, railFourRhinoC.PointAt(parameters[x]));
                    tempBox.Corner(5, railThreeRhinoC.PointAt(parameters[x]));
                    tempBox.Corner(6, railThreeRhinoC.PointAt(parameters[x + 1]));
                    tempBox.Corner(7, railFourRhinoC.PointAt(parameters[x + 1]));

                    OutBox.Add(tempBox);
                }
            }

            DA.SetDataList(0, OutBox);

        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBox4CrvsIcon;
            }
        }
        #endregion

        #region Override Properties/Methods
        public override GH_Exposure Exposure
        {
            get
            {
                // Places the component in the fourth group of its subcategory on the toolbar.
                return GH_Exposure.quarternary;
            }
        }
        #endregion

        #region Override Properties/Methods
        public override Guid ComponentGuid
        {
            // Grasshopper identifies this component type by this fixed id, including in saved
            // definitions.
            get { return new Guid("e39da9a4-26d3-47a2-8861-a6023d208222"); }
        }
        #endregion
    }
}
