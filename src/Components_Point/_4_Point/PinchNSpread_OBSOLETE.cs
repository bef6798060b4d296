using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.Collections;
using Rhino.DocObjects;
using Grasshopper;
using Grasshopper.Kernel;

using Braravel.Properties;

namespace Braravel.Components.Components_Point._4_Point
{
    /// <summary>
    /// Grasshopper component that moves each point inside a location's radius along a line toward
    /// the location (pinch) or toward the radius edge (spread), by a fraction set by strength.
    /// </summary>
    public class PinchNSpread_OBSOLETE : GH_Component
    {
        public PinchNSpread_OBSOLETE() : base("Pinch'n'Spread", "P'n'S", "Pinch & spread points by a radius and strength value at a location point. Positive strengths pinch, negative strengths spread.", "Braravel", "Point") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Location", "L", "Point at location to pinch & spread", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "P", "Points to pinch & spread", GH_ParamAccess.list);
            pManager.AddNumberParameter("Radius", "R", "Radius from location(L), of points(P) to pinch & spread", GH_ParamAccess.list);
            pManager.AddNumberParameter("Strength", "S", "Strength of pinch & spread. (pinch = 0.0[weakest] to 1.0[strongest], spread = 0.0[weakest] to -1.0[strongest])", GH_ParamAccess.list);
            pManager.AddPointParameter("Anchors", "A", "Optional points from points(P) that act as anchored points which will not be effected by pinching & spreading", GH_ParamAccess.list);
            pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Pinched & spread points", GH_ParamAccess.list);
        }        
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input
            List<Point3d> locs = new List<Point3d>();
            DA.GetDataList(0, locs);
            List<Point3d> points = new List<Point3d>();
            DA.GetDataList(1, points);
            List<double> rad = new List<double>();
            DA.GetDataList(2, rad);
            List<double> inf = new List<double>();
            DA.GetDataList(3, inf);
            List<Point3d> anchors = new List<Point3d>();
            DA.GetDataList(4, anchors);

            // Handle Inputs
            double partLocCnt = rad.Count;
            for (int i = 0; i < inf.Count; i++)
            {
                // Clamps strength to [-1, 1]. Exactly 1 becomes 0.999999, so a fully pinched point
                // stops just short of its location instead of landing on it.
                if (inf[i] > 1)
                {
                    inf[i] = 1;
                }
                else if (inf[i] == 1)
                {
                    inf[i] = 0.999999;
                }
                else if (inf[i] < -1)
                {
                    inf[i] = -1;
                }
                else
                {
                    inf[i] = inf[i];
                }
            }
            for (int i = 0; i < rad.Count; i++)
            {
                // Inverts the radius should a radius be negative.
                rad[i] = Math.Abs(rad[i]);
            }

            // Length of new longest list
            int len = Math.Max(locs.Count, Math.Max(rad.Count, inf.Count));

            // Move the last recorded item into open spaces
            for (int i = locs.Count; i < len; i++)
            {
                locs.Add(locs[i-1]);                
            }
            for (int i = rad.Count; i < len; i++)
            {
                rad.Add(rad[i - 1]);
            }
            for (int i = inf.Count; i < len; i++)
            {
                inf.Add(inf[i - 1]);
            }

            // Convert lists to arrays
            Point3d[] sLocs = locs.ToArray();
            double[] sRad = rad.ToArray();
            // Second copy of the radii, because Array.Sort reorders its key array. Sorting the
            // locations needs unsorted keys again.
            double[] aRad = rad.ToArray();
            double[] sInf = inf.ToArray();

            // Align arrays for parralel sorting
            Array.Sort(sRad, sInf); // Sort radius ascending and strength by radius
            Array.Sort(aRad, sLocs); // Aligns locations to the sorted radius
            // Largest radius first, so the first radius that contains a point decides its move.
            Array.Reverse(sLocs); // reverse order, largest radius first.
            Array.Reverse(sRad); // reverse order, largest radius first.
            Array.Reverse(sInf); // reverse order, largest radius first.

