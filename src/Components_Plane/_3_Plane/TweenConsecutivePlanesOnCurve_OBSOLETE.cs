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
    /// Hidden earlier form of the consecutive tween component, without the Weighted option and
    /// without clamping factors.
    /// </summary>
    public class TweenConsecutivePlanesOnCurve_OBSOLETE : GH_Component
    {
        #region Constructor Display Icon and ID
        /// <summary>
        /// Initializes a new instance of the TweenConsecutivePlanesOnCurve_OBSOLETE class.
        /// </summary>
        public TweenConsecutivePlanesOnCurve_OBSOLETE()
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
            // Kept under its own id so saved files that use it still load.
            get { return new Guid("2b79a941-7337-4772-9bac-702f542d83b2"); }
        }
        #endregion

        #region Registers
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on curve to tween between", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween planes on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl, 1.0 = Plane at Pl +1)", GH_ParamAccess.list, 0.5);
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
            if (!DA.GetData(1, ref ghCrv)) { return; }
            if (!ghCrv.IsValid) { return; }
            Curve crv = null;
            ghCrv.CastTo(out crv);
            DA.GetData(1, ref crv);
            // Get tween factor
            List<double> factors = new List<double>();
            DA.GetDataList(2, factors);
            // Get quaternion
            bool quaternion = false;
            // Quaternion is input 3 here; inputs are read by their registered positions.
            DA.GetData(3, ref quaternion);

            // List for output
            List<Plane> tweenPlanes = new List<Plane>();


            // check if plane list is atleast two, if its only one Count-1 = 0 and the loop for factors will not run.
            if (planes.Count == 1)
            {
                // The message is only a warning text: execution continues, the loop runs zero
                // times for one plane, and an empty list is output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
            }


                // Each pair (i, i+1) is tweened once per factor, giving (Count-1) * Factor.Count
                // planes.
                for (int i = 0; i < planes.Count - 1; i++)
            {
             // Loop through factors
                    for (int j = 0; j < factors.Count; j++)
                    {
                        // Create empty point for consecutive tweening
                        Point3d initTween = new Point3d();
                        // Get origins from two planes, we tween between these two
                        Point3d tweenPlaneOriginA = planes[i].Origin;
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
                        crv.ClosestPoint(tweenPlaneOriginA, out tweenPlaneParameterCheckA);
                        double tweenPlaneParameterCheckB;
                        crv.ClosestPoint(tweenPlaneOriginB, out tweenPlaneParameterCheckB);
                        if (tweenPlaneParameterCheckA > tweenPlaneParameterCheckB)
                        {
                            // Reversing changes crv for all later iterations.
                            crv.Reverse();
                        }

                        // Get t parameters to trim the curve between the two planes
                        double tweenPlaneParameterA;
                        // Parameters are read again after a possible Reverse, because reversing
                        // changes parameter values.
                        crv.ClosestPoint(tweenPlaneOriginA, out tweenPlaneParameterA);
                        double tweenPlaneParameterB;
                        crv.ClosestPoint(tweenPlaneOriginB, out tweenPlaneParameterB);
                        // Trim the curve with the two t parameters
                        Curve tempCrv = crv.Trim(tweenPlaneParameterA, tweenPlaneParameterB);

                        // Get the tween factor between the two planes
                        // Since we are using normalized tweening we use the Tween factor directly.
                        Point3d tweenPointEval = tempCrv != null ? tempCrv.PointAtNormalizedLength(factors[j]) : crv.PointAt(tweenPlaneParameterA);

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
                                // Takes the shorter rotation; for example 1.5π becomes -0.5π.
                                angle = angle - Math.PI * 2;
                            }

                            // Rotate the tempPlane by the angle times the tween factor, this will rotate it between 0° and 180° according to the amount of the rotation
                            tempPlaneAt.Rotate(factors[j] * angle, axis, tempPlaneAt.Origin);
                            // Create plane with tweened orientation at the curve tween rotation parameter.
                            Plane tempPlaneAtTween = new Plane(tweenPlaneOriginA + (tweenPlaneOriginB - tweenPlaneOriginA) * factors[j], tempPlaneAt.XAxis, tempPlaneAt.YAxis);

                            // Generate new tween plane from tweened plane origin and plane center at the plane parameter
                            Plane tweenPlaneQuaternion = new Plane(tweenPointEval, tempPlaneAtTween.XAxis, tempPlaneAtTween.YAxis);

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
                            // Plane.YAxis returns a copy, so this Unitize call does not change
                            // tweenPlaneAt.
                            tweenPlaneAt.YAxis.Unitize();
                            Vector3d tweenPointYAxisDiff = tweenPointYAxis - tweenPlaneAt.YAxis;
                            Vector3d tweenPointYAxisDiffVAdd = tweenPointYAxisDiff * 0.5;
                            Vector3d tweenPointYAxisAdd = tweenPlaneAt.YAxis + tweenPointYAxisDiffVAdd;

                            // Get rotation for y axis
                            Transform tweenYRotation = Transform.Rotation(tweenPlaneAt.YAxis, tweenPointYAxisAdd, initTween);
                            tweenPlaneAt.Transform(tweenYRotation);

                            // Get the tweened plane from the curve and the tweened normal
                            Plane tweenPlane = new Plane(tweenPointEval, tweenPlaneAt.XAxis, tweenPlaneAt.YAxis);
                            // Only the axes are kept; the origin comes from the point found on the
                            // curve.
                            tweenPlanes.Add(tweenPlane);
                        }
                    }
                }
                // Runs even with fewer than two planes, setting an empty list.
                DA.SetDataList(0, tweenPlanes);
        }
        #endregion

        #region Other Stuff
        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden so it no longer appears in the toolbar, while existing definitions still
                // resolve.
                return GH_Exposure.hidden;
            }
        }
        #endregion

    }
}
