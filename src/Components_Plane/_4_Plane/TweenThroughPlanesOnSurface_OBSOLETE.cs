using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Plane._4_Plane
{
    /// <summary>
    /// Older single-result form of the tween component: it takes one factor as an item and outputs
    /// one plane. It is kept hidden so existing definitions that reference its GUID still load.
    /// </summary>
    public class TweenThroughPlanesOnSurface_OBSOLETE : GH_Component
    {
        public TweenThroughPlanesOnSurface_OBSOLETE() : base("Tween Through Planes On Surface", "TwnThruPlnsSrf", "Tween through a set of planes on a surface, if plane origins are not on the surface they will be pulled to it.", "Braravel", "Plane") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween plane on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, numbers between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.item, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on surface", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Plane> planes = new List<Plane>();
            DA.GetDataList(0, planes);
            GH_Surface surface_wrapper = null;
            // With no surface or an invalid one, the solve stops before anything is read or set,
            // so the output stays empty.
            if (!DA.GetData(1, ref surface_wrapper) || !surface_wrapper.IsValid) { return; }
            Surface surface = null;
            surface_wrapper.CastTo(out surface);
            DA.GetData(1, ref surface);
            double tween_factor = 0;
            DA.GetData(2, ref tween_factor);
            int interpolation_value = 0;
            DA.GetData(3, ref interpolation_value);
            bool do_quaternion = false;
            DA.GetData(4, ref do_quaternion);
            // With exactly one plane there is no pair to tween between, so only the error is
            // raised and no plane is output.
            if (planes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
            }
            else
            {
                // Out-of-range interpolation types fall back to linear, so the knot style lookup
                // further down only ever sees 1 to 3.
                if (interpolation_value < 0 || interpolation_value > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolation_value = 0;
                }
                Plane tween_plane = new Plane();
                int tween_in_start_part_of_index = 0; // e.g., 2 means tween is somewhere between index 2 and index 3
                double tween_factor_in_start_part = 0; // e.g., 0.75
                // This splits the factor into a segment index and a fraction within that segment.
                // For example, 2.75 gives index 2 and fraction 0.75. Factors below 0 clamp to the
                // start of the first segment. Factors at or past the last index clamp to the end
                // of the last segment; with 4 planes, a factor of 5 gives index 2 and fraction 1.
                // The index never exceeds Count - 2, so index + 1 is always a valid plane.
                if (tween_factor <= 0)
                {
                    tween_in_start_part_of_index = 0;
                    tween_factor_in_start_part = 0;
                }
                else if (tween_factor >= planes.Count - 1)
                {
                    tween_in_start_part_of_index = planes.Count - 2;
                    tween_factor_in_start_part = 1;
                }
                else
                {
                    tween_in_start_part_of_index = (int)Math.Floor(tween_factor);
                    tween_factor_in_start_part = tween_factor % 1;
                }
                Point3d start_point = new Point3d();
                Point3d plane_A_origin = planes[tween_in_start_part_of_index].Origin;
                Point3d plane_B_origin = planes[tween_in_start_part_of_index + 1].Origin;
                // This origin is a straight-line blend in world space. It only carries the
                // orientation; the output origin is replaced by the surface point computed below.
                Vector3d move_A_to_B = (plane_B_origin - plane_A_origin) * tween_factor_in_start_part; // calculate the vector of travel to reach the tween point from A
                start_point = plane_A_origin + move_A_to_B; // start by applying that vector to A to get tween point
                if (do_quaternion == true)
                {
                    Plane plane_A = new Plane(planes[tween_in_start_part_of_index]);
                    Plane plane_B = new Plane(planes[tween_in_start_part_of_index + 1]);
                    Plane tween_result = new Plane(plane_A); // Base the tween result plane on plane A's orientation
                    // rotate
                    double rotation_angle = 0;
                    Vector3d rotation_axis = new Vector3d();
                    Quaternion.Rotation(plane_A, plane_B).GetRotation(out rotation_angle, out rotation_axis);
                    // Angles above pi are turned into the equivalent negative angle, so the
                    // partial rotation takes the shorter way round. For example, 3*pi/2 becomes
                    // -pi/2.
                    rotation_angle = rotation_angle > Math.PI ? rotation_angle - Rhino.RhinoMath.TwoPI : rotation_angle; // Used to figure out when we're going more "forward" or "backward" in our rotation
                    // The fraction scales the angle, so fraction 0 keeps A's axes and fraction 1
                    // reaches B's.
                    tween_result.Rotate(tween_factor_in_start_part * rotation_angle, rotation_axis, tween_result.Origin); // rotate the tween plane towards B based on the factor and direction
                    tween_plane = new Plane(start_point, tween_result.XAxis, tween_result.YAxis);
                }
                else
                {
                    Vector3d plane_A_XAxisVector = planes[tween_in_start_part_of_index].XAxis;
                    Vector3d plane_B_XAxisVector = planes[tween_in_start_part_of_index + 1].XAxis;
                    Vector3d move_A_XAxis_to_B = (plane_B_XAxisVector - plane_A_XAxisVector) * tween_factor_in_start_part;
                    Vector3d tween_line_XAxis = plane_A_XAxisVector + move_A_XAxis_to_B;
                    Vector3d plane_A_YAxisVector = planes[tween_in_start_part_of_index].YAxis;
                    Vector3d plane_B_YAxisVector = planes[tween_in_start_part_of_index + 1].YAxis;
                    Vector3d move_A_YAxis_to_B = (plane_B_YAxisVector - plane_A_YAxisVector) * tween_factor_in_start_part;
                    Vector3d tween_line_YAxis = plane_A_YAxisVector + move_A_YAxis_to_B;
                    // Without quaternions, the X and Y axes are blended linearly. The Plane
                    // constructor derives its own Y axis from the blended X and Y. The plane is
                    // then rotated half of the way from its Y axis toward the blended Y, which is
                    // the 0.5 factor.
                    Plane rotated_interpolation_plane = new Plane(start_point, tween_line_XAxis, tween_line_YAxis);
                    tween_line_YAxis.Unitize();
                    rotated_interpolation_plane.YAxis.Unitize();
                    Vector3d new_plane_pulled_towards_YAxis = (tween_line_YAxis - rotated_interpolation_plane.YAxis) * 0.5;
                    Vector3d new_plane_YAxis = rotated_interpolation_plane.YAxis + new_plane_pulled_towards_YAxis;
                    rotated_interpolation_plane.Transform(Transform.Rotation(rotated_interpolation_plane.YAxis, new_plane_YAxis, start_point));
                    tween_plane = rotated_interpolation_plane;
                }
                // project point onto surface
                Point3d projected_point = new Point3d(); // projected point on surface
                // A linear path runs straight between the two neighbouring planes' UV positions.
                // It is also used whenever there are fewer than 3 planes, because the curved
                // styles need more points to interpolate.
                if (interpolation_value == 0 || planes.Count < 3)
                {
                    // ClosestPoint gives the UV of each origin on the surface, which is how
                    // origins that lie off the surface get pulled onto it.
                    double cp_A_U = 0; double cp_A_V = 0; surface.ClosestPoint(plane_A_origin, out cp_A_U, out cp_A_V); // closest point U and V values for plane A on surface
                    double cp_B_U = 0; double cp_B_V = 0; surface.ClosestPoint(plane_B_origin, out cp_B_U, out cp_B_V); // closest point U and V values for plane B on surface
                    double cp_tween_U = cp_A_U + (cp_B_U - cp_A_U) * tween_factor_in_start_part; // travel between the A and B cp's to figure out the tween plane cp's U value
                    double cp_tween_V = cp_A_V + (cp_B_V - cp_A_V) * tween_factor_in_start_part; // travel between the A and B cp's to figure out the tween plane cp's V value
                    projected_point = surface.PointAt(cp_tween_U, cp_tween_V); // set the projected point to be the point on surface at the travelled U and V values
                }
                else
                {
                    List<CurveKnotStyle> curveKnotStyles = new List<CurveKnotStyle>();
                    CurveKnotStyle curveKnotStyle_interpolation1 = CurveKnotStyle.Chord;
                    CurveKnotStyle curveKnotStyle_interpolation2 = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle curveKnotStyle_interpolation3 = CurveKnotStyle.Uniform;
                    curveKnotStyles.Add(curveKnotStyle_interpolation1);
                    curveKnotStyles.Add(curveKnotStyle_interpolation2);
                    curveKnotStyles.Add(curveKnotStyle_interpolation3);
                    List<Point3d> projected_points = new List<Point3d>();
                    for (int index = 0; index < planes.Count; index++)
                    {
                        double u = 0; double v = 0;
                        surface.ClosestPoint(planes[index].Origin, out u, out v);
                        // The UV pair is stored as X and Y with Z = 0, so the interpolated curve
                        // lies in the surface's parameter space rather than in world space.
                        Point3d uvPoint = new Point3d(u, v, 0);
                        projected_points.Add(uvPoint);
                    }
                    // interpolation_value is 1 to 3 here, so subtracting 1 maps it to index 0 to 2
                    // of the knot style list.
                    Curve interpolation_Nurbs_curve = Curve.CreateInterpolatedCurve(projected_points, 3, curveKnotStyles[interpolation_value - 1]);
                    List<double> curve_domain_parameters = new List<double>();
                    // Only the interior points become split parameters. The curve therefore breaks
                    // into Count - 1 pieces, and piece i runs from plane i to plane i + 1, which
                    // matches the segment index computed above.
                    for (int index = 1; index < projected_points.Count - 1; index++)
                    {
                        double parameter = 0;
                        interpolation_Nurbs_curve.ClosestPoint(projected_points[index], out parameter);
                        curve_domain_parameters.Add(parameter);
                    }
                    // split curve into as many parts as planes, starting with index 0
                    Curve[] curve_parts = interpolation_Nurbs_curve.Split(curve_domain_parameters);
                    // Resetting the piece to 0..1 makes its parameters uniform across pieces.
                    // PointAtNormalizedLength then places the fraction by arc length, so 0.5 is
                    // halfway along the piece's length.
                    Interval divider_tween_curve_domain = new Interval(0, 1); // Interval to reset the domains of the divided curve to
                    curve_parts[tween_in_start_part_of_index].Domain = divider_tween_curve_domain; // reset the divided curve segment
                    Point3d temp_point = curve_parts[tween_in_start_part_of_index].PointAtNormalizedLength(tween_factor_in_start_part); //interpolate between the defined points of the interpolation curve
                    projected_point = surface.PointAt(temp_point.X, temp_point.Y); // values are stored in the nurbs curve point as x,y,z -> however, our point requires U&V values. the divided sub curve has its z values set to 0, and U (stored as x) and V (stored as y) are already going to be assigned the proper values during the construction of the NURBS curve, so these values correspond correctly to what we need for our ClosestPoint value, so we just assign it
                }
                // The orientation comes from the tween computed above; only the origin is moved to
                // the point on the surface.
                Plane tween_result_plane = new Plane(projected_point, tween_plane.XAxis, tween_plane.YAxis); // base the result plane on the U and V values calculated above for the position, since the start plane's orientation was already calculated.
                DA.SetData(0, tween_result_plane); // set the tween result
            }
        }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfTwnThruPlnsSrfIcon; } }
        /// <summary>
        /// Hidden keeps this component out of the toolbar while it still loads in existing files.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        /// <summary>
        /// This GUID identifies the component in saved files. Changing it breaks those references.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("14e4e22e-f665-4eec-9d0d-551dedcd5a16"); } }
    }
}
