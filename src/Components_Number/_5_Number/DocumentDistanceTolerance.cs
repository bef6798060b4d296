using System;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino;

namespace Braravel.Components.Components_Number._5_Number
{
    /// <summary>
    /// Defines the <see cref="DocumentDistanceTolerance" />.
    /// </summary>
    public class DocumentDistanceTolerance : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentDistanceTolerance"/> class.
        /// </summary>
        public DocumentDistanceTolerance()
          : base("Document Distance Tolerance", "DocDt", "Outputs the Rhino documents absolute distance tolerance value (Document Properties > Units > Model > Absolute tolerance).", "Braravel", "Number") { }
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
            pManager.AddNumberParameter("Tolerance", "t", "Rhino documents absolute distance tolerance value", GH_ParamAccess.item);
        }
        /// <summary>
        /// The SolveInstance.
        /// </summary>
        /// <param name="DA">The DA<see cref="IGH_DataAccess"/>.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Reads the absolute tolerance of the current document, in model units, each time the
            // solution runs. The output therefore follows changes to the document's units or
            // tolerance settings.
            DA.SetData(0, DocumentTolerance());
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfDocDtIcon;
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
                return new Guid("7da1cf1d-150a-40e7-b2a7-102a6602b13d");
            }
        }
    }
}
