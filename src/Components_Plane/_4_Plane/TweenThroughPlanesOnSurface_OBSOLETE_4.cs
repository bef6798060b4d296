/*
 * Produces one tween plane per factor, placed along the whole chain of input planes, with its
 * origin on a surface. Plane origins are pulled to (u,v) parameters, and a path through them is
 * either a straight blend, a polyline or an interpolated curve in that parameter space. Without
 * Equalized, each factor becomes a segment index plus a local 0..1 value, and the point comes from
 * that pair's blend or curve segment. With Equalized, the factor is placed on the whole path
 * first, and the pair is then found from the curve parameters where the plane origins sit. In both
 * branches the origin comes from Surface.PointAt, and the axes are tweened between the pair's
 * planes by quaternion rotation or by axis blending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Plane._4_Plane
{
    /// <summary>
    /// A Grasshopper component whose registration order fixes the DA.GetData indices, from 0 for
    /// the planes through 8 for the quaternion flag.
    /// </summary>
    public class TweenThroughPlanesOnSurface_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughPlanesOnSurface_OBSOLETE_4 class.
        /// </summary>
        public TweenThroughPlanesOnSurface_OBSOLETE_4()
            : base("Tween Through Planes On Surface", "TwnThruPlnsSrf", "Tween through a set of planes on a surface, if plane origins are not on the surface they will be pulled to it.", "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Index 0; consecutive entries define the segments the factors travel through, so the
            // order of the list sets the route.
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween plane on", GH_ParamAccess.item);
            // Index 2, default 0.5. The output has one plane per factor, in the same order as the
            // factors.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl start, 1.0 = Plane at Pl end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            // Index 3, default true. The two branches convert factors in opposite directions: the
            // per-segment branch works in index units, and the equalized branch works in 0..1.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, factors between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.item, true);
            // Index 4, default false; it switches to placing factors on the whole path before
            // looking up which pair of planes they fall between.
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input plane set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input plane set and the tween path curvature", GH_ParamAccess.item, false);
            // Index 6, default 3; non-positive or even values are raised to an odd degree in
            // SolveInstance.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // Index 8, default true; false blends the X and Y axis vectors instead.
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // One plane per factor, in factor order.
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on surface", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
            //================================================
            // All the in/out parameters are in this section.
            //================================================
        {
            //----------------
            // LISTS
            //================
            List<Plane> ContracInputPlanes = new List<Plane>();
            List<double> ContracInputTweenFactors = new List<double>();

            //----------------
            // PARAMETERS
            //================
            DA.GetDataList(0, ContracInputPlanes);
            GH_Surface ContracInputSrfGH = null;
            // With no surface data, or with an invalid surface, the solve stops before any output
            // is written.
            if (!DA.GetData(1, ref ContracInputSrfGH))
                return;
            if (!ContracInputSrfGH.IsValid)
                return;
            Surface ContracInputSrf = null;
            ContracInputSrfGH.CastTo(out ContracInputSrf);
            DA.GetData(1, ref ContracInputSrf);
            DA.GetDataList(2, ContracInputTweenFactors);
            bool ContracInputNormalized = false;
            DA.GetData(3, ref ContracInputNormalized);
            bool ContracInputEqualized = false;
            DA.GetData(4, ref ContracInputEqualized);
            bool ContracInputWeighted = false;
            DA.GetData(5, ref ContracInputWeighted);
            int ContracInputCurveDegree = 0;
            DA.GetData(6, ref ContracInputCurveDegree);
            int ContracInputInterpolationType = 0;
            DA.GetData(7, ref ContracInputInterpolationType);
            bool ContracInputInterpolateWithQuaternion = false;
            DA.GetData(8, ref ContracInputInterpolateWithQuaternion);

            //================================================
            // The actual functionality of the component may 
            // be scripted here, use the variables above!
            //================================================

            //================
            // VARIABLES
            //================
            List<Plane?> ContracOutputPlane = new List<Plane?>();
            Plane ContracCopiedPlane = new Plane();

            //================
            // METHODS
            //================
            if (ContracInputPlanes.Count == 1)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
            else
            {
                //CHECK INPUTS
                if (ContracInputInterpolationType < 0 || ContracInputInterpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    ContracInputInterpolationType = 0;
                }
                // Negative degrees are made positive, and zero or even values go up by one: -2
                // becomes 2 and then 3, 6 becomes 7, and 3 stays 3.
                ContracInputCurveDegree = Math.Abs(ContracInputCurveDegree);
                if (ContracInputCurveDegree <= 0 || ContracInputCurveDegree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    ContracInputCurveDegree += 1;
                }
                // This matches the straight-blend test used in evaluation, and it only warns when
                // Equalized is off, because the equalized branch reads Weighted on the whole path
                // instead.
                if ((!(ContracInputInterpolationType != 0 && ContracInputPlanes.Count >= 3) || ContracInputCurveDegree == 1) && (ContracInputWeighted && !ContracInputEqualized))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                //Planes
                List<Point3d> ContracPlaneOrigins = new List<Point3d>();
                for (int i = 0; i < ContracInputPlanes.Count; i++)
                {
                    Point3d ContracPlaneOrigin = ContracInputPlanes[i].Origin;
                    ContracPlaneOrigins.Add(ContracPlaneOrigin);
                }

                //Surface
                Interval ContracTweenPathDomain = new Interval(0.0, 1.0);
                // Receives the 3D origin for each factor in factor order; the rotation loops read
                // it back by the same index.
                List<Point3d> ContracPointOnSrf = new List<Point3d>();
                // Holds the (u,v) of each plane origin in X and Y with Z 0. Both the tween path
                // and its split or breakpoint parameters come from these points.
                List<Point3d> ContracPointOnSrf2 = new List<Point3d>();
                for (int i = 0; i < ContracInputPlanes.Count; i++)
                {
                    double u = 0.0;
                    double v = 0.0;
                    ContracInputSrf.ClosestPoint(ContracPlaneOrigins[i], out u, out v);
                    Point3d ContracUV = new Point3d(u, v, 0);
                    ContracPointOnSrf2.Add(ContracUV);
                }
                NurbsCurve ContracTweenPath = null;
                // Built whenever interpolation is not linear or degree is not 1, and always when
                // Equalized is on, because the equalized branch always uses this path.
                if (!(ContracInputInterpolationType == 0 && ContracInputPlanes.Count < 3) || !(ContracInputCurveDegree == 1) || ContracInputEqualized)
                {
                    // The list is indexed by interpolation type minus one: Chord, then
                    // ChordSquareRoot, then Uniform.
                    List<CurveKnotStyle> ContracCurveTypes = new List<CurveKnotStyle>();
                    CurveKnotStyle ContracCurveKnotChord = CurveKnotStyle.Chord;
                    CurveKnotStyle ContracCurveKnotSqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle ContracCurveKnotUniform = CurveKnotStyle.Uniform;
                    ContracCurveTypes.Add(ContracCurveKnotChord);
                    ContracCurveTypes.Add(ContracCurveKnotSqrt);
                    ContracCurveTypes.Add(ContracCurveKnotUniform);

                    //Create tweening curve
                    if (ContracInputInterpolationType == 0)
                    {
                        // Type 0 connects the (u,v) points with straight spans.
                        Polyline ContracPolyline = new Polyline(ContracPointOnSrf2);
                        ContracTweenPath = ContracPolyline.ToNurbsCurve();
                    }
                    else
                    {
                        NurbsCurve ContracInterpolated = Curve.CreateInterpolatedCurve(ContracPointOnSrf2, ContracInputCurveDegree, ContracCurveTypes[ContracInputInterpolationType - 1]).ToNurbsCurve();
                        ContracTweenPath = ContracInterpolated;
                    }
                    // With a 0..1 domain, closest-point parameters and equalized factors are both
                    // fractions of the whole path.
                    ContracTweenPath.Domain = ContracTweenPathDomain;
                }

                //TWEEN
                Point3d ContracPointOnTweenPath = new Point3d();
                if (!ContracInputEqualized)
                {
                    //Normalized factors
                    if (ContracInputNormalized)
                    {
                        double ContracIndexFactorOld = 0.0;
                        double ContracIndexFactorNew = (double)ContracPlaneOrigins.Count - 1.0;
                        double ContracFlat = 0.0;
                        double ContracCurved = 1.0;
                        for (int i = 0; i < ContracInputTweenFactors.Count; i++)
                        {
                            // Maps 0..1 onto index units. The formula reduces to f*(n-1), so with
                            // 4 planes 0.5 becomes 1.5, halfway between planes 1 and 2.
                            ContracInputTweenFactors[i] = ContracFlat + ((ContracInputTweenFactors[i] - ContracIndexFactorOld) * (ContracIndexFactorNew - ContracFlat)) / (ContracCurved - ContracIndexFactorOld);
                        }
                    }

                    //Indices
                    List<int> ContracIndicesP1 = new List<int>();
                    List<double> ContracNewFactors = new List<double>();
                    for (int i = 0; i < ContracInputTweenFactors.Count; i++)
                    {
                        // Splits each factor in index units into a segment k and a local w: 1.5
                        // gives k=1 and w=0.5, and 2.0 gives k=2 and w=0, the start of segment 2.
                        // Values at or below 0 pin to the start of the first segment and values at
                        // or above n-1 to the end of the last, so k stays in 0..n-2 and w in 0..1.
                        if (ContracInputTweenFactors[i] <= 0)
                        {
                            ContracIndicesP1.Add(0);
                            ContracNewFactors.Add(0);
                        }
                        else if (ContracInputTweenFactors[i] >= (double)ContracPlaneOrigins.Count - 1.0)
                        {
                            ContracIndicesP1.Add(ContracPlaneOrigins.Count - 2);
                            ContracNewFactors.Add(1);
                        }
                        else
                        {
                            int k = (int)Math.Floor(ContracInputTweenFactors[i]);
                            ContracIndicesP1.Add(k);
                            double w = ContracInputTweenFactors[i] % 1;
                            ContracNewFactors.Add(w);
                        }
                    }

                    //Evaluate points
                    if (!(ContracInputInterpolationType != 0 && ContracPlaneOrigins.Count >= 3) || ContracInputCurveDegree == 1)
                    {
                        for (int i = 0; i < ContracInputTweenFactors.Count; i++)
                        {
                            //Evaluate preliminary parameter on surface
                            double ContracRawPointOnSrfIndexU = 0.0;
                            double ContracRawPointOnSrfIndexV = 0.0;
                            // These closest-point lookups give the same (u,v) already stored for
                            // planes k and k+1.
                            ContracInputSrf.ClosestPoint(ContracPlaneOrigins[ContracIndicesP1[i]], out ContracRawPointOnSrfIndexU, out ContracRawPointOnSrfIndexV);
                            double ContracRawPointOnSrfIndexP1U = 0.0;
                            double ContracRawPointOnSrfIndexP1V = 0.0;
                            ContracInputSrf.ClosestPoint(ContracPlaneOrigins[ContracIndicesP1[i] + 1], out ContracRawPointOnSrfIndexP1U, out ContracRawPointOnSrfIndexP1V);
                            // For example, u values 0.2 and 0.6 with w=0.25 give 0.3; v is mixed
                            // the same way.
                            double ContracPreliminaryParameterOnSrfU = ContracRawPointOnSrfIndexU +
                                (ContracRawPointOnSrfIndexP1U - ContracRawPointOnSrfIndexU) * ContracNewFactors[i];
                            double ContracPreliminaryParameterOnSrfV = ContracRawPointOnSrfIndexV +
                                (ContracRawPointOnSrfIndexP1V - ContracRawPointOnSrfIndexV) * ContracNewFactors[i];
                            ContracPointOnTweenPath = ContracInputSrf.PointAt(ContracPreliminaryParameterOnSrfU, ContracPreliminaryParameterOnSrfV);
                            ContracPointOnSrf.Add(ContracPointOnTweenPath);
                        }
                    }
                    else
                    {
                        //Divide the tween path
                        List<double> ContracCurveParameters = new List<double>();
                        // Only interior points split the path, so segment k runs from plane k to
                        // plane k+1, and the index from the step above selects it directly.
                        for (int i = 1; i < ContracPointOnSrf2.Count - 1; i++)
                        {
                            double ContracCurveParameter = 0.0;
                            ContracTweenPath.ClosestPoint(ContracPointOnSrf2[i], out ContracCurveParameter);
                            ContracCurveParameters.Add(ContracCurveParameter);
                        }
                        Curve[] ContracDividedTweenPath = ContracTweenPath.Split(ContracCurveParameters);

                        //Evaluate preliminary parameter on tweening curve
                        for (int i = 0; i < ContracInputTweenFactors.Count; i++)
                        {
                            // Resets the segment to 0..1 so w is a parameter on it; setting it
                            // again for a later factor on the same segment leaves it unchanged.
                            ContracDividedTweenPath[ContracIndicesP1[i]].Domain = ContracTweenPathDomain;

                            // Weighted mode takes the point at parameter w and then replaces w
                            // with the arc-length fraction up to it, which the rotation loop uses.
                            // Unweighted mode places the point by normalized length and leaves w
                            // as it is.
                            if (ContracInputWeighted)
                            {
                                ContracPointOnTweenPath = ContracDividedTweenPath[ContracIndicesP1[i]].PointAt(ContracNewFactors[i]);
                                Interval ContracUnweightedNormDomain = new Interval(0, ContracNewFactors[i]);
                                double ContracUnweightedNormLength = ContracDividedTweenPath[ContracIndicesP1[i]].GetLength(ContracUnweightedNormDomain);
                                double ContracFlat = 0;
                                double ContracUnweightedTotalLength = ContracDividedTweenPath[ContracIndicesP1[i]].GetLength();
                                double ContracCurved = 0;
                                double ContracWeighted = 1;
                                // This reduces to the length up to w divided by the segment
                                // length; for example, parameter 0.5 covering 3 of 12 units gives
                                // 0.25.
                                ContracNewFactors[i] = ContracCurved + ((ContracUnweightedNormLength - ContracFlat) * (ContracWeighted - ContracCurved)) / (ContracUnweightedTotalLength - ContracFlat);
                            }
                            else
                                ContracPointOnTweenPath = ContracDividedTweenPath[ContracIndicesP1[i]].PointAtNormalizedLength(ContracNewFactors[i]);

                            //Evaluate preliminary point on surface
                            Point3d ContracTweenPointOnSrf = ContracInputSrf.PointAt(ContracPointOnTweenPath.X, ContracPointOnTweenPath.Y);
                            // Points are appended in factor order, so index i here matches factor
                            // i in the rotation loop.
                            ContracPointOnSrf.Add(ContracTweenPointOnSrf);
                        }
                    }

                    //Tween plane rotation
                    for (int i = 0; i < ContracInputTweenFactors.Count; i++)
                    {
                        // Segment k's two planes set the start and end orientations, and w, which
                        // weighting may have rewritten, sets how far between them the result lies.
                        if (ContracInputInterpolateWithQuaternion)
                        {
                            //Setup
                            Plane ContracPlaneStart = new Plane(ContracInputPlanes[ContracIndicesP1[i]]);
                            Plane ContracPlaneEnd = new Plane(ContracInputPlanes[ContracIndicesP1[i] + 1]);
                            Plane ContracPlaneRotation = new Plane(ContracPlaneStart);
                            double ContracAngle = 0.0;
                            Vector3d ContracAxis = new Vector3d();

                            //Get rotation
                            Quaternion.Rotation(ContracPlaneStart, ContracPlaneEnd).GetRotation(out ContracAngle, out ContracAxis);
                            // Angles above pi are shifted by 2pi so the turn goes the shorter way,
                            // and the start copy is then turned by w times that angle about the
                            // quaternion's axis.
                            ContracAngle = (ContracAngle > Math.PI) ? ContracAngle - 2 * Math.PI : ContracAngle;
                            ContracPlaneRotation.Rotate(ContracNewFactors[i] * ContracAngle, ContracAxis, ContracPlaneRotation.Origin);

                            //Plane
                            Plane ContracTweenPlane = new Plane(ContracPointOnSrf[i], ContracPlaneRotation.XAxis, ContracPlaneRotation.YAxis);

                            //Add to outputs
                            ContracCopiedPlane = ContracTweenPlane;
                            ContracOutputPlane.Add(ContracTweenPlane);
                        }
                        else
                        {
                            //Create plane
                            Vector3d ContracXAxisI = ContracInputPlanes[ContracIndicesP1[i]].XAxis;
                            // The pair's axes are mixed linearly by w; the Plane constructor
                            // unitizes X and makes Y perpendicular to it.
                            Vector3d ContracXAxisP1 = ContracInputPlanes[ContracIndicesP1[i] + 1].XAxis;
                            Vector3d ContracXAxisD = (ContracXAxisP1 - ContracXAxisI) * ContracNewFactors[i];
                            Vector3d ContracXAxis = ContracXAxisI + ContracXAxisD;
                            Vector3d ContracYAxisI = ContracInputPlanes[ContracIndicesP1[i]].YAxis;
                            Vector3d ContracYAxisP1 = ContracInputPlanes[ContracIndicesP1[i] + 1].YAxis;
                            Vector3d ContracYAxisD = (ContracYAxisP1 - ContracYAxisI) * ContracNewFactors[i];
                            Vector3d ContracYAxis = ContracYAxisI + ContracYAxisD;
                            Plane ContracTweenPlane = new Plane(ContracPointOnSrf[i], ContracXAxis, ContracYAxis);

                            //Rotate plane location on surface
                            ContracYAxis.Unitize();
                            ContracTweenPlane.YAxis.Unitize();
                            // Rotating from the plane's unit Y toward the bisector of it and the
                            // unitized blended Y turns the plane about its origin by half the
                            // angle between them.
                            Vector3d ContracRotationAxisD = (ContracYAxis - ContracTweenPlane.YAxis) * 0.5;
                            Vector3d ContracRotationAxis = ContracTweenPlane.YAxis + ContracRotationAxisD;
                            ContracTweenPlane.Transform(Transform.Rotation(ContracTweenPlane.YAxis, ContracRotationAxis, ContracPointOnSrf[i]));

                            //Add to outputs
                            ContracCopiedPlane = ContracTweenPlane;
                            ContracOutputPlane.Add(ContracCopiedPlane);
                        }
                    }
                }
                else
                {
                    //Non normalized factors
                    if (!ContracInputNormalized)
                    {
                        double ContracIndexFactorOld = 0.0;
                        double ContracIndexFactorNew = (double)ContracPlaneOrigins.Count - 1.0;
                        double ContracFlat = 0.0;
                        double ContracCurved = 1.0;
                        for (int i = 0; i < ContracInputTweenFactors.Count; i++)
                        {
                            // Converts index units into 0..1 as f/(n-1); for example, with 4
                            // planes 1.5 becomes 0.5.
                            ContracInputTweenFactors[i] = ContracFlat + ((ContracInputTweenFactors[i] - ContracIndexFactorOld) * (ContracCurved - ContracFlat)) / (ContracIndexFactorNew - ContracIndexFactorOld);
                        }
                    }

                    //Evaluate points on surface
                    for (int i = 0; i < ContracInputTweenFactors.Count; i++)
                    {
                        // Factors at or below 0 take the path start, and factors at or above 1
                        // take the path end; these factors keep their values for the lookup below.
                        if (ContracInputTweenFactors[i] <= 0)
                            ContracPointOnTweenPath = ContracTweenPath.PointAtStart;
                        else if (ContracInputTweenFactors[i] >= 1)
                            ContracPointOnTweenPath = ContracTweenPath.PointAtEnd;
                        else
                        {
                            // Weighted mode reads the factor as a path parameter, which follows
                            // the curve's own parameter spacing. Unweighted mode places the point
                            // by fraction of arc length and then replaces the factor with the
                            // curve parameter at that length. Either way, the lookup below
                            // receives a curve parameter.
                            if (ContracInputWeighted)
                                ContracPointOnTweenPath = ContracTweenPath.PointAt(ContracInputTweenFactors[i]);
                            else
                            {
                                ContracPointOnTweenPath = ContracTweenPath.PointAtNormalizedLength(ContracInputTweenFactors[i]);
                                double ContracCurveParameter = 0.0;
                                ContracTweenPath.NormalizedLengthParameter(ContracInputTweenFactors[i], out ContracCurveParameter);
                                ContracInputTweenFactors[i] = ContracCurveParameter;
                            }
                        }
                        Point3d ContracTweenPointOnSrf = ContracInputSrf.PointAt(ContracPointOnTweenPath.X, ContracPointOnTweenPath.Y);
                        ContracPointOnSrf.Add(ContracTweenPointOnSrf);
                    }

                    //Evaluate silent parameters on tweening curve
                    List<double> ContracCurveParameters = new List<double>();
                    // Breakpoints in curve parameters: 0, then where each interior plane's (u,v)
                    // lies on the path, then 1. This gives n entries and n-1 spans that match the
                    // plane pairs.
                    ContracCurveParameters.Add(0.0);
                    for (int i = 1; i < ContracInputPlanes.Count - 1; i++)
                    {
                        double ContracCurveParameter = 0.0;
                        ContracTweenPath.ClosestPoint(ContracPointOnSrf2[i], out ContracCurveParameter);
                        ContracCurveParameters.Add(ContracCurveParameter);
                    }
                    ContracCurveParameters.Add(1.0);

                    for (int i = 0; i < ContracInputTweenFactors.Count; i++)
                    {
                        //Get index
                        int ContracCurveIndex = 0;
                        // End factors go to the first or last pair. Otherwise the first breakpoint
                        // not below the factor closes the span; for example, breakpoints 0, 0.3,
                        // 0.7, 1 and factor 0.5 stop at entry 2, which gives pair 1.
                        if (ContracInputTweenFactors[i] <= 0)
                            ContracCurveIndex = 0;
                        else if (ContracInputTweenFactors[i] >= 1)
                            ContracCurveIndex = ContracInputPlanes.Count - 2;
                        else
                        {
                            for (int j = 0; j < ContracCurveParameters.Count; j++)
                            {
                                if (ContracInputTweenFactors[i] <= ContracCurveParameters[j])
                                {
                                    ContracCurveIndex = j - 1;
                                    break;
                                }
                            }
                        }

                        //Evaluate  and output plane on surface
                        double ContracPreliminaryParameter = 0.0;
                        double ContracIndexPParameter = ContracCurveParameters[ContracCurveIndex];
                        double ContracIndexP1Parameter = ContracCurveParameters[ContracCurveIndex + 1];
                        double ContracFlat = 0.0;
                        double ContracCurved = 1.0;
                        // Local position within the span: (0.5-0.3)/(0.7-0.3)=0.5 in the example
                        // above. Clamping to 0..1 keeps the rotation between the pair's two
                        // orientations.
                        ContracPreliminaryParameter = ContracFlat + ((ContracInputTweenFactors[i] - ContracIndexPParameter) * (ContracCurved - ContracFlat)) / (ContracIndexP1Parameter - ContracIndexPParameter);
                        if (ContracPreliminaryParameter <= 0.0)
                            ContracPreliminaryParameter = 0.0;
                        if (ContracPreliminaryParameter >= 1.0)
                            ContracPreliminaryParameter = 1.0;

                        //Tween plane rotation
                        if (ContracInputInterpolateWithQuaternion)
                        {
                            //Setup
                            Plane ContracPlaneStart = new Plane(ContracInputPlanes[ContracCurveIndex]);
                            Plane ContracPlaneEnd = new Plane(ContracInputPlanes[ContracCurveIndex + 1]);
                            Plane ContracPlaneRotation = new Plane(ContracPlaneStart);
                            double ContracAngle = 0.0;
                            Vector3d ContracAxis = new Vector3d();

                            //Get rotation
                            Quaternion.Rotation(ContracPlaneStart, ContracPlaneEnd).GetRotation(out ContracAngle, out ContracAxis);
                            ContracAngle = (ContracAngle > Math.PI) ? ContracAngle - 2 * Math.PI : ContracAngle;
                            ContracPlaneRotation.Rotate(ContracPreliminaryParameter * ContracAngle, ContracAxis, ContracPlaneRotation.Origin);

                            //Plane
                            Plane ContracTweenPlane = new Plane(ContracPointOnSrf[i], ContracPlaneRotation.XAxis, ContracPlaneRotation.YAxis);

                            //Add to outputs
                            ContracCopiedPlane = ContracTweenPlane;
                            ContracOutputPlane.Add(ContracTweenPlane);
                        }
                        else
                        {
                            //Create plane
                            Vector3d ContracXAxisI = ContracInputPlanes[ContracCurveIndex].XAxis;
                            // Same axis blending as the per-segment branch, with the local span
                            // position in place of w.
                            Vector3d ContracXAxisP1 = ContracInputPlanes[ContracCurveIndex + 1].XAxis;
                            Vector3d ContracXAxisD = (ContracXAxisP1 - ContracXAxisI) * ContracPreliminaryParameter;
                            Vector3d ContracXAxis = ContracXAxisI + ContracXAxisD;
                            Vector3d ContracYAxisI = ContracInputPlanes[ContracCurveIndex].YAxis;
                            Vector3d ContracYAxisP1 = ContracInputPlanes[ContracCurveIndex + 1].YAxis;
                            Vector3d ContracYAxisD = (ContracYAxisP1 - ContracYAxisI) * ContracPreliminaryParameter;
                            Vector3d ContracYAxis = ContracYAxisI + ContracYAxisD;
                            Plane ContracTweenPlane = new Plane(ContracPointOnSrf[i], ContracXAxis, ContracYAxis);

                            //Rotate plane location on surface
                            ContracYAxis.Unitize();
                            ContracTweenPlane.YAxis.Unitize();
                            // The bisector rotation turns the plane about its surface origin
                            // halfway toward the blended Y direction.
                            Vector3d ContracRotationAxisD = (ContracYAxis - ContracTweenPlane.YAxis) * 0.5;
                            Vector3d ContracRotationAxis = ContracTweenPlane.YAxis + ContracRotationAxisD;
                            ContracTweenPlane.Transform(Transform.Rotation(ContracTweenPlane.YAxis, ContracRotationAxis, ContracPointOnSrf[i]));

                            //Add to outputs
                            ContracCopiedPlane = ContracTweenPlane;
                            ContracOutputPlane.Add(ContracCopiedPlane);
                        }
                    }
                }

                //================
                // OUTPUTS
                //================
                DA.SetDataList(0, ContracOutputPlane);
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
                // Hidden keeps the component out of the panels, while definitions that already
                // contain it still load through the fixed ComponentGuid.
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruPlnsSrfIcon;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("21fc96bc-379f-42c3-9e56-84e46e734dfc"); }
        }
    }
}
