/*
 * Moves one geometry item by the vector from Point A to Point B, and outputs the moved copy, the
 * vector and the translation as a transform. The vector and the transform are built and output on
 * every solve. The moved result depends on geometry having been supplied: Geometry is optional, so
 * without it the Moved output is null.
 */
using System;
using System.Drawing;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Braravel.Properties;

namespace Braravel.Components.Components_Point._4_Point
{
    public class Move2Pt_OBSOLETE : GH_Component
    {
        public Move2Pt_OBSOLETE() : base("Move 2Pt", "Move2Pt", "Translate (Move) an object from one point to another.", "Braravel", "Point") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to move", GH_ParamAccess.item);
            pManager.AddPointParameter("Point A", "A", "Point to move from", GH_ParamAccess.item);
            pManager.AddPointParameter("Point B", "B", "Point to move to", GH_ParamAccess.item);
            pManager[0].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Moved", "M", "Resulting moved geometry", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector", "V", "Translation (Move) vector", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input
            IGH_GeometricGoo iGeo = null;
            DA.GetData(0, ref iGeo);
            Point3d pa = new Point3d();
            DA.GetData(1, ref pa);
            Point3d pb = new Point3d();
            DA.GetData(2, ref pb);
            // A second read of the first input, kept only for its return value, which is true when
            // geometry data was obtained.
            Boolean connectedInput1 = DA.GetData(0, ref iGeo);

            // Initialization
            Vector3d move = pb - pa; // Vector
            // The translation wraps the vector as a Grasshopper transform, and ToMatrix below
            // turns it into the Rhino matrix that geometry transforms take. Example: A (1,2,0) and
            // B (4,6,0) give a move of (3,4,0).
            ITransform tran = new Translation(move); // Move
            IGH_GeometricGoo moved = null; // Define instance
            if (connectedInput1 && iGeo != null) // Input1 connection requirement
            {
                // Duplicating first means the transform acts on a copy rather than on the incoming
                // goo instance.
                moved = iGeo.DuplicateGeometry(); // Use defined Input
                // A zero vector (A equal to B) returns the duplicate untouched and skips a
                // transform that would do nothing.
                if (!move.IsZero) // Not moved requirement
                {
                    moved = moved.Transform(tran.ToMatrix()); // Perform move 
                }
            }

            // Output
            DA.SetData(0, moved);
            DA.SetData(1, move);
            DA.SetData(2, tran);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfMove2PtIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("26aed7ee-a649-4888-9ec4-e39c3e415e0d"); }
        }
    }
}
