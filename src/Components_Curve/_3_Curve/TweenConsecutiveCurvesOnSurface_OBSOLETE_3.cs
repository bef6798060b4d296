/*
 * Generates in-between curves for each consecutive pair of input curves by working in the
 * parameter space of a surface. Each curve is optionally rebuilt or refit, repaired, opened if
 * closed, and then flattened by replacing its control points with their (u, v, 0) surface
 * parameters. The flattened curves are lofted, and isocurves taken at the tween factors become the
 * tweens. Their control points are then mapped back onto the surface. The surface's domain is set
 * to 0..1 before the flattening and is read again during the mapping back, so both steps must use
 * the same reparameterized surface. The trim counter tol is shared between closed-curve trimming
 * and seam snapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._3_Curve
{
    public class TweenConsecutiveCurvesOnSurface_OBSOLETE_3 : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, and the Braravel tab with its Curve
        /// panel.
        /// </summary>
        public TweenConsecutiveCurvesOnSurface_OBSOLETE_3() : base("Tween Consecutive Curves On Surface", "TwnConCrvsSrf", "Tween consecutively between a set of curves on a surface, if curves are not on the surface they will be pulled to it.", "Braravel", "Curve")
        {

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curves on", GH_ParamAccess.item);
            // Each factor yields one tween for every consecutive pair of curves, so n curves and f
            // factors give (n − 1)·f tweens.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)", GH_ParamAccess.list, 0.5);
            // The value is used directly as an index into the loft type list built in
            // SolveInstance, so the order 0..3 here must match that list.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + System.Environment.NewLine + System.Environment.NewLine +
                                                                                                       "0 = Straight" + System.Environment.NewLine +
                                                                                                       "1 = Normal" + System.Environment.NewLine +
                                                                                                       "2 = Tight" + System.Environment.NewLine +
                                                                                                       "3 = Uniform", GH_ParamAccess.item, 0);
            // The default of 3 means curves are refit to degree 3 unless the input is set to 0.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + System.Environment.NewLine + System.Environment.NewLine +
                                                                                                            "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 3);
            // The default of 0 leaves the point sample rebuild off.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + System.Environment.NewLine + System.Environment.NewLine +
                                                                                                                  "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves on surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            DA.GetDataList(0, curves);

            GH_Surface srf_syntax = null;
            // Without a valid surface the component stops before producing any output.
            if (!DA.GetData<GH_Surface>(1, ref srf_syntax) || !srf_syntax.IsValid) { return; }
            Surface srf = null;
            // srf is filled from the goo cast, and the following GetData reads the same input into
            // it as a Surface.
            srf_syntax.CastTo<Surface>(out srf);
            DA.GetData(1, ref srf);


            List<double> factors = new List<double>();
            DA.GetDataList(2, factors);

            int interpolation = 0;
            DA.GetData(3, ref interpolation);

            int refit = 0;
            DA.GetData(4, ref refit);

            int point_sample = 0;
            DA.GetData(5, ref point_sample);


            List<NurbsCurve> tws = new List<NurbsCurve>();

            // A single curve has no pair to tween between, so only a remark is added and the
            // output stays empty.
            if (curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                // An out-of-range value would index past the four loft types, so it falls back to
                // Straight.
                if (interpolation < 0 || interpolation > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    interpolation = 0;
                }

                //store original domains
                List<double> t0s = new List<double>();
                // The original domains are captured before any rebuild changes them. At the end
                // every tween is given the span from the smallest start to the largest end; for
                // example, domains [0,1] and [0,10] give tweens on [0,10].
                List<double> t1s = new List<double>();

                for (int i = 0; i < curves.Count; i++)
                {
                    t0s.Add(curves[i].Domain.T0);
                    t1s.Add(curves[i].Domain.T1);
                }

                //refit

                int tol = 1; //tolerance multiplier
                List<Curve> crvs_refit = new List<Curve>();

                for (int i = 0; i < curves.Count; i++)
                {
                    // Sampling runs first, so when both options are on, refit works on the already
                    // rebuilt curve. Either call falls back to the input curve when it returns
                    // null.
                    if (point_sample > 0) //sample points
                    {
                        curves[i] = curves[i].Rebuild(point_sample, curves[i].Degree, preserveTangents: false) ?? curves[i];
                    }

                    if (refit > 0)
                    {
                        //refit curves
                        curves[i] = curves[i].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? curves[i];
                    }

                    //prepare curves for pipe / sweep 1 / loft

                    Curve internal_curve;

                    //get segments if crv is polycurve
                    Curve[] segments = curves[i].DuplicateSegments();

                    // A curve with several segments has its degree-2 segments fit to degree 4 and
                    // is rejoined. Only the first joined curve is used, and it gets its seam and
                    // domain restored from the input curve.
                    if (segments.Length > 1) //polycurve
                    {
                        Point3d pt_start_of_curve = curves[i].PointAtStart;
                        Interval domain_of_curve = curves[i].Domain;

                        //correct open splines
                        for (int j = 0; j < segments.Length; j++)
                        {
                            // Degree-2 segments are replaced by a degree-4 fit within document
                            // tolerance before joining.
                            if (segments[j].Degree == 2)
                                segments[j] = segments[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }

                        //rejoin segments
                        Curve[] joined_segments = Curve.JoinCurves(segments);

                        //correct seam (start/end)
                        joined_segments[0].ClosestPoint(pt_start_of_curve, out double t);
                        // The seam is moved to the parameter nearest the input's start point, so
                        // the rejoined curve begins where the input did.
                        joined_segments[0].ChangeClosedCurveSeam(t);

                        //correct domains
                        joined_segments[0].Domain = domain_of_curve;

                        //produce curve
                        internal_curve = joined_segments[0];
                    }
                    else
                    {
                        // Single-segment curves of degree 2 are refit to degree 4 as well, and any
                        // other degree passes through unchanged.
                        if (curves[i].Degree == 2)
                            internal_curve = curves[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        else
                            internal_curve = curves[i];
                    }

                    //trim curves for closed curves loft cases
                    while (internal_curve.IsClosed)
                    {
                        // A closed curve is opened by cutting a short piece around its seam,
                        // between the arc lengths tol·tolerance from the start and from the end.
                        // For example, with a tolerance of 0.01 and tol of 1, the piece kept runs
                        // from length 0.01 to L − 0.01.
                        Point3d pt1 = internal_curve.PointAtLength(DocumentTolerance() * tol);
                        Point3d pt2 = internal_curve.PointAtLength(internal_curve.GetLength() - DocumentTolerance() * tol);

                        internal_curve.ClosestPoint(pt1, out double t_1);
                        internal_curve.ClosestPoint(pt2, out double t_2);

                        Interval domain = new Interval(t_1, t_2);
                        // The closest-point parameters can come back in either order, so the
                        // interval is flipped to increasing before trimming.
                        domain.MakeIncreasing();

                        internal_curve = internal_curve.Trim(domain);

                        // Each pass cuts a larger piece. tol is never reset between curves, so it
                        // keeps growing across the whole list and later also scales the seam
                        // snapping tolerance.
                        tol++;
                        // The cap stops the loop after tol reaches 1000 even if the curve stays
                        // closed.
                        if (tol == 1000) break;


                    }

                    // crvs_refit ends up with one open curve per input curve, in input order.
                    crvs_refit.Add(internal_curve);


                }


                //surface normalization
                Interval dom01 = new Interval(0, 1);
                // With both directions normalized, every u and v from ClosestPoint lies in 0..1,
                // and PointAt during the mapping back reads them in the same parameterization. The
                // input surface itself is modified.
                srf.SetDomain(0, dom01);
                srf.SetDomain(1, dom01);

                //project curve points onto surface (to maintain relation during corner cases)
                List<NurbsCurve> crvs_refit_CPs_projected = new List<NurbsCurve>();

                for (int i = 0; i < crvs_refit.Count; i++)
                {
                    // Each curve is rebuilt with the same degree, weights, and knots, but with
                    // control points moved into the surface's parameter plane as (u, v, 0).
                    NurbsCurve crv = crvs_refit[i].ToNurbsCurve();

                    List<Point3d> CPs = new List<Point3d>();
                    List<double> weights = new List<double>();
                    List<double> knots = new List<double>();

                    for (int j = 0; j < crv.Points.Count; j++)
                    {
                        Point3d CP = crv.Points[j].Location;
                        double u = 0;
                        double v = 0;

                        // Control points off the surface are pulled to their closest surface point
                        // this way.
                        srf.ClosestPoint(CP, out u, out v);

                        Point3d pt = new Point3d(u, v, 0);

                        CPs.Add(pt);

                        //get weight
                        double weight = crv.Points[j].Weight;
                        weights.Add(weight);
                    }

                    //get knots
                    for (int j = 0; j < crv.Knots.Count; j++)
                    {
                        double knot = crv.Knots[j];
                        knots.Add(knot);
                    }

                    // The new curve has the same degree and control point count, so its knot count
                    // matches the copied knot list. The copied weights and knots then override the
                    // uniform defaults that Create uses.
                    NurbsCurve crvNew = NurbsCurve.Create(false, crv.Degree, CPs);

                    //set weight
                    for (int j = 0; j < crvNew.Points.Count; j++)
                    {
                        crvNew.Points[j] = new ControlPoint(CPs[j], weights[j]);
                    }

                    //set knots
                    for (int j = 0; j < crvNew.Knots.Count; j++)
                    {
                        crvNew.Knots[j] = knots[j];
                    }

                    crvs_refit_CPs_projected.Add(crvNew);
                }

                //tween
                List<LoftType> lofts = new List<LoftType>();

                // The order Straight, Normal, Tight, Uniform matches interpolation values 0 to 3.
                lofts.Add(LoftType.Straight); //straight
                lofts.Add(LoftType.Normal); //normal
                lofts.Add(LoftType.Tight); //tight
                lofts.Add(LoftType.Uniform); //uniform

                // Non-straight modes loft all flattened curves in one surface, so the u direction
                // of the loft crosses every curve in order.
                if (interpolation > 0)
                {
                    //1)loft lines using rebuilt crvs
                    //2)make srf from loft
                    //3)get isocurves of srf based on factor
                    //4)trim curves
                    //5)turn curves to nurbs, add knots and weights to them
                    //6)tweens!! :)

                    Brep[] nebls = Brep.CreateFromLoft(crvs_refit_CPs_projected, Point3d.Unset, Point3d.Unset, lofts[interpolation], false);
                    // Only the first face's surface of the loft result is used.
                    Surface srf_ls = nebls[0].Surfaces[0];

                    //normalize srf
                    Interval dom01_ls = new Interval(0, 1);
                    // After normalization, the position of each curve across the loft is a u value
                    // between 0 and 1.
                    srf_ls.SetDomain(0, dom01_ls);
                    srf_ls.SetDomain(1, dom01_ls);

                    //find parameters along transition for doms/factors
                    List<double> factor_us = new List<double>();

                    for (int i = 0; i < crvs_refit_CPs_projected.Count; i++)
                    {
                        // factor_us holds the loft u where each curve lies. The first and last
                        // curves are pinned to 0 and 1, and the curves between them are located by
                        // sampling.
                        if (i == 0) // start curve
                        {
                            factor_us.Add(0); //place factor
                        }
                        else if (i == crvs_refit_CPs_projected.Count - 1) //end curve
                        {
                            factor_us.Add(1);
                        }
                        else
                        {
                            List<double> ts = new List<double>();

                            int divisions = 100; //can be changed for more precision

                            Point3d[] points;

                            // DivideByCount with 99 segments and ends included gives 100 sample
                            // points.
                            double[] parameters = crvs_refit_CPs_projected[i].DivideByCount(divisions - 1, true, out points);

                            //closest point/parameter on surface based on those points
                            for (int j = 0; j < points.Length; j++)
                            {
                                double u = 0;
                                double v = 0;

                                // Only the u of each closest point is kept, which measures how far
                                // across the loft the sample lies.
                                srf_ls.ClosestPoint(points[j], out u, out v); //from this we need only u (can be list)
                                ts.Add(u);
                            }

                            //based on most repeated u (u for closest to points most repeated on surface)

                            List<double> parameters_unique = new List<double>();
                            List<int> parameters_count = new List<int>();

                            // Values are grouped only when they are exactly equal doubles, with no
                            // tolerance.
                            for (int j = 0; j < ts.Count; j++)
                            {
                                bool isRepeated = false;

                                for (int k = 0; k < parameters_unique.Count; k++)
                                {
                                    if ((parameters_unique[k] == ts[j])) //is repeated
                                    {
                                        parameters_count[k] += 1;
                                        isRepeated = true;
                                        break;
                                    }
                                }

                                if (!isRepeated) //new
                                {
                                    parameters_unique.Add(ts[j]);
                                    parameters_count.Add(1);
                                }
                            }

                            double[] parameters_unique_array = parameters_unique.ToArray();
                            int[] parameters_count_array = parameters_count.ToArray();

                            // Sorting the values by their counts puts the most frequent u last.
                            // For example, u values {0.5, 0.5, 0.49} give counts {2, 1}, which
                            // sort to values {0.49, 0.5}, so 0.5 is taken. When counts tie, which
                            // value ends up last is not set by the count.
                            Array.Sort(parameters_count_array, parameters_unique_array);

                            //take most repeated value
                            factor_us.Add(parameters_unique_array[parameters_unique_array.Length - 1]);
                        }
                    }

                    // For each consecutive pair and each factor, one isocurve of the shared loft
                    // is taken.
                    for (int i = 0; i < crvs_refit_CPs_projected.Count - 1; i++)
                    {
                        for (int j = 0; j < factors.Count; j++)
                        {
                            double A = 0;
                            double B = 1;
                            double C = factor_us[i];
                            double D = factor_us[i + 1];

                            double X = factors[j];
                            // The factor is mapped linearly from [0,1] onto the pair's span [C,
                            // D]. For example, C = 0.4, D = 1, and factor 0.5 give 0.4 + 0.5·0.6 =
                            // 0.7. Factors outside 0..1 land beyond the pair's span.
                            X = C + ((factors[j] - A) * (D - C) / (B - A));

                            // Because the loft's domain is 0..1, ParameterAt returns X unchanged.
                            double u1 = srf_ls.Domain(0).ParameterAt(X);
                            // Direction 1 holds u fixed at u1 and runs along v, which follows the
                            // lofted curves, so the isocurve lies across the loft at that
                            // position.
                            Curve trimmed_side0 = srf_ls.IsoCurve(1, u1);
                            NurbsCurve tween = trimmed_side0.ToNurbsCurve();
                            tws.Add(tween);
                        }
                    }
                }

                // Straight mode lofts each pair on its own, so each factor works directly on that
                // pair's loft.
                if (interpolation == 0) //straight lines
                {

                    List<Surface> srfs_ls = new List<Surface>();

                    for (int i = 0; i < crvs_refit_CPs_projected.Count - 1; i++)
                    {

                        List<Curve> crvs = new List<Curve>();

                        crvs.Add(crvs_refit_CPs_projected[i]);
                        crvs.Add(crvs_refit_CPs_projected[i + 1]);

                        // lofts[0] is Straight, since interpolation is 0 in this branch.
                        Brep[] nebls_anc = Brep.CreateFromLoft(crvs, Point3d.Unset, Point3d.Unset, lofts[interpolation], false);
                        Surface srf_ls_anc = nebls_anc[0].Surfaces[0];

                        srfs_ls.Add(srf_ls_anc);
                    }

                    for (int i = 0; i < srfs_ls.Count; i++)
                    {
                        for (int j = 0; j < factors.Count; j++)
                        {
                            // ParameterAt maps the factor onto whatever u domain this pair's loft
                            // has. For example, a domain of [0, 2] and factor 0.5 give 1.
                            double u1 = srfs_ls[i].Domain(0).ParameterAt(factors[j]);
                            Curve trimmed_side0 = srfs_ls[i].IsoCurve(1, u1);

                            NurbsCurve tween = trimmed_side0.ToNurbsCurve();

                            tws.Add(tween);
                        }
                    }
                }

                //seam correction
                for (int i = 0; i < tws.Count; i++)
                {
                    // The tweens are still in the (u, v, 0) parameter plane, so this tolerance
                    // compares parameter distances. A tween whose ends are within 2·tol·tolerance
                    // has its end snapped to its start, which closes the gap left by the earlier
                    // trimming.
                    if (tws[i].IsClosable(DocumentTolerance() * tol * 2))
                    {
                        // Length 0 is the tween's start point.
                        Point3d ptSt = tws[i].PointAtLength(0);
                        tws[i].SetEndPoint(ptSt);
                    }
                }

                //stretch back
                List<NurbsCurve> twsx = new List<NurbsCurve>();

                for (int i = 0; i < tws.Count; i++)
                {
                    List<Point3d> CPs = new List<Point3d>();
                    List<double> weights = new List<double>();
                    List<double> knots = new List<double>();

                    for (int j = 0; j < tws[i].Points.Count; j++)
                    {
                        Point3d CP = tws[i].Points[j].Location;

                        // The control point's X and Y are read as u and v on the normalized
                        // surface, which lifts it back into 3D. Only control points are mapped, so
                        // the curve between them follows the surface approximately.
                        Point3d ptOnSrf = srf.PointAt(CP.X, CP.Y);

                        CPs.Add(ptOnSrf);

                        //get weight
                        double weight = tws[i].Points[j].Weight;
                        weights.Add(weight);
                    }

                    //get knots
                    for (int j = 0; j < tws[i].Knots.Count; j++)
                    {
                        double knot = tws[i].Knots[j];
                        knots.Add(knot);
                    }


                    // A Rhino NURBS curve has control point count + degree − 1 knots, so the
                    // degree is recovered as knots − points + 1. For example, 6 points and 8 knots
                    // give degree 3.
                    int deg = knots.Count - CPs.Count + 1; //knots - CPs + 3 - 2

                    //rational nurbs
                    NurbsCurve crvNew = NurbsCurve.Create(false, deg, CPs);

                    //set weight
                    for (int j = 0; j < crvNew.Points.Count; j++)
                    {
                        // Weights are restored point by point because Create makes a non-rational
                        // curve.
                        crvNew.Points[j] = new ControlPoint(CPs[j], weights[j]);
                    }

                    //set knots
                    for (int j = 0; j < crvNew.Knots.Count; j++)
                    {
                        // The copied knots replace the uniform knots from Create, so the curve
                        // keeps the tween's parameterization before its domain is reset.
                        crvNew.Knots[j] = knots[j];
                    }

                    //reparameterize
                    crvNew.Domain = new Interval(t0s.Min(), t1s.Max());

                    twsx.Add(crvNew);
                }

                // Every tween is output in one flat list, grouped by pair and then by factor in
                // input order.
                DA.SetDataList(0, twsx);


            }
        }


        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnConCrvsSrfIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar panel while it still loads in
        /// existing definitions.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find the component by this GUID, so it has to stay the same.
            get { return new Guid("8b27cb42-4b8d-4b15-9163-028aa41d2051"); }
        }
    }
}
