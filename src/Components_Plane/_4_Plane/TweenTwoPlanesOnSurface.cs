/*
 * Builds a plane partway between two input planes and places it on a surface. SolveInstance first
 * blends the two orientations: either by turning plane A a fraction of the single rotation that
 * carries it onto plane B, or by blending the X and Y axes directly. It then finds the surface
 * parameters closest to each input origin and blends those. The output origin is the surface point
 * at the blended parameters, carrying the blended axes. The axes are not re-aligned to the surface
 * normal.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Drawing;

namespace Braravel.Components.Components_Plane._4_Plane
{
    public class TweenTwoPlanesOnSurface : GH_Component
    {
        public TweenTwoPlanesOnSurface() : base("Tween Two Planes On Surface", "Twn2PlnsSrf", "Tween between two planes on a surface, if plane origins are not on the surface they will be pulled to it.", "Braravel", "Plane")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane A", "A", "Plane on surface to tween from", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane B", "B", "Plane on surface to tween to", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween plane on", GH_ParamAccess.item);
            // The factor is not clamped. Values outside 0..1 extrapolate both the orientation and
            // the surface parameters beyond the two input planes.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane A, 1.0 = Plane B)", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get Input
            Rhino.Geometry.Plane _iPlane_A = new Rhino.Geometry.Plane();
            DA.GetData(0, ref _iPlane_A);

            Rhino.Geometry.Plane _iPlane_B = new Rhino.Geometry.Plane();
            DA.GetData(1, ref _iPlane_B);

            GH_Surface _gSrf = null;
            // Missing or invalid surface data ends the solve with no output. Every later step
            // needs a surface to evaluate.
            if (!DA.GetData(2, ref _gSrf))
                return;
            if (!_gSrf.IsValid)
                return;
            Rhino.Geometry.Surface _iSrf = null;
            // Converts the Grasshopper surface wrapper into a RhinoCommon Surface so ClosestPoint
            // and PointAt can be called on it.
            _gSrf.CastTo(out _iSrf);
            DA.GetData(2, ref _iSrf);

            double _iF = 0.0;
            DA.GetData(3, ref _iF);

            bool _iQuat = false;
            DA.GetData(4, ref _iQuat);

            // Solve Tween Plane
            Rhino.Geometry.Plane _oPlane_Tween = new Rhino.Geometry.Plane();

            // Linear interp plane origin
            Rhino.Geometry.Point3d A = _iPlane_A.Origin;
            Rhino.Geometry.Point3d B = _iPlane_B.Origin;
            // Straight-line blend of the two origins, for example A=(0,0,0), B=(10,0,0), F=0.25
            // gives (2.5,0,0). This point only anchors the intermediate planes, because the final
            // origin comes from the surface.
            Rhino.Geometry.Vector3d dAB = (B - A) * _iF;
            Rhino.Geometry.Point3d iOrigin = A + dAB;

            // If checked, rotate plane B slightly where angle is close to 0.
            double iAngle = Rhino.Geometry.Vector3d.VectorAngle(_iPlane_A.XAxis, _iPlane_B.XAxis);
            // When the X axes are parallel to within 1e-12 radians, plane B is turned by a tiny
            // angle (in radians) about its own normal. This keeps the two planes from being
            // treated as identical before the quaternion is built.
            if (_iQuat == true && iAngle <= 0.000000000001)
            {
                _iPlane_B.Transform(Rhino.Geometry.Transform.Rotation(0.000001745329252, _iPlane_B.ZAxis, _iPlane_B.Origin));
            }

            if (_iQuat == true)
            {
                // Quaternion interp plane rotation.
                Rhino.Geometry.Plane iPlane_Rotated = new Rhino.Geometry.Plane(_iPlane_A);
                double theta = 0.0;
                Rhino.Geometry.Vector3d axis = new Rhino.Geometry.Vector3d();
                // Takes the rotation that maps A's frame onto B's, split into one angle and one
                // axis.
                Rhino.Geometry.Quaternion q = Rhino.Geometry.Quaternion.Rotation(_iPlane_A, _iPlane_B);
                    q.GetRotation(out theta, out axis);
                    // Angles above pi are rewritten as their negative equivalent so the turn goes
                    // the short way. For example, 3pi/2 becomes -pi/2, and with F=0.5 plane A
                    // turns -pi/4 rather than 3pi/4.
                    theta = theta > Math.PI ? theta - (2.0 * Math.PI) : theta;
                    iPlane_Rotated.Rotate(_iF * theta, axis, iPlane_Rotated.Origin);

                Rhino.Geometry.Plane iPlane_Result = new Rhino.Geometry.Plane(iOrigin, iPlane_Rotated.XAxis, iPlane_Rotated.YAxis);
                _oPlane_Tween = iPlane_Result;
            }
            else
            {
                // Eulerian interp planes x and y axes.
                Rhino.Geometry.Plane iPlane_Mid = new Rhino.Geometry.Plane();
                    // Each axis is blended linearly. The blended vectors are neither unit length
                    // nor perpendicular, so the Plane constructor below rebuilds an orthonormal
                    // frame from them.
                    Rhino.Geometry.Vector3d A_X = _iPlane_A.XAxis; Rhino.Geometry.Vector3d B_X = _iPlane_B.XAxis; Rhino.Geometry.Vector3d dXAB = (B_X - A_X) * _iF; Rhino.Geometry.Vector3d X_Interp = A_X + dXAB;
                    Rhino.Geometry.Vector3d A_Y = _iPlane_A.YAxis; Rhino.Geometry.Vector3d B_Y = _iPlane_B.YAxis; Rhino.Geometry.Vector3d dYAB = (B_Y - A_Y) * _iF; Rhino.Geometry.Vector3d Y_Interp = A_Y + dYAB;
                    iPlane_Mid = new Rhino.Geometry.Plane(iOrigin, X_Interp, Y_Interp);
                    Rhino.Geometry.Vector3d X = Y_Interp;
                    X.Unitize();
                    Rhino.Geometry.Vector3d Y = iPlane_Mid.YAxis;
                    Y.Unitize();
                    // X holds the raw blended Y direction and Y holds the frame's corrected Y
                    // axis. Z = Y + (X - Y)/2 is their midpoint direction, and the frame is turned
                    // so its Y axis points along it, splitting the difference between the two.
                    Rhino.Geometry.Vector3d XY = (X - Y) * 0.5;
                    Rhino.Geometry.Vector3d Z = Y + XY;
                    iPlane_Mid.Transform(Rhino.Geometry.Transform.Rotation(iPlane_Mid.YAxis, Z, iOrigin));

                // Results
                _oPlane_Tween = iPlane_Mid;
            }

            // Plane origin parameters on surface by planes A and B.
                // PlaneA Calcs
                double percentA_U = 0.0;
                double percentA_V = 0.0;
                // The returned success flag is not checked. The u and v values come from the
                // surface's own parameter domain, not from a 0..1 range.
                _iSrf.ClosestPoint(A, out percentA_U, out percentA_V);

                // PlaneB Calcs
                double percentB_U = 0.0;
                double percentB_V = 0.0;
                _iSrf.ClosestPoint(B, out percentB_U, out percentB_V);

                // Parameters of tween plane on Surface.
                double iPercent_U = percentA_U + (percentB_U - percentA_U) * _iF;
                double iPercent_V = percentA_V + (percentB_V - percentA_V) * _iF;

                // Sample point evaluation at tween plane origin by parameters.
                Rhino.Geometry.Point3d _Pt_Tween = _iSrf.PointAt(iPercent_U, iPercent_V);

                // Orient tween plane axes to final plane origin.
                Rhino.Geometry.Plane _oPlaneResult = new Rhino.Geometry.Plane(_Pt_Tween, _oPlane_Tween.XAxis, _oPlane_Tween.YAxis);

            // Set Output
            DA.SetData(0, _oPlaneResult);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwn2PlnsSrfIcon; }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Places the component in the fourth group of its ribbon panel.
                return GH_Exposure.quarternary;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper stores this id in saved definitions to find the component again, so it
            // must stay constant.
            get { return new Guid("a24dd923-a84e-46b8-871b-be901f41f790"); }
        }
    }
}
