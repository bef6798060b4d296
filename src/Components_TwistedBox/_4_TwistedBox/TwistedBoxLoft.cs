/*
 * Lofts twisted boxes between consecutive section curves, making one box per neighbouring pair.
 * Each section is reduced to four corner points by the same rules TwistedBoxExtrude applies to its
 * profile. The four points of section i and section i + 1 are then combined into an eight-corner
 * twisted box. With the closed option, the first section is appended again so the last pair wraps
 * back to the start.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxLoft : GH_Component
    {
        public TwistedBoxLoft() : base("Twisted Box Loft", "TBoxLoft", "Create twisted boxes between section curves or surfaces", "Braravel", "Twisted Box") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Sections", "S", "Section curves or surfaces to make twisted boxes between" +
                Environment.NewLine + Environment.NewLine + 
                "Sections should preferably be quadrilateral polygons " +
                "(4 sided polylines with 4 corners). If sections are not quadrilateral polygons they will be converted. " + 
                "Sections do not need to be planar or closed. Triangles are acceptable.", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Closed", "C", "Closed loft, if true the last section curve will loft back to the first section curve as a twisted box",
                GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox parameter_TwistedBox = new Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Twisted Box", "TB", "Resulting lofted twisted boxes", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> sections = new List<Curve>();
            DA.GetDataList(0, sections);
            bool closedLoft = false;
            DA.GetData(1, ref closedLoft);
            List<GH_TwistedBox> lofted = new List<GH_TwistedBox>();
            // A single section can form no pair, so only an error is reported and no output is
            // set.
            if (sections.Count == 1) {AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot loft with one section"); }
            else
            {
                // Closing appends the first section again: three sections give two boxes when open
                // and three when closed. The appended entry is the same curve object, so the last
                // box ends exactly on the first box's starting corners.
                if (closedLoft == true) { sections.Add(sections[0]); }
                // The loop walks neighbouring pairs, so n list entries give n - 1 boxes.
                for (int i = 0; i < sections.Count - 1; i++)
                {
                    List<Point3d> pointsA = new List<Point3d>();
                    List<Point3d> pointsB = new List<Point3d>();
                    // Each pass adds one corner from each section: pointsA from the next section
                    // and pointsB from the current one. The branch chosen for a section stays the
                    // same across all four passes.
                    for (int j = 0; j < 4; j++)
                    {
                        // Four control points (an open quad) or five (a closed quad) give the
                        // corners directly. A closed triangle also has four points, so its first
                        // corner repeats.
                        if (sections[i + 1].IsPolyline() && (sections[i + 1].ToNurbsCurve().Points.Count == 5 ||
                            sections[i + 1].ToNurbsCurve().Points.Count == 4))
                        {
                            pointsA.Add(sections[i + 1].ToNurbsCurve().Points[j].Location);
                        }
                        else if (sections[i + 1].IsPolyline() && !sections[i + 1].IsClosed && 
                            sections[i + 1].ToNurbsCurve().Points.Count == 3)
                        {
                            // An open three-point polyline reuses its first point as the fourth
                            // corner.
                            if (j < 3) { pointsA.Add(sections[i + 1].ToNurbsCurve().Points[j].Location); }
                            else { pointsA.Add(sections[i + 1].ToNurbsCurve().Points[0].Location); }
                        }
                        else
                        {
                            // Two segments give both starts, the second segment's end and the
                            // first start again. Three segments give three starts plus the last
                            // end when open, or the first start when closed. Four closed segments
                            // give their starts, and anything else is rebuilt into four control
                            // points.
                            Curve[] profileSegments = sections[i+1].DuplicateSegments();
                            if (profileSegments.Length == 2)
                            {
                                if (j < 2) { pointsA.Add(profileSegments[j].PointAtStart); }
                                else if (j == 2) { pointsA.Add(profileSegments[1].PointAtEnd); }
                                else { pointsA.Add(profileSegments[0].PointAtStart); }
                            }
                            else if (profileSegments.Length == 3)
                            {
                                if (!sections[i + 1].IsClosed)
                                {
                                    if (j < 3) { pointsA.Add(profileSegments[j].PointAtStart); }
                                    else { pointsA.Add(profileSegments[2].PointAtEnd); }
                                }
                                else
                                {
                                    if (j < 3) { pointsA.Add(profileSegments[j].PointAtStart); }
                                    else { pointsA.Add(profileSegments[0].PointAtStart); }
                                }
                            }
                            else if (profileSegments.Length == 4 && sections[i+1].IsClosed)
                            {
                                pointsA.Add(profileSegments[j].PointAtStart);
                            }
                            else
                            {
                                Curve rebuildProfile = sections[i + 1].Rebuild(4, 1, false);
                                pointsA.Add(rebuildProfile.ToNurbsCurve().Points[j].Location);
                            }
                        }
                        // The current section goes through the same reduction to fill pointsB.
                        if (sections[i].IsPolyline() && (sections[i].ToNurbsCurve().Points.Count == 5 || sections[i].ToNurbsCurve().Points.Count == 4))
                        {
                            pointsB.Add(sections[i].ToNurbsCurve().Points[j].Location);
                        }
                        else if (sections[i].IsPolyline() && !sections[i].IsClosed && sections[i].ToNurbsCurve().Points.Count == 3)
                        {
                            if (j < 3) { pointsB.Add(sections[i].ToNurbsCurve().Points[j].Location); }
                            else { pointsB.Add(sections[i].ToNurbsCurve().Points[0].Location); }
                        }
                        else
                        {
                            Curve[] profileSegments = sections[i].DuplicateSegments();
                            if (profileSegments.Length == 2)
                            {
                                if (j < 2) { pointsB.Add(profileSegments[j].PointAtStart); }
                                else if (j == 2) { pointsB.Add(profileSegments[1].PointAtEnd); }
                                else { pointsB.Add(profileSegments[0].PointAtStart); }
                            }
                            else if (profileSegments.Length == 3)
                            {
                                if (!sections[i].IsClosed)
                                {
                                    if (j < 3) { pointsB.Add(profileSegments[j].PointAtStart); }
                                    else { pointsB.Add(profileSegments[2].PointAtEnd); }
                                }
                                else
                                {
                                    if (j < 3) { pointsB.Add(profileSegments[j].PointAtStart); }
                                    else { pointsB.Add(profileSegments[0].PointAtStart); }
                                }
                            }
                            else if (profileSegments.Length == 4 && sections[i].IsClosed)
                            {
                                pointsB.Add(profileSegments[j].PointAtStart);
                            }
                            else
                            {
                                Curve rebuildProfile = sections[i].Rebuild(4, 1, false);
                                pointsB.Add(rebuildProfile.ToNurbsCurve().Points[j].Location);
                            }
                        }
                    }
                    // points holds the current section's corners at indices 0 to 3 and the next
                    // section's corners at 4 to 7.
                    List<Point3d> points = new List<Point3d>();
                    points.AddRange(pointsB);
                    points.AddRange(pointsA);
                    List<Point3d> orderedPoints = new List<Point3d>();
                    // Box corners 0, 1, 4 and 5 come from the current section's corners 3, 2, 0
                    // and 1. Box corners 2, 3, 6 and 7 come from the next section's corners 2, 3,
                    // 1 and 0. This matches the extrude layout with sections in place of t values,
                    // so each box's corners 2, 3, 6 and 7 equal the next box's corners 1, 0, 5 and
                    // 4.
                    orderedPoints.Add(points[3]);
                    orderedPoints.Add(points[2]);
                    orderedPoints.Add(points[6]);
                    orderedPoints.Add(points[7]);
                    orderedPoints.Add(points[0]);
                    orderedPoints.Add(points[1]);
                    orderedPoints.Add(points[5]);
                    orderedPoints.Add(points[4]);
                    GH_TwistedBox twistedBox = new GH_TwistedBox(orderedPoints);
                    lofted.Add(twistedBox);
                }
                DA.SetDataList(0, lofted);
            }
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfLofTBoxIcon; }
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        public override Guid ComponentGuid
        {
            get { return new Guid("d6d4751b-d809-4c2a-8d4b-cd4e200e6f41"); }
        }
    }
}
