/*
 * Builds a twisted box spanning two corner points, aligned to a chosen plane. Both points are
 * first expressed in the plane's own coordinates. The smaller and larger value on each axis then
 * become the box intervals, and the resulting box's eight corners seed the twisted box output.
 */
using System;
using System.Linq;
using Braravel.Properties;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._5_TwistedBox
{
    public class _2PtTwistedBox : GH_Component
    {
        public _2PtTwistedBox()
            : base(
                "2Pt Twisted Box",
                "2PtTBox",
                "Create a twisted box defined by 2 points.",
                "Braravel",
                "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point A", "A", "First corner", GH_ParamAccess.item);
            pManager.AddPointParameter("Point B", "B", "Second corner", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane", GH_ParamAccess.item, Plane.WorldXY);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox param_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(param_TwistedBox, "Twisted Box", "TB", "Resulting 2Pt twisted box", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d _ptA = new Point3d();
            DA.GetData(0, ref _ptA);
            Point3d _ptB = new Point3d();
            DA.GetData(1, ref _ptB);
            Plane _plane = new Plane();
            DA.GetData(2, ref _plane);

            // Remapping must happen before the intervals are formed, because the Box constructor
            // reads the intervals as coordinates along the plane's axes rather than in world
            // space.
            _plane.RemapToPlaneSpace(_ptA, out _ptA);
            _plane.RemapToPlaneSpace(_ptB, out _ptB);

            // Min and max make each interval increasing whatever the order of A and B. With a
            // world XY plane, A = (3,0,0) and B = (1,2,5) give X 1 to 3, Y 0 to 2 and Z 0 to 5.
            // Points sharing a coordinate give a zero-length interval and a flat box.
            Interval _x = new Interval(Math.Min(_ptA.X, _ptB.X), Math.Max(_ptA.X, _ptB.X));
            Interval _y = new Interval(Math.Min(_ptA.Y, _ptB.Y), Math.Max(_ptA.Y, _ptB.Y));
            Interval _z = new Interval(Math.Min(_ptA.Z, _ptB.Z), Math.Max(_ptA.Z, _ptB.Z));

            Box _box = new Box(_plane, _x, _y, _z);
            // Corner order is that of Box.GetCorners, and the twisted box keeps it unchanged.
            Point3d[] _corners = _box.GetCorners();

            SquishyXMorphs.GH_TwistedBox _result = new SquishyXMorphs.GH_TwistedBox(_corners);

            DA.SetData(0, _result);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.Pf2PtTBoxIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("843f798b-cdde-492a-93d5-a57dc6391d40"); }
        }
    }
}
