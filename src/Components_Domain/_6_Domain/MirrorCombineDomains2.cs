using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using Braravel.Properties;
using Braravel.Components;

namespace Braravel.Components.Components_Domain._6_Domain
{
    /// <summary>
    /// Defines the <see cref="MirrorCombineDomains2" />
    /// </summary>
    public class MirrorCombineDomains2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MirrorCombineDomains2"/> class.
        /// </summary>
        public MirrorCombineDomains2()
          : base(
                "Mirror Combine Domains²",
                "MirComDoms²",
                "Mirror a set of domain²s across its end or start and combine it with the original set.",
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
                "Set of domain²s to mirror combine",
                GH_ParamAccess.list);

            pManager.AddBooleanParameter(
                "Flip",
                "F",
                "Flip the mirror direction (False = End of set, True = Start of set)",
                GH_ParamAccess.item,
                false);

            pManager.AddBooleanParameter(
                "Join",
                "J",
                "Join the mirror combined domain² set (removes the duplicate domain² in the middle of the set)",
                GH_ParamAccess.item,
                false);

            pManager.AddIntegerParameter(
                "Mirror Type",
                "T",
                "Determines how the domain² set is mirrored" +
                Environment.NewLine +
                Environment.NewLine +
                "0 = Reflected" +
                Environment.NewLine +
                "1 = Inverted",
                GH_ParamAccess.item,
                0);
        }

        /// <summary>
        /// Register I/O params
        /// </summary>
        /// <param name="pManager">The <see cref="pManager"/> of parameters that will be registered
        /// for the parameter</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter(
                "Mirrored",
                "M",
                "Resulting mirror combined domain² set",
                GH_ParamAccess.list);

            pManager.AddIntegerParameter(
                "Split Index",
                "i",
                "The splitting index (only if Join is false)" +
                Environment.NewLine +
                Environment.NewLine +
                "To split the mirrored combined domain² set at the mirror use this as the index input on Grasshopper's Split List component.",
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
            DA.GetDataList(0, inputUVDomain2);

            bool inputFlip = new bool();
            DA.GetData(1, ref inputFlip);

            bool inputJoin = new bool();
            DA.GetData(2, ref inputJoin);

            int inputMirrorType = new int();
            DA.GetData(3, ref inputMirrorType);

            // If mirror type is not between the mirror types give warning and set to default
            if (inputMirrorType < 0 || inputMirrorType > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");

                inputMirrorType = 0;
            }

            // Create output variables
            List<UVInterval> outputMirrorUVDomain2 = new List<UVInterval>();
            List<UVInterval> outputMirrorUVDomain2Mirror = new List<UVInterval>();

            // Copy the input domain2 set and reverse it
            outputMirrorUVDomain2Mirror.AddRange(inputUVDomain2);
            // The mirror is a reversed copy of the whole set, so the end item, or the start item
            // when flipped, appears twice where the two copies meet.
            outputMirrorUVDomain2Mirror.Reverse();

            // Invert
            if (inputMirrorType == 1)
            {
                // Inverted mode negates both ends of every mirrored {u} and {v} domain, so [1, 3]
                // becomes [-1, -3] and its direction is kept reversed.
                for (int i = 0; i < outputMirrorUVDomain2Mirror.Count; i++)
                {
                    Interval mirrorDomainU = new Interval(outputMirrorUVDomain2Mirror[i].U0 * -1,
                        outputMirrorUVDomain2Mirror[i].U1 * -1);
                    Interval mirrorDomainV = new Interval(outputMirrorUVDomain2Mirror[i].V0 * -1,
                        outputMirrorUVDomain2Mirror[i].V1 * -1);

                    outputMirrorUVDomain2Mirror[i] = new UVInterval(mirrorDomainU, mirrorDomainV);
                }
            }

            if (inputFlip == false)
            {
                outputMirrorUVDomain2.AddRange(inputUVDomain2);
                outputMirrorUVDomain2.AddRange(outputMirrorUVDomain2Mirror);

                if (inputJoin == true)
                {
                    // With 2n items the duplicate end item is at index n, the first item of the
                    // mirror. For 3 inputs, index 3 is removed from 6.
                    outputMirrorUVDomain2.RemoveAt(outputMirrorUVDomain2.Count / 2);
                }
            }
            else
            {
                outputMirrorUVDomain2.AddRange(outputMirrorUVDomain2Mirror);
                outputMirrorUVDomain2.AddRange(inputUVDomain2);

                if (inputJoin == true)
                {
                    // When flipped, the duplicate start item is the last item of the mirror at
                    // index n − 1, which (2n − 1) / 2 gives with integer division.
                    outputMirrorUVDomain2.RemoveAt((outputMirrorUVDomain2.Count - 1) / 2);
                }
            }

            // Set output splitting index, remove if joined
            int? splitIndexHalf = null;
            // Without Join both halves have the input's length, so half the count is where the
            // original set begins or ends.
            splitIndexHalf = outputMirrorUVDomain2.Count / 2;

            if (inputJoin == true)
            {
                splitIndexHalf = null;
            }

            // Set output variables
            DA.SetDataList(0, outputMirrorUVDomain2);
            DA.SetData(1, splitIndexHalf);
        }

        /// <summary>
        /// Gets the <see cref="Icon"/> representation for this component.
        /// Specifying a 24x24 pixel bitmap with alpha channel.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfMirComDoms2Icon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("5de62aa6-9c11-4e6f-af98-3e1dac97c644");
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
