/*
 * Builds a mirrored sequence of transforms by joining the input list with a reversed copy of
 * itself, placed after it or, when flipped, before it. Joining drops one of the two equal
 * transforms that meet in the middle. The split index is output only when nothing was dropped.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;using System.Linq;


namespace Braravel.Components.Components_Transform._3_Transform
{
    public class MirrorCombineTransforms : GH_Component
    {
        public MirrorCombineTransforms()
            : base("Mirror Combine Transforms", "MirComTrans", "Mirror a set of transforms across its end or start and combine it with the original set.", "Braravel", "Transform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transforms", "X", "Set of transforms to mirror combine", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (False = End of set, True = Start of set)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror combined transform set (removes the duplicate transform in the middle of the set)", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Mirrored", "M", "Resulting mirror combined transform set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirrored combined transform set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Transforms are kept as GH_Transform goo; no matrix arithmetic happens here, only
            // reordering.
            List<GH_Transform> transforms = new List<GH_Transform>();
            DA.GetDataList(0, transforms);

            bool flip = false;
            DA.GetData(1, ref flip);

            bool join = false;
            DA.GetData(2, ref join);

            List<GH_Transform> cTransforms = new List<GH_Transform>();
            List<GH_Transform> mTransforms = new List<GH_Transform>();
            mTransforms.AddRange(transforms);
            // Only the copy is reversed, so the transforms stay in input order in the first half
            // when Flip is false.
            mTransforms.Reverse();

            if (!flip)
            {
                cTransforms.AddRange(transforms);
                cTransforms.AddRange(mTransforms);
                // Example with [X0,X1,X2]: the combined list is [X0,X1,X2,X2,X1,X0]. Count / 2 = 3
                // removes the second X2, giving five transforms.
                if (join) { cTransforms.RemoveAt(cTransforms.Count / 2); }
                
            }
            else
            {
                cTransforms.AddRange(mTransforms);
                cTransforms.AddRange(transforms);
                // When flipped, [X2,X1,X0,X0,X1,X2] loses index (6 - 1) / 2 = 2, the first X0,
                // giving [X2,X1,X0,X1,X2].
                if (join) { cTransforms.RemoveAt((cTransforms.Count - 1) / 2); }
            }

            int? splitIndex = null;
            // Without a join, half the even count is the first index of the second half, which is
            // 3 for six transforms. A join replaces it with null on the next line.
            splitIndex = cTransforms.Count / 2;
            if (join) { splitIndex = null; }

            DA.SetDataList(0, cTransforms);
            DA.SetData(1, splitIndex);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfMirComTransIcon;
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
            get { return new Guid("05da43b8-7574-489f-9e0f-fcf4d1a408d1"); }
        }
    }
}
