/*
 * Normalises each chosen coordinate of a point list to the 0 to 1 range by mapping the set's
 * lowest value to 0 and its highest to 1, or the reverse when Invert is set. Coordinates are first
 * split into three parallel lists and the extremes of each are found. The selected lists are then
 * rescaled in place, and new points are rebuilt from all three lists. The original extremes are
 * output as intervals so the mapping can be traced back.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Braravel.Properties;

namespace Braravel.Components.Components_Point._4_Point
{
    public class ReparameterizePoints : GH_Component
    {
        public ReparameterizePoints() : base("Reparameterize Points", "ReparamPts", "Reparameterize a set of points to have {x}, {y}, {z} coordinates which range from 0 to 1, or an inverted coordinate range from 1 to 0.", "Braravel", "Point") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to reparameterize", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Coordinates X", "X", "Reparametrize the point sets {x} coordinates", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Coordinates Y", "Y", "Reparametrize the point sets {y} coordinates", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Coordinates Z", "Z", "Reparametrize the point sets {z} coordinates", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Dimensionality", "D", "True for 2D. False for 3D", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Invert", "I", "Invert the coordinate range to be from 1 to 0 instead of 0 to 1", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Reparameterized", "R", "Resulting reparameterized set of points", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Original X", "xO", "The original domain range of the set of points {x} coordinates", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Original Y", "yO", "The original domain range of the set of points {y} coordinates", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Original Z", "zO", "The original domain range of the set of points {z} coordinates", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> inPts = new List<Point3d>();
            DA.GetDataList(0, inPts);

            bool repX = false;
            DA.GetData(1, ref repX);

            bool repY = false;
            DA.GetData(2, ref repY);

            bool repZ = false;
            DA.GetData(3, ref repZ);

            bool dim = false;
            DA.GetData(4, ref dim);

            bool inv = false;
            DA.GetData(5, ref inv);

            List<double> xs = new List<double>();
            List<double> ys = new List<double>();
            List<double> zs = new List<double>();

            // The three lists stay index-aligned with the input points. Axes that are not selected
            // keep their original values, which are reused unchanged when the points are rebuilt.
            for (int i = 0; i < inPts.Count; i++)
            {
                xs.Add(inPts[i].X);
                ys.Add(inPts[i].Y);
                zs.Add(inPts[i].Z);
            }

            double minX = 0;
            double maxX = 0;
            double minY = 0;
            double maxY = 0;
            double minZ = 0;
            double maxZ = 0;
            
            // At least one point is needed here, since Enumerable.Min and Max throw on an empty
            // list.
            if (!inv)
            {
                minX = xs.Min();
                maxX = xs.Max();
                minY = ys.Min();
                maxY = ys.Max();
                minZ = zs.Min();
                maxZ = zs.Max();
            }
            else
            {
                // Swapping the extremes is all that inversion takes: the same formula below then
                // sends the largest value to 0 and the smallest to 1.
                minX = xs.Max();
                maxX = xs.Min();
                minY = ys.Max();
                maxY = ys.Min();
                minZ = zs.Max();
                maxZ = zs.Min();
            }
            
            // With Invert set, these intervals run from the maximum to the minimum, so the
            // Original outputs come out reversed.
            Interval xO = new Interval(minX, maxX);
            Interval yO = new Interval(minY, maxY);
            Interval zO = new Interval(minZ, maxZ);

            for (int i = 0; i < inPts.Count; i++)
            {
                if (repX) // Get Xs
                {    
                    // A flat coordinate (all values equal) would divide by zero, so it becomes 0.
                    // In 2D mode only Z is forced to 0.
                    if (minX == maxX)
                    {
                        xs[i] = 0.0;
                    }
                    else
                    {
                        // Example: x values 2, 4 and 10 give min 2 and max 10, so 4 maps to (4 -
                        // 2) / 8 = 0.25. Inverted, min 10 and max 2 give (4 - 10) / (2 - 10) =
                        // 0.75.
                        xs[i] = 0.0 + (xs[i] - minX) * 1.0 / (maxX - minX);
                    }
                }

                if (repY) // Get Ys
                {
                    // Equal extremes compare the same way whether or not they were swapped, so
                    // this flat-coordinate guard holds in both directions.
                    if (minY == maxY)
                    {
                        ys[i] = 0.0;
                    }
                    else
                    {
                        ys[i] = 0.0 + (ys[i] - minY) * 1.0 / (maxY - minY);
                    }
                }

                if (repZ) // Get Zs
                {
                    // The 2D flag only acts inside this branch, so with the Z toggle off the
                    // original z values survive even in 2D mode.
                    if (minZ == maxZ || dim)
                    {
                        zs[i] = 0.0;
                    }
                    else
                    {
                        zs[i] = 0.0 + (zs[i] - minZ) * 1.0 / (maxZ - minZ);
                    }
                }
            }
            
            for (int i = 0; i < inPts.Count; i++) // Replace Points
            {
                // Points are replaced in the input list itself, which is then sent out as the
                // result.
                inPts[i] = new Point3d(xs[i], ys[i], zs[i]);                
            }
            
            DA.SetDataList(0, inPts);
            DA.SetData(1, xO);
            DA.SetData(2, yO);
            DA.SetData(3, zO);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfReparamPtsIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("ecf82aa6-4c01-49af-af13-769041c0c437"); }
        }
    }
}
