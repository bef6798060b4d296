/*
 * Builds a lattice of eight-corner twisted boxes that fill a Rhino box, splitting it at fractional
 * x, y and z division values. SolveInstance takes one face of the box as a base surface with 0–1
 * domains, plus an offset copy of it at the box's height. It samples both surfaces on the x/y grid
 * and then interpolates between each base and offset pair by the z values. Eight point lists, one
 * per corner slot, are all filled in the same z-major, then x, then y order. So the same index in
 * each list gives the eight corners of one cell, and those are turned into GH_TwistedBox outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using SquishyXMorphs;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Braravel Twisted Box Node.  Sub class of GH_Component which is sub class of IGH_DocumentObject.
    /// </summary>
    public class TwistedBoxArray : GH_Component
    {

        #region Constructor
        /// <summary>
        /// Passes the display name, nickname, description, category and subcategory to the base
        /// component, which places it under Braravel &gt; Twisted Box.
        /// </summary>
        public TwistedBoxArray()
            : base("Twisted Box Array", "TBoxArray", "Create a layered array of connected twisted boxes in a box from domain dividing parameters.", "Braravel", "Twisted Box")
        { }
        #endregion

        #region Override Properties/Methods
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The default is a 10 × 10 × 10 box on the world XY plane starting at the origin, so
            // the component produces output with nothing connected.
            pManager.AddBoxParameter("Box", "B", "Box to create twisted box array in", GH_ParamAccess.item, new Box(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10), new Interval(0, 10)));
            // Values are read as fractions of a surface domain that is reset to 0–1 below, and
            // each pair of neighbouring values bounds one cell. The default five values give four
            // cells along each axis.
            pManager.AddNumberParameter("Parameters X", "x", "Division parameters along the box {x} domain (0.0 = {x}start, 1.0 = {x}end)"+System.Environment.NewLine +System.Environment.NewLine  +"For best results {x} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>(new double[] { 0, .25, 0.5, 0.75, 1 }));
            pManager.AddNumberParameter("Parameters Y", "y", "Division parameters along the box {y} domain (0.0 = {y}start, 1.0 = {y}end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results {y} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>(new double[] { 0, 0.25, 0.5, 0.75, 1 }));
            pManager.AddNumberParameter("Parameters Z", "z", "Division parameters along the box {z} domain (0.0 = {z}start, 1.0 = {z}end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results {z} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>(new double[] { 0, 0.25, 0.5, 0.75, 1 }));

            // Hides the viewport preview of the box input.
            pManager.HideParameter(0);
        }
        #endregion

        #region Override Properties/Methods
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Uses the plugin's twisted box parameter type so the output list carries
            // GH_TwistedBox values.
            Parameter_TwistedBox newOut = new Parameter_TwistedBox();
            pManager.AddParameter(newOut, "Twisted Boxes", "TB", "Resulting twisted box array", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA"> The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Box box = new Box();
            DA.GetData(0, ref box);
            List<double> parametersX = new List<double>();
            DA.GetDataList(1, parametersX);
            List<double> parametersY = new List<double>();
            DA.GetDataList(2, parametersY);
            List<double> parametersZ = new List<double>();
            DA.GetDataList(3, parametersZ);

            // A single value cannot bound a cell, so 0 is put in front: [0.6] becomes [0, 0.6],
            // which gives one cell from the start to 60 percent along that axis.
            if (parametersX.Count == 1)
            {
                parametersX.Insert(0, (double)0);
            }
            if (parametersY.Count == 1)
            {
                parametersY.Insert(0, (double)0);
            }
            if (parametersZ.Count == 1)
            {
                parametersZ.Insert(0, (double)0);
            }

            //Getting box width
            Brep boxBrep = box.ToBrep();
            // The base surface is face 4 of the box's Brep. Transposing it swaps its u and v
            // directions, and both domains are then set to 0–1, so PointAt(x, y) takes the x value
            // as the first surface parameter and the y value as the second, both as fractions.
            Surface boxSrf = boxBrep.Faces[4];
            boxSrf.Transpose(true);
            Interval tempInt = new Interval(0.0, 1.0);
            boxSrf.SetDomain(0, tempInt);
            boxSrf.SetDomain(1, tempInt);
            // Offsets the base surface by the length of the box's Z interval, to document
            // tolerance. The z values interpolate from each base point toward its matching point
            // on this surface.
            Surface boxOffset = boxSrf.Offset(box.Z[1] - box.Z[0], Grasshopper.Kernel.GH_Component.DocumentTolerance());

            //Points 0,1,4,5
            List<Point3d> temp0Full = new List<Point3d>();
            List<Point3d> temp1Full = new List<Point3d
                >();
            // Each of the eight blocks below takes one corner of every x/y cell, using the lower
            // or upper grid value on each axis. It gives (x count − 1) × (y count − 1) base/offset
            // point pairs in x-major order; with the defaults that is 16 pairs. This block takes
            // the lower x and lower y value.
            for (int x = 0; x < parametersX.Count - 1; x++)
            {
                for (int y = 0; y < parametersY.Count - 1; y++)
                {
                    Point3d temp0 = boxSrf.PointAt(parametersX[x], parametersY[y]);
                    Point3d temp1 = boxOffset.PointAt(parametersX[x], parametersY[y]);
                    temp0Full.Add(temp0);
                    temp1Full.Add(temp1);
                }
            }
            List<Point3d> temp05Full = new List<Point3d>();
            // Point = base + (offset − base) × z, so z = 0 gives the base point, z = 1 the offset
            // point and z = 0.25 a point a quarter of the way across. Because z is the outer loop,
            // the list grows one layer at a time, each layer holding the whole x/y grid; this
            // block uses the lower z value of each cell.
            for (int z = 0; z < parametersZ.Count - 1; z++)
            {
                for (int a = 0; a < temp0Full.Count; a++)
                {
                    Vector3d temp05 = (temp1Full[a] - temp0Full[a])*parametersZ[z];
                    Point3d temp05NoVector = temp0Full[a]+temp05;
                    temp05Full.Add(temp05NoVector);
                }
            }

            //Points 2,3
            List<Point3d> temp2Full = new List<Point3d>();
            List<Point3d> temp3Full = new List<Point3d
                >();
            // Lower x, upper y corner; the y loop starts at 1, so it samples the second through
            // last y values.
            for (int x = 0; x < parametersX.Count - 1; x++)
            {
                for (int y = 1; y < parametersY.Count; y++)
                {
                    Point3d temp2 = boxSrf.PointAt(parametersX[x], parametersY[y]);
                    Point3d temp3 = boxOffset.PointAt(parametersX[x], parametersY[y]);
                    temp2Full.Add(temp2);
                    temp3Full.Add(temp3);
                }
            }
            List<Point3d> temp25Full = new List<Point3d>();
            for (int z = 0; z < parametersZ.Count - 1; z++)
            {
                for (int a = 0; a < temp2Full.Count; a++)
                {
                    Vector3d temp25 = (temp3Full[a] - temp2Full[a])*parametersZ[z];
                    Point3d temp25NoVector = temp2Full[a]+temp25;
                    temp25Full.Add(temp25NoVector);
                }
            }

            //Points 6,7
            List<Point3d> temp6Full = new List<Point3d>();
            List<Point3d> temp7Full = new List<Point3d
                >();
            // Upper x, upper y corner.
            for (int x = 1; x < parametersX.Count; x++)
            {
                for (int y = 1; y < parametersY.Count; y++)
                {
                    Point3d temp6 = boxSrf.PointAt(parametersX[x], parametersY[y]);
                    Point3d temp7 = boxOffset.PointAt(parametersX[x], parametersY[y]);
                    temp6Full.Add(temp6);
                    temp7Full.Add(temp7);
                }
            }
            List<Point3d> temp65Full = new List<Point3d>();
            for (int z = 0; z < parametersZ.Count - 1; z++)
            {
                for (int a = 0; a < temp6Full.Count; a++)
                {
                    Vector3d temp65 = (temp7Full[a] - temp6Full[a])*parametersZ[z];
                    Point3d temp65NoVector = temp6Full[a]+temp65;
                    temp65Full.Add(temp65NoVector);
                }
            }

            //Points 4,5
            List<Point3d> temp4Full = new List<Point3d>();
            List<Point3d> temp5Full = new List<Point3d
                >();
            // Upper x, lower y corner.
            for (int x = 1; x < parametersX.Count; x++)
            {
                for (int y = 0; y < parametersY.Count - 1; y++)
                {
                    Point3d temp4 = boxSrf.PointAt(parametersX[x], parametersY[y]);
                    Point3d temp5 = boxOffset.PointAt(parametersX[x], parametersY[y]);
                    temp4Full.Add(temp4);
                    temp5Full.Add(temp5);
                }
            }
            List<Point3d> temp45Full = new List<Point3d>();
            for (int z = 0; z < parametersZ.Count - 1; z++)
            {
                for (int a = 0; a < temp4Full.Count; a++)
                {
                    Vector3d temp45 = (temp5Full[a] - temp4Full[a])*parametersZ[z];
                    Point3d temp45NoVector = temp4Full[a]+temp45;
                    temp45Full.Add(temp45NoVector);
                }
            }

            //Points 0,3
            List<Point3d> temp0Full10 = new List<Point3d>();
            List<Point3d> temp3Full10 = new List<Point3d
                >();
            // The next four blocks repeat the same four x/y corner choices for the top of each
            // cell. Their z loops run from index 1 to the last value, so they interpolate at the
            // upper z value. This block is lower x, lower y.
            for (int x = 0; x < parametersX.Count - 1; x++)
            {
                for (int y = 0; y < parametersY.Count - 1; y++)
                {
                    Point3d temp010 = boxSrf.PointAt(parametersX[x], parametersY[y]);
                    Point3d temp310 = boxOffset.PointAt(parametersX[x], parametersY[y]);
                    temp0Full10.Add(temp010);
                    temp3Full10.Add(temp310);
                }
            }
            List<Point3d> temp03Full = new List<Point3d>();
            for (int z = 1; z < parametersZ.Count; z++)
            {
                for (int a = 0; a < temp0Full10.Count; a++)
                {
                    Vector3d temp03 = (temp3Full10[a] - temp0Full10[a])*parametersZ[z];
                    Point3d temp03NoVector = temp0Full10[a]+temp03;
                    temp03Full.Add(temp03NoVector);


                }
            }

            //Points 3,7
            List<Point3d> temp3FullNorth = new List<Point3d>();
            List<Point3d> temp7FullNorth = new List<Point3d
                >();
            // Lower x, upper y corner at the upper z value.
            for (int x = 0; x < parametersX.Count - 1; x++)
            {
                for (int y = 1; y < parametersY.Count; y++)
                {
                    Point3d temp3North = boxSrf.PointAt(parametersX[x], parametersY[y]);
                    Point3d temp7North = boxOffset.PointAt(parametersX[x], parametersY[y]);
                    temp3FullNorth.Add(temp3North);
                    temp7FullNorth.Add(temp7North);
                }
            }
            List<Point3d> temp37Full = new List<Point3d>();
            for (int z = 1; z < parametersZ.Count; z++)
            {
                for (int a = 0; a < temp3FullNorth.Count; a++)
                {
                    Vector3d temp37 = (temp7FullNorth[a] - temp3FullNorth[a])*parametersZ[z];
                    Point3d temp37NoVector = temp3FullNorth[a]+temp37;
                    temp37Full.Add(temp37NoVector);
                }
            }

            //Points 4,7
            List<Point3d> temp4FullWest = new List<Point3d>();
            List<Point3d> temp7FullWest = new List<Point3d
                >();
            // Upper x, upper y corner at the upper z value.
            for (int x = 1; x < parametersX.Count; x++)
            {
                for (int y = 1; y < parametersY.Count; y++)
                {
                    Point3d temp4West = boxSrf.PointAt(parametersX[x], parametersY[y]);
                    Point3d temp7West = boxOffset.PointAt(parametersX[x], parametersY[y]);
                    temp4FullWest.Add(temp4West);
                    temp7FullWest.Add(temp7West);
                }
            }
            List<Point3d> temp47Full = new List<Point3d>();
            for (int z = 1; z < parametersZ.Count; z++)
            {
                for (int a = 0; a < temp4FullWest.Count; a++)
                {
                    Vector3d temp47 = (temp7FullWest[a] - temp4FullWest[a])*parametersZ[z];
                    Point3d temp47NoVector = temp4FullWest[a]+temp47;
                    temp47Full.Add(temp47NoVector);
                }
            }

            //Points 2,5
            List<Point3d> temp2FullNorth10 = new List<Point3d>();
            List<Point3d> temp5FullNorth10 = new List<Point3d
                >();
            // Upper x, lower y corner at the upper z value.
            for (int x = 1; x < parametersX.Count; x++)
            {
                for (int y = 0; y < parametersY.Count - 1; y++)
                {
                    Point3d temp2North10 = boxSrf.PointAt(parametersX[x], parametersY[y]);
                    Point3d temp5North10 = boxOffset.PointAt(parametersX[x], parametersY[y]);
                    temp2FullNorth10.Add(temp2North10);
                    temp5FullNorth10.Add(temp5North10);
                }
            }
            List<Point3d> temp25Full10 = new List<Point3d>();
            for (int z = 1; z < parametersZ.Count; z++)
            {
                for (int a = 0; a < temp2FullNorth10.Count; a++)
                {
                    Vector3d temp25West10 = (temp5FullNorth10[a] - temp2FullNorth10[a])*parametersZ[z];
                    Point3d temp25West10NoVector = temp2FullNorth10[a]+temp25West10;
                    temp25Full10.Add(temp25West10NoVector);
                }
            }

            //Making the Boxes;

            Double numBoxes = (parametersX.Count-1)*(parametersY.Count-1)*(parametersZ.Count-1);


            List<GH_TwistedBox> OutBox = new List<GH_TwistedBox
            >();

            // The loop index maps to a cell as z × (x intervals × y intervals) + x × (y intervals)
            // + y. With the defaults, index 21 = 1 × 16 + 1 × 4 + 1 is the cell at z = 1, x = 1, y
            // = 1.
            for (int y = 0; y < numBoxes; y++)
            {
                List<Point3d> tempList = new List<Point3d>();
                // Corners go in two rings, lower z first and then upper z. Each ring runs (x, y),
                // (next x, y), (next x, next y), (x, next y). Neighbouring cells get identical
                // points on their shared face because they are evaluated at the same parameter
                // values.
                tempList.Add(temp05Full[y]);
                tempList.Add(temp45Full[y]);
                tempList.Add(temp65Full[y]);
                tempList.Add(temp25Full[y]);
                tempList.Add(temp03Full[y]);
                tempList.Add(temp25Full10[y]);
                tempList.Add(temp47Full[y]);
                tempList.Add(temp37Full[y]);
                var GH_TwistedBox2 = new GH_TwistedBox(tempList);
                OutBox.Add(GH_TwistedBox2);
            }
            DA.SetDataList(0, OutBox);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxArrIcon;
            }
        }
        #endregion
        #region Override Properties/Methods
        public override GH_Exposure Exposure
        {
            get
            {
                // Places the component in the fourth group of its subcategory on the toolbar.
                return GH_Exposure.quarternary;
            }
        }
        #endregion
        #region Override Properties/Methods
        public override Guid ComponentGuid
        {
            // Grasshopper identifies this component type by this fixed id, including in saved
            // definitions.
            get { return new Guid("8d91acb5-f469-4e26-a7c8-c5b55dc413fa"); }
        }
        #endregion
    }
}
