using System;
using Grasshopper;
using Grasshopper.Kernel;
using SquishyXMorphs;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Braravel.Components.Components_TwistedBox._7_TwistedBox
{
    /// <summary>
    /// Initializes a new instance of the ConstructTwistedBox class.
    /// </summary>
    public class ConstructTwistedBox : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ConstructTwistedBox class.
        /// </summary>
        public ConstructTwistedBox()
            : base("Construct Twisted Box", "CoTBox",
                "Construct a twisted box from a set of 8 corner points.",
                "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Corners", "C", "Set of 8 corner points that make a twisted box", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            Parameter_TwistedBox twistedbox = new Parameter_TwistedBox();
            pManager.AddParameter(twistedbox, "Twisted Box", "TB", "Resulting twisted box connecting the set of 8 corner points", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> p = new List<Point3d>();
            DA.GetDataList(0, p);

            // Fewer than 8 points stops the solve with no output, because all eight corners are
            // read below.
            if(p.Count < 8)
            {
                AddRuntimeMessage( GH_RuntimeMessageLevel.Error, "Not enough corner points in the set to construct a twisted box, 8 corner points are required.");
                return;
            }

            // Any extra points beyond the first eight are ignored.
            if(p.Count > 8)
            {
                AddRuntimeMessage( GH_RuntimeMessageLevel.Warning, "Too many corner points in the set to construct a twisted box, only the first 8 will be used.");
            }

            // create a new twisted box
            GH_TwistedBox outcome = new GH_TwistedBox();

            // replace the corner points
            outcome.Corner( 0, p[0] ) ;
            // List order fixes which corner each point becomes, so reordering the input changes
            // the shape of the box.
            outcome.Corner( 1, p[1] ) ;
            outcome.Corner( 2, p[2] ) ;
            outcome.Corner( 3, p[3] ) ;	
            outcome.Corner( 4, p[4] ) ;
            outcome.Corner( 5, p[5] ) ;
            outcome.Corner( 6, p[6] ) ;
            outcome.Corner( 7, p[7] ) ;

            // finally add to the DataAccess interface
            DA.SetData(0, outcome);
        }

        /// <summary>
        /// Provides the icon of the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfCoTBoxIcon;
            }
        }

        /// <summary>
        /// Exposes the exposure of the component.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        /// <summary>
        /// Provides the unique ID of the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("794ba960-11c7-49eb-8386-a05346a4e07f"); }
        }
    }
}
