using System;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino;

namespace Braravel.Components.Components_Number._5_Number
{
    /// <summary>
    /// Defines the <see cref="ZeroDistanceTolerance" />.
    /// </summary>
    public class ZeroDistanceTolerance : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZeroDistanceTolerance"/> class.
        /// </summary>
        public ZeroDistanceTolerance()
          : base("Zero Distance Tolerance", "ZeroDt", "Outputs the RhinoMath zero distance tolerance value (1.0e-12).", "Braravel", "Number") { }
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
            pManager.AddNumberParameter("Tolerance", "t", "RhinoMath zero distance tolerance value", GH_ParamAccess.item);
        }
        /// <summary>
        /// The SolveInstance.
        /// </summary>
        /// <param name="DA">The DA<see cref="IGH_DataAccess"/>.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // A fixed literal, independent of the document and its units.
            DA.SetData(0, 1E-12);
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfZerDtIcon;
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
                return new Guid("2fbfd1b9-22a4-4b29-965a-99a611bac524");
            }
        }
    }
}
