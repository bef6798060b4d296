/*
 * Builds intermediate surfaces between each consecutive pair of input surfaces, one per tween
 * factor, and outputs them in pair order with the factors inner. Every input is transposed first.
 * It may then be resampled or refit, is raised to degree 3 when either degree is 2 or less, and
 * gets unit domains in both directions. The result goes down one of two paths. The first lofts
 * curves taken across ruled surfaces built between each pair. The second fits a path through every
 * surface at each grid location and evaluates the segment between the current pair. Each result is
 * transposed back before output.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Surface._2_Surface
{
    /// <summary>
    /// Grasshopper component that reads all inputs in one call and writes a single list of tween
    /// surfaces.
    /// </summary>
    public class TweenConsecutiveSurfaces_OBSOLETE_3 : GH_Component
    {
        public TweenConsecutiveSurfaces_OBSOLETE_3()
          : base("Tween Consecutive Surfaces", "TwnConSrfs",
              "Tween consecutively between a set of surfaces, trimmed surfaces will be treated as untrimmed.",
              "Braravel", "Surface")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to tween between", GH_ParamAccess.list);
            // Factors are a list, so each consecutive pair yields one surface per factor. Values
            // of exactly 0 or 1 return the pair's own surfaces.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface at S, 1.0 = Surface at S +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input surface set and the tween path curvature", GH_ParamAccess.item, false);
            // Even or non-positive values are bumped upward in SolveInstance. A value of 1 forces
            // the ruled lofting path.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // The integer indexes knotStyles offset by one, so 1 to 3 map to chord, square-root
            // chord and uniform knots. 0 selects the ruled lofting path.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine +
                "0 = Linear" + Environment.NewLine +
                "1 = Chord" + Environment.NewLine +
                "2 = Square Root" + Environment.NewLine +
                "3 = Uniform",
                GH_ParamAccess.item, 0);

            // Used as both the U and V degree when fitting each surface to document tolerance. It
            // runs after point sampling when both options are set.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed" +
                " from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped" +
                " tweens, with curvature based control point distribution.",
                GH_ParamAccess.item, 0);

            // Used as both the U and V control point count of a rebuild that keeps each surface's
            // degrees.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.",
                GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// Pipeline order matters: transposition, sampling, refitting, degree raising and domain
        /// normalisation all rewrite sets or nrbSets before any tween is computed. Both tween paths
        /// rely on that prepared state.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Surface> sets = new List<Surface>();
            DA.GetDataList(0, sets);

            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);

            bool weight = false;
            DA.GetData(2, ref weight);

            int degree = 0;
            DA.GetData(3, ref degree);

            int interpolation = 0;
            DA.GetData(4, ref interpolation);

            int refit = 0;
            DA.GetData(5, ref refit);

            int sample = 0;
            DA.GetData(6, ref sample);

            List<Surface> outS = new List<Surface>();

            Surface iC;
            Interval domain01 = new Interval(0.0, 1.0);

            List<NurbsSurface> nrbSets;
            NurbsCurve curve = null;
            List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();

            #region Error Handling

            // Only a single surface is rejected here. An empty list falls through to the ruled
            // path, whose pair loop runs zero times, giving an empty output.
            if (sets.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
                return;
            }

            if (interpolation < 0 || interpolation > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolation = 0;
            }

            // Examples: 4 becomes 5, 0 becomes 1, and -2 becomes 2 and then 3, while -3 becomes 3.
            degree = Math.Abs(degree);
            if (degree <= 0 || degree % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                degree = degree + 1;
            }

            // Matches exactly the condition that selects the ruled path, where the weight flag is
            // never read.
            if ((!(interpolation != 0 && sets.Count >= 3) || degree == 1) && weight)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
            #endregion

            #region Initiate Byproduct List
            for (int s = 0; s < sets.Count; s++)
            {
                // Tweening works on transposed surfaces, so direction 0 below is each input's
                // original second direction. Every output is transposed back to restore the input
                // orientation.
                sets[s] = sets[s].Transpose();
            }

            if (sample > 0)
            {
                for (int s = 0; s < sets.Count; s++)
                {
                    // A failed rebuild returns null and the surface is kept as it was.
                    NurbsSurface sS = sets[s].Rebuild(sets[s].Degree(0), sets[s].Degree(1), sample, sample);
                    if (sS != null)
                        sets[s] = sS;
                }
            }

            if (refit > 0)
            {
                for (int s = 0; s < sets.Count; s++)
                {
                    // A null fit leaves the surface from the previous step in place.
                    Surface rS = sets[s].Fit(refit, refit, GH_Component.DocumentTolerance());
                    if (rS != null)
                        sets[s] = rS;
                }
            }

            //Copy and attempt to  rationalize surfaces
            nrbSets = new List<NurbsSurface>();
            for (int s = 0; s < sets.Count; s++)
            {
                // Any direction of degree 2 or less triggers a rebuild at degree 3 in both
                // directions, tripling control point counts. For example, a 2 by 2 point planar
                // patch becomes 6 by 6.
                if (sets[s].Degree(0) <= 2 || sets[s].Degree(1) <= 2)
                {
                    NurbsSurface refit_ns = sets[s].Rebuild(3, 3, sets[s].ToNurbsSurface().Points.CountU * 3, sets[s].ToNurbsSurface().Points.CountV * 3);
                    nrbSets.Add(refit_ns);
                }
                else
                {
                    NurbsSurface ns = sets[s].ToNurbsSurface();
                    nrbSets.Add(ns);
                }
            }

            // Force Standardized Domains
            for (int i = 0; i < nrbSets.Count; i++)
            {
                // The tween path samples every surface at the same raw parameters such as u times
                // maxD0. That matches corresponding locations only because all domains are 0 to 1.
                nrbSets[i].SetDomain(0, domain01);
                nrbSets[i].SetDomain(1, domain01);
            }

            knotStyles = new List<CurveKnotStyle>();
            // The three styles are stored in the order that interpolation minus one indexes: 1
            // Chord, 2 ChordSquareRoot, 3 Uniform.
            if (!(interpolation == 0 && sets.Count < 3) || degree != 1)
            {
                CurveKnotStyle knotStyle1 = CurveKnotStyle.Chord;
                CurveKnotStyle knotStyle2 = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle knotStyle3 = CurveKnotStyle.Uniform;
                knotStyles.Add(knotStyle1);
                knotStyles.Add(knotStyle2);
                knotStyles.Add(knotStyle3);
            }

            #endregion

            #region Compute Tweens

            //-----------------
            //Ruled Lofted Tweening
            if ((interpolation == 0 || sets.Count < 3) || degree == 1)
            {
                // Each pair i and i+1 is matched through direction 0. For example, with 4 and 6
                // control points, counts minus one give 3 and 5. The larger is doubled minus one,
                // so 9 intervals and 10 sample positions are used.
                for (int i = 0; i < nrbSets.Count - 1; i++)
                {
                    int onecount = nrbSets[i].Points.CountU - 1;
                    int twocount = nrbSets[i + 1].Points.CountU - 1;
                    int resolution = onecount > twocount ? onecount : twocount;

                    resolution = (resolution * 2) - 1;

                    List<Surface> rulings = new List<Surface>();
                    double div = 1.0 / resolution;

                    // The loop runs to resolution inclusive so both ends of the direction-0 domain
                    // are sampled.
                    for (int j = 0; j < resolution + 1; j++)
                    {
                        double setrul0 = nrbSets[i].Domain(0).ParameterAt(j * div);
                        double setrul1 = nrbSets[i + 1].Domain(0).ParameterAt(j * div);

                        // IsoCurve with direction 1 holds the first parameter fixed and runs along
                        // the second, giving matching cross-section curves on both surfaces at the
                        // same normalized position.
                        Curve curveA = nrbSets[i].IsoCurve(1, setrul0);
                        Curve curveB = nrbSets[i + 1].IsoCurve(1, setrul1);

                        // Each ruled surface spans from the curve on surface i to the curve on
                        // surface i+1. Its second direction carries the blend between them.
                        Surface ruling = NurbsSurface.CreateRuledSurface(curveA, curveB);
                        rulings.Add(ruling);
                    }

                    for (int k = 0; k < factors.Count; k++)
                    {
                        List<Curve> iCs = new List<Curve>();

                        for (int j = 0; j < rulings.Count; j++)
                        {
                            // Reading each ruling at the factor's fraction of its second domain
                            // gives the cross-section a factor of the way from surface i to
                            // surface i+1. Lofting these curves forms the tween.
                            double rD = rulings[j].Domain(1).ParameterAt(factors[k]);
                            Curve iso = rulings[j].IsoCurve(0, rD);
                            iCs.Add(iso);
                        }

                        // Exact 0 and 1 skip lofting and emit the prepared input surface itself,
                        // transposed back, not the degree-raised copy.
                        if (factors[k] == 0.0)
                        {
                            iC = sets[i];
                            iC = iC.Transpose();
                            outS.Add(iC);
                        }
                        else if (factors[k] == 1.0)
                        {
                            iC = sets[i + 1];
                            iC = iC.Transpose();
                            outS.Add(iC);
                        }
                        else
                        {
                            // When both surfaces are closed in direction 0, the last curve repeats
                            // the first at the seam. It is dropped and the loft is closed instead.
                            if (nrbSets[i].IsClosed(0) && nrbSets[i + 1].IsClosed(0))
                            {
                                iCs.RemoveAt(iCs.Count - 1);
                                Brep[] tween = Brep.CreateFromLoft(iCs, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                                iC = tween[0].Surfaces[0];
                                iC = iC.Transpose();
                                outS.Add(iC);
                            }
                            else if (nrbSets[i].IsClosed(0) && factors[k] < 0.001)
                            {
                                iCs.RemoveAt(iCs.Count - 1);
                                Brep[] tween = Brep.CreateFromLoft(iCs, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                                iC = tween[0].Surfaces[0];
                                iC = iC.Transpose();
                                outS.Add(iC);
                            }
                            else if (nrbSets[i + 1].IsClosed(0) && factors[k] > 0.999)
                            {
                                iCs.RemoveAt(iCs.Count - 1);
                                Brep[] tween = Brep.CreateFromLoft(iCs, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                                iC = tween[0].Surfaces[0];
                                iC = iC.Transpose();
                                outS.Add(iC);
                            }
                            else
                            {
                                // The first face of the loft result supplies the tween surface.
                                Brep[] tween = Brep.CreateFromLoft(iCs, Point3d.Unset, Point3d.Unset, LoftType.Tight, false);
                                iC = tween[0].Surfaces[0];
                                iC = iC.Transpose();
                                outS.Add(iC);
                            }
                        }
                    }
                }
            }

            //-----------------
            //Tweening
            else
            {
                // Every surface's counts are converted to a doubled-minus-one sample density, and
                // the largest is used for all. For example, U counts of 4 and 5 give 5 and 7, so
                // maxU is 7 with 8 rows spaced 1/7 apart.
                List<int> diverU = new List<int>();
                List<int> diverV = new List<int>();
                List<int> setDegU = new List<int>();
                List<int> setDegV = new List<int>();

                for (int s = 0; s < nrbSets.Count; s++)
                {
                    int u = (nrbSets[s].Points.CountU - 1);
                    int v = (nrbSets[s].Points.CountV - 1);
                    u = (u * 2) - 1;
                    v = (v * 2) - 1;
                    diverU.Add(u);
                    diverV.Add(v);

                    int sUD = nrbSets[s].Degree(0);
                    int sVD = nrbSets[s].Degree(1);
                    setDegU.Add(sUD);
                    setDegV.Add(sVD);
                }

                int maxU = diverU.Max();
                int maxV = diverV.Max();
                double maxD0 = 1.0 / maxU;
                double maxD1 = 1.0 / maxV;
                // The highest U and V degrees among the inputs become the degrees of every output
                // surface.
                int maxSetDegU = setDegU.Max();
                int maxSetDegV = setDegV.Max();

                for (int i = 0; i < nrbSets.Count - 1; i++)
                {
                    for (int j = 0; j < factors.Count; j++)
                    {
                        List<Point3d> surfaceGridPoints = new List<Point3d>();

                        for (int u = 0; u < maxU + 1; u++)
                        {
                            for (int v = 0; v < maxV + 1; v++)
                            {
                                List<Point3d> iSCurvePts = new List<Point3d>();
                                for (int s = 0; s < nrbSets.Count; s++)
                                {
                                    // Every surface is sampled at this grid location, not only the
                                    // current pair, so the path's shape depends on the whole input
                                    // set.
                                    Point3d cSPt = nrbSets[s].PointAt(u * maxD0, v * maxD1);
                                    iSCurvePts.Add(cSPt);
                                }

                                if (interpolation == 0)
                                {
                                    Polyline poly = new Polyline(iSCurvePts);
                                    curve = poly.ToNurbsCurve();
                                }
                                else
                                {
                                    // An interpolated curve of the chosen degree and knot style
                                    // passes through one point per surface in list order.
                                    Curve crv = Curve.CreateInterpolatedCurve(iSCurvePts, degree, knotStyles[interpolation - 1]);
                                    curve = crv.ToNurbsCurve();
                                }

                                curve.Domain = domain01;

                                List<double> curveParams = new List<double>();

                                // Only interior points become split parameters. For example, 4
                                // surfaces give 2 parameters and 3 segments, with segment i
                                // running from surface i to surface i+1.
                                for (int k = 1; k < iSCurvePts.Count - 1; k++)
                                {
                                    double cPar = 0;
                                    curve.ClosestPoint(iSCurvePts[k], out cPar);
                                    curveParams.Add(cPar);
                                }

                                // Resetting the selected segment's domain to 0 to 1 lets the
                                // factor be used directly as its parameter.
                                Curve[] cSplits = curve.Split(curveParams);
                                cSplits[i].Domain = domain01;

                                Point3d tweenPt = new Point3d();
                                if (weight)
                                {
                                    // Weighted tweens use the segment's parameterisation, so
                                    // spacing follows knot style and curvature. Unweighted tweens
                                    // below use arc length fractions for even spacing.
                                    tweenPt = cSplits[i].PointAt(factors[j]);
                                }
                                else
                                {
                                    tweenPt = cSplits[i].PointAtNormalizedLength(factors[j]);
                                }

                                surfaceGridPoints.Add(tweenPt);
                            }
                        }

                        // Points were added with v varying fastest, matching the u count maxU plus
                        // 1 and v count maxV plus 1 given here. Neither direction is closed.
                        Brep b = NurbsSurface.CreateThroughPoints(surfaceGridPoints, maxU + 1, maxV + 1, maxSetDegU, maxSetDegV, false, false).ToBrep();
                        iC = b.Surfaces[0];
                        iC = iC.Transpose();
                        outS.Add(iC);
                    }
                }
            }

            #endregion

            DA.SetDataList(0, outS);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConSrfsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar while existing definitions can
            // still load it.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper uses this identifier to restore the component from saved definitions, so
            // changing it breaks loading of existing files.
            get { return new Guid("615e819a-95f9-4b35-a082-51f8027300a9"); }
        }
    }
}
