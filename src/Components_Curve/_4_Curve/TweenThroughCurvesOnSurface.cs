/*
 * Produces tween curves between a list of input curves by working in a surface's parameter space.
 * Each input curve may be rebuilt and refit, degree-2 pieces are refit to degree 4, closed curves
 * are cut open at the seam, and each control point is replaced by its closest (u, v) on the
 * surface. The flattened curves are lofted, either as one surface or in neighbouring pairs, and
 * isocurves of the loft at the requested factors become the tweens. Their control points are then
 * evaluated back onto the surface, nearly closed results are closed, and every output gets a
 * domain spanning the input curves' domains.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Linq;

namespace Braravel.Components.Components_Curve._4_Curve
{
    public class TweenThroughCurvesOnSurface : GH_Component
    {
        public TweenThroughCurvesOnSurface() : base("Tween Through Curves On Surface", "TwnThruCrvsSrf", "Tween through a set of curves on a surface, if curves are not on the surface they will be pulled to it.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curve on", GH_ParamAccess.item);
            // A default factor of 0.5 with Normalized true gives the tween halfway along the whole
            // curve set.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" + Environment.NewLine + Environment.NewLine +
                "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine +
                "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                "For instance:" + Environment.NewLine + 
                "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input curve set", GH_ParamAccess.item, false);
            // Loopback makes SolveInstance append the first curve again at the end, which is why
            // the unnormalized factor range grows by one.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine +
                "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // Refit defaults to 3, so curves are refit unless this input is set to 0 or less.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve on surface", GH_ParamAccess.list);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruCrvsSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quarternary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("DF9A5896-6B31-4031-B219-CBC84ED16A57");
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> crvlist = new List<Curve>();
            DA.GetDataList(0, crvlist);
            GH_Surface gh_srf2 = null;
            // A missing or invalid surface stops the solve without a message.
            if (!DA.GetData(1, ref gh_srf2)) { return; }
            if (!gh_srf2.IsValid) { return; }
            Surface srf2 = null;
            gh_srf2.CastTo<Surface>(out srf2);
            DA.GetData(1, ref srf2);
            List<double> tFactor_inp = new List<double>();
            DA.GetDataList(2, tFactor_inp);

            bool normalized = false;
            DA.GetData(3, ref normalized);

            bool equi = false;
            DA.GetData(4, ref equi);

            bool loop = false;
            DA.GetData(5, ref loop);
            int interp_inp = 0;
            DA.GetData(6, ref interp_inp);
            int refit_inp = 0;
            DA.GetData(7, ref refit_inp);
            int sample_inp = 0;
            DA.GetData(8, ref sample_inp);

            List<NurbsCurve> crvs2 = new List<NurbsCurve>();

            // Exactly one curve is rejected with an error, because a tween needs at least one
            // pair.
            if (crvlist.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
                return;
            }
            // An out-of-range value falls back to 0 (straight), which selects the pairwise loft
            // branch below unless Equalized is on.
            if (interp_inp < 0 || interp_inp > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                interp_inp = 0;
            }

            if (loop)
            {
                // The appended curve is the same object as the first, so the set closes back on
                // itself; every later crvlist.Count includes it.
                crvlist.Add(crvlist[0]);
            }
            // Domains are recorded before any rebuilding or trimming, and the outputs later get
            // the span from the smallest start to the largest end.
            List<double> starts = new List<double>();
            List<double> ends = new List<double>();
            for (int i = 0; i < crvlist.Count; i++)
            {
                starts.Add(crvlist[i].Domain.T0);
                ends.Add(crvlist[i].Domain.T1);
            }
            // n is shared by all curves and never reset: each trimming pass raises it, so later
            // closed curves start with a wider cut, and the final closability tolerance scales
            // with it.
            int n = 1;
            //holds trimmed curves
            List<Curve> crvlist_trimmed = new List<Curve>();
            for (int i = 0; i < crvlist.Count; i++)
            {
                // Rebuild runs before Fit when both are on, and either one returning null leaves
                // the curve as it was.
                if (sample_inp > 0)
                {
                    crvlist[i] = crvlist[i].Rebuild(sample_inp, crvlist[i].Degree, false) ?? crvlist[i];
                }
                if (refit_inp > 0)
                {
                    crvlist[i] = crvlist[i].Fit(refit_inp, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()) ?? crvlist[i];
                }
                Curve c;
                Curve[] segments = crvlist[i].DuplicateSegments();
                // A curve with several segments has each degree-2 segment refit to degree 4 and is
                // rejoined; the seam is moved to the point nearest the old start and the old
                // domain is restored, so its parameters still match the recorded start and end.
                if (segments.Length > 1)
                {
                    Point3d startpt = crvlist[i].PointAtStart;
                    Interval interv = crvlist[i].Domain;

                    for (int ind=0; ind<segments.Length; ind++)
                    {
                        if (segments[ind].Degree == 2)
                        {
                            segments[ind] = segments[ind].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                        }
                    }

                    Curve[] rejoined = Curve.JoinCurves(segments);
                    double t;
                    rejoined[0].ClosestPoint(startpt, out t);
                    rejoined[0].ChangeClosedCurveSeam(t);
                    rejoined[0].Domain = interv;
                    c = rejoined[0];
                    
                }
                else
                {
                    // A single-segment degree-2 curve is refit to degree 4, and curves of any
                    // other degree pass through unchanged.
                    if (crvlist[i].Degree == 2)
                    {
                        c = crvlist[i].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                    }
                    else
                    {
                        c = crvlist[i];
                    }
                }
                // A closed curve is opened by keeping only the part between arc length tol·n from
                // the start and tol·n before the end; with a tolerance of 0.01 and n=1, about 0.02
                // of length is cut around the seam. The cut widens on each pass, and the loop
                // stops once n reaches 1000.
                while (c.IsClosed)
                {
                    Point3d start = c.PointAtLength(GH_Component.DocumentTolerance() * n);
                    Point3d end = c.PointAtLength(c.GetLength() - GH_Component.DocumentTolerance() * n);
                    double t1;
                    c.ClosestPoint(start, out t1);
                    double t2;
                    c.ClosestPoint(end, out t2);
                    Interval remove = new Interval(t1, t2);
                    remove.MakeIncreasing();
                    c = c.Trim(remove);
                    n++;
                    if (n == 1000)
                    {
                        break;
                    }
                }
                crvlist_trimmed.Add(c);
            }
            // Unit domains let the (u, v) values stored below, and the isocurve coordinates used
            // later, be read directly as 0..1 surface parameters.
            Interval unit = new Interval(0.0, 1.0);
            srf2.SetDomain(0, unit);
            srf2.SetDomain(1, unit);


            
            List<NurbsCurve> crvlist_new = new List<NurbsCurve>();
            for (int i = 0; i < crvlist_trimmed.Count; i++)
            {
                // Each curve is moved into the surface's parameter plane: every control point
                // becomes (u, v, 0) from its closest surface point, while weights, knots and
                // degree are kept, so the flat curve follows the pulled control points rather than
                // the curve itself.
                NurbsCurve nc = crvlist_trimmed[i].ToNurbsCurve();
                List<Point3d> nc_pts = new List<Point3d>();
                List<double> nc_wts = new List<double>();
                List<double> nc_knts = new List<double>();
                for (int j=0; j<nc.Points.Count; j++)
                {
                    Point3d pt = nc.Points[j].Location;
                    double u=0, v=0;
                    srf2.ClosestPoint(pt, out u,out v);

                    Point3d pt_new = new Point3d(u, v, 0);
                    nc_pts.Add(pt_new);

                    double wt = nc.Points[j].Weight;
                    nc_wts.Add(wt);
                }
                for (int j = 0; j<nc.Knots.Count; j++)
                {
                    double knt = nc.Knots[j];
                    nc_knts.Add(knt);
                }
                // Create with the same degree and point count yields the same knot count, so the
                // old weights and knots can be copied back index by index.
                NurbsCurve nc_new = NurbsCurve.Create(false, nc.Degree, nc_pts);
                for (int j = 0; j < nc_new.Points.Count; j++)
                {
                    nc_new.Points[j] =new ControlPoint(nc_pts[j], nc_wts[j]);
                }
                for (int j = 0; j < nc_new.Knots.Count; j++)
                {
                    nc_new.Knots[j] = nc_knts[j];
                }
                crvlist_new.Add(nc_new);

            }

            

            List<Surface> srfs2 = new List<Surface>();
            List<LoftType> lofttypes = new List<LoftType>();

            
            // The list order matches the Interpolation Type input, so interp_inp indexes it
            // directly.
            lofttypes.Add(LoftType.Straight);
            lofttypes.Add(LoftType.Normal);
            lofttypes.Add(LoftType.Tight);
            lofttypes.Add(LoftType.Uniform);
            List<int> segments_inp = new List<int>();
            List<double> t_inps_to_segment = new List<double>();
            // One loft through all curves is used for any smooth interpolation, and for straight
            // interpolation only when Equalized is on; straight interpolation without Equalized
            // takes the pairwise branch.
            if (interp_inp > 0||interp_inp==0&&equi)
            {
                Brep[] breps;
                if (!loop)
                { breps = Brep.CreateFromLoft(crvlist_new, Point3d.Unset, Point3d.Unset, lofttypes[interp_inp], false);}
                else
                {
                    // In loop mode the appended copy of the first curve is left out and the loft
                    // is made closed instead, so the surface itself returns to the first curve.
                    List<Curve> crvlist_new2 = new List<Curve>();
                    for (int i = 0; i < crvlist_new.Count-1; i++)
                    {
                        crvlist_new2.Add(crvlist_new[i]);
                    }
                    breps = Brep.CreateFromLoft(crvlist_new2, Point3d.Unset, Point3d.Unset, lofttypes[interp_inp], true);
                }
                // Only the first face of the loft is used, and its domains are set to 0..1 so that
                // a factor can serve directly as a parameter.
                Surface srftemp2 = breps[0].Surfaces[0];
                Interval unitempo2 = new Interval(0.0, 1.0);
                srftemp2.SetDomain(0, unitempo2);
                srftemp2.SetDomain(1, unitempo2);


                if (equi == true)
                {
                    // Unnormalized factors run from 0 to count−1, where the count includes the
                    // loop copy, and are mapped to 0..1; with four curves, 1.5 becomes 0.5.
                    if (normalized == false)
                    {
                        double old_min_2 = 0.0;
                        double old_max_2 = (double)(crvlist.Count - 1);

                        double new_min_2 = 0.0;
                        double new_max_2 = 1.0;
                        for (int i = 0; i < tFactor_inp.Count; i++)
                        {
                            tFactor_inp[i] = new_min_2 + (tFactor_inp[i] - old_min_2) * (new_max_2 - new_min_2) / (old_max_2 - old_min_2);
                        }

                    }
                    
                        for (int i = 0; i < tFactor_inp.Count; i++)
                        {
                            // Equalized factors pick isocurves at evenly spaced loft parameters
                            // and ignore where the input curves sit along the loft. Factors
                            // outside 0..1 clamp to the first or last curve, as when not equalized.
                            Curve c3 = srftemp2.IsoCurve(1, Math.Min(Math.Max(tFactor_inp[i], 0.0), 1.0));
                            NurbsCurve nc2 = c3.ToNurbsCurve();
                            crvs2.Add(nc2);

                        }                    
                }

                if (equi == false)
                {
                    // Normalized factors are scaled to curve-index units; with four curves, 0.5
                    // becomes 1.5.
                    if (normalized == true)
                    {
                        double old_min = 0.0;
                        double old_max = 1.0;
                        double new_min = 0.0;
                        double new_max = (double)(crvlist.Count - 1);
                        for (int i = 0; i < tFactor_inp.Count; i++)
                        {
                            tFactor_inp[i] = new_min + (tFactor_inp[i] - old_min) * (new_max - new_min) / (old_max - old_min);
                        }
                    }
                    
                        // Each factor is split into a segment index and a local 0..1 position, so
                        // 2.5 gives segment 2 at 0.5; values at or below 0 clamp to the start of
                        // segment 0, and values at or above count−1 clamp to the end of the last
                        // segment.
                        for (int i = 0; i < tFactor_inp.Count; i++)
                        {
                            if (tFactor_inp[i] <= 0)
                            {
                                segments_inp.Add(0);
                                t_inps_to_segment.Add(0);
                            }
                            else if (tFactor_inp[i] >= crvlist.Count - 1)
                            {
                                segments_inp.Add(crvlist.Count - 2);
                                t_inps_to_segment.Add(1);
                            }
                            else
                            {
                                segments_inp.Add((int)Math.Floor(tFactor_inp[i]));
                                t_inps_to_segment.Add(tFactor_inp[i] % 1);
                            }
                        }
                    
                    // Incremental_Tfactors holds, for each input curve, the loft parameter where
                    // that curve lies: 0 and 1 for the end curves, and an estimate from sampling
                    // for the inner ones.
                    List<double> Incremental_Tfactors = new List<double>();
                    for (int i = 0; i < crvlist_new.Count; i++)
                    {
                        if (i == 0)
                        {
                            Incremental_Tfactors.Add(0);
                        }
                        else if (i == crvlist_new.Count - 1)
                        {
                            Incremental_Tfactors.Add(1);
                        }
                        else
                        {
                            List<double> isot2 = new List<double>();

                           
                            // 100 points along the inner curve, ends included, are each projected
                            // onto the loft, and their first surface parameter is collected.
                            int div2 = 100;
                            Point3d[] divpts2 = new Point3d[div2];
                            double[] divts2 = crvlist_new[i].DivideByCount(div2 - 1, true, out divpts2);

                            for (int j = 0; j < divpts2.Length; j++)
                            {

                                double u2 = 0;
                                double v2 = 0;
                                srftemp2.ClosestPoint(divpts2[j], out u2, out v2);
                                isot2.Add(u2);
                            }
                            // The tally counts how often each exact projected parameter occurs;
                            // sorting the values by count puts the most frequent one last, and
                            // that value is taken as the curve's position on the loft.
                            List<double> distinct2 = new List<double>();

                            List<int> countdistinct2 = new List<int>();
                            for (int j = 0; j < isot2.Count; j++)
                            {
                                bool dupe2 = false;
                                for (int k = 0; k < distinct2.Count; k++)
                                {
                                    if (distinct2[k] == isot2[j])
                                    {
                                        countdistinct2[k] = countdistinct2[k] + 1;
                                        dupe2 = true;
                                        break;
                                    }
                                }
                                if (!dupe2)
                                {
                                    distinct2.Add(isot2[j]);
                                    countdistinct2.Add(1);
                                }
                            }
                            double[] distinctarr2 = distinct2.ToArray();
                            int[] countdistinctarr2 = countdistinct2.ToArray();
                            Array.Sort(countdistinctarr2, distinctarr2);

                            Incremental_Tfactors.Add(distinctarr2[distinctarr2.Length - 1]);
                        }
                    }
                    
                        // The local position is placed between the loft parameters of the
                        // segment's two curves; with parameters 0, 0.4 and 1 and a factor of 1.5,
                        // segment 1 gives 0.4 + 0.5·0.6 = 0.7, and the isocurve at that
                        // first-parameter value is the tween.
                        for (int i = 0; i < tFactor_inp.Count; i++)
                        {
                            double segment_t0 = segments_inp[i];
                            double segment_t1 = segments_inp[i] + 1;
                            double[] Tfactors = new double[2];
                            Tfactors[0] = Incremental_Tfactors[segments_inp[i]];
                            Tfactors[1] = Incremental_Tfactors[segments_inp[i] + 1];

                            tFactor_inp[i] = Tfactors[0] + t_inps_to_segment[i] * (Tfactors[1] - Tfactors[0]) / (segment_t1 - segment_t0);

                            double tinpuT = srftemp2.Domain(0).ParameterAt(tFactor_inp[i]);
                            Curve c3 = srftemp2.IsoCurve(1, tinpuT);
                            NurbsCurve nc2 = c3.ToNurbsCurve();
                            crvs2.Add(nc2);

                        }
                    
                }

            }
            else
            {
                List<int> segments_inp2 = new List<int>();
                List<double> t_inps_to_segment2 = new List<double>();


              
                    // This branch scales and splits factors as the non-equalized loft branch does,
                    // but each segment gets its own straight loft between two neighbouring curves.
                    if (normalized == true)
                    {
                        

                        double old_min_3 = 0.0;
                        double new_min_3 = 0.0;
                        double old_max_3 = 1.0;
                        double new_max_3 = (double)(crvlist.Count - 1);
                        for (int i = 0; i < tFactor_inp.Count; i++)
                        {
                            tFactor_inp[i] = new_min_3 + (tFactor_inp[i] - old_min_3) * (new_max_3 - new_min_3) / (old_max_3 - old_min_3);
                        }

                    }
                    for (int i = 0; i < tFactor_inp.Count; i++)
                    {
                        if (tFactor_inp[i] <= 0)
                        {
                            segments_inp2.Add(0);
                            t_inps_to_segment2.Add(0);
                        }
                        else if (tFactor_inp[i] >= crvlist.Count - 1)
                        {
                            segments_inp2.Add(crvlist.Count - 2);
                            t_inps_to_segment2.Add(1);
                        }
                        else
                        {
                            segments_inp2.Add((int)Math.Floor(tFactor_inp[i]));
                            t_inps_to_segment2.Add(tFactor_inp[i] % 1);
                            
                        }
                    }


                
                // Each neighbouring pair is lofted separately; in loop mode the last pair reaches
                // the appended copy, which closes the chain back to the first curve.
                for (int i = 0; i < crvlist_new.Count-1; i++)
                {
                    List<Curve> crvs_onesurf = new List<Curve>();
                    crvs_onesurf.Add(crvlist_new[i]);
                    crvs_onesurf.Add(crvlist_new[i+1]);

                    Brep[] brep = Brep.CreateFromLoft(crvs_onesurf, Point3d.Unset, Point3d.Unset, lofttypes[interp_inp], false);
                    Surface srf = brep[0].Surfaces[0];
                    srfs2.Add(srf);
                }
                for (int i = 0; i < tFactor_inp.Count; i++)
                {
                    // The local 0..1 position is mapped onto that pair's loft domain, which is not
                    // reset to 0..1 here, and the isocurve at that parameter is the tween.
                    double tinpuT = srfs2[segments_inp2[i]].Domain(0).ParameterAt(t_inps_to_segment2[i]);
                    Curve c3 = srfs2[segments_inp2[i]].IsoCurve(1, tinpuT);
                    NurbsCurve nc2 = c3.ToNurbsCurve();
                    crvs2.Add(nc2);

                }


           }

            


            // A tween whose ends lie within 2n times the document tolerance is closed by moving
            // its end to its start, so this tolerance grows with the gap cut when closed inputs
            // were opened.
            for (int i = 0; i < crvs2.Count; i++)
            {
                if (crvs2[i].IsClosable(GH_Component.DocumentTolerance()*(n*2)))
                {
                    crvs2[i].SetEndPoint(crvs2[i].PointAtLength(0));
                }
            }
            


            List<NurbsCurve> crvs2_c = new List<NurbsCurve>();

            // Tweens are taken back to 3D by evaluating the surface at each control point's (X, Y)
            // as (u, v); weights and knots carry over, so the result follows the surface only
            // through its control points.
            for (int i = 0; i < crvs2.Count; i++)
            {
                List<Point3d> nc_pts = new List<Point3d>();
                List<double> nc_wts = new List<double>();
                List<double> nc_knts = new List<double>();
                for (int j = 0; j < crvs2[i].Points.Count; j++)
                {
                    Point3d pt = crvs2[i].Points[j].Location;

                    Point3d pt_new = srf2.PointAt(pt.X, pt.Y);
                    nc_pts.Add(pt_new);

                    double wt = crvs2[i].Points[j].Weight;
                    nc_wts.Add(wt);
                }
                for (int j = 0; j < crvs2[i].Knots.Count; j++)
                {
                    double knt = crvs2[i].Knots[j];
                    nc_knts.Add(knt);
                }
                // The degree is recovered from the knot count through knots = points + degree − 1,
                // so 6 knots and 4 points give degree 3.
                int degree2 = nc_knts.Count - nc_pts.Count + 1;
                NurbsCurve nc_new = NurbsCurve.Create(false, degree2, nc_pts);
                for (int j = 0; j < nc_new.Points.Count; j++)
                {
                    nc_new.Points[j] = new ControlPoint(nc_pts[j], nc_wts[j]);
                }
                for (int j = 0; j < nc_new.Knots.Count; j++)
                {
                    nc_new.Knots[j] = nc_knts[j];
                }
                // Every output gets the same domain, from the smallest start to the largest end
                // recorded before processing; with inputs on 0..1 and 0..10, that domain is 0..10.
                nc_new.Domain = new Interval(starts.Min(), ends.Max());
                crvs2_c.Add(nc_new);
            }
            DA.SetDataList(0, crvs2_c);
        }
    }
}
