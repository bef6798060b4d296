/*
 * Builds twisted boxes by lofting between consecutive section curves. Each neighbouring pair of
 * sections yields one box: its first four corners come from the earlier section and its last four
 * from the later one. SolveInstance reduces every section to exactly four corner points, and the
 * section's shape decides how. Polylines give their control points, curves with two to four
 * segments give segment endpoints, and anything else is rebuilt as a four-point degree-1 curve.
 * With Closed set, the first section is appended again so the last box joins back to the start.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// The component is hidden from the toolbar (see Exposure) but keeps a fixed GUID, so saved
    /// definitions that use it can still find it.
    /// </summary>
    public class TwistedBoxLoft_OBSOLETE : GH_Component
    {
        public TwistedBoxLoft_OBSOLETE()
            : base("Twisted Box Loft", "TBoxLoft", "Create twisted boxes between section curves or surfaces", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access delivers the whole set of sections in one solve, so pairing sections
            // into boxes happens here rather than through Grasshopper's data matching.
            pManager.AddCurveParameter("Sections", "S", "Section curves or surfaces to make twisted boxes between" + Environment.NewLine + Environment.NewLine + "Sections should preferably be quadrilateral polygons (4 sided polylines with 4 corners). If sections are not quadrilateral polygons they will be converted. Sections do not need to be planar or closed. Triangles are acceptable.", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Closed", "C", "Closed loft, if true the last section curve will loft back to the first section curve", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            var param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Box", "TB", "Resulting lofted twisted boxes", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> input = new List<Curve>();
            DA.GetDataList(0, input);
            bool closed = false;
            DA.GetData(1, ref closed);
            List<GH_TwistedBox> loft = new List<GH_TwistedBox>();
            // A single section has no neighbour and only raises a warning. An empty list goes to
            // the else branch, where the loop never runs and an empty list is output.
            if (input.Count == 1)
            { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot loft with one section"); }
            else
            {
                // Appending the first section makes the loop's last pair (last, first). For
                // example, three sections give boxes 0–1, 1–2 and 2–0.
                if (closed == true)
                { input.Add(input[0]); }

                // N sections give N − 1 boxes (N when closed), one per adjacent pair.
                for (int j = 0; j < input.Count - 1; j++)
                {
                    // pts collects the corners of the later section, input[j + 1], and start
                    // collects those of the earlier section, input[j].
                    List<Point3d> pts = new List<Point3d>();
                    List<Point3d> start = new List<Point3d>();
                    // Each pass adds one corner to both lists, so after four passes each list
                    // holds exactly four points in section order.
                    for (int i = 0; i < 4; i++)
                    {
                        // A polyline with four control points is an open quad, and one with five
                        // is a closed quad whose fifth point repeats the first. Either way, the
                        // first four control points are the corners. A closed triangle also lands
                        // here, because its four points are a, b, c, a.
                        if (input[j + 1].IsPolyline() == true && (input[j + 1].ToNurbsCurve().Points.Count == 5 || input[j + 1].ToNurbsCurve().Points.Count == 4))
                        { pts.Add(input[j + 1].ToNurbsCurve().Points[i].Location); }
                        else if (input[j + 1].IsPolyline() == true && input[j + 1].IsClosed == false && input[j + 1].ToNurbsCurve().Points.Count == 3)
                        {
                            if (i < 3)
                            { pts.Add(input[j + 1].ToNurbsCurve().Points[i].Location); }
                            else
                            { pts.Add(input[j + 1].ToNurbsCurve().Points[0].Location); }
                        }
                        else
                        {
                            // Sections that are not caught above fall through to segment
                            // splitting, and the number of segments decides how the corners are
                            // taken.
                            Curve[] dups = input[j + 1].DuplicateSegments();
                            if (dups.Length == 2)
                            {
                                // Two segments give three distinct points. The corners are segment
                                // 0 start, segment 1 start, segment 1 end, then segment 0 start
                                // again.
                                if (i < 2)
                                { pts.Add(dups[i].PointAtStart); }
                                else if (i == 2)
                                { pts.Add(dups[1].PointAtEnd); }
                                else
                                { pts.Add(dups[0].PointAtStart); }
                            }
                            else if (dups.Length == 3)
                            {
                                // An open three-segment curve has four distinct vertices, so the
                                // last corner is the end of the third segment.
                                if (input[j + 1].IsClosed == false)
                                {
                                    if (i < 3)
                                    { pts.Add(dups[i].PointAtStart); }
                                    else
                                    { pts.Add(dups[2].PointAtEnd); }
                                }
                                else
                                {
                                    // A closed three-segment curve ends where it began, so the
                                    // fourth corner repeats the first segment's start.
                                    if (i < 3)
                                    { pts.Add(dups[i].PointAtStart); }
                                    else
                                    { pts.Add(dups[0].PointAtStart); }
                                }
                            }
                            else if (dups.Length == 4 && input[j + 1].IsClosed == true)
                            { pts.Add(dups[i].PointAtStart); }
                            else
                            {
                                // Every other shape, including a single arc, an open four-segment
                                // curve or a curve with five or more segments, is rebuilt as a
                                // degree-1 curve with four control points, and those points become
                                // the corners.
                                Curve rebuild = input[j + 1].Rebuild(4, 1, false);
                                pts.Add(rebuild.ToNurbsCurve().Points[i].Location);
                            }
                        }

                        // The same corner extraction is repeated for the earlier section,
                        // input[j].
                        if (input[j].IsPolyline() == true && (input[j].ToNurbsCurve().Points.Count == 5 || input[j].ToNurbsCurve().Points.Count == 4))
                        { start.Add(input[j].ToNurbsCurve().Points[i].Location); }
                        else if (input[j].IsPolyline() == true && input[j].IsClosed == false && input[j].ToNurbsCurve().Points.Count == 3)
                        {
                            if (i < 3)
                            { start.Add(input[j].ToNurbsCurve().Points[i].Location); }
                            else
                            { start.Add(input[j].ToNurbsCurve().Points[0].Location); }
                        }
                        else
                        {
                            Curve[] dups = input[j].DuplicateSegments();
                            if (dups.Length == 2)
                            {
                                if (i < 2)
                                { start.Add(dups[i].PointAtStart); }
                                else if (i == 2)
                                { start.Add(dups[1].PointAtEnd); }
                                else
                                { start.Add(dups[0].PointAtStart); }
                            }
                            else if (dups.Length == 3)
                            {
                                if (input[j].IsClosed == false)
                                {
                                    if (i < 3)
                                    { start.Add(dups[i].PointAtStart); }
                                    else
                                    { start.Add(dups[2].PointAtEnd); }
                                }
                                else
                                {
                                    if (i < 3)
                                    { start.Add(dups[i].PointAtStart); }
                                    else
                                    { start.Add(dups[0].PointAtStart); }
                                }
                            }
                            else if (dups.Length == 4 && input[j].IsClosed == true)
                            { start.Add(dups[i].PointAtStart); }
                            else
                            {
                                Curve rebuild = input[j].Rebuild(4, 1, false);
                                start.Add(rebuild.ToNurbsCurve().Points[i].Location);
                            }
                        }
                    }
                    // Corner order matters here. Indices 0–3 are the earlier section's corners and
                    // 4–7 the later section's, so corner k and corner k + 4 sit at the same
                    // position on adjacent sections.
                    List<Point3d> pt_array = new List<Point3d>();
                    pt_array.AddRange(start);
                    pt_array.AddRange(pts);
                    GH_TwistedBox sweep = new GH_TwistedBox(pt_array);
                    loft.Add(sweep);
                }
                DA.SetDataList(0, loft);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfLofTBoxIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden keeps the component off the ribbon while it stays loadable.
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            // The fixed GUID ties saved documents to this component, so changing it would leave
            // existing instances unresolved.
            get { return new Guid("9b4a1cb1-b5f6-4de6-916d-44b91edc1d33"); }
        }
    }
}
