/*
 * Averages points taken from a twisted box, chosen by an integer mode. The eight corners give one
 * center, the twelve edges give twelve midpoints, and the six faces give six vertex averages. Edge
 * and face layouts match those of the deconstruct component, so the n-th center lines up with the
 * n-th edge or face it produces. Every result, even the single corner average, goes out through
 * one point list.
 */
using System;
using System.Collections.Generic;
using Braravel.Properties;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._7_TwistedBox
{
    public class TwistedBoxCenters : GH_Component
    {
        public TwistedBoxCenters()
            : base(
                "Twisted Box Centers",
                "TBoxCents",
                "Find the center point (average) of a twisted boxes corner points, edge lines, or face polylines.",
                "Braravel",
                "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox param_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(param_TwistedBox, "Twisted Box", "TB", "Twisted Box to find center point (average) of", GH_ParamAccess.item);
            // The mode defaults to 0, which selects the corner average.
            pManager.AddIntegerParameter("Center Type", "T", "Determines which parts of the twisted box to get the center point (average) of" + Environment.NewLine + Environment.NewLine +
                "0 = Corner Points" + Environment.NewLine +
                "1 = Edge Lines" + Environment.NewLine +
                "2 = Face Polylines", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Center", "C", "The center point (average) of the selected twisted box parts" + Environment.NewLine + Environment.NewLine +
                "Use Braravel's Twisted Box Volume component to get the volumetric center point", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SquishyXMorphs.GH_TwistedBox _box = new SquishyXMorphs.GH_TwistedBox();
            DA.GetData(0, ref _box);
            int _centerType = 0;
            DA.GetData(1, ref _centerType);

            // Modes outside 0 to 2 raise a warning and fall back to 0 rather than failing, so a
            // value such as 3 yields the single corner average.
            if (_centerType < 0 || _centerType > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid center type values are 0,1,2. Corner Points center type will be used because the current center value is not in this range.");
                _centerType = 0;
            }

            // Collects the output of whichever branch runs, so it ends up holding one, twelve or
            // six points.
            List<Point3d> _centers = new List<Point3d>();
            if (_centerType == 0)
            {
                List<Point3d> _corners = new List<Point3d>();
                _corners.Add(_box.Corner(0));
                _corners.Add(_box.Corner(1));
                _corners.Add(_box.Corner(2));
                _corners.Add(_box.Corner(3));
                _corners.Add(_box.Corner(4));
                _corners.Add(_box.Corner(5));
                _corners.Add(_box.Corner(6));
                _corners.Add(_box.Corner(7));

                // Corners are summed as points and then divided by 8, giving a plain vertex
                // average. For a box with corners at 0 and 2 on each axis, the sum is (8,8,8) and
                // the center is (1,1,1).
                Point3d _center = new Point3d(0, 0, 0);

                for (int i = 0; i < 8; i++)
                {
                    _center = _center + _corners[i];
                }

                _center = _center / 8;

                _centers.Add(_center);
            }
            else if (_centerType == 1)
            {
                List<Point3d> _edgeCenters = new List<Point3d>();
                // Each midpoint is the start corner plus half the vector to the end corner, so
                // corners (0,0,0) and (2,0,0) give (1,0,0). The twelve pairs follow the same
                // groups as the edge lines: the loop 0 to 3, the loop 4 to 7, then corner i to
                // corner i + 4.
                Point3d _edgeCenter0 = _box.Corner(0) + ((_box.Corner(1) - _box.Corner(0)) * 0.5);
                Point3d _edgeCenter1 = _box.Corner(1) + ((_box.Corner(2) - _box.Corner(1)) * 0.5);
                Point3d _edgeCenter2 = _box.Corner(2) + ((_box.Corner(3) - _box.Corner(2)) * 0.5);
                Point3d _edgeCenter3 = _box.Corner(3) + ((_box.Corner(0) - _box.Corner(3)) * 0.5);

                Point3d _edgeCenter4 = _box.Corner(4) + ((_box.Corner(5) - _box.Corner(4)) * 0.5);
                Point3d _edgeCenter5 = _box.Corner(5) + ((_box.Corner(6) - _box.Corner(5)) * 0.5);
                Point3d _edgeCenter6 = _box.Corner(6) + ((_box.Corner(7) - _box.Corner(6)) * 0.5);
                Point3d _edgeCenter7 = _box.Corner(7) + ((_box.Corner(4) - _box.Corner(7)) * 0.5);

                Point3d _edgeCenter8 = _box.Corner(0) + ((_box.Corner(4) - _box.Corner(0)) * 0.5);
                Point3d _edgeCenter9 = _box.Corner(1) + ((_box.Corner(5) - _box.Corner(1)) * 0.5);
                Point3d _edgeCenter10 = _box.Corner(2) + ((_box.Corner(6) - _box.Corner(2)) * 0.5);
                Point3d _edgeCenter11 = _box.Corner(3) + ((_box.Corner(7) - _box.Corner(3)) * 0.5);

                _edgeCenters.Add(_edgeCenter0);
                _edgeCenters.Add(_edgeCenter1);
                _edgeCenters.Add(_edgeCenter2);
                _edgeCenters.Add(_edgeCenter3);

                _edgeCenters.Add(_edgeCenter4);
                _edgeCenters.Add(_edgeCenter5);
                _edgeCenters.Add(_edgeCenter6);
                _edgeCenters.Add(_edgeCenter7);

                _edgeCenters.Add(_edgeCenter8);
                _edgeCenters.Add(_edgeCenter9);
                _edgeCenters.Add(_edgeCenter10);
                _edgeCenters.Add(_edgeCenter11);

                // The midpoints are added in edge order, so index 8 is the midpoint between
                // corners 0 and 4.
                _centers.AddRange(_edgeCenters);
            }
            else
            {
                List<Polyline> _faces = new List<Polyline>();
                // These are the same six closed polylines built for face deconstruction, each five
                // points long with the first point repeated at the end.
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(0), _box.Corner(3), _box.Corner(2), _box.Corner(1), _box.Corner(0) }));
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(4), _box.Corner(5), _box.Corner(6), _box.Corner(7), _box.Corner(4) }));
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(0), _box.Corner(1), _box.Corner(5), _box.Corner(4), _box.Corner(0) }));
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(1), _box.Corner(2), _box.Corner(6), _box.Corner(5), _box.Corner(1) }));
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(2), _box.Corner(3), _box.Corner(7), _box.Corner(6), _box.Corner(2) }));
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(3), _box.Corner(0), _box.Corner(4), _box.Corner(7), _box.Corner(3) }));

                List<Point3d> _faceCenters = new List<Point3d>();
                for (int i = 0; i < 6; i++)
                {
                    Point3d _center = new Point3d(0, 0, 0);
                    // Only the first four vertices are summed. PointAt with whole-number
                    // parameters 0 to 3 returns those vertices, and leaving out parameter 4, the
                    // repeated start point, keeps it from being counted twice.
                    for (int j = 0; j < 4; j++)
                    {
                        _center = _center + _faces[i].PointAt(j);
                    }
                    // Dividing by 4 gives the face's vertex average, and the results are added in
                    // the face order built above.
                    _center = _center / 4;
                    _faceCenters.Add(_center);
                }

                _centers.AddRange(_faceCenters);
            }
            DA.SetDataList(0, _centers);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.PfTBoxCentsIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("a65e7fd4-f835-4b81-844a-8e61e2a2b551"); }
        }
    }
}
