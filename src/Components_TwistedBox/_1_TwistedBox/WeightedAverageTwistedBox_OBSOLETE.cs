using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._1_TwistedBox
{
    /// <summary>
    /// Hidden weighted averaging component kept for older definitions; unlike the current one it
    /// has no single-box shortcut.
    /// </summary>
    public class WeightedAverageTwistedBox_OBSOLETE : GH_Component
    {
        public WeightedAverageTwistedBox_OBSOLETE() : base("Weighted Average Twisted Box", "WavTBox",
            "Solve the arithmetic weighted average for a set of twisted boxes.",
            "Braravel", "Twisted Box")
        {
        }

        // Hidden from the toolbar, kept so older definitions still load.
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        // Icon taken from ~\Braravel\Properties\Resources.resx
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfWavTBoxIcon;
        // Flag the component unique ID for placement and internal use.
        public override Guid ComponentGuid => new Guid("32dfd8cf-6ddd-4178-8f10-0c302d88d316");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Aggregate inputs of the twisted boxes and their weights.
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Boxes", "TB", "Twisted Boxes for averaging", GH_ParamAccess.list);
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

            // Every twisted box needs its own weight.
            if ((webs.Count != weights.Count) && (webs.Count != 0) && (weights.Count != 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"You must supply equal amounts of weights and twisted boxes.");
                return;
            }

            // Collect all corners sorted by corner index, then by twisted box.
            var values = new List<Point3d>();
            // Corner is the outer loop, so entry c * n + w is corner c of box w.
            for (int c = 0; c < 8; c++)
            {
                for (int w = 0; w < webs.Count; w++)
                {
                    values.Add(webs[w].Corner(c));
                }
            }

            var sets = new List<Point3d>();
            // Weights are normalised by their sum, so weights 2 and 2 act as 0.5 each.
            var sumofweights = weights.Sum();
            // A zero weight sum cannot be divided by.
            if ((sumofweights == 0) && (weights.Count != 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"The added weights of all twisted boxes equals zero, this is not valid.");
                return;
            }
            for (int c = 0; c < 8; c++)
            {
                var corners = new List<Point3d>();
                for (int w_ = 0; w_ < webs.Count; w_++)
                {
                    corners.Add(values[c * webs.Count + w_]);
                }
                var weighted = new Point3d(0, 0, 0);
                for (int w_ = 0; w_ < webs.Count; w_++)
                {
                    // Each box's corner is scaled by its weight share before summing; with weights
                    // 1 and 3, corners at x = 0 and 4 give x = 3.
                    weighted += corners[w_] * (weights[w_] / sumofweights);
                }
                sets.Add(weighted);
            }

            var twistedbox = new GH_TwistedBox(sets);

            DA.SetData(0, twistedbox);
        }
    }
}
