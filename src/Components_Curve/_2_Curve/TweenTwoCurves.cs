/*
 * Makes an intermediate curve between two input curves by lofting them into a surface and taking
 * the isocurve at the tween factor. Each input is first optionally rebuilt to a point count and
 * then refit to a degree. Degree-2 pieces are refit to degree 4, and closed curves are opened by
 * trimming tiny lengths off their ends, so the loft gets two comparable open curves. The counter
 * that grows while trimming closed curves also widens the tolerance used afterwards to close the
 * tween again. The tween's domain is finally set to span both inputs' domains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino;

namespace Braravel.Components.Components_Curve._2_Curve

{
    public class TweenTwoCurves : GH_Component
    {
        public TweenTwoCurves()
            : base("Tween Two Curves", "Twn2Crvs", "Tween between two curves.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve A", "A", "Curve to tween from", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve B", "B", "Curve to tween to", GH_ParamAccess.item);
            // With the default 0.5, the tween lies midway across the loft between A and B.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve A, 1.0 = Curve B)", GH_ParamAccess.item, 0.5);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine +Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine+ "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gh_crva = null;
            // A missing or invalid curve ends the solve with no output.
            if (!DA.GetData(0, ref gh_crva) || !gh_crva.IsValid) { return; }

            Curve crva = null;
            gh_crva.CastTo(out crva);
            DA.GetData(0, ref crva);

            GH_Curve gh_crvb = null;
            if (!DA.GetData(1, ref gh_crvb) || !gh_crvb.IsValid) { return; }

            Curve crvb = null;
            gh_crvb.CastTo(out crvb);
            DA.GetData(1, ref crvb);

            double factor = 0.0;
            DA.GetData(2, ref factor);

            int refit = 0;
            DA.GetData(3, ref refit);

            int sample = 0;
            DA.GetData(4, ref sample);

            Curve twn2 = default(Curve);

            var crvs = new List<Curve>() { crva, crvb };

            // Domains are recorded before rebuilding or fitting can change them, so the final
            // tween domain reflects the inputs as given.
            var domainStart = new List<double>();
            var domainEnd = new List<double>();
            for (int i = 0; i < crvs.Count; i++)
            {
                domainStart.Add(crvs[i].Domain.T0);
                domainEnd.Add(crvs[i].Domain.T1);
            }

            // The counter is shared by both curves and is not reset between them, so after the
            // loop it holds the last value reached, which scales the closing tolerance further
            // down.
            int cnt = 1;

            List<Curve> newCrvs = new List<Curve>();

            for (int i = 0; i < crvs.Count; i++)
            {
                if (sample > 0)
                {
                    // Rebuild keeps the curve's own degree and falls back to the unchanged curve
                    // when it returns null; it runs before Refit, so with both options set the
                    // sampled curve is what gets refit.
                    crvs[i] = crvs[i].Rebuild(sample, crvs[i].Degree, false) ?? crvs[i];
                }

                if (refit > 0)
                {
                    crvs[i] = crvs[i].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? crvs[i];
                }

                Curve nCrv;
                // A curve that splits into several segments is handled piece by piece, so only its
                // degree-2 parts are refit.
                Curve[] segments = crvs[i].DuplicateSegments();
                if (segments.Length > 1)
                {
                    var startPoint = crvs[i].PointAtStart;
                    var domain = crvs[i].Domain;

                    for (int j = 0; j < segments.Length; j++)
                    {
                        if (segments[j].Degree == 2)
                        {
                            // Degree-2 pieces are refit to degree 4.
                            segments[j] = segments[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                    }

                    Curve[] jcrv = Curve.JoinCurves(segments);

                    double tst;
                    // Joining can move the seam, so the seam is moved back to the parameter
                    // nearest the original start point, and the original domain is restored.
                    jcrv[0].ClosestPoint(startPoint, out tst);
                    jcrv[0].ChangeClosedCurveSeam(tst);
                    jcrv[0].Domain = domain;
                    nCrv = jcrv[0];
                }
                else if (crvs[i].Degree == 2)
                {
                    nCrv = crvs[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                }
                else
                {
                    nCrv = crvs[i];
                }

                // Each pass trims an arc length of tolerance × cnt from both ends. For example,
                // with a tolerance of 0.01 and cnt = 1, the curve is kept from length 0.01 to
                // length L − 0.01. The trim grows with each pass until the curve is no longer
                // closed.
                while (nCrv.IsClosed)
                {
                    var s = nCrv.PointAtLength(DocumentTolerance() * cnt);
                    var e = nCrv.PointAtLength(nCrv.GetLength() - DocumentTolerance() * cnt);

                    double pst;
                    nCrv.ClosestPoint(s, out pst);

                    double pet;
                    nCrv.ClosestPoint(e, out pet);

                    Interval pInt = new Interval(pst, pet);
                    pInt.MakeIncreasing();

                    nCrv = nCrv.Trim(pInt);

                    cnt++;

                    // Stops after 999 passes so a curve that stays closed cannot loop forever.
                    if(cnt==1000)
                    {
                        break;
                    }
                }

                newCrvs.Add(nCrv);
            }
            
            // Only the first Brep and its first surface are used. The loft runs along the
            // surface's first parameter direction.
            var srf = Brep.CreateFromLoft(newCrvs, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);

            var s1 = srf[0].Surfaces[0];

            // ParameterAt maps the normalized factor onto the loft-direction domain; for example,
            // 0.5 on [0, 2] gives 1.
            var dv = s1.Domain(0).ParameterAt(factor);

            // Direction 1 holds the first parameter fixed at dv, giving a curve that runs along
            // the section direction.
            twn2 = s1.IsoCurve(1, dv);

            // If the tween's ends lie within twice the trimmed amount of each other, the end is
            // snapped to the start point to close it again.
            if (twn2.IsClosable((DocumentTolerance() * (cnt * 2))))
            {
                twn2.SetEndPoint(twn2.PointAtLength(0.0));
            }

            // The domain runs from the smallest input start to the largest input end; for example,
            // A on [0, 1] and B on [0, 5] give [0, 5].
            twn2.Domain = new Interval(domainStart.Min(), domainEnd.Max());

            DA.SetData(0, twn2);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfTwn2CrvsIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("da612466-a250-41e7-aeb0-c078ce5bcf87"); }
        }
    }
}
