/*
 * Builds a connected chain of twisted boxes inside a pipe-like surface from one u-parameter list
 * shared by all four rails. SolveInstance reads the surface, the u-list, four v-values and the
 * weighting and flip flags. The surface, transposed when flipped, is converted to NURBS with 0–1
 * domains, and four iso-curves at constant v1–v4 become the rails. One box is cut between each
 * pair of consecutive u-values, with all four corners of a face at the same u. Each box's far face
 * is the next box's near face. The component is hidden and has a fixed GUID.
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
    public class TwistedBoxPipe_OBSOLETE_2 : GH_Component
    {
        // Initial setup
        public TwistedBoxPipe_OBSOLETE_2()
          : base("Twisted Box Pipe", "TBoxPipe",
                 "Create connected twisted boxes along " +
                 "the inside of a pipe-like surface from domain dividing parameters.",
                 "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// RegisterInputParams fixes input indexes 0–7, which SolveInstance reads by number, so
        /// reordering the inputs means updating both.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Pipe-like surface to create twisted boxes along the inside of", GH_ParamAccess.item);
            // The default of sixteen values from 0 to 1 in steps of 1/15 gives fifteen boxes.
            pManager.AddNumberParameter("Parameters U", "u",
                                        "Division parameters along pipe-like surface {u} domain (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine +
                                        "For best results parameters should be between 0 and 1, in numerical order, and non duplicate"
                                        , GH_ParamAccess.list, new List<double> { 0.0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1.0 });
            // Each v-value picks one rail; the defaults place the rails at quarter steps of the v
            // domain.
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
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {u} distribution is weighted by the input pipe-like surface curvature", GH_ParamAccess.item, false);
            // When true, the surface is transposed before the rails are taken, which reverses the
            // box flow direction.
            pManager.AddBooleanParameter("Flip", "F", "Flip the twisted box flow if they are not flowing in the correct direction along the the inside of the pipe-like surface", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox TBox = new Parameter_TwistedBox();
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

            List<double> ParamsU = new List<double>();
            DA.GetDataList(1, ParamsU);
            double ParamV1 = 0.0;
            DA.GetData(2, ref ParamV1);
            double ParamV2 = 0.0;
            DA.GetData(3, ref ParamV2);
            double ParamV3 = 0.0;
            DA.GetData(4, ref ParamV3);
            double ParamV4 = 0.0;
            DA.GetData(5, ref ParamV4);
            bool W = false;
            DA.GetData(6, ref W);
            bool Flip = false;
            DA.GetData(7, ref Flip);

            List<GH_TwistedBox> TBox = new List<GH_TwistedBox>();

            // make sure list length is correct
            if (ParamsU.Count == 1)
            {
                // A single value t becomes [0, t], giving one box from the u start to t. An empty
                // list makes the loop below run zero times, so an empty list is output.
                ParamsU.Insert(0, 0.0);
            }

            // create nurbs surface
            NurbsSurface NSurf;
            if (Flip)
            {
                // Transpose swaps u and v, so the rails run along the surface's other direction.
                NSurf = Ain.Transpose().ToNurbsSurface();
            }
            else
            {
                NSurf = Ain.ToNurbsSurface();
            }
            Interval Reset = new Interval(0.0, 1.0);
            // Both domains are set to 0–1, so the v-values and u-values read as fractions whatever
            // the surface's original domains were.
            NSurf.SetDomain(0, Reset);
            NSurf.SetDomain(1, Reset);

            // create iso curves
            var Iso1 = NSurf.IsoCurve(0, ParamV1);
            // Each rail is the curve along u at one fixed v. Its domain is also reset to 0–1 so
            // that weighted mode reads the u-values as curve parameters.
            Iso1.Domain = Reset;
            var Iso2 = NSurf.IsoCurve(0, ParamV2);
            Iso2.Domain = Reset;
            var Iso3 = NSurf.IsoCurve(0, ParamV3);
            Iso3.Domain = Reset;
            var Iso4 = NSurf.IsoCurve(0, ParamV4);
            Iso4.Domain = Reset;

            // create twisted boxes
            for (int i = 0; i < (ParamsU.Count - 1); i++)
            {
                // Unweighted mode places corners by fraction of rail length. Weighted mode uses
                // the rail parameter, so its spacing follows the surface's parameterisation.
                if (!W)
                {
                    GH_TwistedBox B = new GH_TwistedBox();
                    // Rails 1–4 give corners 0–3 at ParamsU[i] and corners 4–7 at ParamsU[i + 1].
                    // With the defaults, box 0 spans u 0 to 0.066667 on every rail.
                    B.Corner(0, Iso1.PointAtNormalizedLength(ParamsU[i]));
                    B.Corner(1, Iso2.PointAtNormalizedLength(ParamsU[i]));
                    B.Corner(2, Iso3.PointAtNormalizedLength(ParamsU[i]));
                    B.Corner(3, Iso4.PointAtNormalizedLength(ParamsU[i]));
                    B.Corner(4, Iso1.PointAtNormalizedLength(ParamsU[i + 1]));
                    B.Corner(5, Iso2.PointAtNormalizedLength(ParamsU[i + 1]));
                    B.Corner(6, Iso3.PointAtNormalizedLength(ParamsU[i + 1]));
                    B.Corner(7, Iso4.PointAtNormalizedLength(ParamsU[i + 1]));
                    TBox.Add(B);
                }
                else
                {
                    GH_TwistedBox B = new GH_TwistedBox();
                    // Same corner layout as the unweighted branch, with points found by rail
                    // parameter.
                    B.Corner(0, Iso1.PointAt(ParamsU[i]));
                    B.Corner(1, Iso2.PointAt(ParamsU[i]));
                    B.Corner(2, Iso3.PointAt(ParamsU[i]));
                    B.Corner(3, Iso4.PointAt(ParamsU[i]));
                    B.Corner(4, Iso1.PointAt(ParamsU[i + 1]));
                    B.Corner(5, Iso2.PointAt(ParamsU[i + 1]));
                    B.Corner(6, Iso3.PointAt(ParamsU[i + 1]));
                    B.Corner(7, Iso4.PointAt(ParamsU[i + 1]));
                    TBox.Add(B);
                }
            }

            // Sends all boxes of this solve to the list output together.
            DA.SetDataList(0, TBox);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                {
                    // Component icon taken from the project resources.
                    return Resources.PfTBoxPipeIcon;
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
            get { return new Guid("77532644-fab0-40d2-bc5e-f013751408e1"); }
        }
    }
}
