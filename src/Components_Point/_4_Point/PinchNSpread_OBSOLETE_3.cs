/*
 * Pinches points toward location points or spreads them away from them. A point is affected when
 * it falls inside a location's radius, and its move is scaled by that location's strength. Radii
 * become absolute, strengths are clamped to -1..1, and the three location-side lists are padded
 * and reordered largest radius first. Each point is matched either to the largest range holding it
 * or, with a single supplied radius and a non-negative first strength, to the nearest location. It
 * is then shifted along a line by the absolute strength. Points equal to an anchor are returned
 * unmoved. This variant takes points first and locations second.
 */
#region Using Statements

using System.Collections.Generic;
using System.Linq; //necessary for Linq
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;



#endregion

namespace Braravel.Components.Components_Point._4_Point
{
    public class PinchNSpread_OBSOLETE_3 : GH_Component
    {
        public PinchNSpread_OBSOLETE_3()
            : base("Pinch'n'Spread", "P'n'S",
                "Pinch & spread a set of points by radius and strength values at each location point. Positive strengths pinch, negative strengths spread.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Index order here is points, locations, radii, strengths, anchors, and SolveInstance
        /// reads by these indices. Anchors are optional and default to an empty list.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to pinch & spread", GH_ParamAccess.list);
            pManager.AddPointParameter("Locations", "L", "Points that define the locations to pinch & spread at", GH_ParamAccess.list);
            pManager.AddNumberParameter("Radiuses", "R", "Radiuses from locations(L), of points(P) to pinch & spread", GH_ParamAccess.list);
            pManager.AddNumberParameter("Strengths", "S", "Strengths of pinch & spread. (pinch = 0.0[weakest] to 1.0[strongest], spread = 0.0[weakest] to -1.0[strongest])", GH_ParamAccess.list);

            pManager.AddPointParameter("Anchors", "A", "Optional points from points(P) that act as anchored points which will not be effected by pinching & spreading", GH_ParamAccess.list);
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Pinched & Spread points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> _Points = new List<Point3d>();
            DA.GetDataList(0, _Points);

            List<Point3d> _LocationPts = new List<Point3d>();
            DA.GetDataList(1, _LocationPts);

            List<double> _Radiuses = new List<double>();
            DA.GetDataList(2, _Radiuses);

            List<double> _Strengths = new List<double>();
            DA.GetDataList(3, _Strengths);

            List<Point3d> _AnchorPts = new List<Point3d>();
            DA.GetDataList(4, _AnchorPts);

            #region original code from Isosurface componant

            // This records how many radii the user gave, before padding; exactly 1 selects the
            // nearest-location matching later.
            double _Radiuses_Count = Convert.ToDouble(_Radiuses.Count);

            #region normalize all strength values between 1 and -1

            // Strength is clamped so that >1 becomes 1.0, exactly 1 becomes 0.999999 and <-1
            // becomes -1.0. With the 0.999999 value, a full-strength pinch stops just short of the
            // location.
            for (int _i = 0; _i < _Strengths.Count; ++_i)
            {
                if (_Strengths[_i] > 1)
                {
                    _Strengths[_i] = 1.0;
                }
                else if (_Strengths[_i] == 1)
                {
                    _Strengths[_i] = 0.999999;
                }
                else if (_Strengths[_i] < -1)
                {
                    _Strengths[_i] = -1.0;
                }
                else
                {
                    _Strengths[_i] = _Strengths[_i];
                }
            }
            for (int _i = 0; _i < _Radiuses.Count; ++_i)
            {
                // Only the magnitude of a radius is used, so a negative radius reaches as far as
                // its positive value.
                _Radiuses[_i] = Math.Abs(_Radiuses[_i]);
            }

            #endregion

            #region Prepare valid lists

            // Each shorter list is extended to the longest length by repeating its last item.
            // Example: 2 locations, radii [1, 4, 6], strengths [1] become 3 locations (the second
            // repeated) and strengths [0.999999, 0.999999, 0.999999].
            int _maxCount = Math.Max(_LocationPts.Count, Math.Max(_Radiuses.Count, _Strengths.Count));
            for (int _i = _LocationPts.Count; _i < _maxCount; _i++) { _LocationPts.Add(_LocationPts[_i - 1]); }
            for (int _i = _Radiuses.Count; _i < _maxCount; _i++) { _Radiuses.Add(_Radiuses[_i - 1]); }
            for (int _i = _Strengths.Count; _i < _maxCount; _i++) { _Strengths.Add(_Strengths[_i - 1]); }

            #endregion

            #region sort lists

            double[] SortedRadiuses = _Radiuses.ToArray();
            int[] indicies = new int[_Radiuses.Count];
            for (int n = 0; n < _Radiuses.Count; n++) { indicies[n] = n; }
            // The sort rearranges indicies alongside the ascending radius copy, and Reverse makes
            // the order largest-first. Example: [2, 5, 3] gives [0, 2, 1], then [1, 2, 0].
            Array.Sort(SortedRadiuses, indicies);
            Array.Reverse(indicies);
            double[] _SortedRadiuses = new double[_Radiuses.Count];
            Point3d[] _SortedLocationPts = new Point3d[_Radiuses.Count];
            double[] _SortedStrengths = new double[_Radiuses.Count];

            // The three sorted arrays are filled through one index array, keeping each location
            // paired with its own radius and strength.
            for (int _i = 0; _i < _Radiuses.Count; _i++)
            {
                _SortedRadiuses[_i] = _Radiuses[indicies[_i]];
                _SortedLocationPts[_i] = _LocationPts[indicies[_i]];
                _SortedStrengths[_i] = _Strengths[indicies[_i]];

                // { we can use sorted lists to iterate
                //   lists faster in the proceeding loop }

            }

            #endregion
            #region Pinch & spread Algorithm

            // These hold, per input point, the reached flag, the movement line, the move fraction
            // and the final position.
            bool[] pinched = new bool[_Points.Count]; // default false
            Line[] vectors = new Line[_Points.Count];
            double[] normStrength = new double[_Points.Count];
            Point3d[] movedPts = new Point3d[_Points.Count];
            for (int i = 0; i < _Points.Count; i++)
            {
                // Scanning largest radius first and stopping once a point is reached means the
                // widest range containing a point decides its move.
                for (int j = 0; j < _LocationPts.Count; j++)
                {
                    if (!pinched[i])
                    {
                        // The distance test is inclusive at the boundary. The strength assignment
                        // that follows runs on each pass until a range reaches the point, leaving
                        // that range's absolute strength.
                        pinched[i] = (_SortedLocationPts[j].DistanceTo(_Points[i]) <= _SortedRadiuses[j]);
                        //      ^^-- only update if it true, so if another range tells us we are touching
                        //            the updating a 'touch' back to false, we need to skip that
                        //             and continue spreading
                        normStrength[i] = Math.Abs(_SortedStrengths[j]);
                        // Lines are built here unless exactly one radius was supplied with a
                        // positive first strength; in that case the nearest-location block below
                        // sets them.
                        if ((_Radiuses_Count != 1) || (_SortedStrengths[0] <= 0))//                ^^-- set and ignore spread 
                            //                   strengths if only 1 range is specified
                            if (pinched[i])
                            {
                                // A non-negative strength makes the line end at the location,
                                // pulling the point inward.
                                if (_SortedStrengths[j] >= 0) // ensure strength higher then 0, that we are truly 'pinching' and not spreading
                                {
                                    vectors[i] = new Line(_Points[i], _SortedLocationPts[j]);
                                }
                                else//<--else we are 'spreading'
                                {
                                    // The spread target is found by scaling the unit vector from
                                    // the location to the point by the radius and adding it to the
                                    // location, which puts the target on the range edge. Example:
                                    // location (0,0,0), radius 2, point (0,1,0) gives (0,2,0).
                                    Vector3d _V = _Points[i] - _SortedLocationPts[j];
                                    _V.Unitize();
                                    _V *= _SortedRadiuses[j];
                                    Point3d _P = new Point3d(_SortedLocationPts[j]);
                                    _P.Transform(Transform.Translation(_V));
                                    vectors[i] = new Line(_Points[i], _P);
                                }
                            }
                    }
                }
            }

            //ruffle
            if ((_Radiuses_Count == 1) && (_SortedStrengths[0] >= 0))
            {
                #region use closest location, for each piont {pinch}

                // The Point3dList wraps the sorted locations, so the index it returns lines up
                // with the sorted radius and strength arrays.
                Point3dList pts = new Point3dList(_SortedLocationPts); //<--sorted by raduis

                for (int i = 0; i < _Points.Count; i++)
                {
                    if (pinched[i])
                    {
                        // A single supplied radius makes every padded radius identical, so the
                        // nearest location decides. Example: locations (0,0,0) and (5,0,0), radius
                        // 6, point (4,0,0) matches (5,0,0).
                        int index = pts.ClosestIndex(_Points[i]);
                        normStrength[i] = Math.Abs(_SortedStrengths[index]);

                        if (_SortedStrengths[index] >= 0)
                        {
                            vectors[i] = new Line(_Points[i], _SortedLocationPts[index]);
                        }
                        else
                        {
                            Vector3d _V = _Points[i] - _SortedLocationPts[index];
                            _V.Unitize();
                            _V *= _SortedRadiuses[index];
                            Point3d _P = new Point3d(_SortedLocationPts[index]);
                            _P.Transform(Transform.Translation(_V));
                            vectors[i] = new Line(_Points[i], _P);
                        }
                    }
                }

                #endregion
            }

            //now move the point from
            for (int i = 0; i < _Points.Count; i++)
            {
                if (pinched[i])
                {
                    // PointAt takes the fraction of the way from the point to its target. Example:
                    // point (0,4,0) pinched toward the origin at 0.25 gives (0,3,0).
                    movedPts[i] = vectors[i].PointAt(normStrength[i]);
                }
                else
                {
                    // Points that no range reached pass through unchanged.
                    movedPts[i] = _Points[i];
                }
            }
            //check to see if anchored, if so, remove it
            for (int i = 0; i < _Points.Count; i++)
            {
                for (int ii = 0; ii < _AnchorPts.Count; ii++)
                {
                    // Exact coordinate equality is used, so an anchor only takes effect on an
                    // identical input point. It is applied after moving, restoring the original
                    // position.
                    bool anchorCheck = _Points[i].Equals(_AnchorPts[ii]);
                    if (anchorCheck)
                    {
                        movedPts[i] = _Points[i];
                    }
                }
            }

            #endregion

            #endregion

            // The output has one point per input point, in input order.
            DA.SetDataList(0, movedPts);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfPnSIcon;
            }
        }


        public override GH_Exposure Exposure
        {

            // Hidden exposure keeps it out of the ribbon while existing files still resolve it.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // This GUID is how saved files find the component, so it must stay fixed and distinct
            // from the other variants.
            get { return new Guid("{3316ab32-5d03-4abf-acd4-9b0ee27ba3d0}"); }
        }
    }
}
