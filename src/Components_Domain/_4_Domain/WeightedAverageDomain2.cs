using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using Braravel.Properties;
using Braravel.Components;

namespace Braravel.Components.Components_Domain._4_Domain
{
    /// <summary>
    /// Defines the <see cref="WeightedAverageDomain2" />
    /// </summary>
    public class WeightedAverageDomain2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WeightedAverageDomain2"/> class.
        /// </summary>
        public WeightedAverageDomain2()
          : base(
                "Weighted Average Domain²",
                "WavDom²",
                "Solve the weighted arithmetic average for a set of domain²s.",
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
            pManager.AddInterval2DParameter(
                "Domain²s",
                "I²",
                "Set of domain²s for averaging",
                GH_ParamAccess.list);

            pManager.AddNumberParameter(
                "Weights U",
                "uW",
                "Collection of weights for each of the domain²s {u} domains",
                GH_ParamAccess.list);

            pManager.AddNumberParameter(
                "Weights V",
                "vW",
                "Collection of weights for each of the domain²s {v} domains",
                GH_ParamAccess.list);
        }

        /// <summary>
        /// Register I/O params
        /// </summary>
        /// <param name="pManager">The <see cref="pManager"/> of parameters that will be registered
        /// for the parameter</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter(
                "Arithmetic mean",
                "AM",
                "Arithmetic mean (average) of all input domain²s",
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
            List<UVInterval> inputUVDomain2 = new List<UVInterval>();
            // Weights are kept per direction, so the {u} and {v} averages are normalised
            // separately and may use different weight sets.
            List<double> inputWeights0 = new List<double>();
            List<double> inputWeights1 = new List<double>();

            DA.GetDataList(0, inputUVDomain2);
            DA.GetDataList(1, inputWeights0);
            DA.GetDataList(2, inputWeights1);

            UVInterval averagedUVDomain2 = new UVInterval();

            // A single domain² is passed through unchanged with a warning, before any weight
            // checks, so its weight lists may be empty or of any length.
            if (inputUVDomain2.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Weighted Average Domain² requires atleast two domain²s, the output domain² will be the same as the input domain².");
                averagedUVDomain2 = inputUVDomain2[0];
            }
            else if (inputUVDomain2.Count != inputWeights0.Count
                || inputUVDomain2.Count != inputWeights1.Count && inputUVDomain2.Count != 0
                && inputUVDomain2.Count != 0)
            {
                // Solving stops with no output when the counts do not match, so a partial weight
                // list never indexes past its end in the loop below.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "You must supply equal amounts of {u}{v} weights and domain²s.");
                return;
            }
            else if (inputWeights0.Sum() == 0 && inputWeights0.Count != 0
                || inputWeights1.Sum() == 0 && inputWeights1.Count != 0)
            {
                // A zero weight sum would divide by zero when each weight is normalised, so this
                // is rejected as an error.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The added weights of all domain²s {u} domains or {v} domains equals zero, this is not valid.");
                return;
            }
            else // Where the averaging is calculated
            {
                double averagedDomainU0 = 0;
                double averagedDomainU1 = 0;
                double averagedDomainV0 = 0;
                double averagedDomainV1 = 0;

                for (int i = 0; i < inputUVDomain2.Count; i++)
                {
                    // Each weight is divided by the total so the normalised weights add up to one.
                    // With weights 1 and 3 over starts 0 and 4, the {u} start is 0·0.25 + 4·0.75 =
                    // 3.
                    averagedDomainU0 += inputUVDomain2[i].U0 * (inputWeights0[i] / inputWeights0.Sum());
                    averagedDomainU1 += inputUVDomain2[i].U1 * (inputWeights0[i] / inputWeights0.Sum());
                    averagedDomainV0 += inputUVDomain2[i].V0 * (inputWeights1[i] / inputWeights1.Sum());
                    averagedDomainV1 += inputUVDomain2[i].V1 * (inputWeights1[i] / inputWeights1.Sum());
                }
                // Starts and ends are averaged independently, so the result keeps the direction
                // the weighted inputs give it and may be decreasing.
                averagedUVDomain2 = new UVInterval(new Interval(averagedDomainU0, averagedDomainU1),
                    new Interval(averagedDomainV0, averagedDomainV1));
            }

            // Set output variables
            DA.SetData(0, averagedUVDomain2);
        }

        /// <summary>
        /// Gets the <see cref="Icon"/> representation for this component.
        /// Specifying a 24x24 pixel bitmap with alpha channel.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfWavDom2Icon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("266fff57-9c3d-4f86-b63a-33d0b895b826");
            }
        }

        /// <summary>
        /// Gets the exposure of this component in the Grasshopper editor.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quarternary;
            }
        }
    }
}
