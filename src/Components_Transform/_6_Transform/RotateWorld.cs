/*
 * Rotates geometry by three successive rotations, each about an axis of the fixed base plane
 * rather than of the previous result (an extrinsic sequence). The base plane is copied and turned
 * about a base axis, and the result is turned about a second base axis and then a third. Every
 * turn pivots on the base origin. The geometry is moved by an orientation from the base plane to
 * the third plane, and the three intermediate planes are output. Axis indexes outside 0–2 fall
 * back to X with a warning. Degrees are converted to radians.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Collections;
using Rhino.Geometry;

namespace Braravel.Components.Components_Transform._6_Transform
{
    public class RotateWorld : GH_Component
    {
        public RotateWorld()
            : base("Rotate World", "RotWorld", "Rotate an object by three plane axes and three angles in degrees, each axis derived from the initial base planes world.", "Braravel", "Transform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to rotate", GH_ParamAccess.item);
            // This plane supplies the three fixed world axes and the pivot point used by every
            // rotation.
            pManager.AddPlaneParameter("Plane", "Pl", "Intial base plane which defines the {x}, {y}, and {z} world axes", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("Axis 1", "A¹", "The first plane axis to rotate around, derived from the inital base plane" + Environment.NewLine + Environment.NewLine + "0 = {x} of the inital base plane" + Environment.NewLine + "1 = {y} of the inital base plane" + Environment.NewLine + "2 = {z} of the inital base plane", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Axis 2", "A²", "The second plane axis to rotate around, derived from the inital base plane" + Environment.NewLine + Environment.NewLine + "0 = {x} of the inital base plane" + Environment.NewLine + "1 = {y} of the inital base plane" + Environment.NewLine + "2 = {z} of the inital base plane", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Axis 3", "A³", "The third plane axis to rotate around, derived from the inital base plane" + Environment.NewLine + Environment.NewLine + "0 = {x} of the inital base plane" + Environment.NewLine + "1 = {y} of the inital base plane" + Environment.NewLine + "2 = {z} of the inital base plane", GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("Degrees 1", "D¹", "The angle in degrees to rotate around axis 1", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Degrees 2", "D²", "The angle in degrees to rotate around axis 2", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Degrees 3", "D³", "The angle in degrees to rotate around axis 3", GH_ParamAccess.item, 0.0);
            // Geometry is optional, so the planes and the transform can be used without any input
            // geometry. The Rotated output is then null.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Rotated", "R", "Resulting rotated geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane 1", "Pl¹", "The plane after the rotation around axis 1 (axis 1 is an axis from the initial base plane)", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane 2", "Pl²", "The plane after the rotation around axis 2 (axis 2 is an axis from the initial base plane)", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane 3", "Pl³", "The plane after the rotation around axis 3 (axis 3 is an axis from the initial base plane)", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
            // Previews of Plane 1 and Plane 2 are hidden, so by default only the final plane shows
            // in the viewport.
            pManager.HideParameter(1);
            pManager.HideParameter(2);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input

            // Geometry
            IGH_GeometricGoo obj = null;
            DA.GetData(0, ref obj);
            // Rotation
            Plane planeStart = new Plane();
            DA.GetData(1, ref planeStart);
            int axis1 = 0;
            DA.GetData(2, ref axis1);
            int axis2 = 0;
            DA.GetData(3, ref axis2);
            int axis3 = 0;
            DA.GetData(4, ref axis3);
            double degree1 = 0;
            DA.GetData(5, ref degree1);
            double degree2 = 0;
            DA.GetData(6, ref degree2);
            double degree3 = 0;
            DA.GetData(7, ref degree3);

            // Do checking for valid axis numbers
            if (axis1 < 0 || axis1 > 2)
            {
                // An out-of-range index does not stop the solve. It becomes X, and the rotation
                // continues.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid axis 1 values are 0,1,2. {x} axis will be used because the current axis 1 value is not in this range.");
                axis1 = 0;
            }
            if (axis2 < 0 || axis2 > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid axis 2 values are 0,1,2. {x} axis will be used because the current axis 2 value is not in this range.");
                axis2 = 0;
            }
            if (axis3 < 0 || axis3 > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid axis 3 values are 0,1,2. {x} axis will be used because the current axis 3 value is not in this range.");
                axis3 = 0;
            }
            
            // Calculate

            // Axis 1
            Vector3d axis1Vector = new Vector3d();
            Plane planeAxis1 = new Plane(planeStart);
            // Axes are always read from planeStart, never from the plane being rotated. This is
            // the difference from the intrinsic sequence.
            if (axis1 == 0) { axis1Vector = planeStart.XAxis; }
            else if (axis1 == 1) { axis1Vector = planeStart.YAxis; }
            else if (axis1 == 2) { axis1Vector = planeStart.ZAxis; }
            // Degrees are converted to radians, so 90 becomes π/2. The pivot is the base origin,
            // which is the copied plane's origin, so the plane turns in place.
            planeAxis1.Transform(Transform.Rotation((degree1 * (Math.PI / 180)), axis1Vector, planeStart.Origin));

            // Axis 2
            Plane planeAxis2 = new Plane(planeAxis1);
            Vector3d axis2Vector = new Vector3d();
            // The second axis is again a base axis, not an axis of the already rotated plane. For
            // example, on WorldXY with axes 2, 0 and degrees 90, 90, the first step turns X onto
            // world Y. The second step turns about world X and gives X = (0,0,1), Y = (-1,0,0), Z
            // = (0,-1,0). This differs from the result when turning about the plane's own new X.
            if (axis2 == 0) { axis2Vector = planeStart.XAxis; }
            else if (axis2 == 1) { axis2Vector = planeStart.YAxis; }
            else if (axis2 == 2) { axis2Vector = planeStart.ZAxis; }
            // planeAxis2 is a copy of planeAxis1, so this rotation builds on the first one even
            // though its axis is fixed.
            planeAxis2.Transform(Transform.Rotation((degree2 * (Math.PI / 180)), axis2Vector, planeStart.Origin));

            // Axis 3
            Plane planeAxis3 = new Plane(planeAxis2);
            Vector3d axis3Vector = new Vector3d();
            // The third axis is also taken from the base plane, whatever the first two turns did.
            if (axis3 == 0) { axis3Vector = planeStart.XAxis; }
            else if (axis3 == 1) { axis3Vector = planeStart.YAxis; }
            else if (axis3 == 2) { axis3Vector = planeStart.ZAxis; }
            planeAxis3.Transform(Transform.Rotation((degree3 * (Math.PI / 180)), axis3Vector, planeStart.Origin));

            // Transform geometry
            bool validGeometryInput = DA.GetData(0, ref obj);
            // The Orientation maps the base plane onto the third plane. The origins match, so this
            // is the same rigid rotation as the three steps combined.
            ITransform itrans = new Grasshopper.Kernel.Types.Transforms.Orientation(planeStart, planeAxis3);
            IGH_GeometricGoo resultantGeometry = null;
            // Geometry is transformed only when input 0 actually supplied an item. Otherwise null
            // is output while the planes and the transform are still produced.
            if ((validGeometryInput) && (obj != null))
            {
                // The rotation is applied to a duplicate, so the input geometry is left as it was.
                resultantGeometry = obj.DuplicateGeometry();
                resultantGeometry = resultantGeometry.Transform(itrans.ToMatrix());
            }
            
            // Output
            DA.SetData(0, resultantGeometry);
            // Each stage's plane is output, so each step of the sequence can be checked
            // separately.
            DA.SetData(1, planeAxis1);
            DA.SetData(2, planeAxis2);
            DA.SetData(3, planeAxis3);
            // The transform is output even with no geometry, so it can be applied to other objects
            // later.
            DA.SetData(4, itrans);            
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfRotXYZIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this GUID in saved definitions, so it must
            // stay the same.
            get { return new Guid("ebd8f6dc-5e52-40ce-84a9-5b4978fe6c52"); }
        }
    }
}
