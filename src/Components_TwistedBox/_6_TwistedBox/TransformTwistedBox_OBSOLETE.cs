/*
 * Applies a Grasshopper transform to one twisted box. It reads the box's eight corners, transforms
 * each corner separately, and builds a new twisted box from the transformed corners. The input box
 * is left as it was.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;
using System.Collections.Generic;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class TransformTwistedBox_OBSOLETE : GH_Component
    {
        public TransformTwistedBox_OBSOLETE() : base("Transform Twisted Box", "TranTBox", "Transform a twisted box (because twisted boxes do not work with regular transform components like Move, Scale, Rotate, etc).", "Braravel", "Twisted Box") { }
        
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Parameter_TwistedBox param1 = new Parameter_TwistedBox();
            pManager.AddParameter(param1, "Twisted Box", "TB", "Twisted Box to transform", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data (X output of components that perform transformations like Move, Scale, Rotate, etc.)", GH_ParamAccess.item);
            
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param1 = new Parameter_TwistedBox();
            pManager.AddParameter(param1, "Transformed", "T", "Resulting transformed twisted box", GH_ParamAccess.item);
            
        }
        
        /// <summary>
        /// The result depends only on the corner positions. Corner i of the input becomes element i
        /// of the list used to build the output box.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_TwistedBox TBox = new GH_TwistedBox();
            DA.GetData(0, ref TBox);

            Transform X = new Transform();
            DA.GetData(1, ref X);

            List <Point3d> box_pts = new List<Point3d>();
            for (int i = 0; i < 8; i++)
            {
                Point3d pt = TBox.Corner(i);
                box_pts.Add(pt);
            }

            List<Point3d> box_pts_x = new List<Point3d>();
            // Each corner is transformed on its own, so the output box follows wherever X sends
            // those eight points.
            for (int i = 0; i < 8; i++)
            {
                Point3d pt = box_pts[i];
                pt.Transform(X);
                box_pts_x.Add(pt);
            }

            // The new box is built from the transformed corners, with no reference kept to the
            // input box.
            GH_TwistedBox GH_TB_x = new GH_TwistedBox(box_pts_x);

            DA.SetData(0, GH_TB_x);
            
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTranTBoxIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        
        public override Guid ComponentGuid
        {
            get { return new Guid("8940b8b9-24da-46e5-a1fd-0c1de133f7be"); }
        }
    }
}
