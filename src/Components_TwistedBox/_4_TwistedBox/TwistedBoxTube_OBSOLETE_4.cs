/*
 * Builds a layered tube of twisted boxes along a curve as a Grasshopper component. A perpendicular
 * frame is taken at each u division of the curve, and an outer and an inner circle are drawn in
 * each frame. Each set of circles is lofted into one surface. The two lofts are sampled at the u
 * and v divisions, and points between them are interpolated at the w divisions. Every cell of the
 * resulting u–v–w grid becomes one GH_TwistedBox built from its eight corner points. The order in
 * which inputs are registered fixes the indices SolveInstance reads, so the two must change
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using Braravel.Properties;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Grasshopper calls RegisterInputParams and RegisterOutputParams when the component is
    /// created, then SolveInstance each time its inputs are solved.
    /// </summary>
    public class TwistedBoxTube_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TwistedBoxTube_OBSOLETE_4()
            : base("Twisted Box Tube", "TBoxTube",
              "Create a layered tube array of connected twisted boxes along a curve " + 
              "from domain dividing parameters.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input index 0; SolveInstance reads the inputs by these positions 0 to 9, so
            // inserting or reordering parameters shifts every later DA.GetData index.
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted box tube array along", GH_ParamAccess.item);
            // The outer circle radius; SolveInstance rejects exactly zero and takes the absolute
            // value of any other number.
            pManager.AddNumberParameter("Radius", "R", "Outer radius of the twisted box tube array", GH_ParamAccess.item, 2.00);
            // The inner circle radius is Radius minus Thickness, so with the defaults of 2 and 2
            // the inner circle collapses to the document tolerance and the tube is solid.
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box tube array, offset inward from the outer radius corners", GH_ParamAccess.item, 2.00);
            // The 31 default values split the curve into 30 equal steps, giving 30 box rows along
            // the curve.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along curve {u} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine +
                "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.033333, 0.066667, 0.100000, 0.133333, 0.166667, 0.200000, 0.233333, 0.266667, 0.300000, 0.333333, 0.366667,
                    0.400000, 0.433333, 0.466667, 0.500000, 0.533333, 0.566667, 0.600000, 0.633333, 0.666667, 0.700000, 0.733333, 0.766667, 0.800000, 0.833333,
                    0.866667, 0.900000, 0.933333, 0.966667, 1.0 });
            // The v values are evaluated directly on the lofted circles, whose v domain is reset
            // to 0..1; the 7 defaults give 6 boxes around the tube.
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters around curve {v} domain (0.0 = Revolve min, 1.0 = Revolve max)" + Environment.NewLine + Environment.NewLine +
                "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.166667, 0.333333, 0.500000, 0.666667, 0.833333, 1.0 });
            // A w value of 0 lies on the outer loft and 1 on the inner loft; the 3 defaults give 2
            // layers through the wall. With all defaults the output holds 30 × 6 × 2 = 360 boxes.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness {w} domain (0.0 = Radius, 1.0 = Thickness)" + Environment.NewLine + Environment.NewLine +
                "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.500000, 1.0 });
            // In SolveInstance a True value uses the u values directly as curve parameters, and
            // False maps them to equal arc-length fractions first.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {u} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            // T0 and T1 are used as the x and y coordinates of the circle centre in each
            // perpendicular frame, so (0,0) puts the centre on the curve itself.
            pManager.AddIntervalParameter("Offset", "O", "Domain defined offset center location of the twisted box tube array in relation to the curve" + Environment.NewLine + "(0.0 to 0.0 = centered on curve)", GH_ParamAccess.item, new Interval(0.00, 0.00));
            // Rotates each circle about its own centre, around the frame's z axis.
            pManager.AddNumberParameter("Rotation 1", "R¹", "Rotation of the twisted box tube array around the radius centers, in degrees", GH_ParamAccess.item, 0.00);
            // Rotates each circle about the curve point, which is the frame origin. When the
            // offset is zero both rotations share one pivot.
            pManager.AddNumberParameter("Rotation 2", "R²", "Rotation of the twisted box tube array around the curve, in degrees" + Environment.NewLine + "(if the twisted box tube array is centered on the curve the effect will look the same as rotation 1)", GH_ParamAccess.item, 0.00);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output is a list of GH_TwistedBox goo wrapped in the plugin's own parameter type.
            Parameter_TwistedBox param_twistedBox = new Parameter_TwistedBox();

            pManager.AddParameter(param_twistedBox, "Twisted Boxes", "TB", "Resulting twisted box tube array along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gh_curve = null;
            // Leaves the solution without output when no curve arrives or the curve is invalid.
            if (!DA.GetData(0, ref gh_curve)) { return; }
            else if (!gh_curve.IsValid) { return; }

            Curve curve = null;
            // Converts the goo wrapper to a RhinoCommon Curve. Its domain is overwritten further
            // down.
            gh_curve.CastTo(out curve);

            DA.GetData(0, ref curve);

            double radius = 0.00;
            DA.GetData(1, ref radius);

            double thickness = 0.00;
            DA.GetData(2, ref thickness);

            List<double> u_parameters = new List<double>();
            DA.GetDataList(3, u_parameters);

            List<double> v_parameters = new List<double>();
            DA.GetDataList(4, v_parameters);

            List<double> w_parameters = new List<double>();
            DA.GetDataList(5, w_parameters);

            bool weighted = false;
            DA.GetData(6, ref weighted);

            Interval offset = new Interval();
            DA.GetData(7, ref offset);

            double rot1 = 0.00;
            DA.GetData(8, ref rot1);

            double rot2 = 0.00;
            DA.GetData(9, ref rot2);

            List<GH_TwistedBox> rc_twistedBoxTube = new List<GH_TwistedBox>();
            // Exact zero checks: any nonzero radius or thickness passes, and the sign is dropped
            // below.
            if (radius == 0.00)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Radius cannot be zero.");
            }
            else if (thickness == 0.00)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Thickness cannot be zero.");
            }
            else
            {
                radius = Math.Abs(radius);
                thickness = Math.Abs(thickness);

                // A single u value x becomes [0, x] so there are at least two sections and one box
                // row. The same holds for v and w, with one cell each.
                if (u_parameters.Count == 1)
                {
                    u_parameters.Insert(0, 0);
                }

                if (v_parameters.Count == 1)
                {
                    v_parameters.Insert(0, 0);
                }

                if (w_parameters.Count == 1)
                {
                    w_parameters.Insert(0, 0);
                }

                // Resetting the domain to 0..1 lets the u values act directly as curve parameters,
                // and interval_new is reused later for the loft v domains.
                Interval interval_new = new Interval(0, 1);
                curve.Domain = interval_new;

                List<double> adj_u_prams = new List<double>();
                // Builds adj_u_prams, the curve parameter for each u value, in the same order as
                // u_parameters.
                for (int i = 0; i < u_parameters.Count; i++)
                {
                    if (weighted == true)
                    {
                        adj_u_prams.Add(u_parameters[i]);
                    }
                    else
                    {
                        // NormalizedLengthParameters gets a two-value array here, so the wanted
                        // value is paired with 1.0 or 0.0 to keep the pair ordered. Its result is
                        // taken from index 0 when the value is 0, otherwise from index 1.
                        double u_pram = 0.00;
                        List<double> temp_uParams = new List<double>();
                        if (u_parameters[i] == 0.00)
                        {
                            temp_uParams.Add(u_parameters[i]);
                            temp_uParams.Add(1.00);
                            // Maps the arc-length fraction 0 to its curve parameter.
                            double[] u_prams = curve.NormalizedLengthParameters(temp_uParams.ToArray(), GH_Component.DocumentTolerance());

                            u_pram = u_prams[0];
                        }
                        else
                        {
                            temp_uParams.Add(0.00);
                            temp_uParams.Add(u_parameters[i]);
                            // Maps an arc-length fraction to a curve parameter. For example, 0.5
                            // gives the parameter at half the curve length, which differs from 0.5
                            // when the curve is not evenly parameterized.
                            double[] u_prams = curve.NormalizedLengthParameters(temp_uParams.ToArray(), GH_Component.DocumentTolerance());

                            u_pram = u_prams[1];
                        }

                        adj_u_prams.Add(u_pram);
                    }
                }

                // One perpendicular frame per u value; the same pairing with 0 or 1 is used, and
                // the frame matching the wanted parameter is picked from the two returned.
                List<Plane> planes = new List<Plane>();
                for (int i = 0; i < adj_u_prams.Count; i++)
                {
                    List<double> temp = new List<double>();
                    Plane plane = new Plane();
                    if (adj_u_prams[i] == 0.00)
                    {
                        temp.Add(adj_u_prams[i]);
                        temp.Add(1.00);
                        Plane[] planes_temp = curve.GetPerpendicularFrames(temp);

                        plane = planes_temp[0];
                    }
                    else
                    {
                        temp.Add(0.00);
                        temp.Add(adj_u_prams[i]);
                        Plane[] planes_temp = curve.GetPerpendicularFrames(temp);

                        plane = planes_temp[1];
                    }

                    planes.Add(plane);
                }

                // c1 holds the outer circles and c2 the inner circles, one per frame, so both
                // lists stay index-aligned with planes.
                List<NurbsCurve> c1 = new List<NurbsCurve>();
                List<NurbsCurve> c2 = new List<NurbsCurve>();
                for (int i = 0; i < planes.Count; i++)
                {
                    // The centre is shifted in the frame's own x and y axes by the offset
                    // interval, so the tube keeps its offset as the frame turns along the curve.
                    Circle circ1 = new Circle(planes[i], planes[i].PointAt(offset.T0, offset.T1), radius);
                    // Degrees are converted to radians (π/180 × degrees) before building the
                    // rotation.
                    circ1.Transform(Transform.Rotation((Math.PI / 180 * rot1), planes[i].ZAxis, planes[i].PointAt(offset.T0, offset.T1)));
                    circ1.Transform(Transform.Rotation((Math.PI / 180 * rot2), planes[i].ZAxis, planes[i].Origin));
                    c1.Add(circ1.ToNurbsCurve());

                    // Inner radius = radius − thickness. For example, radius 2 and thickness 0.5
                    // give 1.5. Zero or negative results are clamped to the document tolerance, so
                    // a thickness at or above the radius yields a near-point inner circle rather
                    // than a reversed one.
                    double thickness_temp = radius - thickness;
                    if (thickness_temp <= GH_Component.DocumentTolerance())
                    {
                        thickness_temp = GH_Component.DocumentTolerance();
                    }

                    Circle circ2 = new Circle(planes[i], planes[i].PointAt(offset.T0, offset.T1), thickness_temp);
                    circ2.Transform(Transform.Rotation((Math.PI / 180 * rot1), planes[i].ZAxis, planes[i].PointAt(offset.T0, offset.T1)));
                    circ2.Transform(Transform.Rotation((Math.PI / 180 * rot2), planes[i].ZAxis, planes[i].Origin));
                    c2.Add(circ2.ToNurbsCurve());
                }

                Surface loft1 = null;
                Surface loft2 = null;
                // The closed-loft branch is taken only for a closed curve whose original u list
                // runs from 0 to 1 or from 1 to 0; these checks read the u values before they are
                // replaced by indices below.
                if ((curve.IsClosed == true && u_parameters[0] == 0.00 &&
                    u_parameters[u_parameters.Count - 1] == 1.00) ||
                    (curve.IsClosed == true && u_parameters[0] == 1.00 &&
                    u_parameters[u_parameters.Count - 1] == 0.00))
                {
                    // Closed Curve
                    c1.RemoveAt(c1.Count - 1);
                    // The last circle sits where the first one does on a closed curve, so it is
                    // removed and the loft is closed instead, joining the final section back to
                    // the first. Only the first surface of the first brep is used.
                    Brep[] temp_bs1 = Brep.CreateFromLoft(c1, Point3d.Unset, Point3d.Unset, LoftType.Uniform, true);
                    loft1 = temp_bs1[0].Surfaces[0];

                    c2.RemoveAt(c2.Count - 1);
                    Brep[] temp_bs2 = Brep.CreateFromLoft(c2, Point3d.Unset, Point3d.Unset, LoftType.Uniform, true);
                    loft2 = temp_bs2[0].Surfaces[0];
                }
                else
                {
                    // Not Closed Curve
                    Brep[] temp_bs1 = Brep.CreateFromLoft(c1, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false);
                    // Open loft through every circle in u order; the loft takes the circles' v
                    // direction, which runs around the tube.
                    loft1 = temp_bs1[0].Surfaces[0];

                    Brep[] temp_bs2 = Brep.CreateFromLoft(c2, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false);
                    loft2 = temp_bs2[0].Surfaces[0];
                }

                // Converting to NURBS lets the u and v domains be reset so that the grid indices
                // and v values address the lofts directly.
                NurbsSurface ns = loft1.ToNurbsSurface();
                NurbsSurface ns2 = loft2.ToNurbsSurface();
                // The uniform loft places its sections at evenly spaced parameters, so each u value
                // is replaced by its section index before the u domain is set to the min and max
                // of the u list, and v to 0..1. The raw v values are evaluated directly.
                for (int i = 0; i < u_parameters.Count; i++)
                {
                    // After this loop u_parameters holds 0, 1, 2, … so u index i addresses section
                    // i of both lofts. From here on, the original u values are no longer
                    // available.
                    u_parameters[i] = i;
                }
                // Both lofts get the same u and v domains, so one (u, v) pair picks matching
                // points on the outer and inner surfaces.
                ns.SetDomain(0, new Interval(u_parameters.Min(), u_parameters.Max()));
                ns.SetDomain(1, interval_new);
                ns2.SetDomain(0, new Interval(u_parameters.Min(), u_parameters.Max()));
                ns2.SetDomain(1, interval_new);

                // Each block below samples one corner of every u–v cell on both lofts, walking u
                // in the outer loop and v in the inner loop. This gives (U−1)·(V−1) points per
                // list, with the same flat index in every list. This block takes corner (u_i,
                // v_j).
                List<Point3d> pts3dC1U1 = new List<Point3d>();
                List<Point3d> pts3dC2U1 = new List<Point3d>();
                for (int i = 0; i < u_parameters.Count - 1; i++)
                {
                    for (int j = 0; j < v_parameters.Count - 1; j++)
                    {
                        Point3d pt1 = ns.PointAt(u_parameters[i], v_parameters[j]);
                        Point3d pt2 = ns2.PointAt(u_parameters[i], v_parameters[j]);

                        pts3dC1U1.Add(pt1);
                        pts3dC2U1.Add(pt2);
                    }
                }

                List<Point3d> ptsKnotGenC1U1 = new List<Point3d>();
                // Interpolates from outer to inner at the lower w of each layer, w_k for k =
                // 0..W−2. The w loop is outermost, so a flat index is k·(U−1)(V−1) + i·(V−1) + j.
                // For example, w = 0.5 lands halfway between the two lofts.
                for (int i = 0; i < w_parameters.Count - 1; i++)
                {
                    for (int j = 0; j < pts3dC1U1.Count; j++)
                    {
                        Vector3d v = (pts3dC2U1[j] - pts3dC1U1[j]) * w_parameters[i];
                        Point3d ptKnot = pts3dC1U1[j] + v;

                        ptsKnotGenC1U1.Add(ptKnot);
                    }
                }

                // Corner (u_i, v_{j+1}) on both lofts.
                List<Point3d> pts3dC1U1V2 = new List<Point3d>();
                List<Point3d> pts3dC2U1V2 = new List<Point3d>();
                for (int i = 0; i < u_parameters.Count - 1; i++)
                {
                    for (int j = 1; j < v_parameters.Count; j++)
                    {
                        Point3d pt1 = ns.PointAt(u_parameters[i], v_parameters[j]);
                        Point3d pt2 = ns2.PointAt(u_parameters[i], v_parameters[j]);

                        pts3dC1U1V2.Add(pt1);
                        pts3dC2U1V2.Add(pt2);
                    }
                }

                // Lower-w layer points for corner (u_i, v_{j+1}).
                List<Point3d> ptsKnotGenC1U1V2 = new List<Point3d>();
                for (int i = 0; i < w_parameters.Count - 1; i++)
                {
                    for (int j = 0; j < pts3dC1U1V2.Count; j++)
                    {
                        Vector3d v = (pts3dC2U1V2[j] - pts3dC1U1V2[j]) * w_parameters[i];
                        Point3d ptKnot = pts3dC1U1V2[j] + v;

                        ptsKnotGenC1U1V2.Add(ptKnot);
                    }
                }

                // Corner (u_{i+1}, v_{j+1}) on both lofts.
                List<Point3d> pts3dC1U2V2 = new List<Point3d>();
                List<Point3d> pts3dC2U2V2 = new List<Point3d>();
                for (int i = 1; i < u_parameters.Count; i++)
                {
                    for (int j = 1; j < v_parameters.Count; j++)
                    {
                        Point3d pt1 = ns.PointAt(u_parameters[i], v_parameters[j]);
                        Point3d pt2 = ns2.PointAt(u_parameters[i], v_parameters[j]);

                        pts3dC1U2V2.Add(pt1);
                        pts3dC2U2V2.Add(pt2);
                    }
                }

                // Lower-w layer points for corner (u_{i+1}, v_{j+1}).
                List<Point3d> ptsKnotGenC1U2V2 = new List<Point3d>();
                for (int i = 0; i < w_parameters.Count - 1; i++)
                {
                    for (int j = 0; j < pts3dC1U2V2.Count; j++)
                    {
                        Vector3d v = (pts3dC2U2V2[j] - pts3dC1U2V2[j]) * w_parameters[i];
                        Point3d ptKnot = pts3dC1U2V2[j] + v;

                        ptsKnotGenC1U2V2.Add(ptKnot);
                    }
                }

                // Corner (u_{i+1}, v_j) on both lofts.
                List<Point3d> pts3dC1U2 = new List<Point3d>();
                List<Point3d> pts3dC2U2 = new List<Point3d>();
                for (int i = 1; i < u_parameters.Count; i++)
                {
                    for (int j = 0; j < v_parameters.Count - 1; j++)
                    {
                        Point3d pt1 = ns.PointAt(u_parameters[i], v_parameters[j]);
                        Point3d pt2 = ns2.PointAt(u_parameters[i], v_parameters[j]);

                        pts3dC1U2.Add(pt1);
                        pts3dC2U2.Add(pt2);
                    }
                }

                // Lower-w layer points for corner (u_{i+1}, v_j).
                List<Point3d> ptsKnotGenC1U2 = new List<Point3d>();
                for (int i = 0; i < w_parameters.Count - 1; i++)
                {
                    for (int j = 0; j < pts3dC1U2.Count; j++)
                    {
                        Vector3d v = (pts3dC2U2[j] - pts3dC1U2[j]) * w_parameters[i];
                        Point3d ptKnot = pts3dC1U2[j] + v;

                        ptsKnotGenC1U2.Add(ptKnot);
                    }
                }

                // Corner (u_i, v_j) again, sampled afresh for the upper-w face of each cell.
                List<Point3d> pts3dC1 = new List<Point3d>();
                List<Point3d> pts3dC2 = new List<Point3d>();
                for (int i = 0; i < u_parameters.Count - 1; i++)
                {
                    for (int j = 0; j < v_parameters.Count - 1; j++)
                    {
                        Point3d pt1 = ns.PointAt(u_parameters[i], v_parameters[j]);
                        Point3d pt2 = ns2.PointAt(u_parameters[i], v_parameters[j]);

                        pts3dC1.Add(pt1);
                        pts3dC2.Add(pt2);
                    }
                }

                List<Point3d> ptsKnotGenC1 = new List<Point3d>();
                // Upper w of each layer, w_{k+1} for k = 0..W−2, so this list and its lower-w
                // partner share a flat index for the same cell.
                for (int i = 1; i < w_parameters.Count; i++)
                {
                    for (int j = 0; j < pts3dC1.Count; j++)
                    {
                        Vector3d v = (pts3dC2[j] - pts3dC1[j]) * w_parameters[i];
                        Point3d ptKnot = (pts3dC1[j] + v);

                        ptsKnotGenC1.Add(ptKnot);
                    }
                }

                // Corner (u_{i+1}, v_{j+1}); the ns point goes to the C1 list and the ns2 point to
                // the C2 list, the same as in the other blocks.
                List<Point3d> pts3dC2U1V1 = new List<Point3d>();
                List<Point3d> pts3dC1U1V1 = new List<Point3d>();
                for (int i = 1; i < u_parameters.Count; i++)
                {
                    for (int j = 1; j < v_parameters.Count; j++)
                    {
                        Point3d pt1 = ns.PointAt(u_parameters[i], v_parameters[j]);
                        Point3d pt2 = ns2.PointAt(u_parameters[i], v_parameters[j]);

                        pts3dC1U1V1.Add(pt1);
                        pts3dC2U1V1.Add(pt2);
                    }
                }

                // Upper-w layer points for corner (u_{i+1}, v_{j+1}).
                List<Point3d> ptsKnotGenC2U1V1 = new List<Point3d>();
                for (int i = 1; i < w_parameters.Count; i++)
                {
                    for (int j = 0; j < pts3dC2U1V1.Count; j++)
                    {
                        Vector3d v = (pts3dC2U1V1[j] - pts3dC1U1V1[j]) * w_parameters[i];
                        Point3d ptKnot = (pts3dC1U1V1[j] + v);

                        ptsKnotGenC2U1V1.Add(ptKnot);
                    }
                }

                // Corner (u_i, v_{j+1}) on both lofts.
                List<Point3d> pts3dC1U0V1 = new List<Point3d>();
                List<Point3d> pts3dC2U0V1 = new List<Point3d>();
                for (int i = 0; i < u_parameters.Count - 1; i++)
                {
                    for (int j = 1; j < v_parameters.Count; j++)
                    {
                        Point3d pt1 = ns.PointAt(u_parameters[i], v_parameters[j]);
                        Point3d pt2 = ns2.PointAt(u_parameters[i], v_parameters[j]);

                        pts3dC1U0V1.Add(pt1);
                        pts3dC2U0V1.Add(pt2);
                    }
                }

                // Upper-w layer points for corner (u_i, v_{j+1}).
                List<Point3d> ptsKnotGenC1U0V1 = new List<Point3d>();
                for (int i = 1; i < w_parameters.Count; i++)
                {
                    for (int j = 0; j < pts3dC1U0V1.Count; j++)
                    {
                        Vector3d v = (pts3dC2U0V1[j] - pts3dC1U0V1[j]) * w_parameters[i];
                        Point3d ptKnot = (pts3dC1U0V1[j] + v);

                        ptsKnotGenC1U0V1.Add(ptKnot);
                    }
                }

                // Corner (u_{i+1}, v_j) on both lofts.
                List<Point3d> pts3dC2U1V0 = new List<Point3d>();
                List<Point3d> pts3dC1U1V0 = new List<Point3d>();
                for (int i = 1; i < u_parameters.Count; i++)
                {
                    for (int j = 0; j < v_parameters.Count - 1; j++)
                    {
                        Point3d pt1 = ns.PointAt(u_parameters[i], v_parameters[j]);
                        Point3d pt2 = ns2.PointAt(u_parameters[i], v_parameters[j]);

                        pts3dC1U1V0.Add(pt1);
                        pts3dC2U1V0.Add(pt2);
                    }
                }

                // Upper-w layer points for corner (u_{i+1}, v_j).
                List<Point3d> ptsKnotGenC2U1V0 = new List<Point3d>();
                for (int i = 1; i < w_parameters.Count; i++)
                {
                    for (int j = 0; j < pts3dC2U1V0.Count; j++)
                    {
                        Vector3d v = (pts3dC2U1V0[j] - pts3dC1U1V0[j]) * w_parameters[i];
                        Point3d ptKnot = (pts3dC1U1V0[j] + v);

                        ptsKnotGenC2U1V0.Add(ptKnot);
                    }
                }

                // One box per u–v–w cell, which is also the length of each of the eight lists. For
                // example, 31, 7 and 3 values give 30 × 6 × 2 = 360.
                double pointsTotal = (u_parameters.Count - 1) * (v_parameters.Count - 1) * (w_parameters.Count - 1);
                for (int i = 0; i < pointsTotal; i++)
                {
                    // The eight corners go in a fixed order that GH_TwistedBox receives as given.
                    // The first four form the upper-w face, going (u_i,v_j), (u_i,v_{j+1}),
                    // (u_{i+1},v_{j+1}), (u_{i+1},v_j). The last four form the lower-w face in the
                    // same order, so reordering them changes which corners GH_TwistedBox pairs.
                    List<Point3d> allPoints = new List<Point3d>();
                    allPoints.Add(ptsKnotGenC1[i]);
                    allPoints.Add(ptsKnotGenC1U0V1[i]);
                    allPoints.Add(ptsKnotGenC2U1V1[i]);
                    allPoints.Add(ptsKnotGenC2U1V0[i]);
                    allPoints.Add(ptsKnotGenC1U1[i]);
                    allPoints.Add(ptsKnotGenC1U1V2[i]);
                    allPoints.Add(ptsKnotGenC1U2V2[i]);
                    allPoints.Add(ptsKnotGenC1U2[i]);

                    GH_TwistedBox twistedBox = new GH_TwistedBox(allPoints);
                    rc_twistedBoxTube.Add(twistedBox);
                }
                // All boxes go out in flat-index order: w layer first, then u row, then v column.
                DA.SetDataList(0, rc_twistedBoxTube);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Toolbar icon read from the plugin's embedded resources.
                return Resources.PfTBoxTubeIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar while existing definitions that
            // use it can still load it.
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper files store this Guid to find the component, so it must stay fixed.
            get { return new Guid("5825c436-9eaa-4ec4-80b5-570f3cd82d93"); }
        }
    }
}
