/*
 * Builds intermediate surfaces between each consecutive pair of input surfaces, one per tween
 * factor, as a Grasshopper component. The inputs are transposed, optionally rebuilt by point
 * sampling and/or refit, converted to NURBS (rebuilding any with a degree of 2 or less at degree
 * 3), and given 0..1 domains. Then one of two paths runs. The ruled path lofts section curves cut
 * from ruled surfaces between matching isocurves. The point-matrix path samples every surface on a
 * shared UV grid, runs a tween path curve through each set of samples and fits a surface through
 * points taken on the current pair's segment. Every result is transposed back before output.
 */
using System.Collections.Generic;
using System.Linq;

using System;
using System.Drawing;

using Grasshopper.Kernel;

using Rhino.Geometry;

using Point3d = Rhino.Geometry.Point3d;

namespace Braravel.Components.Components_Surface._2_Surface
{
    /// <summary>
    /// Keeps no fields, so each solution depends only on the seven inputs, whose registration order
    /// fixes the indices read in SolveInstance.
    /// </summary>
    public class TweenConsecutiveSurfaces_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenConsecutiveSurfaces class.
        /// </summary>
        public TweenConsecutiveSurfaces_OBSOLETE_4()
            : base("Tween Consecutive Surfaces", "TwnConSrfs",
                "Tween consecutively between a set of surfaces, trimmed surfaces will be treated as untrimmed.",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Index 0; SolveInstance replaces each list entry in place with transposed, rebuilt or
            // refit versions before tweening.
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to tween between", GH_ParamAccess.list);

            // Index 1; a list, so every pair yields one tween per factor, and exactly 0 or 1
            // return the processed input surface instead of a computed tween.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface at S, 1.0 = Surface at S +1)",
                GH_ParamAccess.list, 0.5);

            // Index 2; only the point-matrix path reads this, choosing a parameter-based point
            // over an arc-length-based one.
            pManager.AddBooleanParameter("Weighted", "W",
                "If True, tween distribution is weighted by the input surface set and the tween path curvature", GH_ParamAccess.item,
                false);

            // Index 3; SolveInstance takes the absolute value and raises an even result by one, so
            // 0 becomes 1 and -4 becomes 5.
            pManager.AddIntegerParameter("Degree", "D",
                "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);

            // Index 4; values 1 to 3 select the knot styles stored at knotStyles[I-1]; anything
            // outside 0..3 is reset to 0.
            pManager.AddIntegerParameter("Interpolation Type", "I",
                "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" +
                Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine +
                "3 = Uniform", GH_ParamAccess.item, 0);

            // Index 5; applied after point sampling when both are on, as the degree in both
            // directions of Surface.Fit at document tolerance.
            pManager.AddIntegerParameter("Refit", "R",
                "Optional Refit match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine +
                Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.",
                GH_ParamAccess.item, 0);

            // Index 6; used as the control point count in both directions while each surface keeps
            // its own degrees.
            pManager.AddIntegerParameter("Point Sample", "P",
                "Optional Point Sample match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine +
                Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.",
                GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // One flat list, ordered by pair and then by factor within each pair.
            pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surfaces", GH_ParamAccess.list);
        }
        
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Locals keep these initial values if retrieval fails; a Degree left at 0 is later
            // raised to 1, which forces the ruled path.
            List<Surface> S = new List<Surface>();
            DA.GetDataList(0, S);

            List<double> F = new List<double>();
            DA.GetDataList(1, F);

            bool W = false;
            DA.GetData(2, ref W);

            int D = 0;
            DA.GetData(3, ref D);

            int I = 0;
            DA.GetData(4, ref I);

            int R = 0;
            DA.GetData(5, ref R);

            int P = 0;
            DA.GetData(6, ref P);

            List<Surface> tweenOutput = new List<Surface>();

            // Only a count of exactly one stops the solution; an empty list passes through and
            // produces an empty output.
            if (S.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Tween Consecutive Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
                return;
            }

            if (I < 0 || I > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                I = 0;
            }

            // D=0 fails the test and becomes 1; D=6 becomes 7; D=3 passes unchanged.
            D = Math.Abs(D);
            if (D <= 0 || D % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                    "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                D = D + 1;
            }

            // Same test that later selects the ruled path, which never reads W, so the flag is
            // reported as having no effect there.
            if ((!(I != 0 && S.Count >= 3) || D == 1) && W)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
            }

            Surface s;
            // Shared 0..1 domain so that fractional parameters address the same relative position
            // on every surface.
            Interval interval = new Interval(0.0, 1.0);

