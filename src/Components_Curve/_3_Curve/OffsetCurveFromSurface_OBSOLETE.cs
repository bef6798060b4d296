/*
 * Offsets a curve along the normals of a surface by a distance, either to one side or to both
 * sides at plus and minus that distance. Open curves can optionally be capped with blend curves of
 * the chosen continuity, which are joined with the offsets into closed loops. The cap type number
 * is checked and forced to none for closed curves before it selects the blend continuity. All
 * resulting curves are output as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry.Intersect;

namespace Braravel.Components.Components_Curve._3_Curve
{
    public class OffsetCurveFromSurface_OBSOLETE : GH_Component
    {
        public OffsetCurveFromSurface_OBSOLETE()
            : base("Offset Curve From Surface", "OffCrvSrf", "Offset a curve away from a surface by the surface normal directions with the option of offsetting both sides and capping the ends.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to offset away from surface", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to offset curve away from", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Offset distance away from surface", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("Both Sides", "B", "Offset both sides", GH_ParamAccess.item, false);
            // Cap type numbers index the continuity list built in SolveInstance.
            pManager.AddIntegerParameter("Cap Type", "T", "Determines how to cap the curve ends" + Environment.NewLine + Environment.NewLine + "0 = None" + Environment.NewLine + "1 = Linear" + Environment.NewLine + "2 = Tangency" + Environment.NewLine + "3 = Curvature", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Offset", "O", "Resulting offset curve from surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gh_crv = null;
            // A missing or invalid curve or surface ends the solve with no output.
            if (!DA.GetData(0, ref gh_crv) || !gh_crv.IsValid) { return; }

            Curve crv = null;
            gh_crv.CastTo(out crv);
            DA.GetData(0, ref crv);

            GH_Surface gh_srf = null;
            if (!DA.GetData(1, ref gh_srf) || !gh_srf.IsValid) { return; }

            Surface srf = null;
            gh_srf.CastTo(out srf);
            DA.GetData(1, ref srf);

            double dist = 0.0;
            DA.GetData(2, ref dist);

            bool both = false;
            DA.GetData(3, ref both);

            int cap = 0;
            DA.GetData(4, ref cap);

            var offs = new List<Curve>();

            // Out-of-range cap values fall back to no cap with a warning instead of failing.
            if (cap < 0 || cap > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid cap type values are 0,1,2,3. None cap type will be used because the current cap value is not in this range.");
                cap = 0;
            }

            // Closed curves have no free ends to cap, so capping is turned off for them.
            if(crv.IsClosed)
            {
                cap = 0;
            }

            // The list is indexed by cap type: entries 0 and 1 are both Position, so 1 gives a
            // linear cap, 2 gives Tangency and 3 gives Curvature. Entry 0 is never read, because a
            // cap of 0 takes the uncapped branches.
            var capType = new List<BlendContinuity>();
            BlendContinuity cType =  BlendContinuity.Position;
            BlendContinuity cType1 = BlendContinuity.Tangency;
            BlendContinuity cType2 = BlendContinuity.Curvature;
            capType.Add(cType);
            capType.Add(cType);
            capType.Add(cType1);
            capType.Add(cType2);

            // The four branches cover every combination of one or both sides with or without caps.
            if (!both && cap == 0)
            {
                Curve off = crv.OffsetNormalToSurface(srf, dist);
                offs.Add(off);
            }
            else if (!both && cap > 0)
            {
                // The single-side capped loop is made of the original curve, the offset and two
                // blend curves that bridge their ends.
                Curve off = crv.OffsetNormalToSurface(srf, dist);
                Curve offRev = off;
                offRev.Reverse();
                Curve blend1 = Curve.CreateBlendCurve(crv, offRev, capType[cap]);
                Curve blend2 = Curve.CreateBlendCurve(off, crv, capType[cap]);
                var closeList = new List<Curve>();
                closeList.Add(crv);
                closeList.Add(blend1);
                closeList.Add(off);
                closeList.Add(blend2);
                // JoinCurves may return more than one curve, and every joined result is added to
                // the output.
                var nOff = Curve.JoinCurves(closeList);
                offs.AddRange(nOff);
            }
            else if (both && cap == 0)
            {
                // The second offset uses the negated distance to place it on the opposite side of
                // the surface.
                Curve off = crv.OffsetNormalToSurface(srf, dist);
                Curve off2 = crv.OffsetNormalToSurface(srf, (-dist));
                offs.Add(off);
                offs.Add(off2);
            }
            else if (both && cap > 0)
            {
                Curve off = crv.OffsetNormalToSurface(srf, dist);
                Curve off2 = crv.OffsetNormalToSurface(srf, (-dist));
                Curve offRev = off;
                offRev.Reverse();
                // With both sides, the blends bridge the two offsets, and the original curve is
                // left out of the loop.
                Curve blend1 = Curve.CreateBlendCurve(off2, offRev, capType[cap]);
                Curve blend2 = Curve.CreateBlendCurve(off, off2, capType[cap]);
                var closeList = new List<Curve>();
                closeList.Add(off);
                closeList.Add(blend1);
                closeList.Add(off2);
                closeList.Add(blend2);
                var nOff = Curve.JoinCurves(closeList);
                offs.AddRange(nOff);
            }

            DA.SetDataList(0, offs);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfOffCrvSrfIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar while existing definitions that
            // use it still load.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // The GUID identifies this component in saved definitions, so changing it would break
            // files that use it.
            get { return new Guid("56c83b2e-32d6-437e-849b-8b81894e8ea1"); }
        }
    }
}
