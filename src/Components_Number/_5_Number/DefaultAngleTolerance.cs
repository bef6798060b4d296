using System;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino;

namespace Braravel.Components.Components_Number._5_Number
{
    /// <summary>
    /// Defines the <see cref="DefaultAngleTolerance" />.
    /// </summary>
    public class DefaultAngleTolerance : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultAngleTolerance"/> class.
        /// </summary>
        public DefaultAngleTolerance()
          : base("Default Angle Tolerance", "DefAt", "Outputs the RhinoMath default angle tolerance value (1 deg | 0.017453 rad ).", "Braravel", "Number") { }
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
            pManager.AddNumberParameter("Degrees", "D", "RhinoMath default angle tolerance value in degrees", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radians", "R", "RhinoMath default angle tolerance value in radians", GH_ParamAccess.item);
        }
        /// <summary>
        /// The SolveInstance.
        /// </summary>
        /// <param name="DA">The DA<see cref="IGH_DataAccess"/>.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // A fixed value of one degree, not read from any document. This matches the figure
            // stated in the component description.
            double deg = 1.0;
            // One degree converts to about 0.017453 radians.
            double rad = RhinoMath.ToRadians(deg);
            DA.SetData(0, deg);
            DA.SetData(1, rad);
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfDefAtIcon;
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
                return new Guid("af63fb84-6725-47e2-98b8-201731b0d668");
            }
        }
    }
}
