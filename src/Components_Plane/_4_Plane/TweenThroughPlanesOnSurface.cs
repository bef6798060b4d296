using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Plane._4_Plane
{
    /// <summary>
    /// List form of the tween component: every input factor yields one output plane. Options cover
    /// normalized factors, equal or weighted spacing, closed loops and path degree.
    /// </summary>
    public class TweenThroughPlanesOnSurface : GH_Component
    {
        public TweenThroughPlanesOnSurface() : base("Tween Through Planes On Surface", "TwnThruPlnsSrf", "Tween through a set of planes on a surface, if plane origins are not on the surface they will be pulled to it.", "Braravel", "Plane") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween plane on", GH_ParamAccess.item);
            // Factors are read as a list, so the output holds one plane per factor, in the same
            // order.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl start, 1.0 = Plane at Pl end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, factors between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input plane set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input plane set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on surface", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Plane> planes = new List<Plane>();
            DA.GetDataList(0, planes);
            GH_Surface surface_wrapper = null;
            // With no surface or an invalid one, the solve returns before any output is set.
            if (!DA.GetData(1, ref surface_wrapper) || !surface_wrapper.IsValid) { return; }
            Surface surface = null;
            surface_wrapper.CastTo(out surface);
            DA.GetData(1, ref surface);
            List<double> tween_factors = new List<double>();
            DA.GetDataList(2, tween_factors);
            bool normalized = false;
            DA.GetData(3, ref normalized);
            bool equalized = false;
            DA.GetData(4, ref equalized);
            bool weighted = false;
            DA.GetData(5, ref weighted);
            bool loopback = false;
            DA.GetData(6, ref loopback);
            int degree = 0;
            DA.GetData(7, ref degree);
            int interpolation_value = 0;
            DA.GetData(8, ref interpolation_value);
            bool do_quaternion = false;
            DA.GetData(9, ref do_quaternion);
            List<Plane?> tweens = new List<Plane?>();
            Plane tween_result_plane = new Plane();
            // A single plane produces only an error. The tweens list is still empty when it is set
            // at the end, so nothing is output.
            if (planes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
            }
            else
            {
                if (interpolation_value < 0 || interpolation_value > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolation_value = 0;
                }
                // The degree is made positive, and an even or zero degree is raised by one. For
                // example, -4 becomes 4 and then 5, and 0 becomes 1.
                degree = Math.Abs(degree);
                if (degree <= 0 || degree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree++;
                }
                // This only warns. The flags are left as they are, and the linear branch below
                // simply does not use the weighting.
                if (((interpolation_value == 0 || planes.Count < 3) || degree == 1) && weighted && !equalized)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }
                // Appending the first plane closes the loop. This adds one more segment, so the
                // unnormalized factor range ends at the original Count instead of Count - 1.
                if (loopback)
                {
                    // Add the start plane again to make a closed loop
                    planes.Add(planes[0]);
                }
                //Create the tween path as a curve of points in the surface's UV parameter space
                List<Point3d> projected_points = new List<Point3d>();
                Point3d start_point = new Point3d();
                Point3d end_point = new Point3d();
                Interval curve_domain = new Interval(0, 1);
                List<Point3d> points = new List<Point3d>();
                for (int index = 0; index < planes.Count; index++)
                {
                    Point3d pt = planes[index].Origin;
                    points.Add(pt);
                }
                NurbsCurve interpolation_Nurbs_curve = null;
                List<Point3d> uvPoints = new List<Point3d>();
                // The UV curve is always built when equalized; otherwise it is built unless the path
                // is linear, has fewer than 3 points and is degree 1 all at once. When it is skipped,
                // the curve stays null.
                if (equalized || !(interpolation_value == 0 && points.Count < 3 && degree == 1))
                {
                    for (int index = 0; index < points.Count; index++)
                    {
                        double u = 0; double v = 0;
                        surface.ClosestPoint(points[index], out u, out v);
                        Point3d uvPoint = new Point3d(u, v, 0);
                        uvPoints.Add(uvPoint);
                    }
                    List<CurveKnotStyle> curveKnotStyles = new List<CurveKnotStyle>();
                    // Looped paths use the periodic knot styles so the curve closes smoothly
                    // through the repeated start point.
                    if(!loopback)
                    {
                        CurveKnotStyle curveKnotStyle_interpolation1 = CurveKnotStyle.Chord;
                        CurveKnotStyle curveKnotStyle_interpolation2 = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle curveKnotStyle_interpolation3 = CurveKnotStyle.Uniform;
                        curveKnotStyles.Add(curveKnotStyle_interpolation1);
                        curveKnotStyles.Add(curveKnotStyle_interpolation2);
                        curveKnotStyles.Add(curveKnotStyle_interpolation3);
                    }
                    else
                    {
                        CurveKnotStyle curveKnotStyle_interpolation1 = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle curveKnotStyle_interpolation2 = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle curveKnotStyle_interpolation3 = CurveKnotStyle.UniformPeriodic;
                        curveKnotStyles.Add(curveKnotStyle_interpolation1);
                        curveKnotStyles.Add(curveKnotStyle_interpolation2);
                        curveKnotStyles.Add(curveKnotStyle_interpolation3);
                    }
                    // Type 0 becomes a polyline through the UV points, so the equalized and split
                    // code can treat it like any other curve.
                    if(interpolation_value == 0)
                    {
                        // Create a linear curve
                        Polyline linear_curve = new Polyline(uvPoints);
                        interpolation_Nurbs_curve = linear_curve.ToNurbsCurve();
                    }
                    else
                    {
                        interpolation_Nurbs_curve = Curve.CreateInterpolatedCurve(uvPoints, degree, curveKnotStyles[interpolation_value - 1]).ToNurbsCurve();
                    }
                    // Setting the domain to 0..1 makes curve parameters directly comparable with
                    // normalized factors.
                    interpolation_Nurbs_curve.Domain = curve_domain;
                }
                if (!equalized)
                {
                    // Map the factors into parameters over the index range of the input planes so they can be mapped onto the tween path curve
                    if (normalized)
                    {
                        // This maps 0..1 onto the plane index range. With 4 points, a factor of
                        // 0.5 becomes 1.5, halfway between planes 1 and 2.
                        double current_min = 0;
                        double current_max = 1;
                        double new_min = 0;
                        double new_max = points.Count - 1;
                        for (int index = 0; index < tween_factors.Count; index++)
                        {
                            tween_factors[index] = new_min + ((tween_factors[index] - current_min) * (new_max - new_min)) / (current_max - current_min);
                        }
                    }
                    List<int> indices_in_tween_path = new List<int>();
                    List<double> tweens_in_start_part_of_index = new List<double>();
                    for (int index = 0; index < tween_factors.Count; index++)
                    {
                        int current_in_start_part_of_index = 0; // e.g., 2 means tween is somewhere between index 2 and index 3
                        double current_factor_in_start_part = 0; // e.g., 0.75
                        // The same clamping as the single-factor case applies. The index stays at
                        // most points.Count - 2, so index + 1 is valid, and the fraction stays
                        // within 0..1.
                        if (tween_factors[index] <= 0)
                        {
                            current_in_start_part_of_index = 0;
                            current_factor_in_start_part = 0;
                        }
                        else if (tween_factors[index] >= points.Count - 1)
                        {
                            current_in_start_part_of_index = points.Count - 2;
                            current_factor_in_start_part = 1;
                        }
                        else
                        {
                            current_in_start_part_of_index = (int)Math.Floor(tween_factors[index]);
                            current_factor_in_start_part = tween_factors[index] % 1;
                        }
                        indices_in_tween_path.Add(current_in_start_part_of_index);
                        tweens_in_start_part_of_index.Add(current_factor_in_start_part);
                    }
                    // This condition matches the weighting warning above. Linear, short or degree
                    // 1 paths blend UV values directly between the two neighbouring planes.
                    if ((interpolation_value == 0 || points.Count < 3) || degree == 1)
                    {
                        for (int index = 0; index < tween_factors.Count; index++)
                        {
                            // Linear interpolation
                            double cp_A_U = 0; double cp_A_V = 0; surface.ClosestPoint(points[indices_in_tween_path[index]], out cp_A_U, out cp_A_V); // closest point U and V values for plane A on surface
                            double cp_B_U = 0; double cp_B_V = 0; surface.ClosestPoint(points[indices_in_tween_path[index] + 1], out cp_B_U, out cp_B_V); // closest point U and V values for plane B on surface
                            double cp_tween_U = cp_A_U + (cp_B_U - cp_A_U) * tweens_in_start_part_of_index[index]; // travel between the A and B cp's to figure out the tween plane cp's U value
                            double cp_tween_V = cp_A_V + (cp_B_V - cp_A_V) * tweens_in_start_part_of_index[index]; // travel between the A and B cp's to figure out the tween plane cp's V value
                            start_point = surface.PointAt(cp_tween_U, cp_tween_V); // set the start point to be the point on surface at the travelled U and V values
                            projected_points.Add(start_point);
                        }
                    }
                    else
                    {
                        // Split curve at the planes and figure out the parameters per plane
                        List<double> curve_domain_parameters = new List<double>() {0};
                        // Interior plane parameters become split points, so piece i spans plane i
                        // to plane i + 1.
                        for (int index = 1; index < uvPoints.Count - 1; index++)
                        {
                            double parameter = 0;
                            interpolation_Nurbs_curve.ClosestPoint(uvPoints[index], out parameter);
                            curve_domain_parameters.Add(parameter);
                        }
                        // split curve into as many parts as planes, starting with index 0
                        Curve[] curve_parts = interpolation_Nurbs_curve.Split(curve_domain_parameters);
                        for (int index = 0; index < tween_factors.Count; index++)
                        {
                            // Each piece is given a 0..1 domain so that a fraction can serve as
                            // its parameter.
                            curve_parts[indices_in_tween_path[index]].Domain = curve_domain; // reset the divided curve segment
                            // When weighted, the fraction is used as a raw curve parameter, so
                            // spacing follows the curve's parameterization. The fraction is then
                            // replaced by the share of the piece's length up to that parameter,
                            // which drives the rotation. Because total_curve_length is 0, the
                            // formula reduces to partial length / piece length; for example, 4 of
                            // 10 gives 0.4.
                            if (weighted)
                            {
                                //interpolate between the defined points of the interpolation curve based on the tween_factor value of this index
                                end_point = curve_parts[indices_in_tween_path[index]].PointAt(tweens_in_start_part_of_index[index]);
                                Interval divided_curve_domain = new Interval(0, tweens_in_start_part_of_index[index]);
                                double divided_curve_length = curve_parts[indices_in_tween_path[index]].GetLength(divided_curve_domain);
                                double total_curve_length = 0;
                                double divided_curve_start = curve_domain[0];
                                double divided_curve_end = curve_domain[1];
                                double length_factor_min = divided_curve_start + (divided_curve_length - total_curve_length) * (divided_curve_end - divided_curve_start) / (curve_parts[indices_in_tween_path[index]].GetLength() - total_curve_length);
                                tweens_in_start_part_of_index[index] = length_factor_min;
                            }
                            else
                            {
                                //interpolate between the defined points of the interpolation curve based on the tween_factor value of this index
                                end_point = curve_parts[indices_in_tween_path[index]].PointAtNormalizedLength(tweens_in_start_part_of_index[index]);
                            }
                            // The curve point's X and Y are surface U and V, so evaluating the
                            // surface there gives the world position.
                            start_point = surface.PointAt(end_point.X, end_point.Y);
                            projected_points.Add(start_point); // values are stored in the nurbs curve point as x,y,z -> however, our point requires U&V values. the divided sub curve has its z values set to 0, and U (stored as x) and V (stored as y) are already going to be assigned the proper values during the construction of the NURBS curve, so these values correspond correctly to what we need for our ClosestPoint value, so we just assign it
                        }
                    }
                    // Interpolate the tweens based on Quaternion and Equalized bools
                    for (int index = 0; index < tween_factors.Count; index++)
                    {
                        // The rotation uses the same shorter-way angle rule and half-step axis
                        // blend as the single-factor version. Only the fraction source and origin
                        // differ.
                        if (do_quaternion == true)
                        {
                            Plane plane_A = new Plane(planes[indices_in_tween_path[index]]);
                            Plane plane_B = new Plane(planes[indices_in_tween_path[index] + 1]);
                            Plane tween_result = new Plane(plane_A); // Base the tween result plane on plane A's orientation
                            // rotate
                            double rotation_angle = 0;
                            Vector3d rotation_axis = new Vector3d();
                            Quaternion.Rotation(plane_A, plane_B).GetRotation(out rotation_angle, out rotation_axis);
                            // Angles above pi become negative, so the rotation takes the shorter
                            // direction. For example, 3*pi/2 becomes -pi/2.
                            rotation_angle = rotation_angle > Math.PI ? rotation_angle - Rhino.RhinoMath.TwoPI : rotation_angle; // Used to figure out when we're going more "forward" or "backward" in our rotation
                            tween_result.Rotate(tweens_in_start_part_of_index[index] * rotation_angle, rotation_axis, tween_result.Origin); // rotate the tween plane towards B based on the factor and direction
                            tween_result_plane = new Plane(projected_points[index], tween_result.XAxis, tween_result.YAxis);
                            tweens.Add(tween_result_plane);
                        }
                        else
                        {
                            Vector3d plane_A_XAxisVector = planes[indices_in_tween_path[index]].XAxis;
                            Vector3d plane_B_XAxisVector = planes[indices_in_tween_path[index] + 1].XAxis;
                            Vector3d move_A_XAxis_to_B = (plane_B_XAxisVector - plane_A_XAxisVector) * tweens_in_start_part_of_index[index];
                            Vector3d tween_line_XAxis = plane_A_XAxisVector + move_A_XAxis_to_B;
                            Vector3d plane_A_YAxisVector = planes[indices_in_tween_path[index]].YAxis;
                            Vector3d plane_B_YAxisVector = planes[indices_in_tween_path[index] + 1].YAxis;
                            Vector3d move_A_YAxis_to_B = (plane_B_YAxisVector - plane_A_YAxisVector) * tweens_in_start_part_of_index[index];
                            Vector3d tween_line_YAxis = plane_A_YAxisVector + move_A_YAxis_to_B;
                            // The Plane constructor derives Y from the blended axes. The plane is
                            // then turned halfway toward the blended Y, which is the 0.5 factor
                            // below.
                            Plane rotated_interpolation_plane = new Plane(projected_points[index], tween_line_XAxis, tween_line_YAxis);
                            tween_line_YAxis.Unitize();
                            rotated_interpolation_plane.YAxis.Unitize();
                            Vector3d new_plane_pulled_towards_YAxis = (tween_line_YAxis - rotated_interpolation_plane.YAxis) * 0.5;
                            Vector3d new_plane_YAxis = rotated_interpolation_plane.YAxis + new_plane_pulled_towards_YAxis;
                            rotated_interpolation_plane.Transform(Transform.Rotation(rotated_interpolation_plane.YAxis, new_plane_YAxis, projected_points[index]));
                            tween_result_plane = rotated_interpolation_plane;
                            tweens.Add(tween_result_plane);
                        }
                    }
                }
                else
                {
                    // Map the factors into parameters over the domain of the tween path curve, which they will be mapped onto, with the index range of the input planes on either end
                    if (!normalized)
                    {
                        // This is the inverse of the normalized mapping: index-range factors are
                        // scaled to 0..1. With 5 points, a factor of 2 becomes 0.5.
                        double current_min = 0;
                        double current_max = points.Count - 1;
                        double new_min = 0;
                        double new_max = 1;
                        for (int index = 0; index < tween_factors.Count; index++)
                        {
                            tween_factors[index] = new_min + ((tween_factors[index] - current_min) * (new_max - new_min)) / (current_max - current_min);
                        }
                    }
                    for (int index = 0; index < tween_factors.Count; index++)
                    {
                        // Factors outside 0..1 clamp to the curve's end points instead of
                        // extrapolating.
                        if (tween_factors[index] <= 0)
                        {
                            end_point = interpolation_Nurbs_curve.PointAtStart;
                        }
                        else if (tween_factors[index] >= 1)
                        {
                            end_point = interpolation_Nurbs_curve.PointAtEnd;
                        }
                        else
                        {
                            //interpolate between the defined points of the interpolation curve
                            if (weighted)
                            {
                                // When weighted, the factor is used directly as a curve parameter,
                                // so spacing follows the parameterization and plane placement.
                                end_point = interpolation_Nurbs_curve.PointAt(tween_factors[index]);
                            }
                            else
                            {
                                // When unweighted, the factor is an arc-length fraction. It is
                                // then swapped for the matching curve parameter, so the comparison
                                // with plane parameters below is done in parameter terms.
                                end_point = interpolation_Nurbs_curve.PointAtNormalizedLength(tween_factors[index]);
                                double length_parameter = 0;
                                interpolation_Nurbs_curve.NormalizedLengthParameter(tween_factors[index], out length_parameter);
                                tween_factors[index] = length_parameter;
                            }
                        }
                        start_point = surface.PointAt(end_point.X, end_point.Y);
                        projected_points.Add(start_point); // values are stored in the nurbs curve point as x,y,z -> however, our point requires U&V values. the divided sub curve has its z values set to 0, and U (stored as x) and V (stored as y) are already going to be assigned the proper values during the construction of the NURBS curve, so these values correspond correctly to what we need for our ClosestPoint value, so we just assign it
                    }
                    // Ground the Tween Path Curve with 0 and 1 normalized lengths
                    List<double> curve_parameters = new List<double>();
                    curve_parameters.Add(0);
                    for (int index = 1; index < planes.Count - 1; index++)
                    {
                        double parameter = 0;
                        interpolation_Nurbs_curve.ClosestPoint(uvPoints[index], out parameter);
                        curve_parameters.Add(parameter);
                    }
                    curve_parameters.Add(1);
                    // Interpolate the tweens based on Quaternion and Equalized bools
                    for (int index = 0; index < tween_factors.Count; index++)
                    {
                        int current_in_start_part_of_index = 0; // e.g., 2 means tween is somewhere between index 2 and index 3
                        double current_tween_in_start_part_of_index = 0; // e.g., 0.75
                        double start_tween_parameter = 0; // a curve parameter
                        double end_tween_parameter = 0; // a curve parameter
                        double parameter_min = 0;
                        double parameter_max = 1;
                        if (tween_factors[index] <= 0)
                        {
                            current_in_start_part_of_index = 0;
                        }
                        else if (tween_factors[index] >= 1)
                        {
                            current_in_start_part_of_index = planes.Count - 2;
                        }
                        else
                        {
                            // This finds the first plane parameter at or above the factor; the
                            // segment is the one ending there. For example, with parameters [0,
                            // 0.3, 0.7, 1], a factor of 0.5 stops at index2 = 2, which gives
                            // segment 1.
                            for (int index2 = 0; index2 < curve_parameters.Count; index2++)
                            {
                                if (tween_factors[index] <= curve_parameters[index2])
                                {
                                    current_in_start_part_of_index = index2 - 1;
                                    break;
                                }
                            }
                        }
                        start_tween_parameter = curve_parameters[current_in_start_part_of_index];
                        end_tween_parameter = curve_parameters[current_in_start_part_of_index + 1];
                        // The factor is rescaled within its segment's parameter span. Using the
                        // example above, (0.5 - 0.3) / (0.7 - 0.3) = 0.5. The result is then
                        // clamped to 0..1.
                        current_tween_in_start_part_of_index = parameter_min + ((tween_factors[index] - start_tween_parameter) * (parameter_max - parameter_min)) / (end_tween_parameter - start_tween_parameter);
                        if (current_tween_in_start_part_of_index <= 0)
                        {
                            current_tween_in_start_part_of_index = 0;
                        }
                        if (current_tween_in_start_part_of_index >= 1)
                        {
                            current_tween_in_start_part_of_index = 1;
                        }
                        // Orientation uses the same rules as the unequalized branch, but the
                        // fraction comes from the segment position found above.
                        if (do_quaternion == true)
                        {
                            Plane plane_A = new Plane(planes[current_in_start_part_of_index]);
                            Plane plane_B = new Plane(planes[current_in_start_part_of_index + 1]);
                            Plane tween_result = new Plane(plane_A); // Base the tween result plane on plane A's orientation
                            // rotate
                            double rotation_angle = 0;
                            Vector3d rotation_axis = new Vector3d();
                            Quaternion.Rotation(plane_A, plane_B).GetRotation(out rotation_angle, out rotation_axis);
                            rotation_angle = rotation_angle > Math.PI ? rotation_angle - Rhino.RhinoMath.TwoPI : rotation_angle; // Used to figure out when we're going more "forward" or "backward" in our rotation
                            tween_result.Rotate(current_tween_in_start_part_of_index * rotation_angle, rotation_axis, tween_result.Origin); // rotate the tween plane towards B based on the factor and direction
                            tween_result_plane = new Plane(projected_points[index], tween_result.XAxis, tween_result.YAxis);
                            tweens.Add(tween_result_plane);
                        }
                        else
                        {
                            Vector3d plane_A_XAxisVector = planes[current_in_start_part_of_index].XAxis;
                            Vector3d plane_B_XAxisVector = planes[current_in_start_part_of_index + 1].XAxis;
                            Vector3d move_A_XAxis_to_B = (plane_B_XAxisVector - plane_A_XAxisVector) * current_tween_in_start_part_of_index;
                            Vector3d tween_line_XAxis = plane_A_XAxisVector + move_A_XAxis_to_B;
                            Vector3d plane_A_YAxisVector = planes[current_in_start_part_of_index].YAxis;
                            Vector3d plane_B_YAxisVector = planes[current_in_start_part_of_index + 1].YAxis;
                            Vector3d move_A_YAxis_to_B = (plane_B_YAxisVector - plane_A_YAxisVector) * current_tween_in_start_part_of_index;
                            Vector3d tween_line_YAxis = plane_A_YAxisVector + move_A_YAxis_to_B;
                            Plane rotated_interpolation_plane = new Plane(projected_points[index], tween_line_XAxis, tween_line_YAxis);
                            tween_line_YAxis.Unitize();
                            rotated_interpolation_plane.YAxis.Unitize();
                            Vector3d new_plane_pulled_towards_YAxis = (tween_line_YAxis - rotated_interpolation_plane.YAxis) * 0.5;
                            Vector3d new_plane_YAxis = rotated_interpolation_plane.YAxis + new_plane_pulled_towards_YAxis;
                            rotated_interpolation_plane.Transform(Transform.Rotation(rotated_interpolation_plane.YAxis, new_plane_YAxis, projected_points[index]));
                            tween_result_plane = rotated_interpolation_plane;
                            tweens.Add(tween_result_plane);
                        }
                    }
                }
                // Every planes.Count greater than 1 produces one entry per factor. In the
                // single-plane case the list is empty.
                DA.SetDataList(0, tweens); // set the tween result
            }
        }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfTwnThruPlnsSrfIcon; } }
        /// <summary>
        /// This exposure sets where the component appears in the Plane panel.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        /// <summary>
        /// This GUID differs from the obsolete component's, so both can coexist in saved files.
        /// Changing it breaks references.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("be841905-eff2-424a-aca6-b37e1b010c65"); } }
    }
}
