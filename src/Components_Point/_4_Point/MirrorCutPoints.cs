using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Braravel.Properties;

namespace Braravel.Components.Components_Point._4_Point
{
    /// <summary>
    /// Keeps points on the positive side of a reach plane, offsets them along the mirror normal,
    /// and appends their mirror images. The output is the kept set followed by the mirrored set.
    /// </summary>
    public class MirrorCutPoints : GH_Component
    {
        public MirrorCutPoints() : base("Mirror Cut Points", "MirCutPts", "Cut a set of points with a plane, mirror the kept side of the cut across a mirror plane, and combine it with the kept side.", "Braravel", "Point") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to mirror cut", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Mirror Plane", "MP", "Plane that the kept side of the point set cut gets mirrored across", GH_ParamAccess.item);
            pManager.AddNumberParameter("Reach", "R", "Points within this distance from the mirror plane will be additionally cut away", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Offset", "O", "Distance to offset the kept points from the mirror plane (or offset from the reach if reach in not zero)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Keep", "K", "Keep the point set and mirror it normally if it is mirror cut into non-existence", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Mirror Cut", "M", "Resulting mirror cut point set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index" + Environment.NewLine + Environment.NewLine + "To split the mirror cut point set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Reach Plane", "RP", "The plane at the reach distance", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Offset Plane", "OP", "The plane at the offset distance", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the point set was intersected by the mirror cut, False if the point set was not intersected by the mirror cut", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> inPts = new List<Point3d>();
            DA.GetDataList(0, inPts);

            Plane mp = new Plane();
            DA.GetData(1, ref mp);

            double topDist = 0.0;
            DA.GetData(2, ref topDist);

            double distCounter = 0.0;
            DA.GetData(3, ref distCounter);

            Boolean flip = false;
            DA.GetData(4, ref flip);

            bool keep = false;
            DA.GetData(5, ref keep);


            List<Point3d> mirPts = new List<Point3d>(); // Outgoing mirror kept points list

            if (flip)
            {
                // Flipping reverses the plane normal, which swaps the kept side for every later
                // distance test.
                mp.Flip();
            }

            Plane topPlane = new Plane(mp); // top plane of mirror cut that subtracts the kept points within its reach from the output 
            if (topDist != 0)
            {
                // The reach plane is shifted along the (possibly flipped) normal. Points between
                // the mirror plane and the reach plane are then cut.
                topPlane.Transform(Transform.Translation(mp.ZAxis * topDist));
            }
            Plane countPlane = new Plane(topPlane); // bottom plane of mirror cut that offsets the kepts points outside the output from the top plane
            if (distCounter != 0)
            {
                // The offset plane is only reported. The points are offset by the same vector
                // separately below.
                countPlane.Transform(Transform.Translation(mp.ZAxis * distCounter));
            }

            List<int> keptIndicies = new List<int>(); // list of kept indicies
            for (int i = 0; i < inPts.Count; i++) // brute-force cut away below the mirror base plane
            {
                double d = topPlane.DistanceTo(inPts[i]);
                // Signed distance. Points exactly on the reach plane (d = 0) are kept.
                if (d >= 0)
                {
                    keptIndicies.Add(i);
                }
            }

            List<Point3d> countPts = new List<Point3d>(); // Outgoing counter kept points list
            List<Point3d> topPts = new List<Point3d>(); // Outgoing top kept points list
            bool isIntersected = false;

            if (keptIndicies.Count == inPts.Count) // if all points were kept
            {
                isIntersected = false;
                for (int i = 0; i < inPts.Count; i++) // append points to the top and counter kept points lists
                {
                    Point3d countPt = inPts[i]; // counter set points
                    countPt.Transform(Transform.Translation(mp.ZAxis * distCounter));
                    countPts.Add(countPt);

                    Point3d topPt = countPt; // top set points
                    // The mirror is taken of the already offset point, so the copy lands offset on
                    // the far side. Example: offset 2 and a point 3 above the mirror plane give 5
                    // and -5.
                    topPt.Transform(Transform.Mirror(mp));
                    topPts.Add(topPt);
                }
            }
            else if (keptIndicies.Count == 0) // if no points were kept
            {
                // With none kept and keep false, the outputs are empty and the split index is 0.
                isIntersected = false;
                if (keep) // if the cut away point set should be kept
                {
                    for (int i = 0; i < inPts.Count; i++) // append points to the top and counter kept points lists
                    {
                        Point3d countPt = inPts[i]; // counter set points
                        countPt.Transform(Transform.Translation(mp.ZAxis * distCounter));
                        countPts.Add(countPt);

                        Point3d topPt = countPt; // top set points
                        topPt.Transform(Transform.Mirror(mp));
                        topPts.Add(topPt);
                    }
                }
                else
                {
                    // do nothing (no input points are kept)
                }
            }
            else // if some points were kept
            {
                isIntersected = true;
                for (int j = 0; j < keptIndicies.Count; j++) // append points to the top and counter kept points lists
                {
                    Point3d countPt = inPts[keptIndicies[j]]; // counter set points
                    countPt.Transform(Transform.Translation(mp.ZAxis * distCounter));
                    countPts.Add(countPt);

                    Point3d topPt = countPt; // top set points
                    topPt.Transform(Transform.Mirror(mp));
                    topPts.Add(topPt);
                }
            }


            mirPts.AddRange(countPts); // add counter set to outgoing list & add top set to outgoing list
            mirPts.AddRange(topPts);

            // Both halves always have equal length, so half the count is the first mirrored index.
            // Example: 6 kept points give 12 outputs, split at 6.
            int splitIndex = mirPts.Count / 2;

            DA.SetDataList(0, mirPts);
            DA.SetData(1, splitIndex);
            DA.SetData(2, topPlane);
            DA.SetData(3, countPlane);
            DA.SetData(4, isIntersected);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfMirCutPtsIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("dfae7586-043f-493b-8346-96d27b836270"); }
        }
    }
}
