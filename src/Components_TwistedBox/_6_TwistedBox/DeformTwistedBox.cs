/*
 * Grasshopper component that moves chosen corners of a twisted box by one vector each and outputs
 * the edited box along with the corner indices it moved. SolveInstance copies the eight corners
 * into a list and works out which corner slot each motion applies to. The slots come from the
 * explicit indices, or, when no indices are given, from snapping each input point to its nearest
 * corner. It then translates those slots in place and builds the output box from the edited list.
 * Whichever selection list is used must pair one-to-one with the motions.
 */
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class DeformTwistedBox : GH_Component
    {
        public DeformTwistedBox() : base("Deform Twisted Box", "DeformTBox", "Deform a twisted box by moving corner points with motion vectors.", "Braravel", "Twisted Box") { }

        protected override void RegisterInputParams (GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Twisted Box", "TB", "Twisted Box to deform", GH_ParamAccess.item);
            pManager.AddPointParameter("Corners", "C", "Corner points to deform (if the points are not exact corner points, the closest corner points will be deformed)", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "i", "Optional indices of corners to deform instead of points (will override corner points if points are also input)", GH_ParamAccess.list);
            pManager.AddVectorParameter("Motions", "M", "Motion vector for each corner point to deform", GH_ParamAccess.list);

            // Only the two ways of choosing corners are optional, and the indices win when both
            // are given; the box and the motions stay required.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams (GH_OutputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Deformed", "D", "Resulting deformed twisted box", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "i", "Index of each corner point that was deformed", GH_ParamAccess.list);
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            // Inputs
            SquishyXMorphs.GH_TwistedBox twistedBox = new SquishyXMorphs.GH_TwistedBox();
            DA.GetData(0, ref twistedBox);
            List<Point3d> points = new List<Point3d>();
            DA.GetDataList(1, points);
            List<int> indices = new List<int>();
            DA.GetDataList(2, indices);
            List<Vector3d> motions = new List<Vector3d>();
            DA.GetDataList(3, motions);

            // Variables
            List<Point3d> corners = new List<Point3d>();
            // The corners are copied in slot order 0 to 7, so a position in this list equals a
            // corner index; both the nearest-corner lookup and the moves below rely on that match.
            corners.Add(twistedBox.Corner(0));
            corners.Add(twistedBox.Corner(1));
            corners.Add(twistedBox.Corner(2));
            corners.Add(twistedBox.Corner(3));
            corners.Add(twistedBox.Corner(4));
            corners.Add(twistedBox.Corner(5));
            corners.Add(twistedBox.Corner(6));
            corners.Add(twistedBox.Corner(7));

            List<int> indicesToDeform = new List<int>();

            // Create corner indices
            if (indices.Count != 0)
            {
                // Index k is paired with motion k. A count mismatch ends the solve with an error,
                // and no box is output.
                if (indices.Count != motions.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of motion vectors to corner point indices.");
                    return;
                }
                else
                    indicesToDeform.AddRange(indices);
            }
            else
            {
                // Points are only read when the index list is empty. An empty points list with any
                // motions also fails this check.
                if (points.Count != motions.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of motion vectors to corner points.");
                    return;
                }

                // ClosestIndex returns a position in the list of unmoved corners, which is the
                // corner index itself. Two points near the same corner both resolve to that
                // corner, so it appears twice.
                Point3dList pointsList = new Point3dList(corners);
                for (int i = 0; i < points.Count; i++)
                {
                    // Find closest corner point for each point
                    int closestCorner = pointsList.ClosestIndex(points[i]);
                    indicesToDeform.Add(closestCorner);
                }
            }

            // Move corner point
            for (int i = 0; i < motions.Count; i++)
            {
                // An index above 7 ends the solve with an error. Any corners already moved in this
                // loop are dropped, because no output is set.
                if (indicesToDeform[i] > 7)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Index value cannot be higher than 7 because twisted boxes only have 8 points.");
                    return;
                }

                // The moved point is written back into the list. A corner named twice therefore
                // gets both motions: index 2 with (1,0,0) and then (0,2,0) ends at its original
                // position plus (1,2,0).
                Point3d corner = new Point3d(corners[indicesToDeform[i]]);
                corner.Transform(Transform.Translation(motions[i]));

                corners[indicesToDeform[i]] = corner;
            }

            // Outputs
            SquishyXMorphs.GH_TwistedBox twistedBoxOut = new SquishyXMorphs.GH_TwistedBox(corners);

            // Add back to the component in order of outputs
            DA.SetData(0, twistedBoxOut);
            // The index output is the resolved list as applied. It includes duplicates, and it
            // holds the snapped indices when points were used instead of indices.
            DA.SetDataList(1, indicesToDeform);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfDeformTBoxIcon; } }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid => new Guid("5a114f58-cd5c-45b6-88e4-4ec482fd2ffb");
    }
}
