using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._1_TwistedBox
{
    /// <summary>
    /// Hidden averaging component kept for older definitions; it has no single-box shortcut and
    /// always runs the full average.
    /// </summary>
    public class AverageTwistedBox_OBSOLETE : GH_Component
    {
        public AverageTwistedBox_OBSOLETE() : base("Average Twisted Box", "AvrTBox",
            "Solve the arithmetic average for a set of twisted boxes.",
            "Braravel", "Twisted Box")
        {
        }

        // Hidden from the toolbar, kept so older definitions still load.
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        // Icon taken from ~\Braravel\Properties\Resources.resx
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfAvrTBoxIcon;
        // Flag the component unique ID for placement and internal use.
        public override Guid ComponentGuid => new Guid("312aefb7-267e-4b42-b72b-b58888db837a");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Aggregate inputs of the twisted boxes.
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Boxes", "TB", "Twisted Boxes for averaging", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) =>
            pManager.AddParameter(new Parameter_TwistedBox(), "Arithmetic mean", "AM", "Arithmetic mean (average) of all input twisted boxes", GH_ParamAccess.item);

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare placeholder variables for all inputs.
            var webs = new List<GH_TwistedBox>();

            // Attempt to fetch all inputs.
            DA.GetDataList(0, webs);

            // Collect all corners sorted by corner index, then by twisted box.
            var values = new List<Point3d>();
            // Corner is the outer loop, so entry c * n + w is corner c of box w for n boxes.
            for (int c = 0; c < 8; c++)
            {
                for (int w = 0; w < webs.Count; w++)
                {
                    values.Add(webs[w].Corner(c));
                }
            }
            // Average each corner over all twisted boxes.
            var sets = new List<Point3d>();
            for (int c = 0; c < 8; c++)
            {
                var x = new List<double>();
                var y = new List<double>();
                var z = new List<double>();
                for (int w_ = 0; w_ < webs.Count; w_++)
                {
                    var corner = values[c * webs.Count + w_];
                    x.Add(corner.X);
                    y.Add(corner.Y);
                    z.Add(corner.Z);
                }
                // Equal weight for each box: corners at y = 1 and 5 over 2 boxes give y = 3.
                var avrg = new Point3d(x.Sum(), y.Sum(), z.Sum());
                avrg /= webs.Count;
                sets.Add(avrg);
            }

            // The eight averaged points are kept in input corner order.
            var twistedbox = new GH_TwistedBox(sets);

            DA.SetData(0, twistedbox);
        }
    }
}
