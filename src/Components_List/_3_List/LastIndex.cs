/*
 * Outputs the highest valid index of a list, which is its count minus one. An empty list yields 0,
 * the same value a one-item list gives, so the output alone cannot tell those two cases apart.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace Braravel.Components.Components_List._3_List
{
    public class LastIndex : GH_Component
    {
        public LastIndex()
            : base("Last Index", "LastDex", "Get the last index of a list (list length -1).", "Braravel", "List")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List of data to obtain the last index of", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index", "i", "The last index of the list", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<object> dataList = new List<object>();
            DA.GetDataList(0, dataList);

            int lastIndex = 0;
            // Without this branch an empty list would give -1; here it is clamped to 0 instead.
            if (dataList.Count == 0) { lastIndex = 0; }
            else { lastIndex = dataList.Count-1; }

            DA.SetData(0, lastIndex);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfLstDexIcon;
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
            get { return new Guid("ae0b49b9-7ab6-4f95-9483-c6ab3a14b186"); }
        }
    }
}
