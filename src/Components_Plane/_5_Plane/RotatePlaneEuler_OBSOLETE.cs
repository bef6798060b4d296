/*
 * Rotates geometry through three successive turns, each about an axis taken from the plane
 * produced by the turn before it. Out-of-range axis indices are reset to 0 with a remark. The base
 * plane is copied and turned about the chosen axis of that copy, and the result feeds the next
 * stage. All turns pivot on the base origin. The mapping from the base plane to the final plane
 * becomes the output transform. That transform is applied to a duplicate of the geometry when
 * geometry is supplied. The three intermediate planes are output as well.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace Braravel.Components.Components_Plane._5_Plane
{
    public class RotatePlaneEuler_OBSOLETE : GH_Component
    {
        public RotatePlaneEuler_OBSOLETE() : base("Rotate Plane Euler", "RotEuler", "Rotate an object by three plane axes and three angles in degrees, each axis derived from the plane previous.", "Braravel", "Plane")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Geometry is optional, so the component still outputs the planes and the transform
            // when nothing is connected.
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to rotate", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Intial base plane the rotation starts from", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("Axis 1", "A¹", "The first plane axis to rotate around, derived from the inital base plane"+Environment.NewLine+Environment.NewLine+"0 = {x} of the inital base plane"+Environment.NewLine+"1 = {y} of the inital base plane"+Environment.NewLine+"2 = {z} of the inital base plane", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Axis 2", "A²", "The second plane axis to rotate around, derived from the plane rotated around axis 1"+Environment.NewLine+Environment.NewLine+"0 = {x} of the plane rotated around axis 1"+Environment.NewLine+"1 = {y} of the plane rotated around axis 1"+Environment.NewLine+"2 = {z} of the plane rotated around axis 1", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Axis 3", "A³", "The third plane axis to rotate around, derived from the plane rotated around axis 2"+Environment.NewLine+Environment.NewLine+"0 = {x} of the plane rotated around axis 2"+Environment.NewLine+"1 = {y} of the plane rotated around axis 2"+Environment.NewLine+"2 = {z} of the plane rotated around axis 2", GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("Degrees 1", "D¹", "The angle in degrees to rotate around axis 1 (α)", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Degrees 2", "D²", "The angle in degrees to rotate around axis 2 (β)", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Degrees 3", "D³", "The angle in degrees to rotate around axis 3 (γ)", GH_ParamAccess.item, 0.0);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Rotated", "R", "Resulting rotated geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane 1", "Pl¹", "The plane after the rotation around axis 1 (axis 1 is an axis from the initial base plane)", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane 2", "Pl²", "The plane after the rotation around axis 2 (axis 2 is an axis from plane 1)", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane 3", "Pl³", "The plane after the rotation around axis 3 (axis 3 is an axis from plane 2)", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
            // Plane 1 and Plane 2 are hidden from the viewport preview. Plane 3 stays visible.
            pManager.HideParameter(1);
            pManager.HideParameter(2);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get Input
            IGH_GeometricGoo geom = null;
            DA.GetData(0, ref geom);

            Plane iPlane = new Plane(); DA.GetData(1, ref iPlane);
            int iAxis1 = 0; DA.GetData(2, ref iAxis1);
            int iAxis2 = 0; DA.GetData(3, ref iAxis2);
            int iAxis3 = 0; DA.GetData(4, ref iAxis3);
            double iDeg1 = 0.0; DA.GetData(5, ref iDeg1);
            double iDeg2 = 0.0; DA.GetData(6, ref iDeg2);
            double iDeg3 = 0.0; DA.GetData(7, ref iDeg3);

            // Check Index Inputs
            if (iAxis1 < 0 || iAxis1 > 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid axis 1 values are 0,1,2. {x} axis will be used because the current axis 1 value is not in this range.");
                iAxis1 = 0;
            }

            if (iAxis2 < 0 || iAxis2 > 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid axis 2 values are 0,1,2. {x} axis will be used because the current axis 2 value is not in this range.");
                iAxis2 = 0;
            }

            if (iAxis3 < 0 || iAxis3 > 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid axis 3 values are 0,1,2. {x} axis will be used because the current axis 3 value is not in this range.");
                iAxis3 = 0;
            }

            // Solve Rotation
            Vector3d axis1 = new Vector3d();
            Vector3d axis2 = new Vector3d();
            Vector3d axis3 = new Vector3d();

            // Euler 1
            Plane iPlane_Rot_1 = new Plane(iPlane);

            if (iAxis1 == 0)
            {
                // The axis is read from the copy before it is turned. For stage 1 the copy still
                // equals the base plane.
                axis1 = iPlane_Rot_1.XAxis;
            }
            else if (iAxis1 == 1)
            {
                axis1 = iPlane_Rot_1.YAxis;
            }
            else if (iAxis1 == 2)
            {
                axis1 = iPlane_Rot_1.ZAxis;
            }

            // Degrees are converted to radians, for example 90 becomes pi/2. Each turn pivots on
            // the base origin, and since a rotation leaves its pivot fixed, all three planes keep
            // that origin.
            iPlane_Rot_1.Transform(Rhino.Geometry.Transform.Rotation((iDeg1 * (Math.PI/180)), axis1, iPlane.Origin));

            // Euler 2
            Plane iPlane_Rot_2 = new Plane(iPlane_Rot_1);
            
            if (iAxis2 == 0)
            {
                // The axis comes from the plane after turn 1. For example, with WorldXY, turning
                // 90° about Z moves the local X onto world Y, so index 0 here turns about world Y.
                axis2 = iPlane_Rot_2.XAxis;
            }
            else if (iAxis2 == 1)
            {
                axis2 = iPlane_Rot_2.YAxis;
            }
            else if (iAxis2 == 2)
            {
                axis2 = iPlane_Rot_2.ZAxis;
            }

            // Builds on the result of turn 1, so the final orientation depends on the order of the
            // three stages.
            iPlane_Rot_2.Transform(Rhino.Geometry.Transform.Rotation((iDeg2 * (Math.PI / 180)), axis2, iPlane.Origin));

            // Euler 3
            Plane iPlane_Rot_3 = new Plane(iPlane_Rot_2);

            if (iAxis3 == 0)
            {
                axis3 = iPlane_Rot_3.XAxis;
            }
            else if (iAxis3 == 1)
            {
                axis3 = iPlane_Rot_3.YAxis;
            }
            else if (iAxis3 == 2)
            {
                axis3 = iPlane_Rot_3.ZAxis;
            }

            iPlane_Rot_3.Transform(Rhino.Geometry.Transform.Rotation((iDeg3 * (Math.PI / 180)), axis3, iPlane.Origin));

            // Get Input Geometry
            bool geomrec = DA.GetData(0, ref geom);
            // Orients the base plane onto the final plane. This single transform equals the net
            // effect of the three turns, because all of them pivot on the shared origin.
            ITransform xform = new Orientation(iPlane, iPlane_Rot_3);
            IGH_GeometricGoo geom_rot = null;

            if (geomrec && !(geom is null))
            {
                // The duplicate is transformed, so the incoming geometry is left as it was.
                geom_rot = geom.DuplicateGeometry();
                geom_rot = geom_rot.Transform(xform.ToMatrix());
            }

            // Set Output
            DA.SetData(0, geom_rot);
            DA.SetData(1, iPlane_Rot_1);
            DA.SetData(2, iPlane_Rot_2);
            DA.SetData(3, iPlane_Rot_3);
            DA.SetData(4, xform);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfRotEulerIcon; }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get {return new Guid("28772f41-06a2-4f35-a0b0-5cd409200448"); }
        }
    }
}
