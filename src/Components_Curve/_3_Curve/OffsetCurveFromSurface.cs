/*
 * Grasshopper component that offsets one curve along the normals of a surface, optionally by a
 * second distance as well, and can close the result with blend caps. SolveInstance reads the five
 * inputs in order. It clamps the cap type to 0..3 and forces it to 0 for closed curves. It then
 * picks one of four branches from whether the second distance is zero and whether caps are wanted.
 * Capped branches blend between curve ends and join the pieces into a loop, while uncapped
 * branches output the offsets as separate curves, all through one list output.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO.Compression;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Braravel;


namespace Braravel.Components.Components_Curve._3_Curve
{
    public class OffsetCurveFromSurface : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the OffsetCurveFromSurface class.
        /// </summary>
        public OffsetCurveFromSurface()
          : base("Offset Curve From Surface", "OffCrvFromSrf",
              "Offset a curve away from a surface by the surface normal directions with the option of offsetting both sides at different distances and capping the ends.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to offset away from surface", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to offset curve away from", GH_ParamAccess.item);
            // Defaults to 1. A value of exactly 0 makes SolveInstance output the input curve
            // unchanged, whatever B and T are.
            pManager.AddNumberParameter("Distance", "D", "Offset distance away from surface", GH_ParamAccess.item, 1);
            // Defaults to 0, meaning no second offset. Both offsets are measured from the input
            // curve, not from each other, so the sign picks the side: with D = 2 and B = -1 the
            // curves lie 2 and 1 units away on opposite sides.
            pManager.AddNumberParameter("Both Sides", "B", "Optional offset distance to offset both sides, use the inverse number of the distance to offset in the opposite direction" + Environment.NewLine + "(so if distance is a positive number then use a negative number and vice versa)", GH_ParamAccess.item, 0);
            // The integer is used directly as an index into blendContinuityList in SolveInstance,
            // so this order must match that list.
            pManager.AddIntegerParameter("Cap Type", "T", "Determines how to cap the curve ends" + Environment.NewLine + Environment.NewLine + "0 = None" + Environment.NewLine + "1 = Linear" + Environment.NewLine + "2 = Tangency" + Environment.NewLine + "3 = Curvature", GH_ParamAccess.item, 1);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // List access because the result can be one curve, two separate curves, or every piece
            // JoinCurves returns.
            pManager.AddCurveParameter("Offset", "O", "Resulting offset curve from surface", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gh_curve = null;
            // A missing or invalid curve ends the solve with no output.
            if (!DA.GetData(0, ref gh_curve)) return;
            if (!gh_curve.IsValid) return;
            Curve curve = null;
            gh_curve.CastTo<Curve>(out curve);
            DA.GetData(0, ref curve);

            GH_Surface gh_surface = null;
            if (!DA.GetData(1, ref gh_surface)) return;
            if (!gh_surface.IsValid) return;
            Surface surface = null;
            gh_surface.CastTo<Surface>(out surface);
            DA.GetData(1, ref surface);

            double distance = 0;
            DA.GetData(2, ref distance);

            double otherSide = 0;
            DA.GetData(3, ref otherSide);

            int caps = 0;
            DA.GetData(4, ref caps);
            List<Curve> offsetCurve = new List<Curve>();

            // An out-of-range cap type falls back to no caps with a warning, which also keeps the
            // blendContinuityList index below in range.
            if (caps < 0 || caps > 3)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid cap type values are 0,1,2,3. None cap type will be used because the current cap value is not in this range.");
                caps = 0;
            }

            // A closed curve has no free ends to cap.
            if (curve.IsClosed)
            {
                caps = 0;
            }

            // Zero distance skips all offsetting, including the second side.
            if (distance == 0)
            {
                offsetCurve.Add(curve);
            }
            else
            {
                // Indexed by cap type. Entry 0 only pads the list so that 1, 2 and 3 map to
                // position, tangency and curvature blends. Index 0 is never read, because the
                // capped branches require caps > 0.
                List<BlendContinuity> blendContinuityList = new List<BlendContinuity>();
                BlendContinuity bcn = BlendContinuity.Position;
                BlendContinuity bct = BlendContinuity.Tangency;
                BlendContinuity bcc = BlendContinuity.Curvature;
                blendContinuityList.Add(bcn);
                blendContinuityList.Add(bcn);
                blendContinuityList.Add(bct);
                blendContinuityList.Add(bcc);

                if (otherSide == 0 && caps == 0)
                {
                    Curve curveO = curve.OffsetNormalToSurface(surface, distance);
                    offsetCurve.Add(curveO);
                }
                else if (otherSide == 0 && caps > 0)
                {
                    Curve curveO = curve.OffsetNormalToSurface(surface, distance);
                    // curOpp refers to the same object as curveO, so the reversal applies to both.
                    // The blends then run from the input's end to the offset's original end, and
                    // from the offset's original start back to the input's start, closing a loop
                    // head to tail.
                    Curve curOpp = curveO;
                    curOpp.Reverse();
                    Curve end = Curve.CreateBlendCurve(curve, curOpp, blendContinuityList[caps]);
                    Curve end2 = Curve.CreateBlendCurve(curveO, curve, blendContinuityList[caps]);
                    List<Curve> joinCrvRaw = new List<Curve>();
                    joinCrvRaw.Add(curve);
                    joinCrvRaw.Add(end);
                    joinCrvRaw.Add(curveO);
                    joinCrvRaw.Add(end2);
                    Curve[] joinCrv = Curve.JoinCurves(joinCrvRaw);
                    // Every joined piece is output, so the list can hold one closed loop or
                    // several open pieces.
                    offsetCurve.AddRange(joinCrv);
                }
                else if (otherSide != 0 && caps == 0)
                {
                    // Without caps the two offsets are output as separate curves, and the input
                    // curve itself is left out.
                    Curve curveO = curve.OffsetNormalToSurface(surface, distance);
                    Curve curveOS = curve.OffsetNormalToSurface(surface, otherSide);
                    offsetCurve.Add(curveO);
                    offsetCurve.Add(curveOS);
                }
                else if (otherSide != 0 && caps > 0)
                {
                    // Here the caps bridge the two offsets instead of the input curve, which is
                    // not part of the result. The same shared-reference reversal of curveO orders
                    // the loop.
                    Curve curveO = curve.OffsetNormalToSurface(surface, distance);
                    Curve curveOS = curve.OffsetNormalToSurface(surface, otherSide);
                    Curve curOpp = curveO;
                    curOpp.Reverse();
                    Curve end = Curve.CreateBlendCurve(curveOS, curOpp, blendContinuityList[caps]);
                    Curve end2 = Curve.CreateBlendCurve(curveO, curveOS, blendContinuityList[caps]);
                    List<Curve> joinCrvRaw = new List<Curve>();
                    joinCrvRaw.Add(curveO);
                    joinCrvRaw.Add(end);
                    joinCrvRaw.Add(curveOS);
                    joinCrvRaw.Add(end2);
                    Curve[] joinCrv = Curve.JoinCurves(joinCrvRaw);
                    offsetCurve.AddRange(joinCrv);
                }
            }

            DA.SetDataList(0, offsetCurve);
        }

        protected override System.Drawing.Bitmap Icon => Braravel.Properties.Resources.PfOffCrvSrfIcon;
        
        /// <summary>
        /// Places the component in the fourth group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Grasshopper matches saved definitions to the component by this id, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("bed04488-e4a9-4364-98c9-7a69954f3f4a");
    }
}
