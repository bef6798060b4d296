/*
 * Divides a box into a layered grid of cells and outputs one twisted box per cell. The component
 * reads a box and three lists of normalized division parameters. It takes one face of the box as a
 * base surface with both domains set to [0, 1], then offsets that face by the box height to get a
 * top surface. Eight corner lists are built by sampling both surfaces at neighbouring x/y
 * parameters and interpolating between them at neighbouring z parameters. Every list has the same
 * length and ordering, so one shared index picks the eight corners of the same cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
 
using SquishyXMorphs;
 
namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Grasshopper component that turns one box and three parameter lists into a flat list of
    /// twisted boxes.
    /// </summary>
    public class TwistedBoxArray_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname and description, and places the component on the
        /// Braravel tab in the Twisted Box panel.
        /// </summary>
        public TwistedBoxArray_OBSOLETE() : base("Twisted Box Array", "TBoxArray", "Create a layered array of connected twisted boxes in a box from domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }
 
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Defaults to a 10 by 10 by 10 box on the world XY plane, so the component produces
            // output before any box is connected.
            pManager.AddBoxParameter("Box", "B", "Box to create twisted box array in", GH_ParamAccess.item, new Box(Plane.WorldXY, new Interval(0.0, 10.0), new Interval(0.0, 10.0), new Interval(0.0, 10.0)));
            // The default five values split the x range into four equal bands. n parameters give n
            // - 1 bands, because each band spans one parameter and the next one in the list.
            pManager.AddNumberParameter("Parameters X", "x", "Division parameters along the box {x} domain (0.0 = {x}start, 1.0 = {x}end)" + Environment.NewLine + Environment.NewLine + "For best results {x} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1 });
            pManager.AddNumberParameter("Parameters Y", "y", "Division parameters along the box {y} domain (0.0 = {y}start, 1.0 = {y}end)" + Environment.NewLine + Environment.NewLine + "For best results {y} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1 });
            pManager.AddNumberParameter("Parameters Z", "z", "Division parameters along the box {z} domain (0.0 = {z}start, 1.0 = {z}end)" + Environment.NewLine + Environment.NewLine + "For best results {z} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1 });
            // Turns off the viewport preview of the box input so only the resulting twisted boxes
            // are drawn.
            pManager.HideParameter(0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output uses the twisted-box parameter type, so downstream components receive
            // GH_TwistedBox goo rather than plain geometry.
            Parameter_TwistedBox parameter_twmorphbox = new Parameter_TwistedBox();
            pManager.AddParameter(parameter_twmorphbox, "Twisted Boxes", "TB", "Resulting twisted box array", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var inputBox = new Box();
            DA.GetData<Box>(0, ref inputBox);
            var xParams = new List<double>();
            DA.GetDataList<double>(1, xParams);
            var yParams = new List<double>();
            DA.GetDataList<double>(2, yParams);
            var zParams = new List<double>();
            DA.GetDataList<double>(3, zParams);

            // A single parameter cannot bound a band, so 0.0 is put in front. An input of [0.6]
            // becomes [0.0, 0.6], giving one band from the start of the range to 60 percent of it.
            if (xParams.Count == 1)
            {
                xParams.Insert(0, 0.0);
            }

            if (yParams.Count == 1)
            {
                yParams.Insert(0, 0.0);
            }

            if (zParams.Count == 1)
            {
                zParams.Insert(0, 0.0);
            }

            // Reorder box base corners
            Brep boxBrep = inputBox.ToBrep();
            // The chosen face is transposed and both of its domains are set to [0, 1], so the raw
            // x and y division parameters can be passed straight to PointAt without rescaling.
            Surface boxBrepUComp = boxBrep.Faces[4];
            boxBrepUComp.Transpose(true);
            var domainSOne = new Interval(0.0, 1.0);
            boxBrepUComp.SetDomain(0, domainSOne);
            boxBrepUComp.SetDomain(1, domainSOne);
            // The base face is copied upward by the full box height to make the top surface. The
            // height is the length of the Z interval: Z [0, 10] gives 10, and Z [5, 15]
            // also gives 10.
            Surface boxBrepVComp = boxBrepUComp.Offset(inputBox.Z.Length, DocumentTolerance());

            // Create 1st point list
            List<Point3d> initialPoints = new List<Point3d>();
            List<Point3d> finalPoints = new List<Point3d>();

            // List 1 holds, for every cell, the lower-x, lower-y grid point on the base surface
            // and the matching point on the top surface. Loop order is x outer and y inner, so the
            // entry for cell (i, j) sits at index i * (yParams.Count - 1) + j. Lists 2 to 8 keep
            // this same order.
            for (int i = 0; i < xParams.Count - 1; i++)
            {
                for (int j = 0; j < yParams.Count - 1; j++)
                {
                    Point3d pointOne = boxBrepUComp.PointAt(xParams[i], yParams[j]);
                    Point3d pointTwo = boxBrepVComp.PointAt(xParams[i], yParams[j]);
                    initialPoints.Add(pointOne);
                    finalPoints.Add(pointTwo);
                }
            }

            // Interpolates each base/top pair at the lower z parameter of every layer, using point
            // = base + (top - base) * z. With a base point at height 0, a top at height 10 and z =
            // 0.25, the point lands at height 2.5. Layers are appended one after another, so the
            // final index is layer * cellsPerLayer + cell index.
            List<Point3d> endPoints = new List<Point3d>();
            for (int i = 0; i < zParams.Count - 1; i++)
            {
                for (int j = 0; j < initialPoints.Count; j++)
                {
                    Vector3d tempVector = (finalPoints[j] - initialPoints[j]) * zParams[i];
                    Point3d tempPoint = initialPoints[j] + tempVector;
                    endPoints.Add(tempPoint);
                }
            }

            // Create 2nd point list
            List<Point3d> initialPoints2 = new List<Point3d>();
            List<Point3d> finalPoints2 = new List<Point3d>();

            // List 2 shifts y up by one parameter (j starts at 1). This gives the lower-x, upper-y
            // corner of each cell, with the same count as list 1.
            for (int i = 0; i < xParams.Count - 1; i++)
            {
                for (int j = 1; j < yParams.Count; j++)
                {
                    Point3d pointOne = boxBrepUComp.PointAt(xParams[i], yParams[j]);
                    Point3d pointTwo = boxBrepVComp.PointAt(xParams[i], yParams[j]);
                    initialPoints2.Add(pointOne);
                    finalPoints2.Add(pointTwo);
                }
            }

            List<Point3d> endPoints2 = new List<Point3d>();
            for (int i = 0; i < zParams.Count - 1; i++)
            {
                for (int j = 0; j < initialPoints2.Count; j++)
                {
                    Vector3d tempVector = (finalPoints2[j] - initialPoints2[j]) * zParams[i];
                    Point3d tempPoint = initialPoints2[j] + tempVector;
                    endPoints2.Add(tempPoint);
                }
            }

            // Create 3rd point list
            List<Point3d> initialPoints3 = new List<Point3d>();
            List<Point3d> finalPoints3 = new List<Point3d>();

            // List 3 shifts both x and y up by one, giving the upper-x, upper-y corner of each
            // cell.
            for (int i = 1; i < xParams.Count; i++)
            {
                for (int j = 1; j < yParams.Count; j++)
                {
                    Point3d pointOne = boxBrepUComp.PointAt(xParams[i], yParams[j]);
                    Point3d pointTwo = boxBrepVComp.PointAt(xParams[i], yParams[j]);
                    initialPoints3.Add(pointOne);
                    finalPoints3.Add(pointTwo);
                }
            }

            List<Point3d> endPoints3 = new List<Point3d>();
            for (int i = 0; i < zParams.Count - 1; i++)
            {
                for (int j = 0; j < initialPoints3.Count; j++)
                {
                    Vector3d tempVector = (finalPoints3[j] - initialPoints3[j]) * zParams[i];
                    Point3d tempPoint = initialPoints3[j] + tempVector;
                    endPoints3.Add(tempPoint);
                }
            }

            // Create 4th point list
            List<Point3d> initialPoints4 = new List<Point3d>();
            List<Point3d> finalPoints4 = new List<Point3d>();

            // List 4 shifts only x up, giving the upper-x, lower-y corner of each cell.
            for (int i = 1; i < xParams.Count; i++)
            {
                for (int j = 0; j < yParams.Count - 1; j++)
                {
                    Point3d pointOne = boxBrepUComp.PointAt(xParams[i], yParams[j]);
                    Point3d pointTwo = boxBrepVComp.PointAt(xParams[i], yParams[j]);
                    initialPoints4.Add(pointOne);
                    finalPoints4.Add(pointTwo);
                }
            }

            List<Point3d> endPoints4 = new List<Point3d>();
            for (int i = 0; i < zParams.Count - 1; i++)
            {
                for (int j = 0; j < initialPoints4.Count; j++)
                {
                    Vector3d tempVector = (finalPoints4[j] - initialPoints4[j]) * zParams[i];
                    Point3d tempPoint = initialPoints4[j] + tempVector;
                    endPoints4.Add(tempPoint);
                }
            }

            // Create 5th point list
            List<Point3d> initialPoints5 = new List<Point3d>();
            List<Point3d> finalPoints5 = new List<Point3d>();

            // Lists 5 to 8 repeat the x/y sampling of lists 1 to 4 but are paired with the upper z
            // parameter of each layer below.
            for (int i = 0; i < xParams.Count - 1; i++)
            {
                for (int j = 0; j < yParams.Count - 1; j++)
                {
                    Point3d pointOne = boxBrepUComp.PointAt(xParams[i], yParams[j]);
                    Point3d pointTwo = boxBrepVComp.PointAt(xParams[i], yParams[j]);
                    initialPoints5.Add(pointOne);
                    finalPoints5.Add(pointTwo);
                }
            }

            List<Point3d> endPoints5 = new List<Point3d>();
            // Starting at 1 takes the upper z of each layer, so these points form the top face of
            // the cells whose bottom comes from lists 1 to 4.
            for (int i = 1; i < zParams.Count; i++)
            {
                for (int j = 0; j < initialPoints5.Count; j++)
                {
                    Vector3d tempVector = (finalPoints5[j] - initialPoints5[j]) * zParams[i];
                    Point3d tempPoint = initialPoints5[j] + tempVector;
                    endPoints5.Add(tempPoint);
                }
            }

            // Create 6th point list
            List<Point3d> initialPoints6 = new List<Point3d>();
            List<Point3d> finalPoints6 = new List<Point3d>();

            for (int i = 0; i < xParams.Count - 1; i++)
            {
                for (int j = 1; j < yParams.Count; j++)
                {
                    Point3d pointOne = boxBrepUComp.PointAt(xParams[i], yParams[j]);
                    Point3d pointTwo = boxBrepVComp.PointAt(xParams[i], yParams[j]);
                    initialPoints6.Add(pointOne);
                    finalPoints6.Add(pointTwo);
                }
            }

            List<Point3d> endPoints6 = new List<Point3d>();
            for (int i = 1; i < zParams.Count; i++)
            {
                for (int j = 0; j < initialPoints6.Count; j++)
                {
                    Vector3d tempVector = (finalPoints6[j] - initialPoints6[j]) * zParams[i];
                    Point3d tempPoint = initialPoints6[j] + tempVector;
                    endPoints6.Add(tempPoint);
                }
            }

            // Create 7th point list
            List<Point3d> initialPoints7 = new List<Point3d>();
            List<Point3d> finalPoints7 = new List<Point3d>();

            for (int i = 1; i < xParams.Count; i++)
            {
                for (int j = 1; j < yParams.Count; j++)
                {
                    Point3d pointOne = boxBrepUComp.PointAt(xParams[i], yParams[j]);
                    Point3d pointTwo = boxBrepVComp.PointAt(xParams[i], yParams[j]);
                    initialPoints7.Add(pointOne);
                    finalPoints7.Add(pointTwo);
                }
            }

            List<Point3d> endPoints7 = new List<Point3d>();
            for (int i = 1; i < zParams.Count; i++)
            {
                for (int j = 0; j < initialPoints7.Count; j++)
                {
                    Vector3d tempVector = (finalPoints7[j] - initialPoints7[j]) * zParams[i];
                    Point3d tempPoint = initialPoints7[j] + tempVector;
                    endPoints7.Add(tempPoint);
                }
            }

            // Create 8th point list
            List<Point3d> initialPoints8 = new List<Point3d>();
            List<Point3d> finalPoints8 = new List<Point3d>();

            for (int i = 1; i < xParams.Count; i++)
            {
                for (int j = 0; j < yParams.Count - 1; j++)
                {
                    Point3d pointOne = boxBrepUComp.PointAt(xParams[i], yParams[j]);
                    Point3d pointTwo = boxBrepVComp.PointAt(xParams[i], yParams[j]);
                    initialPoints8.Add(pointOne);
                    finalPoints8.Add(pointTwo);
                }
            }

            List<Point3d> endPoints8 = new List<Point3d>();
            for (int i = 1; i < zParams.Count; i++)
            {
                for (int j = 0; j < initialPoints8.Count; j++)
                {
                    Vector3d tempVector = (finalPoints8[j] - initialPoints8[j]) * zParams[i];
                    Point3d tempPoint = initialPoints8[j] + tempVector;
                    endPoints8.Add(tempPoint);
                }
            }

            // Create twisted box array
            var numTwistedBoxes = (xParams.Count - 1) * (yParams.Count - 1) * (zParams.Count - 1);
            List<GH_TwistedBox> outputTBoxes = new List<GH_TwistedBox>();

            for (int i = 0; i < numTwistedBoxes; i++)
            {
                var tempCorners = new List<Point3d>();
                // Corner order walks the bottom face at the lower z (x0 y0, x1 y0, x1 y1, x0 y1),
                // then repeats the same walk at the upper z. This puts corner k + 4 directly above
                // corner k.
                tempCorners.Add(endPoints[i]);
                tempCorners.Add(endPoints4[i]);
                tempCorners.Add(endPoints3[i]);
                tempCorners.Add(endPoints2[i]);
                tempCorners.Add(endPoints5[i]);
                tempCorners.Add(endPoints8[i]);
                tempCorners.Add(endPoints7[i]);
                tempCorners.Add(endPoints6[i]);

                var tempBox = new GH_TwistedBox(tempCorners);
                outputTBoxes.Add(tempBox);
            }

            // Boxes are emitted layer by layer, and within a layer x-major then y, matching the
            // index layout of the end-point lists.
            DA.SetDataList(0, outputTBoxes);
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
            get
            {
                // Hidden exposure keeps the component out of the Grasshopper toolbar while it can
                // still be loaded in definitions that already contain it.
                return GH_Exposure.hidden;
            }
        }
 
        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper identifies the component in saved definitions by this GUID, so it
                // must stay unchanged for files that use it to reopen.
                return new Guid("5710ca58-385c-4ecb-a3b5-f20236ac4936");
            }
        }
    }
}
