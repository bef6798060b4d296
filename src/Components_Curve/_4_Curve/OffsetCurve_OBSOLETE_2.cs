using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace Braravel.Components.Components_Curve._4_Curve
{
    /// <summary>
    /// Offsets a curve in a plane on one or both sides, optionally joining the offsets and the base
    /// curve into one outline through blend caps.
    /// </summary>
    public class OffsetCurve_OBSOLETE_2 : GH_Component
    {
        public OffsetCurve_OBSOLETE_2() : base("Offset Curve", "OffCrv", "Offset a curve with the option of offsetting both sides and capping the ends.", "Braravel", "Curve") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to offset", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane for offset operation", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("Both Sides", "B", "Offset both sides", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Kinks", "K", "If the curve has kinks, determines how they are offset" + Environment.NewLine + Environment.NewLine + "0 = Sharp" + Environment.NewLine + "1 = Round" + Environment.NewLine + "2 = Smooth" + Environment.NewLine + "3 = Chamfer", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Cap Type", "T", "Determines how to cap the curve ends" + Environment.NewLine + Environment.NewLine + "0 = None" + Environment.NewLine + "1 = Linear" + Environment.NewLine + "2 = Tangency" + Environment.NewLine + "3 = Curvature", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Offset", "O", "Resulting offset curve", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Returns with no output when the input is missing or invalid, so the later calls
            // never see a null curve.
            GH_Curve ghCrv = new GH_Curve(); if (!DA.GetData(0, ref ghCrv) || !ghCrv.IsValid) { return; }
            Curve crv = null; ghCrv.CastTo(out crv); DA.GetData(0, ref crv);
            Plane pln = default(Plane); DA.GetData(1, ref pln);
            double distance = 0.0; DA.GetData(2, ref distance);
            Boolean bothSides = false; DA.GetData(3, ref bothSides);
            Int32 kinks = 0; DA.GetData(4, ref kinks);
            Int32 capType = 0; DA.GetData(5, ref capType);

            List<Curve> curves = new List<Curve>();

            // A zero distance passes the input curve through unchanged and skips the range checks
            // below.
            if (distance == 0)
            {
                curves.Add(crv);
            }
            else
            {
                //check cap type value is within range
                if (capType < 0 || capType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid cap type values are 0,1,2,3. None cap type will be used because the current cap value is not in this range.");
                    capType = 0;
                }

                //check kinks value is within range
                if (kinks < 0 || kinks > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid kink values are 0,1,2,3. Sharp kink will be used because the current kink value is not in this range.");
                    kinks = 0;
                }

                //closed curves should have cap type set to none (0) always
                if (crv.IsClosed)
                {
                    capType = 0;
                }

                //offset corner styles
                List<CurveOffsetCornerStyle> styles = new List<CurveOffsetCornerStyle>();
                CurveOffsetCornerStyle sharp = CurveOffsetCornerStyle.Sharp;
                CurveOffsetCornerStyle round = CurveOffsetCornerStyle.Round;
                CurveOffsetCornerStyle smooth = CurveOffsetCornerStyle.Smooth;
                CurveOffsetCornerStyle chamfer = CurveOffsetCornerStyle.Chamfer;
                styles.Add(sharp);
                styles.Add(round);
                styles.Add(smooth);
                styles.Add(chamfer);

                //blend continuities
                List<BlendContinuity> continuities = new List<BlendContinuity>();
                BlendContinuity point = BlendContinuity.Position;
                BlendContinuity tangency = BlendContinuity.Tangency;
                BlendContinuity curvature = BlendContinuity.Curvature;
                continuities.Add(point); //none never used, because none cons a curve of length 0
                continuities.Add(point); //linear cap offset curve has 0 degrees different tangents at its ends, but still uses point continuity.
                continuities.Add(tangency);
                continuities.Add(curvature);

                if (!bothSides && capType == 0)
                {
                    // Offset may return several pieces; all of them are output as they are.
                    Curve[] off = crv.Offset(pln, distance, DocumentTolerance(), styles[kinks]);
                    if (off != null) { curves.AddRange(off); }
                }
                else if (!bothSides && capType > 0)
                {
                    Curve[] offset = crv.Offset(pln, distance, DocumentTolerance(), styles[kinks]);
                    if (offset == null || offset.Length == 0) { return; }
                    // The caps assume the pieces come ordered from the start of the base curve
                    // to its end.
                    Array.Reverse(offset);
                    for (int i = 1; i < offset.Length; i++) { offset[i].Reverse(); }
                    Curve cap1 = offset[0];
                    // Reversing the pieces and their order makes the blend run from the base curve's
                    // end to the offset's end; this changes offset[0] itself, which is also joined
                    // below.
                    cap1.Reverse();
                    Curve blend1 = Curve.CreateBlendCurve(crv, cap1, continuities[capType]);
                    // The second cap runs from the end of the last offset piece back to the base
                    // curve's start, closing the loop.
                    Curve blend2 = Curve.CreateBlendCurve(offset[offset.Length - 1], crv, continuities[capType]);
                    List<Curve> toJoin = new List<Curve>();
                    toJoin.Add(crv);
                    toJoin.Add(blend1);
                    toJoin.AddRange(offset);
                    toJoin.Add(blend2);
                    //dont need to orient here, because the cap1 curve is reversed, and blend1 is built from the beginning of the base curve
                    Curve[] joined = Curve.JoinCurves(toJoin);
                    //join curves
                    curves.AddRange(joined);
                }
                else if (bothSides && capType == 0)
                {
                    // Opposite signs of the same distance give one offset on each side of the
                    // curve in the plane.
                    Curve[] off1 = crv.Offset(pln, distance, DocumentTolerance(), styles[kinks]);
                    Curve[] off2 = crv.Offset(pln, -distance, DocumentTolerance(), styles[kinks]);
                    if (off1 != null) { curves.AddRange(off1); }
                    if (off2 != null) { curves.AddRange(off2); }
                }
                else if (bothSides && capType > 0)
                {
                    Curve[] offset1 = crv.Offset(pln, distance, DocumentTolerance(), styles[kinks]);
                    Curve[] offset2 = crv.Offset(pln, -distance, DocumentTolerance(), styles[kinks]);
                    if (offset1 == null || offset1.Length == 0 || offset2 == null || offset2.Length == 0) { return; }
                    // Only the first piece of each side is used for the caps, so for multi-piece
                    // offsets the outline relies on the joiner to link the pieces.
                    Curve cap1 = offset1[0];
                    cap1.Reverse();
                    Curve cap2 = offset2[0];
                    // The cap links the starts of the two sides, with cap1 reversed so both meet
                    // at the start end.
                    Curve blend1 = Curve.CreateBlendCurve(cap2, cap1, continuities[capType]);
                    // The second cap links the end of the positive side to cap2, which is the
                    // first piece of the negative side.
                    Curve blend2 = Curve.CreateBlendCurve(offset1[offset1.Length - 1], cap2, continuities[capType]);
                    List<Curve> toJoin = new List<Curve>();
                    toJoin.AddRange(offset1);
                    toJoin.Add(blend1);
                    toJoin.AddRange(offset2);
                    toJoin.Add(blend2);
                    //dont need to orient here, because the cap1 curve is reversed, and the cap2 is offset in the -pln direction
                    Curve[] joined = Curve.JoinCurves(toJoin);
                    curves.AddRange(joined);
                }
            }

            DA.SetDataList(0, curves);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfOffCrvIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("072eb206-8ec5-46c3-9373-295b50adb9ac"); }
        }
    }
}
