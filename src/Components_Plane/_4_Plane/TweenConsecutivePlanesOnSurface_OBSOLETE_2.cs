/*
 * Builds tween planes between each consecutive pair of input planes and places their origins on a
 * surface. Plane origins are pulled onto the surface as (u,v) parameters, and the positions
 * between them are worked out in that parameter space. For each pair the position is either a
 * straight blend of the two (u,v) points or a point on one segment of a polyline or interpolated
 * curve through all of them. Each position is mapped back to 3D with Surface.PointAt. The axes
 * come from the pair's two planes, either by quaternion rotation or by blending the axis vectors.
 * Results go out pair by pair, with all factors for one pair before the next pair.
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
    /// A Grasshopper component whose input registration order fixes the indices SolveInstance reads
    /// with DA.GetData, from 0 for the planes through 6 for the quaternion flag.
    /// </summary>
    public class TweenConsecutivePlanesOnSurface_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenConsecutivePlanesOnSurface_OBSOLETE_2 class.
        /// </summary>
        public TweenConsecutivePlanesOnSurface_OBSOLETE_2()
            : base("Tween Consecutive Planes On Surface", "TwnConPlnsSrf", "Tween consecutively between a set of planes on a surface, if plane origins are not on the surface they will be pulled to it.", "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Index 0, with list access so the whole set arrives in one solve; entries i and i+1
            // form the pairs that are tweened, so the list order matters.
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween points on", GH_ParamAccess.item);
            // Index 2, default 0.5. Every factor is applied to every consecutive pair, so n planes
            // and m factors give (n-1)*m planes; for example, 3 planes and factors 0.25 and 0.75
            // give 4 planes.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl, 1.0 = Plane at Pl +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input plane set and the tween path curvature", GH_ParamAccess.item, false);
            // Index 4, default 3; SolveInstance raises zero or even values to an odd degree before
            // the curve is built.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Index 5, default 0. Values 1 to 3 pick a knot style by subtracting one from a
            // three-entry list, and values outside 0..3 fall back to 0 with a warning.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // Index 6, default true; false switches to blending the X and Y axis vectors of the
            // pair directly.
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // One plane per pair and factor, in pair-major order.
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween planes on surface", GH_ParamAccess.list);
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
            // With no surface data, or with an invalid surface, the solve returns before anything
            // is written to the output.
            if (!DA.GetData(1, ref ContracInputSrfGH))
                return;
            if (!ContracInputSrfGH.IsValid)
                return;
            Surface ContracInputSrf = null;
            ContracInputSrfGH.CastTo(out ContracInputSrf);
            DA.GetData(1, ref ContracInputSrf);
            DA.GetDataList(2, ContracInputTweenFactors);
            // The factors as given. The per-pair loop refills the working list from this copy
            // because the weighted and clamped branches overwrite its entries in place.
            List<double> ContracGivenTweenFactors = new List<double>(ContracInputTweenFactors);
            bool ContracInputWeighted = false;
            DA.GetData(3, ref ContracInputWeighted);
            int ContracInputCurveDegree = 0;
            DA.GetData(4, ref ContracInputCurveDegree);
            int ContracInputInterpolationType = 0;
            DA.GetData(5, ref ContracInputInterpolationType);
            bool ContracInputInterpolateWithQuaternion = false;
            DA.GetData(6, ref ContracInputInterpolateWithQuaternion);

            //================================================
            // The actual functionality of the component may 
            // be scripted here, use the variables above!
            //================================================

            //================
            // VARIABLES
            //================
            List<Plane?> ContracOutputPlane = new List<Plane?>();

            //================
            // METHODS
            //================
            if (ContracInputPlanes.Count == 1)
            {
                // With exactly one plane there is no pair, so a null is added to the result list
                // and the tween work in the else branch is skipped. An empty plane list does not
                // take this branch.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
                ContracOutputPlane.Add(null);
            }
            else
            {
                //CHECK INPUTS
                if (ContracInputInterpolationType < 0 || ContracInputInterpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    ContracInputInterpolationType = 0;
                }
                // Negative degrees are made positive first, and then zero or even values go up by
                // one: -4 becomes 4 and then 5, 0 becomes 1, 2 becomes 3, and 5 stays 5.
                ContracInputCurveDegree = Math.Abs(ContracInputCurveDegree);
                if (ContracInputCurveDegree <= 0 || ContracInputCurveDegree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    ContracInputCurveDegree += 1;
                }
                // The same test later selects the straight parameter-space blend, which applies
                // for a linear type, fewer than three planes, or degree 1. In those cases Weighted
                // has no effect, so only a warning is raised.
                if ((!(ContracInputInterpolationType != 0 && ContracInputPlanes.Count >= 3) || ContracInputCurveDegree == 1) && ContracInputWeighted)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                //PLANES
                //----------------
                Interval ContracTweenPathDomain = new Interval(0.0, 1.0);

                //Planes
                List<Point3d> ContracPlaneOrigins = new List<Point3d>();
                for (int i = 0; i < ContracInputPlanes.Count; i++)
                {
                    Point3d ContracPlaneOrigin = ContracInputPlanes[i].Origin;
                    ContracPlaneOrigins.Add(ContracPlaneOrigin);
                }

                //SURFACE
                //----------------
                //Points on surface
                List<Point3d> ContracPointOnSrf = new List<Point3d>();
                for (int i = 0; i < ContracInputPlanes.Count; i++)
                {
                    double u = 0.0;
                    double v = 0.0;
                    // Each origin is pulled to its closest surface (u,v). The point stores u in X,
                    // v in Y and 0 in Z, so the tween path lives in the surface's parameter space,
                    // not in 3D.
                    ContracInputSrf.ClosestPoint(ContracPlaneOrigins[i], out u, out v);
                    Point3d ContracUV = new Point3d(u, v, 0);
                    ContracPointOnSrf.Add(ContracUV);
                }

                //CURVE
                //----------------
                NurbsCurve ContracTweenPath = null;
                Curve[] ContracDividedTweenPath = null;
                // The path is skipped only when the type is linear, there are fewer than three
                // planes and the degree is 1. Every case that later reads the split segments has
                // it built.
                if (!(ContracInputInterpolationType == 0 && ContracInputPlanes.Count < 3) || !(ContracInputCurveDegree == 1))
                {
                    // The list is indexed by interpolation type minus one, so 1 selects Chord, 2
                    // selects ChordSquareRoot and 3 selects Uniform.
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
                        // Type 0 joins the parameter points with straight spans, so each segment
                        // is the straight (u,v) line between two consecutive origins.
                        Polyline ContracPolyline = new Polyline(ContracPointOnSrf);
                        ContracTweenPath = ContracPolyline.ToNurbsCurve();
                    }
                    else
                    {
                        // Interpolates through every (u,v) point with the adjusted odd degree and
                        // the chosen knot style, so the segments bend smoothly across the interior
                        // planes.
                        NurbsCurve ContracInterpolated = Curve.CreateInterpolatedCurve(ContracPointOnSrf, ContracInputCurveDegree, ContracCurveTypes[ContracInputInterpolationType - 1]).ToNurbsCurve();
                        ContracTweenPath = ContracInterpolated;
                    }
                    // With the domain set to 0..1, the closest-point parameters found below are
                    // fractions of the whole path.
                    ContracTweenPath.Domain = ContracTweenPathDomain;

                    //Divide the tweening curve
                    List<double> ContracCurveParameters = new List<double>();
                    // Only interior points are split points, so n planes give n-2 parameters and
                    // n-1 segments, and segment i runs from plane i to plane i+1. For example, 4
                    // planes give 2 splits and 3 segments.
                    for (int i = 1; i < ContracInputPlanes.Count - 1; i++)
                    {
                        double ContracCurveParameter = 0.0;
                        ContracTweenPath.ClosestPoint(ContracPointOnSrf[i], out ContracCurveParameter);
                        ContracCurveParameters.Add(ContracCurveParameter);
                    }
                    ContracDividedTweenPath = ContracTweenPath.Split(ContracCurveParameters);
                }

                //TWEEN
                //----------------
                for (int i = 0; i < ContracInputPlanes.Count - 1; i++)
                {
                    // Resets the working factors for each pair so that a value rewritten for an
                    // earlier pair does not carry over.
                    ContracInputTweenFactors = new List<double>(ContracGivenTweenFactors);
                    for (int j = 0; j < ContracInputTweenFactors.Count; j++)
                    {
                        //Evaluate preliminary parameter on tweening curve
                        Point3d ContracPreliminaryParameterOnPath;
                        // Straight blend in (u,v). For a pair at (0.2,0.4) and (0.6,0.8) with
                        // factor 0.25, the point is (0.3,0.5). Factors are not clamped here, so
                        // values outside 0..1 extend the line past the pair.
                        if (!(ContracInputInterpolationType != 0 && ContracInputPlanes.Count >= 3) || ContracInputCurveDegree == 1)
                        {
                            Point3d ContracIndexPoint = ContracPointOnSrf[i];
                            Point3d ContracIndexPlusOnePoint = ContracPointOnSrf[i + 1];
                            Vector3d ContracPreliminaryParameterDistance = (ContracIndexPlusOnePoint - ContracIndexPoint) * ContracInputTweenFactors[j];
                            ContracPreliminaryParameterOnPath = ContracIndexPoint + ContracPreliminaryParameterDistance;
                        }
                        else
                        {
                            // After the split, a segment keeps its sub-range of the path's
                            // parameters. Resetting it to 0..1 lets the factor serve directly as a
                            // parameter on that segment.
                            ContracDividedTweenPath[i].Domain = ContracTweenPathDomain;
                            if (ContracInputWeighted)
                            {
                                // Weighted mode takes the point at parameter f, so the spacing
                                // follows how the curve's parameter is spread along its length.
                                // For example, if parameters 0..0.5 cover 4 of a segment's 10
                                // units, f=0.5 becomes 0.4 for the rotation.
                                ContracPreliminaryParameterOnPath = ContracDividedTweenPath[i].PointAt(ContracInputTweenFactors[j]);
                                Interval ContracUnweightedNormDomain = new Interval(0, ContracInputTweenFactors[j]);
                                double ContracUnweightedNormLength = ContracDividedTweenPath[i].GetLength(ContracUnweightedNormDomain);
                                double ContracFlat = 0;
                                double ContracUnweightedTotalLength = ContracDividedTweenPath[i].GetLength();
                                double ContracCurved = 0;
                                double ContracWeighted = 1;
                                // The factor becomes arc length from 0 to the factor divided by
                                // total segment length; the rotation below uses this rewritten value,
                                // and each pair starts again from the factors as given.
                                ContracInputTweenFactors[j] = ContracCurved + ((ContracUnweightedNormLength - ContracFlat) * (ContracWeighted - ContracCurved)) / (ContracUnweightedTotalLength - ContracFlat);
                            }
                            else
                            {
                                // Clamping keeps the normalized-length lookup in 0..1; the clamped
                                // value is also used for the rotation.
                                if (ContracInputTweenFactors[j] < 0.0)
                                    ContracInputTweenFactors[j] = 0.0;
                                else if (ContracInputTweenFactors[j] > 1.0)
                                    ContracInputTweenFactors[j] = 1.0;
                                // Normalized length places the point by fraction of the segment's
                                // arc length, so equal factor steps give equal distances along the
                                // path.
                                ContracPreliminaryParameterOnPath = ContracDividedTweenPath[i].PointAtNormalizedLength(ContracInputTweenFactors[j]);
                            }
                        }

                        //Evaluate preliminary point on surface
                        Point3d ContracOutputOrigin = ContracInputSrf.PointAt(ContracPreliminaryParameterOnPath.X, ContracPreliminaryParameterOnPath.Y);

                        //Tween plane rotation
                        if (ContracInputInterpolateWithQuaternion)
                        {
                            //Setup
                            Plane ContracPlaneStart = new Plane(ContracInputPlanes[i]);
                            Plane ContracPlaneEnd = new Plane(ContracInputPlanes[i + 1]);
                            Plane ContracPlaneRotation = new Plane(ContracPlaneStart);
                            double ContracAngle = 0.0;
                            Vector3d ContracAxis = new Vector3d();

                            //Get rotation
                            Quaternion.Rotation(ContracPlaneStart, ContracPlaneEnd).GetRotation(out ContracAngle, out ContracAxis);
                            ContracAngle = (ContracAngle > Math.PI) ? ContracAngle - 2 * Math.PI : ContracAngle;
                            // Turning the start copy by factor times angle gives the intermediate
                            // axes: 0 keeps the start orientation and 1 reaches the end
                            // orientation. Only the axes are used, so the rotation centre has no
                            // effect.
                            ContracPlaneRotation.Rotate(ContracInputTweenFactors[j] * ContracAngle, ContracAxis, ContracPlaneRotation.Origin);

                            //Plane
                            Plane ContracTweenPlane = new Plane(ContracOutputOrigin, ContracPlaneRotation.XAxis, ContracPlaneRotation.YAxis);

                            //Add to outputs
                            ContracOutputPlane.Add(ContracTweenPlane);
                        }
                        else
                        {
                            //Plane
                            Vector3d ContracXAxisI = ContracInputPlanes[i].XAxis;
                            // Each axis is the straight mix of the pair's axes. The Plane
                            // constructor then unitizes X and makes Y perpendicular to it, so the
                            // blended Y is not kept as is.
                            Vector3d ContracXAxisP1 = ContracInputPlanes[i + 1].XAxis;
                            Vector3d ContracXAxisD = (ContracXAxisP1 - ContracXAxisI) * ContracInputTweenFactors[j];
                            Vector3d ContracXAxis = ContracXAxisI + ContracXAxisD;
                            Vector3d ContracYAxisI = ContracInputPlanes[i].YAxis;
                            Vector3d ContracYAxisP1 = ContracInputPlanes[i + 1].YAxis;
                            Vector3d ContracYAxisD = (ContracYAxisP1 - ContracYAxisI) * ContracInputTweenFactors[j];
                            Vector3d ContracYAxis = ContracYAxisI + ContracYAxisD;
                            Plane ContracTweenPlane = new Plane(ContracOutputOrigin, ContracXAxis, ContracYAxis);

                            //Rotate plane location on surface
                            ContracYAxis.Unitize();
                            ContracTweenPlane.YAxis.Unitize();
                            // The target direction is the average of the plane's unit Y and the
                            // unitized blended Y, which points along their bisector. Rotating from
                            // the plane's Y to that direction turns the plane about the output
                            // origin by half the angle between the two.
                            Vector3d ContracRotationAxisD = (ContracYAxis - ContracTweenPlane.YAxis) * 0.5;
                            Vector3d ContracRotationAxis = ContracTweenPlane.YAxis + ContracRotationAxisD;
                            ContracTweenPlane.Transform(Transform.Rotation(ContracTweenPlane.YAxis, ContracRotationAxis, ContracOutputOrigin));

                            //Add to outputs
                            ContracOutputPlane.Add(ContracTweenPlane);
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
                return Properties.Resources.PfTwnConPlnsSrfIcon;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("63e62489-3e10-4a2f-9df8-cd509bafcb93"); }
        }
    }
}
