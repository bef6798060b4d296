/*
 * Interpolates between two planes by a factor and moves geometry to the interpolated plane. The
 * origin moves in a straight line between the two plane origins. The orientation turns by the same
 * fraction of the single quaternion rotation that takes the first plane's axes to the second's.
 * The resulting plane drives an orientation transform from the first plane, which is applied to
 * the optional geometry. The quaternion's full axis and angle are output too. The factor is not
 * limited, so values below 0 or above 1 carry both the move and the turn past the two planes.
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
    public class RotateQuaternion : GH_Component
    {
        public RotateQuaternion()
            : base("Rotate Quaternion", "RotQuat", "Rotate an object from one plane to another by a rotation factor, derived from quaternion rotation.", "Braravel", "Transform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to rotate", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane 1", "Pl¹", "Plane the rotation starts from", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddPlaneParameter("Plane 2", "Pl²", "Plane the rotation ends at", GH_ParamAccess.item, Plane.WorldYZ);
            // Factor 0 reproduces Plane 1 and factor 1 reproduces Plane 2. The default of 0.5
            // gives the halfway plane.
            pManager.AddNumberParameter("Factor", "F", "Rotation factor (0.0 = Plane Pl¹, 1.0 = Plane Pl²)", GH_ParamAccess.item, 0.5);
            // Geometry is optional, so the plane, axis, angle and transform are produced without
            // any input geometry.
            pManager[0].Optional = true;
            pManager.HideParameter(1);
            pManager.HideParameter(2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Rotated", "R", "Resulting rotated geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "The quaternion plane at the rotation factor", GH_ParamAccess.item);
            pManager.AddVectorParameter("Axis", "A", "The quaternion rotation axis vector", GH_ParamAccess.item);
            pManager.AddNumberParameter("Degree", "D", "The quaternion rotation angle in degrees", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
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
            Plane planeEnd = new Plane();
            DA.GetData(2, ref planeEnd);
            double factor = 0.0;
            DA.GetData(3, ref factor);

            // Calculate
            Plane planeResult = new Plane();

            // Factor vector amount
            Point3d planeStartOrigin = planeStart.Origin;
            Point3d planeEndOrigin = planeEnd.Origin;
            // Linear interpolation of the position. For example, origins (0,0,0) and (10,0,0) with
            // a factor of 0.5 give an offset of (5,0,0).
            Vector3d factorVector = (planeEndOrigin - planeStartOrigin) * factor;

            // Factor rotation amount
            Point3d factorOrigin = planeStartOrigin + factorVector;
            // planeFactor is a copy of the start plane and is rotated about its own origin, so
            // only its axes change. Its position is replaced by factorOrigin below.
            Plane planeFactor = new Plane(planeStart);
            double factorAngle = 0;
            Vector3d factorAxis = new Vector3d();
            Quaternion quat = Quaternion.Rotation(planeStart, planeEnd);
            // The quaternion is broken into an axis and an angle in radians, so the rotation can
            // be scaled by the factor.
            quat.GetRotation(out factorAngle, out factorAxis);
            // Angles above π are shifted by -2π, so the turn goes the short way round. For
            // example, 270° becomes -90°, and a factor of 0.5 then turns -45° instead of 135°.
            factorAngle = factorAngle > Math.PI ? factorAngle - (2 * Math.PI) : factorAngle;
            // Only the fraction factor × angle is applied, so factor 1 gives the full rotation and
            // the end plane's axes.
            planeFactor.Rotate(factor * factorAngle, factorAxis, planeFactor.Origin);

            // Create resultant plane (for geometry manipulation)
            Plane planeResultant = new Plane(factorOrigin, planeFactor.XAxis, planeFactor.YAxis);

            // Result
            planeResult = planeResultant;

            // Transform geometry
            bool validGeometryInput = DA.GetData(0, ref obj);
            // The Orientation maps the start plane onto the interpolated plane. This combines the
            // partial rotation and the move in one transform.
            ITransform itrans = new Grasshopper.Kernel.Types.Transforms.Orientation(planeStart, planeResult);
            IGH_GeometricGoo resultantGeometry = null;
            if ((validGeometryInput) && (obj != null))
            {
                resultantGeometry = obj.DuplicateGeometry();
                resultantGeometry = resultantGeometry.Transform(itrans.ToMatrix());
            }

            // Output
            DA.SetData(0, resultantGeometry);
            DA.SetData(1, planeResult);
            DA.SetData(2, factorAxis);
            // Degree is the full quaternion angle after the short-way shift, converted to degrees.
            // It is not scaled by the factor. The axis output is likewise the full rotation axis.
            DA.SetData(3, factorAngle * 180 / Math.PI);
            // The transform is output even with no geometry, so it can be applied to other objects
            // later.
            DA.SetData(4, itrans);            
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfRotQuatIcon;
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
            get { return new Guid("d569438d-95f1-4cd6-8c5d-94b7f6a05d89"); }
        }
    }
}
