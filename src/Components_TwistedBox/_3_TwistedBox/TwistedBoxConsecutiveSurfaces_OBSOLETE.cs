/*
 * Builds a grid of "twisted boxes" stacked between consecutive surfaces in a list, as a
 * Grasshopper component. SolveInstance reads the surfaces and the u, v and w division lists, and
 * corrects the degree and interpolation inputs. It then makes each surface a NURBS surface on a
 * unit domain in both directions. For every (u,v) grid node it interpolates a curve through the
 * matching point on every surface and samples the piece between two neighbouring surfaces at the w
 * values. These samples fill eight corner lists that share one index order, and each index gives
 * one eight-corner GH_TwistedBox in the output list.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Hidden Grasshopper component whose whole job is done in SolveInstance; it keeps no state
    /// between solutions, so every corner list is rebuilt on each run.
    /// </summary>
    public class TwistedBoxConsecutiveSurfaces_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, the "Braravel" category and the
        /// "Twisted Box" subcategory with the base component.
        /// </summary>
        public TwistedBoxConsecutiveSurfaces_OBSOLETE()
            : base("Twisted Box Consecutive Surfaces", "TBoxConSrfs", "Create a layered array of connected twisted boxes consecutively between a set of surfaces from domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Input order here sets the indices 0 to 6 that SolveInstance reads with GetDataList and
        /// GetData, so reordering or inserting an input means changing those indices too.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access: the whole set arrives in one call, and list order decides which
            // surfaces count as consecutive neighbours.
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to create twisted box array between", GH_ParamAccess.list);
            // Default u divisions 0, 0.25, 0.5, 0.75, 1 give four cells across each surface's u
            // direction; values are read against the unit domain that SolveInstance assigns to
            // every surface.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domains ({u}0.0 = Surfaces start, {u}1.0 = Surfaces end)" + Environment.NewLine
                + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domains ({v}0.0 = Surfaces start, {v}1.0 = Surfaces end)" + Environment.NewLine
                + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
            // The w values place points along each curve piece between two neighbouring surfaces,
            // so 0 lies on the first surface of the pair and 1 on the second; the default 0, 0.5,
            // 1 gives two layers per pair.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters between each surfaces {w} domain ({w}0.0 = Surface at S start, {w}1.0 = Surface at S end)" + Environment.NewLine
                + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.5, 1.0 });
            // Chooses between parameter-based sampling (true) and arc-length sampling (false) of
            // each curve piece in SolveInstance.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {w} distribution is weighted by the input surface set and the interpolation path curvature", GH_ParamAccess.item, false);
            // Only used when the interpolation type is not 0; even or non-positive values are
            // adjusted in SolveInstance.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the {w} interpolation path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Maps to knotList in SolveInstance: 1, 2 and 3 select index 0, 1 and 2 (Chord,
            // ChordSquareRoot, Uniform), while 0 builds a degree 1 curve whatever the degree input
            // is.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {w} interpolation path is interpolated" + Environment.NewLine
                + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // A custom parameter type is used so the output carries GH_TwistedBox values rather
            // than plain geometry.
            Parameter_TwistedBox param_TwistedBox = new Parameter_TwistedBox();
            pManager.AddParameter(param_TwistedBox, "Twisted Boxes", "TB", "Resulting twisted box array consecutively between surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs in stages: read inputs, check and correct them, turn the surfaces into degree 3
        /// style NURBS on a unit domain, then for each neighbouring pair of surfaces fill eight
        /// corner lists and zip them into boxes. All boxes from all pairs go into one flat list, so
        /// the output holds boxCount boxes per pair in pair order.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Surface> surfaces = new List<Surface>();
            DA.GetDataList(0, surfaces);
            List<double> u_parameters = new List<double>();
            DA.GetDataList(1, u_parameters);
            List<double> v_parameters = new List<double>();
            DA.GetDataList(2, v_parameters);
            List<double> w_parameters = new List<double>();
            DA.GetDataList(3, w_parameters);
            bool weighted = false;
            DA.GetData(4, ref weighted);
            int degree = 0;
            DA.GetData(5, ref degree);
            int interpolation_option = 0;
            DA.GetData(6, ref interpolation_option);
            // Collects boxes from every surface pair; it is only written to the output once all
            // pairs are done.
            List<GH_TwistedBox> twistedBoxes = new List<GH_TwistedBox>();

            // Only exactly one surface stops the solution here; with an empty list the pair loop
            // below does not run and an empty list is output.
            if (surfaces.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Consecutive Surfaces requires atleast two surfaces.");
                return;
            }

            // Out-of-range values fall back to 0, so the knotList lookup at index
            // interpolation_option - 1 is only reached with 1, 2 or 3.
            if (interpolation_option < 0 || interpolation_option > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolation_option = 0;
            }
            // A negative degree is first made positive, so -3 becomes 3 and passes, while -4
            // becomes 4 and is then raised to 5.
            degree = Math.Abs(degree);
            // Adding 1 turns any even value into the next odd one and 0 into 1; for example 2
            // becomes 3 and 0 becomes 1.
            if (degree <= 0 || ((degree % 2) == 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                degree += 1;
            }

            // Warns when weighting is asked for but the interpolation type is 0, there are fewer
            // than three surfaces, or the degree is 1. The solution still runs, and weighting
            // still switches sampling to PointAt below.
            if (((interpolation_option != 0 && surfaces.Count >= 3) && degree != 1) == false && weighted)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires a {w} interpolation path with curvature.");
            }

            // A single value is read as the far edge of one cell that starts at 0, so {0.6}
            // becomes {0.0, 0.6}. This gives Count - 1 = 1 division instead of zero; v and w get
            // the same treatment below.
            if (u_parameters.Count == 1)
            {
                u_parameters.Insert(0, 0.0);
            }

            if (v_parameters.Count == 1)
            {
                v_parameters.Insert(0, 0.0);
            }

            if (w_parameters.Count == 1)
            {
                w_parameters.Insert(0, 0.0);
            }

            // Shared unit interval, assigned to every surface in both directions and to every
            // interpolated curve and curve piece, so all u, v and w inputs are read as fractions.
            Interval domain = new Interval(0.0, 1.0);

            // The converted surfaces are kept in input order, so index l in the sampling loops
            // still matches the user's surface order.
            List<NurbsSurface> NURBSurfaces = new List<NurbsSurface>();
            for (int i = 0; i < surfaces.Count; i++)
            {
                NurbsSurface NS;
                // Rebuilds when either direction has degree 2 or less, since !(Degree(1) > 2)
                // means Degree(1) <= 2; only surfaces of degree 3 or more in both directions are
                // converted without rebuilding.
                if (surfaces[i].Degree(0) <= 2 || !(surfaces[i].Degree(1) > 2))
                {
                    // The rebuild uses degree 3 both ways and three times the control point count
                    // in each direction. For example, a surface with 2 by 2 control points becomes
                    // one with 6 by 6.
                    NS = surfaces[i].Rebuild(3, 3, (surfaces[i].ToNurbsSurface().Points.CountU * 3), (surfaces[i].ToNurbsSurface().Points.CountV * 3));
                }
                else
                {
                    NS = surfaces[i].ToNurbsSurface();
                }
                // Reparameterising both directions to 0..1 lets the same u and v values pick
                // matching relative positions on surfaces whose own domains differ.
                NS.SetDomain(0, domain);
                NS.SetDomain(1, domain);
                NURBSurfaces.Add(NS);
            }

            // Boxes per surface pair: the defaults give (5-1) * (5-1) * (3-1) = 32. Every corner
            // list below has exactly this many entries when filled, and the zip loop relies on
            // that.
            double boxCount = (u_parameters.Count - 1) * (v_parameters.Count - 1) * (w_parameters.Count - 1);
            // Index order matters: the interpolation input minus one selects from this list, so
            // Chord must stay first, ChordSquareRoot second and Uniform third.
            var knotList = new List<CurveKnotStyle>();
            var Chord = CurveKnotStyle.Chord;
            var SqRt = CurveKnotStyle.ChordSquareRoot;
            var Uniform = CurveKnotStyle.Uniform;
            knotList.Add(Chord);
            knotList.Add(SqRt);
            knotList.Add(Uniform);


            // One pass per neighbouring pair, surface i to surface i+1; three surfaces give two
            // passes and two stacked layers of box groups.
            for (int i = 0; i < NURBSurfaces.Count - 1; i++)
            {
                // Bottom corners at grid node (u[j], v[k]), sampled at w[n] for n from 0 to
                // Count-2. Like every corner list, it is filled in j, then k, then n order, so
                // entry l = ((j * (v cells)) + k) * (w cells) + n.
                var corner_points_01_12 = new List<Point3d>();

                // j runs over cell starts in u and k over cell starts in v; the other corner lists
                // shift j and/or k by one to reach the other grid nodes of the same cell.
                for (int j = 0; j < (u_parameters.Count - 1); j++)
                {
                    for (int k = 0; k < (v_parameters.Count - 1); k++)
                    {
                        var points0 = new List<Point3d>();
                        // The curve passes through the point at this (u,v) on every surface, not
                        // just the current pair, so with degree above 1 the neighbouring surfaces
                        // also shape the piece that is sampled.
                        for (int l = 0; l < NURBSurfaces.Count; l++)
                        {
                            var p0 = NURBSurfaces[l].PointAt(u_parameters[j], v_parameters[k]);
                            points0.Add(p0);
                        }
                        Curve curve0;
                        // Interpolation type 0 or degree 1 both give a degree 1 curve through the
                        // points, a polyline-like path with straight pieces between surfaces.
                        if ((interpolation_option == 0 || degree == 1) == true)
                        {
                            curve0 = Curve.CreateInterpolatedCurve(points0, 1);
                        }
                        else
                        {
                            // Degree and knot style come from the corrected inputs; for example,
                            // option 2 with degree 3 gives a cubic curve with ChordSquareRoot
                            // knots.
                            curve0 = Curve.CreateInterpolatedCurve(points0, degree, knotList[interpolation_option - 1]);
                        }
                        // Setting the domain to 0..1 before ClosestPoint means the split
                        // parameters found next are in that unit range.
                        curve0.Domain = domain;
                        // The curve parameter at each surface's point is found with ClosestPoint,
                        // because the interpolation does not return those parameters directly.
                        var Ts0 = new List<double>();
                        for (int m = 0; m < points0.Count; m++)
                        {
                            double t = 0.0;
                            curve0.ClosestPoint(points0[m], out t);
                            Ts0.Add(t);
                        }
                        // Splitting at the surfaces' parameters cuts the curve into pieces between
                        // surfaces; piece i is then used as the stretch from surface i to surface
                        // i+1.
                        var crvs0 = curve0.Split(Ts0);
                        // Bottom corners use w[0] to w[Count-2], the lower end of each w layer;
                        // the matching top lists use w[1] to w[Count-1].
                        for (int n = 0; n < (w_parameters.Count - 1); n++)
                        {
                            // The chosen piece is set back to 0..1 so a w value is read as a
                            // fraction of that piece alone, not of the whole curve.
                            crvs0[i].Domain = domain;
                            Point3d pt0 = new Point3d();
                            // Weighted sampling evaluates at a curve parameter, so spacing follows
                            // the knot style and curvature of the piece; unweighted sampling uses
                            // arc length, so w 0.5 lands halfway along the piece's length.
                            if (weighted == true)
                            {
                                pt0 = crvs0[i].PointAt(w_parameters[n]);
                            }
                            else
                            {
                                pt0 = crvs0[i].PointAtNormalizedLength(w_parameters[n]);
                            }
                            corner_points_01_12.Add(pt0);
                        }
                    }
                }

                // Bottom corners at (u[j], v[k+1]): the u-start and v-end node of each cell, with
                // k starting at 1.
                var corner_points_02_11 = new List<Point3d>();

                for (int j = 0; j < (u_parameters.Count - 1); j++)
                {
                    for (int k = 1; k < v_parameters.Count; k++)
                    {
                        var points1 = new List<Point3d>();
                        for (int l = 0; l < NURBSurfaces.Count; l++)
                        {
                            var p1 = NURBSurfaces[l].PointAt(u_parameters[j], v_parameters[k]);
                            points1.Add(p1);
                        }
                        Curve curve1;
                        if ((interpolation_option == 0 || degree == 1) == true)
                        {
                            curve1 = Curve.CreateInterpolatedCurve(points1, 1);
                        }
                        else
                        {
                            curve1 = Curve.CreateInterpolatedCurve(points1, degree, knotList[interpolation_option - 1]);
                        }
                        curve1.Domain = domain;
                        var Ts1 = new List<double>();
                        for (int m = 0; m < points1.Count; m++)
                        {
                            double t = 0.0;
                            curve1.ClosestPoint(points1[m], out t);
                            Ts1.Add(t);
                        }
                        var crvs1 = curve1.Split(Ts1);
                        for (int n = 0; n < (w_parameters.Count - 1); n++)
                        {
                            crvs1[i].Domain = domain;
                            Point3d pt1 = new Point3d();
                            if (weighted == true)
                            {
                                pt1 = crvs1[i].PointAt(w_parameters[n]);
                            }
                            else
                            {
                                pt1 = crvs1[i].PointAtNormalizedLength(w_parameters[n]);
                            }
                            corner_points_02_11.Add(pt1);
                        }
                    }
                }

                // Bottom corners at (u[j+1], v[k+1]): the u-end and v-end node of each cell.
                var corner_points_03_13 = new List<Point3d>();

                for (int j = 1; j < u_parameters.Count; j++)
                {
                    for (int k = 1; k < v_parameters.Count; k++)
                    {
                        var points2 = new List<Point3d>();
                        for (int l = 0; l < NURBSurfaces.Count; l++)
                        {
                            var p2 = NURBSurfaces[l].PointAt(u_parameters[j], v_parameters[k]);
                            points2.Add(p2);
                        }
                        Curve curve2;
                        if ((interpolation_option == 0 || degree == 1) == true)
                        {
                            curve2 = Curve.CreateInterpolatedCurve(points2, 1);
                        }
                        else
                        {
                            curve2 = Curve.CreateInterpolatedCurve(points2, degree, knotList[interpolation_option - 1]);
                        }
                        curve2.Domain = domain;
                        var Ts2 = new List<double>();
                        for (int m = 0; m < points2.Count; m++)
                        {
                            double t = 0.0;
                            curve2.ClosestPoint(points2[m], out t);
                            Ts2.Add(t);
                        }
                        var crvs2 = curve2.Split(Ts2);
                        for (int n = 0; n < (w_parameters.Count - 1); n++)
                        {
                            crvs2[i].Domain = domain;
                            Point3d pt2 = new Point3d();
                            if (weighted == true)
                            {
                                pt2 = crvs2[i].PointAt(w_parameters[n]);
                            }
                            else
                            {
                                pt2 = crvs2[i].PointAtNormalizedLength(w_parameters[n]);
                            }
                            corner_points_03_13.Add(pt2);
                        }
                    }
                }

                // Bottom corners at (u[j+1], v[k]): the u-end and v-start node of each cell.
                var corner_points_04_23 = new List<Point3d>();

                for (int j = 1; j < u_parameters.Count; j++)
                {
                    for (int k = 0; k < (v_parameters.Count - 1); k++)
                    {
                        var points3 = new List<Point3d>();
                        for (int l = 0; l < NURBSurfaces.Count; l++)
                        {
                            var p3 = NURBSurfaces[l].PointAt(u_parameters[j], v_parameters[k]);
                            points3.Add(p3);
                        }
                        Curve curve3;
                        if ((interpolation_option == 0 || degree == 1) == true)
                        {
                            curve3 = Curve.CreateInterpolatedCurve(points3, 1);
                        }
                        else
                        {
                            curve3 = Curve.CreateInterpolatedCurve(points3, degree, knotList[interpolation_option - 1]);
                        }
                        curve3.Domain = domain;
                        var Ts3 = new List<double>();
                        for (int m = 0; m < points3.Count; m++)
                        {
                            double t = 0.0;
                            curve3.ClosestPoint(points3[m], out t);
                            Ts3.Add(t);
                        }
                        var crvs3 = curve3.Split(Ts3);
                        for (int n = 0; n < (w_parameters.Count - 1); n++)
                        {
                            crvs3[i].Domain = domain;
                            Point3d pt3 = new Point3d();
                            if (weighted == true)
                            {
                                pt3 = crvs3[i].PointAt(w_parameters[n]);
                            }
                            else
                            {
                                pt3 = crvs3[i].PointAtNormalizedLength(w_parameters[n]);
                            }
                            corner_points_04_23.Add(pt3);
                        }
                    }
                }

                // Top corners over the same (u[j], v[k]) node as the first list. The curve is
                // rebuilt the same way; only the w index, which starts at 1 below, differs.
                var corner_points_05_15 = new List<Point3d>();

                for (int j = 0; j < (u_parameters.Count - 1); j++)
                {
                    for (int k = 0; k < (v_parameters.Count - 1); k++)
                    {
                        var points4 = new List<Point3d>();
                        for (int l = 0; l < NURBSurfaces.Count; l++)
                        {
                            var p4 = NURBSurfaces[l].PointAt(u_parameters[j], v_parameters[k]);
                            points4.Add(p4);
                        }
                        Curve curve4;
                        if ((interpolation_option == 0 || degree == 1) == true)
                        {
                            curve4 = Curve.CreateInterpolatedCurve(points4, 1);
                        }
                        else
                        {
                            curve4 = Curve.CreateInterpolatedCurve(points4, degree, knotList[interpolation_option - 1]);
                        }
                        curve4.Domain = domain;
                        var Ts4 = new List<double>();
                        for (int m = 0; m < points4.Count; m++)
                        {
                            double t = 0.0;
                            curve4.ClosestPoint(points4[m], out t);
                            Ts4.Add(t);
                        }
                        var crvs4 = curve4.Split(Ts4);
                        // Starting at 1 takes the upper w bound of each layer. Because the loop
                        // still runs Count-1 times, this list stays the same length and in the
                        // same order as the bottom lists.
                        for (int n = 1; n < w_parameters.Count; n++)
                        {
                            crvs4[i].Domain = domain;
                            Point3d pt4 = new Point3d();
                            if (weighted == true)
                            {
                                pt4 = crvs4[i].PointAt(w_parameters[n]);
                            }
                            else
                            {
                                pt4 = crvs4[i].PointAtNormalizedLength(w_parameters[n]);
                            }
                            corner_points_05_15.Add(pt4);
                        }
                    }
                }

                // Top corners at (u[j], v[k+1]), paired with the second bottom list.
                var corner_points_06_27 = new List<Point3d>();

                for (int j = 0; j < (u_parameters.Count - 1); j++)
                {
                    for (int k = 1; k < v_parameters.Count; k++)
                    {
                        var points5 = new List<Point3d>();
                        for (int l = 0; l < NURBSurfaces.Count; l++)
                        {
                            var p5 = NURBSurfaces[l].PointAt(u_parameters[j], v_parameters[k]);
                            points5.Add(p5);
                        }
                        Curve curve5;
                        if ((interpolation_option == 0 || degree == 1) == true)
                        {
                            curve5 = Curve.CreateInterpolatedCurve(points5, 1);
                        }
                        else
                        {
                            curve5 = Curve.CreateInterpolatedCurve(points5, degree, knotList[interpolation_option - 1]);
                        }
                        curve5.Domain = domain;
                        var Ts5 = new List<double>();
                        for (int m = 0; m < points5.Count; m++)
                        {
                            double t = 0.0;
                            curve5.ClosestPoint(points5[m], out t);
                            Ts5.Add(t);
                        }
                        var crvs5 = curve5.Split(Ts5);
                        for (int n = 1; n < w_parameters.Count; n++)
                        {
                            crvs5[i].Domain = domain;
                            Point3d pt5 = new Point3d();
                            if (weighted == true)
                            {
                                pt5 = crvs5[i].PointAt(w_parameters[n]);
                            }
                            else
                            {
                                pt5 = crvs5[i].PointAtNormalizedLength(w_parameters[n]);
                            }
                            corner_points_06_27.Add(pt5);
                        }
                    }
                }

                // Top corners at (u[j+1], v[k+1]), paired with the third bottom list.
                var corner_points_07_26 = new List<Point3d>();

                for (int j = 1; j < u_parameters.Count; j++)
                {
                    for (int k = 1; k < v_parameters.Count; k++)
                    {
                        var points6 = new List<Point3d>();
                        for (int l = 0; l < NURBSurfaces.Count; l++)
                        {
                            var p6 = NURBSurfaces[l].PointAt(u_parameters[j], v_parameters[k]);
                            points6.Add(p6);
                        }
                        Curve curve6;
                        if ((interpolation_option == 0 || degree == 1) == true)
                        {
                            curve6 = Curve.CreateInterpolatedCurve(points6, 1);
                        }
                        else
                        {
                            curve6 = Curve.CreateInterpolatedCurve(points6, degree, knotList[interpolation_option - 1]);
                        }
                        curve6.Domain = domain;
                        var Ts6 = new List<double>();
                        for (int m = 0; m < points6.Count; m++)
                        {
                            double t = 0.0;
                            curve6.ClosestPoint(points6[m], out t);
                            Ts6.Add(t);
                        }
                        var crvs6 = curve6.Split(Ts6);
                        for (int n = 1; n < w_parameters.Count; n++)
                        {
                            crvs6[i].Domain = domain;
                            Point3d pt6 = new Point3d();
                            if (weighted == true)
                            {
                                pt6 = crvs6[i].PointAt(w_parameters[n]);
                            }
                            else
                            {
                                pt6 = crvs6[i].PointAtNormalizedLength(w_parameters[n]);
                            }
                            corner_points_07_26.Add(pt6);
                        }
                    }
                }

                // Top corners at (u[j+1], v[k]), paired with the fourth bottom list.
                var corner_points_16_47 = new List<Point3d>();

                for (int j = 1; j < u_parameters.Count; j++)
                {
                    for (int k = 0; k < (v_parameters.Count - 1); k++)
                    {
                        var points7 = new List<Point3d>();
                        for (int l = 0; l < NURBSurfaces.Count; l++)
                        {
                            var p7 = NURBSurfaces[l].PointAt(u_parameters[j], v_parameters[k]);
                            points7.Add(p7);
                        }
                        Curve curve7;
                        if ((interpolation_option == 0 || degree == 1) == true)
                        {
                            curve7 = Curve.CreateInterpolatedCurve(points7, 1);
                        }
                        else
                        {
                            curve7 = Curve.CreateInterpolatedCurve(points7, degree, knotList[interpolation_option - 1]);
                        }
                        curve7.Domain = domain;
                        var Ts7 = new List<double>();
                        for (int m = 0; m < points7.Count; m++)
                        {
                            double t = 0.0;
                            curve7.ClosestPoint(points7[m], out t);
                            Ts7.Add(t);
                        }
                        var crvs7 = curve7.Split(Ts7);
                        for (int n = 1; n < w_parameters.Count; n++)
                        {
                            crvs7[i].Domain = domain;
                            Point3d pt7 = new Point3d();
                            if (weighted == true)
                            {
                                pt7 = crvs7[i].PointAt(w_parameters[n]);
                            }
                            else
                            {
                                pt7 = crvs7[i].PointAtNormalizedLength(w_parameters[n]);
                            }
                            corner_points_16_47.Add(pt7);
                        }
                    }
                }

                // All eight lists share one index order, so entry l in each is a corner of the
                // same cell and layer. For example, with the defaults, l = 3 is cell j=0, k=1,
                // layer n=1.
                for (int l = 0; l < boxCount; l++)
                {
                    var corners = new List<Point3d>();
                    // Corner order is the bottom face first, then the top face. Each face goes
                    // u-start/v-start, u-end/v-start, u-end/v-end, u-start/v-end, which is why the
                    // lists are added out of their declaration order.
                    corners.Add(corner_points_01_12[l]);
                    corners.Add(corner_points_04_23[l]);
                    corners.Add(corner_points_03_13[l]);
                    corners.Add(corner_points_02_11[l]);
                    corners.Add(corner_points_05_15[l]);
                    corners.Add(corner_points_16_47[l]);
                    corners.Add(corner_points_07_26[l]);
                    corners.Add(corner_points_06_27[l]);
                    // GH_TwistedBox is built from exactly these eight points in this order;
                    // changing the order changes which points it pairs as edges and faces.
                    GH_TwistedBox twistedBox = new GH_TwistedBox(corners);
                    twistedBoxes.Add(twistedBox);
                }
            }
            // Written once, after all pairs; the error returns above leave the output unset.
            DA.SetDataList(0, twistedBoxes);
        }

        /// <summary>
        /// The toolbar image comes from the project's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBoxConSrfsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the Grasshopper toolbar while files that already
        /// use it can still load it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed id to match saved definitions to this component, so it
            // must stay the same or existing files lose the component.
            get { return new Guid("4946f05d-56e0-442c-8937-8c353cc3faca"); }
        }
    }
}
