/*
 * Splits a twisted box into one of three sets of parts picked by an integer: its eight corners,
 * its twelve edges as lines, or its six faces as closed polylines. Every part is read through the
 * box's Corner accessor, so all three sets share one corner numbering. The chosen set goes to a
 * single generic list output whose item type changes with the mode.
 */
using System;
using System.Collections.Generic;
using Braravel.Properties;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._7_TwistedBox
{
    public class DeconstructTwistedBox : GH_Component
    {
        public DeconstructTwistedBox()
            : base(
                "Deconstruct Twisted Box",
                "DeTBox",
                "Deconstruct a twisted box into sets of its 8 corner points, 12 edge lines, or 6 face polylines.",
                "Braravel",
                "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox param_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(param_TwistedBox, "Twisted Box", "TB", "Twisted Box to deconstruct", GH_ParamAccess.item);
            // The mode defaults to 0, which selects corner points.
            pManager.AddIntegerParameter("Deconstruct Type", "T", "Determines which parts of the twisted box to deconstruct" + Environment.NewLine + Environment.NewLine +
                "0 = Corner Points" + Environment.NewLine +
                "1 = Edge Lines" + Environment.NewLine +
                "2 = Face Polylines", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // A generic parameter is used because the list holds points, lines or polylines
            // depending on the mode.
            pManager.AddGenericParameter("Deconstructed", "D", "The selected deconstructed twisted box parts", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SquishyXMorphs.GH_TwistedBox _box = new SquishyXMorphs.GH_TwistedBox();
            DA.GetData(0, ref _box);
            int _type = 0;
            DA.GetData(1, ref _type);

            // Any value outside 0 to 2, such as -1 or 5, is reported as a warning and replaced by
            // 0 rather than stopping the solve, so the output still shows the corners.
            if (_type < 0 || _type > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid deconstruct type values are 0,1,2. Corner Points deconstruct type will be used because the current deconstruct value is not in this range.");
                _type = 0;
            }

            // Corners are listed in index order, 0 through 7.
            if (_type == 0) // 8 Points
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
                DA.SetDataList(0, _corners);
            }
            else if (_type == 1) // 12 Lines
            {
                List<Line> _edges = new List<Line>();
                // Edges come in three groups of four: the loop through corners 0, 1, 2, 3 and back
                // to 0; the loop through 4 to 7 and back to 4; then the four lines joining corner
                // i to corner i + 4. The face polylines below rely on the same pairing of i with i
                // + 4.
                _edges.Add(new Line(_box.Corner(0), _box.Corner(1)));
                _edges.Add(new Line(_box.Corner(1), _box.Corner(2)));
                _edges.Add(new Line(_box.Corner(2), _box.Corner(3)));
                _edges.Add(new Line(_box.Corner(3), _box.Corner(0)));

                _edges.Add(new Line(_box.Corner(4), _box.Corner(5)));
                _edges.Add(new Line(_box.Corner(5), _box.Corner(6)));
                _edges.Add(new Line(_box.Corner(6), _box.Corner(7)));
                _edges.Add(new Line(_box.Corner(7), _box.Corner(4)));

                _edges.Add(new Line(_box.Corner(0), _box.Corner(4)));
                _edges.Add(new Line(_box.Corner(1), _box.Corner(5)));
                _edges.Add(new Line(_box.Corner(2), _box.Corner(6)));
                _edges.Add(new Line(_box.Corner(3), _box.Corner(7)));

                DA.SetDataList(0, _edges);
            }
            else                     // 6 Faces
            {
                List<Polyline> _faces = new List<Polyline>();
                // Each face is a closed polyline of five points whose last point repeats the
                // first. The face of corners 0 to 3 runs 0, 3, 2, 1, the reverse of the order used
                // for the face of corners 4 to 7.
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(0), _box.Corner(3), _box.Corner(2), _box.Corner(1), _box.Corner(0) }));
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(4), _box.Corner(5), _box.Corner(6), _box.Corner(7), _box.Corner(4) }));
                // Each of the four side faces takes two consecutive corners from the first group
                // and their partners i + 4 from the second. They walk around the box from the 0-1
                // side to the 3-0 side.
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(0), _box.Corner(1), _box.Corner(5), _box.Corner(4), _box.Corner(0) }));
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(1), _box.Corner(2), _box.Corner(6), _box.Corner(5), _box.Corner(1) }));
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(2), _box.Corner(3), _box.Corner(7), _box.Corner(6), _box.Corner(2) }));
                _faces.Add(new Polyline(new List<Point3d> { _box.Corner(3), _box.Corner(0), _box.Corner(4), _box.Corner(7), _box.Corner(3) }));
                DA.SetDataList(0, _faces);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.PfDeTBoxIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("d978dcbb-5885-4838-84fb-6e5a96868827"); }
        }
    }
}
