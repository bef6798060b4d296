/*
 * Grasshopper component that makes in-between curves through an ordered list of curves, one per
 * input factor. Factors are optionally scaled from 0..1 onto the index range 0..Count-1, then
 * split into a segment index and a fraction within that segment. Each input curve is optionally
 * rebuilt and refit, has degree-2 parts refit at degree 4, and, if closed, is trimmed open at its
 * seam to give the section curves for lofting. Interpolation types 1 to 3 loft one surface through
 * all sections and place each tween by the u values where its neighbouring sections lie; type 0
 * lofts each adjacent pair separately and reads the fraction on that pair's surface. Each tween is
 * an isocurve of a lofted surface, and a trim counter shared by all curves sets the tolerance used
 * to close tweens again at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._2_Curve
{
    /// <summary>
    /// Component that represents the Tween Through Curves GH command/component
    /// </summary>
    public class TweenThroughCurves_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Tween Through Curves class.
        /// </summary>
        public TweenThroughCurves_OBSOLETE_4()
          : base("Tween Through Curves", "TwnThruCrvs",
              "Tween through a set of curves.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves to tween through", GH_ParamAccess.list);
            // The default of 0.5, with Normalized on, is read as the middle of the whole set: with
            // 5 curves it becomes index 2.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Curve at index 0, Index number of last curve = Curve at last index)"
                + System.Environment.NewLine + System.Environment.NewLine + "The tween factor range from one curve to the next curve in the list is:"
                + System.Environment.NewLine + "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens."
                + System.Environment.NewLine + System.Environment.NewLine + "For instance:"
                + System.Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.item, true);
            // The integer indexes the loft type list built in SolveInstance, so the order 0 to 3
            // here must match that list.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" 
                + System.Environment.NewLine + System.Environment.NewLine + "0 = Straight"
                + System.Environment.NewLine + "1 = Normal"
                + System.Environment.NewLine + "2 = Tight"
                + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // Used as the degree passed to Curve.Fit on each input before matching; 0 skips the
            // step.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method."
                + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)"
                + System.Environment.NewLine + System.Environment.NewLine
                + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            // Used as the control point count passed to Curve.Rebuild; it runs before Refit, so
            // with both on, the rebuilt curve is what gets refit.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method."
                + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) "
                + System.Environment.NewLine + System.Environment.NewLine
                + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // One tween per factor, in factor order.
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare variable of input
            List<Curve> curves = new List<Curve>();
            List<double> factors = new List<double>();
            bool normalizedBool = false;
            int interpolateInt = 0;
            // A value of 0 for refit or points leaves the curves as they came in.
            int refitInt = 0;
            int pointsInt = 0;

            // Get data from input and set variable with according type
            DA.GetDataList(0, curves);
            DA.GetDataList(1, factors);
            DA.GetData(2, ref normalizedBool);
            DA.GetData(3, ref interpolateInt);
            DA.GetData(4, ref refitInt);
            DA.GetData(5, ref pointsInt);

            // If statement used to check for atleast two input curves
            if (curves.Count == 1)
            {
                // Only a count of exactly one stops the solve here; no output list is set in that
                // case.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                // If statement used to check be sure valid interpolation value is input
                if (interpolateInt < 0 || interpolateInt > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    // Out-of-range values fall back to the Straight per-pair path further down.
                    interpolateInt = 0;
                }

                // If statement used to check if normalized factors bool is active
                if (normalizedBool == true)
                {
                    // Normalize factors
                    double Lo2 = 0;
                    double Hi2 = 1;
                    double Lo1 = 0;
                    // Maps 0..1 onto 0..Count-1, which reduces to factor times (Count - 1); with 4
                    // curves, 0.5 becomes 1.5. Values outside 0..1 land outside the index range
                    // and are clamped in the next loop.
                    double Hi1 = curves.Count - 1;

                    for (int fac = 0; fac < factors.Count; fac++)
                    {
                        factors[fac] = Lo1 + (factors[fac] - Lo2) * (Hi1 - Lo1) / (Hi2 - Lo2);
                    }
                }

                // Empty list for tween curve storage
                List<Curve> tweenCurves = new List<Curve>();

                // Calculate per factor surface
                List<int> correspondingIndexList = new List<int>();
                // Parallel lists: for each factor, the index of the first curve of its segment and
                // the fraction of the way to the next curve.
                List<double> correspondingIndexFactors = new List<double>();

                for (int fact = 0; fact < factors.Count; fact++)
                {
                    int intergerA = 0;
                    double intergerB = 0;

                    // Factors at or below 0 pin to the start of segment 0, that is, the first
                    // curve.
                    if (factors[fact] <= 0)
                    {
                        intergerA = 0;
                        intergerB = 0;
                    }

                    else if (factors[fact] >= curves.Count - 1)
                    {
                        // Factors at or past the last index pin to the end of the last segment,
                        // the last curve; using index Count-2 keeps the segment's second curve in
                        // range.
                        intergerA = curves.Count - 2;
                        intergerB = 1;
                    }

                    else
                    {
                        // In range, 1.5 splits into segment 1 and fraction 0.5; the fraction stays
                        // in 0..1 because the factor is positive here.
                        intergerA = (int)Math.Floor(factors[fact]);
                        intergerB = factors[fact] % 1.0000;
                    }

                    correspondingIndexList.Add(intergerA);
                    correspondingIndexFactors.Add(intergerB);
                    
                }

                // Clean up input curves and create new lists
                int seamstracTypeTemp = 1;

                // create list of curves that will be used to loft
                List<Curve> seamstracCurves = new List<Curve>();

                // seamstracTypeTemp is declared outside this loop and never reset, so it counts
                // trim passes across all curves. The trim distance for a curve grows with the
                // passes taken by curves before it, and the final total also sets the closing
                // tolerance at the end.
                for (int col = 0; col < curves.Count; col++)
                {
                   
                    // Set degree
                    if (pointsInt > 0)
                    {
                        // Rebuild keeps the curve's degree and recreates it with the P count of
                        // control points; a null result leaves the curve unchanged.
                        curves[col] = curves[col].Rebuild(pointsInt, curves[col].Degree, false) ?? curves[col];
                    }

                    // Fit curve
                    if(refitInt > 0)
                    {
                        // A null result from Fit keeps the curve as it was after the Rebuild step.
                        curves[col] = curves[col].Fit(refitInt, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()) ?? curves[col];
                    }

                    // Check for closed curves with sharp corners and make smooth
                    Curve duplicateSegs;

                    Curve[] segs = curves[col].DuplicateSegments();
                    // Curves made of several segments are split, their degree-2 pieces refit at
                    // degree 4, and the pieces joined again.
                    if (segs.Length > 1)
                    {
                        // Duplicate curve seam location
                        Point3d originalSeam = curves[col].PointAtStart;

                        // Duplicate curve domain
                        Interval originalDomain = curves[col].Domain;

                        // Check  for biarcs
                        for (int seg = 0; seg < segs.Length; seg++)
                        {
                            if (segs[seg].Degree == 2)
                            {
                                segs[seg] = segs[seg].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                            }
                        }

                        // Join face curves back together
                        Curve[] joinSegs = Curve.JoinCurves(segs);

                        // Test if closed curve seam needs fixing
                        double seamParameter;
                        // Joining may move where a closed curve starts, so the seam is put back at
                        // the point nearest the old start, and the old domain is restored after.
                        joinSegs[0].ClosestPoint(originalSeam, out seamParameter);
                        joinSegs[0].ChangeClosedCurveSeam(seamParameter);

                        // Reset Curve domain
                        joinSegs[0].Domain = originalDomain;
                        // Only the first curve returned by the join is kept.
                        duplicateSegs = joinSegs[0];

                    }
                    else if (curves[col].Degree == 2)
                    {
                        // A single-segment degree-2 curve is refit at degree 4, as the segments
                        // above are.
                        duplicateSegs = curves[col].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                    }
                    else
                    {
                        duplicateSegs = curves[col];
                    }


                    // Closed curves are trimmed open around their seam so the loft gets open
                    // sections. Each pass cuts DocumentTolerance times the counter from both ends
                    // by arc length, and the loop repeats while the result still reads as closed.
                    while (duplicateSegs.IsClosed)
                    {

                        // Get trim points
                        Point3d trimStart = duplicateSegs.PointAtLength(GH_Component.DocumentTolerance() * seamstracTypeTemp);
                        // With a tolerance of 0.01 and the counter at 1, the curve keeps the part
                        // from length 0.01 to total length minus 0.01.
                        Point3d trimEnd = duplicateSegs.PointAtLength(duplicateSegs.GetLength() - GH_Component.DocumentTolerance() * seamstracTypeTemp);

                        // Get domain
                        double trimStartDomain;
                        // The points are turned back into curve parameters by closest point,
                        // because Trim takes a parameter interval.
                        duplicateSegs.ClosestPoint(trimStart, out trimStartDomain);

                        double trimEndDomain;
                        duplicateSegs.ClosestPoint(trimEnd, out trimEndDomain);

                        Interval trimDomain = new Interval(trimStartDomain, trimEndDomain);
                        // Ensures Trim gets an increasing interval even if the two parameters come
                        // back reversed.
                        trimDomain.MakeIncreasing();

                        // Trim curve
                        duplicateSegs = duplicateSegs.Trim(trimDomain);
                        // Each pass, on any curve, raises the shared counter, so a further pass
                        // cuts wider.
                        seamstracTypeTemp += 1;

                        // Stop trimming after 1000 attempts
                        if (seamstracTypeTemp == 1000)
                        {
                            // Stops once the counter reaches 1000, and the curve is then used as
                            // it stands.
                            break;
                        }

                    }

                    // Every input yields one section curve, in input order, so the section index
                    // matches the curve index from the factor split above.
                    seamstracCurves.Add(duplicateSegs);

                }

                // Create loft types
                List<LoftType> loftTypes = new List<LoftType>();
                // Order matches the Interpolation Type input: index 0 is Straight through index 3,
                // Uniform.
                loftTypes.Add(LoftType.Straight);
                loftTypes.Add(LoftType.Normal);
                loftTypes.Add(LoftType.Tight);
                loftTypes.Add(LoftType.Uniform);

                // Tween through curves if interpolation is greater than 0
                if (interpolateInt > 0)
                {
                    // Execute loft
                    Brep[] theLoft = Brep.CreateFromLoft(seamstracCurves, Point3d.Unset, Point3d.Unset, loftTypes[interpolateInt], false);
                    // Types 1 to 3 loft one surface through all sections; only the first face of
                    // the first Brep is used.
                    Surface extractedSrf = theLoft[0].Surfaces[0];

                    // Both directions are set to 0..1 so the u values found below and the tween
                    // factors share one scale.
                    Interval surfaceDomain = new Interval(0, 1);
                    extractedSrf.SetDomain(0, surfaceDomain);
                    extractedSrf.SetDomain(1, surfaceDomain);

                    // Calculate values
                    List<double> seamstracList = new List<double>();

                    // Create samples along seamstrac curve
                    for (int sea = 0; sea < seamstracCurves.Count; sea++)
                    {
                        // The first and last sections are pinned to u 0 and 1, the ends of the
                        // loft; each inner section gets the u value where it lies on the surface.
                        if (sea == 0)
                        {
                            seamstracList.Add(0);
                        }

                        else if (sea == seamstracCurves.Count - 1)
                        {
                            seamstracList.Add(1);
                        }

                        else
                        {
                            List<double> closestPointListU = new List<double>();

                            int pointNum = 100;
                            Point3d[] seamsampletemp = new Point3d[pointNum];
                            // DivideByCount with 99 segments and the ends included returns 100
                            // points along the section.
                            double[] divided = seamstracCurves[sea].DivideByCount(pointNum - 1, true, out seamsampletemp);

                            for (int div = 0; div < seamsampletemp.Length; div++)
                            {
                                double u0 = 0;
                                double v0 = 0;
                                // Only the u parameter of each closest point is kept; v is
                                // discarded.
                                extractedSrf.ClosestPoint(seamsampletemp[div], out u0, out v0);

                                closestPointListU.Add(u0);
                            }

                            // Find most frequent value
                            List<double> ListA = new List<double>();
                            // ListA holds the distinct u values and ListB how many samples gave
                            // each one, compared by exact equality.
                            List<int> ListB = new List<int>();

                            for (int list = 0; list < closestPointListU.Count; list++)
                            {
                                bool exists = false;

                                for (int vals = 0; vals < ListA.Count; vals++)
                                {
                                    if(ListA[vals] == closestPointListU[list]) 
                                    {
                                        ListB[vals]++;
                                        exists = true;
                                        break;
                                    }
                                }

                                if(!exists)
                                {
                                    ListA.Add(closestPointListU[list]);
                                    ListB.Add(1);
                                }
                            }

                            double[] val0 = ListA.ToArray();
                            int[] val1 = ListB.ToArray();

                            // Sorts the counts in ascending order and carries the u values along,
                            // so the last entry is the u shared by the most samples. Among tied
                            // counts the sort, which is not stable, fixes no order.
                            Array.Sort(val1, val0);
                            seamstracList.Add(val0[val0.Length - 1]);

                        }
                    }

                    for (int uvTween = 0; uvTween < factors.Count; uvTween++)
                    {
                        double startUV = correspondingIndexList[uvTween];
                        double endUV = correspondingIndexList[uvTween] + 1;
                        double startValue = seamstracList[correspondingIndexList[uvTween]];
                        double endValue = seamstracList[correspondingIndexList[uvTween] + 1];

                        // startUV and endUV differ by 1 and cancel the index, so this is
                        // startValue plus the fraction times the span. Sections 1 and 2 at u 0.3
                        // and 0.7 give factor 1.5 the u value 0.5.
                        factors[uvTween] = startValue + (correspondingIndexList[uvTween] + correspondingIndexFactors[uvTween] - startUV) * (endValue - startValue) / (endUV - startUV);

                        // The domain is 0..1, so ParameterAt returns the value unchanged.
                        double factorAtT = extractedSrf.Domain(0).ParameterAt(factors[uvTween]);

                        // IsoCurve with direction 1 holds the first surface parameter at this
                        // value and runs along the second one.
                        Curve isocurve = extractedSrf.IsoCurve(1, factorAtT);
                        tweenCurves.Add(isocurve);

                    }
                }

                // Defalut tween through curves
                if (interpolateInt == 0)
                {
                    // Per pair of curve in seamstrac create surface
                    List<Surface> extractedSrfs = new List<Surface>();

                    // Straight mode lofts each adjacent pair on its own, giving Count-1 surfaces
                    // whose index equals the segment index from the factor split.
                    for (int pair = 0; pair < seamstracCurves.Count - 1; pair++)
                    {
                        List<Curve> tempPair = new List<Curve>();
                        tempPair.Add(seamstracCurves[pair]);
                        tempPair.Add(seamstracCurves[pair + 1]);

                        Brep[] theLoftTemp = Brep.CreateFromLoft(tempPair, Point3d.Unset, Point3d.Unset, loftTypes[interpolateInt], false);
                        Surface extractedSrfTemp = theLoftTemp[0].Surfaces[0];

                        extractedSrfs.Add(extractedSrfTemp);
                    }

                    for (int tween = 0; tween < factors.Count; tween++)
                    {
                        // The fraction is mapped into that surface's own u domain: 0.5 picks the u
                        // halfway between the pair's two curves.
                        double factorAtT = extractedSrfs[correspondingIndexList[tween]].Domain(0).ParameterAt(correspondingIndexFactors[tween]);
                        Curve isocurve = extractedSrfs[correspondingIndexList[tween]].IsoCurve(1, factorAtT);
                        tweenCurves.Add(isocurve);
                    }
                }

                // Runs over factors.Count, which equals the number of tweens because each branch
                // adds one per factor.
                for (int comb = 0; comb < factors.Count; comb++)
                {
                    // Tweens whose ends lie within twice the shared trim counter times the
                    // tolerance are closed; after two closed inputs trimmed once each, the counter
                    // is 3, giving six times the tolerance.
                    if (tweenCurves[comb].IsClosable(GH_Component.DocumentTolerance() * (seamstracTypeTemp * 2)))
                    {
                        // PointAtLength(0) is the start point, so the end is moved onto the start
                        // to close the gap left by trimming.
                        tweenCurves[comb].SetEndPoint(tweenCurves[comb].PointAtLength(0));
                    }
                }


                // Assign data to output parameter
                DA.SetDataList(0, tweenCurves);

            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            // Returns the bitmap compiled into the project resources.
            get
            {
                //You can add image files to your project resources and access them like this:
                return Properties.Resources.PfTwnThruCrvsIcon;
            }
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                // hidden keeps the component off the toolbar panels.
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this ID to match components in saved files to this class.
            get { return new Guid("a68b7cd2-7da3-4c31-bb21-b43f28308d30"); }
        }
    }
}
