/*
 * Offsets a plane along any chosen combination of its own X, Y and Z axes, and outputs a list of
 * planes. Each selected axis gives a separate copy of the input plane moved by the distance along
 * that axis. Copies are never combined, so selecting X and Y gives two planes, not one diagonal
 * offset. With Both Sides on, each axis also gives a copy moved the same distance the opposite
 * way. If no axis is selected, the input plane is passed through unchanged.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_Plane._5_Plane
{
    public class OffsetPlane_OBSOLETE : GH_Component
    {
        public OffsetPlane_OBSOLETE() : base("Offset Plane", "OffPln", "Offset a plane by specified axes with the option of offsetting both sides.", "Braravel", "Plane")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
                pManager.AddPlaneParameter("Plane", "Pl", "Plane to offset", GH_ParamAccess.item);
                pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1.0);
                // With Both Sides off, only the positive direction of each selected axis is used.
                // A negative distance moves every copy the opposite way.
                pManager.AddBooleanParameter("Both Sides", "B", "Offset both sides", GH_ParamAccess.item, false);
                pManager.AddBooleanParameter("Offset X", "X", "Offset by plane X direction", GH_ParamAccess.item, false);
                pManager.AddBooleanParameter("Offset Y", "Y", "Offset by plane Y direction", GH_ParamAccess.item, false);
                pManager.AddBooleanParameter("Offset Z", "Z", "Offset by plane Z direction", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
                pManager.AddPlaneParameter("Offset", "O", "Resulting offset plane", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get Input
            Rhino.Geometry.Plane _iPlane = new Rhino.Geometry.Plane();
            DA.GetData(0, ref _iPlane);

            double _iDist = 0.0;
            DA.GetData(1, ref _iDist);

            bool _iBoth = false;
            DA.GetData(2, ref _iBoth);

            bool _iX = false;
            DA.GetData(3, ref _iX);

            bool _iY = false;
            DA.GetData(4, ref _iY);

            bool _iZ = false;
            DA.GetData(5, ref _iZ);

            // Solve Offset
            List<Rhino.Geometry.Plane> _oPlanesOff = new List<Rhino.Geometry.Plane>();

            // Output order is X+, X-, Y+, Y-, Z+, Z-, skipping any axis that is off. With all
            // three axes on this gives six planes, for example ±2 along each axis when D=2.
            if (_iBoth == true)
            {
                if (_iX == true)
                {
                    Rhino.Geometry.Plane oPlanes_X_Up = new Rhino.Geometry.Plane(_iPlane);
                    // Every translation uses the input plane's axes, not a previously offset copy,
                    // so offsets never accumulate between axes.
                    oPlanes_X_Up.Transform(Rhino.Geometry.Transform.Translation(_iPlane.XAxis * _iDist));
                    _oPlanesOff.Add(oPlanes_X_Up);

                    Rhino.Geometry.Plane oPlanes_X_Dn = new Rhino.Geometry.Plane(_iPlane);
                    oPlanes_X_Dn.Transform(Rhino.Geometry.Transform.Translation(_iPlane.XAxis * -_iDist));
                    _oPlanesOff.Add(oPlanes_X_Dn);
                }

                if (_iY == true)
                {
                    Rhino.Geometry.Plane oPlanes_Y_Up = new Rhino.Geometry.Plane(_iPlane);
                    oPlanes_Y_Up.Transform(Rhino.Geometry.Transform.Translation(_iPlane.YAxis * _iDist));
                    _oPlanesOff.Add(oPlanes_Y_Up);

                    Rhino.Geometry.Plane oPlanes_Y_Dn = new Rhino.Geometry.Plane(_iPlane);
                    oPlanes_Y_Dn.Transform(Rhino.Geometry.Transform.Translation(_iPlane.YAxis * -_iDist));
                    _oPlanesOff.Add(oPlanes_Y_Dn);
                }

                if (_iZ == true)
                {
                    Rhino.Geometry.Plane oPlanes_Z_Up = new Rhino.Geometry.Plane(_iPlane);
                    oPlanes_Z_Up.Transform(Rhino.Geometry.Transform.Translation(_iPlane.ZAxis * _iDist));
                    _oPlanesOff.Add(oPlanes_Z_Up);

                    Rhino.Geometry.Plane oPlanes_Z_Dn = new Rhino.Geometry.Plane(_iPlane);
                    oPlanes_Z_Dn.Transform(Rhino.Geometry.Transform.Translation(_iPlane.ZAxis * -_iDist));
                    _oPlanesOff.Add(oPlanes_Z_Dn);
                }

                // With no axis chosen, the list would otherwise be empty, so the input plane is
                // returned as the only item.
                if (_iX == false && _iY == false && _iZ == false)
                {
                    _oPlanesOff.Add(_iPlane);
                }
            }

            // Kept as a separate test rather than an else. Because the flag is boolean, exactly
            // one of the two blocks runs.
            if (_iBoth == false)
            {
                if (_iX == true)
                {
                    Rhino.Geometry.Plane oPlanes_X = new Rhino.Geometry.Plane(_iPlane);
                    oPlanes_X.Transform(Rhino.Geometry.Transform.Translation(_iPlane.XAxis * _iDist));
                    _oPlanesOff.Add(oPlanes_X);
                }

                if (_iY == true)
                {
                    Rhino.Geometry.Plane oPlanes_Y = new Rhino.Geometry.Plane(_iPlane);
                    oPlanes_Y.Transform(Rhino.Geometry.Transform.Translation(_iPlane.YAxis * _iDist));
                    _oPlanesOff.Add(oPlanes_Y);
                }

                // Z is the only axis enabled by default, so an untouched component yields the
                // plane moved along its normal by 1.0.
                if (_iZ == true)
                {
                    Rhino.Geometry.Plane oPlanes_Z = new Rhino.Geometry.Plane(_iPlane);
                    oPlanes_Z.Transform(Rhino.Geometry.Transform.Translation(_iPlane.ZAxis * _iDist));
                    _oPlanesOff.Add(oPlanes_Z);
                }

                // Same fallback as the two-sided case: the output holds only the unmoved input
                // plane.
                if (_iX == false && _iY == false && _iZ == false)
                {
                    _oPlanesOff.Add(_iPlane);
                }
            }

            // Set Output
            DA.SetDataList(0, _oPlanesOff);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfOffPlnIcon; }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component off the ribbon. Definitions that already
                // contain it can still load it by its id.
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get {return new Guid("b7da9415-6527-46f0-b82d-4c4d4b206a2b"); }
        }
    }
}
