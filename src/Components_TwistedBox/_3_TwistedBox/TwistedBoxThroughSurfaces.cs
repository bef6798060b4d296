/*
 * Builds a layered grid of eight-cornered twisted boxes that pass through an ordered set of
 * surfaces. SolveInstance reads the U, V and W division lists and cleans up the options. It can
 * resample or refit each surface, then converts every surface to NURBS with unit domains. For each
 * U/V grid node it samples the same parameter on every surface, threads an interpolated path
 * through those points and evaluates the path at the W divisions. Eight point lists, one per box
 * corner, are filled with the same U, V, W loop nesting, so the same index in each list gives one
 * box's corners.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;
using Grasshopper.Kernel.Data;
using SquishyXMorphs;



namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// A Grasshopper component in the Braravel, Twisted Box category. It holds no fields, has a
    /// single list output of twisted boxes, and does all of its work in SolveInstance on each
    /// solve.
    /// </summary>
    public class TwistedBoxThroughSurfaces : GH_Component
    {
        /// <summary>
        /// Passes the display name, nickname, description, category and subcategory to
        /// GH_Component; nothing else is set up.
        /// </summary>
        public TwistedBoxThroughSurfaces()
            : base("Twisted Box Through Surfaces", "TBoxThruSrfs",
                "Create a layered array of connected twisted boxes through a set of surfaces from domain dividing parameters.",
                "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Declares twelve inputs. Their order fixes the indices that SolveInstance reads, so
        /// adding or reordering an input needs a matching change to the DA.GetData calls there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access hands the whole surface set to one solve. The list order is the order in
            // which every W path passes through the surfaces.
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to create twisted box array through", GH_ParamAccess.list);
            // The default divides each surface into four U spans. SolveInstance sets each
            // surface's domain to 0 to 1 before sampling, so these values are used directly as
            // surface parameters.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domains ({u}0.0 = Surface starts, {u}1.0 = Surface ends)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.50, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domains ({v}0.0 = Surface starts, {v}1.0 = Surface ends)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.50, 0.75, 1.0 });
            // The defaults give two W layers. With Normalized true they are fractions of the whole
            // surface run, and SolveInstance rescales them before use.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters through surfaces {w} domain ({w}0.0 = Surface at S start, {w}1.0 = Surface at S end), unless Normalized is False" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.50, 1.0 });
            // When false, W values are surface indices: 1.5 means halfway between surface 1 and
            // surface 2.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for {w} parameters are ({w}0.0 = Surface at index 0, {w}Index number of last surface = Surface at last index)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and the index of the last surface, in numerical order, and non duplicate", GH_ParamAccess.item, true);
            // When true, W is evaluated along the whole path at once. When false, W is evaluated
            // on the segment between the two surfaces it falls between.
            pManager.AddBooleanParameter("Equalized", "E", "If True, parameters {w} distribution is evaluated along the interpolation path without considering the locations of the input surface set", GH_ParamAccess.item, false);
            // When true, points are placed by curve parameter. When false, they are placed by
            // fraction of arc length.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {w} distribution is weighted by the input surface set and the interpolation path curvature", GH_ParamAccess.item, false);
            // When true, SolveInstance appends the first surface to the end of the list and
            // switches to periodic knot styles.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the parameters {w} interpolation path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the division parameters {w} range maximum by 1)", GH_ParamAccess.item, false);
            // SolveInstance makes this value positive and odd, so 2 becomes 3.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the {w} interpolation path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // A value of 0 gives a degree 1 path whatever Degree is. Values 1 to 3 index the knot
            // style list that SolveInstance builds.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {w} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // Used as both the U and V degree for Surface.Fit, with the document tolerance.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            // Used as the control point count in both U and V for Surface.Rebuild; each surface
            // keeps its own degrees.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }
        /// <summary>
        /// Registers one list output of the plugin's twisted box parameter type. SolveInstance
        /// writes it at index 0.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param_TwistedBox = new Parameter_TwistedBox();
            pManager.AddParameter(param_TwistedBox, "Twisted Boxes", "TB", "Resulting twisted box array through surfaces", GH_ParamAccess.list);
        }
        /// <summary>
        /// Steps run in a fixed order: read and fix inputs, prepare surfaces, rescale W, fill the
        /// eight corner lists, then group them into boxes. Each step depends on the one before it.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Inputs are read by the index at which RegisterInputParams added them.
            List<Surface> surfaces = new List<Surface>();
            DA.GetDataList(0, surfaces);

            List<double> divisionU = new List<double>();
            DA.GetDataList(1, divisionU);
            List<double> divisionV = new List<double>();
            DA.GetDataList(2, divisionV);
            List<double> divisionW = new List<double>();
            DA.GetDataList(3, divisionW);
            // GetData replaces these initial values when the input holds data, and every boolean
            // and integer input registers a default.
            bool normalized = false;
            DA.GetData(4, ref normalized);
            bool equalized = false;
            DA.GetData(5, ref equalized);
            bool weighted = false;
            DA.GetData(6, ref weighted);
            bool loopback = false;
            DA.GetData(7, ref loopback);
            int degreeW = 0;
            DA.GetData(8, ref degreeW);
            int interpolationW = 0;
            DA.GetData(9, ref interpolationW);
            int refit = 0;
            DA.GetData(10, ref refit);
            int pointSample = 0;
            DA.GetData(11, ref pointSample);

            // Holds the output boxes; only the final loop fills it.
            List<GH_TwistedBox> ghTwistedBoxes = new List<GH_TwistedBox>();

            // One surface gives a single point per node, so no path can be interpolated. The solve
            // stops with an error and sets no output.
            if (surfaces.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Surfaces requires atleast two surfaces.");
                return;
            }
            else
            {
                // Any type outside 0 to 3 falls back to 0. This keeps the later
                // knotStyle[interpolationW - 1] lookup within the three entries built below.
                if (interpolationW < 0 || interpolationW > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationW = 0;
                }

                // Takes the absolute value, then adds one if the result is zero or even. So 0
                // becomes 1, -4 becomes 4 and then 5, and -3 stays 3. A result of 1 later forces a
                // straight path, whatever the interpolation type.
                degreeW = Math.Abs(degreeW);
                if (degreeW <= 0 || degreeW % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degreeW += 1;
                }

                // Warns when Weighted is on, Equalized is off, and the path will be straight:
                // linear type, fewer than three surfaces, or degree 1. The count here is taken
                // before any loopback copy is added. This is only a warning, and the solve
                // continues with the same settings.
                if ((!(interpolationW != 0 && surfaces.Count >= 3) || degreeW == 1) && weighted && !equalized)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires a {w} interpolation path with curvature.");
                }

                // Appending the first surface makes each path end where it began. This runs before
                // W is rescaled, so later uses of surfaces.Count include the repeated surface.
                // With 4 input surfaces, Count becomes 5, and a normalized W of 1.0 maps to index
                // 4, the repeated first surface.
                if (loopback)
                {
                    surfaces.Add(surfaces[0]);
                }

                // A single U value becomes a span starting at 0.0: {0.5} becomes {0.0, 0.5}, one
                // span over the first half of each surface.
                if (divisionU.Count == 1)
                {
                    divisionU.Insert(0, 0.0);
                }
                // Same single-value rule for V, so V always has at least one span when one value
                // is given.
                if (divisionV.Count == 1)
                {
                    divisionV.Insert(0, 0.0);
                }
                // For W this runs before rescaling, so the inserted 0.0 means the first surface in
                // either Normalized mode.
                if (divisionW.Count == 1)
                {
                    divisionW.Insert(0, 0.0);
                }
                // Each box covers one interval in each direction, so the box count is the product
                // of the interval counts. The defaults give 4 × 4 × 2 = 32. Each of the eight
                // corner lists below ends with exactly this many points.
                double boxCount = (divisionU.Count - 1) * (divisionV.Count - 1) * (divisionW.Count - 1);

                // Point sampling replaces each surface with a rebuild that keeps both of its
                // degrees and uses pointSample control points each way. If Rebuild returns null,
                // the original surface stays.
                if (pointSample > 0)
                {
                    for (int i = 0; i < surfaces.Count; i++)
                    {
                        surfaces[i] = surfaces[i].Rebuild(surfaces[i].Degree(0), surfaces[i].Degree(1), pointSample, pointSample) ?? surfaces[i];
                    }
                }
                // Refit runs after point sampling, so when both options are on, the resampled
                // surface is the one that gets fitted.
                if (refit > 0)
                {
                    for (int i = 0; i < surfaces.Count; i++)
                    {
                        Surface fitSrf = surfaces[i].Fit(refit, refit, GH_Component.DocumentTolerance());
                        // A failed fit returns null and leaves the surface as it was, so one
                        // failing surface does not empty its slot.
                        if (fitSrf != null)
                        {
                            surfaces[i] = fitSrf;
                        }
                    }
                }

                // The surfaces and every path share this interval, so every U, V and W value is
                // read against 0 to 1.
                Interval unitDomain = new Interval(0, 1);

                // From here on, points are sampled from nurbsSurfaces; surfaces is still used for
                // its Count in the W lookups.
                List<NurbsSurface> nurbsSurfaces = new List<NurbsSurface>();
                for (int i = 0; i < surfaces.Count; i++)
                {
                    NurbsSurface nSrf;
                    // A surface of degree 2 or less in either direction is rebuilt as degree 3 by
                    // 3, with three times its control point count each way. A 4 by 5 control net
                    // becomes 12 by 15. Other surfaces are converted without a rebuild.
                    if (surfaces[i].Degree(0) <= 2 || surfaces[i].Degree(1) <= 2)
                    {
                        nSrf = surfaces[i].Rebuild(3, 3, surfaces[i].ToNurbsSurface().Points.CountU * 3, surfaces[i].ToNurbsSurface().Points.CountV * 3);
                    }
                    else
                    {
                        nSrf = surfaces[i].ToNurbsSurface();
                    }

                    // Unit domains make the U and V divisions fractions of each surface, so the
                    // same (u, v) picks the matching point on every surface.
                    nSrf.SetDomain(0, unitDomain);
                    nSrf.SetDomain(1, unitDomain);
                    nurbsSurfaces.Add(nSrf);
                }

                // The three entries match Interpolation Type 1, 2 and 3 in that order. Type 0
                // never indexes this list because it takes the degree 1 branch.
                List<CurveKnotStyle> knotStyle = new List<CurveKnotStyle>();
                if (!loopback)
                {
                    // Open knot styles: each path runs from the first surface to the last without
                    // closing.
                    CurveKnotStyle chordLength = CurveKnotStyle.Chord;
                    CurveKnotStyle squareRootLength = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                    knotStyle.Add(chordLength);
                    knotStyle.Add(squareRootLength);
                    knotStyle.Add(uniform);
                }
                else
                {
                    // Periodic variants of the same three styles make each path a closed curve
                    // through the repeated first surface.
                    CurveKnotStyle chordLength = CurveKnotStyle.ChordPeriodic;
                    CurveKnotStyle squareRootLength = CurveKnotStyle.ChordSquareRootPeriodic;
                    CurveKnotStyle uniform = CurveKnotStyle.UniformPeriodic;
                    knotStyle.Add(chordLength);
                    knotStyle.Add(squareRootLength);
                    knotStyle.Add(uniform);
                }

                // After this block, W values are surface indices when Equalized is false and 0 to
                // 1 path fractions when Equalized is true, whichever way Normalized was set.
                if (!equalized)
                {
                    if (normalized)
                    {
                        double divisionWOldMin = 0.0;
                        double divisionWOldMax = 1.0;
                        double divisionWNewMin = 0.0;
                        // The top of the index range is the last surface index, which includes the
                        // loopback copy when there is one.
                        double divisionWNewMax = surfaces.Count - 1;
                        for (int i = 0; i < divisionW.Count; i++)
                        {
                            // A linear remap from 0..1 to 0..Count-1. With 5 surfaces, 0.5 becomes
                            // 2.0, the middle surface, and 0.3 becomes 1.2, a fifth of the way
                            // from surface 1 to surface 2.
                            divisionW[i] = divisionWNewMin + ((divisionW[i] - divisionWOldMin) * (divisionWNewMax - divisionWNewMin) / (divisionWOldMax - divisionWOldMin));
                        }
                    }
                }
                else
                {
                    // Equalized reads W along the whole path, so index-space values are turned
                    // into fractions.
                    if (!normalized)
                    {
                        double divisionWOldMin = 0.0;
                        double divisionWOldMax = surfaces.Count - 1;
                        double divisionWNewMin = 0.0;
                        double divisionWNewMax = 1.0;
                        for (int i = 0; i < divisionW.Count; i++)
                        {
                            // A linear remap from 0..Count-1 to 0..1. With 4 surfaces, 1.5 becomes
                            // 0.5.
                            divisionW[i] = divisionWNewMin + ((divisionW[i] - divisionWOldMin) * (divisionWNewMax - divisionWNewMin) / (divisionWOldMax - divisionWOldMin));
                        }
                    }
                }

                // Collects the low-U, low-V, low-W corner of every box. The i loop walks U span
                // starts, k walks V span starts and j walks W layer starts. The resulting order is
                // U outermost and W innermost.
                List<Point3d> uvwU1V1 = new List<Point3d>();
                for (int i = 0; i < divisionU.Count - 1; i++)
                {
                    for (int k = 0; k < divisionV.Count - 1; k++)
                    {
                        // One point per surface at the same (u, v), in surface order; these are
                        // the points the path must pass through.
                        List<Point3d> pointsWithEqualParametersU1V1 = new List<Point3d>();
                        for (int s = 0; s < nurbsSurfaces.Count; s++)
                        {
                            Point3d uvwU1V1ByIndex = nurbsSurfaces[s].PointAt(divisionU[i], divisionV[k]);
                            pointsWithEqualParametersU1V1.Add(uvwU1V1ByIndex);
                        }

                        Curve interpolationPathU1V1;
                        // Type 0 or degree 1 gives a polyline through the points. Otherwise
                        // degreeW and the chosen knot style shape the curve.
                        if (interpolationW == 0 || degreeW == 1)
                        {
                            interpolationPathU1V1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU1V1, 1);
                        }
                        else
                        {
                            // interpolationW is 1 to 3 in this branch, so index interpolationW - 1
                            // is always 0 to 2.
                            interpolationPathU1V1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU1V1, degreeW, knotStyle[interpolationW - 1]);
                        }

                        // With a unit domain, the split parameters found below and the equalized W
                        // values are all read as 0 to 1.
                        interpolationPathU1V1.Domain = unitDomain;

                        // Non-equalized mode cuts the path at each interior surface. The integer
                        // part of W can then pick a piece and the fraction a spot on it.
                        if (!equalized)
                        {
                            // The list begins at 0.0, the path start. The loop covers only
                            // interior points 1 to Count-2, because the first and last points lie
                            // at the path ends.
                            List<double> parametersU1V1 = new List<double>() { 0.0 };
                            for (int j = 1; j < pointsWithEqualParametersU1V1.Count - 1; j++)
                            {
                                double pointParamZ;
                                // ClosestPoint returns the path parameter nearest the j-th
                                // surface's point. That parameter becomes a split location.
                                interpolationPathU1V1.ClosestPoint(pointsWithEqualParametersU1V1[j], out pointParamZ);
                                parametersU1V1.Add(pointParamZ);
                            }

                            // The W lookup below treats piece n as the stretch of path from
                            // surface n to surface n+1.
                            Curve[] interpolationPathSplitsU1V1 = interpolationPathU1V1.Split(parametersU1V1);

                            // Low-W corners use every W value except the last, one value for the
                            // start of each layer.
                            for (int j = 0; j < divisionW.Count - 1; j++)
                            {
                                int nURBSSrfsIndex;
                                double nURBSSrfW;
                                // Values at or below 0 clamp to the start of the first piece.
                                if (divisionW[j] <= 0.0)
                                {
                                    nURBSSrfsIndex = 0;
                                    nURBSSrfW = 0.0;
                                }
                                else if (divisionW[j] >= surfaces.Count - 1)
                                {
                                    // Values at or beyond the last surface index clamp to the end
                                    // of piece Count-2. With 5 surfaces, a W of 4.0 or 4.7 gives
                                    // piece 3 at 1.0.
                                    nURBSSrfsIndex = surfaces.Count - 2;
                                    nURBSSrfW = 1.0;
                                }
                                else
                                {
                                    // Inside the range, the integer part picks the piece and the
                                    // fractional part gives the position on it, so 2.25 gives
                                    // piece 2 at 0.25.
                                    nURBSSrfsIndex = (int)Math.Floor(divisionW[j]);
                                    nURBSSrfW = divisionW[j] % 1;
                                }

                                // A unit domain on the piece lets the fraction work directly as a
                                // curve parameter in the weighted branch.
                                interpolationPathSplitsU1V1[nURBSSrfsIndex].Domain = unitDomain;
                                Point3d uvwU1V1ByArray = new Point3d();
                                // Weighted places the point by curve parameter, so spacing follows
                                // how the path is parametrized. Otherwise PointAtNormalizedLength
                                // places it at that fraction of the piece's arc length, so 0.25 is
                                // a quarter of the way along.
                                if (weighted)
                                {
                                    uvwU1V1ByArray = interpolationPathSplitsU1V1[nURBSSrfsIndex].PointAt(nURBSSrfW);
                                }
                                else
                                {
                                    uvwU1V1ByArray = interpolationPathSplitsU1V1[nURBSSrfsIndex].PointAtNormalizedLength(nURBSSrfW);
                                }
                                // One point per (i, k, j), in the order every other corner list
                                // also uses.
                                uvwU1V1.Add(uvwU1V1ByArray);

                            }
                        }
                        else
                        {
                            // Equalized mode evaluates the unsplit path directly, so the surface
                            // positions do not decide where the layers fall.
                            for (int j = 0; j < divisionW.Count - 1; j++)
                            {

                                Point3d uvwU1V1ByArray = new Point3d(); ;
                                if (weighted)
                                {
                                    // W has already been moved into 0 to 1 and the path domain is
                                    // 0 to 1, so the value is used as it stands.
                                    uvwU1V1ByArray = interpolationPathU1V1.PointAt(divisionW[j]);
                                }
                                else
                                {
                                    uvwU1V1ByArray = interpolationPathU1V1.PointAtNormalizedLength(divisionW[j]);
                                }
                                uvwU1V1.Add(uvwU1V1ByArray);

                            }

                        }
                    }
                }



                // Low-U, high-V, low-W corner. Here k starts at 1 to take the end of each V span,
                // while U and W use span starts.
                List<Point3d> uvwU1V2 = new List<Point3d>();
                for (int i = 0; i < divisionU.Count - 1; i++)
                {
                    for (int k = 1; k < divisionV.Count; k++)
                    {
                        // One point per surface, sampled at the U span start and V span end.
                        List<Point3d> pointsWithEqualParametersU1V2 = new List<Point3d>();
                        for (int s = 0; s < nurbsSurfaces.Count; s++)
                        {
                            Point3d uvwU1V2ByIndex = nurbsSurfaces[s].PointAt(divisionU[i], divisionV[k]);
                            pointsWithEqualParametersU1V2.Add(uvwU1V2ByIndex);
                        }

                        Curve interpolationPathU1V2;
                        if (interpolationW == 0 || degreeW == 1)
                        {
                            interpolationPathU1V2 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU1V2, 1);
                        }
                        else
                        {
                            // Same knot style rule as the first corner block, so every corner path
                            // is shaped alike.
                            interpolationPathU1V2 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU1V2, degreeW, knotStyle[interpolationW - 1]);
                        }

                        interpolationPathU1V2.Domain = unitDomain;

                        if (!equalized)
                        {
                            List<double> parametersU1V2 = new List<double>() { 0.0 };
                            for (int j = 1; j < pointsWithEqualParametersU1V2.Count - 1; j++)
                            {
                                double pointParamZ;
                                interpolationPathU1V2.ClosestPoint(pointsWithEqualParametersU1V2[j], out pointParamZ);
                                parametersU1V2.Add(pointParamZ);
                            }

                            // Split at the interior surfaces, as in the first block, so piece n
                            // again spans surface n to surface n+1.
                            Curve[] interpolationPathSplitsU1V2 = interpolationPathU1V2.Split(parametersU1V2);

                            for (int j = 0; j < divisionW.Count - 1; j++)
                            {
                                int nURBSSrfsIndex;
                                double nURBSSrfW;
                                if (divisionW[j] <= 0.0)
                                {
                                    nURBSSrfsIndex = 0;
                                    nURBSSrfW = 0.0;
                                }
                                else if (divisionW[j] >= surfaces.Count - 1)
                                {
                                    // Same clamp as before: a W at or beyond the last surface
                                    // index lands at the end of the last piece.
                                    nURBSSrfsIndex = surfaces.Count - 2;
                                    nURBSSrfW = 1.0;
                                }
                                else
                                {
                                    nURBSSrfsIndex = (int)Math.Floor(divisionW[j]);
                                    nURBSSrfW = divisionW[j] % 1;
                                }

                                interpolationPathSplitsU1V2[nURBSSrfsIndex].Domain = unitDomain;
                                Point3d uvwU1V2ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU1V2ByArray = interpolationPathSplitsU1V2[nURBSSrfsIndex].PointAt(nURBSSrfW);
                                }
                                else
                                {
                                    uvwU1V2ByArray = interpolationPathSplitsU1V2[nURBSSrfsIndex].PointAtNormalizedLength(nURBSSrfW);
                                }
                                // Kept in the same U, V, W order as the first corner list, so
                                // index positions line up box by box.
                                uvwU1V2.Add(uvwU1V2ByArray);

                            }
                        }
                        else
                        {
                            // The equalized branch again reads the whole path with 0 to 1 W
                            // values.
                            for (int j = 0; j < divisionW.Count - 1; j++)
                            {
                                Point3d uvwU1V2ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU1V2ByArray = interpolationPathU1V2.PointAt(divisionW[j]);
                                }
                                else
                                {
                                    uvwU1V2ByArray = interpolationPathU1V2.PointAtNormalizedLength(divisionW[j]);
                                }
                                uvwU1V2.Add(uvwU1V2ByArray);

                            }
                        }
                    }
                }





                // High-U, low-V, low-W corner. Here i starts at 1 to take the end of each U span.
                List<Point3d> uvwU2V1 = new List<Point3d>();
                for (int i = 1; i < divisionU.Count; i++)
                {
                    for (int k = 0; k < divisionV.Count - 1; k++)
                    {
                        List<Point3d> pointsWithEqualParametersU2V1 = new List<Point3d>();
                        for (int s = 0; s < nurbsSurfaces.Count; s++)
                        {
                            // Sampled at the U span end and V span start on every surface.
                            Point3d uvwU2V1ByIndex = nurbsSurfaces[s].PointAt(divisionU[i], divisionV[k]);
                            pointsWithEqualParametersU2V1.Add(uvwU2V1ByIndex);
                        }

                        Curve interpolationPathU2V1;
                        if (interpolationW == 0 || degreeW == 1)
                        {
                            interpolationPathU2V1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU2V1, 1);
                        }
                        else
                        {
                            interpolationPathU2V1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU2V1, degreeW, knotStyle[interpolationW - 1]);
                        }

                        interpolationPathU2V1.Domain = unitDomain;

                        if (!equalized)
                        {
                            List<double> parametersU2V1 = new List<double>() { 0.0 };
                            for (int j = 1; j < pointsWithEqualParametersU2V1.Count - 1; j++)
                            {
                                double pointParamZ;
                                interpolationPathU2V1.ClosestPoint(pointsWithEqualParametersU2V1[j], out pointParamZ);
                                parametersU2V1.Add(pointParamZ);
                            }

                            // The interior split points come from the same closest-point search as
                            // the earlier blocks.
                            Curve[] interpolationPathSplitsU2V1 = interpolationPathU2V1.Split(parametersU2V1);

                            for (int j = 0; j < divisionW.Count - 1; j++)
                            {
                                int nURBSSrfsIndex;
                                double nURBSSrfW;
                                if (divisionW[j] <= 0.0)
                                {
                                    nURBSSrfsIndex = 0;
                                    nURBSSrfW = 0.0;
                                }
                                else if (divisionW[j] >= surfaces.Count - 1)
                                {
                                    nURBSSrfsIndex = surfaces.Count - 2;
                                    nURBSSrfW = 1.0;
                                }
                                else
                                {
                                    // Integer part picks the piece and fractional part the
                                    // position, as in the other blocks: 1.5 gives piece 1 at 0.5.
                                    nURBSSrfsIndex = (int)Math.Floor(divisionW[j]);
                                    nURBSSrfW = divisionW[j] % 1;
                                }

                                interpolationPathSplitsU2V1[nURBSSrfsIndex].Domain = unitDomain;
                                Point3d uvwU2V1ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU2V1ByArray = interpolationPathSplitsU2V1[nURBSSrfsIndex].PointAt(nURBSSrfW);
                                }
                                else
                                {
                                    uvwU2V1ByArray = interpolationPathSplitsU2V1[nURBSSrfsIndex].PointAtNormalizedLength(nURBSSrfW);
                                }
                                // The list grows by one point per W layer for each U/V node,
                                // giving boxCount points in total.
                                uvwU2V1.Add(uvwU2V1ByArray);

                            }
                        }
                        else
                        {
                            for (int j = 0; j < divisionW.Count - 1; j++)
                            {
                                Point3d uvwU2V1ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU2V1ByArray = interpolationPathU2V1.PointAt(divisionW[j]);
                                }
                                else
                                {
                                    uvwU2V1ByArray = interpolationPathU2V1.PointAtNormalizedLength(divisionW[j]);
                                }
                                uvwU2V1.Add(uvwU2V1ByArray);

                            }
                        }
                    }
                }

                // High-U, high-V, low-W corner: both loops start at 1, so this is the far corner
                // of each box's low-W face.
                List<Point3d> uvwU2V2 = new List<Point3d>();
                for (int i = 1; i < divisionU.Count; i++)
                {
                    for (int k = 1; k < divisionV.Count; k++)
                    {
                        List<Point3d> pointsWithEqualParametersU2V2 = new List<Point3d>();
                        for (int s = 0; s < nurbsSurfaces.Count; s++)
                        {
                            // Sampled at the U span end and V span end on every surface.
                            Point3d uvwU2V2ByIndex = nurbsSurfaces[s].PointAt(divisionU[i], divisionV[k]);
                            pointsWithEqualParametersU2V2.Add(uvwU2V2ByIndex);
                        }

                        Curve interpolationPathU2V2;
                        if (interpolationW == 0 || degreeW == 1)
                        {
                            interpolationPathU2V2 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU2V2, 1);
                        }
                        else
                        {
                            interpolationPathU2V2 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU2V2, degreeW, knotStyle[interpolationW - 1]);
                        }

                        interpolationPathU2V2.Domain = unitDomain;

                        if (!equalized)
                        {
                            List<double> parametersU2V2 = new List<double>() { 0.0 };
                            for (int j = 1; j < pointsWithEqualParametersU2V2.Count - 1; j++)
                            {
                                double pointParamZ;
                                interpolationPathU2V2.ClosestPoint(pointsWithEqualParametersU2V2[j], out pointParamZ);
                                parametersU2V2.Add(pointParamZ);
                            }

                            // The split pieces give the non-equalized lookup one segment per pair
                            // of consecutive surfaces.
                            Curve[] interpolationPathSplitsU2V2 = interpolationPathU2V2.Split(parametersU2V2);

                            for (int j = 0; j < divisionW.Count - 1; j++)
                            {
                                int nURBSSrfsIndex;
                                double nURBSSrfW;
                                if (divisionW[j] <= 0.0)
                                {
                                    nURBSSrfsIndex = 0;
                                    nURBSSrfW = 0.0;
                                }
                                else if (divisionW[j] >= surfaces.Count - 1)
                                {
                                    nURBSSrfsIndex = surfaces.Count - 2;
                                    nURBSSrfW = 1.0;
                                }
                                else
                                {
                                    nURBSSrfsIndex = (int)Math.Floor(divisionW[j]);
                                    nURBSSrfW = divisionW[j] % 1;
                                }

                                interpolationPathSplitsU2V2[nURBSSrfsIndex].Domain = unitDomain;
                                Point3d uvwU2V2ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU2V2ByArray = interpolationPathSplitsU2V2[nURBSSrfsIndex].PointAt(nURBSSrfW);
                                }
                                else
                                {
                                    uvwU2V2ByArray = interpolationPathSplitsU2V2[nURBSSrfsIndex].PointAtNormalizedLength(nURBSSrfW);
                                }
                                // The last of the four low-W corner lists. Each is aligned with
                                // the others by index.
                                uvwU2V2.Add(uvwU2V2ByArray);

                            }
                        }
                        else
                        {
                            for (int j = 0; j < divisionW.Count - 1; j++)
                            {
                                Point3d uvwU2V2ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU2V2ByArray = interpolationPathU2V2.PointAt(divisionW[j]);
                                }
                                else
                                {
                                    uvwU2V2ByArray = interpolationPathU2V2.PointAtNormalizedLength(divisionW[j]);
                                }
                                uvwU2V2.Add(uvwU2V2ByArray);

                            }
                        }
                    }
                }

                // High-W counterpart of the first corner list. Each node's path is built the same
                // way; only the j loop differs, taking each layer's end value.
                List<Point3d> uvwU1V1B1 = new List<Point3d>();
                for (int i = 0; i < divisionU.Count - 1; i++)
                {
                    for (int k = 0; k < divisionV.Count - 1; k++)
                    {
                        List<Point3d> pointsWithEqualParametersU1V1B1 = new List<Point3d>();
                        for (int s = 0; s < nurbsSurfaces.Count; s++)
                        {
                            // Same sample points as the first block, because i and k cover the
                            // same U and V starts.
                            Point3d uvwU1V1B1ByIndex = nurbsSurfaces[s].PointAt(divisionU[i], divisionV[k]);
                            pointsWithEqualParametersU1V1B1.Add(uvwU1V1B1ByIndex);
                        }

                        Curve interpolationPathU1V1B1;
                        if (interpolationW == 0 || degreeW == 1)
                        {
                            interpolationPathU1V1B1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU1V1B1, 1);
                        }
                        else
                        {
                            interpolationPathU1V1B1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU1V1B1, degreeW, knotStyle[interpolationW - 1]);
                        }

                        interpolationPathU1V1B1.Domain = unitDomain;

                        if (!equalized)
                        {
                            List<double> parametersU1V1B1 = new List<double>() { 0.0 };
                            for (int j = 1; j < pointsWithEqualParametersU1V1B1.Count - 1; j++)
                            {
                                double pointParamZ;
                                interpolationPathU1V1B1.ClosestPoint(pointsWithEqualParametersU1V1B1[j], out pointParamZ);
                                parametersU1V1B1.Add(pointParamZ);
                            }

                            Curve[] interpolationPathSplitsU1V1B1 = interpolationPathU1V1B1.Split(parametersU1V1B1);

                            // Starting j at 1 moves each box to its layer's upper W value. With
                            // the default W {0, 0.5, 1}, the low face uses 0 and 0.5 and the high
                            // face uses 0.5 and 1, so neighbouring layers share a face.
                            for (int j = 1; j < divisionW.Count; j++)
                            {
                                int nURBSSrfsIndex;
                                double nURBSSrfW;
                                if (divisionW[j] <= 0.0)
                                {
                                    nURBSSrfsIndex = 0;
                                    nURBSSrfW = 0.0;
                                }
                                else if (divisionW[j] >= surfaces.Count - 1)
                                {
                                    // The last W value usually reaches the last surface index, so
                                    // this clamp sets the top face of the last layer on the last
                                    // surface.
                                    nURBSSrfsIndex = surfaces.Count - 2;
                                    nURBSSrfW = 1.0;
                                }
                                else
                                {
                                    nURBSSrfsIndex = (int)Math.Floor(divisionW[j]);
                                    nURBSSrfW = divisionW[j] % 1;
                                }

                                interpolationPathSplitsU1V1B1[nURBSSrfsIndex].Domain = unitDomain;
                                Point3d uvwU1V1B1ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU1V1B1ByArray = interpolationPathSplitsU1V1B1[nURBSSrfsIndex].PointAt(nURBSSrfW);
                                }
                                else
                                {
                                    uvwU1V1B1ByArray = interpolationPathSplitsU1V1B1[nURBSSrfsIndex].PointAtNormalizedLength(nURBSSrfW);
                                }
                                uvwU1V1B1.Add(uvwU1V1B1ByArray);

                            }
                        }
                        else
                        {
                            for (int j = 1; j < divisionW.Count; j++)
                            {

                                Point3d uvwU1V1B1ByArray = new Point3d();
                                if (weighted)
                                {
                                    // The end value of each layer, read as a 0 to 1 position along
                                    // the whole path.
                                    uvwU1V1B1ByArray = interpolationPathU1V1B1.PointAt(divisionW[j]);
                                }
                                else
                                {
                                    uvwU1V1B1ByArray = interpolationPathU1V1B1.PointAtNormalizedLength(divisionW[j]);
                                }
                                uvwU1V1B1.Add(uvwU1V1B1ByArray);
                            }
                        }
                    }
                }

                // Low-U, high-V, high-W corner: the high-W partner of the low-U, high-V list.
                List<Point3d> uvwU1V2B1 = new List<Point3d>();
                for (int i = 0; i < divisionU.Count - 1; i++)
                {
                    for (int k = 1; k < divisionV.Count; k++)
                    {
                        List<Point3d> pointsWithEqualParametersU1V2B1 = new List<Point3d>();
                        for (int s = 0; s < nurbsSurfaces.Count; s++)
                        {
                            Point3d uvwU1V2B1ByIndex = nurbsSurfaces[s].PointAt(divisionU[i], divisionV[k]);
                            pointsWithEqualParametersU1V2B1.Add(uvwU1V2B1ByIndex);
                        }

                        Curve interpolationPathU1V2B1;
                        if (interpolationW == 0 || degreeW == 1)
                        {
                            interpolationPathU1V2B1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU1V2B1, 1);
                        }
                        else
                        {
                            interpolationPathU1V2B1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU1V2B1, degreeW, knotStyle[interpolationW - 1]);
                        }

                        interpolationPathU1V2B1.Domain = unitDomain;

                        if (!equalized)
                        {
                            List<double> parametersU1V2B1 = new List<double>() { 0.0 };
                            for (int j = 1; j < pointsWithEqualParametersU1V2B1.Count - 1; j++)
                            {
                                double pointParamZ;
                                interpolationPathU1V2B1.ClosestPoint(pointsWithEqualParametersU1V2B1[j], out pointParamZ);
                                parametersU1V2B1.Add(pointParamZ);
                            }

                            Curve[] interpolationPathSplitsU1V2B1 = interpolationPathU1V2B1.Split(parametersU1V2B1);

                            // Again j runs from 1 to the last W value, giving each layer's upper
                            // value.
                            for (int j = 1; j < divisionW.Count; j++)
                            {
                                int nURBSSrfsIndex;
                                double nURBSSrfW;
                                if (divisionW[j] <= 0.0)
                                {
                                    nURBSSrfsIndex = 0;
                                    nURBSSrfW = 0.0;
                                }
                                else if (divisionW[j] >= surfaces.Count - 1)
                                {
                                    nURBSSrfsIndex = surfaces.Count - 2;
                                    nURBSSrfW = 1.0;
                                }
                                else
                                {
                                    nURBSSrfsIndex = (int)Math.Floor(divisionW[j]);
                                    nURBSSrfW = divisionW[j] % 1;
                                }

                                interpolationPathSplitsU1V2B1[nURBSSrfsIndex].Domain = unitDomain;
                                Point3d uvwU1V2B1ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU1V2B1ByArray = interpolationPathSplitsU1V2B1[nURBSSrfsIndex].PointAt(nURBSSrfW);
                                }
                                else
                                {
                                    uvwU1V2B1ByArray = interpolationPathSplitsU1V2B1[nURBSSrfsIndex].PointAtNormalizedLength(nURBSSrfW);
                                }
                                uvwU1V2B1.Add(uvwU1V2B1ByArray);

                            }
                        }
                        else
                        {
                            for (int j = 1; j < divisionW.Count; j++)
                            {
                                Point3d uvwU1V2B1ByArray = new Point3d();
                                if (weighted)
                                {
                                    // A weighted equalized point is the path point at parameter W;
                                    // an unweighted one is the point at that fraction of the total
                                    // arc length.
                                    uvwU1V2B1ByArray = interpolationPathU1V2B1.PointAt(divisionW[j]);
                                }
                                else
                                {
                                    uvwU1V2B1ByArray = interpolationPathU1V2B1.PointAtNormalizedLength(divisionW[j]);
                                }
                                uvwU1V2B1.Add(uvwU1V2B1ByArray);

                            }
                        }
                    }
                }

                // High-U, low-V, high-W corner: the high-W partner of the high-U, low-V list.
                List<Point3d> uvwU2V1B1 = new List<Point3d>();
                for (int i = 1; i < divisionU.Count; i++)
                {
                    for (int k = 0; k < divisionV.Count - 1; k++)
                    {
                        List<Point3d> pointsWithEqualParametersU2V1B1 = new List<Point3d>();
                        for (int s = 0; s < nurbsSurfaces.Count; s++)
                        {
                            Point3d uvwU2V1B1ByIndex = nurbsSurfaces[s].PointAt(divisionU[i], divisionV[k]);
                            pointsWithEqualParametersU2V1B1.Add(uvwU2V1B1ByIndex);
                        }

                        Curve interpolationPathU2V1B1;
                        if (interpolationW == 0 || degreeW == 1)
                        {
                            interpolationPathU2V1B1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU2V1B1, 1);
                        }
                        else
                        {
                            interpolationPathU2V1B1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU2V1B1, degreeW, knotStyle[interpolationW - 1]);
                        }

                        interpolationPathU2V1B1.Domain = unitDomain;

                        if (!equalized)
                        {
                            List<double> parametersU2V1B1 = new List<double>() { 0.0 };
                            for (int j = 1; j < pointsWithEqualParametersU2V1B1.Count - 1; j++)
                            {
                                double pointParamZ;
                                interpolationPathU2V1B1.ClosestPoint(pointsWithEqualParametersU2V1B1[j], out pointParamZ);
                                parametersU2V1B1.Add(pointParamZ);
                            }

                            Curve[] interpolationPathSplitsU2V1B1 = interpolationPathU2V1B1.Split(parametersU2V1B1);

                            // Upper W values, matching the other high-W lists one for one.
                            for (int j = 1; j < divisionW.Count; j++)
                            {
                                int nURBSSrfsIndex;
                                double nURBSSrfW;
                                if (divisionW[j] <= 0.0)
                                {
                                    nURBSSrfsIndex = 0;
                                    nURBSSrfW = 0.0;
                                }
                                else if (divisionW[j] >= surfaces.Count - 1)
                                {
                                    nURBSSrfsIndex = surfaces.Count - 2;
                                    nURBSSrfW = 1.0;
                                }
                                else
                                {
                                    nURBSSrfsIndex = (int)Math.Floor(divisionW[j]);
                                    nURBSSrfW = divisionW[j] % 1;
                                }

                                interpolationPathSplitsU2V1B1[nURBSSrfsIndex].Domain = unitDomain;
                                Point3d uvwU2V1B1ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU2V1B1ByArray = interpolationPathSplitsU2V1B1[nURBSSrfsIndex].PointAt(nURBSSrfW);
                                }
                                else
                                {
                                    uvwU2V1B1ByArray = interpolationPathSplitsU2V1B1[nURBSSrfsIndex].PointAtNormalizedLength(nURBSSrfW);
                                }
                                uvwU2V1B1.Add(uvwU2V1B1ByArray);

                            }
                        }
                        else
                        {
                            for (int j = 1; j < divisionW.Count; j++)
                            {
                                Point3d uvwU2V1B1ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU2V1B1ByArray = interpolationPathU2V1B1.PointAt(divisionW[j]);
                                }
                                else
                                {
                                    uvwU2V1B1ByArray = interpolationPathU2V1B1.PointAtNormalizedLength(divisionW[j]);
                                }
                                uvwU2V1B1.Add(uvwU2V1B1ByArray);

                            }
                        }
                    }
                }

                // High-U, high-V, high-W corner: the far corner of each box's high-W face.
                List<Point3d> uvwU2V2B1 = new List<Point3d>();
                for (int i = 1; i < divisionU.Count; i++)
                {
                    for (int k = 1; k < divisionV.Count; k++)
                    {
                        List<Point3d> pointsWithEqualParametersU2V2B1 = new List<Point3d>();
                        for (int s = 0; s < nurbsSurfaces.Count; s++)
                        {
                            Point3d uvwU2V2B1ByIndex = nurbsSurfaces[s].PointAt(divisionU[i], divisionV[k]);
                            pointsWithEqualParametersU2V2B1.Add(uvwU2V2B1ByIndex);
                        }

                        Curve interpolationPathU2V2B1;
                        if (interpolationW == 0 || degreeW == 1)
                        {
                            interpolationPathU2V2B1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU2V2B1, 1);
                        }
                        else
                        {
                            interpolationPathU2V2B1 = Curve.CreateInterpolatedCurve(pointsWithEqualParametersU2V2B1, degreeW, knotStyle[interpolationW - 1]);
                        }

                        interpolationPathU2V2B1.Domain = unitDomain;

                        if (!equalized)
                        {
                            List<double> parametersU2V2B1 = new List<double>() { 0.0 };
                            for (int j = 1; j < pointsWithEqualParametersU2V2B1.Count - 1; j++)
                            {
                                double pointParamZ;
                                interpolationPathU2V2B1.ClosestPoint(pointsWithEqualParametersU2V2B1[j], out pointParamZ);
                                parametersU2V2B1.Add(pointParamZ);
                            }

                            Curve[] interpolationPathSplitsU2V2B1 = interpolationPathU2V2B1.Split(parametersU2V2B1);

                            // Upper W values for the last corner; its length equals boxCount like
                            // the other seven lists.
                            for (int j = 1; j < divisionW.Count; j++)
                            {
                                int nURBSSrfsIndex;
                                double nURBSSrfW;
                                if (divisionW[j] <= 0.0)
                                {
                                    nURBSSrfsIndex = 0;
                                    nURBSSrfW = 0.0;
                                }
                                else if (divisionW[j] >= surfaces.Count - 1)
                                {
                                    nURBSSrfsIndex = surfaces.Count - 2;
                                    nURBSSrfW = 1.0;
                                }
                                else
                                {
                                    nURBSSrfsIndex = (int)Math.Floor(divisionW[j]);
                                    nURBSSrfW = divisionW[j] % 1;
                                }

                                interpolationPathSplitsU2V2B1[nURBSSrfsIndex].Domain = unitDomain;
                                Point3d uvwU2V2B1ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU2V2B1ByArray = interpolationPathSplitsU2V2B1[nURBSSrfsIndex].PointAt(nURBSSrfW);
                                }
                                else
                                {
                                    uvwU2V2B1ByArray = interpolationPathSplitsU2V2B1[nURBSSrfsIndex].PointAtNormalizedLength(nURBSSrfW);
                                }
                                // Adds the final corner point for this node and layer, completing
                                // the eighth list in the shared order.
                                uvwU2V2B1.Add(uvwU2V2B1ByArray);

                            }
                        }
                        else
                        {
                            for (int j = 1; j < divisionW.Count; j++)
                            {
                                Point3d uvwU2V2B1ByArray = new Point3d();
                                if (weighted)
                                {
                                    uvwU2V2B1ByArray = interpolationPathU2V2B1.PointAt(divisionW[j]);
                                }
                                else
                                {
                                    // Arc-length placement along the whole path, as in the other
                                    // equalized branches.
                                    uvwU2V2B1ByArray = interpolationPathU2V2B1.PointAtNormalizedLength(divisionW[j]);
                                }
                                uvwU2V2B1.Add(uvwU2V2B1ByArray);

                            }
                        }
                    }
                }


                // All eight lists share the same loop nesting and have boxCount entries, so one
                // index picks the eight corners of one box. The index is (i × (V spans) + k) × (W
                // layers) + j. With the defaults, index 0 is U span 0, V span 0, W layer 0; index
                // 1 is W layer 1; and index 2 moves to V span 1.
                for (int i = 0; i < boxCount; i++)
                {
                    List<Point3d> pts = new List<Point3d>();
                    // The low-W face comes first, taken around its edge as U1V1, U2V1, U2V2, U1V2.
                    // The high-W face follows in the same order, so corners n and n+4 lie on the
                    // same W path.
                    pts.Add(uvwU1V1[i]);
                    pts.Add(uvwU2V1[i]);
                    pts.Add(uvwU2V2[i]);
                    pts.Add(uvwU1V2[i]);
                    pts.Add(uvwU1V1B1[i]);
                    pts.Add(uvwU2V1B1[i]);
                    pts.Add(uvwU2V2B1[i]);
                    pts.Add(uvwU1V2B1[i]);

                    // The eight points go to GH_TwistedBox in this order, so reordering the adds
                    // above changes which corners it receives in each slot.
                    GH_TwistedBox ghTwistedBox = new GH_TwistedBox(pts);
                    ghTwistedBoxes.Add(ghTwistedBox);
                }
                // Written to output 0 only when the solve gets past the single-surface check.
                DA.SetDataList(0, ghTwistedBoxes);

            }
        }

        /// <summary>
        /// The component icon, taken from the project resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.PfTBoxThruSrfsIcon;
        /// <summary>
        /// Places the component in the tertiary group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        /// <summary>
        /// Grasshopper recognizes this component in saved definitions by this fixed identifier, so
        /// it must stay the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("c9925a9c-d2cb-4e24-b3ec-1bcfd9e43b05");

    }
}
