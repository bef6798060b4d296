/*
 * Offsets one curve in a plane by a distance, can add a second offset at another distance, and can
 * close the result into a loop by blending caps between the ends. SolveInstance reads the six
 * inputs and resets out-of-range kink and cap selectors to 0. It then picks one of four branches,
 * depending on whether the second distance is zero and whether capping is on. The kink and cap
 * selectors index small lookup lists of RhinoCommon corner styles and blend continuities. Capped
 * results are assembled from pieces and joined, so the output list can hold one closed loop or
 * several loose curves.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace Braravel.Components.Components_Curve._4_Curve
{
    /// <summary>
    /// Represents a Braravel Grasshopper component.
    /// </summary>
    public class OffsetCurve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OffsetCurve"/> class.
        /// </summary>
        public OffsetCurve()
            : base("Offset Curve", "OffCrv", "Offset a curve with the option of offsetting both sides at different distances and capping the ends.", "Braravel", "Curve")
        {
        }

        //Inputs
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The order of registration fixes the indices 0 to 5 that SolveInstance reads with
            // DA.GetData.
            pManager.AddCurveParameter("Curve", "C", "Curve to offset", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane for offset operation", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1);
            // The default of 0 is the value SolveInstance treats as no second offset.
            pManager.AddNumberParameter("Both Sides", "B", "Optional offset distance to offset both sides, use the inverse number of the distance to offset in the opposite direction" + Environment.NewLine + "(so if distance is a positive number then use a negative number and vice versa)", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Kinks", "K", "If the curve has kinks, determines how they are offset" + Environment.NewLine + Environment.NewLine + "0 = Sharp" + Environment.NewLine + "1 = Round" + Environment.NewLine + "2 = Smooth" + Environment.NewLine + "3 = Chamfer", GH_ParamAccess.item, 0);
            // The default is 1, so an unconnected cap input gives linear caps on open curves.
            pManager.AddIntegerParameter("Cap Type", "T", "Determines how to cap the curve ends" + Environment.NewLine + Environment.NewLine + "0 = None" + Environment.NewLine + "1 = Linear" + Environment.NewLine + "2 = Tangency" + Environment.NewLine + "3 = Curvature", GH_ParamAccess.item, 1);
        }
        //Outputs
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output is a list because Offset and JoinCurves can each return several curves.
            pManager.AddCurveParameter("Offset", "O", "Resulting offset curve", GH_ParamAccess.list);
        }
        
        //Main
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gCurve = null;
            // With no curve, or an invalid one, the solve ends here and sets no output.
            if (!DA.GetData(0, ref gCurve) || !gCurve.IsValid) return;
            Curve Curve = null;
            gCurve.CastTo(out Curve); 
            DA.GetData(0, ref Curve);

            Plane Plane = new Plane();
            DA.GetData(1, ref Plane);

            double DistA = 0;
            DA.GetData(2, ref DistA);

            double DistB = 0;
            DA.GetData(3, ref DistB);

            int Kinks = 0;
            DA.GetData(4, ref Kinks);

            int CapType = 0;
            DA.GetData(5, ref CapType);

            List<Curve> Curves = new List<Curve>();

            // Out-of-range selectors are reset to 0 with a remark because both are used as list
            // indices below, and any value outside 0 to 3 would index past the lists.
            if (CapType < 0 || CapType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid cap type values are 0,1,2,3. None cap type will be used because the current cap value is not in this range.");
                CapType = 0;
            }
            if (Kinks < 0 || Kinks > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid kink values are 0,1,2,3. Sharp kink will be used because the current kink value is not in this range.");
                Kinks = 0;
            }
            // A closed curve has no ends to cap, so capping is switched off and only the uncapped
            // branches can run.
            if (Curve.IsClosed)
            {
                CapType = 0;
            }
            // A zero first distance passes the input curve through unchanged, and the second
            // distance and cap type are then ignored.
            if (DistA == 0)
            {
                Curves.Add(Curve);
            }
            else
            {
                // The order matches the Kinks input, so Kinks 0 to 3 select Sharp, Round, Smooth
                // and Chamfer.
                List<CurveOffsetCornerStyle> cornerStyles = new List<CurveOffsetCornerStyle>();
                CurveOffsetCornerStyle sharp = CurveOffsetCornerStyle.Sharp;
                CurveOffsetCornerStyle round = CurveOffsetCornerStyle.Round;
                CurveOffsetCornerStyle smooth = CurveOffsetCornerStyle.Smooth;
                CurveOffsetCornerStyle chamfer = CurveOffsetCornerStyle.Chamfer;
                cornerStyles.Add(sharp);
                cornerStyles.Add(round);
                cornerStyles.Add(smooth);
                cornerStyles.Add(chamfer);
                // This list is indexed by CapType. Position appears twice so that cap type 1
                // (Linear) gets a position-only blend, while 2 gives tangency and 3 gives
                // curvature. Index 0 is never read, because cap type 0 skips blending.
                List<BlendContinuity> blendContinuity = new List<BlendContinuity>();
                BlendContinuity Cont0 = BlendContinuity.Position;
                BlendContinuity Cont1 = BlendContinuity.Tangency;
                BlendContinuity Cont2 = BlendContinuity.Curvature;
                blendContinuity.Add(Cont0);
                blendContinuity.Add(Cont0);
                blendContinuity.Add(Cont1);
                blendContinuity.Add(Cont2);
                // Exactly one of the four branches runs: a zero DistB means one offset and a
                // nonzero DistB means two, while CapType 0 or above 0 decides whether caps are
                // built.
                if (DistB == 0 && CapType == 0)
                {
                    // The offset is made in the given plane at the document tolerance, and the
                    // sign of DistA chooses the side.
                    Curve[] offset = Curve.Offset(Plane,DistA, DocumentTolerance(), cornerStyles[Kinks]);
                    // Only null counts as failure here, so an empty array simply adds nothing to
                    // the output.
                    if (offset == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The curve could not be offset.");
                        return;
                    }
                    Curves.AddRange(offset);
                }
                else if (DistB == 0 && CapType > 0)
                {
                    Curve[] offset = Curve.Offset(Plane, DistA, DocumentTolerance(), cornerStyles[Kinks]);
                    // Empty results are rejected as well, because this branch reads offset[0] and
                    // the last piece.
                    if (offset == null || offset.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The curve could not be offset.");
                        return;
                    }
                    // The pieces come ordered from the start of the curve to its end; reversing
                    // their order and each piece makes the offset run from the curve's end back to
                    // its start. Reverse works on offset[0] in place, so the first offset piece
                    // that is joined below is also reversed.
                    Array.Reverse(offset);
                    for (int i = 1; i < offset.Length; i++) { offset[i].Reverse(); }
                    Curve offsetReverse = offset[0];
                    offsetReverse.Reverse();
                    // capB blends from the end of the input curve into the start of the reversed
                    // offset, which lies next to that end. capA blends from the end of the last
                    // reversed piece, which lies next to the curve's start, back into the curve's
                    // start.
                    Curve capB = Curve.CreateBlendCurve(Curve, offsetReverse, blendContinuity[CapType]);
                    Curve capA = Curve.CreateBlendCurve(offset[offset.Length - 1], Curve, blendContinuity[CapType]);
                    List<Curve> Join = new List<Curve>();
                    // The order input curve, capB, offset pieces, capA traces one loop that
                    // JoinCurves can close.
                    Join.Add(Curve);
                    Join.Add(capB);
                    Join.AddRange(offset);
                    Join.Add(capA);
                    // If the blends and pieces do not meet within tolerance, JoinCurves returns
                    // several curves and all of them are output.
                    Curve[] Joined = Curve.JoinCurves(Join);
                    Curves.AddRange(Joined);
                }
                else if (DistB != 0 && CapType == 0)
                {
                    // Both offsets use the same plane and corner style. A DistB with the opposite
                    // sign to DistA lands on the other side, and a DistB with the same sign gives
                    // a second offset on the same side.
                    Curve[] offsetA = Curve.Offset(Plane,DistA, DocumentTolerance(), cornerStyles[Kinks]);
                    Curve[] offsetB = Curve.Offset(Plane,DistB, DocumentTolerance(), cornerStyles[Kinks]);
                    // As in the single-offset branch, empty arrays pass and only null fails.
                    if (offsetA == null || offsetB == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The curve could not be offset.");
                        return;
                    }
                    Curves.AddRange(offsetA);
                    Curves.AddRange(offsetB);
                }
                else if (DistB != 0 && CapType > 0)
                {
                    Curve[] offsetA = Curve.Offset(Plane,DistA, DocumentTolerance(), cornerStyles[Kinks]);
                    Curve[] offsetB = Curve.Offset(Plane,DistB, DocumentTolerance(), cornerStyles[Kinks]);
                    if (offsetA == null || offsetA.Length == 0 || offsetB == null || offsetB.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The curve could not be offset.");
                        return;
                    }
                    // offsetA[0] is reversed in place, so this same reversed piece is the one
                    // added to the join list below.
                    Curve offsetAReverse = offsetA[0];
                    offsetAReverse.Reverse();
                    // Take single-piece offsets as an example. offsetB runs from the curve's start
                    // side to its end side, and the reversed offsetA runs back. capB therefore
                    // bridges the end side from offsetB to offsetA, and capA bridges the start
                    // side from offsetA's end to offsetB's start.
                    Curve capB = Curve.CreateBlendCurve(offsetB[0], offsetAReverse, blendContinuity[CapType]);
                    Curve capA = Curve.CreateBlendCurve(offsetA[offsetA.Length - 1], offsetB[0], blendContinuity[CapType]);
                    List<Curve> Join = new List<Curve>();
                    // The join order is offsetA, capB, offsetB, capA, which closes one loop for
                    // single pieces; the input curve itself is not part of this loop.
                    Join.AddRange(offsetA);
                    Join.Add(capB);
                    Join.AddRange(offsetB);
                    Join.Add(capA);
                    Curve[] Joined = Curve.JoinCurves(Join);
                    Curves.AddRange(Joined);
                }


            }
            // Every branch that does not return early reaches this line, so the output holds the
            // passed-through curve, the raw offsets or the joined loop.
            DA.SetDataList(0, Curves);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfOffCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Places the component in the sixth section of its tab panel.
            get { return GH_Exposure.senary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by this id.
            get { return new Guid("a6129be8-efbd-4039-8128-07a601d50af4"); }
        }
    }
}
