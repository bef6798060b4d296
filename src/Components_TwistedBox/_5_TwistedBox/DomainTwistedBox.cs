using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._5_TwistedBox
{
    /// <summary>
    /// Component that builds a twisted box from a base plane and one interval per plane axis,
    /// measured in plane coordinates.
    /// </summary>
    public class DomainTwistedBox : GH_Component
    {
        public DomainTwistedBox() : base("Domain Twisted Box", "DomTBox",
            "Create a twisted box defined by a base plane and size domains.",
            "Braravel", "Twisted Box")
        {
        }

        // Flag the component's original position in whatever is chronologically its parent category (usually alphabetical), as well as exposure.
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        // Icon taken from ~\Braravel\Properties\Resources.resx
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfDomTBoxIcon;
        // Flag the component unique ID for placement and internal use.
        public override Guid ComponentGuid => new Guid("8aef5942-ee60-4e97-9612-b172675197d7");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Aggregate inputs of base plane, box domains in all three axes.
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane", GH_ParamAccess.item, Plane.WorldXY);
            // Defaults give a 4 by 1 by 0.25 box centred on the plane origin in X and Y and
            // sitting on it in Z.
            pManager.AddIntervalParameter("Domain X", "X", "Domain of twisted box in {x} direction",
                GH_ParamAccess.item, new Interval(-2, 2));
            pManager.AddIntervalParameter("Domain Y", "Y", "Domain of twisted box in {y} direction",
                GH_ParamAccess.item, new Interval(-0.5, 0.5));
            pManager.AddIntervalParameter("Domain Z", "Z", "Domain of twisted box in {z} direction",
                GH_ParamAccess.item, new Interval(0, 0.25));
        }

        /// <summary>
        /// Single item output, so each solve yields exactly one twisted box.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) =>
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Box", "TB", "Resulting domain twisted box",
                GH_ParamAccess.item);

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare placeholder variables for all inputs.
            var basePlane = new Plane();
            var domainX = new Interval();
            var domainY = new Interval();
            var domainZ = new Interval();

            // Attempt to fetch all
            DA.GetData(0, ref basePlane);
            DA.GetData(1, ref domainX);
            DA.GetData(2, ref domainY);
            DA.GetData(3, ref domainZ);

            // Make all domains ascending to avoid accidental planar boxes.
            domainX.MakeIncreasing();
            domainY.MakeIncreasing();
            domainZ.MakeIncreasing();

            // Make a Rhino Box with our input data.
            var box = new Box(basePlane, domainX, domainY, domainZ);

            // Return a twisted box from our rhino reference box via its point3d corners.
            var crn = box.GetCorners();
            var tbox = new GH_TwistedBox(crn);

            DA.SetData(0, tbox);
        }
    }
}
