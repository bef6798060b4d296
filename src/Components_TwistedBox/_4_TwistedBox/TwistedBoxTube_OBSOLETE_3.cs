/*
 * Builds a layered ring of twisted boxes around a curve as a hidden Grasshopper component.
 * SolveInstance maps the {u} values to curve parameters and perpendicular frames, draws an outer
 * and an inner circle in each frame, and lofts each set of circles into a tube surface. It samples
 * both surfaces at the loft sections and the {v} values, then interpolates between matching outer
 * and inner points by the {w} values. This fills eight point lists whose entries at the same index
 * are the eight corners of one box, giving (u count - 1) × (v count - 1) × (w count - 1) boxes.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Grasshopper component whose geometry work happens only in SolveInstance; the other members
    /// describe it to Grasshopper.
    /// </summary>
    public class TwistedBoxTube_OBSOLETE_3 : GH_Component
    {

        public TwistedBoxTube_OBSOLETE_3()
            : base("Twisted Box Tube", "TBoxTube", "Create a layered tube array of connected twisted boxes along a curve from domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted box tube array along", GH_ParamAccess.item);
            // The default 31 values from 0 to 1 give 30 spans along the curve.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along curve {u} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + 
                "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() {
                0,
                0.033333,
                0.066667,
                0.1,
                0.133333,
                0.166667,
                0.2,
                0.233333,
                0.266667,
                0.3,
                0.333333,
                0.366667,
                0.4,
                0.433333,
                0.466667,
                0.5,
                0.533333,
                0.566667,
                0.6,
                0.633333,
                0.666667,
                0.7,
                0.733333,
                0.766667,
                0.8,
                0.833333,
                0.866667,
                0.9,
                0.933333,
                0.966667,
                1
                }
            );
            // Seven default values split each circle into six segments. Because 0 and 1 are the
            // same point on a closed circle, the last segment meets the first.
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters around curve {v} domain (0.0 = Revolve min, 1.0 = Revolve max)" + Environment.NewLine + Environment.NewLine + 
                "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() {
                0.000,
                0.166667,
                0.333333,
                0.5,
                0.666667,
                0.833333,
                1.00
                }
            );
            // A w of 0 puts a point on the outer circle and a w of 1 on the inner circle. The
            // default three values give two layers through the thickness.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness {w} domain (0.0 = Diameter, 1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + 
                "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() {
                0.0,
                0.5,
                1.0
                }
            );
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {u} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            // The inner radius is Radius minus Thickness. The defaults 2 and 2 give 0, which
            // SolveInstance raises to the document tolerance.
            pManager.AddNumberParameter("Radius", "R", "Outer radius of the twisted box tube array", GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the twisted box tube array, offset inward from the outer radius corners", GH_ParamAccess.item, 2.0);
            // The interval's start and end are used as X and Y coordinates of the circle center in
            // each frame plane, not as a range.
            pManager.AddIntervalParameter("Offset", "O", "Domain defined offset center location of the twisted box tube array in relation to the curve" + Environment.NewLine + 
                "(0.0 to 0.0 = centered on curve)", GH_ParamAccess.item, new Interval(0.0, 0.0));
            // Rotation 1 turns each circle about its own center, and rotation 2 turns it about the
            // curve point, both around the frame's Z axis after conversion from degrees.
            pManager.AddNumberParameter("Rotation 1", "R¹", "Rotation of the twisted box tube array around the radius centers, in degrees", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Rotation 2", "R²", "Rotation of the twisted box tube array around the curve, in degrees" + Environment.NewLine +
                                                         "(if the twisted box tube array is centered on the curve the effect will look the same as rotation 1)", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Twisted Boxes", "TB", "Resulting twisted box tube array along curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs every step in one pass: read inputs, pad the lists, build frames, circles and
        /// lofts, sample grid points, then assemble boxes. Nothing is kept between solves.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            //_____________________________________________________________________
            //Get input data

            Grasshopper.Kernel.Types.GH_Curve CurveGH = null;
            // Without a curve, or with an invalid one, the component returns and sets no output.
            if (!DA.GetData(0, ref CurveGH)) { return; }
            if (!CurveGH.IsValid) { return; }

            Curve CurveSource = null;
            CurveGH.CastTo(out CurveSource);
            // Input 0 is read a second time, directly as a Curve, into the same variable the cast
            // just filled.
            DA.GetData(0, ref CurveSource);

            List<double> ParametersU = new List<double>();
            DA.GetDataList(1, ParametersU);
            List<double> ParametersV = new List<double>();
            DA.GetDataList(2, ParametersV);
            List<double> ParametersW = new List<double>();
            DA.GetDataList(3, ParametersW);
            bool WeightT = false; DA.GetData(4, ref WeightT);

            double Radius_Outer = 2; DA.GetData(5, ref Radius_Outer);
            double Radius_Thickness = 2; DA.GetData(6, ref Radius_Thickness);

            Interval OffsetT = new Interval(); DA.GetData(7, ref OffsetT);

            double Rotate1 = 0; DA.GetData(8, ref Rotate1);
            double Rotate2 = 0; DA.GetData(9, ref Rotate2);

            //_____________________________________________________________________
            //Compute

            //Make sure there are at least 2 {u} and {v} parameters for angle creations
            if (ParametersU.Count == 1) { ParametersU.Insert(0, 0); }
            // A single value gets 0 inserted before it, so that direction has at least one span;
            // an empty list stays empty.
            if (ParametersV.Count == 1) { ParametersV.Insert(0, 0); }
            if (ParametersW.Count == 1) { ParametersW.Insert(0, 0); }

            // Create Planes from normalized {t} angles
            Interval crvDom = new Interval(0, 1); CurveSource.Domain = crvDom;

            // Same mapping as the curve component. Weighted mode uses the raw values. Otherwise
            // the normalized length is converted to a curve parameter through a two-value array,
            // and only the entry holding the wanted value is kept.
            List<double> crvParameters = new List<double>();
            for (int i = 0; i < ParametersU.Count; i++)
            {
                if (WeightT == true)
                {
                    crvParameters.Add(ParametersU[i]);
                }
                else
                {
                    double T = 0;
                    List<double> P = new List<double>();
                    if (ParametersU[i] == 0)
                    {
                        P.Add(ParametersU[i]); P.Add(1);
                        double[] param = CurveSource.NormalizedLengthParameters(P.ToArray(), GH_Component.DocumentTolerance());
                        T = param[0];
                    }
                    else
                    {
                        P.Add(0); P.Add(ParametersU[i]);
                        double[] param = CurveSource.NormalizedLengthParameters(P.ToArray(), GH_Component.DocumentTolerance());
                        T = param[1];
                    }
                    crvParameters.Add(T);
                }
            }
            List<Plane> CrvPlanes = new List<Plane>();
            // Frames come from pairs that include the curve start, so each frame's twist follows
            // the start frame rather than the neighbouring {u} values.
            for (int i = 0; i < crvParameters.Count; i++)
            {
                List<double> P = new List<double>();
                Plane tPlane = new Plane();
                if (crvParameters[i] == 0)
                {
                    P.Add(crvParameters[i]); P.Add(1);
                    Plane[] param = CurveSource.GetPerpendicularFrames(P);
                    tPlane = param[0];
                }
                else
                {
                    P.Add(0); P.Add(crvParameters[i]);
                    Plane[] param = CurveSource.GetPerpendicularFrames(P);
                    tPlane = param[1];
                }
                CrvPlanes.Add(tPlane);
            }
            //Create side 1 curves on Planes rotated around plane origins
            List<NurbsCurve> Circles1 = new List<NurbsCurve>();
            List<NurbsCurve> Circles2 = new List<NurbsCurve>();
            for (int i = 0; i < CrvPlanes.Count; i++)
            {
                // The circle is parallel to the frame and centered at the offset point. With the
                // default offset of 0 and 0 the center is the curve point, so rotations 1 and 2
                // act the same way.
                Circle tCirc1 = new Circle(CrvPlanes[i], CrvPlanes[i].PointAt(OffsetT[0], OffsetT[1]), Radius_Outer);
                tCirc1.Transform(Transform.Rotation(Math.PI / 180 * Rotate1, CrvPlanes[i].ZAxis, CrvPlanes[i].PointAt(OffsetT[0], OffsetT[1])));
                tCirc1.Transform(Transform.Rotation(Math.PI / 180 * Rotate2, CrvPlanes[i].ZAxis, CrvPlanes[i].Origin));
                Circles1.Add(tCirc1.ToNurbsCurve());

                //make sure we don't get an 0 volume tube
                double Radius_In = Radius_Outer - Radius_Thickness;
                // For example, radius 2 with thickness 2 gives 0, and radius 2 with thickness 3
                // gives -1. Both are replaced by the document tolerance so the inner circle keeps
                // a positive radius.
                if (Radius_In <= GH_Component.DocumentTolerance()) { Radius_In = GH_Component.DocumentTolerance(); }

                // The inner circle shares the outer circle's center and both rotations, so the two
                // stay concentric in every frame.
                Circle tCirc2 = new Circle(CrvPlanes[i], CrvPlanes[i].PointAt(OffsetT[0], OffsetT[1]), Radius_In);
                tCirc2.Transform(Transform.Rotation(Math.PI / 180 * Rotate1, CrvPlanes[i].ZAxis, CrvPlanes[i].PointAt(OffsetT[0], OffsetT[1])));
                tCirc2.Transform(Transform.Rotation(Math.PI / 180 * Rotate2, CrvPlanes[i].ZAxis, CrvPlanes[i].Origin));
                Circles2.Add(tCirc2.ToNurbsCurve());
            }
            //Create closed loft tube surface from side 1 curves along crv
            Surface LoftSrf1;
            Surface LoftSrf2;
            // Since && binds tighter than ||, the test reads as closed with ends 0 and 1, or
            // closed with ends 1 and 0. In that case the first and last circles coincide, so the
            // last one is dropped and a closed loft joins the last section back to the first.
            if (CurveSource.IsClosed == true && ParametersU[0] == 0 && ParametersU[ParametersU.Count - 1] == 1 || CurveSource.IsClosed == true && ParametersU[0] == 1 && ParametersU[ParametersU.Count - 1] == 0)
            {
                Circles1.RemoveAt(Circles1.Count - 1);
                // Only the first surface of the first returned Brep is used; the inner circles are
                // lofted the same way.
                Brep[] tLoft1 = Brep.CreateFromLoft(Circles1, Point3d.Unset, Point3d.Unset, LoftType.Uniform, true);
                LoftSrf1 = tLoft1[0].Surfaces[0];

                Circles2.RemoveAt(Circles2.Count - 1);
                Brep[] tLoft2 = Brep.CreateFromLoft(Circles2, Point3d.Unset, Point3d.Unset, LoftType.Uniform, true);
                LoftSrf2 = tLoft2[0].Surfaces[0];
            }
            else
            {
                // Otherwise each circle list is lofted open, with one section per circle.
                Brep[] tLoft1 = Brep.CreateFromLoft(Circles1, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false);
                LoftSrf1 = tLoft1[0].Surfaces[0];

                Brep[] tLoft2 = Brep.CreateFromLoft(Circles2, Point3d.Unset, Point3d.Unset, LoftType.Uniform, false);
                LoftSrf2 = tLoft2[0].Surfaces[0];
            }
            // For easy access point location, loop directions
            NurbsSurface crvISrf1 = LoftSrf1.ToNurbsSurface(); crvISrf1.SetDomain(0, crvDom); crvISrf1.SetDomain(1, crvDom);
            // Both surfaces get 0..1 domains in each direction. The first direction is then read
            // with the rewritten {u} values and the second with the {v} values.
            NurbsSurface crvISrf2 = LoftSrf2.ToNurbsSurface(); crvISrf2.SetDomain(0, crvDom); crvISrf2.SetDomain(1, crvDom);
            // A uniform loft places section i at i / (count - 1) of its domain.
            for (int i = 0; i < ParametersU.Count; i++)
                ParametersU[i] = (double)i / (ParametersU.Count - 1);

            // Create points from loft tube surface inner and outer points, v direction
            List<Point3d> InnerLoftU = new List<Point3d>();
            List<Point3d> OuterLoftU = new List<Point3d>();
            // For each section i except the last and each segment start j, the crvISrf1 point
            // (outer radius) goes into InnerLoftU and the crvISrf2 point (inner radius) into
            // OuterLoftU. Entries are ordered by i, then j.
            for (int i = 0; i < ParametersU.Count - 1; i++)
            {
                for (int j = 0; j < ParametersV.Count - 1; j++)
                {
                    Point3d tOuter = crvISrf1.PointAt(ParametersU[i], ParametersV[j]);
                    Point3d tInner = crvISrf2.PointAt(ParametersU[i], ParametersV[j]);
                    InnerLoftU.Add(tOuter);
                    OuterLoftU.Add(tInner);
                }
            }
            List<Point3d> SubU = new List<Point3d>(); // [B1.3-B3.3] (U) + [B2.3-B3.2] (V) SubU
            // For each layer value w except the last, a point moves from the crvISrf1 point toward
            // the crvISrf2 point by w of the distance. A w of 0 keeps the outer point and 0.5
            // gives the midpoint. Points are ordered by w, then i, then j, so a point's index is
            // w·(nU-1)(nV-1) + i·(nV-1) + j.
            for (int i = 0; i < ParametersW.Count - 1; i++)
            {
                for (int j = 0; j < InnerLoftU.Count; j++)
                {
                    Vector3d U = OuterLoftU[j] - InnerLoftU[j];
                    Vector3d UB1 = U * ParametersW[i];
                    Point3d tPoint = InnerLoftU[j] + UB1;
                    SubU.Add(tPoint);
                }
            }
            List<Point3d> InnerLoftT = new List<Point3d>();
            List<Point3d> OuterLoftT = new List<Point3d>();
            // Same section i and lower layer as SubU, but at segment end j+1 around the circle.
            for (int i = 0; i < ParametersU.Count - 1; i++)
            {
                for (int j = 1; j < ParametersV.Count; j++)
                {
                    Point3d tOuter = crvISrf1.PointAt(ParametersU[i], ParametersV[j]);
                    Point3d tInner = crvISrf2.PointAt(ParametersU[i], ParametersV[j]);
                    InnerLoftT.Add(tOuter);
                    OuterLoftT.Add(tInner);
                }
            }
            List<Point3d> SubT = new List<Point3d>(); // [T1.3-T3.3] (T) + [T2.3-T3.2] (Z) SubT
            // Offsets by the lower layer values, using the same index layout as SubU.
            for (int i = 0; i < ParametersW.Count - 1; i++)
            {
                for (int j = 0; j < InnerLoftT.Count; j++)
                {
                    Vector3d T = OuterLoftT[j] - InnerLoftT[j];
                    Vector3d UB1 = T * ParametersW[i];
                    Point3d tPoint = InnerLoftT[j] + UB1;
                    SubT.Add(tPoint);
                }
            }
            List<Point3d> InnerLoftY = new List<Point3d>();
            List<Point3d> OuterLoftY = new List<Point3d>();
            // Next section i+1 and segment end j+1, at the lower layer.
            for (int i = 1; i < ParametersU.Count; i++)
            {
                for (int j = 1; j < ParametersV.Count; j++)
                {
                    Point3d tOuter = crvISrf1.PointAt(ParametersU[i], ParametersV[j]);
                    Point3d tInner = crvISrf2.PointAt(ParametersU[i], ParametersV[j]);
                    InnerLoftY.Add(tOuter);
                    OuterLoftY.Add(tInner);
                }
            }
            List<Point3d> SubY = new List<Point3d>(); // [Y1.3-Y3.3] (Y) + [Y2.3-Y3.2] (X) SubY
            // Same lower-layer offset and index layout as SubU.
            for (int i = 0; i < ParametersW.Count - 1; i++)
            {
                for (int j = 0; j < InnerLoftY.Count; j++)
                {
                    Vector3d Y = OuterLoftY[j] - InnerLoftY[j];
                    Vector3d UB1 = Y * ParametersW[i];
                    Point3d tPoint = InnerLoftY[j] + UB1;
                    SubY.Add(tPoint);
                }
            }
            List<Point3d> InnerLoftX = new List<Point3d>();
            List<Point3d> OuterLoftX = new List<Point3d>();
            // Next section i+1 and segment start j, at the lower layer.
            for (int i = 1; i < ParametersU.Count; i++)
            {
                for (int j = 0; j < ParametersV.Count - 1; j++)
                {
                    Point3d tOuter = crvISrf1.PointAt(ParametersU[i], ParametersV[j]);
                    Point3d tInner = crvISrf2.PointAt(ParametersU[i], ParametersV[j]);
                    InnerLoftX.Add(tOuter);
                    OuterLoftX.Add(tInner);
                }
            }
            List<Point3d> SubX = new List<Point3d>(); // [X1.3-X3.3] (X) + [X2.3-X3.2] (W) SubX
            // Same lower-layer offset and index layout as SubU.
            for (int i = 0; i < ParametersW.Count - 1; i++)
            {
                for (int j = 0; j < InnerLoftX.Count; j++)
                {
                    Vector3d X = OuterLoftX[j] - InnerLoftX[j];
                    Vector3d UB1 = X * ParametersW[i];
                    Point3d tPoint = InnerLoftX[j] + UB1;
                    SubX.Add(tPoint);
                }
            }
            // The next four groups repeat the section and segment choices of U, T, Y and X in that
            // order. They differ only in the w loop, which runs over the upper layer values 1 to
            // count-1.
            List<Point3d> InnerLoftS = new List<Point3d>();
            List<Point3d> OuterLoftS = new List<Point3d>();
            for (int i = 0; i < ParametersU.Count - 1; i++)
            {
                for (int j = 0; j < ParametersV.Count - 1; j++)
                {
                    Point3d tOuter = crvISrf1.PointAt(ParametersU[i], ParametersV[j]);
                    Point3d tInner = crvISrf2.PointAt(ParametersU[i], ParametersV[j]);
                    InnerLoftS.Add(tOuter);
                    OuterLoftS.Add(tInner);
                }
            }
            List<Point3d> SubS = new List<Point3d>();
            // SubS holds the SubU grid points offset by layer value w+1, so the two lists face
            // each other across one layer.
            for (int i = 1; i < ParametersW.Count; i++)
            {
                for (int j = 0; j < InnerLoftS.Count; j++)
                {
                    Vector3d S = OuterLoftS[j] - InnerLoftS[j];
                    Vector3d UB1 = S * ParametersW[i];
                    Point3d tPoint = InnerLoftS[j] + UB1;
                    SubS.Add(tPoint);
                }
            }
            List<Point3d> InnerLoftV = new List<Point3d>();
            List<Point3d> OuterLoftV = new List<Point3d>();
            // Section i and segment end j+1, matching SubT.
            for (int i = 0; i < ParametersU.Count - 1; i++)
            {
                for (int j = 1; j < ParametersV.Count; j++)
                {
                    Point3d tOuter = crvISrf1.PointAt(ParametersU[i], ParametersV[j]);
                    Point3d tInner = crvISrf2.PointAt(ParametersU[i], ParametersV[j]);
                    InnerLoftV.Add(tOuter);
                    OuterLoftV.Add(tInner);
                }
            }
            List<Point3d> SubV = new List<Point3d>(); // [V1.3-V3.3] (V) + [V2.3-V3.2] (U) SubV
            // Offsets by the upper layer values, keeping the SubU index layout.
            for (int i = 1; i < ParametersW.Count; i++)
            {
                for (int j = 0; j < InnerLoftV.Count; j++)
                {
                    Vector3d V = OuterLoftV[j] - InnerLoftV[j];
                    Vector3d UB1 = V * ParametersW[i];
                    Point3d tPoint = InnerLoftV[j] + UB1;
                    SubV.Add(tPoint);
                }
            }
            List<Point3d> InnerLoftW = new List<Point3d>();
            List<Point3d> OuterLoftW = new List<Point3d>();
            // Section i+1 and segment end j+1, matching SubY.
            for (int i = 1; i < ParametersU.Count; i++)
            {
                for (int j = 1; j < ParametersV.Count; j++)
                {
                    Point3d tOuter = crvISrf1.PointAt(ParametersU[i], ParametersV[j]);
                    Point3d tInner = crvISrf2.PointAt(ParametersU[i], ParametersV[j]);
                    InnerLoftW.Add(tOuter);
                    OuterLoftW.Add(tInner);
                }
            }
            List<Point3d> SubW = new List<Point3d>(); // [W1.3-W3.3] (W) + [W2.3-W3.2] (Y) SubW
            // Offsets by the upper layer values, keeping the SubU index layout.
            for (int i = 1; i < ParametersW.Count; i++)
            {
                for (int j = 0; j < InnerLoftW.Count; j++)
                {
                    Vector3d W = OuterLoftW[j] - InnerLoftW[j];
                    Vector3d UB1 = W * ParametersW[i];
                    Point3d tPoint = InnerLoftW[j] + UB1;
                    SubW.Add(tPoint);
                }
            }
            List<Point3d> InnerLoftZ = new List<Point3d>();
            List<Point3d> OuterLoftZ = new List<Point3d>();
            // Section i+1 and segment start j, matching SubX.
            for (int i = 1; i < ParametersU.Count; i++)
            {
                for (int j = 0; j < ParametersV.Count - 1; j++)
                {
                    Point3d tOuter = crvISrf1.PointAt(ParametersU[i], ParametersV[j]);
                    Point3d tInner = crvISrf2.PointAt(ParametersU[i], ParametersV[j]);
                    InnerLoftZ.Add(tOuter);
                    OuterLoftZ.Add(tInner);
                }
            }
            List<Point3d> SubZ = new List<Point3d>(); // [Z1.3-Z3.3] (Z) + [Z2.3-Z3.2] (T) SubZ
            // Offsets by the upper layer values, keeping the SubU index layout.
            for (int i = 1; i < ParametersW.Count; i++)
            {
                for (int j = 0; j < InnerLoftZ.Count; j++)
                {
                    Vector3d Z = OuterLoftZ[j] - InnerLoftZ[j];
                    Vector3d UB1 = Z * ParametersW[i];
                    Point3d tPoint = InnerLoftZ[j] + UB1;
                    SubZ.Add(tPoint);
                }
            }

            // Create Twisted Box points from A B C D order
            double UnityBoxNum = (ParametersU.Count - 1) * (ParametersV.Count - 1) * (ParametersW.Count - 1);
            List<SquishyXMorphs.GH_TwistedBox> TubeBoxes = new List<SquishyXMorphs.GH_TwistedBox>();
            // All eight Sub lists share one length and index layout, so index i picks the same
            // cell in each. The first four points (S, V, W, Z) go around the cell at the upper
            // layer: section i and segment j, then i and j+1, then i+1 and j+1, then i+1 and j.
            // The last four (U, T, Y, X) go around the same cell at the lower layer. With the
            // defaults of 31, 7 and 3 values this gives 30·6·2 = 360 boxes.
            for (int i = 0; i < UnityBoxNum; i++)
            {
                List<Point3d> tAllPoints = new List<Point3d>();
                tAllPoints.Add(SubS[i]);
                tAllPoints.Add(SubV[i]);
                tAllPoints.Add(SubW[i]);
                tAllPoints.Add(SubZ[i]);
                tAllPoints.Add(SubU[i]);
                tAllPoints.Add(SubT[i]);
                tAllPoints.Add(SubY[i]);
                tAllPoints.Add(SubX[i]);

                SquishyXMorphs.GH_TwistedBox TBTube = new SquishyXMorphs.GH_TwistedBox(tAllPoints);
                TubeBoxes.Add(TBTube);
            }

            //_____________________________________________________________________
            //Output data

            DA.SetDataList(0, TubeBoxes);
        }

        /// <summary>
        /// Canvas icon, read from the assembly's resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxTubeIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while documents that already contain
        /// it can still load it.
        /// </summary>
        public override GH_Exposure Exposure {  get { return GH_Exposure.hidden; } }

        /// <summary>
        /// Grasshopper identifies the component in saved files by this GUID, so changing it would
        /// stop existing documents from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("c778a02c-507d-4bed-986a-10cc1be5964a");
            }
        }
    }
}
