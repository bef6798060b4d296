/*
 * Keeps only the points on the plane or on the side its normal faces, with an option to flip that
 * side, and reports whether the plane actually divided the set. When all points or none fall on
 * the kept side, the whole input is returned with a warning and a false result.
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
    public class TrimPointsWithPlane_OBSOLETE : GH_Component
    {
        public TrimPointsWithPlane_OBSOLETE()
            : base("Trim Points With Plane", "TrimPtsPln",
                "Trim (remove) the parts of a point set on one side of a plane.",
                "Braravel", "Point")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to trim", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);
            // F defaults to false, so without input the normal side is kept.
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Trimmed", "T", "Resulting trimmed point set", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if the plane trimmed the point set, False if the plane did not trim the point set", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> _Points = new List<Point3d>();
            DA.GetDataList(0, _Points);
            Plane _Plane = new Plane();

            DA.GetData(1, ref _Plane);
            bool _Flip = new bool();
            DA.GetData(2, ref _Flip);

            List<Point3d> trimmed_Pts = new List<Point3d>();

            // Flipping reverses the normal, which swaps the kept side; points lying on the plane
            // are kept either way.
            if (_Flip == true) { _Plane.Flip(); }

            //check for points on plane side
            List<int> _trimIndicies = new List<int>();
            for (int i = 0; i < _Points.Count; i++)
            {
                // The distance is signed and positive on the normal side. Example: the XY plane
                // with points at z = -1, 0, 2 keeps z = 0 and z = 2; flipped, it keeps z = -1 and
                // z = 0.
                double d = _Plane.DistanceTo(_Points[i]);
                if (d >= 0)
                {
                    // Despite the name, the list collects the indices of points that are kept.
                    _trimIndicies.Add(i);
                }
            }
            bool _Result = new bool();
            _Result = false;
            // A single point always lands here, because it is either kept or not. An empty input
            // also lands here (0 equals 0), giving the second warning and an empty output.
            if (_trimIndicies.Count == 0 || _trimIndicies.Count == _Points.Count)
            {
                if (_Points.Count == 1)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot cut one point.");
                }
                else
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane does not intersect the point set.");
                }
                _Result = false;
                trimmed_Pts.AddRange(_Points);
            }
            else
            {
                _Result = true;
                // Kept points follow their input order.
                for (int i = 0; i < _trimIndicies.Count; i++)
                {
                    Point3d pt = _Points[_trimIndicies[i]];
                    trimmed_Pts.Add(pt);
                }
            }

            DA.SetDataList(0, trimmed_Pts); // set the points
            DA.SetData(1, _Result);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTrimPtsPlnIcon;
            }
        }

        public override GH_Exposure Exposure
        {

            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions reference the component by this GUID.
            get { return new Guid("{72ac32fc-9845-42a8-910d-f0d33629b18c}"); }
        }
    }
}