            // Preaparation for move and populate per point
            bool[] areIn = new bool[points.Count];
            Line[] moves = new Line[points.Count];
            double[] a = new double[points.Count];
            Point3d[] newPts = new Point3d[points.Count];

            // Determines if a point is within the circle boundry and prepares the move line.
            for (int i = 0; i < points.Count; i++)
            {
                for (int j = 0; j < locs.Count; j++)
                {
                    // Once a point is flagged, later (smaller) radii are skipped. The move factor
                    // is overwritten on each pass only until then.
                    if (!areIn[i])
                    {
                        areIn[i] = sLocs[j].DistanceTo(points[i]) <= sRad[j]; // flag points within the radius

                        a[i] = Math.Abs(sInf[j]); // move factor

                        // Compares against the unsorted, unclamped-by-sort strength list and the
                        // original radius count. The branch below handles the single-radius case
                        // after this loop.
                        if (!(partLocCnt == 1 && inf[0] > 0)) // a single radius with a positive strength is handled below
                        {                            
                            if (areIn[i])// check if a point is in the area
                            {
                                if (sInf[j] >= 0) // pinch toward the location
                                {
                                    moves[i] = new Line(points[i], sLocs[j]); // Sets up the line for the move
                                }
                                else // spread away from the location
                                {
                                    Vector3d v = points[i] - sLocs[j];
                                    v.Unitize();
                                    // The spread target is on the radius circle, along the
                                    // location-to-point direction. Example: radius 5, point 2
                                    // units from the location gives a target 5 units out. A point
                                    // on the location gives a zero vector that stays zero after
                                    // Unitize.
                                    v *= sRad[j];

                                    Point3d p = new Point3d(sLocs[j]);
                                    p.Transform(Transform.Translation(v));

                                    moves[i] = new Line(points[i], p); // sets up the line for the move
                                }
                            }
                        }
                    }
                }
            }

            // A single radius with a non-negative strength moves each flagged point relative to its closest location
            if (partLocCnt == 1 && inf[0] >= 0)
            {
                Rhino.Collections.Point3dList list = new Rhino.Collections.Point3dList(sLocs); // input

                for (int i = 0; i < points.Count; i++) // point index
                {
                    if (areIn[i]) // point flagged?
                    {
                        // Closest location by distance, not by radius order. The index refers to
                        // the sorted arrays, which Point3dList was built from.
                        int c = list.ClosestIndex(points[i]); // find the closest location index
                        a[i] = Math.Abs(sInf[c]); // move factor of the closest location
                        if (sInf[c] >= 0) // pinch toward the location
                        {
                            moves[i] = new Line(points[i], sLocs[c]);  //- Sets up the line for the move
                        }
                        else // spread away from the location
                        {
                            Vector3d v = points[i] - sLocs[c]; //-
                            v.Unitize(); // move unitize vector v
                            v *= sRad[c]; // move vector v by the current radius
                            Point3d p = new Point3d(sLocs[c]); // new point
                            p.Transform(Transform.Translation(v));
                            moves[i] = new Line(points[i], p); //- sets up the line for the move
                        }
                    }
                }
            }

            // Find new points from items in the loop from the ordered radius with condition of if point found is in radius to set up their move
            for (int i = 0; i < points.Count; i++)
            {
                if (areIn[i])
                {
                    // PointAt(a) interpolates along the move line. Example: a = 0.5 puts the point
                    // halfway to its target.
                    newPts[i] = moves[i].PointAt(a[i]);
                }
                else
                {
                    newPts[i] = points[i];
                }
            }

            // Find anchors and set their position to the points equal to them
            for (int i = 0; i < points.Count; i++)
            {
                for (int j = 0; j < anchors.Count; j++)
                {
                    // Exact coordinate equality. An anchor that differs by any rounding is not
                    // matched.
                    bool isTheSame = points[i].Equals(anchors[j]);
                    if (isTheSame)
                    {
                        newPts[i] = points[i];
                    }
                }
            }

            // Output
            DA.SetDataList(0, newPts);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfPnSIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("bf152132-f91e-4636-9ced-fdb248f9ad88"); }
        }
    }
}
