/*
 * Builds intermediate surfaces between each neighboring pair in a surface list, one for every
 * factor per pair, as a Grasshopper component. SolveInstance reads the inputs, transposes every
 * surface, optionally rebuilds and refits them, converts them to NURBS with both domains set to
 * 0–1, then takes one of two paths. Type 0 joins matching isocurves of a pair with ruled surfaces
 * and lofts the curves cut from them at each factor. Types 1–3 interpolate a cubic curve through
 * all surfaces at every grid point and sample the piece belonging to the pair. Lofted or fitted
 * results are transposed back before output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;

namespace Braravel.Components.Components_Surface._2_Surface
{
    /// <summary>
    /// Surfaces and factors are both list inputs, so a single solve sees the whole list and
    /// produces tweens for every neighboring pair.
    /// </summary>
    public class TweenConsecutiveSurfaces_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Sets the display name, nickname and description, and places the component on the
        /// Braravel tab in the Surface panel.
        /// </summary>
        public TweenConsecutiveSurfaces_OBSOLETE()
            : base("Tween Consecutive Surfaces", "TwnConSrfs",
                "Tween consecutively between a set of surfaces, trimmed surfaces will be treated as untrimmed.",
                "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to tween between", GH_ParamAccess.list);
            // Each factor in this list is applied to every neighboring pair. A factor of 0 or 1
            // gives the pair's own surfaces, and values between blend from the earlier surface to
            // the later one.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface at S, 1.0 = Surface at S +1)", GH_ParamAccess.list, 0.5);
            // The integer picks the path in SolveInstance. 0 takes the ruled-and-lofted path,
            // while 1 to 3 select the Chord, ChordSquareRoot and Uniform knot styles for the
            // interpolated curves.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(False = Off, True = On)" + Environment.NewLine + Environment.NewLine + "If true, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature without changing their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Sample Point", "P", "Optional Sample Point match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points per direction) " + Environment.NewLine + Environment.NewLine +
                    "If an integer greater than zero, Sample Point match method is used. When input surfaces are sampled their control points are recreated by equally dividing each direction by the input integer. Sample point results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// Output order is pair first, then factor. For N surfaces and F factors the list holds
        /// (N−1)·F surfaces, e.g. 3 surfaces with factors [0.25, 0.5] give pair 0 at 0.25, pair 0
        /// at 0.5, pair 1 at 0.25 and pair 1 at 0.5.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Surface> surfaces = new List<Surface>();
            DA.GetDataList(0, surfaces);

            List<double> interpolationList = new List<double>();
            DA.GetDataList(1, interpolationList);

            int interpolationType = 0;
            DA.GetData(2, ref interpolationType);

            bool refitMethod = false;
            DA.GetData(3, ref refitMethod);

            int samplePointAmount = 0;
            DA.GetData(4, ref samplePointAmount);

            // Validate surfaces and interpolation
            if (surfaces.Count == 1)
            {
                // A single surface forms no pair, so only a remark is raised and no output data is
                // set for this solve.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Consecutive Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
            }
            else
            {
                // Out-of-range types fall back to 0, which keeps knotList[interpolationType - 1]
                // below within indices 0 to 2.
                if (interpolationType < 0 || interpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationType = 0;
                }

                List<Surface> Tweens = new List<Surface>();

                // Transpose surfaces
                for (int i = 0; i < surfaces.Count; i++)
                {
                    // Transposing swaps u and v, so every later step that works along u (CountU,
                    // isocurve sampling) acts on the input's v direction. Lofted and fitted
                    // results are transposed again so they match the input orientation.
                    surfaces[i] = surfaces[i].Transpose();
                }

                // Sample Point Match - Rebuild surfaces based on input surface before anything else
                if (samplePointAmount > 0)
                {
                    for (int d = 0; d < surfaces.Count; d++)
                    {
                        // Keeps each surface's degrees and sets samplePointAmount control points
                        // in both directions; a null rebuild leaves the surface as it was. This
                        // runs before Refit, so with both options on, the fit acts on the rebuilt
                        // surface.
                        surfaces[d] = surfaces[d].Rebuild(surfaces[d].Degree(0), surfaces[d].Degree(1), samplePointAmount, samplePointAmount) ?? surfaces[d];
                    }
                }

                //Refit Match - refit surfaces if refitMethod is true
                if (refitMethod == true)
                {
                    for (int d = 0; d < surfaces.Count; d++)
                    {
                        // Fits with the same degrees at the document tolerance. A surface that
                        // cannot be fitted is kept unchanged.
                        Surface refitSurface = surfaces[d].Fit(surfaces[d].Degree(0), surfaces[d].Degree(1), GH_Component.DocumentTolerance());
                        if (refitSurface != null)
                        {
                            surfaces[d] = refitSurface;
                        }
                    }
                }

                // Convert to nurbs and set degrees to cubic
                List<NurbsSurface> nurbsSurfaces = new List<NurbsSurface>();
                for (int i = 0; i < surfaces.Count; i++)
                {
                    // A surface of degree 2 or less in either direction is rebuilt as cubic in
                    // both, with three times its control point count per direction; e.g. a 2×2
                    // degree-1 plane becomes a 6×6 cubic. Other surfaces are converted to NURBS as
                    // they are.
                    if (surfaces[i].Degree(0) <= 2 || surfaces[i].Degree(1) <= 2)
                    {
                        NurbsSurface adjust = surfaces[i].Rebuild(3, 3, surfaces[i].ToNurbsSurface().Points.CountU * 3, surfaces[i].ToNurbsSurface().Points.CountV * 3);
                        nurbsSurfaces.Add(adjust);
                    }

                    else
                    {
                        NurbsSurface adjust = surfaces[i].ToNurbsSurface();
                        nurbsSurfaces.Add(adjust);
                    }
                }

                // Normalize Domains
                Interval normalDomain = new Interval(0.0, 1.0);
                // With both domains at 0–1, the same parameter fraction addresses corresponding
                // places on every surface, which all the sampling below relies on.
                for (int i = 0; i < nurbsSurfaces.Count; i++)
                {
                    nurbsSurfaces[i].SetDomain(0, normalDomain);
                    nurbsSurfaces[i].SetDomain(1, normalDomain);
                }

                //Tween Method == 0 Create ruled surfaces between surfaces, then extract specified tweens
                if (interpolationType == 0)
                {
                    for (int s = 0; s < nurbsSurfaces.Count - 1; s++)
                    {
                        // The isocurve count comes from the pair's larger control point span
                        // count. With 4 and 6 points the spans are 3 and 5, so maxCount = 2·5−1 =
                        // 9 and 10 isocurves are taken at u = 0, 1/9, …, 1.
                        int earlyCount = nurbsSurfaces[s].Points.CountU - 1;
                        int laterCount = nurbsSurfaces[s + 1].Points.CountU - 1;
                        int maxCount = earlyCount > laterCount ? earlyCount : laterCount;
                        maxCount = (maxCount * 2) - 1;

                        List<Surface> ruledSrfs = new List<Surface>();

                        //Create ruled surfaces
                        double uIDecimal = 1.0 / maxCount;
                        for (int i = 0; i < maxCount + 1; i++)
                        {
                            double earlyCrvDomain = nurbsSurfaces[s].Domain(0).ParameterAt(i * uIDecimal);
                            double laterCrvDomain = nurbsSurfaces[s + 1].Domain(0).ParameterAt(i * uIDecimal);

                            // IsoCurve direction 1 holds u constant, so each ruled surface joins
                            // the two curves taken at the same u fraction on the earlier and later
                            // surface.
                            Curve earlyCrv = nurbsSurfaces[s].IsoCurve(1, earlyCrvDomain);
                            Curve laterCrv = nurbsSurfaces[s + 1].IsoCurve(1, laterCrvDomain);

                            Surface ruledSrf = NurbsSurface.CreateRuledSurface(earlyCrv, laterCrv);
                            ruledSrfs.Add(ruledSrf);
                        }

                        // The ruled surfaces of a pair are built once and reused for every factor.
                        for (int i = 0; i < interpolationList.Count; i++)
                        {
                            List<Curve> isoCrvs = new List<Curve>();

                            for (int k = 0; k < ruledSrfs.Count; k++)
                            {
                                // Each ruled surface is cut at the factor's fraction of its second
                                // domain. This gives one curve between the pair's curves at that
                                // fraction, and the row of such curves is lofted into the tween.
                                double isoCrvDomain = ruledSrfs[k].Domain(1).ParameterAt(interpolationList[i]);
                                Curve isoCrv = ruledSrfs[k].IsoCurve(0, isoCrvDomain);
                                isoCrvs.Add(isoCrv);
                            }

                            // Exact factors 0 and 1 skip lofting and return the pair's surface
                            // from the surfaces list instead.
                            if (interpolationList[i] == 0.0)
                            {
                                Surface srfToAdd = surfaces[s];
                                Tweens.Add(srfToAdd);
                            }
                            else if (interpolationList[i] == 1.0)
                            {
                                Surface srfToAdd = surfaces[s + 1];
                                Tweens.Add(srfToAdd);
                            }
                            else if (nurbsSurfaces[s].IsClosed(0) && nurbsSurfaces[s + 1].IsClosed(0))
                            {
                                // When both surfaces are closed in u, the curve from u = 1
                                // coincides with the one from u = 0 at the seam. It is dropped,
                                // and the loft is closed to join the ring of curves.
                                isoCrvs.RemoveAt(isoCrvs.Count - 1);
                                Brep seam = Brep.CreateFromLoft(isoCrvs, Point3d.Unset, Point3d.Unset, LoftType.Tight, true)[0];
                                Surface seamSrf = seam.Surfaces[0];
                                seamSrf = seamSrf.Transpose();
                                Tweens.Add(seamSrf);
                            }
                            else if (nurbsSurfaces[s].IsClosed(0) && interpolationList[i] < 0.001)
                            {
                                // The same closed loft is used when only the earlier surface is
                                // closed and the factor is below 0.001, so the tween sits
                                // practically on that surface.
                                isoCrvs.RemoveAt(isoCrvs.Count - 1);
                                Brep seam = Brep.CreateFromLoft(isoCrvs, Point3d.Unset, Point3d.Unset, LoftType.Tight, true)[0];
                                Surface seamSrf = seam.Surfaces[0];
                                seamSrf = seamSrf.Transpose();
                                Tweens.Add(seamSrf);
                            }
                            else if (nurbsSurfaces[s + 1].IsClosed(0) && interpolationList[i] > 0.999)
                            {
                                // This mirrors the previous case for a closed later surface when
                                // the factor is above 0.999.
                                isoCrvs.RemoveAt(isoCrvs.Count - 1);
                                Brep seam = Brep.CreateFromLoft(isoCrvs, Point3d.Unset, Point3d.Unset, LoftType.Tight, true)[0];
                                Surface seamSrf = seam.Surfaces[0];
                                seamSrf = seamSrf.Transpose();
                                Tweens.Add(seamSrf);
                            }
                            else
                            {
                                // This is an open loft. Only the first returned Brep and its first
                                // surface are used, and the transpose restores the input's u and
                                // v.
                                Brep loft = Brep.CreateFromLoft(isoCrvs, Point3d.Unset, Point3d.Unset, LoftType.Tight, false)[0];
                                Surface loftSrf = loft.Surfaces[0];
                                loftSrf = loftSrf.Transpose();
                                Tweens.Add(loftSrf);
                            }
                        }
                    }
                }

                // If Tween Method != 0 create matching polylines on surfaces and sample through interpolated curve
                else
                {
                    // Entry i holds the knot style for type i+1: 1 is Chord, 2 is ChordSquareRoot
                    // and 3 is Uniform.
                    List<CurveKnotStyle> knotList = new List<CurveKnotStyle>();
                    CurveKnotStyle knotStyleChord = CurveKnotStyle.Chord;
                    CurveKnotStyle knotStyleSqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle knotStyleUni = CurveKnotStyle.Uniform;
                    knotList.Add(knotStyleChord);
                    knotList.Add(knotStyleSqrt);
                    knotList.Add(knotStyleUni);

                    List<int> maxUCounts = new List<int>();
                    List<int> maxVCounts = new List<int>();

                    List<int> uDegrees = new List<int>();
                    List<int> vDegrees = new List<int>();

                    // Create poly-divide lengths based off counts
                    for (int i = 0; i < nurbsSurfaces.Count; i++)
                    {
                        // Each surface's span count per direction becomes 2·spans−1 sample
                        // intervals. The maximum over all surfaces, not just one pair, sets one
                        // shared grid, so every tween has the same point count. E.g. CountU values
                        // 4 and 6 give 5 and 9, so uIMax is 9 with 10 rows.
                        int uCount = nurbsSurfaces[i].Points.CountU - 1;
                        int vCount = nurbsSurfaces[i].Points.CountV - 1;
                        uCount = (uCount * 2) - 1;
                        vCount = (vCount * 2) - 1;
                        maxUCounts.Add(uCount);
                        maxVCounts.Add(vCount);
                        int uDegree = nurbsSurfaces[i].Degree(0);
                        int vDegree = nurbsSurfaces[i].Degree(1);
                        uDegrees.Add(uDegree);
                        vDegrees.Add(vDegree);
                    }

                    // Max United count of surfaces will set count of even division across all surfaces
                    int uIMax = maxUCounts.Max();
                    int vIMax = maxVCounts.Max();

                    double uIDecimal = 1.0 / uIMax;
                    double vIDecimal = 1.0 / vIMax;

                    // The fitted tween uses the highest degree found in each direction among all
                    // surfaces.
                    int maxUDegree = uDegrees.Max();
                    int maxVDegree = vDegrees.Max();

                    // Loop order is pair, then factor, then grid point, which gives the same
                    // output order as type 0.
                    for (int s = 0; s < nurbsSurfaces.Count - 1; s++)
                    {
                        for (int t = 0; t < interpolationList.Count; t++)
                        {

                            List<Point3d> ptsToLoft = new List<Point3d>();

                            for (int i = 0; i < uIMax + 1; i++)
                            {
                                for (int j = 0; j < vIMax + 1; j++)
                                {
                                    List<Point3d> ptsToInterpolate = new List<Point3d>();

                                    //Create curve to interpolate from surface points
                                    for (int k = 0; k < nurbsSurfaces.Count; k++)
                                    {
                                        // The same normalized (u, v) is sampled on every surface
                                        // in list order, not only on the pair. The curve therefore
                                        // runs through all surfaces, and neighbors beyond the pair
                                        // shape it.
                                        Point3d ptToInterpolate = nurbsSurfaces[k].PointAt(i * uIDecimal, j * vIDecimal);
                                        ptsToInterpolate.Add(ptToInterpolate);
                                    }

                                    // This is a degree-3 curve through those points, using the
                                    // knot style chosen by the type.
                                    Curve refCrv = Curve.CreateInterpolatedCurve(ptsToInterpolate, 3, knotList[interpolationType - 1]);

                                    //Split curve at points to get segment domain and closest point to selected point, then get point from split curve to input into surface loft

                                    List<double> ptParamList = new List<double>();

                                    // Closest-point parameters of the interior points are
                                    // gathered; the first and last points are the curve ends.
                                    // Splitting at them yields one piece per neighboring pair, so
                                    // piece s runs from surface s to s+1. E.g. 4 surfaces give 2
                                    // split parameters and 3 pieces.
                                    for (int pt = 1; pt < ptsToInterpolate.Count - 1; pt++)
                                    {
                                        double ptParam = 0.0;
                                        refCrv.ClosestPoint(ptsToInterpolate[pt], out ptParam);
                                        ptParamList.Add(ptParam);
                                    }

                                    Curve[] splitCurves = refCrv.Split(ptParamList);
                                    // Piece s gets a 0–1 domain. The point is taken at the
                                    // factor's fraction of that piece's arc length, so 0.5 is the
                                    // midpoint by length rather than by parameter.
                                    splitCurves[s].Domain = normalDomain;

                                    Point3d ptToAdd = splitCurves[s].PointAtNormalizedLength(interpolationList[t]);

                                    ptsToLoft.Add(ptToAdd);
                                }
                            }

                            //Create a surface from the new surface points
                            Brep brpSrf = NurbsSurface.CreateThroughPoints(ptsToLoft, uIMax + 1, vIMax + 1, maxUDegree, maxVDegree, false, false).ToBrep();
                            // The point grid, (uIMax+1) by (vIMax+1), is fitted with the maximum
                            // degrees and left open in both directions. The Brep's first surface
                            // is then transposed back.
                            Surface refSrf = brpSrf.Surfaces[0];
                            refSrf = refSrf.Transpose();
                            Tweens.Add(refSrf);
                        }



                    }
                }
                // This is reached whenever the list does not hold exactly one surface.
                DA.SetDataList(0, Tweens);
            }
        }
        /// <summary>
        /// Returns the toolbar icon from the project resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnConSrfsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the ribbon, while definitions that already
        /// contain it still load it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }
        /// <summary>
        /// This GUID identifies the component in saved definitions and must stay unchanged for them
        /// to resolve.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{63d7e62a-fed6-4f56-be44-65e0f54caaba}"); }
        }
    }
}
