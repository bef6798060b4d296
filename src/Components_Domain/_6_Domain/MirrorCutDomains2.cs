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
    /// Defines the <see cref="MirrorCutDomains2" />
    /// </summary>
    public class MirrorCutDomains2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MirrorCutDomains2"/> class.
        /// </summary>
        public MirrorCutDomains2()
          : base(
                "Mirror Cut Domains²",
                "MirCutDoms²",
                "Cut a set of domain²s at an index, mirror the kept side of the cut across the index, and combine it with the kept side.",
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
                "Set of domain²s to mirror cut",
                GH_ParamAccess.list);

            pManager.AddIntegerParameter(
                "Mirror Index",
                "Mi",
                "Index that the kept side of the domain² set cut gets mirrored across." +
                Environment.NewLine +
                "Negative index reverses the domain² set and removes from the top.",
                GH_ParamAccess.item,
                0);

            pManager.AddBooleanParameter(
                "Flip",
                "F",
                "Flip the mirror direction (False = Mirror after index, True = Mirror before index)",
                GH_ParamAccess.item,
                false);

            pManager.AddBooleanParameter(
                "Join",
                "J",
                "Join the mirror cut domain² set (removes the duplicate domain² in the middle of the set)",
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
                "Mirror Cut",
                "M",
                "Resulting mirror cut domain² set",
                GH_ParamAccess.list);

            pManager.AddIntegerParameter(
                "Split Index",
                "i",
                "The splitting index (only if Join is false)" +
                Environment.NewLine +
                Environment.NewLine +
                "To split the mirror cut domain² set at the mirror use this as the index input on Grasshopper's Split List component.",
                GH_ParamAccess.item);

            pManager.AddBooleanParameter(
                "Intersected",
                "I",
                "True if the mirror index intersected the domain² set, False if the mirror index did not intersect the domain² set",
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

            int inputIndex = new int();
            DA.GetData(1, ref inputIndex);

            bool inputFlip = new bool();
            DA.GetData(2, ref inputFlip);

            bool inputJoin = new bool();
            DA.GetData(3, ref inputJoin);

            int inputMirrorType = new int();
            DA.GetData(4, ref inputMirrorType);

            // If mirror type is not between the mirror types give warning and set to default
            if (inputMirrorType < 0 || inputMirrorType > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");

                inputMirrorType = 0;
            }

            // Create output variables
            List<UVInterval> outputCutUVDomain2 = new List<UVInterval>();
            List<UVInterval> outputCutUVDomain2Kept = new List<UVInterval>();
            List<UVInterval> outputCutUVDomain2Cut = new List<UVInterval>();

            // Create storage for index intersection truth
            bool outIntersectedBool = true;

            // Modify index to the area or it is originally set by the user
            int mirIndex = Math.Abs(inputIndex);

            // If only one domain2 is given warning message
            if (inputUVDomain2.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Cannot mirror cut with one domain², it will be mirrored normally.");

                // With a single domain² the cut falls at index zero, so the result is the item
                // followed by its mirror.
                mirIndex = 0;
            }

            // Check to see if the mirror index goes outside the range of the domain2 set
            // if it does then it doesn't mirror the remained of the domain2 set
            else if (mirIndex > inputUVDomain2.Count - 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Mirror index is outside of the domain² set range, domain²s set cannot be further mirror cut.");

                // Sets the mirror index to max index if it is outside set range
                mirIndex = inputUVDomain2.Count - 1;

                // Sets outIntersected to false
                outIntersectedBool = false;
            }

            if (inputFlip == false)
            {
                // Populate the kept and cut domain2 set lists
                for (int i = 0; i < mirIndex + 1; i++)
                {
                    outputCutUVDomain2Kept.Add(inputUVDomain2[i]);
                    outputCutUVDomain2Cut.Add(inputUVDomain2[i]);
                }
                // Reversing the copy makes the set read back toward the start after the kept side,
                // as a mirror.
                outputCutUVDomain2Cut.Reverse();

                // Invert
                if (inputMirrorType == 1)
                {
                    for (int i = 0; i < outputCutUVDomain2Cut.Count; i++)
                    {
                        // For a non-negative index the mirrored copy is negated; for a negative
                        // index the kept side is negated instead, because both lists are reversed
                        // later and swap roles.
                        if (inputIndex >= 0)
                        {
                            Interval cutDomainU = new Interval(outputCutUVDomain2Cut[i].U0 * -1,
                                outputCutUVDomain2Cut[i].U1 * -1);
                            Interval cutDomainV = new Interval(outputCutUVDomain2Cut[i].V0 * -1,
                                outputCutUVDomain2Cut[i].V1 * -1);

                            outputCutUVDomain2Cut[i] = new UVInterval(cutDomainU, cutDomainV);
                        }
                        else
                        {
                            Interval cutDomainU = new Interval(outputCutUVDomain2Kept[i].U0 * -1,
                                outputCutUVDomain2Kept[i].U1 * -1);
                            Interval cutDomainV = new Interval(outputCutUVDomain2Kept[i].V0 * -1,
                                outputCutUVDomain2Kept[i].V1 * -1);

                            outputCutUVDomain2Kept[i] = new UVInterval(cutDomainU, cutDomainV);
                        }
                    }
                }
            }
            else
            {
                // Populate the kept and cut domain2 set lists
                for (int i = mirIndex; i < inputUVDomain2.Count; i++)
                {
                    outputCutUVDomain2Kept.Add(inputUVDomain2[i]);
                    outputCutUVDomain2Cut.Add(inputUVDomain2[i]);
                }
                outputCutUVDomain2Kept.Reverse();

                // Invert
                if (inputMirrorType == 1)
                {
                    for (int i = 0; i < outputCutUVDomain2Kept.Count; i++)
                    {
                        if (inputIndex < 0)
                        {
                            Interval cutDomainU = new Interval(outputCutUVDomain2Cut[i].U0 * -1,
                                outputCutUVDomain2Cut[i].U1 * -1);
                            Interval cutDomainV = new Interval(outputCutUVDomain2Cut[i].V0 * -1,
                                outputCutUVDomain2Cut[i].V1 * -1);

                            outputCutUVDomain2Cut[i] = new UVInterval(cutDomainU, cutDomainV);
                        }
                        else
                        {
                            Interval cutDomainU = new Interval(outputCutUVDomain2Kept[i].U0 * -1,
                                outputCutUVDomain2Kept[i].U1 * -1);
                            Interval cutDomainV = new Interval(outputCutUVDomain2Kept[i].V0 * -1,
                                outputCutUVDomain2Kept[i].V1 * -1);

                            outputCutUVDomain2Kept[i] = new UVInterval(cutDomainU, cutDomainV);
                        }
                    }
                }
            }

            // A negative index reverses both halves, which reads the whole set from the other end.
            if (inputIndex < 0)
            {
                outputCutUVDomain2Kept.Reverse();
                outputCutUVDomain2Cut.Reverse();
            }

            // Merge the domains
            outputCutUVDomain2.AddRange(outputCutUVDomain2Kept);
            outputCutUVDomain2.AddRange(outputCutUVDomain2Cut);

            // Set split index output to half the mirror cut domain count
            int? splitIndexHalf = null;
            // Without Join the two halves always have equal length, so half the count is the split
            // point. For a cut at index 2 there are 3 + 3 items and the split index is 3.
            splitIndexHalf = outputCutUVDomain2.Count / 2;

            // Remove the duplicate domain if join is true
            if (inputJoin == true)
            {
                if (inputFlip == false)
                {
                    if (inputIndex >= 0)
                    {
                        // The shared item sits at the junction of the halves; with an even total
                        // count of 2n it is at index n or n − 1, depending on which half ends with
                        // it.
                        outputCutUVDomain2.RemoveAt(outputCutUVDomain2.Count / 2);
                    }
                    else
                    {
                        outputCutUVDomain2.RemoveAt((outputCutUVDomain2.Count - 1) / 2);

                        // Sets splitIndexHalf to adjust for the removed item in the list
                        splitIndexHalf = (outputCutUVDomain2.Count - 1) / 2;
                    }
                }

                if (inputFlip == true)
                {
                    if (inputIndex >= 0)
                    {
                        outputCutUVDomain2.RemoveAt((outputCutUVDomain2.Count - 1) / 2);

                        // Sets splitIndexHalf to adjust for the removed item in the list
                        splitIndexHalf = (outputCutUVDomain2.Count - 1) / 2;
                    }
                    else
                    {
                        outputCutUVDomain2.RemoveAt(outputCutUVDomain2.Count / 2);
                    }
                }

                // Sets splitIndexHalf to null
                splitIndexHalf = null;
            }

            // Set output variables
            DA.SetDataList(0, outputCutUVDomain2);
            DA.SetData(1, splitIndexHalf);
            DA.SetData(2, outIntersectedBool);
        }

        /// <summary>
        /// Gets the <see cref="Icon"/> representation for this component.
        /// Specifying a 24x24 pixel bitmap with alpha channel.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfMirCutDoms2Icon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("4b409e4a-cc08-4752-9cee-024c55aa8123");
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
