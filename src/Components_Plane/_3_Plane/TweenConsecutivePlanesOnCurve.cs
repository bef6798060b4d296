using System;
using System.Collections.Generic;
using System.Linq;

// For gh components
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Plane._3_Plane
{
    /// <summary>
    /// Grasshopper component that places tween planes between each consecutive pair of input planes
    /// along one curve, once per factor, so the output holds (Planes.Count - 1) * Factor.Count
    /// planes in pair order.
    /// </summary>
    public class TweenConsecutivePlanesOnCurve : GH_Component
    {
        #region Constructor Display Icon and ID
        /// <summary>
        /// Initializes a new instance of the TweenConsecutivePlanesOnCurve class.
        /// </summary>
        public TweenConsecutivePlanesOnCurve()
            : base("Tween Consecutive Planes On Curve", "TwnConPlnsCrv",
                "Tween consecutively between a set of planes on a curve, if plane origins are not on the curve they will be pulled to it.",
                "Braravel", "Plane")
        {
        }
        /// <summary>
        /// Returns the Icon for this component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConPlnsCrvIcon;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved files refer to the component by this id, so it must never change once
            // released.
            get { return new Guid("f4567edc-601e-429e-82df-bcbf7932efa4"); }
        }
        #endregion

        #region Registers
        /// <summary>
        /// Input indices 0 to 4 are read by position in SolveInstance, so reordering these
        /// registrations shifts every DA.GetData call.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on curve to tween between", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween planes on", GH_ParamAccess.item);
            // The default of 0.5 means an unconnected Factor input yields one midpoint tween per
            // plane pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl, 1.0 = Plane at Pl +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween planes on curve", GH_ParamAccess.list);
        }
        #endregion

        #region Code components
        // Method to solve component
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Create list of incoming planes
            List<Plane> planes = new List<Plane>();
            DA.GetDataList(0, planes);
            // Get input
            GH_Curve ghCrv = null;
            // Stops quietly when no curve is supplied, leaving the output empty without an error.
            if (!DA.GetData(1, ref ghCrv)) { return; }
            if (!ghCrv.IsValid) { return; }
            Curve crv = null;
            ghCrv.CastTo(out crv);
            // This second read of the same input overwrites crv, so the curve comes from the data
            // access call rather than the cast.
            DA.GetData(1, ref crv);
            // Get tween factor
            List<double> factors = new List<double>();
            DA.GetDataList(2, factors);
            List<double> givenFactors = new List<double>(factors);
            bool weighted = false;
            DA.GetData(3, ref weighted);
            // Get quaternion
            bool quaternion = false;
            DA.GetData(4, ref quaternion);

            // List for output
            List<Plane?> tweenPlanes = new List<Plane?>();

            // Check if curve is linear or degree 1
            if ((crv.IsLinear() || crv.Degree == 1) && weighted)
            {
                // Only a warning: the weighted branch still runs on such curves and uses the
                // length remap below.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear and degree 1 curves cannot be weighted, weighted distribution requires a curve with curvature.");
            }

            // Tweening
            // Variable to keep consecutive points between tweening iterations
            Point3d prevTweenPoint = new Point3d();
            // Normalize the temporary curve for tweening
            Interval tempCrvNorm = new Interval(0.0, 1.0);


            // check if plane list is atleast two, if its only one Count-1 = 0 and the loop for factors will not run.
            if (planes.Count == 1)
            {
                // A single plane produces one null entry, but SetDataList is only reached in the
                // else branch, so that null is never output. An empty plane list skips both
                // branches and also sets nothing.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
                tweenPlanes.Add(null);
            }


            else
            {
                // Each pair (i, i+1) is tweened on its own, so factors always run 0 to 1 per pair,
                // never across the whole list.
                for (int i = 0; i < planes.Count - 1; i++)
                {
                    factors = new List<double>(givenFactors);
                    // Loop through factors
                    for (int j = 0; j < factors.Count; j++)
                    {
                        // Create empty point for consecutive tweening
                        Point3d initTween = new Point3d();
                        // Get origins from two planes, we tween between these two
                        Point3d tweenPlaneOriginA = planes[i].Origin;
                        // initTween is the straight-line interpolation between the origins; it is
                        // used only as a temporary origin for orientation, while the final origin
                        // comes from the curve.
                        Point3d tweenPlaneOriginB = planes[i + 1].Origin;
                        // Get distance between the two plane origins
                        Vector3d ft = tweenPlaneOriginB - tweenPlaneOriginA;
                        // Extend that vector by specified factor
                        Vector3d ftExt = ft * factors[j];
                        // Create the initial tweened plane by adding the two points plus factor extend vector
                        // This point is used to get the closest point to curve
                        initTween = tweenPlaneOriginA + ftExt;

                        // Check if curve is reversed
                        double tweenPlaneParameterCheckA;
                        // The curve is reversed when A projects after B, so that Trim receives an
                        // increasing parameter pair. The reversal changes crv itself and carries
                        // over to later iterations.
                        crv.ClosestPoint(tweenPlaneOriginA, out tweenPlaneParameterCheckA);
                        double tweenPlaneParameterCheckB;
                        crv.ClosestPoint(tweenPlaneOriginB, out tweenPlaneParameterCheckB);
                        if (tweenPlaneParameterCheckA > tweenPlaneParameterCheckB)
                        {
                            crv.Reverse();
                        }

                        // Get t parameters to trim the curve between the two planes
                        double tweenPlaneParameterA;
                        // Parameters are read again after a possible Reverse, because reversing
                        // changes the parameter values.
                        crv.ClosestPoint(tweenPlaneOriginA, out tweenPlaneParameterA);
                        double tweenPlaneParameterB;
                        crv.ClosestPoint(tweenPlaneOriginB, out tweenPlaneParameterB);
                        // Trim the curve with the two t parameters
                        Curve tempCrv = crv.Trim(tweenPlaneParameterA, tweenPlaneParameterB);
                        // Setting the domain to 0 to 1 lets the weighted branch treat a factor
                        // directly as a curve parameter.
                        if (tempCrv != null) tempCrv.Domain = tempCrvNorm;

                        // Get tween factor weighted by lenght, from closest point parameter of tween start plane to tween factor
                        double factorLengthWeighted = 0.0;
                        // Weighted mode evaluates at the raw parameter, so spacing follows the
                        // curve's parameterization, then turns the factor into the length fraction
                        // up to that parameter for the orientation step.
                        if (weighted && tempCrv != null)
                        {
                            // Get the tween point at the factor as a curve parameter
                            prevTweenPoint = tempCrv.PointAt(factors[j]);
                            Interval normInt = new Interval(0, factors[j]);
                            double tempCrvLenLower = tempCrv.GetLength(normInt);
                            double LenNormIntLower = 0.0;
                            double tempCrvLengthFull = tempCrv.GetLength();
                            double LenNormIntUpper = 1.0;
                            // With both lower bounds at 0 this reduces to lowerLength /
                            // fullLength; for example a sub-length of 3 on a curve of length 12
                            // gives 0.25.
                            double valueRemap = LenNormIntLower + (tempCrvLenLower - LenNormIntLower) * (LenNormIntUpper - LenNormIntLower) / (tempCrvLengthFull - LenNormIntLower);
                            factorLengthWeighted = valueRemap;
                            // The remapped value is written back into this pair's copy of the factors.
                            factors[j] = factorLengthWeighted;
                        }
                        else
                        {
                            // If the tween parameters are negative, restrict them to the domain between 0.0 and 1.0
                            if (factors[j] < 0.0)
                            {
                                // The clamp is also written back into this pair's copy of the factors.
                                factors[j] = 0.0;
                            }
                            else if (factors[j] > 1.0)
                            {
                                factors[j] = 1.0;
                            }

                            // Get the tween point at the factor using the normalized length of the curve
                            prevTweenPoint = tempCrv != null ? tempCrv.PointAtNormalizedLength(factors[j]) : crv.PointAt(tweenPlaneParameterA);
                        }

                        // Check if tweening should be along the curve rotation or with quaternion rotation
                        if (quaternion)
                        {
                            // Quaternion
                            
                            // If quaternion rotation is sit to True quaternion interpolation is used
                            // This performs a better interpolation along a curve than the norm Tweening
                            // The orientation of planes are defined by their x and y axis. Since a plane is always rotated together, we just use the Z axis an compute a rotation axis vector from the cross product of the A to B Z axes
                            // To compute an angle a quaternion can be used. This computes the angle between the two plane axes using the Z axes.
                            // The R part of the quaternion is the cosine of the vector from current Z axis to goal Z axis and the I,J and K part is the rotation axis normal vector.
                            // Using quaternion.GetRotation(out angle, out axis) we get the angle and axis of the shortest path.
                            // Using GetRotation(double, Vector3d axis, Point3d) we rotate the plane on place.

                            // Get two planes to extract XAxis and YAxis and the angle change 
                            Plane tempPlaneA = new Plane(planes[i]);
                            // The quaternion path turns plane A toward plane B by a fraction of
                            // the single rotation that carries A onto B.
                            Plane tempPlaneB = new Plane(planes[i + 1]);

                            // Create duplicate to rotate on
                            Plane tempPlaneAt = new Plane(tempPlaneA);

                            // Use quaternion for rotation on place, used for more accurate tweens
                            double angle = new double();
                            Vector3d axis = new Vector3d();

                            // Get the rotation from plane one to plane two
                            Rhino.Geometry.Quaternion.Rotation(tempPlaneA, tempPlaneB).GetRotation(out angle, out axis);
                            // Convert the angle to between -PI and PI
                            if (angle > Math.PI)
                            {
                                // Takes the shorter direction: for example an angle of 1.5π
                                // becomes -0.5π, so a factor of 0.5 turns -0.25π rather than
                                // 0.75π.
                                angle = angle - Math.PI * 2;
                            }

                            // Rotate the tempPlaneAt by the angle times the tween factor, this will rotate it between 0° and 180° according to the amount of the rotation
                            tempPlaneAt.Rotate(factors[j] * angle, axis, tempPlaneAt.Origin);
                            // Create plane with tweened orientation at the curve tween rotation parameter.
                            Plane tempPlaneAtTween = new Plane(initTween, tempPlaneAt.XAxis, tempPlaneAt.YAxis);

                            // Generate new tween plane from tweened plane origin and plane center at the plane parameter
                            Plane tweenPlaneQuaternion = new Plane(prevTweenPoint, tempPlaneAtTween.XAxis, tempPlaneAtTween.YAxis);

                            // Save plane to list
                            tweenPlanes.Add(tweenPlaneQuaternion);

                        }
                        else
                        {
                            // Norm

                            // Get X axis and Z axis for the tween point on the curve
                            Vector3d ftCrvXAxisA = planes[i].XAxis;
                            Vector3d ftCrvXAxisB = planes[i + 1].XAxis;
                            Vector3d ftCrvXAxisV = ftCrvXAxisB - ftCrvXAxisA;
                            Vector3d ftCrvXAxisVExt = ftCrvXAxisV * factors[j];
                            Vector3d tweenPointXAxis = ftCrvXAxisA + ftCrvXAxisVExt;

                            Vector3d ftCrvYAxisA = planes[i].YAxis;
                            Vector3d ftCrvYAxisB = planes[i + 1].YAxis;
                            Vector3d ftCrvYAxisV = ftCrvYAxisB - ftCrvYAxisA;
                            Vector3d ftCrvYAxisVExt = ftCrvYAxisV * factors[j];
                            Vector3d tweenPointYAxis = ftCrvYAxisA + ftCrvYAxisVExt;

                            // Create plane at tweened point parameter
                            Plane tweenPlaneAt = new Plane(initTween, tweenPointXAxis, tweenPointYAxis);

                            // Rotate the YAxis half way to its destination
                            tweenPointYAxis.Unitize();
                            // Plane.YAxis is a property returning a struct copy, so this Unitize
                            // call does not change tweenPlaneAt.
                            tweenPlaneAt.YAxis.Unitize();
                            Vector3d tweenPointYAxisDiff = tweenPointYAxis - tweenPlaneAt.YAxis;
                            Vector3d tweenPointYAxisDiffVAdd = tweenPointYAxisDiff * 0.5;
                            Vector3d tweenPointYAxisAdd = tweenPlaneAt.YAxis + tweenPointYAxisDiffVAdd;

                            // Get rotation for y axis
                            Transform tweenYRotation = Transform.Rotation(tweenPlaneAt.YAxis, tweenPointYAxisAdd, initTween);
                            // The rotation is built from the current Y axis toward the halfway
                            // vector between it and the blended Y axis and applied around
                            // initTween; only the axes of the result are kept below.
                            tweenPlaneAt.Transform(tweenYRotation);

                            // Get the tweened plane from the curve and the tweened normal
                            Plane tweenPlane = new Plane(prevTweenPoint, tweenPlaneAt.XAxis, tweenPlaneAt.YAxis);
                            // Only the axes of the tweened plane are kept; the origin becomes the
                            // point found on the curve.
                            tweenPlanes.Add(tweenPlane);
                        }
                    }
                }
                // Every pair's results go out in one flat list, grouped by pair and then by
                // factor.
                DA.SetDataList(0, tweenPlanes);
            }
        }
        #endregion

        #region Other Stuff
        public override GH_Exposure Exposure
        {
            get
            {
                // Tertiary exposure shows this component in the toolbar, unlike the hidden
                // variants in this folder.
                return GH_Exposure.tertiary;
            }
        }
        #endregion

    }
}
