using System;
using System.Collections.Generic;
using System.Linq;

using Braravel.Properties;
using GH = Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using System.Drawing;

namespace Braravel.Components.Components_Curve._4_Curve
{
    /// <summary>
    /// Grasshopper component that offsets a curve in a plane, optionally to both sides, and can
    /// join blend curves across the ends so the result is one capped outline.
    /// </summary>
    public class OffsetCurve_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public OffsetCurve_OBSOLETE()
            : base("Offset Curve", "OffCrv",
                "Offset a curve with the option of offsetting both sides and capping the ends.",
                "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curve", "C", "Curve to offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1.0);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane for offset operation", GH_ParamAccess.item, Rhino.Geometry.Plane.WorldXY);
            pManager.AddBooleanParameter("Both Sides", "B", "Offset both sides", GH_ParamAccess.item, false);
            // The kink index is used directly as a position in the corner style list built in
            // SolveInstance, so the order 0 to 3 here must match that list.
            pManager.AddIntegerParameter("Kinks", "K", 
                "If the curve has kinks, determines how they are offset" + Environment.NewLine + 
                Environment.NewLine + 
                "0 = Sharp" + Environment.NewLine +
                "1 = Round" + Environment.NewLine +
                "2 = Smooth" + Environment.NewLine +
                "3 = Chamfer", GH_ParamAccess.item, 0);
            // The cap index is used directly as a position in the blend continuity list; 0 and 1
            // both map to positional continuity, and 0 is what turns capping off.
            pManager.AddIntegerParameter("Cap Type", "T",
                "Determines how to cap the curve ends" + Environment.NewLine +
                Environment.NewLine +
                "0 = None" + Environment.NewLine +
                "1 = Linear" + Environment.NewLine +
                "2 = Tangency" + Environment.NewLine +
                "3 = Curvature", GH_ParamAccess.item, 1);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddCurveParameter("Offset", "O", "Resulting offset curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">
        /// The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA) {
            GH_Curve curGH = null;
            if (!DA.GetData(0, ref curGH)) { return; }
            if (!curGH.IsValid) { return; }

            Rhino.Geometry.Curve cur = null;
            curGH.CastTo(out cur);

            // Reads input 0 again straight into the geometry curve, replacing the value obtained
            // by the cast above.
            DA.GetData(0, ref cur);

            double dst = 0.0;
            DA.GetData(1, ref dst);

            Plane pln = new Plane();
            DA.GetData(2, ref pln);

            bool bsds = false;
            DA.GetData(3, ref bsds);

            int knk = 0;
            DA.GetData(4, ref knk);

            int cap = 0;
            DA.GetData(5, ref cap);

            // Output curves list.
            List<Rhino.Geometry.Curve> ofdCur = new List<Rhino.Geometry.Curve>();

            // A zero distance passes the input curve through unchanged, skipping kink and cap
            // validation entirely.
            if (dst == 0) {
                ofdCur.Add(cur);
            }
            else {

                // Validate cap and kink values and force others when conditions are not met.
                if (cap < 0 || cap > 3) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid cap type values are 0,1,2,3. None cap type will be used because the current cap value " +
                        "is not in this range.");
                    cap = 0;
                }

