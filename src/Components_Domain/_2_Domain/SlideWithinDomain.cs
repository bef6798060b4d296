using System;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Domain._2_Domain
{
    /// <summary>
    /// Defines the <see cref="SlideWithinDomain" />.
    /// </summary>
    public class SlideWithinDomain : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SlideWithinDomain"/> class.
        /// </summary>
        public SlideWithinDomain()
          : base("Slide Within Domain", "SlideInDom", "Slide within the start and end of a domain to get a number from inside the domain.", "Braravel", "Domain") { }
        /// <summary>
        /// The RegisterInputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_InputParamManager"/>.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "I", "Domain to slide within", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Slide factor (0.0 = Domain Start, 1.0 = Domain End)", GH_ParamAccess.item, 0.5);
        }
        /// <summary>
        /// The RegisterOutputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_OutputParamManager"/>.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Slid", "S", "Resulting number within domain", GH_ParamAccess.item);
        }
        /// <summary>
        /// The SolveInstance.
        /// </summary>
        /// <param name="DA">The DA<see cref="IGH_DataAccess"/>.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Interval doma = new Interval();
            DA.GetData(0, ref doma);
            double factor = 0.0;
            DA.GetData(1, ref factor);

            // ParameterAt maps the normalized factor linearly onto the interval: T0 +
            // factor*(T1-T0). For example, [10,20] at 0.25 gives 12.5. Factors outside 0..1 give
            // numbers outside the domain.
            DA.SetData(0, doma.ParameterAt(factor));
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfSlideInDomIcon;
            }
        }
        /// <summary>
        /// Gets the Exposure.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }
        /// <summary>
        /// Gets the ComponentGuid.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("9714fd95-9837-4417-a22d-de8c04168bde");
            }
        }
    }
}
