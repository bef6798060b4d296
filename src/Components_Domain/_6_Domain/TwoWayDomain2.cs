using System;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using Braravel.Properties;
using Braravel.Components;

namespace Braravel.Components.Components_Domain._6_Domain
{
    /// <summary>
    /// Defines the <see cref="TwoWayDomain2" />
    /// </summary>
    public class TwoWayDomain2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayDomain2"/> class.
        /// </summary>
        public TwoWayDomain2()
          : base(
                "Two Way Domain²",
                "2WayDom²",
                "Construct a domain² from one {u} number and one {v} number that becomes the negative and positive extents for each direction of the domain² from zero.",
                "Braravel",
                "Domain")
        { }

        /// <summary>
        /// Register I/O params
        /// </summary>
        /// <param name="pManager">The <see cref="pManager"/> of parameters that will be registered
        /// for the parameter</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter(
                "Extent U",
                "uE",
                "Number which will be the negative and positive {u} extents of the domain² from zero",
                GH_ParamAccess.item,
                1);

            pManager.AddNumberParameter(
                "Extent V",
                "vE",
                "Number which will be the negative and positive {v} extents of the domain² from zero",
                GH_ParamAccess.item,
                1);

            pManager.AddBooleanParameter(
                "Direction",
                "D",
                "If True, the domain² is increasing (negative to positive)" +
                Environment.NewLine +
                "If False, the domain² is decreasing (positive to negative)",
                GH_ParamAccess.item,
                true);
        }

        /// <summary>
        /// Register I/O params
        /// </summary>
        /// <param name="pManager">The <see cref="pManager"/> of parameters that will be registered
        /// for the parameter</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter(
                "Domain²",
                "I²",
                "Resulting two way domain²",
                GH_ParamAccess.item);
        }

        /// <summary>
        /// Core solution method.
        /// </summary>
        /// <param name="DA">The <see cref="DA"/> object is used to retrieve from inputs and
        /// store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Create input variables
            double inputExtentU = new double();
            DA.GetData(0, ref inputExtentU);

            double inputExtentV = new double();
            DA.GetData(1, ref inputExtentV);

            bool inputDirection = new bool();
            DA.GetData(2, ref inputDirection);

            // Create output variables
            Interval outDomainU = new Interval();
            Interval outDomainV = new Interval();

            // Loops to add +- to the extents based on user direction
            if (inputDirection == true)
            {
                // The sign of the extent is dropped, so a negative input gives the same domain² as
                // its positive value.
                outDomainU.T0 = -Math.Abs(inputExtentU);
                outDomainU.T1 = Math.Abs(inputExtentU);
                outDomainV.T0 = -Math.Abs(inputExtentV);
                outDomainV.T1 = Math.Abs(inputExtentV);
            }
            else
            {
                // A decreasing direction only swaps the ends. An extent of 2 gives [2, -2] instead
                // of [-2, 2]; an extent of 0 gives [0, 0] either way.
                outDomainU.T0 = Math.Abs(inputExtentU);
                outDomainU.T1 = -Math.Abs(inputExtentU);
                outDomainV.T0 = Math.Abs(inputExtentV);
                outDomainV.T1 = -Math.Abs(inputExtentV);
            }

            UVInterval outUVDomain2 = new UVInterval(outDomainU, outDomainV);

            // Set output variables
            DA.SetData(0, outUVDomain2);
        }

        /// <summary>
        /// Gets the <see cref="Icon"/> representation for this component.
        /// Specifying a 24x24 pixel bitmap with alpha channel.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Pf2WayDom2Icon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("109805d6-f4ee-48bb-8d78-98edd457f087");
            }
        }

        /// <summary>
        /// Gets the exposure of this component in the Grasshopper editor.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }
    }
}
