/*
 * Orders points by a greedy nearest-neighbour walk: starting from the start point, it repeatedly
 * takes the closest remaining point and moves the search to that point. The resulting sequence of
 * original indices is output. When a matching item list is given, the same sequence reorders those
 * items in step with the points. A mismatched item list triggers a warning and leaves the item
 * output empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_List._2_List
{
    public class PointSortItems : GH_Component
    {
        public PointSortItems()
            : base("Point Sort Items", "PtSortItems", "Sort a set of list items synchronously by the iterative closest point sorting of a set of points sequentially from a start point.", "Braravel", "List")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Items", "L", "Set of list items to sort synchronously with the set of points (if nothing is input then only the set of points will be sorted)", GH_ParamAccess.list);
            pManager.AddPointParameter("Start", "S", "Start point to sort the set of points from", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "P", "Set of points to sort", GH_ParamAccess.list);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Sorted Items", "sL", "Resulting sorted set of list items", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Sorted Indices", "i", "Resulting sorted set of indices", GH_ParamAccess.list);
            pManager.AddPointParameter("Sorted Points", "sP", "Resulting sorted set of points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<Object> itemList = new List<Object>();
            DA.GetDataList(0, itemList);

            Point3d start = new Point3d();
            DA.GetData(1, ref start);

            List<Point3d> pointList = new List<Point3d>();
            DA.GetDataList(2, pointList);


            List<Object> itemListOut = new List<Object>();
            List<int> indexListOut = new List<int>();
            List<Point3d> pointListOut = new List<Point3d>();


            // remainingPoints and remainingIndices are kept parallel: every removal happens at the
            // same position in both. As a result, remainingIndices[k] is always the input index of
            // remainingPoints[k].
            Point3dList remainingPoints = new Point3dList(pointList);
            List<int> remainingIndices = Enumerable.Range(0, pointList.Count).ToList();

            // Each pass takes exactly one point, so after pointList.Count passes every point has
            // been placed once. Example: start (0,0,0) with points (5,0,0), (1,0,0), (2,0,0) gives
            // indices [1,2,0]. From (1,0,0), the point (2,0,0) is 1 away while (5,0,0) is 4 away.
            for (int i = 0; i < pointList.Count; i++)
            {
                int closestIndex = remainingPoints.ClosestIndex(start);
                pointListOut.Add(remainingPoints[closestIndex]);
                indexListOut.Add(remainingIndices[closestIndex]);
                // The walk continues from the point just taken, not from the original start. This
                // makes the sort sequential rather than a ranking by distance to the start.
                start = remainingPoints[closestIndex];
                remainingPoints.RemoveAt(closestIndex);
                remainingIndices.RemoveAt(closestIndex);
            }


            // An empty item input is the optional case: no items are sorted and no warning is
            // raised, so only indices and points are output.
            if (itemList.Count != 0)
            {
                if (itemList.Count != pointList.Count) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Set of list items to sort synchronously with the set of points must have the same list length as the set of points for their sorting to occur, only the set of points will be sorted."); }
                else
                {
                    // Items are picked through the sorted indices, so output item k is the item
                    // that was paired with the k-th sorted point.
                    for (int i = 0; i < indexListOut.Count; i++) { itemListOut.Add(itemList[indexListOut[i]]); }
                }
            }


            DA.SetDataList(0, itemListOut);
            DA.SetDataList(1, indexListOut);
            DA.SetDataList(2, pointListOut);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfPtSortItemsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("115f3f84-174d-43c8-8539-8ba212e1da7b"); }
        }
    }
}
