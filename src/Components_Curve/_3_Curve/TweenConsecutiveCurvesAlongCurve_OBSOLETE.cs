/*
 * Produces intermediate curves between each consecutive pair in a list of section curves, taken
 * from one surface swept through all of the sections along one or two guides. Each section is
 * optionally rebuilt, has degree-2 parts refit to degree 4, and is optionally refit at its own
 * degree before the sweep. The surface's domains are set to 0..1, and each section is located on
 * it. The first and last sections are pinned at 0 and 1. Middle ones are located by the most
 * frequent first parameter among the closest points of 100 samples. The factor is then
 * interpolated between consecutive section positions to choose the isocurves. Hidden exposure
 * keeps the component off the ribbon.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._3_Curve
{
    public class TweenConsecutiveCurvesAlongCurve_OBSOLETE : GH_Component
    {
        #region Public Constructors

        public TweenConsecutiveCurvesAlongCurve_OBSOLETE()
            : base("Tween Consecutive Curves Along Curve", "TwnConCrvsCrv", "Tween consecutively between a set of curves along a guide curve (or optionally along two guide curves).", "Braravel", "Curve")
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Registration order fixes the indices SolveInstance reads: 0 section list, 1 first guide,
        /// 2 optional second guide, 3 factor (default 0.5), 4 refit toggle and 5 sample-point count
        /// (0 means off).
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves along guide curve to tween between", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(False = Off, True = On)" + Environment.NewLine + Environment.NewLine + "If true, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature without changing their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Sample Point", "P", "Optional Sample Point match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Sample Point match method is used. When input curves are sampled their control points are recreated by equally dividing by the input integer. Sample point results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);

            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            // Sections are read as a whole list; their order decides which pairs are tweened.
            DA.GetDataList(0, curves);

            GH_Curve _added_guide_curve = null;
            // A missing or invalid first guide ends the solve without output.
            if (!DA.GetData(1, ref _added_guide_curve))
                return;
            if (!_added_guide_curve.IsValid)
                return;

            Curve added_guide_curve = null;
            _added_guide_curve.CastTo<Curve>(out added_guide_curve);
            DA.GetData(1, ref added_guide_curve);

            GH_Curve _second_guide_curve = null;
            Curve second_guide_crv = null;
            // Records whether a second guide was supplied; when it was not, the curve stays null.
            bool second_guide_bool = DA.GetData(2, ref _second_guide_curve);
            if (second_guide_bool)
            {
                if (!DA.GetData(2, ref _second_guide_curve))
                    return;
                if (!_second_guide_curve.IsValid)
                    return;

                _second_guide_curve.CastTo<Curve>(out second_guide_crv);
                DA.GetData(2, ref second_guide_crv);
            }

            List<double> factor = new List<double>();
            double factor_item = 0;
            // One factor per solve; the output gets one tween per consecutive pair for each entry
            // in this list.
            if (DA.GetData(3, ref factor_item)) factor.Add(factor_item);

            bool refit = false;
            DA.GetData(4, ref refit);

            int samplepoint = 0;
            DA.GetData(5, ref samplepoint);

            // A single section produces only this error and no tweens.
            if (curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                List<Curve> tween_curves = new List<Curve>();
                List<Curve> curvesresult = new List<Curve>();

                for (int c = 0; c < curves.Count; c++)
                {
                    if (samplepoint > 0)
                    {
                        // Rebuilds with the given point count at the curve's own degree, writing
                        // the result back into the list; if Rebuild returns null, the section is
                        // kept as it was.
                        curves[c] = curves[c].Rebuild(samplepoint, curves[c].Degree, false) ?? curves[c];
                    }

                    Curve c_segcrv;

                    // Multi-segment sections are split so that degree-2 pieces can be refit to
                    // degree 4 and joined again; only the first joined curve is kept.
                    Curve[] crvsegs2 = curves[c].DuplicateSegments();
                    if (crvsegs2.Length > 1)
                    {
                        for (int c2 = 0; c2 < crvsegs2.Length; c2++)
                        {
                            if (crvsegs2[c2].Degree == 2)
                            {
                                crvsegs2[c2] = crvsegs2[c2].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        Curve[] rebuildcrv = Curve.JoinCurves(crvsegs2);
                        c_segcrv = rebuildcrv[0];
                    }
                    else
                    {
                        if (curves[c].Degree == 2)
                        {
                            c_segcrv = curves[c].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            c_segcrv = curves[c];
                        }
                    }

                    if (refit)
                    {
                        // Refit happens after the degree-2 handling and keeps the degree that
                        // handling produced.
                        c_segcrv = c_segcrv.Fit(c_segcrv.Degree, DocumentTolerance(), DocumentAngleTolerance());
                    }

                    curvesresult.Add(c_segcrv);
                }

                Surface SLD = null;

                // Two-guide sweep. When only one guide is closed, it is opened by trimming c1
                // tolerances off each end around its seam, repeating with larger cuts for up to
                // 999 passes.
                if (second_guide_bool || !(second_guide_crv == null))
                {
                    if (added_guide_curve.IsClosed && !second_guide_crv.IsClosed)
                    {
                        for (int c1 = 1; added_guide_curve.IsClosed; c1++)
                        {
                            Point3d cut0 = added_guide_curve.PointAtLength(DocumentTolerance() * c1);
                            Point3d cut1 = added_guide_curve.PointAtLength(added_guide_curve.GetLength() - (DocumentTolerance() * c1));
                            double tcut0;
                            added_guide_curve.ClosestPoint(cut0, out tcut0);
                            double tcut1;
                            added_guide_curve.ClosestPoint(cut1, out tcut1);
                            Interval cut = new Interval(tcut0, tcut1);
                            cut.MakeIncreasing();
                            added_guide_curve = added_guide_curve.Trim(cut);

                            // Break if c1 somehow gets really high (watchmojo!)
                            if (c1 == 999) { break;}
                        }
                    }

                    if (second_guide_crv.IsClosed && !added_guide_curve.IsClosed)
                    {
                        for (int c1 = 1; second_guide_crv.IsClosed; c1++)
                        {
                            Point3d cut0 = second_guide_crv.PointAtLength(DocumentTolerance() * c1);
                            Point3d cut1 = second_guide_crv.PointAtLength(second_guide_crv.GetLength() - (DocumentTolerance() * c1));
                            double tcut0;
                            second_guide_crv.ClosestPoint(cut0, out tcut0);
                            double tcut1;
                            second_guide_crv.ClosestPoint(cut1, out tcut1);
                            Interval cut = new Interval(tcut0, tcut1);
                            cut.MakeIncreasing();
                            second_guide_crv = second_guide_crv.Trim(cut);

                            // Break if c1 somehow gets really high (watchmojo!)
                            if (c1 == 999) { break; }
                        }
                    }

                    // All prepared sections go into one sweep, and only the first surface of the
                    // first Brep is used.
                    Brep[] c_SLD = Brep.CreateFromSweep(added_guide_curve, second_guide_crv, curvesresult, true, DocumentTolerance());
                    if (c_SLD == null || c_SLD.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    SLD = c_SLD[0].Surfaces[0];
                }
                else
                {
                    Brep[] c_SLD = Brep.CreateFromSweep(added_guide_curve, curvesresult, true, DocumentTolerance());
                    if (c_SLD == null || c_SLD.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    SLD = c_SLD[0].Surfaces[0];
                }

                // Both directions are set to 0..1, so closest-point parameters and factors below
                // share one normalised scale and ParameterAt returns its input unchanged.
                Interval ccrv_dom = new Interval(0, 1);

                SLD.SetDomain(0, ccrv_dom);
                SLD.SetDomain(1, ccrv_dom);

                List<double> crvparametric_factors = new List<double>();

                // Estimates each section's position along the surface's first direction.
                for (int i = 0; i < curvesresult.Count; i++)
                {
                    if (i == 0)
                    {
                        crvparametric_factors.Add(0);
                    }
                    else if (i == curvesresult.Count - 1)
                    {
                        crvparametric_factors.Add(1);
                    }
                    else
                    {
                        List<double> result = new List<double>();

                        int pointcount = 100;
                        Point3d[] crv_1_crv_pts = new Point3d[pointcount];
                        // Divides the section into 99 spans including both ends, giving 100 sample
                        // points.
                        double[] crv_1_crv_ts = curvesresult[i].DivideByCount(pointcount - 1, true, out crv_1_crv_pts);

                        for (int ptsnos = 0; ptsnos < crv_1_crv_pts.Length; ptsnos++)
                        {
                            double outtu = 0;
                            double outtv = 0;
                            // Only the first parameter of each closest point is kept, since that
                            // is the direction the tween moves along.
                            SLD.ClosestPoint(crv_1_crv_pts[ptsnos], out outtu, out outtv);
                            result.Add(outtu);
                        }

                        List<double> xresult = new List<double>();
                        List<int> yresult = new List<int>();

                        // Counts how often each sampled parameter occurs; values are grouped only
                        // when exactly equal.
                        for (int z = 0; z < result.Count; z++)
                        {
                            bool found = false;

                            for (int z2 = 0; z2 < xresult.Count; z2++)
                            {
                                if (xresult[z2] == result[z])
                                {
                                    yresult[z2] = yresult[z2] + 1;
                                    found = true;
                                    break;
                                }
                            }

                            if (found == false)
                            {
                                xresult.Add(result[z]);
                                yresult.Add(1);
                            }
                        }

                        double[] xxresult = xresult.ToArray();
                        int[] yyresult = yresult.ToArray();
                        // Sorts the values by their counts in ascending order, so the last one is
                        // the most frequent. For example, {0.4, 0.4, 0.41} gives 0.4. With ties,
                        // Array.Sort does not guarantee an order, so any tied value may come last.
                        Array.Sort(yyresult, xxresult);

                        crvparametric_factors.Add(xxresult[xxresult.Length - 1]);
                    }
                }

                for (int ii = 0; ii < curvesresult.Count - 1; ii++)
                {
                    for (int jj = 0; jj < factor.Count; jj++)
                    {
                        double startfactor = 0;
                        double endfactor = 1;
                        double adjustedcrvfactor1 = crvparametric_factors[ii];
                        double adjustedcrvfactor2 = crvparametric_factors[ii + 1];
                        double factorpresnap = factor[jj];
                        // With start 0 and end 1 this reduces to a1 + f × (a2 − a1): sections at
                        // 0.3 and 0.7 with factor 0.5 give 0.3 + 0.5 × 0.4 = 0.5.
                        factorpresnap = adjustedcrvfactor1 + ((factor[jj] - startfactor) * (adjustedcrvfactor2 - adjustedcrvfactor1) / (endfactor - startfactor));

                        double factortruelocationfactor = SLD.Domain(0).ParameterAt(factorpresnap);

                        // The isocurve at the constant first parameter runs across the surface;
                        // its domain is left as the surface gives it.
                        Curve tweencurve = SLD.IsoCurve(1, factortruelocationfactor);

                        // Output order is grouped by pair, with each pair's factors in list order.
                        tween_curves.Add(tweencurve);
                    }
                }

                DA.SetDataList(0, tween_curves);
            }
        }

        /// <summary>
        /// Returns Braravel's icon to display in the ribbon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnConCrvsCrvIcon; }
        }
        #endregion Protected Methods

        #region Public Properties

        /// <summary>
        /// Specifies the component's exposure setting.
        /// </summary>
        override public GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        /// <summary>
        /// Gets the ComponentGuid. ComponentGuid is the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("6f2f3047-98b9-4d77-ada0-63c57086fac0"); }
        }

        #endregion Public Properties
    }
}
