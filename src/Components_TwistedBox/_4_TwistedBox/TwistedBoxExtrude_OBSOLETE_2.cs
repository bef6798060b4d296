/*
 * Builds a connected chain of twisted boxes by sweeping four corner points of a profile curve
 * along a direction. SolveInstance first reduces the profile to four corners, whatever its shape.
 * It then turns each corner into a rail curve, according to whether the direction input is a
 * vector, a curve or a point. The rails are reparameterised to 0–1, and one box is cut between
 * each pair of consecutive t-values. Each box's far face reuses the points of the next box's near
 * face. The component is hidden from the toolbar and is identified by a fixed GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using Braravel.Properties;
using SquishyXMorphs;


namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// The base constructor places the component on the "Braravel" tab, "Twisted Box" panel.
    /// RegisterInputParams fixes input indexes 0–3, which SolveInstance reads by number, so
    /// reordering the inputs means updating both.
    /// </summary>
    public class TwistedBoxExtrude_OBSOLETE_2 : GH_Component
    {
        // Initial setup
        public TwistedBoxExtrude_OBSOLETE_2()
          : base("Twisted Box Extrude", "TBoxExtr",
                 "Create connected twisted boxes from a profile curve or surface " +
                 "along a vector, curve, or to a point from domain dividing parameters.",
                 "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile curve or surface to extrude as twisted boxes" + Environment.NewLine + Environment.NewLine +
                                                       "Profile should preferably be a quadrilateral polygon " +
                                                       "(4 sided polyline with 4 corners). If profile is not a quadrilateral polygon it will be converted. " +
                                                       "Profile does not need to be planar or closed. Triangles are acceptable.", GH_ParamAccess.item);
            // A generic parameter lets one input carry a vector, a curve or a point; SolveInstance
            // tells them apart at run time.
            pManager.AddGenericParameter("Direction", "D", "Extrusion direction vector, curve, or point" + Environment.NewLine + Environment.NewLine +
                                                           "Input a vector to exrude along a vector" + Environment.NewLine +
                                                           "Input a curve to exrude along a curve" + Environment.NewLine +
                                                           "Input a point to extrude to a point", GH_ParamAccess.item);
            // The default of eleven evenly spaced values from 0 to 1 yields ten boxes, one per
            // consecutive pair.
            pManager.AddNumberParameter("Parameters T", "t",
                                       "Division parameters along the extrusion {t} domain (0.0 = Extrusion start, 1.0 = Extrusion end)" + Environment.NewLine + Environment.NewLine +
                                       "For best results parameters should be between 0 and 1, in numerical order, and non duplicate"
                                       , GH_ParamAccess.list, new List<double> { 0.0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1 });
            // Defaults to false, which places corners by fraction of rail length rather than by
            // rail parameter.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input direction curves curvature if a curve is used for the extrusion direction", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The custom parameter type makes the output carry twisted-box goo; list access
            // delivers all boxes of one solve together.
            Parameter_TwistedBox TBox = new Parameter_TwistedBox();
            pManager.AddParameter(TBox, "Twisted Boxes", "TB", "Resulting extruded twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve C = null;
            // Stops without output when the profile is missing or invalid.
            if (!DA.GetData(0, ref C)) { return; }
            if (!C.IsValid) { return; }
            Curve Cin = null;
            C.CastTo(out Cin);
            DA.GetData(0, ref Cin);

            IGH_Goo D = null;
            DA.GetData(1, ref D);

            List<double> ParamsT = new List<double>();
            DA.GetDataList(2, ParamsT);
            bool W = false;
            DA.GetData(3, ref W);

            // Every branch below adds exactly one point per pass, so Cpts holds four corners in
            // order once the loop ends.
            List<Point3d> Cpts = new List<Point3d>();
            // extract 4 corners of profile
            for (int i = 0; i < 4; i++)
            {
                // A polyline with 4 control points (three open sides) or 5 (a closed quad whose
                // last point equals its first) gives its first four points directly. A closed
                // triangle also lands here: its points are A, B, C, A, so the fourth corner
                // repeats A.
                if (Cin.IsPolyline() && (Cin.ToNurbsCurve().Points.Count == 5 || Cin.ToNurbsCurve().Points.Count == 4))
                {
                    Cpts.Add(Cin.ToNurbsCurve().Points[i].Location);
                }
                else if (Cin.IsPolyline() && !Cin.IsClosed && Cin.ToNurbsCurve().Points.Count == 3)
                {
                    // An open two-segment polyline A-B-C has only three points, so the corners
                    // become A, B, C and then A again, a collapsed quad.
                    if (i < 3)
                    {
                        Cpts.Add(Cin.ToNurbsCurve().Points[i].Location);
                    }
                    else
                    {
                        Cpts.Add(Cin.ToNurbsCurve().Points[0].Location);
                    }
                }
                else
                {
                    var Cdups = Cin.DuplicateSegments();
                    // Two segments A→B and B→C give the corners A, B, C, then A again.
                    if (Cdups.Length == 2)
                    {
                        if (i < 2)
                        {
                            Cpts.Add(Cdups[i].PointAtStart);
                        }
                        else if (i == 2)
                        {
                            Cpts.Add(Cdups[1].PointAtEnd);
                        }
                        else
                        {
                            Cpts.Add(Cdups[0].PointAtStart);
                        }
                    }
                    else if (Cdups.Length == 3)
                    {
                        // An open three-segment profile A→B→C→D gives its three segment starts
                        // plus the last end: A, B, C, D.
                        if (!Cin.IsClosed)
                        {
                            if (i < 3)
                            {
                                Cpts.Add(Cdups[i].PointAtStart);
                            }
                            else
                            {
                                Cpts.Add(Cdups[2].PointAtEnd);
                            }
                        }
                        else
                        {
                            // A closed three-segment profile gives its three starts, then repeats
                            // the first start as the fourth corner.
                            if (i < 3)
                            {
                                Cpts.Add(Cdups[i].PointAtStart);
                            }
                            else
                            {
                                Cpts.Add(Cdups[0].PointAtStart);
                            }
                        }
                    }
                    else if (Cdups.Length == 4 && Cin.IsClosed)
                    {
                        // A closed four-segment profile gives one corner per segment start, in
                        // curve order.
                        Cpts.Add(Cdups[i].PointAtStart);
                    }
                    else
                    {
                        // convert to polyline starting at start of curve
                        var Poly = Cin.Rebuild(4, 1, false);
                        // Rebuilding to 4 control points at degree 1 gives a four-point polyline,
                        // whose control points become the corners.
                        Cpts.Add(Poly.ToNurbsCurve().Points[i].Location);
                    }
                }
            }

            // create extrusion lines
            List<NurbsCurve> Lines = new List<NurbsCurve>();
            // The checks run in the order vector, curve, point, and the first one that matches
            // decides how the rails are built.
            var DVect = D as GH_Vector;
            Curve DCrv = null;
            // GH_Conversion.Both allows primary and secondary conversions, so goo that only
            // converts indirectly to a curve can still serve as a rail path.
            GH_Convert.ToCurve(D, ref DCrv, GH_Conversion.Both);
            var DPt = D as GH_Point;
            if (DVect != null)
            {
                Vector3d Dvect = new Vector3d();
                DVect.CastTo(out Dvect);
                for (int i = 0; i < 4; i++)
                {
                    // Each line runs from its corner along the vector, so all four rails are
                    // parallel and as long as the vector.
                    var L = new Line(Cpts[i], Dvect);
                    Lines.Add(L.ToNurbsCurve());
                }
            }
            else if (DCrv != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    // The translation moves the copied curve's start onto this corner, so every
                    // rail has the direction curve's shape. For example, a curve starting at
                    // (0,0,0) and a corner at (2,1,0) give V = (2,1,0).
                    var V = new Vector3d(Cpts[i] - DCrv.PointAtStart);
                    var Cdup = DCrv.DuplicateCurve();
                    Cdup.Transform(Transform.Translation(V));
                    Lines.Add(Cdup.ToNurbsCurve());
                }
            }
            else if (DPt != null)
            {
                Point3d Dpt = new Point3d();
                DPt.CastTo(out Dpt);
                for (int i = 0; i < 4; i++)
                {
                    // All four rails end at the same point, so the boxes taper towards it.
                    var L = new Line(Cpts[i], Dpt);
                    Lines.Add(L.ToNurbsCurve());
                }
            }
            else
            {
                // Reached when the direction matched none of the three cases; no boxes are output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Extrusion direction must be a vector, curve, or point.");
                return;
            }

            List<GH_TwistedBox> TBoxes = new List<GH_TwistedBox>();

            // make sure list length is correct
            if (ParamsT.Count == 1)
            {
                // A single value t becomes [0, t], giving one box from the profile to t. An empty
                // list gives no boxes, because the loop below runs Count − 1 times.
                ParamsT.Insert(0, 0.0);
            }

            // reset domains
            Interval ResetLines = new Interval(0.0, 1.0);
            // With every rail's domain set to 0–1, PointAt in weighted mode reads ParamsT as
            // fractions of the rail's parameter range; PointAtNormalizedLength already takes 0–1
            // values.
            Lines[0].Domain = ResetLines;
            Lines[1].Domain = ResetLines;
            Lines[2].Domain = ResetLines;
            Lines[3].Domain = ResetLines;

            // create twisted boxes
            for (int i = 0; i < (ParamsT.Count - 1); i++)
            {
                // W false selects arc-length placement and W true selects raw parameters. Lines
                // have uniform parameterisation, so both modes agree on them, but they differ on
                // curved rails.
                if (!W)
                {
                    // Corners 0–3 sit at ParamsT[i] on rails 0–3 and corners 4–7 at ParamsT[i +
                    // 1]. Box i's far face therefore uses the same points as box i + 1's near
                    // face, which keeps the chain connected.
                    GH_TwistedBox B = new GH_TwistedBox();
                    B.Corner(0, Lines[0].PointAtNormalizedLength(ParamsT[i]));
                    B.Corner(1, Lines[1].PointAtNormalizedLength(ParamsT[i]));
                    B.Corner(2, Lines[2].PointAtNormalizedLength(ParamsT[i]));
                    B.Corner(3, Lines[3].PointAtNormalizedLength(ParamsT[i]));
                    B.Corner(4, Lines[0].PointAtNormalizedLength(ParamsT[i + 1]));
                    B.Corner(5, Lines[1].PointAtNormalizedLength(ParamsT[i + 1]));
                    B.Corner(6, Lines[2].PointAtNormalizedLength(ParamsT[i + 1]));
                    B.Corner(7, Lines[3].PointAtNormalizedLength(ParamsT[i + 1]));
                    TBoxes.Add(B);
                }
                else
                {
                    // Same corner layout as the unweighted branch, but each point is found by rail
                    // parameter instead of by length.
                    GH_TwistedBox B = new GH_TwistedBox();
                    B.Corner(0, Lines[0].PointAt(ParamsT[i]));
                    B.Corner(1, Lines[1].PointAt(ParamsT[i]));
                    B.Corner(2, Lines[2].PointAt(ParamsT[i]));
                    B.Corner(3, Lines[3].PointAt(ParamsT[i]));
                    B.Corner(4, Lines[0].PointAt(ParamsT[i + 1]));
                    B.Corner(5, Lines[1].PointAt(ParamsT[i + 1]));
                    B.Corner(6, Lines[2].PointAt(ParamsT[i + 1]));
                    B.Corner(7, Lines[3].PointAt(ParamsT[i + 1]));
                    TBoxes.Add(B);
                }
            }

            // Sends the whole list at once, matching the list access of the output.
            DA.SetDataList(0, TBoxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                {
                    // Bitmap from the project resources, shown on the component.
                    return Resources.PfExtTBoxIcon;
                }
            }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar panel.
            get { return GH_Exposure.hidden; }
        }

        public override System.Guid ComponentGuid
        {
            // Identifies this component type in saved definitions, so changing the GUID breaks the
            // link from files that already contain it.
            get { return new Guid("f49ee534-d2f1-461f-8944-39c193419c74"); }
        }
    }
}
