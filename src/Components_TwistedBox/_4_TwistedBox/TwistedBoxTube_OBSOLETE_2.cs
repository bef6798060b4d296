/*
 * Builds a Grasshopper component that wraps a curve in a layered ring of eight-cornered twisted
 * boxes. SolveInstance reads the curve and the u, v and w division lists, places a perpendicular
 * frame at each u position, draws an outer and an inner circle in each frame, and lofts each set
 * of circles into a surface. Both surfaces are reparameterized to 0..1 and sampled on the u, v
 * grid, and each outer/inner sample pair is blended by the w values to give layers through the
 * wall. Eight point lists each hold one corner of every box in the same order, and they are joined
 * by index into the boxes of the single output list.
 */
using System;
using System.Collections.Generic;

using Braravel.Properties;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Listed under the Braravel &gt; Twisted Box tab but hidden from the toolbar by its Exposure;
    /// the class keeps no fields, so all work happens in one pass of SolveInstance.
    /// </summary>
    public class TwistedBoxTube_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Passes the display name, the nickname, the description, and the tab and panel under
        /// which Grasshopper lists the component.
        /// </summary>
        public TwistedBoxTube_OBSOLETE_2() : base("Twisted Box Tube", "TBoxTube", "Create a layered tube array of connected twisted boxes along a curve from domain dividing parameters.", "Braravel", "Twisted Box") { }

        /// <summary>
        /// The order of registration fixes the indices 0 to 9 that SolveInstance reads; inserting
        /// or reordering a parameter would shift every later index there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted box tube array around", GH_ParamAccess.item);
            // The default is 31 values spaced one thirtieth apart, giving 30 spans along the
            // curve; with the default v and w lists that makes 30 × 6 × 2 = 360 boxes.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along curve {u} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.033333, 0.066667, 0.1, 0.133333, 0.166667, 0.2, 0.233333, 0.266667, 0.3, 0.333333, 0.366667, 0.4, 0.433333, 0.466667, 0.5, 0.533333, 0.566667, 0.6, 0.633333, 0.666667, 0.7, 0.733333, 0.766667, 0.8, 0.833333, 0.866667, 0.9, 0.933333, 0.966667, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters around curve {v} domain (0.0 = Revolve min, 1.0 = Revolve max)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.166667, 0.333333, 0.5, 0.666667, 0.833333, 1.0 });
            // w = 0 samples the outer circle and w = 1 the inner one, and values between blend
            // linearly through the wall.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness {w} domain (0.0 = Diameter, 1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {u} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Diameter", "D", "Outer diameter of the twisted box tube array", GH_ParamAccess.item, 4.0);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box tube array, offset inward from the outer diameter corners", GH_ParamAccess.item, 2.0);
            // T0 and T1 are used as the x and y coordinates of the circle centre in each frame's
            // plane, not as an interval; (0, 0) puts the centre on the curve.
            pManager.AddIntervalParameter("Offset", "O", "Domain defined offset center location of the twisted box tube array in relation to the curve" + Environment.NewLine + "(0.0 to 0.0 = centered on curve)", GH_ParamAccess.item, new Interval(0.0, 0.0));
            pManager.AddNumberParameter("Rotation 1", "R¹", "Rotation of the twisted box tube array around the diameter centers, in degrees", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Rotation 2", "R²", "Rotation of the twisted box tube array around the curve, in degrees" + Environment.NewLine + "(if the twisted box tube array is centered on the curve the effect will look the same as rotation 1)", GH_ParamAccess.item, 0.0);
        }

        /// <summary>
        /// The output uses the custom twisted box parameter type, so downstream components receive
        /// GH_TwistedBox items as a list.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox newBoxes = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(newBoxes, "Twisted Boxes", "TB", "Resulting twisted box tube array along curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// Exits with no output when no valid curve arrives. Every later step assumes each division
        /// list holds at least two values.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //OBEJCTS FOR INPUT
            GH_Curve inCurveWrapper = null;
            // The short-circuit means IsValid is never called on a wrapper that GetData failed to
            // fill.
            if ((!DA.GetData(0, ref inCurveWrapper)) || (!inCurveWrapper.IsValid)) { return; }
            Curve inSplit = null;
            inCurveWrapper.CastTo<Curve>(out inSplit);
            DA.GetData(0, ref inSplit);
            List<double> XDomUParams = new List<double>();
            DA.GetDataList(1, XDomUParams);
            List<double> XDomVParams = new List<double>();
            DA.GetDataList(2, XDomVParams);
            List<double> XDomWParams = new List<double>();
            DA.GetDataList(3, XDomWParams);
            bool inWeight = false;
            DA.GetData(4, ref inWeight);
            double Diameter = 0.0;
            DA.GetData(5, ref Diameter);
            double Thickness = 0.0;
            DA.GetData(6, ref Thickness);
            Interval offsetDom = new Interval();
            DA.GetData(7, ref offsetDom);
            double Rotation_1 = 0.0;
            DA.GetData(8, ref Rotation_1);
            double Rotation_2 = 0.0;
            DA.GetData(9, ref Rotation_2);

            //NORMALIZE PARAMETERS
            if (XDomUParams.Count == 1)
            {
                // A single value becomes the span from 0 to that value, so {0.5} turns into {0.0,
                // 0.5} and the grid loops below get at least one cell; a lone 0.0 gives {0.0,
                // 0.0}, a span of zero width.
                XDomUParams.Insert(0, 0.0);
            }
            if (XDomVParams.Count == 1)
            {
                XDomVParams.Insert(0, 0.0);
            }
            if (XDomWParams.Count == 1)
            {
                XDomWParams.Insert(0, 0.0);
            }

            //NORMALIZE CURVE TO DOMAIN 0 - 1
            Interval crvDom = new Interval(0.0, 1.0);
            // Assigning the domain reparameterizes the curve itself, so the u values and the 0 and
            // 1 used below all address the curve's start-to-end range, whatever its original
            // domain.
            inSplit.Domain = crvDom;

            //NORMALIZE PARAMETERS ALONG CURVE
            List<double> srfUParams = new List<double>();
            // Builds srfUParams, which holds one curve parameter per u value in input order.
            for (int i = 0; i < XDomUParams.Count; i++)
            {
                // When Weighted is true the values pass straight through as curve parameters, so
                // their spacing on the curve follows its parameterization; otherwise they are read
                // as fractions of arc length.
                if (inWeight == true)
                {
                    srfUParams.Add(XDomUParams[i]);
                }
                else
                {
                    double uNorm = 0.0;
                    List<double> uLengthParams = new List<double>();
                    // NormalizedLengthParameters gets a two-entry array holding the value and a 0
                    // or 1 partner, and the entry that matches the value is taken back; for u = 0
                    // the partner is 1, so the array is {0, 1} rather than {0, 0}. Example: u =
                    // 0.25 sends {0, 0.25} and keeps element 1, the curve parameter a quarter of
                    // the length from the start.
                    if (XDomUParams[i] == 0.0)
                    {
                        uLengthParams.Add(XDomUParams[i]);
                        uLengthParams.Add(1.0);
                        double[] uNormParams = inSplit.NormalizedLengthParameters(uLengthParams.ToArray(), GH_Component.DocumentTolerance());
                        uNorm = uNormParams[0];
                    }
                    else
                    {
                        uLengthParams.Add(0.0);
                        uLengthParams.Add(XDomUParams[i]);
                        double[] uNormParams = inSplit.NormalizedLengthParameters(uLengthParams.ToArray(), GH_Component.DocumentTolerance());
                        uNorm = uNormParams[1];
                    }
                    srfUParams.Add(uNorm);
                }
            }

            //EXTRACT FRAMES
            List<Plane> frames = new List<Plane>();
            // Produces one frame per u position, perpendicular to the curve, with its origin on
            // the curve.
            for (int i = 0; i < srfUParams.Count; i++)
            {
                List<double> uFrameParams = new List<double>();
                Plane uFramePlanes = new Plane();
                // Each frame comes from its own GetPerpendicularFrames call on a pair that starts
                // at 0 (or, for 0 itself, ends at 1), and the frame that matches the value is
                // kept, so the frames are not produced as one sequence over all u positions.
                if (srfUParams[i] == 0.0)
                {
                    uFrameParams.Add(srfUParams[i]);
                    uFrameParams.Add(1.0);
                    Plane[] uFrames = inSplit.GetPerpendicularFrames(uFrameParams);
                    uFramePlanes = uFrames[0];
                }
                else
                {
                    uFrameParams.Add(0.0);
                    uFrameParams.Add(srfUParams[i]);
                    Plane[] uFrames = inSplit.GetPerpendicularFrames(uFrameParams);
                    uFramePlanes = uFrames[1];
                }
                frames.Add(uFramePlanes);
            }

            //APPLY DIMENSIONS
            List<NurbsCurve> crvSet_1 = new List<NurbsCurve>();
            List<NurbsCurve> crvSet_2 = new List<NurbsCurve>();
            // For each frame, builds an outer and an inner circle with the same centre and the
            // same two rotations, so matching points of the two circles line up for the later w
            // blending.
            for (int i = 0; i < frames.Count; i++)
            {
                // The radius is half the diameter, and the centre sits at (T0, T1) along the
                // frame's own x and y axes.
                Circle crvDiameter_1 = new Circle(frames[i], frames[i].PointAt(offsetDom.T0, offsetDom.T1), Diameter / 2);
                // Rotation_1 turns the circle about its own centre, which leaves its shape in
                // place but moves its start point, so it shifts where v = 0 lands on every
                // section.
                crvDiameter_1.Transform(Transform.Rotation((Math.PI / 180.00) * Rotation_1, frames[i].ZAxis, frames[i].PointAt(offsetDom.T0, offsetDom.T1)));
                // Rotation_2 turns about the curve point and carries an offset centre around the
                // curve; for example, offset (1, 0) rotated by 90 degrees moves the centre to (0,
                // 1) in the frame. With zero offset, both rotations act about the same point.
                crvDiameter_1.Transform(Transform.Rotation((Math.PI / 180.00) * Rotation_2, frames[i].ZAxis, frames[i].Origin));
                crvSet_1.Add(crvDiameter_1.ToNurbsCurve());
                // Thickness is measured inward from the outer radius: D = 6 and T = 1 give an
                // inner radius of 2.
                double crvSet_2_Thickness = Diameter / 2 - Thickness;
                // Radii at or below the document tolerance are raised to it, so the defaults D = 4
                // and T = 2, which would give 0, still yield a tiny circle that can be lofted.
                if (crvSet_2_Thickness <= GH_Component.DocumentTolerance())
                {
                    crvSet_2_Thickness = GH_Component.DocumentTolerance();
                }
                Circle crvDiameter_2 = new Circle(frames[i], frames[i].PointAt(offsetDom.T0, offsetDom.T1), crvSet_2_Thickness);
                crvDiameter_2.Transform(Transform.Rotation((Math.PI / 180.00) * Rotation_1, frames[i].ZAxis, frames[i].PointAt(offsetDom.T0, offsetDom.T1)));
                crvDiameter_2.Transform(Transform.Rotation((Math.PI / 180.00) * Rotation_2, frames[i].ZAxis, frames[i].Origin));
                crvSet_2.Add(crvDiameter_2.ToNurbsCurve());
            }

            //SURFACES FROM LOFTING CURVES
            Surface surface_1;
            Surface surface_2;
            // A closed curve with u running from 0 to 1, or from 1 to 0, puts the first and last
            // sections in the same place. In that case the last circle is dropped and the loft is
            // closed, so the surface wraps back to the first section; any other case gets an open
            // loft through every circle.
            if (((inSplit.IsClosed == true) && (XDomUParams[0] == 0.0) && (XDomUParams[XDomUParams.Count-1] == 1.0)) || ((inSplit.IsClosed == true) && (XDomUParams[0] == 1.0) && (XDomUParams[XDomUParams.Count - 1] == 0.0)))
            {
                crvSet_1.RemoveAt(crvSet_1.Count - 1);
                // Only the first Brep of the loft result, and only its first surface, are used.
                Brep brep_1 = Brep.CreateFromLoft(crvSet_1, Point3d.Unset, Point3d.Unset, LoftType.Uniform, true)[0];
                surface_1 = brep_1.Surfaces[0];
                crvSet_2.RemoveAt(crvSet_2.Count - 1);
                Brep brep_2 = Brep.CreateFromLoft(crvSet_2, Point3d.Unset, Point3d.Unset, LoftType.Uniform, true)[0];
                surface_2 = brep_2.Surfaces[0];
            }
            else
            {
                Brep brep_1 = Brep.CreateFromLoft(crvSet_1, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false)[0];
                surface_1 = brep_1.Surfaces[0];
                Brep brep_2 = Brep.CreateFromLoft(crvSet_2, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false)[0];
                surface_2 = brep_2.Surfaces[0];
            }
            // Both surfaces get a 0..1 domain in each direction, so u below marks a section
            // position and v a fraction of the way around each circle.
            NurbsSurface surface_1_nurbs = surface_1.ToNurbsSurface();
            NurbsSurface surface_2_nurbs = surface_2.ToNurbsSurface();
            surface_1_nurbs.SetDomain(0, crvDom);
            surface_1_nurbs.SetDomain(1, crvDom);
            surface_2_nurbs.SetDomain(0, crvDom);
            surface_2_nurbs.SetDomain(1, crvDom);
            // A uniform loft places section i at i / (count - 1) of its domain.
            for (int i = 0; i < XDomUParams.Count; i++)
                XDomUParams[i] = (double)i / (XDomUParams.Count - 1);

            //POINTS FOR FIRST LOFT BREP
            List<Point3d> LoftBrep_1_1_Points = new List<Point3d>();
            // From here the u values are section positions, so the original u spacing matters only
            // through where the frames were placed. Groups 1 to 4 collect the four corners of each
            // cell on the lower w face of each layer, and groups 5 to 8 collect the same corners
            // on the upper w face.
            List<Point3d> LoftBrep_1_2_Points = new List<Point3d>();
            // Corner (i, j), the lower u and lower v of each cell; points are appended with v
            // changing fastest, so cell (i, j) is entry i × (vCount − 1) + j.
            for (int i = 0; i < XDomUParams.Count - 1; i++)
            {
                for (int j = 0; j < XDomVParams.Count - 1; j++)
                {
                    Point3d LoftBrep_1_1_pPoint = surface_1_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    Point3d LoftBrep_1_2_pPoint = surface_2_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    LoftBrep_1_1_Points.Add(LoftBrep_1_1_pPoint);
                    LoftBrep_1_2_Points.Add(LoftBrep_1_2_pPoint);
                }
            }

            List<Point3d> LoftBrep_1_PointSet = new List<Point3d>();
            // Groups 1 to 4 take w[0] through w[count − 2]. Each w value repeats the whole cell
            // list, so layer k, cell c lands at k × cellCount + c, the same index that every other
            // group uses for that box.
            for (int k = 0; k < XDomWParams.Count - 1; k++)
            {
                for (int i = 0; i < LoftBrep_1_1_Points.Count; i++)
                {
                    // Linear blend from the outer point to the inner one: w = 0 keeps the outer
                    // point, w = 0.5 gives the midpoint and w = 1 reaches the inner point.
                    Vector3d vXDomWParamsTool = (LoftBrep_1_2_Points[i] - LoftBrep_1_1_Points[i]) * XDomWParams[k];
                    Point3d addPoint = LoftBrep_1_1_Points[i] + vXDomWParamsTool;
                    LoftBrep_1_PointSet.Add(addPoint);
                }
            }

            //POINT 1 - 0
            List<Point3d> LoftBrep_2_1_Points = new List<Point3d>();
            List<Point3d> LoftBrep_2_2_Points = new List<Point3d>();
            // Corner (i, j + 1), the next corner going around the cell.
            for (int i = 0; i < XDomUParams.Count - 1; i++)
            {
                for (int j = 1; j < XDomVParams.Count; j++)
                {
                    Point3d LoftBrep_2_1_pPoint = surface_1_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    Point3d LoftBrep_2_2_pPoint = surface_2_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    LoftBrep_2_1_Points.Add(LoftBrep_2_1_pPoint);
                    LoftBrep_2_2_Points.Add(LoftBrep_2_2_pPoint);
                }
            }

            List<Point3d> LoftBrep_2_PointSet = new List<Point3d>();
            for (int k = 0; k < XDomWParams.Count - 1; k++)
            {
                for (int i = 0; i < LoftBrep_2_1_Points.Count; i++)
                {
                    Vector3d vXDomWParamsTool = (LoftBrep_2_2_Points[i] - LoftBrep_2_1_Points[i]) * XDomWParams[k];
                    Point3d addPoint = LoftBrep_2_1_Points[i] + vXDomWParamsTool;
                    LoftBrep_2_PointSet.Add(addPoint);
                }
            }

            //POINT 1 - 1
            List<Point3d> LoftBrep_3_1_Points = new List<Point3d>();
            List<Point3d> LoftBrep_3_2_Points = new List<Point3d>();
            // Corner (i + 1, j + 1), the cell's far corner.
            for (int i = 1; i < XDomUParams.Count; i++)
            {
                for (int j = 1; j < XDomVParams.Count; j++)
                {
                    Point3d LoftBrep_3_1_pPoint = surface_1_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    Point3d LoftBrep_3_2_pPoint = surface_2_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    LoftBrep_3_1_Points.Add(LoftBrep_3_1_pPoint);
                    LoftBrep_3_2_Points.Add(LoftBrep_3_2_pPoint);
                }
            }

            List<Point3d> LoftBrep_3_PointSet = new List<Point3d>();
            for (int k = 0; k < XDomWParams.Count - 1; k++)
            {
                for (int i = 0; i < LoftBrep_3_1_Points.Count; i++)
                {
                    Vector3d vXDomWParamsTool = (LoftBrep_3_2_Points[i] - LoftBrep_3_1_Points[i]) * XDomWParams[k];
                    Point3d addPoint = LoftBrep_3_1_Points[i] + vXDomWParamsTool;
                    LoftBrep_3_PointSet.Add(addPoint);
                }
            }

            //POINTS 0 - 1
            List<Point3d> LoftBrep_4_1_Points = new List<Point3d>();
            List<Point3d> LoftBrep_4_2_Points = new List<Point3d>();
            // Corner (i + 1, j), which completes the loop around the cell.
            for (int i = 1; i < XDomUParams.Count; i++)
            {
                for (int j = 0; j < XDomVParams.Count - 1; j++)
                {
                    Point3d LoftBrep_4_1_pPoint = surface_1_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    Point3d LoftBrep_4_2_pPoint = surface_2_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    LoftBrep_4_1_Points.Add(LoftBrep_4_1_pPoint);
                    LoftBrep_4_2_Points.Add(LoftBrep_4_2_pPoint);
                }
            }

            List<Point3d> LoftBrep_4_PointSet = new List<Point3d>();
            for (int k = 0; k < XDomWParams.Count - 1; k++)
            {
                for (int i = 0; i < LoftBrep_4_1_Points.Count; i++)
                {
                    Vector3d vXDomWParamsTool = (LoftBrep_4_2_Points[i] - LoftBrep_4_1_Points[i]) * XDomWParams[k];
                    Point3d addPoint = LoftBrep_4_1_Points[i] + vXDomWParamsTool;
                    LoftBrep_4_PointSet.Add(addPoint);
                }
            }

            //POINTS FOR SECOND LOFT BREP
            List<Point3d> LoftBrep_5_1_Points = new List<Point3d>();
            List<Point3d> LoftBrep_5_2_Points = new List<Point3d>();
            // Groups 5 to 8 sample the same four corners as groups 1 to 4, in the same order; only
            // the w range differs.
            for (int i = 0; i < XDomUParams.Count - 1; i++)
            {
                for (int j = 0; j < XDomVParams.Count - 1; j++)
                {
                    Point3d LoftBrep_5_1_pPoint = surface_1_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    Point3d LoftBrep_5_2_pPoint = surface_2_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    LoftBrep_5_1_Points.Add(LoftBrep_5_1_pPoint);
                    LoftBrep_5_2_Points.Add(LoftBrep_5_2_pPoint);
                }
            }

            List<Point3d> LoftBrep_5_PointSet = new List<Point3d>();
            // Starting at w[1] pairs each layer's upper value with the lower value that groups 1
            // to 4 use at the same index, so layer k spans w[k] to w[k + 1].
            for (int k = 1; k < XDomWParams.Count; k++)
            {
                for (int i = 0; i < LoftBrep_5_1_Points.Count; i++)
                {
                    Vector3d vXDomWParamsTool = (LoftBrep_5_2_Points[i] - LoftBrep_5_1_Points[i]) * XDomWParams[k];
                    Point3d addPoint = LoftBrep_5_1_Points[i] + vXDomWParamsTool;
                    LoftBrep_5_PointSet.Add(addPoint);
                }
            }

            //POINT 1 - 0
            List<Point3d> LoftBrep_6_1_Points = new List<Point3d>();
            List<Point3d> LoftBrep_6_2_Points = new List<Point3d>();
            for (int i = 0; i < XDomUParams.Count - 1; i++)
            {
                for (int j = 1; j < XDomVParams.Count; j++)
                {
                    Point3d LoftBrep_6_1_pPoint = surface_1_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    Point3d LoftBrep_6_2_pPoint = surface_2_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    LoftBrep_6_1_Points.Add(LoftBrep_6_1_pPoint);
                    LoftBrep_6_2_Points.Add(LoftBrep_6_2_pPoint);
                }
            }

            List<Point3d> LoftBrep_6_PointSet = new List<Point3d>();
            for (int k = 1; k < XDomWParams.Count; k++)
            {
                for (int i = 0; i < LoftBrep_6_1_Points.Count; i++)
                {
                    Vector3d vXDomWParamsTool = (LoftBrep_6_2_Points[i] - LoftBrep_6_1_Points[i]) * XDomWParams[k];
                    Point3d addPoint = LoftBrep_6_1_Points[i] + vXDomWParamsTool;
                    LoftBrep_6_PointSet.Add(addPoint);
                }
            }

            //POINT 1 - 1
            List<Point3d> LoftBrep_7_1_Points = new List<Point3d>();
            List<Point3d> LoftBrep_7_2_Points = new List<Point3d>();
            for (int i = 1; i < XDomUParams.Count; i++)
            {
                for (int j = 1; j < XDomVParams.Count; j++)
                {
                    Point3d LoftBrep_7_1_pPoint = surface_1_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    Point3d LoftBrep_7_2_pPoint = surface_2_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    LoftBrep_7_1_Points.Add(LoftBrep_7_1_pPoint);
                    LoftBrep_7_2_Points.Add(LoftBrep_7_2_pPoint);
                }
            }

            List<Point3d> LoftBrep_7_PointSet = new List<Point3d>();
            for (int k = 1; k < XDomWParams.Count; k++)
            {
                for (int i = 0; i < LoftBrep_7_1_Points.Count; i++)
                {
                    Vector3d vXDomWParamsTool = (LoftBrep_7_2_Points[i] - LoftBrep_7_1_Points[i]) * XDomWParams[k];
                    Point3d addPoint = LoftBrep_7_1_Points[i] + vXDomWParamsTool;
                    LoftBrep_7_PointSet.Add(addPoint);
                }
            }

            //POINTS 0 - 1
            List<Point3d> LoftBrep_8_1_Points = new List<Point3d>();
            List<Point3d> LoftBrep_8_2_Points = new List<Point3d>();
            for (int i = 1; i < XDomUParams.Count; i++)
            {
                for (int j = 0; j < XDomVParams.Count - 1; j++)
                {
                    Point3d LoftBrep_8_1_pPoint = surface_1_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    Point3d LoftBrep_8_2_pPoint = surface_2_nurbs.PointAt(XDomUParams[i], XDomVParams[j]);
                    LoftBrep_8_1_Points.Add(LoftBrep_8_1_pPoint);
                    LoftBrep_8_2_Points.Add(LoftBrep_8_2_pPoint);
                }
            }

            List<Point3d> LoftBrep_8_PointSet = new List<Point3d>();
            for (int k = 1; k < XDomWParams.Count; k++)
            {
                for (int i = 0; i < LoftBrep_8_1_Points.Count; i++)
                {
                    Vector3d vXDomWParamsTool = (LoftBrep_8_2_Points[i] - LoftBrep_8_1_Points[i]) * XDomWParams[k];
                    Point3d addPoint = LoftBrep_8_1_Points[i] + vXDomWParamsTool;
                    LoftBrep_8_PointSet.Add(addPoint);
                }
            }

            // Equals the length of every PointSet list, (u spans) × (v spans) × (w layers); the
            // defaults give 30 × 6 × 2 = 360.
            int countOfBoxes = ((XDomUParams.Count - 1) * (XDomVParams.Count - 1)) * (XDomWParams.Count - 1);

            //CREATE BOXES
            List<SquishyXMorphs.GH_TwistedBox> Boxes = new List<SquishyXMorphs.GH_TwistedBox>();
            // Box i takes entry i of each of the eight lists, which all share the layer, then u,
            // then v ordering.
            for (int i = 0; i < countOfBoxes; i++)
            {
                //SET VERTICES
                List<Point3d> pointSet = new List<Point3d>();
                // The first four vertices form the upper-w face in the corner order (i, j), (i, j
                // + 1), (i + 1, j + 1), (i + 1, j).
                pointSet.Add(LoftBrep_5_PointSet[i]);
                pointSet.Add(LoftBrep_6_PointSet[i]);
                pointSet.Add(LoftBrep_7_PointSet[i]);
                pointSet.Add(LoftBrep_8_PointSet[i]);

                // The last four form the lower-w face in the same corner order, so vertex n and
                // vertex n + 4 are the same grid corner on the two w faces.
                pointSet.Add(LoftBrep_1_PointSet[i]);
                pointSet.Add(LoftBrep_2_PointSet[i]);
                pointSet.Add(LoftBrep_3_PointSet[i]);
                pointSet.Add(LoftBrep_4_PointSet[i]);

                //SET BOXES
                SquishyXMorphs.GH_TwistedBox TestBox = new SquishyXMorphs.GH_TwistedBox(pointSet);
                // Boxes are added in index order, so the output runs through layers, then u spans,
                // then v spans.
                Boxes.Add(TestBox);
            }

            //OUTPUT DATA
            DA.SetDataList(0, Boxes);
        }

        /// <summary>
        /// Returns the icon from the assembly's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return Resources.PfTBoxTubeIcon; } }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while definitions that already use
        /// it still load.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        /// <summary>
        /// Grasshopper matches saved instances to this component by this GUID, so changing it would
        /// leave those instances unmatched.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("427a0ac1-13f6-4d94-b3fc-14aa540484a9"); } }
    }
}
