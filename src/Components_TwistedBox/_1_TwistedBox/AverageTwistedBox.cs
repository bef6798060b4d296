using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._1_TwistedBox
{
    /// <summary>
    /// Component that averages a list of twisted boxes corner by corner with equal weight.
    /// </summary>
    public class AverageTwistedBox : GH_Component
    {
        public AverageTwistedBox() : base("Average Twisted Box", "AvrTBox",
            "Solve the arithmetic average for a set of twisted boxes.",
            "Braravel", "Twisted Box")
        {
        }

        // Flag the component's original position in whatever is chronologically its parent category (usually alphabetical), as well as exposure.
        public override GH_Exposure Exposure => GH_Exposure.primary;
        // Icon taken from ~\Braravel\Properties\Resources.resx
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfAvrTBoxIcon;
        // Flag the component unique ID for placement and internal use.
        public override Guid ComponentGuid => new Guid("f06a5ab0-bc89-4923-b0ae-4005fb146aab");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Aggregate inputs of the twisted boxes.
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Boxes", "TB", "Set of twisted boxes for averaging", GH_ParamAccess.list);
        }


        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) => 
            pManager.AddParameter(new Parameter_TwistedBox(), "Arithmetic mean", "AM", "Arithmetic mean (average) of all input twisted boxes", GH_ParamAccess.item);

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare placeholder variables for all inputs.
            var webs = new List<GH_TwistedBox>();

            // Attempt to fetch all inputs.
            DA.GetDataList(0, webs);

            // A single twisted box is its own average.
            if (webs.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, @"Average Twisted Box requires atleast two twisted boxes, the output twisted box will be the same as the input twisted box.");
                DA.SetData(0, webs[0]);
                return;
            }

            // Dissassemble the twistedboxes into one long Point3d collection sorted first by corner index then assemble them into their corresponding sets with index formatting: 
            // corner index * web count + current web.
            var values = new List<Point3d>();
            // Corner is the outer loop, so all boxes' corner 0 come first, then all corner 1, and
            // so on.
            for (int c = 0; c < 8; c++)
            {
                for (int w = 0; w < webs.Count; w++)
                {
                    var pt = webs[w].Corner(c);
                    values.Add(pt);
                }
            }
            // Get the arithmetic mean (average). We first extract all the Point3d corners value columns into their own collection and post-process them to Point3d.
            var sets = new List<Point3d>();
            // Column c holds entries c * n through c * n + n - 1 for n boxes; with 3 boxes, corner
            // 2 reads entries 6, 7 and 8.
            for (int c = 0; c < 8; c++)
            {
                var x = new List<double>();
                var y = new List<double>();
                var z = new List<double>();
                for (int w_ = 0; w_ < webs.Count; w_++)
                {
                    var coordx = values[c * webs.Count + w_].X;
                    var coordy = values[c * webs.Count + w_].Y;
                    var coordz = values[c * webs.Count + w_].Z;
                    x.Add(coordx);
                    y.Add(coordy);
                    z.Add(coordz);
                }
                // Sum then divide once: corners at x = 0, 2 and 7 over 3 boxes give x = 3.
                var avrg = new Point3d(x.Sum(), y.Sum(), z.Sum());
                avrg /= webs.Count;
                sets.Add(avrg);
            }

            // Eight averaged points in corner order, so the result keeps the same corner layout as
            // the inputs.
            var twistedbox = new GH_TwistedBox(sets);

            DA.SetData(0, twistedbox);
        }
    }
}
