/*
 * Grasshopper component that turns a twisted box into a shell of layered boxes lying between its
 * outer faces and a smaller copy of itself scaled about its centroid. The thickness input is
 * flipped into a scale factor, and the scaled inner box is built from it. For each of the six
 * faces, four straight lines then run from the outer face corners to the matching inner corners.
 * Each pair of consecutive w parameters cuts a slab out of those lines, and each slab becomes one
 * box. The output holds 6 × (w count − 1) boxes, plus the inner box when Hollow is false.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class ThickenTwistedBox : GH_Component
    {
        public ThickenTwistedBox() : base("Thicken Twisted Box", "ThickTBox", "Thicken a twisted box with layers of twisted boxes from thickness domain dividing parameters.", "Braravel", "Twisted Box") { }

        protected override void RegisterInputParams (GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Twisted Box", "TB", "Twisted Box to thicken", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "T", "Thickness factor (0.0 = No Thickness, 1.0 = Full Thickness)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters for layers along thickness {w} domain (0.0 = Input Twisted Box, 1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + 
                "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
            pManager.AddBooleanParameter("Hollow", "H", "Remove the center twisted box", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams (GH_OutputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Thickened", "T", "Resulting thickness twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            // Inputs
            SquishyXMorphs.GH_TwistedBox twistedBox = new SquishyXMorphs.GH_TwistedBox();
            DA.GetData(0, ref twistedBox);
            double thickness = 0;
            DA.GetData(1, ref thickness);
            List<double> parameters = new List<double>();
            DA.GetDataList(2, parameters);
            bool hollow = false;
            DA.GetData(3, ref hollow);

            // Variables
            thickness = 1.0 - thickness;
            // An input thickness t becomes a scale of 1 − t. So 0.5 gives half size, 0 leaves the
            // inner box on top of the outer one, and 1 shrinks it to the centroid. A t above 1
            // would give a negative scale that turns the box inside out, so it is clamped to 0. A
            // negative t is not clamped and gives a scale above 1.
            if (thickness < 0.0)
            {
                thickness = 0.0;
            }
            // A single w value p is paired with 0, giving one layer from the outer face to p. An
            // empty list yields no layers, because the layer loop needs two values.
            if (parameters.Count == 1)
            {
                parameters.Insert(0, 0.0);
            }

            List<SquishyXMorphs.GH_TwistedBox> twistedBoxes = new List<SquishyXMorphs.GH_TwistedBox>();

            // Find center pt
            Point3d center = new Point3d(0, 0, 0);
            // The centroid is the plain average of the eight corners. It is the fixed point for
            // the inner scaling.
            List<Point3d> corners = new List<Point3d>();
            corners.Add(twistedBox.Corner(0));
            corners.Add(twistedBox.Corner(1));
            corners.Add(twistedBox.Corner(2));
            corners.Add(twistedBox.Corner(3));
            corners.Add(twistedBox.Corner(4));
            corners.Add(twistedBox.Corner(5));
            corners.Add(twistedBox.Corner(6));
            corners.Add(twistedBox.Corner(7));
            for (int i = 0; i < 8; i++)
            {
                center += corners[i];
            }
            center = center / 8;

            // Find inner corners by scaling center pt
            List<Point3d> innerCorners = new List<Point3d>();
            for (int i = 0; i < corners.Count; i++)
            {
                Point3d innerCorner = new Point3d(corners[i]);
                // For a corner at (10,0,0), a centroid at the origin and a factor of 0.5, the
                // inner corner is (5,0,0).
                innerCorner.Transform(Transform.Scale(center, thickness)); // Scale corners by thickness factor from center pt
                innerCorners.Add(innerCorner);
            }
            // The inner box takes the scaled corners in the same slot order, so inner slot k
            // matches outer slot k.
            SquishyXMorphs.GH_TwistedBox thickTwistedBox = new SquishyXMorphs.GH_TwistedBox(innerCorners);

            // Find face plines
            List<Polyline> facePlines = new List<Polyline>();
            // The outer and inner loops list the same corner numbers in the same order, so vertex
            // k of face i on the outer box matches vertex k of face i on the inner box. The top
            // face runs 4-7-6-5, reversed from the bottom face.
            facePlines.Add(new Polyline(new List<Point3d>{ twistedBox.Corner(0), twistedBox.Corner(1), twistedBox.Corner(2), twistedBox.Corner(3), twistedBox.Corner(0)}));
            facePlines.Add(new Polyline(new List<Point3d> { twistedBox.Corner(4), twistedBox.Corner(7), twistedBox.Corner(6), twistedBox.Corner(5), twistedBox.Corner(4) }));
            facePlines.Add(new Polyline(new List<Point3d> { twistedBox.Corner(0), twistedBox.Corner(4), twistedBox.Corner(5), twistedBox.Corner(1), twistedBox.Corner(0) }));
            facePlines.Add(new Polyline(new List<Point3d> { twistedBox.Corner(1), twistedBox.Corner(5), twistedBox.Corner(6), twistedBox.Corner(2), twistedBox.Corner(1) }));
            facePlines.Add(new Polyline(new List<Point3d> { twistedBox.Corner(2), twistedBox.Corner(6), twistedBox.Corner(7), twistedBox.Corner(3), twistedBox.Corner(2) }));
            facePlines.Add(new Polyline(new List<Point3d> { twistedBox.Corner(3), twistedBox.Corner(7), twistedBox.Corner(4), twistedBox.Corner(0), twistedBox.Corner(3) }));

            List<Polyline> innerPlines = new List<Polyline>();
            innerPlines.Add(new Polyline(new List<Point3d> { thickTwistedBox.Corner(0), thickTwistedBox.Corner(1), thickTwistedBox.Corner(2), thickTwistedBox.Corner(3), thickTwistedBox.Corner(0) }));
            innerPlines.Add(new Polyline(new List<Point3d> { thickTwistedBox.Corner(4), thickTwistedBox.Corner(7), thickTwistedBox.Corner(6), thickTwistedBox.Corner(5), thickTwistedBox.Corner(4) }));
            innerPlines.Add(new Polyline(new List<Point3d> { thickTwistedBox.Corner(0), thickTwistedBox.Corner(4), thickTwistedBox.Corner(5), thickTwistedBox.Corner(1), thickTwistedBox.Corner(0) }));
            innerPlines.Add(new Polyline(new List<Point3d> { thickTwistedBox.Corner(1), thickTwistedBox.Corner(5), thickTwistedBox.Corner(6), thickTwistedBox.Corner(2), thickTwistedBox.Corner(1) }));
            innerPlines.Add(new Polyline(new List<Point3d> { thickTwistedBox.Corner(2), thickTwistedBox.Corner(6), thickTwistedBox.Corner(7), thickTwistedBox.Corner(3), thickTwistedBox.Corner(2) }));
            innerPlines.Add(new Polyline(new List<Point3d> { thickTwistedBox.Corner(3), thickTwistedBox.Corner(7), thickTwistedBox.Corner(4), thickTwistedBox.Corner(0), thickTwistedBox.Corner(3) }));

            for (int i = 0; i < 6; i++) // Run 6 times
            {
                // Find corner curves
                List<Line> diagLines = new List<Line>();
                // Each line runs from an outer corner to its scaled copy, along the ray toward the
                // centroid. Faces that share a corner build the same line for it, so neighbouring
                // face layers meet without gaps.
                diagLines.Add(new Line(facePlines[i].PointAt(0), innerPlines[i].PointAt(0)));
                diagLines.Add(new Line(facePlines[i].PointAt(1), innerPlines[i].PointAt(1)));
                diagLines.Add(new Line(facePlines[i].PointAt(2), innerPlines[i].PointAt(2)));
                diagLines.Add(new Line(facePlines[i].PointAt(3), innerPlines[i].PointAt(3)));
                List<NurbsCurve> diag = new List<NurbsCurve>();
                // The lines are converted to NURBS curves to measure by normalised arc length. On
                // a straight line this is uniform, so for the line from (10,0,0) to (5,0,0), w =
                // 0.5 gives (7.5,0,0).
                diag.Add(diagLines[0].ToNurbsCurve());
                diag.Add(diagLines[1].ToNurbsCurve());
                diag.Add(diagLines[2].ToNurbsCurve());
                diag.Add(diagLines[3].ToNurbsCurve());

                // Divide the corner curves and create twisted boxes
                for (int param = 0; param < parameters.Count - 1; param++)
                {
                    SquishyXMorphs.GH_TwistedBox tBox = new SquishyXMorphs.GH_TwistedBox();
                    // Slots 0 to 3 sit at the lower w on the four lines, and slots 4 to 7 at the
                    // next w. Equal consecutive values give a layer of zero depth, and a
                    // descending pair swaps the two sides of the layer.
                    tBox.Corner(0, diag[0].PointAtNormalizedLength(parameters[param]));
                    tBox.Corner(1, diag[1].PointAtNormalizedLength(parameters[param]));
                    tBox.Corner(2, diag[2].PointAtNormalizedLength(parameters[param]));
                    tBox.Corner(3, diag[3].PointAtNormalizedLength(parameters[param]));
                    tBox.Corner(4, diag[0].PointAtNormalizedLength(parameters[param + 1]));
                    tBox.Corner(5, diag[1].PointAtNormalizedLength(parameters[param + 1]));
                    tBox.Corner(6, diag[2].PointAtNormalizedLength(parameters[param + 1]));
                    tBox.Corner(7, diag[3].PointAtNormalizedLength(parameters[param + 1]));
                    // The default w values {0, 0.5, 1} give two layers per face, twelve boxes in
                    // all.
                    twistedBoxes.Add(tBox);
                }
            }
            // When Hollow is false, the inner box is appended after all face layers, as the last
            // item.
            if (!hollow) //Keep inner twisted box if toggle is false
            {
                twistedBoxes.Add(thickTwistedBox);
            }

            // Outputs
            DA.SetDataList(0, twistedBoxes);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfThickTBoxIcon; } }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid => new Guid("89b51976-fefc-4e83-8db7-2537a2236614");
    }
}
