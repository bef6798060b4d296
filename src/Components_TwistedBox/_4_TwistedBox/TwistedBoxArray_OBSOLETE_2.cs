/*
 * Builds a grid of eight-cornered twisted boxes inside a box, with the cells set by three lists of
 * normalized division parameters, one list per axis. One face of the box is turned into a base
 * surface with a unit domain and offset by the box height. Cell corner points are sampled on the
 * base surface and on the offset surface, then blended along the segment between them by the z
 * parameters. Eight corner lists are filled with one shared cell order, so entry n of every list
 * belongs to the same cell. Each cell's eight points then become one box.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{

    /// <summary>
    /// Grasshopper component whose only logic is in SolveInstance; it keeps no state between
    /// solutions.
    /// </summary>
    public class TwistedBoxArray_OBSOLETE_2 : GH_Component
    {

        public TwistedBoxArray_OBSOLETE_2()
          : base("Twisted Box Array", "TBoxArray", "Create a layered array of connected twisted boxes in a box from domain dividing parameters.", "Braravel", "Twisted Box")
        {   
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default 10 × 10 × 10 box on world XY lets the component give output before
            // anything is wired in.
            pManager.AddBoxParameter("Box", "B", "Box to create twisted box array in", GH_ParamAccess.item, new Box(Plane.WorldXY, new Interval(0.0, 10.0), new Interval(0.0, 10.0), new Interval(0.0, 10.0)));

            // Values are fractions of each domain, not distances; the five defaults make four
            // cells per axis.
            pManager.AddNumberParameter("Parameters X", "x", "Division parameters along the box {x} domain (0.0 = {x}start, 1.0 = {x}end)" + Environment.NewLine + Environment.NewLine + "For best results {x} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.000, 0.250, 0.500, 0.750, 1.000 });
            pManager.AddNumberParameter("Parameters Y", "y", "Division parameters along the box {y} domain (0.0 = {y}start, 1.0 = {y}end)" + Environment.NewLine + Environment.NewLine + "For best results {y} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.000, 0.250, 0.500, 0.750, 1.000 });
            pManager.AddNumberParameter("Parameters Z", "z", "Division parameters along the box {z} domain (0.0 = {z}start, 1.0 = {z}end)" + Environment.NewLine + Environment.NewLine + "For best results {z} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.000, 0.250, 0.500, 0.750, 1.000 });

            // Hides only the viewport preview of the Box input; the box is still read.
            pManager.HideParameter(0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            var param_twistedbox = new Parameter_TwistedBox();
            pManager.AddParameter(param_twistedbox, "Twisted Boxes", "TB", "Resulting twisted box array", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var b = new Box();
            DA.GetData(0, ref b);

            var x_parameters = new List<double>();
            DA.GetDataList(1, x_parameters);
            var y_parameters = new List<double>();
            DA.GetDataList(2, y_parameters);
            var z_parameters = new List<double>();
            DA.GetDataList(3, z_parameters);

            // One parameter gets 0 put in front, so one cell still forms: [0.6] becomes [0, 0.6],
            // a single cell from the start to 60% of that axis.
            if (x_parameters.Count == 1) { x_parameters.Insert(0, 0); }
            if (y_parameters.Count == 1) { y_parameters.Insert(0, 0); }
            if (z_parameters.Count == 1) { z_parameters.Insert(0, 0); }

            var brep = b.ToBrep();
            // Transpose(true) swaps u and v in place, so PointAt's first argument, fed from the x
            // list, runs along what was the face's v direction.
            var surface = brep.Faces[4];
            surface.Transpose(true);
            // With both domains set to [0, 1], the normalized parameters go straight into PointAt;
            // 0.5 is the middle of each parameter range.
            var interval = new Interval(0.0, 1.0);
            surface.SetDomain(0, interval);
            surface.SetDomain(1, interval);
            // The offset distance is the box height, the length of the z interval. For a box whose z
            // runs from 0 to 10, that is 10.
            var surfaceOffset = surface.Offset(Math.Abs(b.Z.Length), DocumentTolerance());

            // The two lists are paired by index: entry n on the base surface matches entry n on
            // the offset surface at the same (u, v). This first pass holds the [0, 0] corner of
            // each cell, x[i] and y[j].
            var pointsList1 = new List<Point3d>();
            var pointsList2 = new List<Point3d>();
            for (int i = 0; i < x_parameters.Count - 1; i++)
            {
                for (int j = 0; j < y_parameters.Count - 1; j++)
                {
                    var pointA = surface.PointAt(x_parameters[i], y_parameters[j]);
                    var pointB = surfaceOffset.PointAt(x_parameters[i], y_parameters[j]);

                    pointsList1.Add(pointA);
                    pointsList2.Add(pointB);
                }
            }

            var pointsList3 = new List<Point3d>();
            // k is the outer loop, so a point's index is k·nx·ny + i·ny + j, with nx and ny the
            // cell counts on x and y. All eight corner lists use this order, which lets the final
            // loop index them together. With five values per axis, cell (i=1, j=2, k=3) sits at
            // 3·16 + 1·4 + 2 = 54.
            for (int k = 0; k < z_parameters.Count - 1; k++)
            {
                for (int i = 0; i < pointsList1.Count; i++)
                {

                    // Linear blend from the base point toward its offset point: z = 0.25 gives a
                    // point a quarter of the way along.
                    var vector = (pointsList2[i] - pointsList1[i]) * z_parameters[k];
                    var translatedPoint = pointsList1[i] + vector;

                    pointsList3.Add(translatedPoint);
                }
            }



            // 0 [0, 1]

            var pointsList4 = new List<Point3d>();
            // The section labels read as z offset, then [x offset, y offset]. Here y starts at
            // index 1, so the pass samples y[j+1] with x[i] and z[k].
            var pointsList5 = new List<Point3d>();
            for (int i = 0; i < x_parameters.Count - 1; i++)
            {
                for (int j = 1; j < y_parameters.Count; j++)
                {
                    var pointA = surface.PointAt(x_parameters[i], y_parameters[j]);
                    var pointB = surfaceOffset.PointAt(x_parameters[i], y_parameters[j]);

                    pointsList4.Add(pointA);
                    pointsList5.Add(pointB);
                }
            }

            var pointsList6 = new List<Point3d>();
            for (int k = 0; k < z_parameters.Count - 1; k++)
            {
                for (int i = 0; i < pointsList4.Count; i++)
                {

                    var vector = (pointsList5[i] - pointsList4[i]) * z_parameters[k];
                    var translatedPoint = pointsList4[i] + vector;

                    pointsList6.Add(translatedPoint);
                }
            }


            // 0 [1, 1]

            var pointsList7 = new List<Point3d>();
            var pointsList8 = new List<Point3d>();
            // x and y both start at 1: the far [1, 1] corner, x[i+1] and y[j+1].
            for (int i = 1; i < x_parameters.Count; i++)
            {
                for (int j = 1; j < y_parameters.Count; j++)
                {
                    var pointA = surface.PointAt(x_parameters[i], y_parameters[j]);
                    var pointB = surfaceOffset.PointAt(x_parameters[i], y_parameters[j]);

                    pointsList7.Add(pointA);
                    pointsList8.Add(pointB);
                }
            }

            var pointsList9 = new List<Point3d>();
            for (int k = 0; k < z_parameters.Count - 1; k++)
            {
                for (int i = 0; i < pointsList7.Count; i++)
                {

                    var vector = (pointsList8[i] - pointsList7[i]) * z_parameters[k];
                    var translatedPoint = pointsList7[i] + vector;

                    pointsList9.Add(translatedPoint);
                }
            }



            // 0 [1, 0]

            var pointsList10 = new List<Point3d>();
            var pointsList11 = new List<Point3d>();
            // x from 1 and y from 0 give the [1, 0] corner. Each loop still runs cell-count times,
            // so every list has the same length.
            for (int i = 1; i < x_parameters.Count; i++)
            {
                for (int j = 0; j < y_parameters.Count - 1; j++)
                {
                    var pointA = surface.PointAt(x_parameters[i], y_parameters[j]);
                    var pointB = surfaceOffset.PointAt(x_parameters[i], y_parameters[j]);

                    pointsList10.Add(pointA);
                    pointsList11.Add(pointB);
                }
            }

            var pointsList12 = new List<Point3d>();
            for (int k = 0; k < z_parameters.Count - 1; k++)
            {
                for (int i = 0; i < pointsList10.Count; i++)
                {

                    var vector = (pointsList11[i] - pointsList10[i]) * z_parameters[k];
                    var translatedPoint = pointsList10[i] + vector;

                    pointsList12.Add(translatedPoint);
                }
            }



            // 1 [0, 0]

            var pointsList13 = new List<Point3d>();
            var pointsList14 = new List<Point3d>();
            // The base sampling repeats the lower ring's passes. Only the z loop below changes.
            for (int i = 0; i < x_parameters.Count - 1; i++)
            {
                for (int j = 0; j < y_parameters.Count - 1; j++)
                {
                    var pointA = surface.PointAt(x_parameters[i], y_parameters[j]);
                    var pointB = surfaceOffset.PointAt(x_parameters[i], y_parameters[j]);

                    pointsList13.Add(pointA);
                    pointsList14.Add(pointB);
                }
            }

            var pointsList15 = new List<Point3d>();
            // k runs from 1 to Count − 1, so this upper ring uses z[k+1], the top of each cell,
            // while the list index stays the same as in the lower ring.
            for (int k = 1; k < z_parameters.Count; k++)
            {
                for (int i = 0; i < pointsList13.Count; i++)
                {

                    var vector = (pointsList14[i] - pointsList13[i]) * z_parameters[k];
                    var translatedPoint = pointsList13[i] + vector;

                    pointsList15.Add(translatedPoint);
                }
            }


            // 1 [0, 1]

            var pointsList16 = new List<Point3d>();
            var pointsList17 = new List<Point3d>();
            for (int i = 0; i < x_parameters.Count - 1; i++)
            {
                for (int j = 1; j < y_parameters.Count; j++)
                {
                    var pointA = surface.PointAt(x_parameters[i], y_parameters[j]);
                    var pointB = surfaceOffset.PointAt(x_parameters[i], y_parameters[j]);

                    pointsList16.Add(pointA);
                    pointsList17.Add(pointB);
                }
            }

            var pointsList18 = new List<Point3d>();
            for (int k = 1; k < z_parameters.Count; k++)
            {
                for (int i = 0; i < pointsList16.Count; i++)
                {

                    var vector = (pointsList17[i] - pointsList16[i]) * z_parameters[k];
                    var translatedPoint = pointsList16[i] + vector;

                    pointsList18.Add(translatedPoint);
                }
            }


            // 1 [1, 1]

            var pointsList19 = new List<Point3d>();
            var pointsList20 = new List<Point3d>();
            for (int i = 1; i < x_parameters.Count; i++)
            {
                for (int j = 1; j < y_parameters.Count; j++)
                {
                    var pointA = surface.PointAt(x_parameters[i], y_parameters[j]);
                    var pointB = surfaceOffset.PointAt(x_parameters[i], y_parameters[j]);

                    pointsList19.Add(pointA);
                    pointsList20.Add(pointB);
                }
            }

            var pointsList21 = new List<Point3d>();
            for (int k = 1; k < z_parameters.Count; k++)
            {
                for (int i = 0; i < pointsList19.Count; i++)
                {

                    var vector = (pointsList20[i] - pointsList19[i]) * z_parameters[k];
                    var translatedPoint = pointsList19[i] + vector;

                    pointsList21.Add(translatedPoint);
                }
            }



            // 1 [1, 0]

            var pointsList22 = new List<Point3d>();
            var pointsList23 = new List<Point3d>();
            for (int i = 1; i < x_parameters.Count; i++)
            {
                for (int j = 0; j < y_parameters.Count - 1; j++)
                {
                    var pointA = surface.PointAt(x_parameters[i], y_parameters[j]);
                    var pointB = surfaceOffset.PointAt(x_parameters[i], y_parameters[j]);

                    pointsList22.Add(pointA);
                    pointsList23.Add(pointB);
                }
            }

            var pointsList24 = new List<Point3d>();
            for (int k = 1; k < z_parameters.Count; k++)
            {
                for (int i = 0; i < pointsList22.Count; i++)
                {

                    var vector = (pointsList23[i] - pointsList22[i]) * z_parameters[k];
                    var translatedPoint = pointsList22[i] + vector;

                    pointsList24.Add(translatedPoint);
                }
            }



            // One box per cell. With the default five values on each axis, 4 × 4 × 4 = 64 boxes.
            var total_count = (x_parameters.Count - 1)*(y_parameters.Count - 1)*(z_parameters.Count - 1);

            var twistedBoxList = new List<GH_TwistedBox>();
            for (int i = 0; i < total_count; i++)
            {
                // Corner order is the lower ring [0,0], [1,0], [1,1], [0,1] at z[k], then the
                // upper ring in the same order at z[k+1]. Corner 4 sits above corner 0, and so on.
                var pointList = new List<Point3d>();
                pointList.Add(pointsList3[i]);
                pointList.Add(pointsList12[i]);
                pointList.Add(pointsList9[i]);
                pointList.Add(pointsList6[i]);
                pointList.Add(pointsList15[i]);
                pointList.Add(pointsList24[i]);
                pointList.Add(pointsList21[i]);
                pointList.Add(pointsList18[i]);
                var twistedBox = new GH_TwistedBox(pointList);
                twistedBoxList.Add(twistedBox);
            }

            // The boxes are output as a flat list in cell index order, z layer outermost.
            DA.SetDataList(0, twistedBoxList);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxArrIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            // hidden keeps the component off the toolbar, while definitions that already hold it
            // still load it.
            get { return GH_Exposure.hidden; }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper finds this component in saved files by this GUID, so changing it breaks
            // those files.
            get { return new Guid("2178cfc3-cba4-413f-80bb-7ccbb743c4e9"); }
        }
    }
}
