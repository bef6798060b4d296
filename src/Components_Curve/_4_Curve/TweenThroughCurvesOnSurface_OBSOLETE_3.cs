/*
 * Tweens between a list of curves by working in the surface's normalized parameter space. Each
 * input curve is optionally rebuilt and/or refit, degree-2 parts are refit to degree 4, and closed
 * curves are trimmed open at the seam. Then every control point is replaced by its closest-point
 * (u, v) on the surface, giving flat curves that keep the original weights and knots. Factors are
 * split into a section index and a fraction. Lofts through the flat curves give the tween
 * isocurves, whose control points are mapped back through surface.PointAt. The counter
 * segmentcount is shared between the seam trimming and the final closing tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Drawing;

namespace Braravel.Components.Components_Curve._4_Curve
{
    public class TweenThroughCurvesOnSurface_OBSOLETE_3 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughCurvesOnSurface_OBSOLETE_3 class.
        /// </summary>
        public TweenThroughCurvesOnSurface_OBSOLETE_3()
            : base("Tween Through Curves On Surface", "TwnThruCrvsSrf",
                "Tween through a set of curves on a surface, if curves are not on the surface they will be pulled to it.",
                "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Order matters: the curve index in this list is what the Factor values count in.
            pManager.AddCurveParameter("Curves", "C", "Set of curves on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curve on", GH_ParamAccess.item);
            // List access, so one tween is produced per factor; the default single factor 0.5
            // gives one tween halfway between curves 0 and 1.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at index 0, Index number of last point = Curve at last index), unless Normalized is true" +
                Environment.NewLine + Environment.NewLine +
                "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine +
                "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + 
                "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", 
                GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Curve at C start, Factor 1.0 = Curve at C end)", GH_ParamAccess.item, false);
            // The integer is used directly as an index into loftTypes, so the listed order must
            // match that list.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // Defaults to 3, so refitting is on unless the user sets 0.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 3);
            // Applied before Refit when both are above zero, so a resampled curve is then refit.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve on surface", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Entries of this list are replaced in place as each curve is rebuilt, refit and
            // re-segmented.
            List<Curve> curves2 = new List<Curve>();
            DA.GetDataList(0, curves2);
            GH_Surface ghSurface = null;
            if (!DA.GetData<GH_Surface>(1, ref ghSurface) || !ghSurface.IsValid) return;
            Surface surface = null;
            ghSurface.CastTo(out surface);
            // Reads input 1 again straight as a Surface and replaces whatever CastTo produced.
            DA.GetData<Surface>(1, ref surface);
            List<double> tweenJump = new List<double>();
            DA.GetDataList(2, tweenJump);
            bool normalized = false;
            DA.GetData(3, ref normalized);
            int joinType = 0;
            DA.GetData(4, ref joinType);
            int refit = 0;
            DA.GetData(5, ref refit);
            int uniform = 0;
            DA.GetData(6, ref uniform);
            List<Curve> resultTweens = new List<Curve>();
            // Tween curves in surface UV space, added in the same order as tweenJump so index i
            // matches factor i.
            List<NurbsCurve> gHtweens = new List<NurbsCurve>();

            //if there are less than two curves, return an error
            if (curves2.Count < 2)
            {
                // No output is set in this branch, so the component produces no tweens at all.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }

            else
            {
                //validate input interpolation type with RuntimeMessage to user
                if (joinType < 0 || joinType > 3)
                {
                    // Resetting to 0 keeps the later loftTypes[joinType] lookup in range.
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");

                    //auto convert back to default value
                    joinType = 0;
                }

                //normalize the range of the incoming curve domain preserving its relative differences
                if (normalized)
                {
                    double oldMin = 0;
                    double oldMax = 1;

                    double newMin = 0;
                    // Maps a 0..1 factor onto 0..Count-1; for example, with 4 curves a normalized
                    // 0.5 becomes 1.5.
                    double newMax = curves2.Count - 1;
                    for (int i = 0; i < tweenJump.Count; i++)
                    {
                        tweenJump[i] = newMin + ((tweenJump[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin));
                    }
                }

                List<int> tweenValueArea = new List<int>();
                List<double> tweenValueAmount = new List<double>();
                // Splits each factor into a section (the lower curve index) and a fraction within
                // it. With 4 curves, 2.5 gives section 2 and fraction 0.5. Values at or below 0
                // clamp to (0, 0), and values at or above 3 clamp to (2, 1), the end of the last
                // section.
                for (int i = 0; i < tweenJump.Count; i++)
                {
                    int baseValue = 0;
                    double decimalValue = 0;
                    if (tweenJump[i] <= 0)
                    {
                        baseValue = 0;
                        decimalValue = 0;
                    }

                    else if (tweenJump[i] >= curves2.Count - 1)
                    {
                        baseValue = curves2.Count - 2;
                        decimalValue = 1;
                    }

                    else
                    {
                        baseValue = (int)(Math.Floor(tweenJump[i]));
                        // Only reached for values strictly between 0 and Count-1, so the value is
                        // positive and % 1 is its fractional part.
                        decimalValue = tweenJump[i] % 1;
                    }

                    tweenValueArea.Add(baseValue);
                    tweenValueAmount.Add(decimalValue);
                }

                //makes sure curve degree and knot vector are the same for qualified tween interpolation
                int segmentcount = 1;

                // segmentcount is declared outside this loop and never reset, so later closed
                // curves start trimming at the count left by earlier ones.
                for (int i = 0; i < curves2.Count; i++)
                {
                    if (uniform > 0)
                    {
                        // Rebuild keeps the curve's degree and uses the input as the control point
                        // count; a null result keeps the curve unchanged.
                        curves2[i] = curves2[i].Rebuild(uniform, curves2[i].Degree, false) ?? curves2[i];
                    }

                    if (refit > 0)
                    {
                        // Fit uses the input as the target degree; a null result keeps the current
                        // curve.
                        curves2[i] = curves2[i].Fit(refit, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()) ?? curves2[i];
                    }

                    Curve resultCurve;
                    //if curve has several segments, refit its degree 2 segments and rejoin them keeping the original seam and domain
                    Curve[] segments = curves2[i].DuplicateSegments();
                    // A multi-segment curve has its degree-2 segments refit to degree 4 and is
                    // rejoined. Its seam is then moved back to the point nearest its old start,
                    // and its old domain is restored.
                    if (segments.Length > 1)
                    {
                        Point3d seamLocation = curves2[i].PointAtStart;
                        Interval previousCurveDomain = curves2[i].Domain;
                        for (int j = 0; j < segments.Length; j++)
                        {
                            if (segments[j].Degree == 2)
                            {
                                segments[j] = segments[j].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                            }
                        }
                        // Only the first joined curve is used.
                        Curve[] joinCurve = Curve.JoinCurves(segments);
                        double curveT;
                        joinCurve[0].ClosestPoint(seamLocation, out curveT);
                        joinCurve[0].ChangeClosedCurveSeam(curveT);
                        joinCurve[0].Domain = previousCurveDomain;
                        resultCurve = joinCurve[0];
                    }

                    else if (curves2[i].Degree == 2)
                    {
                        // A single-segment degree-2 curve is refit to degree 4, like the segments
                        // above.
                        resultCurve = curves2[i].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                    }

                    else
                    {
                        resultCurve = curves2[i];
                    }

                    //makes sure curve is truly closed when cut at seems length, since JoinCurves can't handle tangents at a join
                    while (resultCurve.IsClosed)
                    {
                        // Each pass trims DocumentTolerance * segmentcount of length off both
                        // ends. With tolerance 0.01, the first pass keeps the part from length
                        // 0.01 to L - 0.01. If the result still reads as closed, the gap grows on
                        // the next pass.
                        Point3d seamPointStart = resultCurve.PointAtLength(GH_Component.DocumentTolerance() * segmentcount);
                        Point3d seamPointEnd = resultCurve.PointAtLength(resultCurve.GetLength() - (GH_Component.DocumentTolerance() * segmentcount));
                        double seamTNearStart;
                        resultCurve.ClosestPoint(seamPointStart, out seamTNearStart);
                        double seamTNearEnd;
                        resultCurve.ClosestPoint(seamPointEnd, out seamTNearEnd);
                        Interval trimPoints = new Interval(seamTNearStart, seamTNearEnd);
                        trimPoints.MakeIncreasing();
                        resultCurve = resultCurve.Trim(trimPoints);
                        segmentcount++;
                        // Caps the trimming at 999 passes, so a curve that stays closed cannot
                        // loop forever.
                        if (segmentcount == 1000)
                        {
                            break;
                        }
                    }
                    resultTweens.Add(resultCurve);
                }

                //normalize the domain of input surface
                Interval dominterval = new Interval(0, 1);
                // With a 0..1 domain, the ClosestPoint parameters below and the later PointAt
                // calls share the same normalized space; this changes the surface object read from
                // input 1.
                surface.SetDomain(0, dominterval);
                surface.SetDomain(1, dominterval);

                List<NurbsCurve> startingPointCurves = new List<NurbsCurve>();
                //project incoming curves into surface reference space
                for (int i = 0; i < resultTweens.Count; i++)
                {
                    NurbsCurve nurbscurve = resultTweens[i].ToNurbsCurve();
                    List<Point3d> cPoints = new List<Point3d>();
                    List<double> cWeights = new List<double>();
                    List<double> cKnots = new List<double>();

                    for (int j = 0; j < nurbscurve.Points.Count; j++)
                    {
                        //get the world space point of the control point
                        Point3d cPoint = nurbscurve.Points[j].Location;
                        //pull the world space point to the surface and get its UV parameter location on the surface
                        double u = 0;
                        double v = 0;
                        // The (u, v) of the nearest surface point is stored as x and y with z = 0,
                        // turning each curve into a flat curve in parameter space.
                        surface.ClosestPoint(cPoint, out u, out v);
                        //make a new point in surface reference space between 0 and 1
                        Point3d cuvPoint = new Point3d(u, v, 0);
                        cPoints.Add(cuvPoint);
                        //get the weight of the original control point
                        double cWeight = nurbscurve.Points[j].Weight;
                        cWeights.Add(cWeight);
                    }

                    //get the knots of the original curve
                    for (int j = 0; j < nurbscurve.Knots.Count; j++)
                    {
                        double cKnot = nurbscurve.Knots[j];
                        cKnots.Add(cKnot);
                    }

                    //create a new curve in surface reference space, for every incoming curve
                    NurbsCurve UVnurbscrv = NurbsCurve.Create(false, nurbscurve.Degree, cPoints);
                    for (int j = 0; j < UVnurbscrv.Points.Count; j++)
                    {
                        UVnurbscrv.Points[j] = new ControlPoint(cPoints[j], cWeights[j]);
                    }

                    for (int j = 0; j < UVnurbscrv.Knots.Count; j++)
                    {
                        UVnurbscrv.Knots[j] = cKnots[j];
                    }
                    //these are the curves that will be interpolated in the surface reference space from their control points
                    startingPointCurves.Add(UVnurbscrv);
                }
                // Indexed by the Interpolation Type input: 0 Straight, 1 Normal, 2 Tight, 3
                // Uniform.
                List<LoftType> loftTypes = new List<LoftType>();
                loftTypes.Add(LoftType.Straight);
                loftTypes.Add(LoftType.Normal);
                loftTypes.Add(LoftType.Tight);
                loftTypes.Add(LoftType.Uniform);

                //loft all the curves
                if (joinType > 0)
                {
                    // For types 1 to 3, one loft passes through every UV curve, and only the first
                    // face of the first Brep is used.
                    Brep[] loft = Brep.CreateFromLoft(startingPointCurves, Point3d.Unset, Point3d.Unset, loftTypes[joinType], false);
                    Surface loftSurface = loft[0].Surfaces[0];

                    //normalize the range of the loft surface
                    Interval loftdominterval = new Interval(0, 1);
                    // A 0..1 loft domain lets the section parameters below be compared directly
                    // with tween positions.
                    loftSurface.SetDomain(0, loftdominterval);
                    loftSurface.SetDomain(1, loftdominterval);

                    // Holds, for each input curve, the loft u parameter where that curve lies; the
                    // first and last are fixed at 0 and 1.
                    List<double> lofDomain = new List<double>();

                    //get the normalized parameters of all the base curve intersections with the loft surface
                    for (int i = 0; i < startingPointCurves.Count; i++)
                    {
                        if (i == 0)
                        {
                            lofDomain.Add(0);
                        }

                        else if (i == startingPointCurves.Count - 1)
                        {
                            lofDomain.Add(1);
                        }

                        else
                        {
                            List<double> us = new List<double>();
                            int iterations = 100;
                            Point3d[] points = new Point3d[iterations];
                            // Samples each inner curve at 100 points, ends included, and records
                            // the loft u of each point's closest point.
                            double[] parameters = startingPointCurves[i].DivideByCount(iterations - 1, true, out points);

                            for (int j = 0; j < points.Length; j++)
                            {
                                double u = 0;
                                double v = 0;
                                loftSurface.ClosestPoint(points[j], out u, out v);
                                us.Add(u);
                            }

                            List<double> values = new List<double>();
                            List<int> counts = new List<int>();

                            // Counts how often each exact u value occurs; exact equality is used,
                            // so only identical doubles are grouped.
                            for (int j = 0; j < us.Count; j++)
                            {
                                bool found = false;
                                for (int k = 0; k < values.Count; k++)
                                {
                                    if (values[k] == us[j])
                                    {
                                        counts[k] = counts[k] + 1;
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    values.Add(us[j]);
                                    counts.Add(1);
                                }
                            }

                            double[] inta = values.ToArray();
                            // Array.Sort orders the u values by ascending count, so the last entry
                            // is the most frequent u and is taken as that curve's loft parameter.
                            int[] inttt = counts.ToArray();
                            // Sort by count, most frequent value last
                            Array.Sort(inttt, inta);
                            lofDomain.Add(inta[inta.Length - 1]);
                        }

                    }
                    for (int i = 0; i < tweenJump.Count; i++)
                    {
                        double sectionstart = tweenValueArea[i];
                        double sectionend = tweenValueArea[i] + 1;
                        double surfacestart = lofDomain[tweenValueArea[i]];
                        double surfaceend = lofDomain[tweenValueArea[i] + 1];
                        // Remaps a section's fraction onto the loft span between its two curves.
                        // With lofDomain [0, 0.3, 0.7, 1] and factor 1.5, section 1 runs from 0.3
                        // to 0.7, giving 0.3 + 0.5 * 0.4 = 0.5. tweenJump is overwritten with this
                        // loft parameter.
                        tweenJump[i] = surfacestart + ((tweenValueArea[i] + tweenValueAmount[i] - sectionstart) * (surfaceend - surfacestart) / (sectionend - sectionstart));
                        double u = loftSurface.Domain(0).ParameterAt(tweenJump[i]);
                        // IsoCurve direction 1 holds the first parameter at u and runs along the
                        // second.
                        Curve ctrlPts = loftSurface.IsoCurve(1, u);
                        //using ToNurbsCurve preserves degree of curve
                        NurbsCurve ctrlPtsCrvs = ctrlPts.ToNurbsCurve();
                        gHtweens.Add(ctrlPtsCrvs);
                    }
                }

                //loft each pair of neighbouring curves and take the tween from the pair it falls between
                if (joinType == 0)
                {
                    // Type 0 builds one straight loft per neighbouring pair, so lofts[k] spans
                    // curve k to curve k+1 and matches the section index.
                    List<Surface> lofts = new List<Surface>();
                    for (int i = 0; i < startingPointCurves.Count - 1; i++)
                    {
                        List<Curve> twoCurves = new List<Curve>();
                        twoCurves.Add(startingPointCurves[i]);
                        twoCurves.Add(startingPointCurves[i + 1]);
                        Brep[] loft = Brep.CreateFromLoft(twoCurves, Point3d.Unset, Point3d.Unset, loftTypes[joinType], false);
                        Surface loftSurface = loft[0].Surfaces[0];
                        lofts.Add(loftSurface);
                    }

                    for (int i = 0; i < tweenJump.Count; i++)
                    {
                        // The section fraction (0..1) is mapped through that pair's own loft
                        // domain, so no remapping table is needed.
                        double u = lofts[tweenValueArea[i]].Domain(0).ParameterAt(tweenValueAmount[i]);
                        Curve ctrlPts = lofts[tweenValueArea[i]].IsoCurve(1, u);
                        NurbsCurve ctrlPtsCrvs = ctrlPts.ToNurbsCurve();
                        gHtweens.Add(ctrlPtsCrvs);
                    }
                }

                //close nurbs curve if it is closed after all operations are completed
                for (int i = 0; i < tweenJump.Count; i++)
                {
                    // The tolerance uses the final segmentcount, doubled, so a tween whose ends
                    // were pulled apart by seam trimming can be snapped shut. Setting the end to
                    // the point at length 0 closes it exactly.
                    if (gHtweens[i].IsClosable(GH_Component.DocumentTolerance() * (segmentcount*2)))
                    {
                        gHtweens[i].SetEndPoint(gHtweens[i].PointAtLength(0));
                    }
                }
                
                List<NurbsCurve> finalTweens = new List<NurbsCurve>();
                //place the curves back in world space
                for (int i = 0; i < gHtweens.Count; i++)
                {
                    List<Point3d> resultPts = new List<Point3d>();
                    List<double> resultWghts = new List<double>();
                    List<double> resultKnts = new List<double>();
                    for (int j = 0; j < gHtweens[i].Points.Count; j++)
                    {
                        // Control point x and y hold surface (u, v), which PointAt turns back into
                        // a world point on the 0..1 domain surface.
                        Point3d resultPt = gHtweens[i].Points[j].Location;

                        Point3d finalWorldPt = surface.PointAt(resultPt.X, resultPt.Y);
                        resultPts.Add(finalWorldPt);
                        double resultWght = gHtweens[i].Points[j].Weight;
                        resultWghts.Add(resultWght);
                    }

                    for (int j = 0; j < gHtweens[i].Knots.Count; j++)
                    {
                        double resultKnt = gHtweens[i].Knots[j];
                        resultKnts.Add(resultKnt);
                    }

                    // Since knot count = points + degree - 1, this recovers the degree; for
                    // example, 7 points and 9 knots give 3.
                    int numKnts = resultKnts.Count - resultPts.Count + 1;
                    NurbsCurve finalWorldCrv = NurbsCurve.Create(false, numKnts, resultPts);

                    for (int j = 0; j < finalWorldCrv.Points.Count; j++)
                    {
                        // Create makes a curve with the right point and knot counts; the weights
                        // and knots are then copied so the world curve shares the UV tween's
                        // parametrization.
                        finalWorldCrv.Points[j] = new ControlPoint(resultPts[j], resultWghts[j]);
                    }

                    for (int j = 0; j < finalWorldCrv.Knots.Count; j++)
                    {
                        finalWorldCrv.Knots[j] = resultKnts[j];
                    }

                    finalTweens.Add(finalWorldCrv);
                }
                // One world-space curve per factor, in input order.
                DA.SetDataList(0, finalTweens);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnThruCrvsSrfIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar panels, while documents that
        /// store its ComponentGuid can still create it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved documents find this component by this value, so changing it would break their
            // link to it.
            get { return new Guid("0bcc35aa-2b49-4ce8-b832-44197a9b172f"); }
        }
    }
}
