using System;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino;

namespace Braravel.Components.Components_Number._5_Number
{
    /// <summary>
    /// Defines the <see cref="DocumentAngleTolerance" />.
    /// </summary>
    public class DocumentAngleTolerance : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentAngleTolerance"/> class.
        /// </summary>
        public DocumentAngleTolerance()
          : base("Document Angle Tolerance", "DocAt", "Outputs the Rhino documents angle tolerance value (Document Properties > Units > Model > Angle tolerance).", "Braravel", "Number") { }
        /// <summary>
        /// The RegisterInputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_InputParamManager"/>.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }
        /// <summary>
        /// The RegisterOutputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_OutputParamManager"/>.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Degrees", "D", "Rhino documents angle tolerance value in degrees", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radians", "R", "Rhino documents angle tolerance value in radians", GH_ParamAccess.item);
        }
        /// <summary>
        /// The SolveInstance.
        /// </summary>
        /// <param name="DA">The DA<see cref="IGH_DataAccess"/>.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // DocumentAngleTolerance() returns radians, so only the Degrees output is converted,
            // using 180/π. A value of 0.017453 rad reads back as 1 degree.
            DA.SetData(0, GH_Component.DocumentAngleTolerance() * (180.0 / Math.PI));
            DA.SetData(1, GH_Component.DocumentAngleTolerance());
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfDocAtIcon;
            }
        }
        /// <summary>
        /// Gets the Exposure.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;
            }
        }
        /// <summary>
        /// Gets the ComponentGuid.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("ac5119b1-a4a7-48ab-9675-236d89356498");
            }
        }
    }
}
