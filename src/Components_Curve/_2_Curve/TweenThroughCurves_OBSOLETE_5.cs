using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._2_Curve
{
    /// <summary>
    /// Component that represents the Tween Through Curves GH command/component
    /// </summary>
    public class TweenThroughCurves_OBSOLETE_5 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Tween Through Curves class.
        /// </summary>
        public TweenThroughCurves_OBSOLETE_5()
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
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Curve at index 0, Index number of last curve = Curve at last index)"
                + System.Environment.NewLine + System.Environment.NewLine + "The tween factor range from one curve to the next curve in the list is:"
                + System.Environment.NewLine + "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens."
                + System.Environment.NewLine + System.Environment.NewLine + "For instance:"
                + System.Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input curve set", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" 
                + System.Environment.NewLine + System.Environment.NewLine + "0 = Straight"
                + System.Environment.NewLine + "1 = Normal"
                + System.Environment.NewLine + "2 = Tight"
                + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method."
                + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)"
                + System.Environment.NewLine + System.Environment.NewLine
                + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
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
            bool equalizedBool = false;
            int interpolateInt = 0;
            int refitInt = 0;
            int pointsInt = 0;

            // Get data from input and set variable with according type
            DA.GetDataList(0, curves);
            DA.GetDataList(1, factors);
            DA.GetData(2, ref normalizedBool);
            DA.GetData(3, ref equalizedBool);
            DA.GetData(4, ref interpolateInt);
            DA.GetData(5, ref refitInt);
            DA.GetData(6, ref pointsInt);

            // Empty list for tween curve storage
            List<Curve> tweenCurves = new List<Curve>();

            // If statement used to check for atleast two input curves
            if (curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }

            // If multiple curves are present run this part of the code
            else
            {
                // If statement used to check be sure valid interpolation value is input
                if (interpolateInt < 0 || interpolateInt > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    interpolateInt = 0;
                }

                // Store input curve domains
                List<double> domainStarts = new List<double>();
                List<double> domainEnds = new List<double>();

                for (int dom = 0; dom < curves.Count; dom++)
                {
                    domainStarts.Add(curves[dom].Domain.T0);
                    domainEnds.Add(curves[dom].Domain.T1);
                }

                // Cleanup input curves and create new lists
                int seamstracTypeTemp = 1;

                // Create list of curves to loft
                List<Curve> seamstracCurves = new List<Curve>();

                // Validate curve closure
                for (int col = 0; col < curves.Count; col++)
                {
                    // Set degree
                    if (pointsInt > 0)
                    {
                        // Rebuild runs before Fit, so when both are set, the refit acts on the
                        // resampled curve.
                        curves[col] = curves[col].Rebuild(pointsInt, curves[col].Degree, false) ?? curves[col];
                    }

                    // Fit curve
                    if (refitInt > 0)
                    {
                        curves[col] = curves[col].Fit(refitInt, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()) ?? curves[col];
                    }

                    // Check for closed curves with sharp corners and make smooth
                    Curve duplicateSegs;

                    // A curve with more than one segment, such as a closed polycurve with corners,
                    // is split so that its degree-2 pieces can be refit to degree 4 before it is
                    // joined again.
                    Curve[] segs = curves[col].DuplicateSegments();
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

                        // Test for closed curve seam location
                        double seamParameter;
                        // Joining can move the seam of a closed result, so the seam is set back at
                        // the original start point and the original domain is restored. This keeps
                        // the curves aligned for the loft.
                        joinSegs[0].ClosestPoint(originalSeam, out seamParameter);
                        joinSegs[0].ChangeClosedCurveSeam(seamParameter);

                        // Set Curve Domain
                        joinSegs[0].Domain = originalDomain;
                        duplicateSegs = joinSegs[0];
                    }
                    else if (curves[col].Degree == 2)
                    {
                        duplicateSegs = curves[col].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                    }
                    else
                    {
                        duplicateSegs = curves[col];
                    }

                    // Each pass trims tolerance times k off both ends of a closed curve, with k
                    // counting up from 1, until the curve opens. The counter is shared across all
                    // curves and the loop stops once it reaches 1000.
                    while (duplicateSegs.IsClosed)
                    {
                        // Get Trim Points
                        Point3d trimStart = duplicateSegs.PointAtLength(GH_Component.DocumentTolerance() * seamstracTypeTemp);
                        // Measured by length from each end, so a curve with tolerance 0.01 on its
                        // first pass loses 0.01 units at each side of the seam.
                        Point3d trimEnd = duplicateSegs.PointAtLength(duplicateSegs.GetLength() - GH_Component.DocumentTolerance() * seamstracTypeTemp);

                        // Get domain
                        double trimStartDomain;
                        duplicateSegs.ClosestPoint(trimStart, out trimStartDomain);

                        double trimEndDomain;
                        duplicateSegs.ClosestPoint(trimEnd, out trimEndDomain);

                        Interval trimDomain = new Interval(trimStartDomain, trimEndDomain);
                        // ClosestPoint can return the end parameter ahead of the start parameter
                        // near the seam, and Trim needs an increasing interval.
                        trimDomain.MakeIncreasing();

                        // Trim curve
                        duplicateSegs = duplicateSegs.Trim(trimDomain);
                        seamstracTypeTemp += 1;

                        if (seamstracTypeTemp == 1000)
                        {
                            break;
                        }
                    }

                    // Add trimmed curves to loft list
                    seamstracCurves.Add(duplicateSegs);
                }

                // Create loft types
                List<LoftType> loftTypes2 = new List<LoftType>();
                loftTypes2.Add(LoftType.Straight);
                loftTypes2.Add(LoftType.Normal);
                loftTypes2.Add(LoftType.Tight);
                loftTypes2.Add(LoftType.Uniform);

                // Equalized loft
                if (interpolateInt > 0 || (interpolateInt == 0 && equalizedBool == true))
                {
                    // Execute loft
                    Brep[] theLoft = Brep.CreateFromLoft(seamstracCurves, Point3d.Unset, Point3d.Unset, loftTypes2[interpolateInt], false);
                    // Only the first Brep's first surface is used, so an empty loft result throws
                    // here.
                    Surface extractedSrf = theLoft[0].Surfaces[0];

                    // Reparametrizing both directions to 0..1 lets normalized factors be used
                    // directly as u values.
                    Interval surfaceDomain = new Interval(0, 1);
                    extractedSrf.SetDomain(0, surfaceDomain);
                    extractedSrf.SetDomain(1, surfaceDomain);

                    // Tweens
                    if (equalizedBool == true)
                    {
                        // Map index based factors to the surface domain
                        if (normalizedBool == false)
                        {
                            double Lo1 = 0;
                            double Hi1 = curves.Count - 1;
                            double Lo2 = 0;
                            double Hi2 = 1;

                            for (int fac = 0; fac < factors.Count; fac++)
                            {
                                // With N curves, index factor 0 maps to 0 and N-1 maps to 1; for 5
                                // curves a factor of 2 becomes 0.5. Factors outside 0..N-1 give
                                // values outside 0..1, which are clamped below.
                                factors[fac] = Lo2 + (factors[fac] - Lo1) * (Hi2 - Lo2) / (Hi1 - Lo1);
                            }
                        }

                        for (int tween = 0; tween < factors.Count; tween++)
                        {
                            // Equalized mode reads the isocurve at the factor as a u parameter,
                            // without reference to where the input curves sit on the surface.
                            // Factors outside 0..1 clamp to the first or last curve, as in the
                            // other modes, instead of reading the surface beyond its ends.
                            Curve isocurve = extractedSrf.IsoCurve(1, Math.Min(Math.Max(factors[tween], 0.0), 1.0));
                            tweenCurves.Add(isocurve);
                        }
                    }
                    else
                    {
                        // Evaluate distribution per curve
                        // Rebuild Factors for easier surface evaluation
                        // Per factor evaluate panel, divide the panel, and evaluate the distribution. add to list

                        // Normalize factors
                        if (normalizedBool == true)
                        {
                            double Lo2 = 0;
                            double Hi2 = 1;
                            double Lo1 = 0;
                            double Hi1 = curves.Count - 1;

                            for (int fac = 0; fac < factors.Count; fac++)
                            {
                                // Scales a normalized factor up to the index range; for 5 curves,
                                // 0.5 becomes 2.0, so the segment lookup below can use whole
                                // indices.
                                factors[fac] = Lo1 + (factors[fac] - Lo2) * (Hi1 - Lo1) / (Hi2 - Lo2);
                            }
                        }

                        // Calculate per factor surface
                        List<int> correspondingIndexListA2 = new List<int>();
                        List<double> correspondingIndexListB2 = new List<double>();

                        for (int fact = 0; fact < factors.Count; fact++)
                        {
                            int intergerA = 0;
                            double intergerB = 0;

                            // Factors at or below 0 clamp to the start of the first segment, and
                            // factors at or past the last index clamp to the end of the last
                            // segment, so the segment index always lies in 0..N-2.
                            if (factors[fact] <= 0)
                            {
                                intergerA = 0;
                                intergerB = 0;
                            }

                            else if (factors[fact] >= curves.Count - 1)
                            {
                                intergerA = curves.Count - 2;
                                intergerB = 1;
                            }

                            else
                            {
                                intergerA = (int)Math.Floor(factors[fact]);
                                // Fractional part within the segment; for 2.5 the segment is 2 and
                                // the fraction is 0.5. This branch only sees factors strictly
                                // between 0 and N-1, so the value is never negative.
                                intergerB = factors[fact] % 1.0000;
                            }

                            correspondingIndexListA2.Add(intergerA);
                            correspondingIndexListB2.Add(intergerB);
                        }

                        // Calculate values
                        List<double> seamstracList = new List<double>();

                        // Create samples along seamstrac curve
                        for (int sea = 0; sea < seamstracCurves.Count; sea++)
                        {
                            if (sea == 0)
                            {
                                // The first and last curves are pinned to 0 and 1 on the loft's u
                                // domain. Interior curves get the u value found by sampling below.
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
                                // Takes 100 points along the curve, endpoints included, and
                                // projects each onto the surface. An interior curve's u position
                                // is taken as the u value returned most often.
                                double[] divided = seamstracCurves[sea].DivideByCount(pointNum - 1, true, out seamsampletemp);

                                for (int div = 0; div < seamsampletemp.Length; div++)
                                {
                                    double u0 = 0;
                                    double v0 = 0;
                                    extractedSrf.ClosestPoint(seamsampletemp[div], out u0, out v0);

                                    closestPointListU.Add(u0);
                                }

                                // Find most frequent value
                                List<double> ListA = new List<double>();
                                List<int> ListB = new List<int>();

                                for (int list = 0; list < closestPointListU.Count; list++)
                                {
                                    bool exists = false;

                                    for (int vals = 0; vals < ListA.Count; vals++)
                                    {
                                        // This is exact double equality, so only projections with
                                        // bit-identical u values are counted together.
                                        if (ListA[vals] == closestPointListU[list])
                                        {
                                            ListB[vals]++;
                                            exists = true;
                                            break;
                                        }
                                    }

                                    if (!exists)
                                    {
                                        ListA.Add(closestPointListU[list]);
                                        ListB.Add(1);
                                    }
                                }

                                double[] val0 = ListA.ToArray();
                                int[] val1 = ListB.ToArray();

                                // Sorts the counts ascending and carries the u values along with
                                // them, so the last element holds the most frequent u. When counts
                                // tie, it is not fixed which of the tied values comes last.
                                Array.Sort(val1, val0);
                                seamstracList.Add(val0[val0.Length - 1]);

                            }
                        }

                        // Tween
                        for (int uvTween = 0; uvTween < factors.Count; uvTween++)
                        {
                            double startUV = correspondingIndexListA2[uvTween];
                            double endUV = correspondingIndexListA2[uvTween] + 1;
                            // The factor's segment index points into seamstracList. Index a+1 is
                            // valid because the segment index is at most N-2.
                            double startValue = seamstracList[correspondingIndexListA2[uvTween]];
                            double endValue = seamstracList[correspondingIndexListA2[uvTween] + 1];

                            // Interpolates linearly between the u values of the segment's two
                            // curves. If curve 2 sits at u=0.4 and curve 3 at u=0.6, a factor of
                            // 2.5 gives u=0.5. Clamped factors use their clamped fraction, so one
                            // outside 0..N-1 stays at the pinned ends.
                            factors[uvTween] = startValue + correspondingIndexListB2[uvTween] * (endValue - startValue) / (endUV - startUV);

                            // The surface domain was set to 0..1 above, so ParameterAt leaves a
                            // value in that range unchanged.
                            double factorAtT = extractedSrf.Domain(0).ParameterAt(factors[uvTween]);

                            Curve isocurve = extractedSrf.IsoCurve(1, factorAtT);
                            tweenCurves.Add(isocurve);
                        }

                    }

                }

                // Straight loft
                else
                {
                    // Per tweening segment create surface
                    if (normalizedBool == true)
                    {
                        // Normalize factors
                        double Lo2 = 0;
                        double Hi2 = 1;
                        double Lo1 = 0;
                        double Hi1 = curves.Count - 1;

                        for (int fac = 0; fac < factors.Count; fac++)
                        {
                            factors[fac] = Lo1 + (factors[fac] - Lo2) * (Hi1 - Lo1) / (Hi2 - Lo2);
                        }
                    }

                    // Per factor surface
                    List<int> correspondingIndexA = new List<int>();
                    List<double> correspondingIndexB = new List<double>();

                    for (int fact = 0; fact < factors.Count; fact++)
                    {
                        int intergerA = 0;
                        double intergerB = 0;

                        if (factors[fact] <= 0)
                        {
                            intergerA = 0;
                            intergerB = 0;
                        }

                        else if (factors[fact] >= curves.Count - 1)
                        {
                            intergerA = curves.Count - 2;
                            intergerB = 1;
                        }

                        else
                        {
                            intergerA = (int)Math.Floor(factors[fact]);
                            intergerB = factors[fact] % 1.0000;
                        }

                        correspondingIndexA.Add(intergerA);
                        correspondingIndexB.Add(intergerB);
                    }

                    List<Surface> extractedSrfs = new List<Surface>();

                    // Per pair of curve in seamstrac create surface
                    for (int pair = 0; pair < seamstracCurves.Count - 1; pair++)
                    {
                        List<Curve> tempPair = new List<Curve>();
                        tempPair.Add(seamstracCurves[pair]);
                        tempPair.Add(seamstracCurves[pair + 1]);

                        Brep[] theLoftTemp = Brep.CreateFromLoft(tempPair, Point3d.Unset, Point3d.Unset, loftTypes2[interpolateInt], false);
                        Surface extractedSrfTemp = theLoftTemp[0].Surfaces[0];

                        extractedSrfs.Add(extractedSrfTemp);
                    }

                    for (int tween = 0; tween < factors.Count; tween++)
                    {
                        // The Straight case uses one two-curve loft per segment, so the in-segment
                        // fraction goes straight to that loft's u domain.
                        double factorAtT = extractedSrfs[correspondingIndexA[tween]].Domain(0).ParameterAt(correspondingIndexB[tween]);
                        Curve isocurve = extractedSrfs[correspondingIndexA[tween]].IsoCurve(1, factorAtT);
                        tweenCurves.Add(isocurve);
                    }
                }

                // Close tween curves
                for (int comb = 0; comb < tweenCurves.Count; comb++)
                {
                    // The closing tolerance grows with the total trimming done. After a single
                    // pass, seamstracTypeTemp is 2, which gives 4× the document tolerance. Tweens
                    // whose ends are that close get their end point snapped to their start point.
                    if (tweenCurves[comb].IsClosable(GH_Component.DocumentTolerance() * (seamstracTypeTemp * 2)))
                    {
                        tweenCurves[comb].SetEndPoint(tweenCurves[comb].PointAtLength(0));
                    }
                }

                //Set Domain to the input curves
                for (int cur = 0; cur < tweenCurves.Count; cur++)
                {
                    // Every tween gets the span from the smallest input start to the largest input
                    // end. Curves with domains 0..1 and 2..5 would give 0..5.
                    tweenCurves[cur].Domain = new Interval(domainStarts.Min(), domainEnds.Max());
                }

                // Assign data to output parameter
                DA.SetDataList(0, tweenCurves);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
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
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("4ff5b06a-06ef-4f91-8171-8ce0b1ef9f7e"); }
        }
    }
}
