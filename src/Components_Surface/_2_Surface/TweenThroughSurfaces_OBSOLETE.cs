/*
 * Builds one intermediate surface from an ordered surface list. The integer part of a single
 * factor picks a neighboring pair, and its fraction sets the position between them. Surfaces are
 * prepared in the same way as in the consecutive tween component: transposed, optionally rebuilt
 * and refit, made cubic NURBS, and given 0–1 domains. Type 0 lofts isocurves cut from ruled
 * surfaces between the chosen pair. Types 1–3 sample, at each grid point, the pair's piece of a
 * cubic curve interpolated through all surfaces. The result is transposed back and output as a
 * single item.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;

namespace Braravel.Components.Components_Surface._2_Surface
{
    /// <summary>
    /// The factor is one value spanning the whole list, so a single solve produces one surface
    /// rather than a list.
    /// </summary>
    public class TweenThroughSurfaces_OBSOLETE : GH_Component
    {
        public TweenThroughSurfaces_OBSOLETE()
            : base("Tween Through Surfaces", "TwnThruSrfs",
                "Tween through a set of surfaces, trimmed surfaces will be treated as untrimmed.",
                "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to tween through", GH_ParamAccess.list);
            // The factor is in list-index units, so 2.5 lies halfway from surface 2 to surface 3.
            // Values outside 0 to the last index are clamped in SolveInstance.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface at index 0, Index number of last surface = Surface at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one surface to the next surface in the list is:" + Environment.NewLine + "Index number of a surface = the surface at that index, Index number of the next surface = the next surface in the list, numbers between the surface index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween surface halfway between the surface at index 2 and the surface at index 3.", GH_ParamAccess.item, 0.5);
            // 0 selects the ruled-and-lofted path; 1 to 3 pick the Chord, ChordSquareRoot and
            // Uniform knot styles. Other values are reset to 0 with a warning.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(False = Off, True = On)" + Environment.NewLine + Environment.NewLine + "If true, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature without changing their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Sample Point", "P", "Optional Sample Point match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points per direction) " + Environment.NewLine + Environment.NewLine +
                    "If an integer greater than zero, Sample Point match method is used. When input surfaces are sampled their control points are recreated by equally dividing each direction by the input integer. Sample point results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output is a single item because exactly one pair and fraction are evaluated.
            pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Surface> surfaces = new List<Surface>();
            DA.GetDataList(0, surfaces);

            double interpolation = 0.0;
            DA.GetData(1, ref interpolation);

            int interpolationType = 0;
            DA.GetData(2, ref interpolationType);

            bool refitMethod = false;
            DA.GetData(3, ref refitMethod);

            int samplePointAmount = 0;
            DA.GetData(4, ref samplePointAmount);

            // Validate surfaces and interpolation
            if (surfaces.Count == 1)
            {
                // One surface forms no pair, so only a remark is raised and the output is left
                // unset.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Through Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
            }
            else
            {
                // Resetting to 0 keeps knotList[interpolationType - 1] within its three entries.
                if (interpolationType < 0 || interpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationType = 0;
                }

                Surface refTween = null;

                // Transpose surfaces
                for (int i = 0; i < surfaces.Count; i++)
                {
                    // After this swap, CountU and u sampling below act on the input's v direction.
                    // Lofted and fitted results are transposed again before output.
                    surfaces[i] = surfaces[i].Transpose();
                }

                // Sample Point Match - Rebuild surfaces based on input surface before anything else
                if (samplePointAmount > 0)
                {
                    for (int d = 0; d < surfaces.Count; d++)
                    {
                        // Rebuilds with unchanged degrees and samplePointAmount control points per
                        // direction, keeping the surface when the rebuild returns null. Refit then
                        // acts on the rebuilt surface if both options are on.
                        surfaces[d] = surfaces[d].Rebuild(surfaces[d].Degree(0), surfaces[d].Degree(1), samplePointAmount, samplePointAmount) ?? surfaces[d];
                    }
                }

                //Refit Match - refit surfaces if refitMethod is true
                if (refitMethod == true)
                {
                    for (int d = 0; d < surfaces.Count; d++)
                    {
                        // Fits within the document tolerance at the same degrees; failures leave
                        // the surface as it was.
                        Surface refitSurface = surfaces[d].Fit(surfaces[d].Degree(0), surfaces[d].Degree(1), GH_Component.DocumentTolerance());
                        if (refitSurface != null)
                        {
                            surfaces[d] = refitSurface;
                        }
                    }
                }

                //Set decimals for interpolation on follow on surfaces
                int earlySrf = 0;
                // Maps the factor to the index of the earlier surface in the pair and a 0–1
                // fraction between the two surfaces.
                double interDecimal = 0.0;

                // Zero or negative factors clamp to the first surface, e.g. −1 yields surface 0
                // itself.
                if (interpolation <= 0)
                {
                    earlySrf = 0;
                    interDecimal = 0.0;
                }
                else if (interpolation >= surfaces.Count - 1)
                {
                    // Factors at or past the last index clamp to the end of the last pair. E.g.
                    // with 4 surfaces, both 3 and 7 give pair 2–3 at fraction 1, i.e. surface 3.
                    earlySrf = surfaces.Count - 2;
                    interDecimal = 1.0;
                }
                else
                {
                    // The integer part selects the pair and the remainder is the fraction. E.g.
                    // 2.5 gives pair 2–3 at 0.5, while 2.0 gives fraction 0, i.e. surface 2
                    // itself.
                    earlySrf = (int)Math.Floor(interpolation);
                    interDecimal = interpolation % 1;
                }

                // Convert to nurbs and set degrees to cubic
                List<NurbsSurface> nurbsSurfaces = new List<NurbsSurface>();
                for (int i = 0; i < surfaces.Count; i++)
                {
                    if (surfaces[i].Degree(0) <= 2 || surfaces[i].Degree(1) <= 2)
                    {
                        // Surfaces of degree 2 or less in either direction become cubic in both,
                        // with three times the control points per direction; e.g. 2×2 becomes 6×6.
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
                for (int i = 0; i < nurbsSurfaces.Count; i++)
                {
                    // Shared 0–1 domains let identical parameter fractions address matching places
                    // on every surface.
                    nurbsSurfaces[i].SetDomain(0, normalDomain);
                    nurbsSurfaces[i].SetDomain(1, normalDomain);
                }

                //Tween Method == 0 Create ruled surfaces between surfaces, then extract specified tween
                if (interpolationType == 0)
                {
                    //Interpolation Values
                    NurbsSurface earlySrfNurb = nurbsSurfaces[earlySrf];
                    // In type 0 only this pair is used, so other surfaces in the list have no
                    // effect on the result.
                    NurbsSurface laterSrfNurb = nurbsSurfaces[earlySrf + 1];

                    int earlyCount = earlySrfNurb.Points.CountU - 1;
                    int laterCount = laterSrfNurb.Points.CountU - 1;
                    int maxCount = earlyCount > laterCount ? earlyCount : laterCount;
                    // With 4 and 6 u control points the spans are 3 and 5, so maxCount = 9 and 10
                    // isocurves are sampled at u = 0, 1/9, …, 1.
                    maxCount = (maxCount * 2) - 1;

                    List<Curve> isoCrvs = new List<Curve>();

                    //Create ruled surfaces and extract their iso curves
                    double uIDecimal = 1.0 / maxCount;
                    for (int i = 0; i < maxCount + 1; i++)
                    {
                        double earlyCrvDomain = earlySrfNurb.Domain(0).ParameterAt(i * uIDecimal);
                        double laterCrvDomain = laterSrfNurb.Domain(0).ParameterAt(i * uIDecimal);

                        Curve earlyCrv = earlySrfNurb.IsoCurve(1, earlyCrvDomain);
                        Curve laterCrv = laterSrfNurb.IsoCurve(1, laterCrvDomain);

                        // The ruled surface joins the constant-u isocurves taken at the same
                        // fraction on both surfaces. It is cut at once at interDecimal along its
                        // second domain, so only the cut curve is kept.
                        Surface ruledSrf = NurbsSurface.CreateRuledSurface(earlyCrv, laterCrv);

                        double isoCrvDomain = ruledSrf.Domain(1).ParameterAt(interDecimal);
                        Curve isoCrv = ruledSrf.IsoCurve(0, isoCrvDomain);

                        isoCrvs.Add(isoCrv);
                    }

                    // A fraction of exactly 0 or 1 skips lofting and returns the prepared surface,
                    // transposed back to the input orientation.
                    if (interDecimal == 0.0)
                    {
                        refTween = surfaces[earlySrf].Transpose();
                    }
                    else if (interDecimal == 1.0)
                    {
                        refTween = surfaces[earlySrf + 1].Transpose();
                    }
                    else if (earlySrfNurb.IsClosed(0) && laterSrfNurb.IsClosed(0))
                    {
                        // When both surfaces are closed in u, the last curve repeats the first at
                        // the seam. It is removed, and the loft is closed.
                        isoCrvs.RemoveAt(isoCrvs.Count - 1);
                        Brep seam = Brep.CreateFromLoft(isoCrvs, Point3d.Unset, Point3d.Unset, LoftType.Tight, true)[0];
                        refTween = seam.Surfaces[0];
                        refTween = refTween.Transpose();
                    }
                    else if (earlySrfNurb.IsClosed(0) && interDecimal < 0.001)
                    {
                        // The closed loft is also used when only the earlier surface is closed and
                        // the fraction is below 0.001.
                        isoCrvs.RemoveAt(isoCrvs.Count - 1);
                        Brep seam = Brep.CreateFromLoft(isoCrvs, Point3d.Unset, Point3d.Unset, LoftType.Tight, true)[0];
                        refTween = seam.Surfaces[0];
                        refTween = refTween.Transpose();
                    }
                    else if (laterSrfNurb.IsClosed(0) && interDecimal > 0.999)
                    {
                        // The same applies for a closed later surface when the fraction is above
                        // 0.999.
                        isoCrvs.RemoveAt(isoCrvs.Count - 1);
                        Brep seam = Brep.CreateFromLoft(isoCrvs, Point3d.Unset, Point3d.Unset, LoftType.Tight, true)[0];
                        refTween = seam.Surfaces[0];
                        refTween = refTween.Transpose();
                    }
                    else
                    {
                        // This is an open loft. Only the first Brep and its first surface are
                        // kept, and the transpose restores u and v.
                        Brep loft = Brep.CreateFromLoft(isoCrvs, Point3d.Unset, Point3d.Unset, LoftType.Tight, false)[0];
                        refTween = loft.Surfaces[0];
                        refTween = refTween.Transpose();
                    }
                }

                // If Tween Method != 0 create matching polylines on surfaces and sample through interpolated curve
                else
                {
                    // Entry i holds the knot style for type i+1: Chord, ChordSquareRoot or
                    // Uniform.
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
                        // Each surface contributes 2·spans−1 sample intervals per direction. The
                        // maximum over all surfaces sets one shared grid; e.g. CountU values 4 and
                        // 6 give 5 and 9, so the grid has 10 rows.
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

                    // The fitted surface takes the highest degree found in each direction across
                    // all surfaces.
                    int maxUDegree = uDegrees.Max();
                    int maxVDegree = vDegrees.Max();

                    List<Point3d> ptsToLoft = new List<Point3d>();

                    for (int i = 0; i < uIMax + 1; i++)
                    {
                        for (int j = 0; j < vIMax + 1; j++)
                        {
                            List<Point3d> ptsToInterpolate = new List<Point3d>();

                            //Create curve to interpolate from surface points
                            for (int k = 0; k < nurbsSurfaces.Count; k++)
                            {
                                // Unlike type 0, every surface is sampled at the same (u, v), so
                                // the whole list shapes the curve and the tween.
                                Point3d ptToInterpolate = nurbsSurfaces[k].PointAt(i * uIDecimal, j * vIDecimal);
                                ptsToInterpolate.Add(ptToInterpolate);
                            }

                            // This is a degree-3 curve through the samples in list order, using
                            // the chosen knot style.
                            Curve refCrv = Curve.CreateInterpolatedCurve(ptsToInterpolate, 3, knotList[interpolationType - 1]);

                            //Split curve at points to get segment domain and closest point to selected point, then get point from split curve to input into surface loft

                            List<double> ptParamList = new List<double>();

                            // Interior sample points are located on the curve by closest point,
                            // skipping the ends. Splitting there gives one piece per pair, so 4
                            // surfaces give 2 parameters and 3 pieces.
                            for (int pt = 1; pt < ptsToInterpolate.Count - 1; pt++)
                            {
                                double ptParam = 0.0;
                                refCrv.ClosestPoint(ptsToInterpolate[pt], out ptParam);
                                ptParamList.Add(ptParam);
                            }

                            Curve[] splitCurves = refCrv.Split(ptParamList);
                            // Piece earlySrf runs from the earlier to the later surface of the
                            // chosen pair. The point is taken at interDecimal of its arc length,
                            // so 0.5 is the midpoint by length.
                            splitCurves[earlySrf].Domain = normalDomain;

                            Point3d ptToAdd = splitCurves[earlySrf].PointAtNormalizedLength(interDecimal);

                            ptsToLoft.Add(ptToAdd);
                        }
                    }

                    //Create a surface from the new surface points
                    Brep brpSrf = NurbsSurface.CreateThroughPoints(ptsToLoft, uIMax + 1, vIMax + 1, maxUDegree, maxVDegree, false, false).ToBrep();
                    // The (uIMax+1) by (vIMax+1) point grid is fitted open in both directions, and
                    // its first surface is used.
                    refTween = brpSrf.Surfaces[0];
                    refTween = refTween.Transpose();
                }
                // Whichever branch ran, refTween holds the single result here.
                DA.SetData(0, refTween);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Returns the toolbar icon from the project resources.
                return Braravel.Properties.Resources.PfTwnThruSrfsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure removes the component from the ribbon, while existing
                // definitions can still load it.
                return GH_Exposure.hidden;
            }
        }
        public override Guid ComponentGuid
        {
            // This GUID ties saved definitions to this component, so changing it would leave them
            // unresolved.
            get { return new Guid("{d7253ee9-8412-44d3-8526-8892a82f4716}"); }
        }
    }
}
