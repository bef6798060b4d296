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
    /// Hidden component that tweens through all planes with one global factor per output plane; the
    /// integer part picks the plane pair and the fractional part is the tween between that pair.
    /// </summary>
    public class TweenThroughPlanesOnCurve_OBSOLETE_3 : GH_Component
    {
        #region Constructor Display Icon and ID
        /// <summary>
        /// Initializes a new instance of the TweenThroughPlanesOnCurve_OBSOLETE_3 class.
        /// </summary>
        public TweenThroughPlanesOnCurve_OBSOLETE_3()
            : base("Tween Through Planes On Curve", "TwnThruPlnsCrv",
                "Tween through a set of planes on a curve, if plane origins are not on the curve they will be pulled to it.",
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
                return Properties.Resources.PfTwnThruPlnsCrvIcon;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Kept under its own id so saved files that use it still load.
            get { return new Guid("f42a1e78-511a-4f50-a3d8-3384138d0b07"); }
        }
        #endregion

        #region Registers
        /// <summary>
        /// Input indices 0 to 4 are read by position in SolveInstance; Normalized sits at 3 and
        /// Quaternion at 4.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween plane on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at index 0, Index number of last plane = Plane at last index), unless Normalized is true" + Environment.NewLine + Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, factors between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Plane at Pl start, Factor 1.0 = Plane at Pl end)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on curve", GH_ParamAccess.list);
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
            // Overwrites the curve obtained from the cast with the curve read directly from input
            // 1.
            DA.GetData(1, ref crv);
            // Get tween factor
            List<double> factors = new List<double>();
            DA.GetDataList(2, factors);

            bool normalized = false;
            DA.GetData(3, ref normalized);

            // Get quaternion
            bool quaternion = false;
            DA.GetData(4, ref quaternion);

            // List for output
            List<Plane?> tweenPlanes = new List<Plane?>();

            // check if plane list is atleast two, if its only one Count-1 = 0 and the loop for factors will not run.
            if (planes.Count == 1)
            {
                // With one plane nothing is output at all. An empty list passes this check, but
                // any factor then indexes planes[0] and fails.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
            }
            else
            {

                // Normalized tween factors: remap factors from 0.0-1.0 domain, to 0.0-Planes.Count-1 domain
                // This is to enable that the Factor value 0.0 always is the FIRST plane and the Factor value 1.0 always is the LAST plane (Planes.Count-1)
                if (normalized)
                {
                    double LenNormIntLower = 0.0;
                    double LenNormIntUpper = 1.0;

                    double firstPlaneIndex = 0.0;
                    // The largest plane index is the upper end of the remapped range.
                    double lastPlaneIndex = (planes.Count - 1);
                    
                    for (int i = 0; i < factors.Count; i++)
                    {
                        // Maps 0 to 1 onto 0 to Count-1: with 5 planes a factor of 0.5 becomes 2.0
                        // and 1.0 becomes 4.0. Values outside 0 to 1 map outside that range and
                        // are clamped below.
                        factors[i] = firstPlaneIndex + (factors[i] - LenNormIntLower) * (lastPlaneIndex - firstPlaneIndex) / (LenNormIntUpper - LenNormIntLower);
                    }
                }

                // Reassigned on each iteration by either branch before it is read.
                Plane tweenPlaneAt = new Plane();

                // Evaluate the tween factor into two lists.
                // List 1: The plane index for the A plane -> The A plane in Tweening, the B plane is the next index
                // List 2: The tween factor between the A plane and the B plane
                // Reason: Because we evaluate -1.5 (out of bounds at start) as plane 0, 0.3 as plane 0 and 1.5 as plane 1, and 4.7 (out of bounds at end) as plane 2 for four planes.
                // When operating with domains you only have the value inside the domain, this enables a proper outcome of the tween.
                // When we have our A plane, B plane and t parameter for each point on curve we can remap it to the even 0.0-1.0 domain, since a point at specific parameter is just a factor between closest planes with tweening

                // Factor list for factors , used further along the length.
                List<int> tweenPlaneIndexAList = new List<int>();
                List<double> tweenFactorClosestPlaneIndexList = new List<double>();

                // Go though all factors in list
                for (int j = 0; j < factors.Count; j++)
                {

                    // Check if t parameter is within domain, if not restrict it to be within the domain
                    // From -1.5 for four planes (c) will become A: index 0 + tween factor 0.0 (a)
                    // From 0.3 for four planes (d) will become A: index 0 + tween factor 0.3 (b)
                    // From 1.5 for four planes (c) will become A: index 1 + tween factor 0.5 (c)
                    // From 4.7 for four planes (b) will become A: index 2 + tween factor 1.0 (d)

                    int crvTweenPlaneAFactor = 0;
                    // Both values are computed in a first pass, so the tween loop below reads each
                    // pair index and local factor by position.
                    double crvTweenPlaneClosestPointFactor = 0.0;

                    // If lower than 0.0
                    if (factors[j] <= 0.0)
                    {
                        // Zero and negative factors map to plane 0 at local factor 0.
                        crvTweenPlaneAFactor = 0; // planes[0]
                        crvTweenPlaneClosestPointFactor = 0.0;
                    }
                    // If greater than highest Index (which is actually the last index since its the amount of planes)
                    else if (factors[j] >= planes.Count - 1)
                    {
                        // For 4 planes a factor of 3 or more gives pair 2 and 3 with local factor
                        // 1.0; using Count-2 keeps the B index, A+1, in range.
                        crvTweenPlaneAFactor = planes.Count - 2;
                        crvTweenPlaneClosestPointFactor = 1.0;
                    }
                    // Otherwise use floor to get the index value, and use % to get decimal value
                    else
                    {
                        crvTweenPlaneAFactor = (int)Math.Floor(factors[j]);

                        // Within the range the factor is positive, so % 1 gives the fractional
                        // part: for example 2.5 gives index 2 and local factor 0.5.
                        crvTweenPlaneClosestPointFactor = factors[j] % 1;
                    }
                    // Append the needed values to the correct index in the lists for further use.
                    tweenPlaneIndexAList.Add(crvTweenPlaneAFactor);

                    tweenFactorClosestPlaneIndexList.Add(crvTweenPlaneClosestPointFactor);
                }


                Point3d finalTween = new Point3d();

                //Tweening, iterate between plane index
                for (int i = 0; i < factors.Count; i++)
                {
                    // Get origins from two planes, we tween between these two
                    Point3d tweenPlaneOriginA = planes[tweenPlaneIndexAList[i]].Origin;
                    // The origin interpolation happens before orientation because the quaternion
                    // and norm branches both take finalTween as the plane origin.
                    Point3d tweenPlaneOriginB = planes[tweenPlaneIndexAList[i] + 1].Origin;

                    // Get distance between the two plane origins
                    Vector3d ft = tweenPlaneOriginB - tweenPlaneOriginA;
                    // Extend that vector by specified factor
                    Vector3d ftExt = ft * tweenFactorClosestPlaneIndexList[i];
                    // Create the initial tweened plane by adding the two points plus factor extend vector
                    // This point is used to get the closest point to curve
                    finalTween = tweenPlaneOriginA + ftExt;

                    // Check if quaternion should be used or if the Z axis should be preserved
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
                        Plane tempPlaneA = new Plane(planes[tweenPlaneIndexAList[i]]);
                        Plane tempPlaneB = new Plane(planes[tweenPlaneIndexAList[i] + 1]);

                        // Create duplicate to rotate on
                        Plane tempPlaneAt = new Plane(tempPlaneA);

                        // Use quaternion for rotation on place, used for more accurate tweens
                        double angle = new double();
                        Vector3d axis = new Vector3d();

                        // Get the rotation from plane one to plane two
                        Rhino.Geometry.Quaternion.Rotation(tempPlaneA, tempPlaneB).GetRotation(out angle, out axis);
                        //Convert the angle to between -PI and PI
                        if (angle > Math.PI)
                        {
                            // Takes the shorter direction; for example 1.5π becomes -0.5π.
                            angle = angle - Math.PI * 2;
                        }

                        // Rotate the tempPlane by the angle times the tween factor, this will rotate it between 0° and 180° according to the amount of the rotation
                        tempPlaneAt.Rotate(tweenFactorClosestPlaneIndexList[i] * angle, axis, tempPlaneAt.Origin);
                        // Create plane with tweened orientation at the curve tween rotation parameter.
                        tweenPlaneAt = new Plane(finalTween, tempPlaneAt.XAxis, tempPlaneAt.YAxis);

                    }
                    else
                    {
                        // Norm

                        // Get X axis and Z axis for the tween point on the curve
                        Vector3d ftCrvXAxisA = planes[tweenPlaneIndexAList[i]].XAxis;
                        Vector3d ftCrvXAxisB = planes[tweenPlaneIndexAList[i] + 1].XAxis;
                        Vector3d ftCrvXAxisV = ftCrvXAxisB - ftCrvXAxisA;
                        Vector3d ftCrvXAxisVExt = ftCrvXAxisV * tweenFactorClosestPlaneIndexList[i];
                        Vector3d tweenPointXAxis = ftCrvXAxisA + ftCrvXAxisVExt;

                        Vector3d ftCrvYAxisA = planes[tweenPlaneIndexAList[i]].YAxis;
                        Vector3d ftCrvYAxisB = planes[tweenPlaneIndexAList[i] + 1].YAxis;
                        Vector3d ftCrvYAxisV = ftCrvYAxisB - ftCrvYAxisA;
                        Vector3d ftCrvYAxisVExt = ftCrvYAxisV * tweenFactorClosestPlaneIndexList[i];
                        Vector3d tweenPointYAxis = ftCrvYAxisA + ftCrvYAxisVExt;

                        // Create plane at tweened point parameter
                        tweenPlaneAt = new Plane(finalTween, tweenPointXAxis, tweenPointYAxis);

                        // Rotate the YAxis half way to its destination
                        tweenPointYAxis.Unitize();
                        // Plane.YAxis returns a copy, so this Unitize call leaves tweenPlaneAt
                        // unchanged.
                        tweenPlaneAt.YAxis.Unitize();
                        Vector3d tweenPointYAxisDiff = tweenPointYAxis - tweenPlaneAt.YAxis;
                        Vector3d tweenPointYAxisDiffVAdd = tweenPointYAxisDiff * 0.5;
                        Vector3d tweenPointYAxisAdd = tweenPlaneAt.YAxis + tweenPointYAxisDiffVAdd;

                        // Get rotation for y axis
                        Transform tweenYRotation = Transform.Rotation(tweenPlaneAt.YAxis, tweenPointYAxisAdd, finalTween);
                        // The half-way rotation toward the blended Y axis runs about finalTween;
                        // only the axes are carried into the final plane.
                        tweenPlaneAt.Transform(tweenYRotation);
                    }

                    // Check if curve is reversed
                    double tweenPlaneParameterCheckA;
                    // The reversal check runs for every factor, and Reverse changes crv for all
                    // later factors as well.
                    crv.ClosestPoint(tweenPlaneOriginA, out tweenPlaneParameterCheckA);
                    double tweenPlaneParameterCheckB;
                    crv.ClosestPoint(tweenPlaneOriginB, out tweenPlaneParameterCheckB);
                    if (tweenPlaneParameterCheckA > tweenPlaneParameterCheckB)
                    {
                        crv.Reverse();
                    }

                    // Get t parameters to trim the curve between the two planes
                    double tweenPlaneParameterA;
                    // Parameters are read again after a possible Reverse, since reversing changes
                    // the curve's parameterization.
                    crv.ClosestPoint(tweenPlaneOriginA, out tweenPlaneParameterA);
                    double tweenPlaneParameterB;
                    crv.ClosestPoint(tweenPlaneOriginB, out tweenPlaneParameterB);
                    // Trim the curve with the two t parameters
                    Curve tempCrv = crv.Trim(tweenPlaneParameterA, tweenPlaneParameterB);

                    // Get the tween factor between the two planes
                    // Since the factor is already extend and remapped this is the factor to use
                    Point3d tweenPointEval = tempCrv.PointAtNormalizedLength(tweenFactorClosestPlaneIndexList[i]);

                    // Get the tweened plane from the curve and the tweened normal
                    Plane tweenPlaneNormal = new Plane(tweenPointEval, tweenPlaneAt.XAxis, tweenPlaneAt.YAxis);
                    // Output order follows the factor order, one plane per factor.
                    tweenPlanes.Add(tweenPlaneNormal);
                }

                // Only reached with two or more planes; otherwise the output stays unset.
                DA.SetDataList(0, tweenPlanes);
            }
        }
        #endregion

        #region Other Stuff
        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden so it no longer appears in the toolbar, while existing definitions that
                // use it still resolve.
                return GH_Exposure.hidden;
            }
        }
        #endregion

    }
}
