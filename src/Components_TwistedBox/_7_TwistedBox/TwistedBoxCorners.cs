/*
 * Exposes the eight corners of a twisted box as eight separate point outputs, one per corner
 * index, instead of as a single list. Output slot n is filled from Corner(n), so the slot order
 * and the twisted box's corner numbering are the same.
 */
using System;
using Braravel.Properties;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._7_TwistedBox
{
    public class TwistedBoxCorners : GH_Component
    {
        public TwistedBoxCorners()
            : base(
                "Twisted Box Corners",
                "TBox Corners",
                "Get all 8 corners of a twisted box.",
                "Braravel",
                "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox param_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(param_TwistedBox, "Twisted Box", "TB", "Twisted Box to get corners of", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output order must match the indices used in SolveInstance. Adding, removing or
            // reordering an output here shifts which corner each slot receives.
            pManager.AddPointParameter("Corner A", "A", "First corner (0,0,0)", GH_ParamAccess.item);
            pManager.AddPointParameter("Corner B", "B", "Second corner (1,0,0)", GH_ParamAccess.item);
            pManager.AddPointParameter("Corner C", "C", "Third corner (1,1,0)", GH_ParamAccess.item);
            pManager.AddPointParameter("Corner D", "D", "Fourth corner (0,1,0)", GH_ParamAccess.item);

            pManager.AddPointParameter("Corner E", "E", "Fifth corner (0,0,1)", GH_ParamAccess.item);
            pManager.AddPointParameter("Corner F", "F", "Sixth corner (1,0,1)", GH_ParamAccess.item);
            pManager.AddPointParameter("Corner G", "G", "Seventh corner (1,1,1)", GH_ParamAccess.item);
            pManager.AddPointParameter("Corner H", "H", "Last corner (0,1,1)", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SquishyXMorphs.GH_TwistedBox _box = new SquishyXMorphs.GH_TwistedBox();
            DA.GetData(0, ref _box);

            // Corners 0 to 3 go to outputs A to D and corners 4 to 7 go to outputs E to H. This
            // pairs index i with i + 4, the same grouping the edge and face layouts of the other
            // components use.
            DA.SetData(0, _box.Corner(0));
            DA.SetData(1, _box.Corner(1));
            DA.SetData(2, _box.Corner(2));
            DA.SetData(3, _box.Corner(3));

            DA.SetData(4, _box.Corner(4));
            DA.SetData(5, _box.Corner(5));
            DA.SetData(6, _box.Corner(6));
            DA.SetData(7, _box.Corner(7));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.PfTBoxCornersIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("ba223487-37ab-4d68-bb9b-8a2c5aa81caf"); }
        }
    }
}
