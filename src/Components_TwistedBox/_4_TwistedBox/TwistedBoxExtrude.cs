/*
 * Builds a chain of connected twisted boxes by sweeping a profile along a direction. First, the
 * profile is reduced to exactly four corner points. Next, four rails are made from those points,
 * depending on whether the direction is a vector, a curve or a point. Finally, each consecutive
 * pair of t values cuts one box out of the rails. Neighbouring boxes share the four corners at
 * their common t, so n parameters give n - 1 touching boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Braravel.Properties;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxExtrude : GH_Component
    {
        public TwistedBoxExtrude() : base("Twisted Box Extrude", "TBoxExtr", "Create connected twisted boxes from a profile curve or surface along a vector, curve, or to a point from domain dividing parameters.", "Braravel", "Twisted Box") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile curve or surface to extrude as twisted boxes" +
                Environment.NewLine + Environment.NewLine + "Profile should preferably be a quadrilateral polygon " +
                "(4 sided polyline with 4 corners). If profile is not a quadrilateral polygon it will be converted. " 
                + "Profile does not need to be planar or closed. Triangles are acceptable.", GH_ParamAccess.item);
            pManager.AddGenericParameter("Direction", "D", "Extrusion direction vector, curve, or point" +
                Environment.NewLine + Environment.NewLine +
                "Input a vector to exrude along a vector" + Environment.NewLine +
                "Input a curve to exrude along a curve" + Environment.NewLine +
                "Input a point to extrude to a point", GH_ParamAccess.item);
            // The default eleven evenly spaced values give ten boxes of equal rail share.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along the extrusion {t} domain " + 
                "(0.0 = Extrusion start, 1.0 = Extrusion end)" +
                Environment.NewLine + Environment.NewLine + 
                "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", 
                GH_ParamAccess.list, new List<double> { 0.000, .100, .200, .300, .400, .500, .600, .700, .800, .900, 1.000 });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input direction curves curvature if a curve is used for the extrusion direction",
                GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox parameter_TwistedBox = new Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Twisted Boxes", "TB", "Resulting extruded twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve profile = null;
            GH_Curve gh_CurveInput = null;
            // Stops with no output when the profile is missing or invalid.
            if (!DA.GetData(0, ref gh_CurveInput)) { return; }
            if (!gh_CurveInput.IsValid) { return; }
            gh_CurveInput.CastTo<Curve>(out profile);
            DA.GetData(0, ref profile);
            IGH_Goo direction = null;
            DA.GetData(1, ref direction);
            List<double> parameterTs = new List<double>();
            DA.GetDataList(2, parameterTs);
            bool weighted = false;
            DA.GetData(3, ref weighted);
            List<Point3d> profilePoints = new List<Point3d>();
            // Each pass adds one corner, so profilePoints ends with four points. The branch taken
            // depends only on the profile, so it is the same in all four passes.
            for (int i = 0; i < 4; i++)
            {
                // A polyline with 4 control points (an open quad) or 5 (a closed quad whose last
                // point repeats the first) gives its first four points directly. A closed triangle
                // also has 4 points, so its fourth corner repeats the first and the boxes
                // degenerate on that edge.
                if (profile.IsPolyline() && (profile.ToNurbsCurve().Points.Count == 5 || profile.ToNurbsCurve().Points.Count == 4))
                {
                    profilePoints.Add(profile.ToNurbsCurve().Points[i].Location);
                }
                else if (profile.IsPolyline() && !profile.IsClosed && profile.ToNurbsCurve().Points.Count == 3)
                {
                    // An open three-point polyline reuses its first point as the fourth corner.
                    if (i < 3) { profilePoints.Add(profile.ToNurbsCurve().Points[i].Location); }
                    else { profilePoints.Add(profile.ToNurbsCurve().Points[0].Location); }

                } else
                {
                    // Other curves are split into segments. Two segments give both starts, the end
                    // of the second segment and the first start again.
                    Curve[] profileSegments = profile.DuplicateSegments();
                    if (profileSegments.Length == 2)
                    {
                        if (i < 2) { profilePoints.Add(profileSegments[i].PointAtStart); }
                        else if (i == 2) { profilePoints.Add(profileSegments[1].PointAtEnd); }
                        else { profilePoints.Add(profileSegments[0].PointAtStart); }
                    }
                    else if (profileSegments.Length == 3)
                    {
                        // Three open segments give the three starts plus the end of the last
                        // segment. Three closed segments repeat the first start as the fourth
                        // corner.
                        if (!profile.IsClosed)
                        {
                            if (i < 3) { profilePoints.Add(profileSegments[i].PointAtStart); }
                            else { profilePoints.Add(profileSegments[2].PointAtEnd); }
                        }
                        else
                        {
                            if (i < 3) { profilePoints.Add(profileSegments[i].PointAtStart); }
                            else { profilePoints.Add(profileSegments[0].PointAtStart); }
                        }
                    }
                    else if (profileSegments.Length == 4 && profile.IsClosed)
                    {
                        // Exactly four closed segments give one corner per segment start.
                        profilePoints.Add(profileSegments[i].PointAtStart);
                    }
                    else
                    {
                        // Anything else is rebuilt as a degree 1 curve with four control points,
                        // and those control points become the corners.
                        Curve rebuildProfile = profile.Rebuild(4, 1, false);
                        profilePoints.Add(rebuildProfile.ToNurbsCurve().Points[i].Location);
                    }
                }
            }
            List<NurbsCurve> rails = new List<NurbsCurve>();
            GH_Vector gh_Vector = direction as GH_Vector;
            Curve curve = null;
            // The direction is tested as a vector, then a curve, then a point, and the first match
            // wins. The curve conversion is attempted on every input, but it is used only when the
            // input is not a vector.
            GH_Convert.ToCurve(direction, ref curve, GH_Conversion.Both);
            GH_Point gH_Point = direction as GH_Point;
            if (gh_Vector is object)
            {
                Vector3d vector = default;
                gh_Vector.CastTo(out vector);
                if (weighted)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameters {t} cannot be weighted unless the extrusion direction is a curve");
                }
                for (int i = 0; i < 4; i++)
                {
                    // A Line built from a point and a vector spans from the profile corner along
                    // that vector. The result is four parallel rails of equal length.
                    Line line = new Line(profilePoints[i], vector);
                    rails.Add(line.ToNurbsCurve());
                }
            }
            else if (curve is object)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Each rail is a copy of the direction curve moved so its start sits on one
                    // profile corner. For example, if the curve starts at (0,0,0) and the corner
                    // is at (2,0,0), the copy moves by (2,0,0).
                    Vector3d vec = new Vector3d(profilePoints[i] - curve.PointAtStart);
                    Curve curveCopy = curve.DuplicateCurve();
                    curveCopy.Transform(Transform.Translation(vec));
                    rails.Add(curveCopy.ToNurbsCurve());
                }
            }
            else if (gH_Point is object)
            {
                Point3d point = default;
                gH_Point.CastTo(out point);
                if (weighted)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameters {t} cannot be weighted unless the extrusion direction is a curve");
                }
                for (int i = 0; i < 4; i++)
                {
                    // All four rails end at the same point, so the boxes taper toward it and the
                    // last box closes onto that point.
                    Line line = new Line(profilePoints[i], point);
                    rails.Add(line.ToNurbsCurve());
                }
            }
            else
            {
                // Any other input ends the solve with an error and no output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Extrusion direction must be a vector, curve, or point.");
                return;
            }
            List<GH_TwistedBox> twistedBoxes = new List<GH_TwistedBox>();
            // A single value becomes the end of a box that starts at 0. For example, t = 0.5
            // yields one box covering the first half of the rails. An empty list gives no boxes.
            if (parameterTs.Count == 1) { parameterTs.Insert(0, 0.0); }
            // All rails are reparameterised to 0..1, so weighted {t} values read as fractions of
            // each rail's parameter domain.
            Interval interval = new Interval(0.0, 1.0);
            rails[0].Domain = interval;
            rails[1].Domain = interval;
            rails[2].Domain = interval;
            rails[3].Domain = interval;
            // Box i spans t[i] to t[i + 1]. Rails 3, 2, 0 and 1 feed corners 0/3, 1/2, 4/7 and
            // 5/6, with the first of each pair at t[i]. So a box's corners 2, 3, 6 and 7 equal the
            // next box's corners 1, 0, 5 and 4, which is what connects the chain.
            for (int i = 0; i < parameterTs.Count - 1; i++)
            {
                // Unweighted mode samples by arc length rather than by parameter, so the spacing of
                // boxes follows the real length of a curved rail.
                if (!weighted)
                {
                    GH_TwistedBox twistedBox = new GH_TwistedBox();
                    twistedBox.Corner(0, rails[3].PointAtNormalizedLength(parameterTs[i]));
                    twistedBox.Corner(1, rails[2].PointAtNormalizedLength(parameterTs[i]));
                    twistedBox.Corner(2, rails[2].PointAtNormalizedLength(parameterTs[i + 1]));
                    twistedBox.Corner(3, rails[3].PointAtNormalizedLength(parameterTs[i + 1]));
                    twistedBox.Corner(4, rails[0].PointAtNormalizedLength(parameterTs[i]));
                    twistedBox.Corner(5, rails[1].PointAtNormalizedLength(parameterTs[i]));
                    twistedBox.Corner(6, rails[1].PointAtNormalizedLength(parameterTs[i + 1]));
                    twistedBox.Corner(7, rails[0].PointAtNormalizedLength(parameterTs[i + 1]));
                    twistedBoxes.Add(twistedBox);
                }
                else
                {
                    GH_TwistedBox twistedBox = new GH_TwistedBox();
                    // PointAt follows each rail's own parameterisation instead of its length. For
                    // vector or point directions, whose rails are straight lines, weighted and
                    // unweighted results coincide.
                    twistedBox.Corner(0, rails[3].PointAt(parameterTs[i]));
                    twistedBox.Corner(1, rails[2].PointAt(parameterTs[i]));
                    twistedBox.Corner(2, rails[2].PointAt(parameterTs[i + 1]));
                    twistedBox.Corner(3, rails[3].PointAt(parameterTs[i + 1]));
                    twistedBox.Corner(4, rails[0].PointAt(parameterTs[i]));
                    twistedBox.Corner(5, rails[1].PointAt(parameterTs[i]));
                    twistedBox.Corner(6, rails[1].PointAt(parameterTs[i + 1]));
                    twistedBox.Corner(7, rails[0].PointAt(parameterTs[i + 1]));
                    twistedBoxes.Add(twistedBox);
                }
            }
            DA.SetDataList(0, twistedBoxes);
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfExtTBoxIcon; }
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        public override Guid ComponentGuid
        {
            get { return new Guid("a7c9b38d-ab8b-45a5-8c94-863dd6289384"); }
        }
    }
}
