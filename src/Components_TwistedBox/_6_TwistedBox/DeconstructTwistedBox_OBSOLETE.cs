/*
 * Splits a twisted box back into geometry, chosen by an integer switch: its 8 corners as points,
 * its 12 edges as lines, or its 6 faces as closed polylines. SolveInstance reads the box and the
 * switch, forces an out-of-range switch back to corners, and builds the chosen list by reading
 * corners 0 to 7 by index. Every edge and face comes from fixed corner indices. Corners 0-3 form
 * one loop, 4-7 the opposite loop, and k to k+4 the joining edges.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class DeconstructTwistedBox_OBSOLETE : GH_Component
    {
        public DeconstructTwistedBox_OBSOLETE() : base("Deconstruct Twisted Box", "DeTBox", "Deconstruct a twisted box into sets of its 8 corner points, 12 edge lines, or 6 face polylines.", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Twisted Box", "TB", "Twisted Box to deconstruct", GH_ParamAccess.item);

            // Defaults to 0, so leaving T unconnected outputs corner points.
            pManager.AddIntegerParameter("Deconstruct Type", "T", "Determines which parts of the twisted box to deconstruct" + Environment.NewLine + Environment.NewLine + "0 = Corner Points" + Environment.NewLine + "1 = Edge Lines" + Environment.NewLine + "2 = Face Polylines", GH_ParamAccess.item, 0);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output is generic so that one output can carry points, lines or polylines,
            // depending on T.
            pManager.AddGenericParameter("Deconstructed", "D", "The selected deconstructed twisted box parts", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SquishyXMorphs.GH_TwistedBox squishy_twisted_box = new SquishyXMorphs.GH_TwistedBox();
            // The return value is not checked, so without input the solve goes on with the freshly
            // constructed box.
            DA.GetData(0, ref squishy_twisted_box);

            int deconstruct_type = 0;
            DA.GetData(1, ref deconstruct_type);

            // Any value outside 0-2, e.g. -1 or 3, gets a remark and falls back to corner points
            // instead of failing.
            if (deconstruct_type < 0 || deconstruct_type > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid deconstruct type values are 0,1,2. Corner Points deconstruct type will be used because the current deconstruct value is not in this range.");
                deconstruct_type = 0;
            }

            if (deconstruct_type == 0) //output corner points
            {
                List<Point3d> points = new List<Point3d>();
                points.Add(squishy_twisted_box.Corner(0));
                points.Add(squishy_twisted_box.Corner(1));
                points.Add(squishy_twisted_box.Corner(2));
                points.Add(squishy_twisted_box.Corner(3));
                points.Add(squishy_twisted_box.Corner(4));
                points.Add(squishy_twisted_box.Corner(5));
                points.Add(squishy_twisted_box.Corner(6));
                points.Add(squishy_twisted_box.Corner(7));
                DA.SetDataList(0, points);
            }

            else if (deconstruct_type == 1) //output edge lines
            {
                List<Line> lines = new List<Line>();
                // Edges come in a fixed order: four from loop 0-1-2-3, four from loop 4-5-6-7,
                // then the four joining edges 0-4, 1-5, 2-6 and 3-7, giving 12 lines.
                lines.Add(new Line(squishy_twisted_box.Corner(0), squishy_twisted_box.Corner(1)));//a
                lines.Add(new Line(squishy_twisted_box.Corner(1), squishy_twisted_box.Corner(2)));//b
                lines.Add(new Line(squishy_twisted_box.Corner(2), squishy_twisted_box.Corner(3)));//c
                lines.Add(new Line(squishy_twisted_box.Corner(3), squishy_twisted_box.Corner(0)));//d
                lines.Add(new Line(squishy_twisted_box.Corner(4), squishy_twisted_box.Corner(5)));//e
                lines.Add(new Line(squishy_twisted_box.Corner(5), squishy_twisted_box.Corner(6)));//f
                lines.Add(new Line(squishy_twisted_box.Corner(6), squishy_twisted_box.Corner(7)));//g
                lines.Add(new Line(squishy_twisted_box.Corner(7), squishy_twisted_box.Corner(4)));//h
                lines.Add(new Line(squishy_twisted_box.Corner(0), squishy_twisted_box.Corner(4)));//ae
                lines.Add(new Line(squishy_twisted_box.Corner(1), squishy_twisted_box.Corner(5)));//bf
                lines.Add(new Line(squishy_twisted_box.Corner(2), squishy_twisted_box.Corner(6)));//cg
                lines.Add(new Line(squishy_twisted_box.Corner(3), squishy_twisted_box.Corner(7)));//dh

                DA.SetDataList(0, lines);
            }

            else //output face polylines
            {
                List<Polyline> lines = new List<Polyline>();
                // Each face repeats its first corner at the end so the polyline closes, giving 5
                // vertices per face. This first face runs 0,3,2,1, the reverse of the order
                // 4,5,6,7 used for the opposite face.
                lines.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(0), squishy_twisted_box.Corner(3), squishy_twisted_box.Corner(2), squishy_twisted_box.Corner(1), squishy_twisted_box.Corner(0) }));//abcd
                lines.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(4), squishy_twisted_box.Corner(5), squishy_twisted_box.Corner(6), squishy_twisted_box.Corner(7), squishy_twisted_box.Corner(4) }));//egfh
                // Each of the four side faces uses one edge of the 0-3 loop and the matching edge
                // of the 4-7 loop, e.g. corners 0,1,5,4 for the side over edge 0-1.
                lines.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(0), squishy_twisted_box.Corner(1), squishy_twisted_box.Corner(5), squishy_twisted_box.Corner(4), squishy_twisted_box.Corner(0) }));///abfe
                lines.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(1), squishy_twisted_box.Corner(2), squishy_twisted_box.Corner(6), squishy_twisted_box.Corner(5), squishy_twisted_box.Corner(1) }));///bcgf
                lines.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(2), squishy_twisted_box.Corner(3), squishy_twisted_box.Corner(7), squishy_twisted_box.Corner(6), squishy_twisted_box.Corner(2) }));///cdhg
                lines.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(3), squishy_twisted_box.Corner(0), squishy_twisted_box.Corner(4), squishy_twisted_box.Corner(7), squishy_twisted_box.Corner(3) }));///ehda

                DA.SetDataList(0, lines);
            }

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfDeTBoxIcon;
            }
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
            get
            {
                return new Guid("1d298bfa-aff0-4a77-ac94-c01774bbe015");
            }
        }
    }
}
