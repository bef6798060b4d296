/*
 * Tweens one curve between two input curves across a surface, working in the surface's parameter
 * space. Both curves can be rebuilt and refit, and then polycurves are rejoined and closed curves
 * are trimmed open. Each curve's control points are then replaced by their (u, v) on the surface.
 * A normal loft through the two flat curves gives an isocurve at the factor. That isocurve's
 * control points are mapped back through the surface into 3D and given a domain spanning both
 * inputs.
 */
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;


namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Used to Tween Between Two Curves on a Surface.
    /// </summary>
    public class TweenTwoCurvesOnSurface : GH_Component
    {

        /// <summary>
        /// Used to Tween Between Two Curves on a Surface.
        /// </summary>
        public TweenTwoCurvesOnSurface()
          : base("Tween Two Curves On Surface", "Twn2CrvsSrf",
              "Tween between two curves on a surface, if curves are not on the surface they will be pulled to it.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            //Base
            pManager.AddCurveParameter("Curve A", "A", "Curve on surface to tween from", GH_ParamAccess.item); //indx0
            pManager.AddCurveParameter("Curve B", "B", "Curve on surface to tween to", GH_ParamAccess.item); //indx1
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curve on", GH_ParamAccess.item); //indx2
            // A single value; ParameterAt maps it onto the loft's first domain, so 0 and 1 reach
            // the two input curves, and values outside are not clamped here.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve A, 1.0 = Curve B)", GH_ParamAccess.item, 0.5); //indx3
            //Optional
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + System.Environment.NewLine + System.Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 3); //indx4
            // Point Sample runs before Refit, so with both on, Fit acts on the rebuilt curve;
            // Refit's default of 3 keeps it on unless set to 0.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + System.Environment.NewLine + System.Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0); //indx5
        }
        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve on surface", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Inputs
            Grasshopper.Kernel.Types.GH_Curve ghCurveA = null; if (!DA.GetData(0, ref ghCurveA)) { return; }; if (!ghCurveA.IsValid) { return; };
            // Each curve is first read as GH_Curve for the null and validity checks, which end the
            // solve with no output, and then read again as a Curve.
            Curve CurveA = null; ghCurveA.CastTo<Curve>(out CurveA); DA.GetData(0, ref CurveA);
            Grasshopper.Kernel.Types.GH_Curve ghCurveB = null; if (!DA.GetData(1, ref ghCurveB)) { return; }; if (!ghCurveB.IsValid) { return; };
            Curve CurveB = null; ghCurveB.CastTo<Curve>(out CurveB); DA.GetData(1, ref CurveB);
            Grasshopper.Kernel.Types.GH_Surface ghSurface = null; if (!DA.GetData(2, ref ghSurface)) { return; }; if (!ghSurface.IsValid) { return; };
            // This surface object gets its domain changed below, and both the flattening and the
            // final mapping use it.
            Surface SurfaceIn = null; ghSurface.CastTo<Surface>(out SurfaceIn); DA.GetData(2, ref SurfaceIn);
            var TweenFactor = 0.0;
            DA.GetData(3, ref TweenFactor);
            var Refit = 0;
            DA.GetData(4, ref Refit);
            var PointSample = 0;
            DA.GetData(5, ref PointSample);

            //Output Variable:
            Curve tweenOut;

            //Get Start and End Copies and IDs
            var CurveList = new System.Collections.Generic.List<Rhino.Geometry.Curve>() { CurveA, CurveB };
            // Domains are recorded before any change and set the output domain at the end; inputs
            // on [0, 1] and [0, 3] give [0, 3].
            var SourceCurveStarts = new System.Collections.Generic.List<double>();
            var SourceCurveEnds = new System.Collections.Generic.List<double>();
            for (int i = 0; i < CurveList.Count; i++)
            {
                SourceCurveStarts.Add(CurveList[i].Domain.T0);
                SourceCurveEnds.Add(CurveList[i].Domain.T1);
            }

            //CurveSplits for IsClosed
            var indexer = 1;
            // indexer is shared by both curves, so trim passes on curve A raise the starting trim
            // for curve B and the closing tolerance at the end.
            var pulledCurves = new System.Collections.Generic.List<Curve>();
            for (int i = 0; i < CurveList.Count; i++)
            {
                //Direct refit curve if True
                if (PointSample > 0)
                {
                    // Rebuild keeps the curve's degree and Fit uses the Refit degree; a null
                    // result from either keeps the current curve.
                    CurveList[i] = CurveList[i].Rebuild(PointSample, CurveList[i].Degree, false) ?? CurveList[i];
                }
                //Direct refit curve if True
                if (Refit > 0)
                {
                    CurveList[i] = CurveList[i].Fit(Refit, DocumentTolerance(), DocumentAngleTolerance()) ?? CurveList[i];
                }

                Curve connectedCurveOut;
                var splitCurves = CurveList[i].DuplicateSegments();
                // Joined curves are split, their degree-2 pieces are refit to degree 4, and they
                // are rejoined with their old seam position and domain; only the first joined
                // result is kept.
                if (splitCurves.Length > 1)
                {
                    //Joint seam fix
                    var originalCurveStart = CurveList[i].PointAtStart;
                    var originalCurveDomain = CurveList[i].Domain;

                    //Refit before fix
                    for (int j = 0; j < splitCurves.Length; j++)
                    {
                        if (splitCurves[j].Degree == 2)
                        {
                            splitCurves[j] = splitCurves[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                    }
                    Curve[] joinedCurves = Curve.JoinCurves(splitCurves);

                    double t;
                    joinedCurves[0].ClosestPoint(originalCurveStart, out t);
                    joinedCurves[0].ChangeClosedCurveSeam(t);
                    joinedCurves[0].Domain = originalCurveDomain;
                    connectedCurveOut = joinedCurves[0];
                }
                else
                {
                    if (CurveList[i].Degree == 2)
                    {
                        // A single-segment degree-2 curve is refit to degree 4, as the segments
                        // are above.
                        connectedCurveOut = CurveList[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                    else
                    {
                        connectedCurveOut = CurveList[i];
                    }
                }

                //ReLimit until entirely open Curves (Helps with the 'Almost Closed' situation!)
                while (connectedCurveOut.IsClosed)
                {
                    // Each pass trims tolerance × indexer off both ends by length. The trim grows
                    // one step per pass until the curve opens or 1000 passes in total have run.
                    var pointOne = connectedCurveOut.PointAtLength(DocumentTolerance() * indexer);
                    var pointTwo = connectedCurveOut.PointAtLength(connectedCurveOut.GetLength() - DocumentTolerance() * indexer);
                    double TOne, TTwo;

                    connectedCurveOut.ClosestPoint(pointOne, out TOne);
                    connectedCurveOut.ClosestPoint(pointTwo, out TTwo);

                    Interval domainOut; domainOut = new Interval(TOne, TTwo);
                    domainOut.MakeIncreasing();

                    connectedCurveOut = connectedCurveOut.Trim(domainOut);
                    indexer += 1;
                    //Break at an arbitrary? large number to prevent infinite loops!
                    if (indexer == 1000)
                    {
                        break;
                    }
                }

                pulledCurves.Add(connectedCurveOut);
            }

            //Curve Flattening
            var surfaceIn = SurfaceIn;
            var surfaceFlatDomain = new Interval(0.0, 1.0);
            // Unit-square domains put every (u, v) in 0..1 and change the input surface itself,
            // which the PointAt call below relies on.
            surfaceIn.SetDomain(0, surfaceFlatDomain); surfaceIn.SetDomain(1, surfaceFlatDomain);

            var flattenedSourceCurves = new System.Collections.Generic.List<NurbsCurve>();
            for (int i = 0; i < pulledCurves.Count; i++)
            {
                var currentNurbsCurve = pulledCurves[i].ToNurbsCurve();
                var pointWeights = new System.Collections.Generic.List<Point3d>();
                var weightValues = new System.Collections.Generic.List<double>();
                var knotValues = new System.Collections.Generic.List<double>();
                for (int j = 0; j < currentNurbsCurve.Points.Count; j++)
                {
                    var pointWeight = currentNurbsCurve.Points[j].Location;
                    double u = 0; double v = 0;
                    // Flattening replaces each control point with (u, v, 0) of its closest surface
                    // point and keeps weights and knots unchanged.
                    surfaceIn.ClosestPoint(pointWeight, out u, out v);

                    var modifiedpointWeight = new Point3d(u, v, 0);
                    pointWeights.Add(modifiedpointWeight);

                    var weightValue = currentNurbsCurve.Points[j].Weight;
                    weightValues.Add(weightValue);
                }
                for (int j = 0; j < currentNurbsCurve.Knots.Count; j++)
                {
                    var knotValue = currentNurbsCurve.Knots[j];
                    knotValues.Add(knotValue);
                }

                // Create sets the degree and point count, and then points, weights and knots are
                // copied over from the source curve.
                var remadeNurbsCurve = Rhino.Geometry.NurbsCurve.Create(false, currentNurbsCurve.Degree, pointWeights);

                for (int k = 0; k < remadeNurbsCurve.Points.Count; k++)
                {
                    remadeNurbsCurve.Points[k] = new ControlPoint(pointWeights[k], weightValues[k]);
                }
                for (int k = 0; k < remadeNurbsCurve.Knots.Count; k++)
                {
                    remadeNurbsCurve.Knots[k] = knotValues[k];
                }

                flattenedSourceCurves.Add(remadeNurbsCurve);
            }

            //Main Tween Flattened Sequence

            //Base Tween (must output surface)
            var baseLoft = Brep.CreateFromLoft(flattenedSourceCurves, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
            // The loft is always Normal and open. Only its first surface is used, and its domain
            // is not reset, so ParameterAt below maps the 0..1 factor into it.
            var tweenSurface = baseLoft[0].Surfaces[0];

            //Isoparam TweenFactor
            var parameter = tweenSurface.Domain(0).ParameterAt(TweenFactor);
            // IsoCurve(1, …) holds the first parameter constant, giving the curve across the loft
            // at the factor's position.
            var isoCurve = tweenSurface.IsoCurve(1, parameter);
            var tweenSurfaceIsoCurve = isoCurve.ToNurbsCurve();

            //Close Tween Parameters
            if (tweenSurfaceIsoCurve.IsClosable(DocumentTolerance() * (indexer * 2)))
            {
                // Reached when the gap is within tolerance × indexer × 2, e.g. 0.04 with tolerance
                // 0.01 and indexer 2; the end is then moved onto the start.
                tweenSurfaceIsoCurve.SetEndPoint(tweenSurfaceIsoCurve.PointAtLength(0.0));
            }

            //Unrolling the Surface onto the Original Curve
            var tweenPointWeights = new System.Collections.Generic.List<Point3d>();
            var tweenWeightValues = new System.Collections.Generic.List<double>();
            var tweenKnotValues = new System.Collections.Generic.List<double>();

            for (int i = 0; i < tweenSurfaceIsoCurve.Points.Count; i++)
            {
                var pointWeight = tweenSurfaceIsoCurve.Points[i].Location;
                // X and Y are read as (u, v) on the unit-domain surface, lifting each flat control
                // point into 3D.
                var TemporaryPoint = SurfaceIn.PointAt(pointWeight.X, pointWeight.Y);
                tweenPointWeights.Add(TemporaryPoint);

                var weightValue = tweenSurfaceIsoCurve.Points[i].Weight;
                tweenWeightValues.Add(weightValue);
            }
            for (int i = 0; i < tweenSurfaceIsoCurve.Knots.Count; i++)
            {
                var knotValue = tweenSurfaceIsoCurve.Knots[i];
                tweenKnotValues.Add(knotValue);
            }

            //Rhino Rebuild makes the wrong degree NurbsCurve (extra arc), so it needs to be corrected as such
            var DegreeCorrector = tweenKnotValues.Count - tweenPointWeights.Count + 1;
            // The degree comes from knots = points + degree − 1; 7 knots and 5 points give degree
            // 3.
            var remadeTweenCurve = Rhino.Geometry.NurbsCurve.Create(false, DegreeCorrector, tweenPointWeights);
            for (int i = 0; i < remadeTweenCurve.Points.Count; i++)
            {
                remadeTweenCurve.Points[i] = new ControlPoint(tweenPointWeights[i], tweenWeightValues[i]);
            }
            for (int i = 0; i < remadeTweenCurve.Knots.Count; i++)
            {
                remadeTweenCurve.Knots[i] = tweenKnotValues[i];
            }

            //Relimit to match input
            remadeTweenCurve.Domain = new Interval(SourceCurveStarts.Min(), SourceCurveEnds.Max());

            //Output!
            tweenOut = remadeTweenCurve;

            // The tween is output with the domain spanning the smallest start to the largest end
            // of the two inputs.
            DA.SetData(0, tweenOut);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfTwn2CrvsSrfIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID.
        /// </summary>
        public override System.Guid ComponentGuid { get { return new System.Guid("f24b6e1d-27ba-4eb0-b914-5c3d27b4eeef"); } }
    }
}
