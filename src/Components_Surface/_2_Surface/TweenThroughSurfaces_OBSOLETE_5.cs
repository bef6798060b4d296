/*
 * Builds in-between surfaces from a list of input surfaces at one or more factors, as a
 * Grasshopper component with one list output. SolveInstance checks the inputs and transposes every
 * surface. It can resample or refit each one, then converts each to a NURBS surface of degree 3 or
 * more with a 0–1 domain. With Equalized off and a linear, degree 1 or two-surface path, each
 * adjacent pair is bridged by ruled surfaces whose isocurves are lofted. Otherwise a new surface
 * is fitted through points read off paths that join matching sample points across the surfaces.
 * Each result is transposed back before output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._2_Surface
{
    /// <summary>
    /// Grasshopper component with no fields; all work happens inside one SolveInstance call, and no
    /// state carries over between solutions.
    /// </summary>
    public class TweenThroughSurfaces_OBSOLETE_5 : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, and the "Braravel" tab with its
        /// "Surface" panel.
        /// </summary>
        public TweenThroughSurfaces_OBSOLETE_5(): base("Tween Through Surfaces", "TwnThruSrfs", "Tween through a set of surfaces, trimmed surfaces will be treated as untrimmed.", "Braravel", "Surface") {}

        /// <summary>
        /// Input order matters: SolveInstance reads these by index, 0 to 8, so adding or reordering
        /// parameters shifts every GetData call below.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) { 
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to tween through", GH_ParamAccess.list); 
            // Factor is a list, so one run can produce several tweens; each factor yields one
            // output surface.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface at S start, 1.0 = Surface at S end), unless Normalized is False", GH_ParamAccess.list, 0.5); 
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Surface at index 0, Index number of last surface = Surface at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one surface to the next surface in the list is:" + Environment.NewLine + "Index number of a surface = the surface at that index, Index number of the next surface = the next surface in the list, factors between the surface index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween surface halfway between the surface at index 2 and the surface at index 3.", GH_ParamAccess.item, true); 
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input surface set", GH_ParamAccess.item, false); 
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input surface set and the tween path curvature", GH_ParamAccess.item, false); 
            // Default degree 3 is used for the interpolated tween paths only, not for the output
            // surfaces.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3); 
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0); 
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0); 
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0); 
        }

        /// <summary>
        /// One output list; it is written only when the input list does not hold exactly one
        /// surface.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) { 
            pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surface", GH_ParamAccess.list); 
        }

        /// <summary>
        /// Reads the inputs, validates them, prepares the surfaces, and then picks a tween method
        /// from Equalized, Interpolation, surface count and Degree.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA) {

            #region input

            List<Surface> sceneSurfaces = new List<Surface>();
            DA.GetDataList(0, sceneSurfaces);
            List<double> unNormalizedFactors = new List<double>();
            DA.GetDataList(1, unNormalizedFactors);
            bool normalized = false;
            DA.GetData(2, ref normalized);
            bool equalized = false;
            DA.GetData(3, ref equalized);
            bool weighted = false;
            DA.GetData(4, ref weighted);
            int degree = 0;
            DA.GetData(5, ref degree);
            int interpolation = 0;
            DA.GetData(6, ref interpolation);
            int refit = 0;
            DA.GetData(7, ref refit);
            int sample = 0;
            DA.GetData(8, ref sample);

            //output
            var tweens = new List<Surface>();
            #endregion

            // With exactly one surface only a remark is raised and the output is never set, so no
            // tweens are produced.
            if (sceneSurfaces.Count == 1) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Through Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
            } else {

                //valid interpolation type values
                if (interpolation < 0 || interpolation > 3) {
                    // An out-of-range value is not rejected; it falls back to 0 so that
                    // itList[interpolation - 1] below is never indexed with a bad value.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolation = 0;
                }

                //degree checking
                degree = Math.Abs(degree);
                // Negative input is made positive first, then any even value is bumped up by one:
                // -4 becomes 4 and then 5, and 0 becomes 1. The run goes on despite the error
                // message.
                if (degree <= 0 || degree % 2 == 0) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree = degree + 1;
                }

                //equalize curve check
                if ((!((interpolation != 0) && (sceneSurfaces.Count >= 3))) || (degree == 1)) {
                    // The outer test matches the simple-path case chosen below (linear, under
                    // three surfaces, or degree 1), where Weighted is never read unless Equalized
                    // is set.
                    if (weighted && !equalized) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                    }
                }

                //changing transposed edit to grasshopper UV directions
                for (int i = 0; i < sceneSurfaces.Count; i++) {
                    // Every surface is swapped to transposed UV here, and each returned tween is
                    // transposed again before output so its directions match the input
                    // orientation.
                    sceneSurfaces[i] = sceneSurfaces[i].Transpose();
                }

                //optional rebuild and refit match method
                if (sample > 0) {
                    for (int i = 0; i < sceneSurfaces.Count; i++) {
                        // Point Sample keeps each surface's own degrees and rebuilds it with
                        // sample × sample control points; a null result leaves the surface
                        // unchanged.
                        Surface sampleSurface = sceneSurfaces[i].Rebuild(sceneSurfaces[i].Degree(0), sceneSurfaces[i].Degree(1), sample, sample);
                        if (sampleSurface != null) {
                            sceneSurfaces[i] = sampleSurface;
                        }
                    }
                }
                if (refit > 0) {
                    for (int i = 0; i < sceneSurfaces.Count; i++) {
                        // Refit runs after sampling, so both can apply in turn; it uses the
                        // document tolerance and keeps the original surface when fitting fails.
                        Surface refitSurface = sceneSurfaces[i].Fit(refit, refit, GH_Component.DocumentTolerance());
                        if (refitSurface != null) {
                            sceneSurfaces[i] = refitSurface;
                        }
                    }
                }

                //if the scene surface degree is too low, it is rebuilt to degree 3 before processing
                var sceneSurfacesSet = new List<NurbsSurface>();
                for (int i = 0; i < sceneSurfaces.Count; i++) {
                    // A degree of 2 or less in either direction triggers a degree 3 rebuild with
                    // three times the control points, for example 4 × 5 points become 12 × 15. The
                    // rebuilt copies go only into sceneSurfacesSet, while sceneSurfaces keeps the
                    // transposed, sampled or refit versions returned for exact factors.
                    if (sceneSurfaces[i].Degree(0) <= 2 || (sceneSurfaces[i].Degree(1) <= 2)) {
                        NurbsSurface surface = sceneSurfaces[i].Rebuild(3,3,sceneSurfaces[i].ToNurbsSurface().Points.CountU*3, sceneSurfaces[i].ToNurbsSurface().Points.CountV*3);
                        sceneSurfacesSet.Add(surface);
                    } else {
                        NurbsSurface surface = sceneSurfaces[i].ToNurbsSurface();
                        sceneSurfacesSet.Add(surface);
                    }
                }

                // Giving every surface a 0–1 domain lets the same normalized parameter, such as x
                // * stepU, address matching spots on all surfaces.
                Interval unitDomain = new Interval(0, 1);
                foreach (var sceneSurface in sceneSurfacesSet) {
                    sceneSurface.SetDomain(0, unitDomain);
                    sceneSurface.SetDomain(1, unitDomain);
                }

                NurbsCurve itCurve = null;

                //curve interpolation wrapping variables
                var itList = new List<CurveKnotStyle>();
                var nurbSurfaceCountsU = new List<int>();
                var nurbSurfaceCountsV = new List<int>();
                var degreesU = new List<int>();
                var degreesV = new List<int>();
                int maxCountU = 0;
                int maxCountV = 0;
                double stepU = 0.0d;
                double stepV = 0.0d;
                int maxDegreeU = 0;
                int maxDegreeV = 0;

                //knot styles, control point counts and degrees for the tween paths
                if (equalized || !(interpolation == 0 && sceneSurfaces.Count < 3) || !(degree == 1)) {
                    itList.Add(CurveKnotStyle.Chord);
                    itList.Add(CurveKnotStyle.ChordSquareRoot);
                    itList.Add(CurveKnotStyle.Uniform);

                    for (int i = 0; i < sceneSurfacesSet.Count; i++) {
                        int nCountU = sceneSurfacesSet[i].Points.CountU - 1;
                        int nCountV = sceneSurfacesSet[i].Points.CountV - 1;
                        nCountU = (nCountU * 2) - 1;
                        nCountV = (nCountV * 2) - 1;
                        nurbSurfaceCountsU.Add(nCountU);
                        nurbSurfaceCountsV.Add(nCountV);
                        int dU = sceneSurfacesSet[i].Degree(0);
                        int dV = sceneSurfacesSet[i].Degree(1);
                        degreesU.Add(dU);
                        degreesV.Add(dV);
                    }
                    maxCountU = nurbSurfaceCountsU.Max();
                    maxCountV = nurbSurfaceCountsV.Max();
                    stepU = 1.0d / maxCountU;
                    stepV = 1.0d / maxCountV;
                    maxDegreeU = degreesU.Max();
                    maxDegreeV = degreesV.Max();
                }

                #region trim paths (p#&pA)

                if (!equalized) {

                    // Normalized factors map from 0–1 onto surface indices: with 4 surfaces, 0.5
                    // becomes 0.5 × 3 = 1.5, halfway between surfaces 1 and 2.
                    if (normalized) {
                        double outputMin = 0;
                        double outputMax = 1;
                        double inputMin = 0;
                        double inputMax = sceneSurfaces.Count - 1;

                        for (int i = 0; i < unNormalizedFactors.Count; i++) {
                            unNormalizedFactors[i] = inputMin + (unNormalizedFactors[i] - outputMin) * (inputMax - inputMin) / (outputMax - outputMin);
                        }
                    }

                    #region 3POS and 4POS space (p3&p4)

                    #region comp trim list (C)

                    //count list
                    var tweenCount = new List<int>();
                    var timeFactor = new List<double>();

                    //for tween count and factor
                    for (int i = 0; i < unNormalizedFactors.Count; i++) {
                        int cCount = 0;
                        double cTime = 0.0;
                        // Each factor is split into tweenCount, the index of the lower surface of
                        // its pair, and timeFactor, the position within that pair. Values at or
                        // below 0 clamp to pair 0 at time 0.
                        if (unNormalizedFactors[i] <= 0.0) {
                            cCount = 0;
                            cTime = 0.0;
                        } else if (unNormalizedFactors[i] >= sceneSurfaces.Count - 1) {
                            cCount = sceneSurfaces.Count - 2;
                            cTime = 1.0;
                        } else {
                            // Interior values split into whole and fractional parts, for example
                            // 1.5 gives pair 1 and time 0.5.
                            cCount = (int)(Math.Floor(unNormalizedFactors[i]));
                            cTime = (unNormalizedFactors[i]) % 1.0;
                        }
                        tweenCount.Add(cCount);
                        timeFactor.Add(cTime);
                    }
                    #endregion

                    //3pos&4pos simple interpolation
                    if (!(interpolation != 0 && sceneSurfaces.Count >= 3) || (degree == 1)) {

                        //for checking which set has the most CPs
                        for (int i = 0; i < sceneSurfacesSet.Count; i++) {
                            // The plain control point counts are appended to nurbSurfaceCountsU,
                            // and Max is taken over the whole list, including entries added
                            // earlier when the block at 139 ran.
                            int nCountU2 = sceneSurfacesSet[i].Points.CountU - 1;
                            nurbSurfaceCountsU.Add(nCountU2);
                        }

                        //use most CPs set distribution for 3POS&4POS
                        maxCountU = nurbSurfaceCountsU.Max();
                        maxCountU = maxCountU * 2 - 1;

                        #region from start to end surfaces and 1/(DegreeU+1) U RuledSurfaces for rest

                        //3pos&4pos start to end ruled surface factorization
                        var ruledSurfaces = new List<Surface>();
                        // For each adjacent pair, maxCountU + 1 ruled surfaces join isocurves of
                        // constant U at the same normalized parameter on both surfaces. They are
                        // stored flat, so pair k's block starts at (maxCountU + 1) * k.
                        for (int i = 0; i < sceneSurfacesSet.Count - 1; i++) {
                            stepU = 1.0d / maxCountU;
                            for (int p = 0; p < maxCountU + 1; p++) {
                                double paraU1 = sceneSurfacesSet[i].Domain(0).ParameterAt(p * stepU);
                                double paraU2 = sceneSurfacesSet[i + 1].Domain(0).ParameterAt(p * stepU);

                                Curve isoCrv1 = sceneSurfacesSet[i].IsoCurve(1, paraU1);
                                Curve isoCrv2 = sceneSurfacesSet[i + 1].IsoCurve(1, paraU2);

                                Surface ruled = NurbsSurface.CreateRuledSurface(isoCrv1, isoCrv2);

                                ruledSurfaces.Add(ruled);
                            }
                        }

                        // For each factor, one isocurve is taken from every ruled surface in the
                        // factor's pair block at the V parameter given by timeFactor. This gives
                        // the section curves of the tween, which are then lofted.
                        for (int i = 0; i < unNormalizedFactors.Count; i++) {
                            var finalCurveList = new List<Curve>();

                            for (int e = 0; e < maxCountU + 1; e++) {
                                double paraV = ruledSurfaces[e + (maxCountU + 1) * tweenCount[i]].Domain(1).ParameterAt(timeFactor[i]);
                                Curve isoCurve = ruledSurfaces[e + (maxCountU + 1) * tweenCount[i]].IsoCurve(0, paraV);
                                finalCurveList.Add(isoCurve);
                            }

                            // The section curves are built even when one of the next three cases
                            // applies, but then an input surface is returned instead of a loft.
                            if (unNormalizedFactors[i] <= 0) {
                                Surface surf = sceneSurfaces[0];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            } else if (unNormalizedFactors[i] > sceneSurfaces.Count - 1) {
                                Surface surf = sceneSurfaces[sceneSurfaces.Count - 1];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            } else if (unNormalizedFactors[i] == Math.Round(unNormalizedFactors[i], MidpointRounding.AwayFromZero)) {
                                Surface surf = sceneSurfaces[(int)(Math.Round(unNormalizedFactors[i], MidpointRounding.AwayFromZero))];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            } else if ((sceneSurfacesSet[tweenCount[i]].IsClosed(0) == true) && (sceneSurfacesSet[tweenCount[i] + 1].IsClosed(0) == true)) {
                                finalCurveList.RemoveAt(finalCurveList.Count - 1);
                                Brep[] loft = Brep.CreateFromLoft(finalCurveList, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                                Surface surf = loft[0].Surfaces[0];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            } else if ((sceneSurfacesSet[tweenCount[i]].IsClosed(0) == true) && (timeFactor[i] < 0.001)) {
                                finalCurveList.RemoveAt(finalCurveList.Count - 1);
                                Brep[] loft = Brep.CreateFromLoft(finalCurveList, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                                Surface surf = loft[0].Surfaces[0];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            } else if ((sceneSurfacesSet[tweenCount[i] + 1].IsClosed(0) == true) && (timeFactor[i] > 0.999)) {
                                finalCurveList.RemoveAt(finalCurveList.Count - 1);
                                Brep[] loft = Brep.CreateFromLoft(finalCurveList, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                                Surface surf = loft[0].Surfaces[0];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            } else {
                                // Open case: every isocurve is kept and the tight loft is left
                                // open; the first face of the resulting Brep is the tween.
                                Brep[] loft = Brep.CreateFromLoft(finalCurveList, Point3d.Unset, Point3d.Unset, LoftType.Tight, false);
                                Surface surf = loft[0].Surfaces[0];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            }
                        }

                        #endregion
                    }
                    #endregion
                    #region general simple curve interpolation count distribution (p3)

                    //multipoint curve type selection
                    else {

                        // This branch runs only with three or more surfaces, a nonzero
                        // interpolation type and a degree other than 1. messyCurveList gathers,
                        // per grid point, the path pieces between successive surfaces.
                        var messyCurveList = new List<Curve>();
                        for (int x = 0; x < maxCountU + 1; x++) {
                            for (int y = 0; y < maxCountV + 1; y++) {

                                // One point per surface at the same normalized (u, v) makes up a
                                // path through all surfaces at that grid position.
                                var finalPointList = new List<Point3d>();
                                for (int i = 0; i < sceneSurfacesSet.Count; i++) {
                                    Point3d pointGrid = sceneSurfacesSet[i].PointAt(x * stepU, y * stepV);
                                    finalPointList.Add(pointGrid);
                                }
                                //combining polylines and interpolated curves
                                if (interpolation == 0) {
                                    var polyLine = new Polyline(finalPointList);
                                    itCurve = polyLine.ToNurbsCurve();
                                } else {
                                    var interCurve = Curve.CreateInterpolatedCurve(finalPointList, degree, itList[interpolation - 1]);
                                    itCurve = interCurve.ToNurbsCurve();
                                }

                                itCurve.Domain = unitDomain;

                                //ordering curve parameters
                                var paraList = new List<double>();
                                // The closest-point parameters locate each input surface along the
                                // path, so splitting there cuts the path into one piece per
                                // adjacent surface pair.
                                for (int i = 0; i < finalPointList.Count; i++) {
                                    double paraT = 0.0d;
                                    itCurve.ClosestPoint(finalPointList[i], out paraT);
                                    paraList.Add(paraT);
                                }

                                // The indexing below, x * (count - 1) + tweenCount, relies on each
                                // path adding exactly count - 1 pieces in surface order.
                                var orderList = itCurve.Split(paraList);
                                messyCurveList.AddRange(orderList);
                            }
                        }

                        // A timeFactor of exactly 0 or 1 returns the stored surface at the lower
                        // or upper index, which also covers factors clamped at either end.
                        for (int i = 0; i < unNormalizedFactors.Count; i++) {
                            if (timeFactor[i] == 0) {
                                Surface surf = sceneSurfaces[tweenCount[i]];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            } else if (timeFactor[i] == 1) {
                                Surface surf = sceneSurfaces[tweenCount[i] + 1];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            } else {
                                var pursuedPoints = new List<Point3d>();
                                for (int x = 0; x < (maxCountU + 1) * (maxCountV + 1); x++) {

                                    // Each piece is given a 0–1 domain so timeFactor can be used
                                    // directly as its parameter. The loop index runs over all
                                    // (maxCountU + 1) × (maxCountV + 1) grid positions in the same
                                    // x-outer, y-inner order as the paths were built.
                                    messyCurveList[x * (sceneSurfaces.Count - 1) + tweenCount[i]].Domain = unitDomain;
                                    //and then getting points from each sorted curve per index
                                    Point3d pursuedPoint;
                                    // Weighted evaluates by curve parameter, so the spread follows
                                    // the path's parameterization. Otherwise points are placed by
                                    // arc length fraction, for even spacing along each piece.
                                    if (weighted) {
                                        pursuedPoint = messyCurveList[x * (sceneSurfaces.Count - 1) + tweenCount[i]].PointAt(timeFactor[i]);
                                    } else {
                                        pursuedPoint = messyCurveList[x * (sceneSurfaces.Count - 1) + tweenCount[i]].PointAtNormalizedLength(timeFactor[i]);
                                    }
                                    pursuedPoints.Add(pursuedPoint);
                                }

                                //and creating simple grid shells
                                Brep throughPointSurface = NurbsSurface.CreateThroughPoints(pursuedPoints, maxCountU + 1, maxCountV + 1, maxDegreeU, maxDegreeV, false, false).ToBrep();


                                // The grid of points, laid out in the sampling order, is fitted
                                // with the largest U and V degrees found among the prepared
                                // surfaces, and the first face is returned.
                                Surface surf = throughPointSurface.Surfaces[0];
                                surf = surf.Transpose();
                                tweens.Add(surf);
                            }
                        }
                    }
                    #endregion
                }
                #endregion
                #region untrimmed paths (pA)

                else if (equalized) {
                    #region comp untrim list (C)

                    // Equalized works on whole paths with a 0–1 factor, so un-normalized factors
                    // are divided by count - 1: with 4 surfaces, 1.5 becomes 0.5.
                    if (normalized == false) {
                        double outputMin = 0;
                        double outputMax = sceneSurfaces.Count - 1;
                        const double inputMin = 0;
                        const double inputMax = 1;

                        for (int i = 0; i < unNormalizedFactors.Count; i++) {
                            unNormalizedFactors[i] = inputMin + (unNormalizedFactors[i] - outputMin) * (inputMax - inputMin) / (outputMax - outputMin);
                        }
                    }
                    #endregion

                    // Unlike the split branch, each grid position keeps its full path across all
                    // surfaces, so the tween ignores where the inner surfaces sit along it.
                    var messyCurveList = new List<NurbsCurve>();

                    for (int x = 0; x < maxCountU + 1; x++) {
                        for (int y = 0; y < maxCountV + 1; y++) {

                            var finalPointList = new List<Point3d>();
                            for (int i = 0; i < sceneSurfacesSet.Count; i++) {
                                Point3d pointGrid = sceneSurfacesSet[i].PointAt(x * stepU, y * stepV);
                                finalPointList.Add(pointGrid);
                            }

                            //combining polylines and interpolated curves
                            if (interpolation == 0) {
                                var polyLine = new Polyline(finalPointList);
                                itCurve = polyLine.ToNurbsCurve();
                            } else {
                                var interCurve = Curve.CreateInterpolatedCurve(finalPointList, degree, itList[interpolation - 1]);
                                itCurve = interCurve.ToNurbsCurve();
                            }

                            itCurve.Domain = unitDomain;

                            messyCurveList.Add(itCurve);
                        }
                    }

                    //get points from each sorted curve per index
                    for (int i = 0; i < unNormalizedFactors.Count; i++) {

                        var pursuedPoints = new List<Point3d>();
                        Point3d pursuedPoint = new Point3d();
                        // Factors at or below 0, or at or above 1, return the first or last stored
                        // surface.
                        if (unNormalizedFactors[i] <= 0) {
                            Surface surf = sceneSurfaces[0];
                            surf = surf.Transpose();
                            tweens.Add(surf);
                        } else if (unNormalizedFactors[i] >= 1) {
                            Surface surf = sceneSurfaces[sceneSurfaces.Count - 1];
                            surf = surf.Transpose();
                            tweens.Add(surf);
                        } else {
                            // For interior factors, one point is read from every path, by
                            // parameter when Weighted is set or by normalized length otherwise.
                            for (int k = 0; k < (maxCountU + 1) * (maxCountV + 1); k++) {
                                if (weighted) {
                                    pursuedPoint = messyCurveList[k].PointAt(unNormalizedFactors[i]);
                                } else {
                                    if (unNormalizedFactors[i] < 0) {
                                        unNormalizedFactors[i] = 0;
                                    } else if (unNormalizedFactors[i] > 1) {
                                        unNormalizedFactors[i] = 1;
                                    }
                                    pursuedPoint = messyCurveList[k].PointAtNormalizedLength(unNormalizedFactors[i]);
                                }
                                pursuedPoints.Add(pursuedPoint);
                            }
                            // Points are fitted into a (maxCountU + 1) × (maxCountV + 1) surface
                            // with the maximum input degrees, non-periodic in both directions.
                            Brep surf = NurbsSurface.CreateThroughPoints(pursuedPoints, maxCountU + 1, maxCountV + 1, maxDegreeU, maxDegreeV, false, false).ToBrep();
                            //and creating simple grid shells
                            Surface finalSurface = surf.Surfaces[0];
                            finalSurface = finalSurface.Transpose();
                            tweens.Add(finalSurface);
                        }
                    }
                }
                #endregion

                // Output order matches the factor list, with one surface per factor.
                DA.SetDataList(0, tweens);
            }
        }

        /// <summary>
        /// Toolbar icon drawn from the project resources.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.PfTwnThruSrfsIcon;

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while existing definitions that use
        /// it still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so changing it
        /// breaks those definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("b38aaaca-0ce1-4e89-94ab-6708e5ff0a9c");
    }
}
