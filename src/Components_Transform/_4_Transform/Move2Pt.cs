/*
 * Translates one optional geometry by the vector from point A to point B, and also outputs that
 * vector and the matching translation transform. The vector and transform are output even when no
 * geometry arrives; in that case the moved output is null.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Transform._4_Transform
{
    public class Move2Pt : GH_Component
    {
        public Move2Pt() : base("Move To Point", "Move2Pt", "Move (translate) an object from one point to another.", "Braravel", "Transform") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to move (translate)", GH_ParamAccess.item);
            pManager.AddPointParameter("Point A", "A", "Point to move from", GH_ParamAccess.item);
            pManager.AddPointParameter("Point B", "B", "Point to move to", GH_ParamAccess.item);
            pManager[0].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Moved", "M", "Resulting moved (translated) geometry", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector", "V", "Movement (translation) vector", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.IGH_GeometricGoo geometry = null;
            Point3d pointA = new Point3d();
            Point3d pointB = new Point3d();
            DA.GetData(0, ref geometry);
            DA.GetData(1, ref pointA);
            DA.GetData(2, ref pointB);
            // Records whether the optional geometry input delivered an item. Together with the
            // null check below, it decides whether a moved copy is produced.
            bool validGeometryInput = DA.GetData(0, ref geometry);
            // The vector runs from A to B. For example, A = (1,2,0) and B = (4,6,0) give (3,4,0).
            Vector3d translation = (pointB - pointA);
            // The transform wrapper is built once. Its matrix moves the copy, and the wrapper
            // itself becomes the X output.
            Grasshopper.Kernel.Types.Transforms.ITransform transform = new Grasshopper.Kernel.Types.Transforms.Translation(translation);
            Grasshopper.Kernel.Types.IGH_GeometricGoo movedGeometry = null;
            if (validGeometryInput == true && geometry is object)
            {
                // The geometry is duplicated so the transform acts on a copy rather than on the
                // incoming item.
                movedGeometry = geometry.DuplicateGeometry();
                // A zero vector skips the transform and returns the duplicate unchanged, so A
                // equal to B still yields a moved output.
                if (translation.IsZero == false) { movedGeometry = movedGeometry.Transform(transform.ToMatrix()); }
            }
            DA.SetData(0, movedGeometry);
            DA.SetData(1, translation);
            DA.SetData(2, transform);
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfMove2PtIcon; }
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        public override Guid ComponentGuid
        {
            get { return new Guid("97aabe15-99df-452d-ab10-fc3303107bed"); }
        }
    }
}
