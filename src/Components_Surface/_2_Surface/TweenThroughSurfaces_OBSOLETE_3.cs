/*
 * Grasshopper component that turns a list of surfaces and a list of tween factors into one
 * in-between surface per factor. Factors count in surface indices (optionally rescaled from 0..1),
 * and each one is split into a segment index and a fraction within that segment. Surfaces are
 * transposed, optionally resampled or refit, converted to NURBS (low degrees raised to 3), and
 * given 0..1 domains. Linear mode builds ruled surfaces between matching isocurves of neighbouring
 * surfaces, then lofts the curves found at the fraction. Chord, square-root and uniform modes
 * interpolate curves through matching grid points of all surfaces and rebuild a surface from
 * points measured along them.
 */
namespace Braravel.Components.Components_Surface._2_Surface
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Grasshopper.Kernel;

    using Rhino.Geometry;

    #endregion

    /// <summary>
    /// Braravel component that tweens through a set of surfaces, trimmed surfaces are treated as untrimmed
    /// </summary>
    public class TweenThroughSurfaces_OBSOLETE_3 : GH_Component
    {
        /// <summary>
        /// Registers the component under the "Braravel" category and "Surface" subcategory.
        /// </summary>
        public TweenThroughSurfaces_OBSOLETE_3()
            : base(
                "Tween Through Surfaces",
                "TwnThruSrfs",
                "Tween through a set of surfaces, trimmed surfaces will be treated as untrimmed.",
                "Braravel",
                "Surface")
        {
        }

        /// <summary>
        /// Input order matters: SolveInstance reads these by index 0 to 5.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter(
                "Surfaces", "S", "Set of surfaces to tween through", GH_ParamAccess.list);
            // Factor is a list with default 0.5, and each factor yields one output surface.
            pManager.AddNumberParameter(
                "Factor", 
                "F", 
                "Tween factor (0.0 = Surface at index 0, Index number of last surface = Surface at last index), unless Normalized is true" + Environment.NewLine + Environment.NewLine +
                "The tween factor range from one surface to the next surface in the list is:" + Environment.NewLine +
                "Index number of a surface = the surface at that index, Index number of the next surface = the next surface in the list, factors between the surface index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                "For instance:" + Environment.NewLine +
                "A tween factor of 2.5 will result in a tween surface halfway between the surface at index 2 and the surface at index 3.",
                GH_ParamAccess.list, 
                0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Surface at S start, Factor 1.0 = Surface at S end)", GH_ParamAccess.item, false);
            // Value 0 selects the ruled-surface and loft path, while 1 to 3 select curve knot
            // styles in the interpolated path.
            pManager.AddIntegerParameter(
                "Interpolation Type",
                "I",
                "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform",
                GH_ParamAccess.item,
                0);
            // Default 0 leaves refit off.
            pManager.AddIntegerParameter(
                "Refit",
                "R",
                "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.",
                GH_ParamAccess.item,
                0);
            // Default 0 leaves point sampling off.
            pManager.AddIntegerParameter(
                "Point Sample",
                "P",
                "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.",
                GH_ParamAccess.item,
                0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // One output list, filled with one surface per factor in factor order.
            pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare variable and assine input data
            var listOfSurfaces = new List<Surface> { };
            // Return values of the GetData calls are not checked, so a missing optional input
            // keeps the default assigned just above.
            DA.GetDataList(0, listOfSurfaces);

            var normTweenParameters = new List<double> { };
            DA.GetDataList(1, normTweenParameters);

            var normDomain = false;
            DA.GetData(2, ref normDomain);

            var interpType = 0;
            DA.GetData(3, ref interpType);

            var refitMatch = 0;
            DA.GetData(4, ref refitMatch);

            var sampleMatch = 0;
            DA.GetData(5, ref sampleMatch);

            // Report error if list contains only one surface
            if (listOfSurfaces.Count == 1)
            {
                // With exactly one surface there is no segment to tween along, so an error is
                // reported and no output is set.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
            }
            else
            {
                // Out-of-range interpolation values fall back to linear with a warning rather than
                // failing.
                if (interpType < 0 || interpType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpType = 0;
                }

                // Rescales factors from 0..1 to 0..(count-1). For example, with 4 surfaces a
                // factor of 0.5 becomes 0 + 0.5 * 3 / 1 = 1.5.
                if (normDomain)
                {
                    var oldDomainStart = 0.0;
                    var oldDomainEnd = 1.0;
                    var newDomainStart = 0.0;
                    var newDomainEnd = listOfSurfaces.Count - 1.0;

                    for (var i = 0; i < normTweenParameters.Count; i++)
                    {
                        normTweenParameters[i] = newDomainStart + (normTweenParameters[i] - oldDomainStart) * (newDomainEnd - newDomainStart) / (oldDomainEnd - oldDomainStart);
                    }
                }

                //set out
                var listOfTweens = new List<Surface> { };

                // Transpose input surfaces
                for (var i = 0; i < listOfSurfaces.Count; i++)
                {
                    // Transpose swaps the two surface directions. All following work happens in
                    // this swapped space, and every returned surface is transposed back.
                    listOfSurfaces[i] = listOfSurfaces[i].Transpose();
                }

                // Match/Rebuild input surfaces
                if (sampleMatch > 0)
                {
                    for (var i = 0; i < listOfSurfaces.Count; i++)
                    {
                        // Rebuild keeps each surface's own degrees but sets sampleMatch control
                        // points in both directions. A null result leaves the surface unchanged.
                        var rebuilt = listOfSurfaces[i].Rebuild(listOfSurfaces[i].Degree(0), listOfSurfaces[i].Degree(1), sampleMatch, sampleMatch);
                        if (rebuilt != null)
                        {
                            listOfSurfaces[i] = rebuilt;
                        }
                    }
                }

                // Refit runs after sampling, so when both are on, the refit works on the sampled
                // surface.
                if (refitMatch > 0)
                {
                    for (var i = 0; i < listOfSurfaces.Count; i++)
                    {
                        // Fits with degree refitMatch in both directions within the document
                        // tolerance; a null fit keeps the previous surface.
                        var fit = listOfSurfaces[i].Fit(refitMatch, refitMatch, GH_Component.DocumentTolerance());
                        if (fit != null)
                        {
                            listOfSurfaces[i] = fit;
                        }
                    }
                }

                // Separate normTweenParameters into index and tween parameter lists
                var indexList = new List<int> { };
                var tweenParamList = new List<double> { };

                // Splits each factor into a segment index (the pair index, index+1) and a fraction
                // 0..1 within that segment.
                for (var i = 0; i < normTweenParameters.Count; i++)
                {
                    var index = 0;
                    var tweenParams = 0.0;

                    // Zero and negative factors clamp to the start of the first segment.
                    if (normTweenParameters[i] <= 0.0)
                    {
                        index = 0;
                        tweenParams = 0.0;
                    }
                    else if (normTweenParameters[i] >= listOfSurfaces.Count - 1)
                    {
                        // Factors at or past the last index clamp to the end of the last segment.
                        // For example, with 3 surfaces a factor of 5 gives index 1 and fraction
                        // 1.0.
                        index = listOfSurfaces.Count - 2;
                        tweenParams = 1.0;
                    }
                    else
                    {
                        // Interior factors split into floor and remainder. For example, 2.5 gives
                        // index 2 and fraction 0.5, and 2.0 gives index 2 and fraction 0.
                        index = (int)Math.Floor(normTweenParameters[i]);
                        tweenParams = normTweenParameters[i] % 1;
                    }

                    indexList.Add(index);
                    tweenParamList.Add(tweenParams);
                }

                // Convert surface list for Tween input and rebuild surfaces that are problematic or could be problematic
                var adjustedSurfaceList = new List<NurbsSurface> { };
                for (var i = 0; i < listOfSurfaces.Count; i++)
                {
                    // Surfaces of degree 2 or less in either direction are rebuilt to degree 3
                    // with three times the control points of their NURBS form. For example, 4 by 5
                    // points become 12 by 15.
                    if (listOfSurfaces[i].Degree(0) <= 2 || listOfSurfaces[i].Degree(1) <= 2)
                    {
                        var rebuiltSurface = listOfSurfaces[i].Rebuild(3, 3, listOfSurfaces[i].ToNurbsSurface().Points.CountU * 3, listOfSurfaces[i].ToNurbsSurface().Points.CountV * 3);
                        adjustedSurfaceList.Add(rebuiltSurface);
                    }
                    else 
                    {
                        NurbsSurface convSurface = listOfSurfaces[i].ToNurbsSurface();
                        adjustedSurfaceList.Add(convSurface);
                    }
                }

                // Adjust surface domains
                var sameDomain = new Interval(0, 1);
                // Both later paths evaluate surfaces with normalized parameters, so all domains
                // are set to 0..1 to make equal parameters correspond across surfaces.
                for (var i = 0; i < adjustedSurfaceList.Count; i++)
                {
                    adjustedSurfaceList[i].SetDomain(0, sameDomain);
                    adjustedSurfaceList[i].SetDomain(1, sameDomain);
                }

                // With fewer than three surfaces the linear path is used whatever the
                // interpolation type.
                if (interpType == 0 || listOfSurfaces.Count < 3)
                {
                    // Build new surface list for linear interpolation
                    var adjustedSurfaceCounts = new List<int> { };
                    for (var i = 0; i < adjustedSurfaceList.Count; i++)
                    {
                        // Per surface, the number of control-point spans in the first direction.
                        var surfaceCount = adjustedSurfaceList[i].Points.CountU - 1;
                        adjustedSurfaceCounts.Add(surfaceCount);
                    }

                    var maxSurfaceCount = adjustedSurfaceCounts.Max();
                    // The span count is doubled minus one. For example, a largest CountU of 8
                    // gives 7 spans, then 13 intervals and 14 sample positions (x from 0 to 13).
                    maxSurfaceCount = (maxSurfaceCount * 2) - 1;

                    var newSurfaceList = new List<Surface> { };
                    // For each neighbouring pair this adds maxSurfaceCount+1 ruled surfaces in x
                    // order. The block for pair i therefore starts at i * (maxSurfaceCount+1),
                    // which the lookup below relies on.
                    for (var i = 0; i < adjustedSurfaceList.Count - 1; i++)
                    {
                        var newParamInterval = 1.0 / maxSurfaceCount;
                        for (var x = 0; x < maxSurfaceCount + 1; x++)
                        {
                            // Get parameters
                            var surface1Param = adjustedSurfaceList[i].Domain(0).ParameterAt(x * newParamInterval);
                            var surface2Param = adjustedSurfaceList[i + 1].Domain(0).ParameterAt(x * newParamInterval);

                            // Get iso curves
                            var isoCurve1 = adjustedSurfaceList[i].IsoCurve(1, surface1Param);
                            // IsoCurve with direction 1 gives the curve running along the second
                            // direction at that first-direction parameter.
                            var isoCurve2 = adjustedSurfaceList[i + 1].IsoCurve(1, surface2Param);

                            // Create ruled surfaces
                            var ruled = NurbsSurface.CreateRuledSurface(isoCurve1, isoCurve2);

                            // Append surfaces
                            newSurfaceList.Add(ruled);
                        }
                    }

                    // Iterate through tween parameters and get correct tween
                    for (var i = 0; i < normTweenParameters.Count; i++)
                    {
                        // Declare variables and assine
                        var curveList = new List<Curve> { };
                        // Uses the block of ruled surfaces for this factor's segment and takes one
                        // curve from each at the fraction along its second direction. This gives
                        // maxSurfaceCount+1 curves to loft.
                        for (var x = 0; x < maxSurfaceCount + 1; x++)
                        {
                            var curveParam = newSurfaceList[x + ((maxSurfaceCount + 1) * indexList[i])].Domain(1).ParameterAt(tweenParamList[i]);
                            var isoCurve = newSurfaceList[x + ((maxSurfaceCount + 1) * indexList[i])].IsoCurve(0, curveParam);
                            curveList.Add(isoCurve);
                        }

                        // Create surface from curves
                        if (normTweenParameters[i] == 0.0)
                        {
                            // A factor of exactly 0 returns the first processed surface (after any
                            // sampling or refit, but not the degree-3 rebuild), transposed back,
                            // instead of a loft.
                            var newSurface = listOfSurfaces[0];
                            newSurface = newSurface.Transpose();
                            listOfTweens.Add(newSurface);
                        }
                        else if (normTweenParameters[i] == Math.Round(normTweenParameters[i], MidpointRounding.AwayFromZero))
                        {
                            // Whole-number factors return the matching processed surface, with the
                            // index clamped to 0..count-1. For example, 2.0 returns surface 2, and
                            // 7.0 with 3 surfaces returns surface 2.
                            var newSurface = listOfSurfaces[(int)Math.Max(0.0, Math.Min(listOfSurfaces.Count - 1, Math.Round(normTweenParameters[i], MidpointRounding.AwayFromZero)))];
                            newSurface = newSurface.Transpose();
                            listOfTweens.Add(newSurface);
                        }
                        else if (normTweenParameters[i] > listOfSurfaces.Count - 1)
                        {
                            // Non-integer factors beyond the last index return the last surface.
                            var newSurface = listOfSurfaces[listOfSurfaces.Count - 1];
                            newSurface = newSurface.Transpose();
                            listOfTweens.Add(newSurface);
                        }
                        else if (adjustedSurfaceList[indexList[i]].IsClosed(0) && adjustedSurfaceList[indexList[i] + 1].IsClosed(0))
                        {
                            // When both surfaces are closed in the first direction, the last
                            // sample at parameter 1 lands where the first one did, so it is
                            // dropped and the loft is closed.
                            curveList.RemoveAt(curveList.Count - 1);
                            var newSurface = Brep.CreateFromLoft(curveList, Point3d.Unset, Point3d.Unset, LoftType.Tight, true)[0].Surfaces[0];
                            newSurface = newSurface.Transpose();
                            listOfTweens.Add(newSurface);
                        }
                        else if (adjustedSurfaceList[indexList[i]].IsClosed(0) && tweenParamList[i] < 0.001)
                        {
                            // Only the segment's first surface is closed, and the fraction is
                            // within 0.001 of it, so the curves are treated as a closed loop.
                            curveList.RemoveAt(curveList.Count - 1);
                            var newSurface = Brep.CreateFromLoft(curveList, Point3d.Unset, Point3d.Unset, LoftType.Tight, true)[0].Surfaces[0];
                            newSurface = newSurface.Transpose();
                            listOfTweens.Add(newSurface);
                        }
                        else if (adjustedSurfaceList[indexList[i] + 1].IsClosed(0) && tweenParamList[i] > 0.999)
                        {
                            // Only the segment's second surface is closed, and the fraction is
                            // within 0.001 of it, so the curves are treated as a closed loop.
                            curveList.RemoveAt(curveList.Count - 1);
                            var newSurface = Brep.CreateFromLoft(curveList, Point3d.Unset, Point3d.Unset, LoftType.Tight, true)[0].Surfaces[0];
                            newSurface = newSurface.Transpose();
                            listOfTweens.Add(newSurface);
                        }
                        else
                        {
                            // Open tight loft. The first surface of the first returned brep
                            // becomes the tween.
                            var newSurface = Brep.CreateFromLoft(curveList, Point3d.Unset, Point3d.Unset, LoftType.Tight, false)[0].Surfaces[0];
                            newSurface = newSurface.Transpose();
                            listOfTweens.Add(newSurface);
                        }
                    }
                }

                else
                {
                    // curveStyles is indexed by interpType - 1: 1 is Chord, 2 is ChordSquareRoot
                    // and 3 is Uniform.
                    List<CurveKnotStyle> curveStyles = new List<CurveKnotStyle>();
                    CurveKnotStyle chord = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uni = CurveKnotStyle.Uniform;
                    curveStyles.Add(chord);
                    curveStyles.Add(sqrt);
                    curveStyles.Add(uni);

                    // Get prep info
                    var listCountU = new List<int> { };
                    var listCountV = new List<int> { };
                    var degreesU = new List<int> { };
                    var degreesV = new List<int> { };

                    for (var i = 0; i < adjustedSurfaceList.Count; i++)
                    {
                        // Span counts per direction, doubled minus one as in the linear path. For
                        // example, 6 by 4 control points give 9 by 5 intervals.
                        var countU = adjustedSurfaceList[i].Points.CountU - 1;
                        var countV = adjustedSurfaceList[i].Points.CountV - 1;
                        countU = (countU * 2) - 1;
                        countV = (countV * 2) - 1;
                        listCountU.Add(countU);
                        listCountV.Add(countV);

                        int degree1 = adjustedSurfaceList[i].Degree(0);
                        int degree2 = adjustedSurfaceList[i].Degree(1);
                        degreesU.Add(degree1);
                        degreesV.Add(degree2);
                    }

                    // Grid size and degrees are the maxima over all surfaces, so the output uses
                    // the densest grid and highest degree of any input.
                    var maxCountU = listCountU.Max();
                    var maxCountV = listCountV.Max();
                    var newParamIntervalU = 1.0 / maxCountU;
                    var newParamIntervalV = 1.0 / maxCountV;
                    var maxDegreeU = degreesU.Max();
                    var maxDegreeV = degreesV.Max();

                    // Painstakingly retrieve point preservation
                    var curveList1 = new List<Curve> { };
                    // For each grid position (a, b), takes the point at the same normalized uv on
                    // every surface in list order and interpolates a degree-3 curve through them.
                    for (var a = 0; a < maxCountU + 1; a++)
                    {
                        for (var b = 0; b < maxCountV + 1; b++)
                        {
                            var newListOfPoints1 = new List<Point3d> { };
                            for (var c = 0; c < adjustedSurfaceList.Count; c++)
                            {
                                var point1 = adjustedSurfaceList[c].PointAt(a * newParamIntervalU, b * newParamIntervalV);
                                newListOfPoints1.Add(point1);
                            }

                            var newCurve = Curve.CreateInterpolatedCurve(newListOfPoints1, 3, curveStyles[interpType - 1]);
                            var newCurveParams = new List<double> { };
                            for (var x = 0; x < newListOfPoints1.Count; x++)
                            {
                                var curveParam = 0.0;
                                // Finds the curve parameter nearest each sample point so the curve
                                // can be cut at the input surfaces.
                                newCurve.ClosestPoint(newListOfPoints1[x], out curveParam);
                                newCurveParams.Add(curveParam);
                            }

                            // Pieces are appended per grid position. Later lookups at x *
                            // (count-1) + index treat them as count-1 pieces in surface order for
                            // each grid position.
                            var splitCurve = newCurve.Split(newCurveParams);
                            curveList1.AddRange(splitCurve);
                        }
                    }

                    for (var i = 0; i < normTweenParameters.Count; i++)
                    {
                        Surface newSurface;
                        var sampleListOfPoints = new List<Point3d> { };
                        // Walks grid positions in the same a-major, b-minor order used to build
                        // curveList1, so x matches the construction order.
                        for (var x = 0; x < (maxCountU + 1) * (maxCountV + 1); x++)
                        {
                            // Resample curve
                            curveList1[(x * (listOfSurfaces.Count - 1)) + indexList[i]].Domain = sameDomain;

                            // Get tween points
                            var pointTween1 = curveList1[(x * (listOfSurfaces.Count - 1)) + indexList[i]].PointAtNormalizedLength(tweenParamList[i]);
                            sampleListOfPoints.Add(pointTween1);
                        }

                        // Point order matches the a-major sampling, so rows have maxCountU+1 and
                        // columns maxCountV+1 points. The surface is open in both directions and
                        // uses the largest input degrees.
                        var nurbsSurface = NurbsSurface.CreateThroughPoints(sampleListOfPoints, maxCountU + 1, maxCountV + 1, maxDegreeU, maxDegreeV, false, false);
                        var brepSurface = nurbsSurface.ToBrep();
                        newSurface = brepSurface.Surfaces[0];
                        // Transposes back to undo the initial transpose.
                        newSurface = newSurface.Transpose();
                        listOfTweens.Add(newSurface);
                    }
                }

                // Output is only set on this branch, so the single-surface case leaves it empty.
                DA.SetDataList(0, listOfTweens);
            }
        }

        protected override System.Drawing.Bitmap Icon => Braravel.Properties.Resources.PfTwnThruSrfsIcon;

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while it can still load in existing
        /// definitions.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// A fixed GUID identifies this component type in saved Grasshopper files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("b620faab-06cb-4520-9e37-e743d532418b");
    }
}
