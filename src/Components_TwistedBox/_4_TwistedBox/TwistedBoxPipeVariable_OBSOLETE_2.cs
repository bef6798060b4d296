/*
 * Builds a connected chain of twisted boxes inside a pipe-like surface, where each of the four
 * corner rails has its own list of u-parameters. SolveInstance reads the surface, the four
 * u-lists, four v-values and the weighting and flip flags, then pads the u-lists to a common
 * length. The surface, transposed when flipped, is converted to NURBS with 0–1 domains, and four
 * iso-curves at constant v1–v4 become the rails. One box is cut between each pair of consecutive
 * list positions, with corner k taken from rail k at that rail's own u-value. Consecutive boxes
 * share a face. The component is hidden and has a fixed GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using Braravel.Properties;
using SquishyXMorphs;


namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Unlike the single-list pipe component, each rail here has its own u-parameters, so box faces
    /// can be skewed across the four rails.
    /// </summary>
    public class TwistedBoxPipeVariable_OBSOLETE_2 : GH_Component
    {
        // Initial setup
        public TwistedBoxPipeVariable_OBSOLETE_2()
          : base("Twisted Box Pipe Variable", "TBoxPipeVar",
                 "Create connected twisted boxes along the inside of a pipe-like surface " +
                 "from a separate set of {u} domain dividing parameters for each {v} parameter.",
                 "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// RegisterInputParams fixes input indexes 0–10, which SolveInstance reads by number, so
        /// reordering the inputs means updating both.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Pipe-like surface to create twisted boxes along the inside of", GH_ParamAccess.item);
            // Each u-list defaults to sixteen values from 0 to 1 in steps of 1/15 (rounded to six
            // places), which gives fifteen boxes.
            pManager.AddNumberParameter("Parameters U1", "u¹",
                                        "Division parameters along pipe-like surface {u} domain at paramater {v1} (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {u} lists"
                                        , GH_ParamAccess.list, new List<double> { 0.0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.0 });
            pManager.AddNumberParameter("Parameters U2", "u²",
                                        "Division parameters along pipe-like surface {u} domain at paramater {v2} (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {u} lists"
                                        , GH_ParamAccess.list, new List<double> { 0.0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.0 });
            pManager.AddNumberParameter("Parameters U3", "u³",
                                        "Division parameters along pipe-like surface {u} domain at paramater {v3} (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {u} lists"
                                        , GH_ParamAccess.list, new List<double> { 0.0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.0 });
            pManager.AddNumberParameter("Parameters U4", "u⁴",
                                        "Division parameters along pipe-like surface {u} domain at paramater {v4} (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {u} lists"
                                        , GH_ParamAccess.list, new List<double> { 0.0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.0 });
            // Each v-value is a single item that picks one iso-curve rail; the defaults 0, 0.25,
            // 0.5 and 0.75 space the rails at quarter steps of the v domain.
            pManager.AddNumberParameter("Parameter V1", "v¹",
                                        "Division parameter along pipe-like surface {v} domain that the first and fifth corners of the twisted boxes are on" + Environment.NewLine +
                                        "(0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results parameter should be between 0 and 1 and be the lowest number of the {v} parameters"
                                        , GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Parameter V2", "v²", "Division parameter along pipe-like surface {v} domain that the second and sixth corners of the twisted boxes are on" + Environment.NewLine +
                                        "(0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results parameter should be between 0 and 1 and be a larger number than parameter {v1} but a lower number than parameter {v3}"
                                        , GH_ParamAccess.item, 0.25);
            pManager.AddNumberParameter("Parameter V3", "v³", "Division parameter along pipe-like surface {v} domain that the third and seventh corners of the twisted boxes are on" + Environment.NewLine +
                                        "(0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results parameter should be between 0 and 1 and be a larger number than parameter {v2} but a lower number than parameter {v4}"
                                        , GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Parameter V4", "v⁴", "Division parameter along pipe-like surface {v} domain that the fourth and eigth corners of the twisted boxes are on" + Environment.NewLine +
                                        "(0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results parameter should be between 0 and 1 and be the largest number of the {v} parameters"
                                        , GH_ParamAccess.item, 0.75);
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {u} distributions are weighted by the input pipe-like surface curvature", GH_ParamAccess.item, false);
            // Flip transposes the surface before the rails are extracted; see the surface step in
            // SolveInstance.
            pManager.AddBooleanParameter("Flip", "F", "Flip the twisted box flow if they are not flowing in the correct direction along the the inside of the pipe-like surface", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox TBox = new Parameter_TwistedBox();
            // List access sends all boxes from one surface out together.
            pManager.AddParameter(TBox, "Twisted Boxes", "TB", "Resulting twisted boxes along the inside of the pipe-like surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface A = null;
            // Stops without output when the surface is missing or invalid.
            if (!DA.GetData(0, ref A)) { return; }
            if (!A.IsValid) { return; }
            Surface Ain = null;
            A.CastTo(out Ain);
            DA.GetData(0, ref Ain);

            List<double> ParamsU1 = new List<double>();
            DA.GetDataList(1, ParamsU1);
            List<double> ParamsU2 = new List<double>();
            DA.GetDataList(2, ParamsU2);
            List<double> ParamsU3 = new List<double>();
            DA.GetDataList(3, ParamsU3);
            List<double> ParamsU4 = new List<double>();
            DA.GetDataList(4, ParamsU4);
            double ParamV1 = 0.0;
            DA.GetData(5, ref ParamV1);
            double ParamV2 = 0.0;
            DA.GetData(6, ref ParamV2);
            double ParamV3 = 0.0;
            DA.GetData(7, ref ParamV3);
            double ParamV4 = 0.0;
            DA.GetData(8, ref ParamV4);
            bool W = false;
            DA.GetData(9, ref W);
            bool Flip = false;
            DA.GetData(10, ref Flip);

            List<GH_TwistedBox> TBox = new List<GH_TwistedBox>();

            // make sure list lengths are the same
            if (ParamsU1.Count == 1)
            {
                // A single value t becomes [0, t], so that rail gets one step from its start to t.
                // The same rule applies to each of the four lists below.
                ParamsU1.Insert(0, 0.0);
            }

            if (ParamsU2.Count == 1)
            {
                ParamsU2.Insert(0, 0.0);
            }

            if (ParamsU3.Count == 1)
            {
                ParamsU3.Insert(0, 0.0);
            }

            if (ParamsU4.Count == 1)
            {
                ParamsU4.Insert(0, 0.0);
            }

            // MaxCount is the length of the longest list after the single-value fix. It sets how
            // many boxes are made, MaxCount − 1.
            int MaxCount = 0;
            List<int> ParamLengths = new List<int>();
            ParamLengths.Add(ParamsU1.Count);
            ParamLengths.Add(ParamsU2.Count);
            ParamLengths.Add(ParamsU3.Count);
            ParamLengths.Add(ParamsU4.Count);
            MaxCount = ParamLengths.Max();

            // Shorter lists are padded by repeating their last value. For example, with 16 values
            // in U1 and U2 = [0, 0.5, 1], U2 gains 13 copies of 1.0, so in boxes 2–14 both rail-2
            // corners sit at the end of rail 2.
            if (MaxCount > ParamsU1.Count)
            {
                int AddCount = Math.Abs(MaxCount - ParamsU1.Count);
                for (int i = 0; i < AddCount; i++)
                {
                    ParamsU1.Add(ParamsU1[ParamsU1.Count - 1]);
                }
            }

            if (MaxCount > ParamsU2.Count)
            {
                int AddCount = Math.Abs(MaxCount - ParamsU2.Count);
                for (int i = 0; i < AddCount; i++)
                {
                    ParamsU2.Add(ParamsU2[ParamsU2.Count - 1]);
                }
            }

            if (MaxCount > ParamsU3.Count)
            {
                int AddCount = Math.Abs(MaxCount - ParamsU3.Count);
                for (int i = 0; i < AddCount; i++)
                {
                    ParamsU3.Add(ParamsU3[ParamsU3.Count - 1]);
                }
            }

            if (MaxCount > ParamsU4.Count)
            {
                int AddCount = Math.Abs(MaxCount - ParamsU4.Count);
                for (int i = 0; i < AddCount; i++)
                {
                    ParamsU4.Add(ParamsU4[ParamsU4.Count - 1]);
                }
            }

            // create nurbs surface
            NurbsSurface NSurf;
            if (Flip)
            {
                // Transpose swaps u and v, so the rails run along the surface's other direction
                // and the boxes flow the other way.
                NSurf = Ain.Transpose().ToNurbsSurface();
            }
            else
            {
                NSurf = Ain.ToNurbsSurface();
            }
            Interval Reset = new Interval(0.0, 1.0);
            // Both domains are set to 0–1, so the v-values and u-lists read as fractions whatever
            // the surface's own domains were.
            NSurf.SetDomain(0, Reset);
            NSurf.SetDomain(1, Reset);

            // create iso curves
            var Iso1 = NSurf.IsoCurve(0, ParamV1);
            // IsoCurve(0, v) gives the curve along which u varies while v stays fixed, which is
            // the rail at v1. Its domain is reset to 0–1 so that weighted mode can use the
            // u-values as curve parameters directly.
            Iso1.Domain = Reset;
            var Iso2 = NSurf.IsoCurve(0, ParamV2);
            Iso2.Domain = Reset;
            var Iso3 = NSurf.IsoCurve(0, ParamV3);
            Iso3.Domain = Reset;
            var Iso4 = NSurf.IsoCurve(0, ParamV4);
            Iso4.Domain = Reset;

            // create twisted boxes
            for (int i = 0; i < (MaxCount - 1); i++)
            {
                // Unweighted mode places corners by fraction of each rail's length. Weighted mode
                // uses the rail parameter instead, so its spacing follows the surface's
                // parameterisation.
                if (!W)
                {
                    GH_TwistedBox B = new GH_TwistedBox();
                    // Corner k comes from rail k at that rail's own u-value, so the near face
                    // (corners 0–3) can be skewed across the rails. Corners 4–7 use index i + 1
                    // and become the next box's near face.
                    B.Corner(0, Iso1.PointAtNormalizedLength(ParamsU1[i]));
                    B.Corner(1, Iso2.PointAtNormalizedLength(ParamsU2[i]));
                    B.Corner(2, Iso3.PointAtNormalizedLength(ParamsU3[i]));
                    B.Corner(3, Iso4.PointAtNormalizedLength(ParamsU4[i]));
                    B.Corner(4, Iso1.PointAtNormalizedLength(ParamsU1[i + 1]));
                    B.Corner(5, Iso2.PointAtNormalizedLength(ParamsU2[i + 1]));
                    B.Corner(6, Iso3.PointAtNormalizedLength(ParamsU3[i + 1]));
                    B.Corner(7, Iso4.PointAtNormalizedLength(ParamsU4[i + 1]));
                    TBox.Add(B);
                }
                else
                {
                    GH_TwistedBox B = new GH_TwistedBox();
                    // Same corner layout as the unweighted branch, with points found by rail
                    // parameter.
                    B.Corner(0, Iso1.PointAt(ParamsU1[i]));
                    B.Corner(1, Iso2.PointAt(ParamsU2[i]));
                    B.Corner(2, Iso3.PointAt(ParamsU3[i]));
                    B.Corner(3, Iso4.PointAt(ParamsU4[i]));
                    B.Corner(4, Iso1.PointAt(ParamsU1[i + 1]));
                    B.Corner(5, Iso2.PointAt(ParamsU2[i + 1]));
                    B.Corner(6, Iso3.PointAt(ParamsU3[i + 1]));
                    B.Corner(7, Iso4.PointAt(ParamsU4[i + 1]));
                    TBox.Add(B);
                }
            }

            // Sends every box of this surface at once to the list output.
            DA.SetDataList(0, TBox);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                {
                    // Component icon taken from the project resources.
                    return Resources.PfTBoxPipeVarIcon;
                }
            }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps this component off the toolbar panel.
            get { return GH_Exposure.hidden; }
        }

        public override System.Guid ComponentGuid
        {
            // Saved definitions find this component type by this GUID, so it must stay unchanged.
            get { return new Guid("32c01958-c9a1-4e6d-b1df-f4e62c12145b"); }
        }
    }
}
