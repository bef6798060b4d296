/*
 * Computes the enclosed volume and the volume centroid of a twisted box. It turns the box into a
 * Brep and runs Rhino's volume mass properties on it, and both outputs come from that one
 * computation result.
 */
using System;
using Braravel.Properties;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._7_TwistedBox
{
    public class TwistedBoxVolume : GH_Component
    {
        public TwistedBoxVolume()
            : base(
                "Twisted Box Volume",
                "TBoxVol",
                "Solve volume properties for a twisted box.",
                "Braravel",
                "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox param_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(param_TwistedBox, "Twisted Box", "TB", "Twisted Box for volume computation", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Volume", "V", "Volume of twisted box", GH_ParamAccess.item);
            pManager.AddPointParameter("Centroid", "C", "Volume centroid of twisted box", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SquishyXMorphs.GH_TwistedBox _box = new SquishyXMorphs.GH_TwistedBox();
            DA.GetData(0, ref _box);

            // The volume is measured on the Brep that the twisted box produces, so the value
            // depends on how that conversion shapes the faces between the corners.
            Brep _brep = _box.ToBRep();
            VolumeMassProperties _vmp = VolumeMassProperties.Compute(_brep);

            DA.SetData(0, _vmp.Volume);
            // This is the volumetric centroid, which for a twisted box can differ from the corner
            // average given by the centers component.
            DA.SetData(1, _vmp.Centroid);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.PfTBoxVolIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("cf179f11-971d-4715-9119-815e8a1c5b9d"); }
        }
    }
}
