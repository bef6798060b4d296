/*
 * Builds a twisted box from a plane and three sizes by making an ordinary Rhino box centered on
 * the plane origin and handing its eight corners to the twisted box type. Each size is used as a
 * half-extent along the plane's matching axis, and the result is emitted as a single item.
 */
using System;
using Braravel.Properties;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._5_TwistedBox
{
    public class CenterTwistedBox : GH_Component
    {
        public CenterTwistedBox()
            : base(
                "Center Twisted Box",
                "CenTBox",
                "Create a twisted box centered on a plane.",
                "Braravel",
                "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The plane defaults to world XY and each size defaults to 1, so a component with
            // nothing wired in still yields a box spanning -1 to 1 on every axis.
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Size X", "X", "Size of twisted box in {x} direction", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Size Y", "Y", "Size of twisted box in {y} direction", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Size Z", "Z", "Size of twisted box in {z} direction", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox param_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(param_TwistedBox, "Twisted Box", "TB", "Resulting center twisted box", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane _plane = new Plane();
            DA.GetData(0, ref _plane);
            double _x = 0;
            DA.GetData(1, ref _x);
            double _y = 0;
            DA.GetData(2, ref _y);
            double _z = 0;
            DA.GetData(3, ref _z);

            // Each size becomes a symmetric interval around the plane origin, so the input acts as
            // a half-extent: X = 1 gives the interval from -1 to 1, a width of 2.
            Interval _xI = new Interval(-_x, _x);
            Interval _yI = new Interval(-_y, _y);
            Interval _zI = new Interval(-_z, _z);

            // A negative size produces a reversed interval, such as 2 to -2 for X = -2; flipping
            // it to -2 to 2 gives the same box as the positive size. A size of zero gives a
            // zero-length interval.
            _xI.MakeIncreasing();
            _yI.MakeIncreasing();
            _zI.MakeIncreasing();

            Box _box = new Box(_plane, _xI, _yI, _zI);
            // Corners come out in the order Box.GetCorners lists them, and the twisted box is
            // built from that array as is, so its corner indices follow this order.
            Point3d[] _corners = _box.GetCorners();

            SquishyXMorphs.GH_TwistedBox _result = new SquishyXMorphs.GH_TwistedBox(_corners);

            DA.SetData(0, _result);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.PfCenTBoxIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("40e29f6b-6401-4037-b1b0-505483a8eeca"); }
        }
    }
}
