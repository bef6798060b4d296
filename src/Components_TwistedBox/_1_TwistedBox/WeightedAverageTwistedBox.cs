using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._1_TwistedBox
{
    /// <summary>
    /// Component that averages twisted boxes corner by corner, scaling each box by its weight over
    /// the sum of all weights.
    /// </summary>
    public class WeightedAverageTwistedBox : GH_Component
    {
        public WeightedAverageTwistedBox() : base("Weighted Average Twisted Box", "WavTBox",
            "Solve the arithmetic weighted average for a set of twisted boxes.",
            "Braravel", "Twisted Box")
        {
        }

        // Flag the component's original position in whatever is chronologically its parent category (usually alphabetical), as well as exposure.
        public override GH_Exposure Exposure => GH_Exposure.primary;
        // Icon taken from ~\Braravel\Properties\Resources.resx
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfWavTBoxIcon;
        // Flag the component unique ID for placement and internal use.
        public override Guid ComponentGuid => new Guid("6286a639-8122-451c-a822-711be6a1f3fc");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Aggregate inputs of the twisted boxes and their weights.
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Boxes", "TB", "Set of twisted boxes for averaging", GH_ParamAccess.list);
            // One weight per twisted box, matched by list position.
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each twisted box", GH_ParamAccess.list);
        }


        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) =>
            pManager.AddParameter(new Parameter_TwistedBox(), "Arithmetic mean", "AM",
                "Arithmetic mean (average) of all input twisted boxes", GH_ParamAccess.item);

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare placeholder variables for all inputs.
            var webs = new List<GH_TwistedBox>();
            var weights = new List<double>();

            // Attempt to fetch all inputs.
            DA.GetDataList(0, webs);
            DA.GetDataList(1, weights);
            // A single twisted box is its own weighted average.
            if (webs.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, @"Weighted Average Twisted Box requires atleast two twisted boxes, the output twisted box will be the same as the input twisted box.");
                DA.SetData(0, webs[0]);
                return;
            }
            // Best to preempt input variable issues so it doesnt pop up in the middle of the solution.
            if ((webs.Count != weights.Count) && (webs.Count != 0) && (weights.Count != 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"You must supply equal amounts of weights and twisted boxes.");
                return;
            }
            // Dissassemble the twistedboxes into one long Point3d collection sorted first by corner index then assemble them into their corresponding sets with index formatting: 
            // corner index * web count + current web.
            var values = new List<Point3d>();
            // Corner is the outer loop, so entry c * n + w holds corner c of box w for n boxes.
            for (int c = 0; c < 8; c++)
            {
                for (int w = 0; w < webs.Count; w++)
                {
                    var pt = webs[w].Corner(c);
                    values.Add(pt);
                }
            }
            // Get the arithmetic weighted average. We first extract all the Point3d corners value columns into their own collection and post-process them to Point3d.
            var sets = new List<Point3d>();
            // Find the total sum of all weights for factoring within the weighted average loop
            var sumofweights = weights.Sum();
            // If the sum of weights caries a value of 0 then break.
            if ((sumofweights == 0) && (weights.Count != 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"The added weights of all twisted boxes equals zero, this is not valid.");
                return;
            }
            for (int c = 0; c < 8; c++)
            {
                var x = new List<Point3d>();
                for (int w_ = 0; w_ < webs.Count; w_++)
                {
                    var pt = values[c * webs.Count + w_];
                    x.Add(pt);
                }
                var pt_ = new Point3d(0, 0, 0);
                // Weighted Average
                for (int w_ = 0; w_ < webs.Count; w_++)
                {
                    // Each corner is the sum of every box's corner times its normalised weight; a
                    // box with weight 1 of total 4 adds a quarter of its corner.
                    pt_ += (x[w_]) * (weights[w_] / sumofweights);
                }
                sets.Add(pt_);
            }

            // Eight weighted points in corner order, keeping the input corner layout.
            var twistedbox = new GH_TwistedBox(sets);

            DA.SetData(0, twistedbox);
        }
    }
}
