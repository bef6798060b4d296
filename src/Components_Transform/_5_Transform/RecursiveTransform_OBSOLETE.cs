/*
 * Applies one transform over and over to a single geometry item and outputs either every step or
 * only the final one. SolveInstance reads the geometry, the transform, the step count and the Last
 * flag. It then transforms a duplicate of the input once per step, so the incoming item itself is
 * never transformed. With Last false, the list holds the untouched input followed by one copy per
 * step, giving count + 1 items. With Last true, it holds only the copy after all steps. The
 * component is registered as hidden.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Transform._5_Transform
{
    public class RecursiveTransform_OBSOLETE : GH_Component
    {
        public RecursiveTransform_OBSOLETE()
            : base("Recursive Transform", "ReTrans", "Recursively transform geometry to get a self-referential step sequence of transformed geometry.", "Braravel", "Transform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to recursively transform", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation that will be used to transform the geometry at each recursive step" + Environment.NewLine + "(X outputs of components that perform transformations like Move, Scale, Rotate, etc.)" + Environment.NewLine + Environment.NewLine + "Use Braravel's Mass Transform component or Grasshopper's Compound component to combine multiple transformations into one transform to use in this input, so multiple transformations can affect the geometry." + Environment.NewLine + Environment.NewLine + "(*Be extra careful with transformations such as scaling as recursively scaling with many steps can quickly generate extremely large or small sized geometry, which may freeze Grasshopper)", GH_ParamAccess.item);
            // Count defaults to 5. Zero or a negative value skips the loop, so the output is a
            // single untransformed copy whichever way Last is set.
            pManager.AddIntegerParameter("Count", "C", "Number of recursive transformation steps", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("Last", "L", "If True, only the last step of the recursive transform is calculated and output." + Environment.NewLine + "If False, every step of the recursive transform is calculated and output.", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Transformed", "T", "Resulting recursively transformed geometry", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Input
            IGH_GeometricGoo obj = null;
            DA.GetData(0, ref obj);
            Transform trans = new Transform();
            DA.GetData(1, ref trans);
            int count = 0;
            DA.GetData(2, ref count);
            bool last = false;
            DA.GetData(3, ref last);

            // Calculate
            List<IGH_GeometricGoo> resultantGeometry = new List<IGH_GeometricGoo>();
            // The same transform is used at every step, so step n is the transform applied n
            // times. For example, a move of 10 along X with a count of 3 gives offsets 0, 10, 20
            // and 30 when Last is false.
            Transform transStep = trans;
            // Step zero, the untransformed input, is output only when every step is listed.
            if (!last) { resultantGeometry.Add(obj.DuplicateGeometry()); }
            // geom is the one working copy that every step acts on, so the steps build up on each
            // other.
            IGH_GeometricGoo geom = obj.DuplicateGeometry();
            for (int i = 0; i < count; i++)
            {
                geom.Transform(transStep);
                if (!last)
                {
                    // A duplicate is stored because geom keeps being changed by later steps, which
                    // would otherwise alter entries already in the list.
                    IGH_GeometricGoo dup = geom.DuplicateGeometry();
                    resultantGeometry.Add(dup);
                }
            }
            // With Last true, the working copy is output directly after the loop, since nothing
            // changes it afterwards.
            if (last) { resultantGeometry.Add(geom); }
                        
            // Output
            DA.SetDataList(0, resultantGeometry);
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
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so it must stay
        /// the same.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("a8330b3c-31f0-427e-9fc9-142243e5250e");
            }
        }
    }
}
