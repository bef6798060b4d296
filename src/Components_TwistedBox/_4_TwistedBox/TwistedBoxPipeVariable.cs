/*
 * Places a row of twisted boxes along the inside of a pipe-like surface. Four isocurves are taken
 * at four v parameters of the surface, and each of four u parameter lists divides one of those
 * curves. Parameters i and i + 1 on all four curves give the eight corners of box i. The u lists
 * are first padded to equal length so a single index walks them together. Two switches choose
 * whether the surface is transposed first and whether u values are read as fractions of arc length
 * or as raw curve parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Grasshopper component producing one twisted box per pair of consecutive u parameters.
    /// </summary>
    public class TwistedBoxPipeVariable : GH_Component
    {
        public TwistedBoxPipeVariable() : base("Twisted Box Pipe Variable", "TBoxPipeVar", "Create connected twisted boxes along the inside of a pipe-like surface from a separate set of {u} domain dividing parameters for each {v} parameter.", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Pipe-like surface to create twisted boxes along the inside of", GH_ParamAccess.item);
            // The default sixteen values divide each curve into fifteen equal steps, yielding
            // fifteen boxes.
            pManager.AddNumberParameter("Parameters U1", "u¹", "Division parameters along pipe-like surface {u} domain at paramater {v1} (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {u} lists", GH_ParamAccess.list, new List<double> { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1 });
            pManager.AddNumberParameter("Parameters U2", "u²", "Division parameters along pipe-like surface {u} domain at paramater {v2} (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {u} lists", GH_ParamAccess.list, new List<double> { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1 });
            pManager.AddNumberParameter("Parameters U3", "u³", "Division parameters along pipe-like surface {u} domain at paramater {v3} (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {u} lists", GH_ParamAccess.list, new List<double> { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1 });
            pManager.AddNumberParameter("Parameters U4", "u⁴", "Division parameters along pipe-like surface {u} domain at paramater {v4} (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, non duplicate, and have the same amount of parameters as the other parameter {u} lists", GH_ParamAccess.list, new List<double> { 0.0, 0.066667, 0.133333, 0.2, 0.266667, 0.333333, 0.4, 0.466667, 0.533333, 0.6, 0.666667, 0.733333, 0.8, 0.866667, 0.933333, 1 });
            // Each v parameter picks one isocurve of the surface after its domain is reset to [0,
            // 1], so the value is a normalized position across the v direction.
            pManager.AddNumberParameter("Parameter V1", "v¹", "Division parameter along pipe-like surface {v} domain that the first and fifth corners of the twisted boxes are on" + Environment.NewLine + "(0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results parameter should be between 0 and 1 and be the lowest number of the {v} parameters", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Parameter V2", "v²", "Division parameter along pipe-like surface {v} domain that the second and sixth corners of the twisted boxes are on" + Environment.NewLine + "(0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results parameter should be between 0 and 1 and be a larger number than parameter {v1} but a lower number than parameter {v3}", GH_ParamAccess.item, 0.25);
            pManager.AddNumberParameter("Parameter V3", "v³", "Division parameter along pipe-like surface {v} domain that the third and seventh corners of the twisted boxes are on" + Environment.NewLine + "(0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results parameter should be between 0 and 1 and be a larger number than parameter {v2} but a lower number than parameter {v4}", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Parameter V4", "v⁴", "Division parameter along pipe-like surface {v} domain that the fourth and eigth corners of the twisted boxes are on" + Environment.NewLine + "(0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results parameter should be between 0 and 1 and be the largest number of the {v} parameters", GH_ParamAccess.item, 0.75);
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {u} distributions are weighted by the input pipe-like surface curvature", GH_ParamAccess.item, false);
            // Flip transposes the surface before sampling, swapping its u and v directions so the
            // isocurves run the other way around the pipe.
            pManager.AddBooleanParameter("Flip", "F", "Flip the twisted box flow if they are not flowing in the correct direction along the the inside of the pipe-like surface", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox parameter_twmorphbox = new Parameter_TwistedBox();
            pManager.AddParameter(parameter_twmorphbox, "Twisted Boxes", "TB", "Resulting twisted boxes along the inside of the pipe-like surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get input surface
            GH_Surface inputSurface = null;
            // Without a valid surface the component returns before setting any output.
            if (!(DA.GetData<GH_Surface>(0, ref inputSurface))) { return; }
            if (!(inputSurface.IsValid)) { return; }

            Surface inputSurfaceUnwrapped = null;
            // The goo is unwrapped to a RhinoCommon Surface, which the transpose and NURBS
            // conversion below work on.
            inputSurface.CastTo<Surface>(out inputSurfaceUnwrapped);
            DA.GetData<Surface>(0, ref inputSurfaceUnwrapped);
            
            // Get other inputs
            var uu1Params = new List<double>();
            DA.GetDataList<double>(1, uu1Params);
            var uu2Params = new List<double>();
            DA.GetDataList<double>(2, uu2Params);
            var uu3Params = new List<double>();
            DA.GetDataList<double>(3, uu3Params);
            var uu4Params = new List<double>();
            DA.GetDataList<double>(4, uu4Params);

            double v1Param = 0.0; DA.GetData<double>(5, ref v1Param);
            double v2Param = 0.0; DA.GetData<double>(6, ref v2Param);
            double v3Param = 0.0; DA.GetData<double>(7, ref v3Param);
            double v4Param = 0.0; DA.GetData<double>(8, ref v4Param);

            bool weightedBool = false; DA.GetData<bool>(9, ref weightedBool);
            bool flipBool = false; DA.GetData<bool>(10, ref flipBool);

            // Declare output
            List<GH_TwistedBox> outputTBoxes = new List<GH_TwistedBox>();

            // Sanitize input
            if (uu1Params.Count == 1)
            {
                // A lone value is turned into a span starting at 0.0: [0.4] becomes [0.0, 0.4],
                // one box wide.
                uu1Params.Insert(0, 0.0);
            }
            if (uu2Params.Count == 1)
            {
                uu2Params.Insert(0, 0.0);
            }
            if (uu3Params.Count == 1)
            {
                uu3Params.Insert(0, 0.0);
            }
            if (uu4Params.Count == 1)
            {
                uu4Params.Insert(0, 0.0);
            }

            // Finds the longest u list. The loop at the end runs once per consecutive pair of that
            // length.
            var maxNumParams = 0;
            List<int> testInts = new List<int>();
            testInts.Add(uu1Params.Count);
            testInts.Add(uu2Params.Count);
            testInts.Add(uu3Params.Count);
            testInts.Add(uu4Params.Count);
            maxNumParams = testInts.Max();

            // Shorter lists are padded by repeating their last value. If u1 is [0, 0.5, 1] and
            // another list has five values, u1 becomes [0, 0.5, 1, 1, 1]. For the padded steps
            // both u1 corners of a box land on the same curve point, so those boxes collapse along
            // that edge.
            if (maxNumParams > uu1Params.Count)
            {
                var tempCountDif = Math.Abs(maxNumParams - uu1Params.Count);
                for(int i = 0; i < tempCountDif; i++)
                {
                    uu1Params.Add(uu1Params[uu1Params.Count - 1]);
                }
            }
            if (maxNumParams > uu2Params.Count)
            {
                var tempCountDif = Math.Abs(maxNumParams - uu2Params.Count);
                for (int i = 0; i < tempCountDif; i++)
                {
                    uu2Params.Add(uu2Params[uu2Params.Count - 1]);
                }
            }
            if (maxNumParams > uu3Params.Count)
            {
                var tempCountDif = Math.Abs(maxNumParams - uu3Params.Count);
                for (int i = 0; i < tempCountDif; i++)
                {
                    uu3Params.Add(uu3Params[uu3Params.Count - 1]);
                }
            }
            if (maxNumParams > uu4Params.Count)
            {
                var tempCountDif = Math.Abs(maxNumParams - uu4Params.Count);
                for (int i = 0; i < tempCountDif; i++)
                {
                    uu4Params.Add(uu4Params[uu4Params.Count - 1]);
                }
            }

            // Unwrap and transpose input pipe-like surface
            NurbsSurface inputSurfaceNurbs;
            if (flipBool)
            {
                // Transpose swaps the surface directions before conversion to NURBS, so the
                // isocurves taken below run along what was the v direction.
                inputSurfaceNurbs = inputSurfaceUnwrapped.Transpose().ToNurbsSurface();
            }
            else
            {
                inputSurfaceNurbs = inputSurfaceUnwrapped.ToNurbsSurface();
            }

            // Resetting both domains to [0, 1] lets the normalized v inputs be used directly as
            // isocurve parameters.
            var interSOne = new Interval(0.0, 1.0);
            inputSurfaceNurbs.SetDomain(0, interSOne);
            inputSurfaceNurbs.SetDomain(1, interSOne);

            // Get parameter isocurves
            var paramV1Curve = inputSurfaceNurbs.IsoCurve(0, v1Param);
            // The curve domain is also set to [0, 1], so that in weighted mode the u inputs can go
            // straight to PointAt.
            paramV1Curve.Domain = interSOne;
            var paramV2Curve = inputSurfaceNurbs.IsoCurve(0, v2Param);
            paramV2Curve.Domain = interSOne;
            var paramV3Curve = inputSurfaceNurbs.IsoCurve(0, v3Param);
            paramV3Curve.Domain = interSOne;
            var paramV4Curve = inputSurfaceNurbs.IsoCurve(0, v4Param);
            paramV4Curve.Domain = interSOne;

            // Box i uses parameters i and i + 1 of every u list, so maxNumParams values give
            // maxNumParams - 1 boxes.
            for (int i = 0; i < maxNumParams - 1; i++)
            {
                // Unweighted mode places corners by fraction of curve length, so evenly spaced u
                // values give evenly spaced points along the curve. A value of 0.5 is the midpoint
                // by length.
                if (!(weightedBool))
                {
                    // Create twisted box
                    GH_TwistedBox twistedBox = new GH_TwistedBox();
                    // Corners 0 to 3 come from the v2 and v3 curves, and corners 4 to 7 from the
                    // v1 and v4 curves. Corner k + 4 takes the same u index as corner k, pairing
                    // v2 with v1 and v3 with v4.
                    twistedBox.Corner(0, paramV2Curve.PointAtNormalizedLength(uu2Params[i]));
                    twistedBox.Corner(1, paramV3Curve.PointAtNormalizedLength(uu3Params[i]));
                    twistedBox.Corner(2, paramV3Curve.PointAtNormalizedLength(uu3Params[i + 1]));
                    twistedBox.Corner(3, paramV2Curve.PointAtNormalizedLength(uu2Params[i + 1]));
                    twistedBox.Corner(4, paramV1Curve.PointAtNormalizedLength(uu1Params[i]));
                    twistedBox.Corner(5, paramV4Curve.PointAtNormalizedLength(uu4Params[i]));
                    twistedBox.Corner(6, paramV4Curve.PointAtNormalizedLength(uu4Params[i + 1]));
                    twistedBox.Corner(7, paramV1Curve.PointAtNormalizedLength(uu1Params[i + 1]));

                    outputTBoxes.Add(twistedBox);
                }
                else
                {
                    // Create twisted box
                    GH_TwistedBox twistedBox = new GH_TwistedBox();
                    // Weighted mode passes the same values to PointAt, so spacing follows the
                    // curve's parameterization on [0, 1] rather than its length.
                    twistedBox.Corner(0, paramV2Curve.PointAt(uu2Params[i]));
                    twistedBox.Corner(1, paramV3Curve.PointAt(uu3Params[i]));
                    twistedBox.Corner(2, paramV3Curve.PointAt(uu3Params[i + 1]));
                    twistedBox.Corner(3, paramV2Curve.PointAt(uu2Params[i + 1]));
                    twistedBox.Corner(4, paramV1Curve.PointAt(uu1Params[i]));
                    twistedBox.Corner(5, paramV4Curve.PointAt(uu4Params[i]));
                    twistedBox.Corner(6, paramV4Curve.PointAt(uu4Params[i + 1]));
                    twistedBox.Corner(7, paramV1Curve.PointAt(uu1Params[i + 1]));

                    outputTBoxes.Add(twistedBox);
                }
            }

            // Boxes are output in increasing u index order.
            DA.SetDataList(0, outputTBoxes);
        }

        

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxPipeVarIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Quarternary exposure places the component in the fourth group of the Twisted Box
                // panel.
                return GH_Exposure.quarternary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper matches this GUID when reopening saved definitions, so changing it
                // would detach existing instances of the component.
                return new Guid("18967a07-9b6c-4c03-9203-775efb63e1af");
            }
        }
    }
}