            //Transpose Surfaces
            for (int sn = 0; sn < S.Count; sn++)
            {
                // Swaps U and V on every input; each output is transposed again, so the tween
                // directions below run across the transposed layout.
                S[sn] = S[sn].Transpose();
            }

            //Point Sample Match
            if (P > 0)
            {
                for (int a = 0; a < S.Count; a++)
                {
                    // A null rebuild leaves the surface as it was.
                    NurbsSurface sampled = S[a].Rebuild(S[a].Degree(0), S[a].Degree(1), P, P);
                    if (sampled != null)
                    {
                        S[a] = sampled;
                    }
                }
            }

            //Refit Surface Match
            if (R > 0)
            {
                for (int a = 0; a < S.Count; a++)
                {
                    // A null fit leaves the surface as it was.
                    Surface B = S[a].Fit(R, R, DocumentTolerance());
                    if (B != null)
                    {
                        S[a] = B;
                    }
                }
            }

            //Convert surface degree and turn surfaces into nurbs surfaces with degree 3 caps for non-linear interpolation
            List<NurbsSurface> nurbsSurfaceInputs = new List<NurbsSurface>();
            for (int srf = 0; srf < S.Count; srf++)
            {
                // Either direction at degree 2 or less triggers a degree-3 rebuild with three
                // times the control points, e.g. 4 by 5 points become 12 by 15; the ToNurbsSurface
                // call gives those counts.
                if (S[srf].Degree(0) <= 2 || S[srf].Degree(1) <= 2)
                {
                    NurbsSurface temp = S[srf].Rebuild(3, 3, S[srf].ToNurbsSurface().Points.CountU * 3, S[srf].ToNurbsSurface().Points.CountV * 3);
                    nurbsSurfaceInputs.Add(temp);
                }
                else
                {
                    NurbsSurface temp = S[srf].ToNurbsSurface();
                    nurbsSurfaceInputs.Add(temp);
                }
            }

            for (int set = 0; set < nurbsSurfaceInputs.Count; set++)
            {
                // Both directions are reset so ParameterAt and PointAt below can use plain
                // fractions.
                nurbsSurfaceInputs[set].SetDomain(0, interval);
                nurbsSurfaceInputs[set].SetDomain(1, interval);
            }


            NurbsCurve tweenPathCurve = null;
            List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();

            // In the point-matrix path D is never 1, so this list is always filled there; index 0
            // is Chord, 1 ChordSquareRoot, 2 Uniform.
            if (!(I == 0 && S.Count < 3) || D != 1)
            {
                CurveKnotStyle knotStyleChord = CurveKnotStyle.Chord;
                CurveKnotStyle knotStyleSqrt = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle knotStyleUniform = CurveKnotStyle.Uniform;
                knotStyles.Add(knotStyleChord);
                knotStyles.Add(knotStyleSqrt);
                knotStyles.Add(knotStyleUniform);
            }


