/*
 * Wraps eight input points into one twisted box: SolveInstance reads the point list and rejects it
 * when fewer than eight points arrive. It then copies points 0 to 7, in order, into corners 0 to 7
 * of a new box, and that box is the only output. Extra points are reported and ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class ConstructTwistedBox_OBSOLETE : GH_Component
    {
        public ConstructTwistedBox_OBSOLETE() : base("Construct Twisted Box", "CoTBox", "Construct a twisted box from a set of 8 corner points.", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Corners", "C", "Set of 8 corner points that make a twisted box", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox twisted_box = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(twisted_box, "Twisted Box", "TB", "Resulting twisted box connecting the set of 8 corner points", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> points = new List<Point3d>();
            DA.GetDataList(0, points);

            // Fewer than eight points ends the solve with an error and no output. An empty or
            // missing list also lands here, because the list then stays at Count 0.
            if (points.Count < 8)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not enough corner points in the set to construct a twisted box, 8 corner points are required.");
                return;
            }

            if (points.Count > 8)
            {
                // This is only a remark, so with e.g. 10 points the solve continues and points 8
                // and 9 are never read.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Too many corner points in the set to construct a twisted box, only the first 8 will be used.");
            }

            SquishyXMorphs.GH_TwistedBox squishy_twisted_box = new SquishyXMorphs.GH_TwistedBox();
            // List order sets corner order: point k becomes corner k. The other components here
            // read corners 0-3 as one loop and 4-7 as the facing loop, joined 0-4, 1-5, 2-6 and
            // 3-7.
            squishy_twisted_box.Corner(0, points[0]);
            squishy_twisted_box.Corner(1, points[1]);
            squishy_twisted_box.Corner(2, points[2]);
            squishy_twisted_box.Corner(3, points[3]);
            squishy_twisted_box.Corner(4, points[4]);
            squishy_twisted_box.Corner(5, points[5]);
            squishy_twisted_box.Corner(6, points[6]);
            squishy_twisted_box.Corner(7, points[7]);

            DA.SetData(0, squishy_twisted_box);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfCoTBoxIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper matches saved components to this class by this GUID, so changing it
                // breaks existing definitions.
                return new Guid("c84bef10-f82a-468e-9818-9d3dd1368637");
            }
        }
    }
}
