/*
 * Transforms a twisted box by moving its eight corner points one by one and building a new twisted
 * box from them in the same corner order. The box is rebuilt only from corner positions, so any
 * transform supplied on the X input can reach it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;
using SquishyXMorphs;

namespace Braravel.Components.Components_Transform._7_Transform
{
    public class TransformTwistedBox : GH_Component
    {
        public TransformTwistedBox() : base("Transform Twisted Box", "TranTBox", "Transform a twisted box (because twisted boxes do not work with regular transform components like Move, Scale, Rotate, etc).", "Braravel", "Transform") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Parameter_TwistedBox twistedBoxParam = new Parameter_TwistedBox();
            pManager.AddParameter(twistedBoxParam, "Twisted Box", "TB", "Twisted Box to transform", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation that will be used to transform the twisted box" + Environment.NewLine +
                "(X outputs of components that perform transformations like Move, Scale, Rotate, etc.)", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox twistedBoxParam = new Parameter_TwistedBox();
            pManager.AddParameter(twistedBoxParam, "Transformed", "T", "Resulting transformed twisted box", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_TwistedBox twistedBox = new GH_TwistedBox();
            DA.GetData(0, ref twistedBox);
            Transform transform = new Transform();
            DA.GetData(1, ref transform);
            List<Point3d> originalCorners = new List<Point3d>();
            // Corners are read by index 0 to 7 so the new box receives them in the same order and
            // keeps its face layout.
            for (int i = 0; i < 8; i++)
            {
                Point3d point = twistedBox.Corner(i);
                originalCorners.Add(point);
            }
            List<Point3d> transformedCorners = new List<Point3d>();
            for (int i = 0; i < 8; i++)
            {
                Point3d point = originalCorners[i];
                // Point3d is a value type, so only this local copy changes and the input twisted
                // box is left as it was. For example, a translation of (0,0,5) raises every
                // corner's z by 5.
                point.Transform(transform);
                transformedCorners.Add(point);
            }
            // The box is rebuilt from free corner positions, so a non-uniform scale or shear that
            // distorts its faces is carried through as it is.
            GH_TwistedBox transformedTwistedBox = new GH_TwistedBox(transformedCorners);
            DA.SetData(0, transformedTwistedBox);
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfTranTBoxIcon; }
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        public override Guid ComponentGuid
        {
            get { return new Guid("cd1f44a0-322e-4f84-a3e4-1263d68a22ca"); }
        }
    }
}
