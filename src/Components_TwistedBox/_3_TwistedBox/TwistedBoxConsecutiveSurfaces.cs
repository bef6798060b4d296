/*
 * Builds a layered grid of eight-point twisted boxes that fill the space between each consecutive
 * pair of input surfaces in a list. Every surface is first turned into a NURBS surface whose U and
 * V domains are [0,1]. For each (U, V) pair, one interpolated path curve is threaded through the
 * matching point on every surface. The path is then cut into one piece per surface gap, and each
 * piece is sampled at the W values. SolveInstance repeats this for all eight box corners,
 * collecting points in the same j, k, h order so that equal indices across the eight lists
 * describe one box.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Grasshopper component that exposes the box construction as one node; all work happens in
    /// SolveInstance on each solve and no fields carry state between solves.
    /// </summary>
    public class TwistedBoxConsecutiveSurfaces : GH_Component //.net 4.0
    {
        /// <summary>
        /// Passes the display name, nickname, description, and the tab and panel the node appears
        /// under in the Grasshopper toolbar.
        /// </summary>
        public TwistedBoxConsecutiveSurfaces()
            : base("Twisted Box Consecutive Surfaces", "TBoxConSrfs", "Create a layered array of connected twisted boxes consecutively between a set of surfaces from domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Declares ten inputs whose indices 0 to 9 are read back in SolveInstance in this same
        /// order, so inserting or reordering an input means updating every DA.GetData index there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access delivers the whole set at once, and its order defines the stacking order
            // of the layers that boxes are built between.
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to create twisted box array between", GH_ParamAccess.list);
            // The five default values give four U intervals; they are fractions because
            // SolveInstance sets each surface domain to [0,1] before evaluating it.
            pManager.AddNumberParameter("Parameters U", "u",
                "Division parameters along surface {u} domains ({u}0.0 = Surface starts, {u}1.0 = Surface ends)" +
                Environment.NewLine + Environment.NewLine +
                "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v",
                "Division parameters along surface {v} domains ({v}0.0 = Surface starts, {v}1.0 = Surface ends)" +
                Environment.NewLine + Environment.NewLine +
                "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            // W values are positions along each path piece between surface S and S + 1, not
            // surface parameters; the defaults 0, 0.5, 1 give two box layers per gap.
            pManager.AddNumberParameter("Parameters W", "w",
                "Division parameters between each surfaces {w} domain ({w}0.0 = Surface at S, {w}1.0 = Surface at S +1)" +
                Environment.NewLine + Environment.NewLine +
                "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
            // Weighting switches W sampling from arc-length fractions to raw curve parameters on
            // each path piece.
            pManager.AddBooleanParameter("Weighted", "W",
                "If True, parameters {w} distribution is weighted by the input surface set and the interpolation path curvature",
                GH_ParamAccess.item, false);
            // Loopback appends the first surface to the end of the list and uses periodic knot
            // styles, which adds one extra gap from the last surface back to the first.
            pManager.AddBooleanParameter("Loopback", "L",
                "If True, allow the parameters {w} interpolation path to continue from the end back to the start as a closed loop",
                GH_ParamAccess.item, false);
            // Even or non-positive values are corrected in SolveInstance rather than rejected.
            pManager.AddIntegerParameter("Degree", "D",
                "Curvature degree of the {w} interpolation path, degree should be a positive odd number",
                GH_ParamAccess.item, 3);
            // The value becomes t: 1 to 3 index the knot-style list through t - 1, and 0 skips
            // that list and uses degree-1 interpolation.
            pManager.AddIntegerParameter("Interpolation Type", "I",
                "Determines how the {w} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine +
                "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform",
                GH_ParamAccess.item, 0);
            // When both this and Point Sample are positive, refit runs second and so acts on the
            // already resampled surfaces.
            pManager.AddIntegerParameter("Refit", "R",
                "Optional Refit match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.",
                GH_ParamAccess.item, 0);
            // The integer becomes the control point count in both directions of a rebuild that
            // keeps each surface's own degrees.
            pManager.AddIntegerParameter("Point Sample", "P",
                "Optional Point Sample match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.",
                GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// A single list output holds one GH_TwistedBox per cell per surface gap, ordered by gap,
        /// then U, then V, then W.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Boxes", "TB", "Resulting twisted box array consecutively between surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads and corrects the inputs, prepares normalised NURBS surfaces, then, for each
        /// consecutive surface pair, builds eight corner point lists and zips them into boxes.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Surface> Surfaces = new List<Surface>();
            DA.GetDataList(0, Surfaces);
            List<double> U = new List<double>();
            DA.GetDataList(1, U);
            List<double> V = new List<double>();
            DA.GetDataList(2, V);
            List<double> W = new List<double>();
            DA.GetDataList(3, W);

            // These initial values only survive if GetData cannot read the input; the registered
            // defaults normally replace them.
            bool weight = false;
            DA.GetData(4, ref weight);

            bool loop = false;
            DA.GetData(5, ref loop);

            int d = 0;
            DA.GetData(6, ref d);

            int t = 0;
            DA.GetData(7, ref t);

            int refit = 0;
            DA.GetData(8, ref refit);

            int points = 0;
            DA.GetData(9, ref points);

            // Filled only inside the else branch; when exactly one surface is given, no output
            // data is set at all.
            List<GH_TwistedBox> twistedboxes = new List<GH_TwistedBox>();

            // Exactly one surface cannot form a gap, so it raises an error; the test is equality,
            // so every other count goes to the else branch.
            if (Surfaces.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Consecutive Surfaces requires atleast two surfaces.");
            }
            else
            {
                // Out-of-range interpolation types fall back to linear (t = 0), so the later
                // knots[t - 1] lookup only ever sees 1, 2 or 3.
                if (t < 0 || t > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    t = 0;
                }

                // The sign is dropped first, then any zero or even value is bumped by one: 0
                // becomes 1, 4 becomes 5, and -2 becomes 2 and then 3, so d ends up positive and
                // odd.
                d = Math.Abs(d);
                if (d <= 0 || d % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    d += 1;
                }

                // This only warns; weight keeps its value, so a weighted request still takes the
                // PointAt branch when sampling.
                if (((t == 0 || Surfaces.Count < 3) || d == 1) && weight)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires a {w} interpolation path with curvature.");
                }

                // Appending the first surface closes the stack, so the gap loop also builds boxes
                // from the last input surface back to the first; this runs before resampling, so
                // the copy is resampled like every other entry.
                if (loop)
                {
                    Surfaces.Add(Surfaces[0]);
                }

                // A single parameter is paired with a leading 0.0 to make one interval, so U =
                // {0.5} becomes {0.0, 0.5}; the same applies to V and W.
                if (U.Count == 1)
                {
                    U.Insert(0, 0.0);
                }
                if (V.Count == 1)
                {
                    V.Insert(0, 0.0);
                }
                if (W.Count == 1)
                {
                    W.Insert(0, 0.0);
                }

                // Boxes per surface gap: with the defaults (5 U, 5 V and 3 W values) this is 4 × 4
                // × 2 = 32. Each of the eight corner lists below receives exactly this many points
                // per gap, which is what lets them share one index.
                double counter1 = ((U.Count - 1) * (V.Count - 1) * (W.Count - 1));

                // Point Sample rebuilds each surface with points × points control points at its
                // current U and V degrees; a null rebuild leaves that surface as it was.
                if (points > 0)
                {
                    for (int i = 0; i < Surfaces.Count; i++)
                    {
                        var rebuiltsrf = Surfaces[i].Rebuild(Surfaces[i].Degree(0), Surfaces[i].Degree(1), points, points);
                        if (rebuiltsrf != null)
                        { Surfaces[i] = rebuiltsrf; }
                    }
                }
                // Refit fits each surface at degree refit in both directions within the document
                // tolerance, again keeping the previous surface when fitting returns null.
                if (refit > 0)
                {
                    for (int i = 0; i < Surfaces.Count; i++)
                    {
                        var tempsrf = Surfaces[i].Fit(refit, refit, GH_Component.DocumentTolerance());
                        if (tempsrf != null)
                        { Surfaces[i] = tempsrf; }
                    }
                }

                // Every surface, path curve and path piece is reparameterised to this interval, so
                // U, V and W fractions mean the same relative position on each.
                Interval dom = new Interval(0, 1);
                List<NurbsSurface> NurbsSurfaces = new List<NurbsSurface>();
                for (int i = 0; i < Surfaces.Count; i++)
                {
                    NurbsSurface NURBSrf;
                    // Surfaces of degree 2 or less in either direction are rebuilt to degree 3
                    // with three times their control point count in each direction, so a 4 × 6 net
                    // becomes 12 × 18; higher-degree surfaces are only converted.
                    if (Surfaces[i].Degree(0) <= 2 || Surfaces[i].Degree(1) <= 2)
                    { NURBSrf = Surfaces[i].Rebuild(3, 3, Surfaces[i].ToNurbsSurface().Points.CountU * 3, Surfaces[i].ToNurbsSurface().Points.CountV * 3); }
                    else { NURBSrf = Surfaces[i].ToNurbsSurface(); }
                    // Resetting both domains makes PointAt(U[j], V[k]) take fractions of each
                    // surface instead of its native parameters.
                    NURBSrf.SetDomain(0, dom);
                    NURBSrf.SetDomain(1, dom);
                    NurbsSurfaces.Add(NURBSrf);
                }

                // Order matters: knots[t - 1] picks Chord for t = 1, square root for t = 2 and
                // Uniform for t = 3, matching the input description.
                List<CurveKnotStyle> knots = new List<CurveKnotStyle>();
                if (!loop)
                {
                    CurveKnotStyle StyleUniform = CurveKnotStyle.Uniform,
                        StyleChord = CurveKnotStyle.Chord,
                        StyleSqrt = CurveKnotStyle.ChordSquareRoot;
                    knots.Add(StyleChord);
                    knots.Add(StyleSqrt);
                    knots.Add(StyleUniform);
                }
                else
                {
                    // Looped paths use the periodic form of each style at the same index.
                    CurveKnotStyle StylePeriodicUniform = CurveKnotStyle.UniformPeriodic,
                        StylePeriodicChord = CurveKnotStyle.ChordPeriodic,
                        StylePeriodicSqrt = CurveKnotStyle.ChordSquareRootPeriodic;
                    knots.Add(StylePeriodicChord);
                    knots.Add(StylePeriodicSqrt);
                    knots.Add(StylePeriodicUniform);
                }

                // One pass per consecutive pair, surface i and i + 1. Each pass rebuilds every
                // full path through all surfaces and keeps only piece i, so a gap's points depend
                // on the whole stack, not just its two bounding surfaces.
                for (int i = 0; i < NurbsSurfaces.Count - 1; i++)
                {
                    // CurvePts collects, for each cell, the corner at U[j], V[k] and the lower W
                    // value; the other seven lists shift j, k or h up by one to reach the
                    // remaining corners.
                    List<Point3d> CurvePts = new List<Point3d>();

                    // The names encode which end of each interval a list takes (U, V, W): Aa
                    // low/high/low, Ab high/high/low, Ac high/low/low, Ad low/high/high, Ha
                    // high/high/high, Ia high/low/high, Ja low/low/high.
                    List<Point3d> Aa, Ab, Ac, Ad, Ha, Ia, Ja;
                    // Nesting j, then k, then h fixes the list order; every corner block below
                    // keeps this nesting and the same trip counts, otherwise the indices in the
                    // final assembly loop stop lining up.
                    for (int j = 0; j < U.Count - 1; j++)
                    {
                        for (int k = 0; k < V.Count - 1; k++)
                        {
                            List<Point3d> CrvPts = new List<Point3d>();
                            // Samples the same (u, v) fraction on every surface, giving one path
                            // point per layer in stack order.
                            for (int l = 0; l < NurbsSurfaces.Count; l++)
                            {
                                Point3d srfpt = NurbsSurfaces[l].PointAt(U[j], V[k]);
                                CrvPts.Add(srfpt);
                            }

                            Curve NURBScurve;
                            // Linear type or degree 1 gives a degree-1 path through the points;
                            // otherwise the path uses degree d with the chosen knot style.
                            if (t == 0 || d == 1)
                            { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, 1); }
                            else { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, d, knots[t - 1]); }
                            // Normalising the path domain puts the parameters returned by
                            // ClosestPoint in [0,1].
                            NURBScurve.Domain = dom;

                            // Cut parameters are 0.0 plus the parameter of each interior surface
                            // point; the end points are skipped, so cuts fall only at the inner
                            // layers. With four surfaces, points 1 and 2 become cuts, leaving
                            // pieces for gaps 0–1, 1–2 and 2–3.
                            List<double> srfparams = new List<double>();
                            srfparams.Add(0.0);
                            for (int l = 1; l < CrvPts.Count - 1; l++)
                            {
                                double param = 0;
                                // ClosestPoint recovers the parameter at a point that the
                                // interpolated path already passes through.
                                NURBScurve.ClosestPoint(CrvPts[l], out param);
                                srfparams.Add(param);
                            }
                            // Split returns the pieces in path order, and only index i, the piece
                            // for the current gap, is read from this array.
                            Curve[] NURBSsplit = NURBScurve.Split(srfparams);

                            // Low-W corners take W[0] through W[W.Count - 2]; the high-W blocks
                            // later start at h = 1 instead.
                            for (int h = 0; h < W.Count - 1; h++)
                            {
                                // Piece i is reparameterised to [0,1], so W is measured within
                                // this gap alone rather than along the whole path.
                                NURBSsplit[i].Domain = dom;
                                Point3d temppt = new Point3d();
                                // Weighted mode uses W as a raw parameter on the piece, so spacing
                                // follows the path's parameterisation and therefore its knot style
                                // and curvature. Unweighted mode clamps W to [0,1], writes the
                                // clamped value back into the list, and uses it as a fraction of
                                // arc length, giving even spacing.
                                if (weight)
                                { temppt = NURBSsplit[i].PointAt(W[h]); }
                                else
                                {
                                    // Clamping example: -0.2 becomes 0.0 and 1.3 becomes 1.0;
                                    // because the value is stored back into W, later blocks read
                                    // the clamped number.
                                    if (W[h] < 0.0)
                                    { W[h] = 0.0; }
                                    else if (W[h] > 1.0)
                                    { W[h] = 1.0; }
                                    // Arc-length fractions put W = 0.5 at the middle of the
                                    // piece's length whatever its parameterisation.
                                    temppt = NURBSsplit[i].PointAtNormalizedLength(W[h]);
                                }
                                // Each (j, k) cell appends one point per W interval, so a cell's
                                // points sit next to each other in the list.
                                CurvePts.Add(temppt);
                            }
                        }
                    }

                    // Same path construction, evaluated at the next V value (k starts at 1) for
                    // the low-U, high-V, low-W corner.
                    Aa = new List<Point3d>();
                    for (int j = 0; j < U.Count - 1; j++)
                    {
                        for (int k = 1; k < V.Count; k++)
                        {
                            List<Point3d> CrvPts = new List<Point3d>();
                            for (int l = 0; l < NurbsSurfaces.Count; l++)
                            {
                                Point3d srfpt = NurbsSurfaces[l].PointAt(U[j], V[k]);
                                CrvPts.Add(srfpt);
                            }

                            Curve NURBScurve;
                            if (t == 0 || d == 1)
                            { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, 1); }
                            else { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, d, knots[t - 1]); }
                            NURBScurve.Domain = dom;

                            List<double> srfparams = new List<double>();
                            srfparams.Add(0.0);
                            for (int l = 1; l < CrvPts.Count - 1; l++)
                            {
                                double param = 0;
                                NURBScurve.ClosestPoint(CrvPts[l], out param);
                                srfparams.Add(param);
                            }
                            Curve[] NURBSsplit = NURBScurve.Split(srfparams);

                            for (int h = 0; h < W.Count - 1; h++)
                            {
                                NURBSsplit[i].Domain = dom;
                                Point3d temppt = new Point3d();
                                if (weight)
                                { temppt = NURBSsplit[i].PointAt(W[h]); }
                                else
                                {
                                    if (W[h] < 0.0)
                                    { W[h] = 0.0; }
                                    else if (W[h] > 1.0)
                                    { W[h] = 1.0; }
                                    temppt = NURBSsplit[i].PointAtNormalizedLength(W[h]);
                                }
                                Aa.Add(temppt);
                            }
                        }
                    }

                    // Both U and V are shifted up (j and k start at 1) for the high-U, high-V,
                    // low-W corner.
                    Ab = new List<Point3d>();
                    for (int j = 1; j < U.Count; j++)
                    {
                        for (int k = 1; k < V.Count; k++)
                        {
                            List<Point3d> CrvPts = new List<Point3d>();
                            for (int l = 0; l < NurbsSurfaces.Count; l++)
                            {
                                Point3d srfpt = NurbsSurfaces[l].PointAt(U[j], V[k]);
                                CrvPts.Add(srfpt);
                            }

                            Curve NURBScurve;
                            if (t == 0 || d == 1)
                            { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, 1); }
                            else { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, d, knots[t - 1]); }
                            NURBScurve.Domain = dom;

                            List<double> srfparams = new List<double>();
                            srfparams.Add(0.0);
                            for (int l = 1; l < CrvPts.Count - 1; l++)
                            {
                                double param = 0;
                                NURBScurve.ClosestPoint(CrvPts[l], out param);
                                srfparams.Add(param);
                            }
                            Curve[] NURBSsplit = NURBScurve.Split(srfparams);

                            for (int h = 0; h < W.Count - 1; h++)
                            {
                                NURBSsplit[i].Domain = dom;
                                Point3d temppt = new Point3d();
                                if (weight)
                                { temppt = NURBSsplit[i].PointAt(W[h]); }
                                else
                                {
                                    if (W[h] < 0.0)
                                    { W[h] = 0.0; }
                                    else if (W[h] > 1.0)
                                    { W[h] = 1.0; }
                                    temppt = NURBSsplit[i].PointAtNormalizedLength(W[h]);
                                }
                                Ab.Add(temppt);
                            }
                        }
                    }

                    // Only U is shifted up here, giving the high-U, low-V, low-W corner.
                    Ac = new List<Point3d>();
                    for (int j = 1; j < U.Count; j++)
                    {
                        for (int k = 0; k < V.Count - 1; k++)
                        {
                            List<Point3d> CrvPts = new List<Point3d>();
                            for (int l = 0; l < NurbsSurfaces.Count; l++)
                            {
                                Point3d srfpt = NurbsSurfaces[l].PointAt(U[j], V[k]);
                                CrvPts.Add(srfpt);
                            }

                            Curve NURBScurve;
                            if (t == 0 || d == 1)
                            { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, 1); }
                            else { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, d, knots[t - 1]); }
                            NURBScurve.Domain = dom;

                            List<double> srfparams = new List<double>();
                            srfparams.Add(0.0);
                            for (int l = 1; l < CrvPts.Count - 1; l++)
                            {
                                double param = 0;
                                NURBScurve.ClosestPoint(CrvPts[l], out param);
                                srfparams.Add(param);
                            }
                            Curve[] NURBSsplit = NURBScurve.Split(srfparams);

                            for (int h = 0; h < W.Count - 1; h++)
                            {
                                NURBSsplit[i].Domain = dom;
                                Point3d temppt = new Point3d();
                                if (weight)
                                { temppt = NURBSsplit[i].PointAt(W[h]); }
                                else
                                {
                                    if (W[h] < 0.0)
                                    { W[h] = 0.0; }
                                    else if (W[h] > 1.0)
                                    { W[h] = 1.0; }
                                    temppt = NURBSsplit[i].PointAtNormalizedLength(W[h]);
                                }
                                Ac.Add(temppt);
                            }
                        }
                    }

                    // V is shifted up and W runs from h = 1, giving the low-U, high-V, high-W
                    // corner above Aa.
                    Ad = new List<Point3d>();
                    for (int j = 0; j < U.Count - 1; j++)
                    {
                        for (int k = 1; k < V.Count; k++)
                        {
                            List<Point3d> CrvPts = new List<Point3d>();
                            for (int l = 0; l < NurbsSurfaces.Count; l++)
                            {
                                Point3d srfpt = NurbsSurfaces[l].PointAt(U[j], V[k]);
                                CrvPts.Add(srfpt);
                            }

                            Curve NURBScurve;
                            if (t == 0 || d == 1)
                            { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, 1); }
                            else { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, d, knots[t - 1]); }
                            NURBScurve.Domain = dom;

                            List<double> srfparams = new List<double>();
                            srfparams.Add(0.0);
                            for (int l = 1; l < CrvPts.Count - 1; l++)
                            {
                                double param = 0;
                                NURBScurve.ClosestPoint(CrvPts[l], out param);
                                srfparams.Add(param);
                            }
                            Curve[] NURBSsplit = NURBScurve.Split(srfparams);

                            // Starting at h = 1 still yields W.Count - 1 points per path, keeping
                            // this list the same length as the low-W lists.
                            for (int h = 1; h < W.Count; h++)
                            {
                                NURBSsplit[i].Domain = dom;
                                Point3d temppt = new Point3d();
                                if (weight)
                                { temppt = NURBSsplit[i].PointAt(W[h]); }
                                else
                                {
                                    if (W[h] < 0.0)
                                    { W[h] = 0.0; }
                                    else if (W[h] > 1.0)
                                    { W[h] = 1.0; }
                                    temppt = NURBSsplit[i].PointAtNormalizedLength(W[h]);
                                }
                                Ad.Add(temppt);
                            }
                        }
                    }

                    // U, V and W are all taken at their upper ends, giving the corner diagonally
                    // opposite CurvePts.
                    Ha = new List<Point3d>();
                    for (int j = 1; j < U.Count; j++)
                    {
                        for (int k = 1; k < V.Count; k++)
                        {
                            List<Point3d> CrvPts = new List<Point3d>();
                            for (int l = 0; l < NurbsSurfaces.Count; l++)
                            {
                                Point3d srfpt = NurbsSurfaces[l].PointAt(U[j], V[k]);
                                CrvPts.Add(srfpt);
                            }

                            Curve NURBScurve;
                            if (t == 0 || d == 1)
                            { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, 1); }
                            else { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, d, knots[t - 1]); }
                            NURBScurve.Domain = dom;

                            List<double> srfparams = new List<double>();
                            srfparams.Add(0.0);
                            for (int l = 1; l < CrvPts.Count - 1; l++)
                            {
                                double param = 0;
                                NURBScurve.ClosestPoint(CrvPts[l], out param);
                                srfparams.Add(param);
                            }
                            Curve[] NURBSsplit = NURBScurve.Split(srfparams);

                            for (int h = 1; h < W.Count; h++)
                            {
                                NURBSsplit[i].Domain = dom;
                                Point3d temppt = new Point3d();
                                if (weight)
                                { temppt = NURBSsplit[i].PointAt(W[h]); }
                                else
                                {
                                    if (W[h] < 0.0)
                                    { W[h] = 0.0; }
                                    else if (W[h] > 1.0)
                                    { W[h] = 1.0; }
                                    temppt = NURBSsplit[i].PointAtNormalizedLength(W[h]);
                                }
                                Ha.Add(temppt);
                            }
                        }
                    }

                    // High U, low V and high W give the corner directly above Ac.
                    Ia = new List<Point3d>();
                    for (int j = 1; j < U.Count; j++)
                    {
                        for (int k = 0; k < V.Count - 1; k++)
                        {
                            List<Point3d> CrvPts = new List<Point3d>();
                            for (int l = 0; l < NurbsSurfaces.Count; l++)
                            {
                                Point3d srfpt = NurbsSurfaces[l].PointAt(U[j], V[k]);
                                CrvPts.Add(srfpt);
                            }

                            Curve NURBScurve;
                            if (t == 0 || d == 1)
                            { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, 1); }
                            else { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, d, knots[t - 1]); }
                            NURBScurve.Domain = dom;

                            List<double> srfparams = new List<double>();
                            srfparams.Add(0.0);
                            for (int l = 1; l < CrvPts.Count - 1; l++)
                            {
                                double param = 0;
                                NURBScurve.ClosestPoint(CrvPts[l], out param);
                                srfparams.Add(param);
                            }
                            Curve[] NURBSsplit = NURBScurve.Split(srfparams);

                            for (int h = 1; h < W.Count; h++)
                            {
                                NURBSsplit[i].Domain = dom;
                                Point3d temppt = new Point3d();
                                if (weight)
                                { temppt = NURBSsplit[i].PointAt(W[h]); }
                                else
                                {
                                    if (W[h] < 0.0)
                                    { W[h] = 0.0; }
                                    else if (W[h] > 1.0)
                                    { W[h] = 1.0; }
                                    temppt = NURBSsplit[i].PointAtNormalizedLength(W[h]);
                                }
                                Ia.Add(temppt);
                            }
                        }
                    }

                    // Same (U, V) as CurvePts but at the upper W values, giving the corner
                    // directly above the first one.
                    Ja = new List<Point3d>();
                    for (int j = 0; j < U.Count - 1; j++)
                    {
                        for (int k = 0; k < V.Count - 1; k++)
                        {
                            List<Point3d> CrvPts = new List<Point3d>();
                            for (int l = 0; l < NurbsSurfaces.Count; l++)
                            {
                                Point3d srfpt = NurbsSurfaces[l].PointAt(U[j], V[k]);
                                CrvPts.Add(srfpt);
                            }

                            Curve NURBScurve;
                            if (t == 0 || d == 1)
                            { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, 1); }
                            else { NURBScurve = Curve.CreateInterpolatedCurve(CrvPts, d, knots[t - 1]); }
                            NURBScurve.Domain = dom;

                            List<double> srfparams = new List<double>();
                            srfparams.Add(0.0);
                            for (int l = 1; l < CrvPts.Count - 1; l++)
                            {
                                double param = 0;
                                NURBScurve.ClosestPoint(CrvPts[l], out param);
                                srfparams.Add(param);
                            }
                            Curve[] NURBSsplit = NURBScurve.Split(srfparams);

                            for (int h = 1; h < W.Count; h++)
                            {
                                NURBSsplit[i].Domain = dom;
                                Point3d temppt = new Point3d();
                                if (weight)
                                { temppt = NURBSsplit[i].PointAt(W[h]); }
                                else
                                {
                                    if (W[h] < 0.0)
                                    { W[h] = 0.0; }
                                    else if (W[h] > 1.0)
                                    { W[h] = 1.0; }
                                    temppt = NURBSsplit[i].PointAtNormalizedLength(W[h]);
                                }
                                Ja.Add(temppt);
                            }
                        }
                    }

                    // Assembles box h from its eight corners. The four low-W corners come first in
                    // the order (u0,v0), (u1,v0), (u1,v1), (u0,v1), then the four high-W corners
                    // in the same order. Reordering these lines changes which point GH_TwistedBox
                    // receives in each position.
                    for (int h = 0; h < counter1; h++)
                    {
                        List<Point3d> TwistedBoxPts = new List<Point3d>();
                        TwistedBoxPts.Add(CurvePts[h]);
                        TwistedBoxPts.Add(Ac[h]);
                        TwistedBoxPts.Add(Ab[h]);
                        TwistedBoxPts.Add(Aa[h]);
                        TwistedBoxPts.Add(Ja[h]);
                        TwistedBoxPts.Add(Ia[h]);
                        TwistedBoxPts.Add(Ha[h]);
                        TwistedBoxPts.Add(Ad[h]);
                        // Boxes from every gap go into the one shared list, so gap 0's boxes come
                        // first.
                        GH_TwistedBox temp = new GH_TwistedBox(TwistedBoxPts);
                        twistedboxes.Add(temp);
                    }
                }
                // The output is set once, after all gaps have been processed.
                DA.SetDataList(0, twistedboxes);
            }
        }

        /// <summary>
        /// Toolbar icon taken from the assembly's embedded resources.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBoxConSrfsIcon;
            }
        }
        /// <summary>
        /// Tertiary places the component in the third group of its panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        /// <summary>
        /// Fixed identifier Grasshopper uses to match saved definitions to this component; changing
        /// it stops existing files from finding it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("6d9199ca-699a-4ffc-a5ea-ddcef1575677");
            }
        }
    }
}
