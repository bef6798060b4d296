/*
 * Removes the points lying on the negative side of a plane, and reports which input indices
 * survived and whether the plane actually split the set. Each point is classified by its signed
 * distance to the plane, and the kept indices drive both the trimmed list and the index output.
 * When the plane leaves every point on one side, the set is passed through unchanged with a remark
 * instead of being emptied.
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
    public class PlaneTrimPoints : GH_Component
    {
        public PlaneTrimPoints() : base("Plane Trim Points", "PlnTrimPts", "Trim (remove) the parts of a point set on one side of a plane.", "Braravel", "Point") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to trim", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Trimmed", "T", "Resulting trimmed point set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Kept Indicies", "i", "Indices from the input point set of the points that remained after the trim operation", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersected", "I", "True if the plane trimmed the point set, False if the plane did not trim the point set", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pts = new List<Point3d>();
            DA.GetDataList(0, pts);

            Plane pl = new Plane();
            DA.GetData(1, ref pl);

            bool flip = false;
            DA.GetData(2, ref flip);

            List<Point3d> outputPts = new List<Point3d>();

            // Flipping reverses the plane's normal, so the opposite side is kept.
            if (flip)
            {
                pl.Flip();
            }

            List<int> keptIndicies = new List<int>(); // list of kept indicies
            for (int i = 0; i < pts.Count; i++) // process points
            {
                // DistanceTo is signed: it is positive along the plane's normal and negative
                // behind it, so points exactly on the plane (d = 0) are kept. Example: the world
                // XY plane and points at z -1, 0 and 2 give kept indices 1 and 2, and Intersected
                // is true.
                double d = pl.DistanceTo(pts[i]);
                if (d >= 0) // get kept indicies
                {
                    keptIndicies.Add(i);
                }
            }

            bool isIntersected = false;

            // This also covers an empty list, because zero kept equals zero points. A single point
            // always lands here, since it is either kept or not.
            if (keptIndicies.Count == 0 || keptIndicies.Count == pts.Count)
            {
                if (pts.Count == 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Cannot cut one point.");
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Plane does not intersect the point set.");
                }

                isIntersected = false;
                // In this pass-through case Trimmed holds every input point, while the Kept
                // Indicies output still lists only the indices on the kept side, which may be
                // none.
                outputPts.AddRange(pts);
            }
            else
            {
                isIntersected = true;
                for (int i = 0; i < keptIndicies.Count; i++) // append the kept points to the output list
                {
                    Point3d keptPt = pts[keptIndicies[i]]; // kept point
                    outputPts.Add(keptPt);
                }
            }

            DA.SetDataList(0, outputPts);
            DA.SetDataList(1, keptIndicies);
            DA.SetData(2, isIntersected);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTrimPtsPlnIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("e472de33-54ec-403c-b32e-9d4deefb04a4"); }
        }
    }
}
