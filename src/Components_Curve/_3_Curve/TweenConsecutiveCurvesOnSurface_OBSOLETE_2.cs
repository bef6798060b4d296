using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Hidden component that tweens between each consecutive pair of input curves after flattening
    /// them into the surface's 0-1 UV space, then maps the resulting tweens back onto the surface.
    /// </summary>
    public class TweenConsecutiveCurvesOnSurface_OBSOLETE_2 : GH_Component
    {
        public TweenConsecutiveCurvesOnSurface_OBSOLETE_2()
            : base("Tween Consecutive Curves On Surface", "TwnConCrvsSrf", "Tween consecutively between a set of curves on a surface, if curves are not on the surface they will be pulled to it.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curves on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves on surface", GH_ParamAccess.list);
        }

        /// <summary>
        /// Output holds one tween per factor for each consecutive curve pair, in pair order then
        /// factor order. With N curves and F factors there are (N-1)*F tweens, e.g. 4 curves and 2
        /// factors give 6.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            DA.GetDataList(0, curves);
            GH_Surface ghSurf = null;
            if (!DA.GetData(1, ref ghSurf)) { return; }
            if (!ghSurf.IsValid) { return; }
            Surface surface = null;
            ghSurf.CastTo(out surface);
            // The second read of input 1 straight into a Surface replaces the value cast just
            // above.
            DA.GetData(1, ref surface);
            List<double> factors = new List<double>();
            DA.GetDataList(2, factors);
            int interpolationMethod = 0; DA.GetData(3, ref interpolationMethod);
            int refitCurves = 0; DA.GetData(4, ref refitCurves);
            int rebuildCurves = 0; DA.GetData(5, ref rebuildCurves);
            List<NurbsCurve> offsetTweens = new List<NurbsCurve>();
            // Only exactly one curve triggers the error. An empty list goes to the else branch and
            // produces an empty output.
            if (curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                // Out-of-range values fall back to Straight, so the later lookup into the
                // four-entry interpolationType list stays in bounds.
                if (interpolationMethod < 0 || interpolationMethod > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    interpolationMethod = 0;
                }
                // The divisor is shared across all curves and never reset. It also widens the
                // closability tolerance used on the tweens near the end.
                int divisor = 1;
                List<Curve> trimmedCurves = new List<Curve>();
                for (int i = 0; i < curves.Count; i++)
                {
                    //(Experimental) Rebuilds input curves if the val is higher than 0.
                    if (rebuildCurves > 0)
                    {
                        // The parameter named Point Sample (input 5) drives Rebuild, and Refit
                        // (input 4, default 3) drives Fit. Rebuild runs first, so Fit acts on the
                        // rebuilt curve.
                        curves[i] = curves[i].Rebuild(rebuildCurves, curves[i].Degree, false) ?? curves[i];
                    }
                    //(Experimental) Fits input curves if the val is higher than 0.
                    if (refitCurves > 0)
                    {
                        curves[i] = curves[i].Fit(refitCurves, DocumentTolerance(), DocumentAngleTolerance()) ?? curves[i];
                    }
                    //In case the curve is made up of multiple segments, meld it together first to trim it without any errors.
                    Curve workingCurve;
                    Curve[] segments = curves[i].DuplicateSegments();
                    if (segments.Length > 1)
                    {
                        Point3d startPoint = curves[i].PointAtStart;
                        Interval curveDomain = curves[i].Domain;
                        //Refitting degree 2 segments before joining them.
                        for (int seg = 0; seg < segments.Length; seg++)
                        {
                            if (segments[seg].Degree == 2)
                            {
                                // Degree 2 segments are refit at degree 4 before joining, so the
                                // joined curve is built from segments of matching degree.
                                segments[seg] = segments[seg].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }
                        Curve[] joinedMeld = Curve.JoinCurves(segments);
                        double t;
                        //Fixing the seam if the duplicated segments can be joined into a closed curve.
                        joinedMeld[0].ClosestPoint(startPoint, out t);
                        // The seam moves to the parameter nearest the original start point, so the
                        // melded curve starts where the input did.
                        joinedMeld[0].ChangeClosedCurveSeam(t);
                        //Restoring the domain of the meld, because when first duplicating and joining, things can get twisted around.
                        joinedMeld[0].Domain = curveDomain;
                        workingCurve = joinedMeld[0];
                    }
                    else
                    {
                        //In case the curve is made from one segment.
                        if (curves[i].Degree == 2)
                        {
                            // Single-segment degree 2 curves get the same degree 4 refit as the
                            // segments of polycurves.
                            workingCurve = curves[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            workingCurve = curves[i];
                        }
                    }
                    //Trimming the curve from both ends iteratively, until its closed. Each time the closedcurve checks fail, trim again by 1 tolerance more.
                    while (workingCurve.IsClosed)
                    {
                        // The lengths are measured on the already trimmed curve, so the total cut
                        // accumulates over passes.
                        Point3d trimStart = workingCurve.PointAtLength(DocumentTolerance() * divisor);
                        Point3d trimEnd = workingCurve.PointAtLength(workingCurve.GetLength() - DocumentTolerance() * divisor);
                        double trimStartT;
                        workingCurve.ClosestPoint(trimStart, out trimStartT);
                        double trimEndT;
                        workingCurve.ClosestPoint(trimEnd, out trimEndT);
                        Interval trimStartToEnd = new Interval(trimStartT, trimEndT);
                        trimStartToEnd.MakeIncreasing();
                        workingCurve = workingCurve.Trim(trimStartToEnd);
                        divisor += 1;
                        if (divisor == 1000)
                        {
                            break;
                        };
                    }
                    trimmedCurves.Add(workingCurve);
                }
                //Set the domain of the surface to 0 - 1, because the way the offset points and isocurves iterate is depending on it.
                Interval simpleDomain = new Interval(0.0, 1.0);
                // The surface domain is set to 0-1 in place on the surface object, so the
                // flattened UV control points below lie in the unit square.
                surface.SetDomain(0, simpleDomain);
                surface.SetDomain(1, simpleDomain);
                //Preparing draft offset NURBS curves.
                List<NurbsCurve> preparedCurves = new List<NurbsCurve>();
                for (int i = 0; i < trimmedCurves.Count; i++)
                {
                    NurbsCurve curveToMatch = trimmedCurves[i].ToNurbsCurve();
                    List<Point3d> controlPt_pt = new List<Point3d>();
                    List<double> controlPt_weight = new List<double>();
                    List<double> knots = new List<double>();
                    for (int p = 0; p < curveToMatch.Points.Count; p++)
                    {
                        //Drafting out the control points to draw the new set on the surface.
                        Point3d preparedPoint = curveToMatch.Points[p].Location;
                        double pt_X = 0.0;
                        double pt_Y = 0.0;
                        // Each control point is replaced by its surface UV, with Z fixed at 0.
                        // This gives a planar draft curve in parameter space.
                        surface.ClosestPoint(preparedPoint, out pt_X, out pt_Y);
                        Point3d pref = new Point3d(pt_X, pt_Y, 0.0);
                        controlPt_pt.Add(pref);
                        //Caching the weights of the control points of the reference curve.
                        double preparedWeight = curveToMatch.Points[p].Weight;
                        controlPt_weight.Add(preparedWeight);
                    }
                    for (int k = 0; k < curveToMatch.Knots.Count; k++)
                    {
                        //Caching the knots of the reference curve.
                        double preparedKnot = curveToMatch.Knots[k];
                        knots.Add(preparedKnot);
                    }
                    //Creating a curve loosely based on the drafted control point locations.
                    NurbsCurve draftOffset = NurbsCurve.Create(false, curveToMatch.Degree, controlPt_pt);
                    //Iterating through weights to print them directly to the draft curve points.
                    for (int c = 0; c < draftOffset.Points.Count; c++)
                    {
                        draftOffset.Points[c] = new ControlPoint(controlPt_pt[c], controlPt_weight[c]);
                    }
                    for (int c = 0; c < draftOffset.Knots.Count; c++)
                    {
                        //Iterating through knots to print them directly to the draft curve points.
                        draftOffset.Knots[c] = knots[c];
                    }
                    //Saving the draft curve.
                    preparedCurves.Add(draftOffset);
                }
                //These match the possible interpolations within Rhinos native 'loft' command, straight, normal, tight, and uniform.
                List<LoftType> interpolationType = new List<LoftType>();
                interpolationType.Add(LoftType.Straight);
                interpolationType.Add(LoftType.Normal);
                interpolationType.Add(LoftType.Tight);
                interpolationType.Add(LoftType.Uniform);
                //If tight, normal, or uniform, use loft because their transitions are smoother, with just a small distortion.
                if (interpolationMethod > 0)
                {
                    //Pass in the prepared curves to a loft command.
                    Brep[] loft = Brep.CreateFromLoft(preparedCurves, Point3d.Unset, Point3d.Unset, interpolationType[interpolationMethod], false);
                    //Take the first 'surface' from the polysurface the loft command makes.
                    Surface loftSurface = loft[0].Surfaces[0];
                    //Give the loft 0-1 based domains in U and V to maintain ratios between the tweens and the steps between them.
                    Interval loftDomain = new Interval(0.0, 1.0);
                    loftSurface.SetDomain(0, loftDomain);
                    loftSurface.SetDomain(1, loftDomain);
                    //Create an empty list of t values (the parameter that defines where on the isocurve on the surface a point is).
                    List<double> resultingParameters = new List<double>();
                    //Iterate through every curve in preparedCurves (the curve list passed into loft).
                    for (int c = 0; c < preparedCurves.Count; c++)
                    {
                        //If it's the initial input curve (at 0.0 tween), push 0.0 immediately.
                        if (c == 0) { resultingParameters.Add(0.0); }
                        //If it's the final input curve (at 1.0 tween), push 1.0 immediately.
                        else if (c == preparedCurves.Count - 1) { resultingParameters.Add(1.0); }
                        else
                        {
                            //This list is to keep track of every point that got divided, how far along in the list of points it is, and how often it has shown up in the past. This is later used to find the average.
                            List<double> paramTs = new List<double>();
                            //The amount of points x divisions.
                            int size = 100;
                            // DivideByCount with 99 segments returns 100 points, including both
                            // ends.
                            Point3d[] divisions = new Point3d[size];
                            //Divide the current input curve into equal parts, based upon the length of the input curve.
                            double[] markerResults = preparedCurves[c].DivideByCount(size - 1, true, out divisions);
                            for (int d = 0; d < divisions.Length; d++)
                            {
                                //Setup some dummy values to pass into the closest point method for the loft surface.
                                double u = 0.0;
                                double v = 0.0;
                                //Find the closest gridpoints on the lofted surface, based on the divided points.
                                loftSurface.ClosestPoint(divisions[d], out u, out v);
                                //The 'u' of the closest point is enough to work on the isocurves of the surface when all surface domains are 0.0 to 1.0.
                                //Add that 'u' to a list of closest gridpoints.
                                paramTs.Add(u);
                            };
                            //Create a new list to form a lookup table of every unique 'u' value found in the lazy divisions, and another to store the counters as they get added up over time.
                            List<double> allUniqueClosestTs = new List<double>();
                            List<int> countForClosestT = new List<int>();
                            //Loop through everything that came out from the full divisions.
                            for (int d = 0; d < paramTs.Count; d++)
                            {
                                int listPosition = 0;
                                bool initialized = false;
                                //Loop through the lookup table or all unique closest t values.
                                for (int u = 0; u < allUniqueClosestTs.Count; u++)
                                {
                                    //Check if the current 'u' is already in the lookup table.
                                    if (allUniqueClosestTs[u] == paramTs[d])
                                    {
                                        //The addresses in both lists match, meaning the counter at this position in the count list can be increased by 1.
                                        countForClosestT[listPosition] += 1;
                                        //We know it already has been initialized.
                                        initialized = true;
                                        break;
                                    }
                                    //Increasing the listPosition ticker to be able to keep stepping through the lookup list.
                                    listPosition += 1;
                                }
                                //If nothing matches yet, initialize the closest 't', by pushing it into one list, and start its counter with value 1 in the counter list.
                                if (!initialized)
                                {
                                    allUniqueClosestTs.Add(paramTs[d]);
                                    countForClosestT.Add(1);
                                }
                            }
                            //Creating a precursor array to directly sort the values from the divsors, and the counter together.
                            double[] sortedUniqueParamTs = allUniqueClosestTs.ToArray();
                            int[] presortingT = countForClosestT.ToArray();
                            //Sorting the counts first, which gives those the ascending sorted values, then bring the parameter input with it.
                            Array.Sort(presortingT, sortedUniqueParamTs);
                            //By taking the last value from an ascending order sort of a count, you get the closest value.
                            resultingParameters.Add(sortedUniqueParamTs[sortedUniqueParamTs.Length - 1]);
                        }
                    }
                    //To get the final tweens.
                    for (int t = 0; t < preparedCurves.Count - 1; t++)
                    {
                        for (int i = 0; i < factors.Count; i++)
                        {
                            //Similar approach to the one in TweenThroughCurvesAlongCurve.
                            double a = 0.0;
                            double b = 1.0;
                            //Taking the parameters of the current and next isocurve step on the loft surface to act as the new 0-1 to map our input 0-1 onto.
                            double A = resultingParameters[t];
                            double B = resultingParameters[t + 1];
                            double c = factors[i];
                            // The initial value of c from factors[i] is overwritten here. The
                            // variables a and b stay 0 and 1, so the formula reduces to A +
                            // f*(B-A).
                            c = A + (factors[i] - a) * (B - A) / (b - a);
                            //Finding the real isocurve parameter from 0-1 to the area the current isocurve is representing.
                            double remappedT = loftSurface.Domain(0).ParameterAt(c);
                            //Strip the isocurve from the loft surface at the corresponding parameter.
                            Curve isoCurve = loftSurface.IsoCurve(1, remappedT);
                            //Change the isocurve to a NurbsCurve to have weights, and a set amount of degrees, and finally save it for the output.
                            NurbsCurve cachedTween = isoCurve.ToNurbsCurve();
                            offsetTweens.Add(cachedTween);
                        }
                    }
                }
                //Insted of interpolated loft, if one of the straight lofts are the input interpolation, list out the separate surfaces.
                if (interpolationMethod == 0)
                {
                    //This loft focusses just on the 'surfaces' in between.
                    List<Surface> listedLoftSurfaces = new List<Surface>();
                    //Iterate through each value up to 1 less than the amount of preparedCurves, because the first and last ones are taken as is for the tweens (0.0 and 1.0).
                    for (int l = 0; l < preparedCurves.Count - 1; l++)
                    {
                        List<Curve> loftCurveInput = new List<Curve>();
                        loftCurveInput.Add(preparedCurves[l]);
                        loftCurveInput.Add(preparedCurves[l + 1]);
                        //In this case do not cache the whole loft, as we have to into the several segments of it.
                        Brep[] loft = Brep.CreateFromLoft(loftCurveInput, Point3d.Unset, Point3d.Unset, interpolationType[interpolationMethod], false);
                        //Take the first 'surface' from the polysurface the loft command makes.
                        Surface loftSurface = loft[0].Surfaces[0];
                        //Save each surface.
                        listedLoftSurfaces.Add(loftSurface);
                    }
                    //Use the cached surface to derive the tweens from.
                    for (int s = 0; s < listedLoftSurfaces.Count; s++)
                    {
                        for (int f = 0; f < factors.Count; f++)
                        {
                            //Finding the isocurve parameter on the current surface for the tween factor.
                            double workingParameter = listedLoftSurfaces[s].Domain(0).ParameterAt(factors[f]);
                            //Strip the isocurve from the loft surface at the corresponding parameter.
                            Curve isoCurve = listedLoftSurfaces[s].IsoCurve(1, workingParameter);
                            //Change the isocurve to a NurbsCurve to have weights, and a set amount of degrees, and finally save it for the output.
                            NurbsCurve cachedTween = isoCurve.ToNurbsCurve();
                            offsetTweens.Add(cachedTween);
                        }
                    }
                }
                //Go through all the found tweens, and see if they can still be closed, but with just a factor of the tolerance instead of a really small amount, because the extracted isocurves lost their edge already.
                for (int i = 0; i < offsetTweens.Count; i++)
                {
                    // The closability tolerance is twice the final divisor times the document
                    // tolerance. This roughly covers the ends the trimming loop removed.
                    if (offsetTweens[i].IsClosable(DocumentTolerance() * (divisor * 2)))
                    {
                        offsetTweens[i].SetEndPoint(offsetTweens[i].PointAtLength(0.0));
                    }
                }
                //Close shot at projecting all the curves directly back on the surface. Without this, some weights just get slightly out of sync and they sit just outside, or some points sit on the corner of surfaces, creating different curve types and deforming things.
                List<NurbsCurve> squaredTweens = new List<NurbsCurve>();
                for (int j = 0; j < offsetTweens.Count; j++)
                {
                    //Prepared these just like the points in the other curves get prepared with their weights and knots in tact. This basically recreated the projectV parameter on the project command.
                    List<Point3d> correctedOffsetPoints = new List<Point3d>();
                    List<double> correctedOffsetPointsWeights = new List<double>();
                    List<double> correctedOffsetPointsKnots = new List<double>();
                    for (int p = 0; p < offsetTweens[j].Points.Count; p++)
                    {
                        Point3d calculatedControlPoint = offsetTweens[j].Points[p].Location;
                        // The X and Y of each control point are still surface UV values here.
                        // PointAt lifts them back into 3D on the original surface, and the weights
                        // and knots are carried over.
                        Point3d calculatedSurfacePoint = surface.PointAt(calculatedControlPoint.X, calculatedControlPoint.Y);
                        correctedOffsetPoints.Add(calculatedSurfacePoint);
                        double calculatedMarkerWeight = offsetTweens[j].Points[p].Weight;
                        correctedOffsetPointsWeights.Add(calculatedMarkerWeight);
                    }
                    for (int k = 0; k < offsetTweens[j].Knots.Count; k++)
                    {
                        //Caching the knots of the reference curve.
                        double calculatedKnot = offsetTweens[j].Knots[k];
                        correctedOffsetPointsKnots.Add(calculatedKnot);
                    }
                    //Deriving the degree from the amount of knots and control points.
                    int newDegree = (correctedOffsetPointsKnots.Count - correctedOffsetPoints.Count) + 1;
                    //Finally create the actual curve with the newly prepared points, but the corrected weights, and knot numbers.
                    NurbsCurve squaredCurve = NurbsCurve.Create(false, newDegree, correctedOffsetPoints);
                    //Iterating through weights to print them directly to the draft curve points.
                    for (int c = 0; c < squaredCurve.Points.Count; c++)
                    {
                        squaredCurve.Points[c] = new ControlPoint(correctedOffsetPoints[c], correctedOffsetPointsWeights[c]);
                    }
                    for (int c = 0; c < squaredCurve.Knots.Count; c++)
                    {
                        //Iterating through knots to print them directly to the draft curve points.
                        squaredCurve.Knots[c] = correctedOffsetPointsKnots[c];
                    }
                    //Save th fixed tween.
                    squaredTweens.Add(squaredCurve);
                }
                DA.SetDataList(0, squaredTweens);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnConCrvsSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("b306eac4-424a-431b-b70f-35093ba6e304"); }
        }
    }
}
