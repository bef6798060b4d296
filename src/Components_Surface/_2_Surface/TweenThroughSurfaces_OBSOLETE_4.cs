/*
 * Builds intermediate surfaces between an ordered list of input surfaces at one or more tween
 * factors, as a Grasshopper component. Every input surface is transposed, optionally rebuilt by
 * point sampling and/or refit, converted to NURBS (rebuilt to cubic when either degree is 2 or
 * less) and given unit domains so equal parameters line up across surfaces. The factors then
 * choose one of three paths. A linear or degree-1 path lofts isocurves taken from ruled strips
 * between neighbouring surfaces. A curved path fits a curve through matching grid points on all
 * surfaces, splits it at each surface and evaluates the piece for the factor's segment. An
 * equalized path evaluates the whole unsplit curve instead. Each result is transposed back before
 * output, so the internal U/V swap does not reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._2_Surface
{
    /// <summary>
    /// Grasshopper component; all work happens in SolveInstance, and the Exposure property keeps it
    /// off the toolbar.
    /// </summary>
    public class TweenThroughSurfaces_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// Passes the display name, nickname, description, tab and panel to the GH_Component base.
        /// </summary>
        public TweenThroughSurfaces_OBSOLETE_4()
          : base("Tween Through Surfaces", "TwnThruSrfs",
              "Tween through a set of surfaces, trimmed surfaces will be treated as untrimmed.",
              "Braravel", "Surface")
        {
        }

        /// <summary>
        /// The order of registration fixes the input indices 0 to 8 that SolveInstance reads, so
        /// inserting or reordering parameters requires renumbering every GetData call.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to tween through", GH_ParamAccess.list);
            // A list, so one call can return several tweens; with no input the single default
            // factor 0.5 is used.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface at S start, 1.0 = Surface at S end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            // Defaults to true, so by default the factor range 0 to 1 is stretched over the whole
            // surface list.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Surface at index 0, Index number of last surface = Surface at last index)" +
                System.Environment.NewLine + System.Environment.NewLine +
                "The tween factor range from one surface to the next surface in the list is:" +
                System.Environment.NewLine +
                "Index number of a surface = the surface at that index, Index number of the next surface = the next surface in the list, factors between the surface index numbers will be the corresponding tweens." +
                System.Environment.NewLine + System.Environment.NewLine +
                "For instance:" +
                System.Environment.NewLine +
                "A tween factor of 2.5 will result in a tween surface halfway between the surface at index 2 and the surface at index 3.",
                GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input surface set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input surface set and the tween path curvature", GH_ParamAccess.item, false);
            // Only odd positive values pass unchanged; SolveInstance adds one to zero or even
            // values after taking the absolute value.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" +
                System.Environment.NewLine + System.Environment.NewLine +
                "0 = Linear" + System.Environment.NewLine +
                "1 = Chord" + System.Environment.NewLine +
                "2 = Square Root" + System.Environment.NewLine +
                "3 = Uniform", GH_ParamAccess.item, 0);
            // Zero or less skips the Fit step; a positive value becomes both the U and V degree
            // passed to Surface.Fit.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." +
                System.Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" +
                System.Environment.NewLine + System.Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, "+
                "and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, " +
                "with curvature based control point distribution.",
                GH_ParamAccess.item, 0);
            // Zero or less skips the sampling rebuild; a positive value becomes both point counts
            // of Surface.Rebuild.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." +
                System.Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " +
                System.Environment.NewLine + System.Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing " +
                "the surface by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.",
                GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // One output surface per factor, in factor order.
            pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surface", GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads all inputs, normalizes the surfaces, converts factors to positions along the tween
        /// path and builds one surface per factor by the branch the flags select.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            ////////////////// DATA ACCESS //////////////////

            List<Surface> inSrfs = new List<Surface>();
            // The returned success flag is ignored; an unconnected input leaves the list empty.
            DA.GetDataList<Surface>(0, inSrfs);

            List<double> inFactor = new List<double>();
            DA.GetDataList<double>(1, inFactor);

            bool inNormalized = false;
            // The registered default (true) is what normally arrives here; the false initializer
            // only remains if GetData fails.
            DA.GetData<bool>(2, ref inNormalized);

            bool inEqualized = false;
            DA.GetData<bool>(3, ref inEqualized);

            bool inWeighted = false;
            DA.GetData<bool>(4, ref inWeighted);

            int inDegree = 0;
            DA.GetData<int>(5, ref inDegree);

            int inInterp = 0;
            DA.GetData<int>(6, ref inInterp);

            int inRefit = 0;
            DA.GetData<int>(7, ref inRefit);

            int inSample = 0;
            DA.GetData<int>(8, ref inSample);

            ////////////////// DATA ACCESS //////////////////

            List<Surface> outSrfs = new List<Surface>();

            // With exactly one surface an error is raised and no output list is set.
            if (inSrfs.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "Tween Through Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
            }
            else
            {

                // Out-of-range interpolation types fall back to 0 (polyline path) rather than
                // failing.
                if (inInterp < 0 || inInterp > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    inInterp = 0;
                }

                // Taking the absolute value first lets a negative odd degree such as -3 be used as
                // 3.
                inDegree = Math.Abs(inDegree);

                // Adding one turns an even or zero degree into the next odd one: 0 becomes 1, 2
                // becomes 3, and -4 becomes 4 after Abs and then 5.
                if (inDegree <= 0 || inDegree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                    "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    inDegree += 1;
                }
                // Mirrors the branch test further down: weighting only has an effect on the curved
                // control-point path, so this warns when the ruled-strip path will be taken
                // instead.
                if ((!(inInterp != 0 && inSrfs.Count >= 3) || inDegree == 1) && inWeighted && !inEqualized)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                Surface tmpSrf;

                // Shared unit interval: surfaces, path curves and their split pieces are all reset
                // to it, so a factor or grid fraction can be used directly as a parameter.
                Interval iDomainUV = new Interval(0.0, 1.0);

                for (int i = 0; i < inSrfs.Count; i++)
                {
                    // The whole computation runs on transposed surfaces, and every output is
                    // transposed again, so results keep the input orientation.
                    inSrfs[i] = inSrfs[i].Transpose();
                }

                if (inSample > 0)
                {
                    for (int i = 0; i < inSrfs.Count; i++)
                    {
                        // Keeps each surface's degrees and sets both point counts to inSample; a
                        // null rebuild keeps the surface as it was.
                        inSrfs[i] = inSrfs[i].Rebuild(inSrfs[i].Degree(0), inSrfs[i].Degree(1), inSample, inSample) ?? inSrfs[i];
                    }
                }

                if (inRefit > 0)
                {
                    for (int i = 0; i < inSrfs.Count; i++)
                    {
                        // Fit runs after sampling, so both can apply in turn; a null fit keeps the
                        // previous surface.
                        Surface tmpFitSrf = inSrfs[i].Fit(inRefit, inRefit, DocumentTolerance());
                        if (tmpFitSrf != null)
                        {
                            inSrfs[i] = tmpFitSrf;
                        }
                    }
                }

                List<NurbsSurface> nSrfs = new List<NurbsSurface>();

                for (int i = 0; i < inSrfs.Count; i++)
                {
                    // Low-degree surfaces become cubic with three times the control points in each
                    // direction, e.g. degree 2 with 4 by 5 points becomes degree 3 with 12 by 15.
                    if (inSrfs[i].Degree(0) <= 2 || inSrfs[i].Degree(1) <= 2)
                    {
                        NurbsSurface nSrf = inSrfs[i].Rebuild(3, 3,
                        inSrfs[i].ToNurbsSurface().Points.CountU * 3, inSrfs[i].ToNurbsSurface().Points.CountV * 3);
                        nSrfs.Add(nSrf);
                    }
                    else
                    {
                        NurbsSurface nSrf = inSrfs[i].ToNurbsSurface();
                        nSrfs.Add(nSrf);
                    }
                }

                for (int i = 0; i < nSrfs.Count; i++)
                {
                    // Unit domains in both directions let PointAt(i * iIncrU, j * iIncrV) hit
                    // corresponding locations on every surface.
                    nSrfs[i].SetDomain(0, iDomainUV);
                    nSrfs[i].SetDomain(1, iDomainUV);
                }

                NurbsCurve tmpCrv = null;

                List<CurveKnotStyle> iKnotStyle = new List<CurveKnotStyle>();

                List<int> iCountU = new List<int>();
                List<int> iCountV = new List<int>();
                List<int> iDegreeU = new List<int>();
                List<int> iDegreeV = new List<int>();

                int iMaxU = 0;
                int iMaxV = 0;

                double iIncrU = 0.0;
                double iIncrV = 0.0;

                int iMaxDegreeU = 0;
                int iMaxDegreeV = 0;

                // The grid sizes and degrees are computed when the equalized path, or a curved or
                // multi-span path, may be needed. The other branches compute their own counts.
                if (inEqualized || !(inInterp == 0 && inSrfs.Count < 3 && inDegree == 1))
                {
                    CurveKnotStyle uniformKnot = CurveKnotStyle.Uniform;
                    CurveKnotStyle chordKnot = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrtKnot = CurveKnotStyle.ChordSquareRoot;
                    // The order Chord, ChordSquareRoot, Uniform lets iKnotStyle[inInterp - 1] map
                    // types 1, 2 and 3 to those knot styles.
                    iKnotStyle.Add(chordKnot);
                    iKnotStyle.Add(sqrtKnot);
                    iKnotStyle.Add(uniformKnot);

                    for (int i = 0; i < nSrfs.Count; i++)
                    {
                        // Spans per direction, later doubled less one to sample more finely than
                        // the control net: 4 U points give 3, then 5, so 6 samples at steps of
                        // 0.2.
                        int countU = nSrfs[i].Points.CountU - 1;
                        int countV = nSrfs[i].Points.CountV - 1;

                        countU = (countU*2)-1;
                        countV = (countV*2)-1;

                        iCountU.Add(countU);
                        iCountV.Add(countV);

                        int degreeU = nSrfs[i].Degree(0);
                        int degreeV = nSrfs[i].Degree(1);

                        iDegreeU.Add(degreeU);
                        iDegreeV.Add(degreeV);
                    }

                    // The largest count over all surfaces sets one shared grid, so every surface
                    // is sampled at the same number of locations.
                    iMaxU = iCountU.Max();
                    iMaxV = iCountV.Max();

                    iIncrU = (1.0 / iMaxU);
                    iIncrV = (1.0 / iMaxV);

                    // The highest degree of any surface is used when the result is rebuilt through
                    // the sampled points.
                    iMaxDegreeU = iDegreeU.Max();
                    iMaxDegreeV = iDegreeV.Max();
                }

                /////////// UNEQUALIZED ///////////

                if (!inEqualized)
                {

                    ////// NORMALIZE FACTOR //////
                    if (inNormalized)
                    {
                        // This names the same list as inFactor, so the mapping below rewrites
                        // inFactor itself and later uses of inFactor see the stretched values.
                        List<double> iIncrEqual = inFactor;

                        double originalMin = 0.0;
                        double originalMax = 1.0;
                        double normalMin = 0.0;
                        double normalMax = (inSrfs.Count - 1);

                        for (int i = 0; i < iIncrEqual.Count; i++)
                        {
                            // Scales 0..1 onto 0..(count - 1): with 4 surfaces a factor of 0.5
                            // becomes 1.5.
                            iIncrEqual[i] = normalMin + (iIncrEqual[i] - originalMin) * (normalMax - normalMin) / (originalMax - originalMin);
                        }
                    }


                    List<int> sIndex = new List<int>();
                    List<double> tIncr = new List<double>();

                    // Splits each factor into a segment index and a local fraction: 1.5 gives
                    // segment 1 at 0.5, anything at or below 0 gives segment 0 at 0, and anything
                    // at or beyond the last index gives the last segment at 1.
                    for (int i = 0; i < inFactor.Count; i++)
                    {
                        int srfInd = 0;
                        double tIn = 0.0;

                        if (inFactor[i] <= 0.0)
                        {
                            srfInd = 0;
                            tIn = 0.0;
                        }
                        else if (inFactor[i] >= inSrfs.Count - 1)
                        {
                            // The last segment runs from surface count - 2 to count - 1, so
                            // clamping here keeps sIndex + 1 a valid surface index.
                            srfInd = inSrfs.Count - 2;
                            tIn = 1.0;
                        }
                        else
                        {
                            // A whole factor such as 2.0 inside the range yields segment 2 at
                            // fraction 0, the start of that segment.
                            srfInd = (int)Math.Floor(inFactor[i]);
                            tIn = inFactor[i] % 1;
                        }

                        sIndex.Add(srfInd);
                        tIncr.Add(tIn);
                    }

                    ////// NORMALIZE FACTOR //////

                    ////// NOT USING CONTROL POINTS //////

                    if (!(inInterp != 0 && inSrfs.Count >= 3) || inDegree == 1)
                    {
                        List<Surface> TwnSrfList = new List<Surface>();

                        for (int i = 0; i < nSrfs.Count; i++)
                        {
                            // Counts are appended to iCountU, so the maximum below also covers any
                            // counts already stored by the grid-size step.
                            int countU = nSrfs[i].Points.CountU - 1;

                            iCountU.Add(countU);
                        }

                        // Same doubling as before: a maximum of 3 spans becomes 5, giving 6 ruled
                        // strips per surface pair.
                        iMaxU = iCountU.Max();
                        iMaxU = (iMaxU * 2) - 1;

                        // Stores the strips pair by pair, so pair i occupies indices (iMaxU + 1) *
                        // i through (iMaxU + 1) * i + iMaxU in TwnSrfList.
                        for (int i = 0; i < nSrfs.Count-1; i++)
                        {
                            iIncrU = 1.0 / iMaxU;
                            for (int j = 0; j < iMaxU+1; j++)
                            {
                                // On the unit domain the parameter equals the fraction, so both
                                // surfaces are cut at the same relative U position.
                                double evaPar = nSrfs[i].Domain(0).ParameterAt(j * iIncrU);
                                double evaPar2 = nSrfs[i + 1].Domain(0).ParameterAt(j * iIncrU);

                                Curve crv1 = nSrfs[i].IsoCurve(1, evaPar);
                                Curve crv2 = nSrfs[i + 1].IsoCurve(1, evaPar2);

                                // Each strip spans between matching V-direction isocurves of
                                // neighbouring surfaces; a cross-section of it at the factor's
                                // fraction gives one loft section.
                                Surface ruled = NurbsSurface.CreateRuledSurface(crv1, crv2);

                                TwnSrfList.Add(ruled);
                            }
                        }

                        // The sections are built for every factor before the checks below, even
                        // where an input surface is returned directly.
                        for (int i = 0; i < inFactor.Count; i++)
                        {
                            List<Curve> evaList = new List<Curve>();
                            for (int j = 0; j < iMaxU+1; j++)
                            {
                                // Picks strip j of the factor's segment and converts the local
                                // fraction tIncr into a parameter on the strip's second direction.
                                double evaPar = TwnSrfList[j + ((iMaxU + 1) * sIndex[i])].Domain(1).ParameterAt(tIncr[i]);
                                Curve crv = TwnSrfList[j + ((iMaxU + 1) * sIndex[i])].IsoCurve(0, evaPar);
                                evaList.Add(crv);
                            }

                            // An exact factor of 0 returns the first surface as prepared by
                            // sampling or refit, not the cubic NURBS copy.
                            if (inFactor[i] == 0.0)
                            {
                                tmpSrf = inSrfs[0];
                                tmpSrf = tmpSrf.Transpose();

                                outSrfs.Add(tmpSrf);
                            }
                            else if (inFactor[i] == Math.Round(inFactor[i],MidpointRounding.AwayFromZero))
                            {
                                // Whole factors return that input surface, with the index clamped
                                // into the list, e.g. 2.0 returns surface 2.
                                tmpSrf = inSrfs[Math.Max(0, Math.Min(inSrfs.Count - 1, (int)Math.Round(inFactor[i], MidpointRounding.AwayFromZero)))];
                                tmpSrf = tmpSrf.Transpose();

                                outSrfs.Add(tmpSrf);
                            }
                            else if (inFactor[i] > inSrfs.Count-1)
                            {
                                // Fractional factors past the last index return the last surface.
                                tmpSrf = inSrfs[inSrfs.Count - 1];
                                tmpSrf = tmpSrf.Transpose();

                                outSrfs.Add(tmpSrf);
                            }
                            else if (nSrfs[sIndex[i]].IsClosed(0) && nSrfs[sIndex[i] + 1].IsClosed(0))
                            {
                                // On surfaces closed in U the last sample at fraction 1 repeats
                                // the first at 0, so it is dropped and the loft is closed instead.
                                evaList.RemoveAt(evaList.Count - 1);

                                // Point3d.Unset gives no start or end point; the first face's
                                // surface of the first returned Brep is used.
                                var loft = Brep.CreateFromLoft(evaList, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);

                                tmpSrf = loft[0].Surfaces[0];
                                tmpSrf = tmpSrf.Transpose();

                                outSrfs.Add(tmpSrf);
                            }
                            else if (nSrfs[sIndex[i]].IsClosed(0) && tIncr[i] < 0.001)
                            {
                                // Also closes the loft when only the segment's start surface is
                                // closed and the fraction is within 0.001 of that surface.
                                evaList.RemoveAt(evaList.Count - 1);

                                var loft = Brep.CreateFromLoft(evaList, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);

                                tmpSrf = loft[0].Surfaces[0];
                                tmpSrf = tmpSrf.Transpose();

                                outSrfs.Add(tmpSrf);
                            }
                            else if (nSrfs[sIndex[i] + 1].IsClosed(0) && tIncr[i] > 0.999)
                            {
                                // Likewise when only the end surface is closed and the fraction is
                                // within 0.001 of it.
                                evaList.RemoveAt(evaList.Count - 1);

                                var loft = Brep.CreateFromLoft(evaList, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);

                                tmpSrf = loft[0].Surfaces[0];
                                tmpSrf = tmpSrf.Transpose();

                                outSrfs.Add(tmpSrf);
                            }
                            else
                            {
                                // Open sections on open surfaces keep every sample and loft
                                // without closing.
                                var loft = Brep.CreateFromLoft(evaList, Point3d.Unset, Point3d.Unset, LoftType.Tight, false);

                                tmpSrf = loft[0].Surfaces[0];
                                tmpSrf = tmpSrf.Transpose();

                                outSrfs.Add(tmpSrf);
                            }
                        }
                    }

                    ////// NOT USING CONTROL POINTS //////

                    else
                    {

                        ////// USING CONTROL POINTS //////

                        List<Curve> curveList = new List<Curve>();

                        // One path curve per grid sample, visited U-major then V, so the flat
                        // curve order matches the point order passed to CreateThroughPoints later.
                        for (int i = 0; i < iMaxU+1; i++)
                        {
                            for (int j = 0; j < iMaxV+1; j++)
                            {
                                List<Point3d> pts = new List<Point3d>();
                                List<double> cPars = new List<double>();
                                Curve[] split;

                                for (int k = 0; k < nSrfs.Count; k++)
                                {
                                    // Gathers the same relative location from each surface in list
                                    // order, so the path runs from the first surface to the last.
                                    Point3d evaPt = nSrfs[k].PointAt(i * iIncrU, j * iIncrV);
                                    pts.Add(evaPt);
                                }

                                if (inInterp == 0)
                                {
                                    Polyline tmpPoly = new Polyline(pts);

                                    tmpCrv = tmpPoly.ToNurbsCurve();
                                }
                                else
                                {
                                    // inDegree is odd and positive here; the knot style follows
                                    // the interpolation type mapping set up above.
                                    Curve tmpInCrv = Curve.CreateInterpolatedCurve(pts, inDegree, iKnotStyle[inInterp - 1]);

                                    tmpCrv = tmpInCrv.ToNurbsCurve();
                                }

                                // The unit domain gives every path curve the same parameter range
                                // before the input points are located on it.
                                tmpCrv.Domain = iDomainUV;

                                for (int k = 0; k < pts.Count; k++)
                                {
                                    double cPar = 0;
                                    // Finds where each input point lies on the path, so the curve
                                    // can be cut exactly at the surfaces.
                                    tmpCrv.ClosestPoint(pts[k], out cPar);
                                    cPars.Add(cPar);
                                }

                                // The indexing below assumes each path curve yields nSrfs.Count -
                                // 1 pieces, one per neighbouring pair, stored in path order.
                                split = tmpCrv.Split(cPars);

                                curveList.AddRange(split);
                            }
                        }

                        for (int i = 0; i < inFactor.Count; i++)
                        {
                            List<Point3d> tempPts = new List<Point3d>();
                            Point3d evaPt = new Point3d();

                            for (int j = 0; j < (iMaxU+1)*(iMaxV+1); j++)
                            {
                                // Piece sIndex of grid curve j sits at j * (count - 1) + sIndex;
                                // its domain is reset to 0..1 so the local fraction spans the
                                // whole piece.
                                curveList[j * (nSrfs.Count - 1) + sIndex[i]].Domain = iDomainUV;
                                // Weighted evaluation follows the curve's parameterization, so
                                // spacing reflects knot style and curvature rather than length.
                                if (inWeighted)
                                {
                                    evaPt = curveList[j * (nSrfs.Count - 1) + sIndex[i]].PointAt(tIncr[i]);
                                }
                                else
                                {
                                    // Unweighted evaluation uses arc length, so a fraction of 0.5
                                    // lands halfway along the piece.
                                    evaPt = curveList[j * (nSrfs.Count - 1) + sIndex[i]].PointAtNormalizedLength(tIncr[i]);
                                }
                                tempPts.Add(evaPt);
                            }

                            // Rebuilds a surface through the (iMaxU + 1) by (iMaxV + 1) sampled
                            // points at the highest input degrees, open in both directions.
                            Brep resultBrep = NurbsSurface.CreateThroughPoints(tempPts, iMaxU+1, iMaxV+1,
                                iMaxDegreeU, iMaxDegreeV, false, false).ToBrep();

                            tmpSrf = resultBrep.Surfaces[0];
                            // Undoes the transpose applied to the inputs at the start.
                            tmpSrf = tmpSrf.Transpose();

                            outSrfs.Add(tmpSrf);
                        }

                        ////// USING CONTROL POINTS //////

                    }
                }

                /////////// UNEQUALIZED ///////////

                ///////////////////////// EQUALIZED /////////////////////////

                else
                {
                    ////// NORMALIZE EQUAL FACTOR //////
                    List<double> iIncrEqual = inFactor;

                    // When factors are given by index, dividing by count - 1 maps them to the
                    // whole-path range: with 4 surfaces, 1.5 becomes 0.5.
                    if (!inNormalized)
                    {
                        double originalMin = 0.0;
                        double originalMax = (inSrfs.Count - 1);
                        double normalMin = 0.0;
                        double normalMax = 1.0;

                        for (int i = 0; i < iIncrEqual.Count; i++)
                        {
                            // As in the unequalized branch, this writes into inFactor through the
                            // shared list reference.
                            iIncrEqual[i] = normalMin + (iIncrEqual[i] - originalMin) * (normalMax - normalMin) / (originalMax - originalMin);
                        }
                    }

                    ////// NORMALIZE EQUAL FACTOR //////

                    ////// CURVE THROUGH LOCATIONS USING CONTROL POINTS //////

                    List<NurbsCurve> curveList = new List<NurbsCurve>();

                    // Same grid and interpolation as the control-point branch, but the curves are
                    // left unsplit so factors are measured along the full path.
                    for (int i = 0; i < iMaxU + 1; i++)
                    {
                        for (int j = 0; j < iMaxV + 1; j++)
                        {
                            List<Point3d> pts = new List<Point3d>();

                            for (int k = 0; k < nSrfs.Count; k++)
                            {
                                Point3d evaPt = nSrfs[k].PointAt(i * iIncrU, j * iIncrV);
                                pts.Add(evaPt);
                            }

                            if (inInterp == 0)
                            {
                                Polyline tmpPoly = new Polyline(pts);

                                tmpCrv = tmpPoly.ToNurbsCurve();
                            }
                            else
                            {
                                Curve tmpInCrv = Curve.CreateInterpolatedCurve(pts, inDegree, iKnotStyle[inInterp - 1]);

                                tmpCrv = tmpInCrv.ToNurbsCurve();
                            }

                            // A unit domain lets the 0..1 factor be used directly as a parameter
                            // in the weighted case.
                            tmpCrv.Domain = iDomainUV;

                            curveList.Add(tmpCrv);
                        }
                    }

                    ////// CURVE THROUGH LOCATIONS USING CONTROL POINTS //////

                    ////// USING EQUAL FACTOR //////

                    for (int i = 0; i < inFactor.Count; i++)
                    {
                        List<Point3d> tempPts = new List<Point3d>();
                        Point3d evaPt = new Point3d();

                        // Grid curves are stored in the same U-major order as the points
                        // CreateThroughPoints expects.
                        for (int j = 0; j < (iMaxU + 1) * (iMaxV + 1); j++)
                        {
                            if (inWeighted)
                            {
                                // Parameter-based evaluation along the whole path; the input
                                // surfaces need not fall at whole fractions of it.
                                evaPt = curveList[j].PointAt(iIncrEqual[i]);
                            }
                            else
                            {
                                // Arc-length evaluation spreads tweens evenly along each path
                                // regardless of where the inputs lie.
                                evaPt = curveList[j].PointAtNormalizedLength(iIncrEqual[i]);
                            }
                            tempPts.Add(evaPt);
                        }

                        // Built with the same grid counts and maximum degrees as the unequalized
                        // control-point result.
                        Brep resultBrep = NurbsSurface.CreateThroughPoints(tempPts, iMaxU + 1, iMaxV + 1,
                            iMaxDegreeU, iMaxDegreeV, false, false).ToBrep();

                        tmpSrf = resultBrep.Surfaces[0];
                        // Restores the input orientation before output.
                        tmpSrf = tmpSrf.Transpose();

                        outSrfs.Add(tmpSrf);
                    }

                    ////// USING EQUAL FACTOR //////
                }

                ///////////////////////// EQUALIZED /////////////////////////
                DA.SetDataList(0, outSrfs);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Icon taken from the project's embedded resources.
                return Properties.Resources.PfTwnThruSrfsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component off the toolbar while existing definitions
                // that use it still load.
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper uses this fixed ID to match saved definitions to the component, so
                // it must not change.
                return new Guid("05549ae1-edd8-4e81-a5b5-8615d8d1d839");
            }
        }
    }
}