                if (knk < 0 || knk > 3) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid kink values are 0,1,2,3. Sharp kink will be used because the current kink value is " +
                       "not in this range.");
                    knk = 0;
                }

                // A closed curve has no ends to cap, so capping is forced off and closed input
                // always takes one of the uncapped branches.
                if (cur.IsClosed) {
                    cap = 0;
                }

                // Create lists of available kink and cap styles.
                // Kink types.
                List<CurveOffsetCornerStyle> knkTps = new List<CurveOffsetCornerStyle>();
                CurveOffsetCornerStyle sktp = CurveOffsetCornerStyle.Sharp;
                CurveOffsetCornerStyle rktp = CurveOffsetCornerStyle.Round;
                CurveOffsetCornerStyle smooth = CurveOffsetCornerStyle.Smooth;
                CurveOffsetCornerStyle chamfer = CurveOffsetCornerStyle.Chamfer;

                knkTps.Add(sktp);
                knkTps.Add(rktp);
                knkTps.Add(smooth);
                knkTps.Add(chamfer);

                // Cap types.
                List<BlendContinuity> tps = new List<BlendContinuity>();
                // Index 0 and index 1 both hold Position; index 0 is never used for blending
                // because cap 0 selects an uncapped branch.
                BlendContinuity nul = BlendContinuity.Position;
                BlendContinuity tan = BlendContinuity.Tangency;
                BlendContinuity curv = BlendContinuity.Curvature;

                tps.Add(nul);
                tps.Add(nul);
                tps.Add(tan);
                tps.Add(curv);

                // The four branches cover every combination of one side versus both sides and
                // capped versus uncapped, so exactly one runs.
                if (!bsds && cap == 0) {

                    Rhino.Geometry.Curve[] ofdCurAr = cur.Offset(pln, dst, DocumentTolerance(), knkTps[knk]);
                    if (ofdCurAr == null) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The curve could not be offset.");
                        return;
                    }
                    ofdCur.AddRange(ofdCurAr);

                }
                else if (!bsds && cap > 0) {

                    Rhino.Geometry.Curve[] ofdCurAr = cur.Offset(pln, dst, DocumentTolerance(), knkTps[knk]);
                    if (ofdCurAr == null || ofdCurAr.Length == 0) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The curve could not be offset.");
                        return;
                    }

                    // Remove negative direction of start-end endpoints so we get smooth cap blends.
                    // The pieces come ordered from the start of the curve to its end, so their
                    // order and each piece are reversed.
                    Array.Reverse(ofdCurAr);
                    for (int i = 1; i < ofdCurAr.Length; i++) { ofdCurAr[i].Reverse(); }
                    Rhino.Geometry.Curve revCrv = ofdCurAr[0];
                    revCrv.Reverse();

                    // The start cap runs from the source curve to the reversed first offset piece
                    // and the end cap from the last offset piece back to the source, so the joined
                    // loop goes source, cap, offset, cap.
                    Rhino.Geometry.Curve strtCrv = Rhino.Geometry.Curve.CreateBlendCurve(cur, revCrv, tps[cap]);
                    Rhino.Geometry.Curve endCrv = Rhino.Geometry.Curve.CreateBlendCurve(ofdCurAr[ofdCurAr.Length - 1], cur, tps[cap]);

                    List<Rhino.Geometry.Curve> crvs = new List<Rhino.Geometry.Curve>();
                    crvs.Add(cur);
                    crvs.Add(strtCrv);
                    crvs.AddRange(ofdCurAr);
                    crvs.Add(endCrv);

                    // JoinCurves may return more than one curve if the caps and pieces do not meet
                    // within tolerance; all results are output.
                    Rhino.Geometry.Curve[] jnd = Rhino.Geometry.Curve.JoinCurves(crvs);

                    ofdCur.AddRange(jnd);

                }
                else if (bsds && cap == 0) {

                    Rhino.Geometry.Curve[] ofdPosAr = cur.Offset(pln, dst, DocumentTolerance(), knkTps[knk]);
                    Rhino.Geometry.Curve[] ofdNegAr = cur.Offset(pln, -dst, DocumentTolerance(), knkTps[knk]);
                    if (ofdPosAr == null || ofdNegAr == null) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The curve could not be offset.");
                        return;
                    }

                    ofdCur.AddRange(ofdPosAr);
                    ofdCur.AddRange(ofdNegAr);
                }
                else if (bsds && cap > 0) {

                    Rhino.Geometry.Curve[] ofdPosAr = cur.Offset(pln, dst, DocumentTolerance(), knkTps[knk]);
                    Rhino.Geometry.Curve[] ofdNegAr = cur.Offset(pln, -dst, DocumentTolerance(), knkTps[knk]);
                    if (ofdPosAr == null || ofdPosAr.Length == 0 || ofdNegAr == null || ofdNegAr.Length == 0) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The curve could not be offset.");
                        return;
                    }

                    // Remove negative direction of start-end endpoints so we get smooth cap blends.
                    Rhino.Geometry.Curve revCrv = ofdPosAr[0];
                    revCrv.Reverse();

                    // With both sides offset, the caps bridge the negative and positive offsets
                    // instead of the source curve, which is left out of the joined outline.
                    Rhino.Geometry.Curve strtCrv = Rhino.Geometry.Curve.CreateBlendCurve(ofdNegAr[0], revCrv, tps[cap]);
                    Rhino.Geometry.Curve endCrv = Rhino.Geometry.Curve.CreateBlendCurve(ofdPosAr[ofdPosAr.Length - 1], ofdNegAr[0], tps[cap]);

                    List<Rhino.Geometry.Curve> crvs = new List<Rhino.Geometry.Curve>();
                    crvs.AddRange(ofdPosAr);
                    crvs.Add(strtCrv);
                    crvs.AddRange(ofdNegAr);
                    crvs.Add(endCrv);

                    Rhino.Geometry.Curve[] jnd = Rhino.Geometry.Curve.JoinCurves(crvs);

                    ofdCur.AddRange(jnd);
                }

            }
            // Output is a list because an offset or a join can yield several curves.
            DA.SetDataList(0, ofdCur);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon {
            get {
                return Resources.PfOffCrvIcon;
            }
        }

        public override GH_Exposure Exposure {
            get {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid {
            get { return new Guid("7fb45305-d6dd-4c2a-9b5d-71bcc7aaa790"); }
        }
    }


}
