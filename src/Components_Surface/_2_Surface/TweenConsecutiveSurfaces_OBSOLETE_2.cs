/*
 * Builds in-between surfaces for each neighbouring pair in an ordered list of surfaces, one for
 * each tween factor, as a Grasshopper component. SolveInstance reads the five inputs and
 * transposes every surface. It can then rebuild each by point sampling, refit it, or both, raises
 * any degree below three to cubic, and sets both domains to 0–1 so all surfaces share parameter
 * values. Linear mode lofts sections cut from ruled surfaces that join matching isocurves of a
 * pair. The other modes interpolate a curve through all surfaces at each grid parameter and take a
 * point on that pair's segment. Every result is transposed back before output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;


namespace Braravel.Components.Components_Surface._2_Surface
{
    /// <summary>
    /// Grasshopper component in the Braravel Surface category; its Exposure property hides it from
    /// the toolbar.
    /// </summary>
    public class TweenConsecutiveSurfaces_OBSOLETE_2 : GH_Component
    {
        
        /// <summary>
        /// Initializes a new instance of the TweenConsecutiveSurfaces class.
        /// </summary>
        public TweenConsecutiveSurfaces_OBSOLETE_2()
            : base("Tween Consecutive Surfaces", "TwnConSrfs",
                "Tween consecutively between a set of surfaces, trimmed surfaces will be treated as untrimmed.",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input order defines the indices 0–4 that SolveInstance reads with GetData and
            // GetDataList.
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to tween between", GH_ParamAccess.list);
            
            // A list of factors, defaulting to a single 0.5, so one tween is made per pair for
            // each factor.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface at S, 1.0 = Surface at S +1)", GH_ParamAccess.list, 0.5);
            // Values 1–3 select a knot style by index interp - 1; 0 selects the ruled-surface loft
            // path.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)"+ Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
            
            

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Holds (surface count - 1) × factor count tweens, ordered by pair and then by factor.
            pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //input
            List<Surface> srfs = new List<Surface>();
            DA.GetDataList(0, srfs);

            List<double> factors = new List<double>();
            // Output count scales with this list: for example, 3 surfaces and 2 factors give 4
            // tweens.
            DA.GetDataList(1, factors);

            int interp = 0;
            DA.GetData(2, ref interp);

            int refitDegree = 0;
            DA.GetData(3, ref refitDegree);

            int sampleCount = 0;
            DA.GetData(4, ref sampleCount);

            // Exactly one surface raises an error and leaves the output unset.
            if (srfs.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
            }

            else
            {

                // Out-of-range interpolation values fall back to linear rather than indexing
                // outside knotStyles.
                if (interp < 0 || interp > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interp = 0;
                }

                //output
                List<Surface> tweens = new List<Surface>();

                for (int i = 0; i < srfs.Count; i++)
                {
                    // Transposing swaps U and V, so every direction-0 step below works along the
                    // input's V direction; results are transposed back before output.
                    srfs[i] = srfs[i].Transpose();
                }



                //END OF PREP

                if (sampleCount > 0)
                {
                    for (int i = 0; i < srfs.Count; i++)
                    {
                        // Keeps each surface's own degrees but sets sampleCount control points in
                        // both directions; a null rebuild keeps the previous surface.
                        NurbsSurface sampledSrf = srfs[i].Rebuild(srfs[i].Degree(0), srfs[i].Degree(1), sampleCount, sampleCount);
                        if (sampledSrf != null)
                        {
                            srfs[i] = sampledSrf;
                        }
                    }
                }


                if (refitDegree > 0)
                {
                    for (int i = 0; i < srfs.Count; i++)
                    {
                        // Runs after sampling, so both options can apply in turn; fits to
                        // refitDegree in both directions within the document tolerance, keeping
                        // the prior surface on null.
                        Surface fitSrf = srfs[i].Fit(refitDegree, refitDegree, GH_Component.DocumentTolerance());
                        if (fitSrf != null)
                        {
                            srfs[i] = fitSrf;
                        }
                    }
                }


                List<NurbsSurface> refitSrfs = new List<NurbsSurface>();

                for (int i = 0; i < srfs.Count; i++)
                {
                    // A degree of 2 or less in either direction triggers a cubic rebuild with
                    // triple the control points, e.g. a 4 × 5 net becomes 12 × 15.
                    if (srfs[i].Degree(0) <= 2 || srfs[i].Degree(1) <= 2)
                    {
                        NurbsSurface refitSrf = srfs[i].Rebuild(3, 3, srfs[i].ToNurbsSurface().Points.CountU * 3, srfs[i].ToNurbsSurface().Points.CountV * 3);
                        refitSrfs.Add(refitSrf);

                    }

                    else
                    {
                        NurbsSurface refitSrf = srfs[i].ToNurbsSurface();
                        refitSrfs.Add(refitSrf);
                    }
                }


                // With 0–1 domains, normalized values such as k * stepU can be passed straight to
                // PointAt, and the same value addresses the same relative spot on every surface.
                Interval PrimDom = new Interval(0.0, 1.0);

                for (int i = 0; i < refitSrfs.Count; i++)
                {
                    refitSrfs[i].SetDomain(0, PrimDom);
                    refitSrfs[i].SetDomain(1, PrimDom);
                }


                if (interp == 0)
                {

                    for (int i = 0; i < refitSrfs.Count - 1; i++)
                    {
                        // Uses the U control point counts of both surfaces in the pair to size the
                        // section count.
                        int n = refitSrfs[i].Points.CountU - 1;
                        int m = refitSrfs[i + 1].Points.CountU - 1;

                        // Worked example: counts of 4 and 6 give n = 3, m = 5, so 5, then 9 below,
                        // step 1/9 and 10 isocurves.
                        int pointCount = n > m ? n : m;

                        pointCount = pointCount * 2 - 1;
                        

                        List<Surface> ruledSurfaces = new List<Surface>();

                        double step = 1.0 / pointCount;

                        for (int j = 0; j < pointCount + 1; j++)
                        {
                            // ParameterAt maps the normalized j * step into each domain, which
                            // equals j * step after the domains were set to 0–1.
                            double param1 = refitSrfs[i].Domain(0).ParameterAt(j * step);
                            double param2 = refitSrfs[i + 1].Domain(0).ParameterAt(j * step);

                            Curve crv1 = refitSrfs[i].IsoCurve(1, param1);
                            Curve crv2 = refitSrfs[i + 1].IsoCurve(1, param2);

                            // Joins the two isocurves taken at the same normalized position, so
                            // the ruled surface spans from surface i to surface i + 1.
                            Surface ruled = NurbsSurface.CreateRuledSurface(crv1, crv2);
                            ruledSurfaces.Add(ruled);

                        }


                        for (int j = 0; j < factors.Count; j++)
                        {
                            List<Curve> resultCurve = new List<Curve>();
                            for (int k = 0; k < ruledSurfaces.Count; k++)
                            {
                                // Maps the factor into the ruled surface's second domain; the
                                // isocurve there is the blended section at that factor.
                                double param = ruledSurfaces[k].Domain(1).ParameterAt(factors[j]);

                                Curve crv = ruledSurfaces[k].IsoCurve(0, param);

                                resultCurve.Add(crv);
                            }



                            // Factors of exactly 0 or 1 return the prepared input surface (after
                            // sampling or refitting, before the cubic rebuild) instead of a loft,
                            // transposed back to its input orientation.
                            if (factors[j] == 0.0)
                            {
                                Surface tween = srfs[i];

                                tween = tween.Transpose();
                                tweens.Add(tween);
                            }

                            else if (factors[j] == 1.0)
                            {
                                Surface tween = srfs[i + 1];

                                tween = tween.Transpose();
                                tweens.Add(tween);
                            }


                            else if (refitSrfs[i].IsClosed(0) == true && refitSrfs[i + 1].IsClosed(0) == true)
                            {
                                //OPEN IT UP

                                resultCurve.RemoveAt(resultCurve.Count - 1);

                                // When both surfaces are closed in direction 0, the first and last
                                // sections coincide, so the last one was dropped and the loft is
                                // closed.
                                Brep[] result = Brep.CreateFromLoft(resultCurve, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                                // Takes the underlying surface of the loft Brep's first face.
                                Surface tween = result[0].Surfaces[0];

                                tween = tween.Transpose();
                                tweens.Add(tween);

                            }


                            //first close but second not
                            else if (refitSrfs[i].IsClosed(0) == true && factors[j] < 0.001)
                            {
                                // Only the first surface is closed, and the factor is close enough
                                // to it that the section set is still treated as closed.
                                resultCurve.RemoveAt(resultCurve.Count - 1);

                                Brep[] result = Brep.CreateFromLoft(resultCurve, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                                Surface tween = result[0].Surfaces[0];

                                tween = tween.Transpose();
                                tweens.Add(tween);
                            }


                            //second closed but first not
                            else if (refitSrfs[i + 1].IsClosed(0) == true && factors[j] > 0.999)
                            {
                                // Mirror of the previous case: only the second surface is closed,
                                // and the factor lies within 0.001 of it.
                                resultCurve.RemoveAt(resultCurve.Count - 1);

                                Brep[] result = Brep.CreateFromLoft(resultCurve, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
                                Surface tween = result[0].Surfaces[0];

                                tween = tween.Transpose();
                                tweens.Add(tween);
                            }


                            else
                            {
                                // Open loft through every section, including both end sections.
                                Brep[] result = Brep.CreateFromLoft(resultCurve, Point3d.Unset, Point3d.Unset, LoftType.Tight, false);
                                Surface tween = result[0].Surfaces[0];

                                tween = tween.Transpose();
                                tweens.Add(tween);

                            }
                        }

             
                        


                    }

                }
                else
                {


                    // List order maps interp 1, 2 and 3 to Chord, ChordSquareRoot and Uniform
                    // through interp - 1.
                    List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();

                    CurveKnotStyle chord = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniform = CurveKnotStyle.Uniform;

                    knotStyles.Add(chord);
                    knotStyles.Add(sqrt);
                    knotStyles.Add(uniform);

                    List<int> pointCountU = new List<int>();
                    List<int> pointCountV = new List<int>();
                    List<int> degreeU = new List<int>();
                    List<int> degreeV = new List<int>();

                    for (int i = 0; i < refitSrfs.Count; i++)
                    {
                        // Worked example: 4 control points gives n = 3, then 5 below, so 6 samples
                        // at steps of 0.2.
                        int n = refitSrfs[i].Points.CountU - 1;
                        int m = refitSrfs[i].Points.CountV - 1;

                        n = n * 2 - 1;
                        m = m * 2 - 1;

                        pointCountU.Add(n);
                        pointCountV.Add(m);

                        int p = refitSrfs[i].Degree(0);
                        int q = refitSrfs[i].Degree(1);

                        degreeU.Add(p);
                        degreeV.Add(q);
                    }

                    // Maxima are taken over all surfaces, not just one pair, so every tween uses
                    // the same grid size and degrees.
                    int maxU = pointCountU.Max();
                    int maxV = pointCountV.Max();

                    double stepU = 1.0 / maxU;
                    double stepV = 1.0 / maxV;

                    // Output degrees are the highest U and V degrees found among the prepared
                    // surfaces.
                    int deg1 = degreeU.Max();
                    int deg2 = degreeV.Max();




                    for (int i = 0; i < refitSrfs.Count - 1; i++)
                    {
                        for(int j = 0; j < factors.Count; j++)
                        {
                            List<Point3d> pts = new List<Point3d>();
                            for(int k = 0; k < maxU + 1; k++)
                            {
                                for(int l = 0; l < maxV + 1; l++)
                                {
                                    List<Point3d> column = new List<Point3d>();
                                    // Sampling every surface at the same (u, v) lets the
                                    // interpolated curve pass through the whole sequence, so
                                    // neighbouring pairs share tangents at shared surfaces.
                                    for(int m = 0; m < refitSrfs.Count; m++)
                                    {
                                        Point3d pt = refitSrfs[m].PointAt(k * stepU, l * stepV);

                                        column.Add(pt);
                                    }


                                    // Degree-3 curve through the column, using the knot style
                                    // picked by interp.
                                    Curve crv = Curve.CreateInterpolatedCurve(column, 3, knotStyles[interp - 1]);

                                    List<double> pars = new List<double>();

                                    // Only the interior points give split parameters; 3 surfaces
                                    // give one split and two segments, and segment i runs from
                                    // surface i to surface i + 1.
                                    for(int m = 1; m < column.Count - 1; m++)
                                    {
                                        double par = 0.0;
                                        crv.ClosestPoint(column[m], out par);

                                        pars.Add(par);
                                    }

                                    // segments[i] is the stretch of this curve belonging to the
                                    // current pair.
                                    Curve[] segments = crv.Split(pars);

                                    Interval newDom = new Interval(0.0, 1.0);

                                    segments[i].Domain = newDom;

                                    // The factor is taken as a fraction of the segment's arc
                                    // length, not of its parameter.
                                    Point3d newPt = segments[i].PointAtNormalizedLength(factors[j]);

                                    // k-outer, l-inner order matches CreateThroughPoints with maxU
                                    // + 1 rows of maxV + 1 points.
                                    pts.Add(newPt);

                                }
                            }


                            // Surface through the tween grid, open in both directions, using the
                            // highest degrees found.
                            Brep result = NurbsSurface.CreateThroughPoints(pts, maxU + 1, maxV +1, deg1, deg2, false, false).ToBrep();

                            Surface tween = result.Surfaces[0];

                            // Restores the input's U and V orientation swapped by the initial
                            // transpose.
                            tween = tween.Transpose();
                            tweens.Add(tween);


                        }
                    }



                }

                // Writes all tweens from every pair and factor as one flat list.
                DA.SetDataList(0,tweens);
            }
        }

        
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Toolbar icon taken from the assembly's resources.
                return Resources.PfTwnConSrfsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Fixed identifier that Grasshopper uses to match this component in saved definitions.
            get { return new Guid("78bee965-10b9-4532-b195-b604f24996b6"); }
        }

        /// <summary>
        /// Component Exposure.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component out of the toolbar while still loading it in
                // existing definitions.
                return GH_Exposure.hidden;
            }
        }

    }
}
