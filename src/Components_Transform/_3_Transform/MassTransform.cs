/*
 * Compounds a list of transforms into one matrix, keeping the running product after each step.
 * Each new transform is multiplied on the left of the running result, so the first transform in
 * the list is applied to geometry first and later ones follow. The partial list has one entry per
 * input, and its last entry equals the final mass transform.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Transform._3_Transform
{
    public class MassTransform : GH_Component
    {
        public MassTransform()
            : base("Mass Transform", "MTran", "Create a single mass transform by compounding a set of transforms, like Grasshopper's Compound component but with access to partial results (each step of the mass transformation).", "Braravel", "Transform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transforms", "X", "Set of transformations to compound into a mass transform" + Environment.NewLine + "(X outputs of components that perform transformations like Move, Scale, Rotate, etc.)", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Mass Transform", "mX", "Resulting mass transform", GH_ParamAccess.item);
            pManager.AddTransformParameter("Partial Transforms", "pX", "Partial result transformations (steps) of the mass transform", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<Transform> transforms = new List<Transform>();
            DA.GetDataList(0, transforms);

            // Starting from identity means an empty input gives the identity transform and an
            // empty partial list.
            Transform massXform = Transform.Identity;
            List<Transform> partialXforms = new List<Transform>();

            for (int i = 0; i < transforms.Count; i++)
            {
                // The order of multiplication matters. After inputs T0 and T1 the product is T1 *
                // T0, which applies T0 and then T1 to a point. Swapping the operands would apply
                // them in the opposite order, which changes the result for transforms that do not
                // commute, such as a rotation and a translation.
                massXform = transforms[i] * massXform;
                // Transform is a struct, so the added entry is a snapshot of the product at this
                // step.
                partialXforms.Add(massXform);
            }

            DA.SetData(0, massXform);
            DA.SetDataList(1, partialXforms);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfMTransIcon;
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
            get { return new Guid("7580782c-8ac7-467a-b627-370a60f88e15"); }
        }
    }
}
