/*
 * Turns a list of any items into the sequence of its indices, from 0 up to count minus one; the
 * item values themselves are ignored. A list of four items gives [0,1,2,3], and an empty list
 * gives an empty index list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace Braravel.Components.Components_List._3_List
{
    public class ListIndices : GH_Component
    {
        public ListIndices()
            : base("List Indices", "ListDexs", "Get a list of the indices from a list of items.", "Braravel", "List")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List of items to get index list of", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Indices", "i", "List of indices from the item list", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<object> itemList = new List<object>();
            DA.GetDataList(0, itemList);

            List<int> indexList = new List<int>();
            // Only itemList.Count drives the loop, so repeated items still each get their own
            // index.
            for (int i = 0; i < itemList.Count; i++) { indexList.Add(i); }

            DA.SetDataList(0, indexList);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfiDexListIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("897afe1d-03df-42c4-8291-af4dcebeca4d"); }
        }
    }
}
