/*
 * Rescales a list of 2D domains so that, across the whole set, the {u} starts, {u} ends, {v}
 * starts and {v} ends each run from 0 to 1, or from 1 to 0 when inverted. SolveInstance splits
 * every domain² into four parallel lists of values and records each list's min-to-max range as an
 * output interval. It then remaps each enabled list in place and rebuilds each domain² from the
 * i-th entry of the four lists. The four lists are rescaled independently, so a domain's start and
 * end are mapped against different ranges. The parameter indices registered in the two Register
 * methods are the indices SolveInstance reads from and writes to.
 */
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
    /// Defines the <see cref="ReparameterizeDomains2" />
    /// </summary>
    public class ReparameterizeDomains2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReparameterizeDomains2"/> class.
        /// </summary>
        public ReparameterizeDomains2()
          : base(
                "Reparameterize Domains²",
                "ReparamDoms²",
                "Reparameterize a set of domain²s to have a start and end value range from 0 to 1 for their {u} and {v} domains, or an inverted start and end value range from 1 to 0.",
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
            // Index 0, read as a list; every other input is a single item.
            pManager.AddInterval2DParameter(
                "Domain²s",
                "I²",
                "Set of domain²s to reparameterize",
                GH_ParamAccess.list);

            // The four toggles default to true, so every value group is remapped unless the user
            // switches it off.
            pManager.AddBooleanParameter(
                "Starts U",
                "uS",
                "Reparameterize the domain² sets {u} start values",
                GH_ParamAccess.item,
                true);

            pManager.AddBooleanParameter(
                "Ends U",
                "uE",
                "Reparameterize the domain² sets {u} end values",
                GH_ParamAccess.item,
                true);

            pManager.AddBooleanParameter(
                "Starts V",
                "vS",
                "Reparameterize the domain² sets {v} start values",
                GH_ParamAccess.item,
                true);

            pManager.AddBooleanParameter(
                "Ends V",
                "vE",
                "Reparameterize the domain² sets {v} end values",
                GH_ParamAccess.item,
                true);

            // Applies only to groups whose values are not all equal; groups that are all equal are
            // clamped instead and ignore this flag.
            pManager.AddBooleanParameter(
                "Invert",
                "I",
                "Invert the start and end value ranges to be from 1 to 0 instead of 0 to 1",
                GH_ParamAccess.item,
                false);
        }

        /// <summary>
        /// Register I/O params
        /// </summary>
        /// <param name="pManager">The <see cref="pManager"/> of parameters that will be registered
        /// for the parameter</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output index 0 keeps the order and count of the input domain²s.
            pManager.AddInterval2DParameter(
                "Reparameterized",
                "R",
                "Resulting reparameterized set of domain²s",
                GH_ParamAccess.list);

            // Indices 1 to 4 report each value group's min-to-max range taken before any
            // remapping, so a user can map results back to the original values.
            pManager.AddIntervalParameter(
                "Original SU",
                "usO",
                "The original {u} start value range of the set of domain²s",
                GH_ParamAccess.item);

            pManager.AddIntervalParameter(
                "Original EU",
                "ueO",
                "The original {u} end value range of the set of domain²s",
                GH_ParamAccess.item);

            pManager.AddIntervalParameter(
                "Original SV",
                "vsO",
                "The original {v} start value range of the set of domain²s",
                GH_ParamAccess.item);

            pManager.AddIntervalParameter(
                "Original EV",
                "veO",
                "The original {v} end value range of the set of domain²s",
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
            // The result of GetDataList is not checked, so an empty or unconnected input leaves
            // the list empty.
            DA.GetDataList(0, inputUVDomain2);

            // Each GetData below leaves the bool at false when it reads nothing, but the
            // registered defaults normally supply a value.
            bool inputStartsU = new bool();
            DA.GetData(1, ref inputStartsU);

            bool inputEndsU = new bool();
            DA.GetData(2, ref inputEndsU);

            bool inputStartsV = new bool();
            DA.GetData(3, ref inputStartsV);

            bool inputEndsV = new bool();
            DA.GetData(4, ref inputEndsV);

            bool inputInvert = new bool();
            DA.GetData(5, ref inputInvert);

            // Create output variables
            List<UVInterval> outUVDomain2 = new List<UVInterval>();

            // Create storage lists for all combined input domain2 values
            List<double> domainUStart = new List<double>();
            // These four lists are parallel: entry i of each comes from inputUVDomain2[i], and the
            // rebuild loop at the end depends on that alignment.
            List<double> domainVStart = new List<double>();
            List<double> domainUEnd = new List<double>();
            List<double> domainVEnd = new List<double>();

            // Create outputs for all the original domain2 set intervals
            Interval outSU;
            Interval outEU;
            Interval outSV;
            Interval outEV;

            // Put all domain extents into a list
            for (int i = 0; i < inputUVDomain2.Count; i++)
            {
                // Each domain² is split into its four end values so that every group can be
                // rescaled across the whole set rather than per domain.
                domainUStart.Add(inputUVDomain2[i].U0);
                domainUEnd.Add(inputUVDomain2[i].U1);
                domainVStart.Add(inputUVDomain2[i].V0);
                domainVEnd.Add(inputUVDomain2[i].V1);
            }

            // Solve for the original domain2 set intervals
            outSU = new Interval(domainUStart.Min(), domainUStart.Max());
            // These ranges must be taken here, before the remapping blocks overwrite the lists in
            // place; afterwards Min and Max would return remapped values. The set needs at least
            // one domain² here, since Min and Max throw on an empty list.
            outEU = new Interval(domainUEnd.Min(), domainUEnd.Max());
            outSV = new Interval(domainVStart.Min(), domainVStart.Max());
            outEV = new Interval(domainVEnd.Min(), domainVEnd.Max());

            // if inputStartsU loop through each start value and divid it by its total U interval
            if (inputStartsU == true)
            {
                // When every value in the group is equal, the range has zero width and the remap
                // formula would divide by zero, so the values are clamped to the 0 to 1 range
                // instead.
                if (domainUStart.Min() == domainUStart.Max())
                {
                    for (int i = 0; i < domainUStart.Count; i++)
                    {
                        // Example: all starts at 3 become 1, all at -2 become 0, and all at 0.4
                        // stay 0.4.
                        if (domainUStart[i] >= 1)
                        {
                            domainUStart[i] = 1;
                        }
                        else if (domainUStart[i] <= 0)
                        {
                            domainUStart[i] = 0;
                        }
                        else
                        {
                            domainUStart[i] = domainUStart[i];
                        }
                    }
                }
                else
                {
                    // Captured once before the loop, because the loop overwrites the list and
                    // later Min or Max calls would see remapped values.
                    double originalStart = domainUStart.Min();
                    double originalEnd = domainUStart.Max();

                    double minValue = new double();
                    double maxValue = new double();

                    // Swapping the targets turns the same formula into a descending remap: the
                    // group's minimum maps to 1 and its maximum to 0.
                    if (inputInvert == false)
                    {
                        minValue = 0;
                        maxValue = 1;
                    }
                    else
                    {
                        minValue = 1;
                        maxValue = 0;
                    }

                    for (int i = 0; i < domainUStart.Count; i++)
                    {
                        // Linear remap of [originalStart, originalEnd] onto [minValue, maxValue].
                        // Example: starts {2, 4, 6} give 0, 0.5, 1; when inverted, 4 gives 1 + 2 ×
                        // (−1) / 4 = 0.5, while 2 gives 1 and 6 gives 0.
                        domainUStart[i] = minValue +
                            ((domainUStart[i] - originalStart) * (maxValue - minValue)
                            / (originalEnd - originalStart));
                    }
                }
            }
            

            // Iff inputEndsU loop through each end value and divid it by its total U interval
            if (inputEndsU == true)
            {
                // This is the same zero-width check and clamp as for the {u} starts, applied to
                // the {u} end values.
                if (domainUEnd.Min() == domainUEnd.Max())
                {
                    for (int i = 0; i < domainUEnd.Count; i++)
                    {
                        if (domainUEnd[i] >= 1)
                        {
                            domainUEnd[i] = 1;
                        }
                        else if (domainUEnd[i] <= 0)
                        {
                            domainUEnd[i] = 0;
                        }
                        else
                        {
                            domainUEnd[i] = domainUEnd[i];
                        }
                    }
                }
                else
                {
                    // The ends are scaled against their own min and max, not the starts'. Example:
                    // starts {0, 2} and ends {4, 10} turn the domain [2, 4] into [1, 0].
                    double originalStart = domainUEnd.Min();
                    double originalEnd = domainUEnd.Max();

                    double minValue = new double();
                    double maxValue = new double();

                    if (inputInvert == false)
                    {
                        minValue = 0;
                        maxValue = 1;
                    }
                    else
                    {
                        minValue = 1;
                        maxValue = 0;
                    }

                    for (int i = 0; i < domainUEnd.Count; i++)
                    {
                        domainUEnd[i] = minValue +
                            ((domainUEnd[i] - originalStart) * (maxValue - minValue)
                            / (originalEnd - originalStart));
                    }
                }
            }

            // Iff inputStartsV loop through each start value and divid it by its total V interval
            if (inputStartsV == true)
            {
                // This is the same procedure for the {v} start values, independent of both {u}
                // groups.
                if (domainVStart.Min() == domainVStart.Max())
                {
                    for (int i = 0; i < domainVStart.Count; i++)
                    {
                        if (domainVStart[i] >= 1)
                        {
                            domainVStart[i] = 1;
                        }
                        else if (domainVStart[i] <= 0)
                        {
                            domainVStart[i] = 0;
                        }
                        else
                        {
                            domainVStart[i] = domainVStart[i];
                        }
                    }
                }
                else
                {
                    double originalStart = domainVStart.Min();
                    double originalEnd = domainVStart.Max();

                    double minValue = new double();
                    double maxValue = new double();

                    if (inputInvert == false)
                    {
                        minValue = 0;
                        maxValue = 1;
                    }
                    else
                    {
                        minValue = 1;
                        maxValue = 0;
                    }

                    for (int i = 0; i < domainVStart.Count; i++)
                    {
                        domainVStart[i] = minValue +
                            ((domainVStart[i] - originalStart) * (maxValue - minValue)
                            / (originalEnd - originalStart));
                    }
                }
            }


            // Iff inputEndsV loop through each end value and divid it by its total V interval
            if (inputEndsV == true)
            {
                // This is the same procedure for the {v} end values.
                if (domainVEnd.Min() == domainVEnd.Max())
                {
                    for (int i = 0; i < domainVEnd.Count; i++)
                    {
                        if (domainVEnd[i] >= 1)
                        {
                            domainVEnd[i] = 1;
                        }
                        else if (domainVEnd[i] <= 0)
                        {
                            domainVEnd[i] = 0;
                        }
                        else
                        {
                            domainVEnd[i] = domainVEnd[i];
                        }
                    }
                }
                else
                {
                    double originalStart = domainVEnd.Min();
                    double originalEnd = domainVEnd.Max();

                    double minValue = new double();
                    double maxValue = new double();

                    if (inputInvert == false)
                    {
                        minValue = 0;
                        maxValue = 1;
                    }
                    else
                    {
                        minValue = 1;
                        maxValue = 0;
                    }

                    for (int i = 0; i < domainVEnd.Count; i++)
                    {
                        domainVEnd[i] = minValue +
                            ((domainVEnd[i] - originalStart) * (maxValue - minValue)
                            / (originalEnd - originalStart));
                    }
                }
            }

            // Loop through each uvDomain2 value and write it into the output Domain2 list
            for (int i = 0; i < inputUVDomain2.Count; i++)
            {
                // Groups whose toggle was off still hold their original values here, so a domain²
                // can mix remapped and original ends.
                Interval newUDomain = new Interval(domainUStart[i], domainUEnd[i]);
                Interval newVDomain = new Interval(domainVStart[i], domainVEnd[i]);
                outUVDomain2.Add(new UVInterval(newUDomain, newVDomain));
            }

            // Set output variables
            DA.SetDataList(0, outUVDomain2);
            // These intervals were computed before remapping, so they always describe the input
            // set even when Invert or the toggles change the output.
            DA.SetData(1, outSU);
            DA.SetData(2, outEU);
            DA.SetData(3, outSV);
            DA.SetData(4, outEV);
        }

        /// <summary>
        /// Gets the <see cref="Icon"/> representation for this component.
        /// Specifying a 24x24 pixel bitmap with alpha channel.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The icon is loaded from the project's embedded resources.
                return Resources.PfReparamDoms2Icon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper uses this identifier to match saved definitions to this component.
                return new Guid("69b31c61-2478-4c0f-a4a3-f3f89f1e5464");
            }
        }

        /// <summary>
        /// Gets the exposure of this component in the Grasshopper editor.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                // Places the component in the sixth group of the Domain panel, alongside the other
                // components in this folder.
                return GH_Exposure.senary;
            }
        }
    }
}
