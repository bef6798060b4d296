/*
 * Applies one transform repeatedly to a geometry, each step acting on the result of the previous
 * one, so step k holds the geometry moved by the transform k times. The output is either every
 * stage, starting with an untransformed copy, or only the final stage. The input geometry is
 * duplicated before any transform is applied.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Transform._3_Transform
{
    public class RecursiveTransform : GH_Component
    {
        public RecursiveTransform()
            : base("Recursive Transform", "ReTrans", "Recursively transform geometry to get a self-referential step sequence of transformed geometry.", "Braravel", "Transform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to recursively transform", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation that will be used to transform the geometry at each recursive step" + Environment.NewLine + "(X outputs of components that perform transformations like Move, Scale, Rotate, etc.)" + Environment.NewLine + Environment.NewLine + "Use Braravel's Mass Transform component or Grasshopper's Compound component to combine multiple transformations into one transform to use in this input, so multiple transformations can affect the geometry." + Environment.NewLine + Environment.NewLine + "(*Be extra careful with transformations such as scaling as recursively scaling with many steps can quickly generate extremely large or small sized geometry, which may freeze Grasshopper)", GH_ParamAccess.item);

            // With the default of 5 steps and Last set to False, the output has six items, because
            // the untransformed copy comes first.
            pManager.AddIntegerParameter("Steps", "N", "Number of recursive transformation steps", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("Last", "L", "If True, only the last step of the recursive transform is calculated and output." + Environment.NewLine + "If False, every step of the recursive transform is calculated and output.", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Transformed", "T", "Resulting recursively transformed geometry", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            IGH_GeometricGoo geometry = null;
            DA.GetData(0, ref geometry);

            Transform transform = new Transform();
            DA.GetData(1, ref transform);

            int steps = 0;
            DA.GetData(2, ref steps);

            bool last = false;
            DA.GetData(3, ref last);

            var geoms = new List<IGH_GeometricGoo>();

            var transformation = transform;
            // In full mode the first output is step 0, a copy of the input, so N steps give N + 1
            // items.
            if (!last) { geoms.Add(geometry.DuplicateGeometry()); }
            // lastGeom is a working duplicate that every step transforms further, which keeps the
            // transforms off the goo read from the input.
            var lastGeom = geometry.DuplicateGeometry();
            // With zero or negative steps the loop does not run, so the output is a single copy of
            // the input in either mode.
            for (var i = 0; i < steps; i++)
            {
                lastGeom.Transform(transformation);
                if (!last)
                {
                    // The duplicate fixes this step's result in the output while lastGeom goes on
                    // to the next step. Adding lastGeom itself would put the same object into the
                    // list once per step.
                    var geom = lastGeom.DuplicateGeometry();
                    geoms.Add(geom);
                }
            }
            // In Last mode no intermediate copies are made; the working copy itself, after all N
            // steps, is the only output.
            if (last) { geoms.Add(lastGeom); }
            DA.SetDataList(0, geoms);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfReTransIcon;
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
            get { return new Guid("59c7ff9d-38ed-4420-9d1f-88d931594cfd"); }
        }
    }
}
