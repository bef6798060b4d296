/*
 * Grasshopper component that builds a chain of connected twisted boxes along a curve.
 * SolveInstance reads the curve and per-station lists of X and Y size intervals, t values and two
 * rotation angles. It checks that no list is longer than the t list, pads the shorter lists by
 * repeating their last item, and rewrites the curve domain to 0-1. Each t is turned into a curve
 * parameter (by arc length unless Weighted is true), then a perpendicular frame, then a sized and
 * rotated rectangle. Each pair of consecutive rectangles forms one box, and its corners are
 * reordered before output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using SquishyXMorphs;
using Parameter_TwistedBox = SquishyXMorphs.Parameter_TwistedBox;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// The class has no fields, so each solution starts fresh and all the work happens in
    /// SolveInstance.
    /// </summary>
    public class TwistedBoxCurveVariable : GH_Component
    {
        //Description
        public TwistedBoxCurveVariable()
            : base("Twisted Box Curve Variable", "TBoxCrvVar", "Create connected twisted boxes along a curve from domain dividing parameters, with variable sizes and rotations.", "Braravel", "Twisted Box")
        {

        }
        
        //Inputs
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Only one curve is read per solution, and its domain is set to 0-1 before any t value
            // is applied.
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted boxes along", GH_ParamAccess.item);

            // The default is 31 centered intervals growing from ±0.1 to ±3.1, one per default t
            // value, so the chain widens along the curve. A centered interval keeps the rectangle
            // centered on the curve point.
            pManager.AddIntervalParameter("Sizes X", "X", "A list of domain sizes for the twisted box curve {x} dimensions at every {t} division parameter", GH_ParamAccess.list, new List<Interval>(){
                new Interval(-0.1, 0.1), new Interval(-0.2, 0.2), new Interval(-0.3, 0.3), new Interval(-0.4, 0.4), new Interval(-0.5, 0.5), new Interval(-0.6, 0.6), new Interval(-0.7, 0.7), new Interval(-0.8, 0.8), new Interval(-0.9, 0.9), new Interval(-1.0, 1.0), new Interval(-1.1, 1.1), new Interval(-1.2, 1.2), new Interval(-1.3, 1.3), new Interval(-1.4, 1.4), new Interval(-1.5, 1.5), new Interval(-1.6, 1.6), new Interval(-1.7, 1.7), new Interval(-1.8, 1.8), new Interval(-1.9, 1.9), new Interval(-2.0, 2.0), new Interval(-2.1, 2.1), new Interval(-2.2, 2.2), new Interval(-2.3, 2.3), new Interval(-2.4, 2.4), new Interval(-2.5, 2.5), new Interval(-2.6, 2.6), new Interval(-2.7, 2.7), new Interval(-2.8, 2.8), new Interval(-2.9, 2.9), new Interval(-3.0, 3.0), new Interval(-3.1, 3.1)});

            // This default matches Sizes X, so the default cross sections are square.
            pManager.AddIntervalParameter("Sizes Y", "Y", "A list of domain sizes for the twisted box curve {y} dimensions at every {t} division parameter", GH_ParamAccess.list, new List<Interval>(){
                new Interval(-0.1, 0.1), new Interval(-0.2, 0.2), new Interval(-0.3, 0.3), new Interval(-0.4, 0.4), new Interval(-0.5, 0.5), new Interval(-0.6, 0.6), new Interval(-0.7, 0.7), new Interval(-0.8, 0.8), new Interval(-0.9, 0.9), new Interval(-1.0, 1.0), new Interval(-1.1, 1.1), new Interval(-1.2, 1.2), new Interval(-1.3, 1.3), new Interval(-1.4, 1.4), new Interval(-1.5, 1.5), new Interval(-1.6, 1.6), new Interval(-1.7, 1.7), new Interval(-1.8, 1.8), new Interval(-1.9, 1.9), new Interval(-2.0, 2.0), new Interval(-2.1, 2.1), new Interval(-2.2, 2.2), new Interval(-2.3, 2.3), new Interval(-2.4, 2.4), new Interval(-2.5, 2.5), new Interval(-2.6, 2.6), new Interval(-2.7, 2.7), new Interval(-2.8, 2.8), new Interval(-2.9, 2.9), new Interval(-3.0, 3.0), new Interval(-3.1, 3.1)});

            // The default is 31 evenly spaced values from 0 to 1 in steps of 1/30, which gives 30
            // boxes. This list sets the number of stations: every other list may be shorter but
            // not longer.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along curve domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>(){ 0.000000, 0.033333, 0.066667, 0.100000, 0.133333, 0.166667, 0.200000, 0.233333, 0.266667, 0.300000, 0.333333, 0.366667, 0.400000, 0.433333, 0.466667, 0.500000, 0.533333, 0.566667, 0.600000, 0.633333, 0.666667, 0.700000, 0.733333, 0.766667, 0.800000, 0.833333, 0.866667, 0.900000, 0.933333, 0.966667, 1.000000});

            // False, the default, treats each t as a fraction of curve length. True passes t
            // straight to the curve as a parameter of its 0-1 domain.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);

            // The default steps 12 degrees per station from 0 to 360, which gives one full turn
            // across the 31 default stations.
            pManager.AddNumberParameter("Rotations 1", "R¹", "A list of rotations of the twisted box curve around the twisted box centers at every {t} division parameter, in degrees", GH_ParamAccess.list, new List<double>(){ 0.0, 12.0, 24.0, 36.0, 48.0, 60.0, 72.0, 84.0, 96.0, 108.0, 120.0, 132.0, 144.0, 156.0, 168.0, 180.0, 192.0, 204.0, 216.0, 228.0, 240.0, 252.0, 264.0, 276.0, 288.0, 300.0, 312.0, 324.0, 336.0, 348.0, 360.0 });

            // The single default 0 is padded out to the t count, so by default no station is swung
            // around the curve.
            pManager.AddNumberParameter("Rotations 2", "R¹", "A list of rotations of the twisted box curve around the curve at every {t} division parameter, in degrees" + Environment.NewLine + "(if the twisted box curve is centered on the curve the effect will look the same as rotation 1)", GH_ParamAccess.list, new List<double>(){ 0.0 });

        }
        
        //Output
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox boxParam = new Parameter_TwistedBox();
            // The box count is one less than the station count, after a lone t has been given a
            // 0.0 partner.
            pManager.AddParameter(boxParam, "Twisted Boxes", "TB", "Resulting twisted boxes along curve", GH_ParamAccess.list);
        }
        
        //SolveInstance
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve curveG = null;
            // A missing or invalid curve ends the solution silently, with no output and no
            // message.
            if (!DA.GetData<GH_Curve>(0, ref curveG)) { return; }
            if (!curveG.IsValid) { return; }

            Curve curve = null;
            curveG.CastTo<Curve>(out curve);

            DA.GetData(0, ref curve);

            List<Interval> sizesX = new List<Interval>();
            DA.GetDataList(1, sizesX);

            List<Interval> sizesY = new List<Interval>();
            DA.GetDataList(2, sizesY);

            List<double> tsStart = new List<double>();
            DA.GetDataList(3, tsStart);

            bool weighted = false;
            DA.GetData(4, ref weighted);

            List<double> angles = new List<double>();
            DA.GetDataList(5, angles);

            List<double> rotation2 = new List<double>();
            DA.GetDataList(6, rotation2);

            List<GH_TwistedBox> allTBoxes = new List<GH_TwistedBox>();

            // The test runs before the single-t insert below, so with one t each other list may
            // hold at most one item. Any list that fails is reported in the else branch.
            if(tsStart.Count>=sizesX.Count && tsStart.Count>=sizesY.Count && tsStart.Count>=angles.Count && tsStart.Count>=rotation2.Count)
            {
                //Sizes must have a non zero domain
                for (int i = 0; i < sizesX.Count; i++)
                {
                    // A singleton interval has equal start and end, which would make a rectangle
                    // of zero width. A single such item stops the whole solution with an error and
                    // no output.
                    if (sizesX[i].IsSingleton)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Size X domain start and end cannot be the same number.");
                        return;
                    }
                }

                for (int i = 0; i < sizesY.Count; i++)
                {
                    if (sizesY[i].IsSingleton)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Size Y domain start and end cannot be the same number.");
                        return;
                    }
                }

                //A single parameter gets the curve start added in front of it
                if (tsStart.Count == 1)
                {
                    // One station alone cannot form a box, so the curve start is put before it.
                    // For example, t = {0.6} becomes {0.0, 0.6} and yields one box from the start
                    // to 60%, and the padding below copies the single size and angle to both
                    // stations.
                    tsStart.Insert(0, 0.0);
                }

                //Add sizes to t-division parameters to make sure the look the same, Sizes X
                if (tsStart.Count > sizesX.Count)
                {
                    // The last X size is repeated until the list matches the t count. For example,
                    // 31 t values with 3 sizes appends 28 copies of the third size. The difference
                    // is always positive here, because this branch only runs when t is longer.
                    int num = Math.Abs(tsStart.Count - sizesX.Count);

                    for(int i=0; i<num; i++)
                    {
                        sizesX.Add(sizesX[sizesX.Count - 1]);
                    }
                }

                //Add sizes to t-division parameters to make sure the look the same, Sizes Y
                if (tsStart.Count > sizesY.Count)
                {
                    int num = Math.Abs(tsStart.Count - sizesY.Count);

                    for (int i = 0; i < num; i++)
                    {
                        sizesY.Add(sizesY[sizesY.Count - 1]);
                    }
                }

                //Add angles to t-division parameters to make sure the look the same, Rotation1
                if (tsStart.Count > angles.Count)
                {
                    // Padding with the last angle means stations beyond the supplied list keep the
                    // final rotation instead of falling back to zero.
                    int num = Math.Abs(tsStart.Count - angles.Count);

                    for (int i = 0; i < num; i++)
                    {
                        angles.Add(angles[angles.Count - 1]);
                    }
                }

                //Add angles to t-division parameters to make sure the look the same, Rotation2
                if (tsStart.Count > rotation2.Count)
                {
                    int num = Math.Abs(tsStart.Count - rotation2.Count);

                    for (int i = 0; i < num; i++)
                    {
                        rotation2.Add(rotation2[rotation2.Count - 1]);
                    }
                }

                //Set normalized domain
                Interval domain = new Interval(0.0, 1.0);
                // A 0-1 domain lets both the weighted path and the arc-length lookup treat t as a
                // fraction of the curve. This changes the curve object itself.
                curve.Domain = domain;
            
                //List of all domain parameters (weighted or not)
                List<double> ts = new List<double>();

                // ts collects one curve parameter per station, in the same order as tsStart.
                for (int i=0; i<tsStart.Count; i++)
                {
                    //Add all t parameters to ts
                    if(weighted == true)
                    {
                        // A weighted t is used as a raw parameter, so the spacing follows how the
                        // curve's parameterization is distributed rather than its length.
                        ts.Add(tsStart[i]);
                    }
                    else
                    {
                        // An unweighted t is a length fraction. NormalizedLengthParameters returns
                        // the parameter where that fraction of the curve length is reached, so 0.5
                        // gives the parameter at the midpoint by length.
                        double tt= 0.0;

                        List<double> paramSearch = new List<double>();

                        // The call always receives two values: the wanted one, with 0.0 or 1.0
                        // beside it. Only the wanted value's result is kept, index 0 when t is 0.0
                        // and index 1 otherwise; for example, t = 1.0 sends {0.0, 1.0} and reads
                        // index 1.
                        if(tsStart[i] == 0.0)
                        {
                            paramSearch.Add(tsStart[i]);
                            paramSearch.Add(1.0);

                            double[] tVals = curve.NormalizedLengthParameters(paramSearch.ToArray(), DocumentTolerance());

                            tt = tVals[0];
                        }
                        else
                        {
                            paramSearch.Add(0.0);
                            paramSearch.Add(tsStart[i]);

                            double[] tVals = curve.NormalizedLengthParameters(paramSearch.ToArray(), DocumentTolerance());

                            tt = tVals[1];
                        }

                        ts.Add(tt);
                    }
                }

                // cPlanes holds one frame per station, in step with ts. Each frame's origin is the
                // curve point and its Z axis follows the curve there.
                List<Plane> cPlanes = new List<Plane>();
                //Get a list of curve planes at t
                for (int i = 0; i < ts.Count; i++)
                {
                    List<double> paramSearch = new List<double>();
                    Plane cPlane = new Plane();

                    //Workaround for weird getcurvepalanes bug at t = 0/1.0, add arbitrary number slighty after 0/1.0, get frame of that, ignore the arbitrary number frame, add frame from 0/1.0
                    if (ts[i] == 0.0)
                    {
                        // Every list passed to GetPerpendicularFrames starts at 0.0. Each frame is
                        // therefore found the same way from the curve start, independent of the
                        // other stations.
                        paramSearch.Add(ts[i]);
                        paramSearch.Add(1.0);

                        Plane[] temp = curve.GetPerpendicularFrames(paramSearch);

                        cPlane = temp[0];
                    }
                    else
                    {                        
                        paramSearch.Add(0.0);
                        paramSearch.Add(ts[i]);

                        Plane[] temp = curve.GetPerpendicularFrames(paramSearch);

                        cPlane = temp[1];
                    }

                    // Each frame then carries its station's rectangle: the X and Y intervals are
                    // measured along the frame's X and Y axes from the curve point. Rotation 1
                    // turns the rectangle about its own center, and rotation 2 turns it about the
                    // curve point, both around the frame's Z axis. The two rotations differ only
                    // when an interval is off-center; for example, X = (0, 1) puts the center 0.5
                    // along X, so rotation 2 swings the rectangle around the curve.
                    cPlanes.Add(cPlane);
                }


                //Get a list of twisted box rectangles (horizontal axis: 1, horizontal axis: 0, centered) of size x for all domain parameters along curve
                List<Rectangle3d> tBoxRects= new List<Rectangle3d>();
                //Get rectangles
                for (int i = 0; i < cPlanes.Count; i++)
                {
                    //Twisted box rectangle at plane
                    Rectangle3d tBoxRect = new Rectangle3d(cPlanes[i], sizesX[i], sizesY[i]);
                    //Rotate rectangle around its center
                    tBoxRect.Transform(Transform.Rotation(RhinoMath.ToRadians(angles[i]), cPlanes[i].ZAxis, tBoxRect.Center));

                    //Rotate around the curve
                    tBoxRect.Transform(Transform.Rotation(RhinoMath.ToRadians(rotation2[i]), cPlanes[i].ZAxis, cPlanes[i].Origin));

                    //Add it to rects list
                    tBoxRects.Add(tBoxRect);
                }

                //Create twisted boxes from rects
                for (int i = 0; i < tBoxRects.Count - 1; i++)
                {
                    // Rectangle i supplies the top face list and rectangle i+1 the bottom face
                    // list. Consecutive boxes therefore share their end rectangles, which is what
                    // makes the chain connected.
                    List<Point3d> BFacePoints = new List<Point3d>();
                    List<Point3d> TFacePoints = new List<Point3d>();
                    //Get all four points of both current and next rectangles (bottom and top faces)
                    for (int j = 0; j < 4; j++)
                    {
                        // The first four control points of the rectangle's NURBS curve are its
                        // corners in winding order, and only those four are read.
                        BFacePoints.Add(tBoxRects[i + 1].ToNurbsCurve().Points[j].Location);
                        TFacePoints.Add(tBoxRects[i].ToNurbsCurve().Points[j].Location);
                    }
                    //Combine both lists of four into one eight-point list for twisted box creation
                    List<Point3d> allPointsList = new List<Point3d>();
                    // The current rectangle's corners take positions 0-3 and the next rectangle's
                    // corners take 4-7.
                    allPointsList.AddRange(TFacePoints);
                    allPointsList.AddRange(BFacePoints);

                    //Create twisted box
                    GH_TwistedBox tBox = new GH_TwistedBox(allPointsList);
                    //Add to all boxes list
                    allTBoxes.Add(tBox);
                }

                //Reorient all boxes so their local orientation looks correct when they are composed into a psuedo continuous structure 
                //(twisted box corner planes are sequential along curves length, [C .. 7 is the first face winding after the 0 corner, rather than using a bottom face and then a top face))
                List<GH_TwistedBox> finalList = new List<GH_TwistedBox>();
                // Corners 0-3 lie on the rectangle at station i and 4-7 on station i+1. The order
                // 0,3,7,4 makes the new first face a side face spanning both stations, and 1,2,6,5
                // makes the opposite side. For example, new corner 2 is corner 3 of the next
                // rectangle, and each new corner k and k+4 are old corners on the same rectangle
                // edge.
                for (int i = 0; i < allTBoxes.Count; i++)
                {
                    List<Point3d> tBoxPointReorientList = new List<Point3d>();
                    tBoxPointReorientList.Add(allTBoxes[i].Corner(0));
                    tBoxPointReorientList.Add(allTBoxes[i].Corner(3));
                    tBoxPointReorientList.Add(allTBoxes[i].Corner(7));
                    tBoxPointReorientList.Add(allTBoxes[i].Corner(4));
                    tBoxPointReorientList.Add(allTBoxes[i].Corner(1));
                    tBoxPointReorientList.Add(allTBoxes[i].Corner(2));
                    tBoxPointReorientList.Add(allTBoxes[i].Corner(6));
                    tBoxPointReorientList.Add(allTBoxes[i].Corner(5));


                    // A new box is built from the reordered points, and only these reordered boxes
                    // reach the output.
                    GH_TwistedBox tBoxReorient = new GH_TwistedBox(tBoxPointReorientList);
                    finalList.Add(tBoxReorient);
                }

                //Output Twisted boxes list
                DA.SetDataList(0, finalList);
            }
            else
            {
                //Errors
                if (tsStart.Count < sizesX.Count)
                {
                    // Each check is separate, so every list that is too long gets its own error,
                    // and no output is set.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more {x} sizes than {t} curve division parameters.");
                }
                if (tsStart.Count < sizesY.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more {y} sizes than {t} curve division parameters.");
                }
                if (tsStart.Count < angles.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more rotation 1's than {t} curve division parameters.");
                }
                if (tsStart.Count < rotation2.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more rotation 2's than {t} curve division parameters.");
                }
            }
        }
        
        //Icon
        protected override Bitmap Icon => Resources.PfTBoxCrvVarIcon;
        
        //Exposure
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        //GUID
        public override Guid ComponentGuid => new Guid("6D26EB31-1F75-456B-B752-03050F23E7AD");
    }
}
