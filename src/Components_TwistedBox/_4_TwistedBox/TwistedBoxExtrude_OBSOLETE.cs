/*
 * Extrudes a four-corner profile into a chain of twisted boxes along a vector, along a curve, or
 * toward a point. SolveInstance first reduces the profile to exactly four corner points. It then
 * builds one rail curve per corner from the direction input and sets each rail's domain to 0..1.
 * Sampling all four rails at each pair of consecutive t values gives the eight corners of one box,
 * so n parameters give n-1 boxes.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino.Geometry;
using SquishyXMorphs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Represents the OBSOLETE TwistedBoxExtrude component
    /// </summary>
    public class TwistedBoxExtrude_OBSOLETE : GH_Component
    {
        public TwistedBoxExtrude_OBSOLETE()
            : base(
                "Twisted Box Extrude",
                "TBoxExtr",
                "Create connected twisted boxes from a profile curve or surface along a vector, curve, or to a point from domain dividing parameters.",
                "Braravel",
                "Twisted Box"
                )
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The profile is read as a curve; the corner logic in SolveInstance turns any curve
            // into four points.
            pManager.AddCurveParameter("Profile", "P", "Profile curve or surface to extrude as twisted boxes" + Environment.NewLine + Environment.NewLine + "Profile should preferably be a quadrilateral polygon (4 sided polyline with 4 corners). If profile is not a quadrilateral polygon it will be converted. Profile does not need to be planar or closed. Triangles are acceptable.", GH_ParamAccess.item);
            // Generic access lets one input carry a vector, curve or point; SolveInstance picks
            // the case by testing the value's type.
            pManager.AddGenericParameter("Direction", "D", "Extrusion direction vector, curve, or point" + Environment.NewLine + Environment.NewLine + "Input a vector to exrude along a vector" + Environment.NewLine + "Input a curve to exrude along a curve" + Environment.NewLine + "Input a point to extrude to a point", GH_ParamAccess.item);
            // The 11 default values split the extrusion into 10 boxes.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along the extrusion {t} domain (0.0 = Extrusion start, 1.0 = Extrusion end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0 });
            pManager.AddBooleanParameter("Normalized", "N", "If True, the parameters {t} input is used as normalized lengths (0.5 = Extrusion middle)." + Environment.NewLine + "If False, the parameters {t} input is used as extrusion parameters. (0.5 = Domain middle).", GH_ParamAccess.item, true);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox tbox_param1 = new Parameter_TwistedBox();
            pManager.AddParameter(tbox_param1, "Twisted Boxes", "TB", "Resulting extruded twisted boxes", GH_ParamAccess.list);

        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //LETS GET THE INPUT DATA FROM GRASSHOPPER FIRST
            //Get the input data from Grasshopper first

            GH_Curve gh_crv = null;
            // A missing or invalid profile ends the method before any output is set.
            if (!DA.GetData(0, ref gh_crv)) { return; }
            if (!gh_crv.IsValid) { return; }
            Curve profile = null;
            gh_crv.CastTo(out profile);
            DA.GetData(0, ref profile);

            IGH_Goo gh_dir = null;
            // The direction value is kept untyped and only interpreted after the corners are
            // known.
            DA.GetData(1, ref gh_dir);

            List<double> tList_input = new List<double>();
            DA.GetDataList(2, tList_input);
            bool normalizedlength = false;
            DA.GetData(3, ref normalizedlength);

            List<Point3d> cornersPts = new List<Point3d>();
            // Adds one corner per pass, so cornersPts always ends with four points; each pass
            // re-tests the profile and takes the same branch.
            for (int i = 0; i < 4; i++)
            {
                // A polyline with 5 control points is a closed quadrilateral whose last point
                // repeats the first, and one with 4 is an open quadrilateral; either way, control
                // points 0-3 are the corners.
                if (profile.IsPolyline() && (profile.ToNurbsCurve().Points.Count == 5 || profile.ToNurbsCurve().Points.Count == 4))
                {
                    cornersPts.Add(profile.ToNurbsCurve().Points[i].Location);
                }
                else if (profile.IsPolyline() && !profile.IsClosed && profile.ToNurbsCurve().Points.Count == 3)
                {
                    // An open three-point polyline supplies corners 0-2, and corner 3 repeats
                    // point 0, so one side of every box collapses.
                    if (i < 3)
                    {
                        cornersPts.Add(profile.ToNurbsCurve().Points[i].Location);
                    }
                    else
                    {
                        cornersPts.Add(profile.ToNurbsCurve().Points[0].Location);
                    }
                }
                else
                {
                    // Profiles not matched above get their corners from segment endpoints, chosen
                    // by segment count and whether the profile is closed.
                    Curve[] segments = profile.DuplicateSegments();
                    // Two segments give seg0 start, seg1 start, seg1 end, and then seg0 start
                    // again as corner 3.
                    if (segments.Length == 2)
                    {
                        //segments.Length == 2 and profile is nonclosed polyline
                        if (i < 2)
                        {
                            cornersPts.Add(segments[i].PointAtStart);
                        }
                        else if (i == 2)
                        {
                            cornersPts.Add(segments[1].PointAtEnd);
                        }
                        else
                        {
                            cornersPts.Add(segments[0].PointAtStart);
                        }
                    }
                    else if (segments.Length == 3)
                    {
                        // Corners 0-2 are the three segment starts. An open profile uses the end
                        // of segment 2 as corner 3, while a closed one repeats segment 0's start,
                        // where it closes.
                        if (!profile.IsClosed)
                        {
                            //segments.Length == 3 and profile is nonclosed and nonpolyline
                            if (i < 3)
                            {
                                cornersPts.Add(segments[i].PointAtStart);
                            }
                            else
                            {
                                cornersPts.Add(segments[2].PointAtEnd);
                            }
                        }
                        else
                        {
                            //segments.Length == 3 and profile is closed
                            if (i < 3)
                            {
                                cornersPts.Add(segments[i].PointAtStart);
                            }
                            else
                            {
                                cornersPts.Add(segments[0].PointAtStart);
                            }
                        }
                    }
                    else if (segments.Length == 4 && profile.IsClosed)
                    {
                        //segments.Length == 4 and profile is closed
                        cornersPts.Add(segments[i].PointAtStart);
                    }
                    else
                    {
                        // Any other profile, such as one with one segment, an open four-segment
                        // curve, or five or more segments, is rebuilt as a degree 1 curve with 4
                        // control points, which become the corners.
                        Curve profileRebuild = profile.Rebuild(4, 1, false);
                        cornersPts.Add(profileRebuild.ToNurbsCurve().Points[i].Location);
                    }
                }
            }

            // One rail per corner, in corner order; rail k later supplies box corners k and k+4.
            List<NurbsCurve> railList = new List<NurbsCurve>();

            // Types are tested in the order vector, curve, point, and the first match picks the
            // branch.
            GH_Vector gh_vector = gh_dir as GH_Vector;
            Curve gh_curve = null;
            GH_Convert.ToCurve(gh_dir, ref gh_curve, GH_Conversion.Both);
            GH_Point gh_point = gh_dir as GH_Point;

            if (gh_vector != null)
            {
                Vector3d vector = new Vector3d();
                // Line(Point3d, Vector3d) starts at the corner and ends at corner plus vector, so
                // the four rails are parallel and of equal length.
                gh_vector.CastTo(out vector);
                for (int i = 0; i < 4; i++)
                {
                    Line line = new Line(cornersPts[i], vector); //will produce strange results if vector is (0, 0, 0)
                    railList.Add(line.ToNurbsCurve());
                }
            }
            else if (gh_curve != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    // move carries the direction curve's start onto the corner, so each rail is a
                    // copy of the curve starting there; duplicating first leaves the input curve
                    // in place.
                    Vector3d move = new Vector3d(cornersPts[i] - gh_curve.PointAtStart);
                    Curve duplicateCrv = gh_curve.DuplicateCurve();
                    duplicateCrv.Transform(Transform.Translation(move));
                    railList.Add(duplicateCrv.ToNurbsCurve());
                }
            }
            else if (gh_point != null)
            {
                Point3d point = new Point3d();
                gh_point.CastTo(out point);
                for (int i = 0; i < 4; i++)
                {
                    // Each rail runs from its corner to the one point, so the boxes narrow toward
                    // it; with a last t of 1, the final box's top corners all meet at the point.
                    Line line = new Line(cornersPts[i], point);
                    railList.Add(line.ToNurbsCurve());
                }
            }
            else
            {
                // Any other input type ends the method with no output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Extrusion direction must be a vector, curve, or point.");
                return;
            }

            // SQUISHY VARIABLES AND FUNCTIONS NOW
            List<GH_TwistedBox> TwistedBoxCrvList = new List<GH_TwistedBox>();

            // Inserting 0 if user's list starts with one number
            if (tList_input.Count == 1) { tList_input.Insert(0, 0.0); }

            // A single t such as {0.4} has become {0, 0.4}, so one box spans from the profile to
            // 0.4 along the rails.
            Interval domain01 = new Interval(0, 1);
            // With each domain set to 0..1, the non-normalized branch reads t as a fraction of
            // each rail's domain.
            railList[0].Domain = domain01;
            railList[1].Domain = domain01;
            railList[2].Domain = domain01;
            railList[3].Domain = domain01;

            // CreateTwistedBox
            for (int i = 0; i < tList_input.Count - 1; i++)
            {
                // Normalized mode samples by fraction of arc length, and the other mode samples by
                // curve parameter. On straight line rails the two coincide, but on a copied curve
                // they can differ.
                if (normalizedlength)
                {
                    GH_TwistedBox gh_tbox = new GH_TwistedBox();
                    // Corners 0-3 lie on rails 0-3 at t[i] and corners 4-7 on the same rails at
                    // t[i+1], so neighbouring boxes share four corner points.
                    gh_tbox.Corner(0, railList[0].PointAtNormalizedLength(tList_input[i]));
                    gh_tbox.Corner(1, railList[1].PointAtNormalizedLength(tList_input[i]));
                    gh_tbox.Corner(2, railList[2].PointAtNormalizedLength(tList_input[i]));
                    gh_tbox.Corner(3, railList[3].PointAtNormalizedLength(tList_input[i]));
                    gh_tbox.Corner(4, railList[0].PointAtNormalizedLength(tList_input[i + 1]));
                    gh_tbox.Corner(5, railList[1].PointAtNormalizedLength(tList_input[i + 1]));
                    gh_tbox.Corner(6, railList[2].PointAtNormalizedLength(tList_input[i + 1]));
                    gh_tbox.Corner(7, railList[3].PointAtNormalizedLength(tList_input[i + 1]));
                    TwistedBoxCrvList.Add(gh_tbox);
                }
                else
                {
                    GH_TwistedBox gh_tbox = new GH_TwistedBox();
                    gh_tbox.Corner(0, railList[0].PointAt(tList_input[i]));
                    gh_tbox.Corner(1, railList[1].PointAt(tList_input[i]));
                    gh_tbox.Corner(2, railList[2].PointAt(tList_input[i]));
                    gh_tbox.Corner(3, railList[3].PointAt(tList_input[i]));
                    gh_tbox.Corner(4, railList[0].PointAt(tList_input[i + 1]));
                    gh_tbox.Corner(5, railList[1].PointAt(tList_input[i + 1]));
                    gh_tbox.Corner(6, railList[2].PointAt(tList_input[i + 1]));
                    gh_tbox.Corner(7, railList[3].PointAt(tList_input[i + 1]));
                    TwistedBoxCrvList.Add(gh_tbox);
                }
            }

            // Boxes are output in t-list order; a t list of {0, 0.5, 1} yields two boxes.
            DA.SetDataList(0, TwistedBoxCrvList);
        }

        protected override System.Drawing.Bitmap Icon => Resources.PfExtTBoxIcon;

        /// <summary>
        /// Hidden keeps the component out of the toolbar panels, while saved definitions can still
        /// load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Saved definitions refer to the component by this GUID, so it must not change.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("cf8657ef-6c26-4ba1-abca-be52eb9f228c"); } }
    }
}
