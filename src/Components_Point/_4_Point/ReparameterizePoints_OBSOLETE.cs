/*
 * Rescales a point list into the unit cube. Each coordinate is mapped from its own min–max range
 * to 0..1, and the three original ranges are returned as intervals. When the Dimensionality flag
 * is true, every z is set to 0.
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
    public class ReparameterizePoints_OBSOLETE : GH_Component
    {
        public ReparameterizePoints_OBSOLETE()
            : base("Reparameterize Points", "ReparamPts",
                "Reparameterize a set of points to have {x}, {y}, and {z} coordinates which range from 0 to 1.",
                "Braravel", "Point")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to reparameterize", GH_ParamAccess.list);
            // D defaults to false, so an unconnected input gives the full 3D mapping.
            pManager.AddBooleanParameter("Dimensionality", "D", "True for 2D. False for 3D", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Reparameterized", "R", "Resulting reparameterized set of points with a domain range in the {x}, {y}, and {z} coordinates from 0 to 1", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Original X", "xO", "The original domain range of the set of points {x} coordinates", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Original Y", "yO", "The original domain range of the set of points {y} coordinates", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Original Z", "zO", "The original domain range of the set of points {z} coordinates", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> _Points = new List<Point3d>();
            DA.GetDataList(0, _Points);
            bool _Flatten = new bool();
            DA.GetData(1, ref _Flatten);

            // The per-axis lists are index-aligned with _Points, so entry i of each rebuilds point
            // i.
            List<double> x = new List<double>(); //<--lists for the items per axis of the point3d list
            List<double> y = new List<double>();
            List<double> z = new List<double>();

            for (int i = 0; i < _Points.Count; i++)
            {
                x.Add(_Points[i].X);
                y.Add(_Points[i].Y);
                z.Add(_Points[i].Z);
            }
            //interval stuff
            double x0 = x.Min();
            // The bounds are taken from the raw coordinates before any rescaling, so the intervals
            // report the original domains.
            double x1 = x.Max();
            double y0 = y.Min();
            double y1 = y.Max();
            double z0 = z.Min();
            double z1 = z.Max();
            Interval xInterval = new Interval(x0, x1);
            Interval yInterval = new Interval(y0, y1);
            Interval zInterval = new Interval(z0, z1);

            for (int i = 0; i < _Points.Count; i++)
            {
                // When every x is equal the range is zero, and the value is set to 0 instead of
                // dividing by zero.
                if (x0 == x1)
                {
                    x[i] = 0;
                }
                else
            {
                // The mapping is (v - min) / (max - min). Example: x spanning 2..6 maps x = 5 to
                // 0.75.
                x[i] = (0) + (x[i] - x0) * (1 - 0) / (x1 - x0);
                }
                if (y0 == y1)
                {
                    y[i] = 0;
                }
                else
                {
                    y[i] = (0) + (y[i] - y0) * (1 - 0) / (y1 - y0);
                }
                // z becomes 0 either when all z values are equal or when flattening is requested;
                // the non-short-circuit | gives the same result as ||.
                if ( (z0 == z1) | (_Flatten == true))
                {
                    z[i] = 0;
                }
                else
                {
                    z[i] = (0) + (z[i] - z0) * (1 - 0) / (z1 - z0);
                }
            }
            for (int i = 0; i < _Points.Count; i++)
            {
                // The input list is overwritten in place, so count and order are preserved.
                _Points[i] = new Point3d(x[i], y[i], z[i]);
            }

            DA.SetDataList(0, _Points);
            // The intervals hold each axis's original min..max, the span that the 0..1 values map
            // back onto.
            DA.SetData(1, xInterval);
            DA.SetData(2, yInterval);
            DA.SetData(3, zInterval);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfReparamPtsIcon;
            }
        }


        public override GH_Exposure Exposure
        {

            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{b2be0143-cfbf-43bd-a035-2117e70db496}"); }
        }
    }
}
