using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._5_TwistedBox
{
    /// <summary>
    /// Component that turns a six-faced, eight-vertex Brep into a twisted box by remapping its
    /// vertex order.
    /// </summary>
    public class ReferenceTwistedBox : GH_Component
    {
        public ReferenceTwistedBox() : base("Reference Twisted Box", "RefTBox",
            "Create a twisted box from a Rhino referenced box like Polysurface (Brep) that has 6 faces and 8 corners. Best if used with Polysurfaces initially made in Rhino with the 'Box' command and referenced into Grasshopper as it follows that corner vertice order. For other boxes try grasshoppers Twisted Box parameter component or grasshoppers regular Twisted Box component.",
            "Braravel", "Twisted Box")
        {
        }

        // Flag the component's original position in whatever is chronologically its parent category (usually alphabetical), as well as exposure.
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        // Icon taken from ~\Braravel\Properties\Resources.resx
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfRefTBoxIcon;
        // Flag the component unique ID for placement and internal use.
        public override Guid ComponentGuid => new Guid("07d8374d-9add-4393-8243-fcdbd8465de6");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Aggregate input of the box like polysurface.
            pManager.AddBrepParameter("Polysurface", "Ps", "Box like polysurface (Brep), preferably referenced from Rhino", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) =>
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Box", "TB", "Resulting reference twisted box", GH_ParamAccess.item);

        /// <summary>
        /// The Brep is expected to have at least eight vertices, since indices 0 to 7 are read with
        /// no count check.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare placeholder variables for all inputs.
            var polysurface = new Brep();

            // Attempt to fetch all inputs.
            DA.GetData(0, ref polysurface);

            // Dissassemble the polysurface into Point3d corners.
            var corners = polysurface.DuplicateVertices();

            // Arrange indices into a twisted box with one call in static order. This kind of conversion is sketchy at best.
            var twistedbox = new GH_TwistedBox();
            // Fixed remap from Brep vertex index to twisted box corner: corners 0 to 7 take
            // vertices 0, 1, 4, 6, 3, 2, 5, 7. Changing any slot folds or twists the output box.
            twistedbox.Corner(0, corners[0]);
            twistedbox.Corner(1, corners[1]);
            twistedbox.Corner(2, corners[4]);
            twistedbox.Corner(3, corners[6]);
            twistedbox.Corner(4, corners[3]);
            twistedbox.Corner(5, corners[2]);
            twistedbox.Corner(6, corners[5]);
            twistedbox.Corner(7, corners[7]);

            DA.SetData(0, twistedbox);
        }
    }
}