            // Ruled path when interpolation is linear, fewer than three surfaces are given, or the
            // degree is 1; otherwise the point-matrix path.
            if (!(I != 0 && S.Count >= 3) || D == 1)
            {
                for (int srf = 0; srf < nurbsSurfaceInputs.Count - 1; srf++)
                {

                    int maxRulingCount = nurbsSurfaceInputs[srf].Points.CountU - 1;
                    int maxRulingCount2 = nurbsSurfaceInputs[srf + 1].Points.CountU - 1;

                    // Ruling count comes from the pair's larger U span count, doubled minus one:
                    // CountU of 4 and 6 give 3 and 5, so 5 becomes 9, a step of 1/9 and 10 rulings
                    // at u = 0, 1/9, ..., 1.
                    int maxRulingCount3 =  maxRulingCount > maxRulingCount2 ? maxRulingCount : maxRulingCount2;
                    maxRulingCount3 = (maxRulingCount3 * 2) - 1;

                    List<Surface> rulingSrfSet = new List<Surface>();
                    double divisions = 1.0 / (maxRulingCount3);

                    //create ruling surfaces
                    for (int ruleSrfIndex = 0; ruleSrfIndex < maxRulingCount3 + 1; ruleSrfIndex++)
                    {
                        // Both domains are 0..1, so each surface is cut at the same normalized u.
                        double uCurve1 = nurbsSurfaceInputs[srf].Domain(0).ParameterAt(ruleSrfIndex * divisions);
                        double uCurve2 = nurbsSurfaceInputs[srf + 1].Domain(0).ParameterAt(ruleSrfIndex * divisions);


                        // Direction 1 keeps u fixed, giving the curve that runs along the
                        // surface's second direction at that u.
                        Curve curveIso1 = nurbsSurfaceInputs[srf].IsoCurve(1, uCurve1);
                        Curve curveIso2 = nurbsSurfaceInputs[srf + 1].IsoCurve(1, uCurve2);


                        // Joins matching isocurves of the two surfaces; one ruled surface per
                        // ruling position.
                        Surface ruleSrfTemp = NurbsSurface.CreateRuledSurface(curveIso1, curveIso2);
                        rulingSrfSet.Add(ruleSrfTemp);
                    }

                    //loop once per tween factor (F)
                    for (int tween = 0; tween < F.Count; tween++)
                    {
                        //create new set to store iso curves in
                        List<Curve> isoCurves = new List<Curve>();

                        //extract iso curves from the ruling surfaces
                        for (int ruleSrf = 0; ruleSrf < rulingSrfSet.Count; ruleSrf++)
                        {
                            // Reads each ruled surface at fraction F of its second-direction
                            // domain and takes the isocurve there, giving one section curve per
                            // ruling; the factor is not clamped on this path.
                            double v = rulingSrfSet[ruleSrf].Domain(1).ParameterAt(F[tween]);
                            Curve c = rulingSrfSet[ruleSrf].IsoCurve(0, v);
                            isoCurves.Add(c);
                        }

                        //Create Tween with options.
                        if (F[tween] == 0)
                        {
                            s = S[srf];
                            s = s.Transpose();
                            tweenOutput.Add(s);
                        }
                        else if (F[tween] == 1)
                        {
                            s = S[srf + 1];
                            s = s.Transpose();
                            tweenOutput.Add(s);
                        }
                        else if (nurbsSurfaceInputs[srf].IsClosed(0) && nurbsSurfaceInputs[srf + 1].IsClosed(0))
                        {
                            isoCurves.RemoveAt(isoCurves.Count - 1);
                            Brep[] brepTemp = Brep.CreateFromLoft(isoCurves, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                            s = brepTemp[0].Surfaces[0];
                            s = s.Transpose();
                            tweenOutput.Add(s);
                        }
                        else if (nurbsSurfaceInputs[srf].IsClosed(0) && F[tween] < .001)
                        {
                            isoCurves.RemoveAt(isoCurves.Count - 1);
                            Brep[] brepTemp = Brep.CreateFromLoft(isoCurves, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                            s = brepTemp[0].Surfaces[0];
                            s = s.Transpose();
                            tweenOutput.Add(s);
                        }
                        else if (nurbsSurfaceInputs[srf + 1].IsClosed(0) && F[tween] > .999)
                        {
                            isoCurves.RemoveAt(isoCurves.Count - 1);
                            Brep[] brepTemp = Brep.CreateFromLoft(isoCurves, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                            s = brepTemp[0].Surfaces[0];
                            s = s.Transpose();
                            tweenOutput.Add(s);
                        }
                        else
                        {
                            // Open loft through every section; the first surface of the first
                            // resulting brep is taken.
                            Brep[] brepTemp = Brep.CreateFromLoft(isoCurves, Point3d.Unset, Point3d.Unset, LoftType.Tight, false);
                            s = brepTemp[0].Surfaces[0];
                            s = s.Transpose();
                            tweenOutput.Add(s);
                        }
                    }
                }
            }
            else
            {
                //create tweening matrix of points based off max control point count
                List<int> uIntervalCountList = new List<int>();
                List<int> vIntervalCountList = new List<int>();
                List<int> degreeU = new List<int>();
                List<int> degreeV = new List<int>();

                for (int maxIntervals = 0; maxIntervals < nurbsSurfaceInputs.Count; maxIntervals++)
                {
                    // Per surface, span count doubled minus one in each direction; CountU of 4 and
                    // 7 give 5 and 11, so the grid below uses maxU = 11, a step of 1/11 and 12
                    // rows.
                    int i = nurbsSurfaceInputs[maxIntervals].Points.CountU - 1;
                    int i2 = nurbsSurfaceInputs[maxIntervals].Points.CountV - 1;
                    i = (i*2) -1;
                    i2 = (i2 * 2) - 1;
                    uIntervalCountList.Add(i);
                    vIntervalCountList.Add(i2);

                    int degreeIu = nurbsSurfaceInputs[maxIntervals].Degree(0);
                    int degreeIv = nurbsSurfaceInputs[maxIntervals].Degree(1);
                    degreeU.Add(degreeIu);
                    degreeV.Add(degreeIv);
                }

                int maxU = uIntervalCountList.Max();
                int maxV = vIntervalCountList.Max();

                double maxUF = 1.0/maxU;
                double maxVF = 1.0/maxV;

                // The output surface uses the highest degree found among all inputs in each
                // direction.
                int degUF = degreeU.Max();
                int degVF = degreeV.Max();

                for (int tween = 0; tween < nurbsSurfaceInputs.Count - 1; tween++)
                {
                    for (int tweenFrac = 0; tweenFrac < F.Count; tweenFrac++)
                    {
                        if (F[tweenFrac] == 0)
                        {
                            s = S[tween];
                            s = s.Transpose();
                            tweenOutput.Add(s);
                        }
                        else if (F[tweenFrac] == 1)
                        {
                            s = S[tween + 1];
                            s = s.Transpose();
                            tweenOutput.Add(s);
                        }
                        else
                        {
                            List<Point3d> tweenListI = new List<Point3d>();
                            // u outer, v inner, so points are added row by row to match the row
                            // and column counts passed to CreateThroughPoints.
                            for (int uInterval = 0; uInterval < maxU + 1; uInterval++)
                            {
                                for (int vInterval = 0; vInterval < maxV + 1; vInterval++)
                                {
                                    //sample uv points from tween surfaces
                                    List<Point3d> samplePoints = new List<Point3d>();
                                    // Samples every surface, not only the current pair, so each
                                    // path curve crosses the whole set in input order.
                                    for (int set = 0; set < nurbsSurfaceInputs.Count; set++)
                                    {
                                        Point3d point1 = nurbsSurfaceInputs[set].PointAt(uInterval*maxUF, vInterval*maxVF);
                                        samplePoints.Add(point1);
                                    }

                                    //linear interpolation
                                    if (I == 0)
                                    {
                                        Polyline polyline0 = new Polyline(samplePoints);
                                        tweenPathCurve = polyline0.ToNurbsCurve();
                                    }
                                    else
                                    {
                                        Curve interpolatedCurve = Curve.CreateInterpolatedCurve(samplePoints, D, knotStyles[I-1]);
                                        tweenPathCurve = interpolatedCurve.ToNurbsCurve();
                                    }

                                    tweenPathCurve.Domain = new Interval(0,1);

                                    //split the curve at each segment
                                    List<double> parameters = new List<double>();
                                    // Interior sample points become split parameters; 4 surfaces
                                    // give 2 parameters and 3 pieces, and pair index 1 uses piece
                                    // 1, which runs from surface 1 to surface 2.
                                    for (int pointC = 1; pointC < samplePoints.Count - 1; pointC++)
                                    {
                                        double t = 0;
                                        tweenPathCurve.ClosestPoint(samplePoints[pointC], out t);
                                        parameters.Add(t);
                                    }

                                    Curve[] crvBrks = tweenPathCurve.Split(parameters);
                                    // Reparameterized so the factor maps directly across the piece
                                    // for the current pair.
                                    crvBrks[tween].Domain = new Interval(0,1);

                                    //tween point is equal the point at the factored curve length.
                                    Point3d tweenPoint = new Point3d();

                                    if (W)
                                    {
                                        // Weighted: the point follows the curve's
                                        // parameterization, shaped by knot style and sample
                                        // spacing, and the factor is not clamped.
                                        tweenPoint = crvBrks[tween].PointAt(F[tweenFrac]);
                                    }
                                    else
                                    {
                                        // The clamp is written back into F, so later grid points
                                        // and pairs read the clamped value.
                                        if (F[tweenFrac] < 0)
                                        {
                                            F[tweenFrac] = 0;
                                        }
                                        else if (F[tweenFrac] > 1)
                                        {
                                            F[tweenFrac] = 1;
                                        }

                                        // Unweighted: the point sits at that fraction of the
                                        // piece's arc length, spacing tweens evenly along the
                                        // path.
                                        tweenPoint = crvBrks[tween].PointAtNormalizedLength(F[tweenFrac]);
                                    }
                                    
                                    tweenListI.Add(tweenPoint);
                                }
                            }
                            Brep tweenBrep;
                            // Grid of (maxU+1) by (maxV+1) points, open in both directions;
                            // converted to a brep and its first surface taken before transposing
                            // back.
                            NurbsSurface tweenOut = NurbsSurface.CreateThroughPoints(tweenListI, maxU + 1, maxV + 1, degUF, degVF, false, false);
                            tweenBrep = tweenOut.ToBrep();
                            s = tweenBrep.Surfaces[0];
                            s = s.Transpose();
                            tweenOutput.Add(s);
                        }
                    }
                }
            }
 
            // For 3 surfaces and 2 factors the list holds 4 surfaces: pair 0 with both factors,
            // then pair 1.
            DA.SetDataList(0, tweenOutput);
        }

        protected override Bitmap Icon => Properties.Resources.PfTwnConSrfsIcon;

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while existing definitions that use
        /// it still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("FF14CE67-4657-4EED-868B-52D7BE6E82B4");
    }
}
