/*
 * Remaps numbers through graph curves drawn inside a rectangle, as a Grasshopper component.
 * SolveInstance reads the inputs and can resize the rectangle to the curves' extents. It then
 * projects the curves onto the rectangle's surface and builds an X axis and a Y axis along two of
 * its edges. Each value is placed along the X axis by linear interpolation of its domain, and a
 * plane through that point, perpendicular to the X axis, is cut with the projected curves. The hit
 * nearest the axis is read back as a 0 to 1 Y parameter and scaled into the Y domain, while
 * parallel per-value lists collect points, lines, mapped numbers and flags. Labels become outline
 * curves, and all eleven outputs are written by index at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Drawing; //Bitmap

namespace Braravel.Components.Components_Number._2_Number
{
    /// <summary>
    /// Grasshopper component with no fields, so every solution depends only on the inputs read in
    /// SolveInstance.
    /// </summary>
    public class CurveGraphMapper : GH_Component
    {
        /// Initializes a new instance of the CurveGraphMapper class.
        public CurveGraphMapper()
          : base("Curve Graph Mapper", "CrvGraphMap",
              "Remap values with a custom graph using input curves.",
              "Braravel", "Number")
        {
        }

        // Inputs
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input indices 0 to 7 follow this registration order, and SolveInstance reads them by
            // the same indices.
            pManager.AddCurveParameter      ("Curves",      "C",    "One or multiple graph curves to graph map values with",                                                                                                                                                   GH_ParamAccess.list);
            pManager.AddRectangleParameter  ("Rectangle",   "R",    "Rectangle which defines the boundary of the graph, graph curves should be atleast partially inside this boundary",                                                                                        GH_ParamAccess.item);
            pManager.AddNumberParameter     ("Values",      "V",    "Values to graph map. Values are plotted along the X Axis, intersected with the graph curves, then mapped to the Y Axis",                                                                                   GH_ParamAccess.list);
            pManager.AddIntervalParameter   ("X Axis",      "X",    "Domain of the graphs X Axis, where the values get plotted (if omitted the input value lists domain bounds is used)",                                                                                       GH_ParamAccess.item);
            pManager.AddIntervalParameter   ("Y Axis",      "Y",    "Domain of the graphs Y Axis, where the values get mapped to (if omitted the input value lists domain bounds is used)",                                                                                    GH_ParamAccess.item);
            // Flip, Snap and Text Size carry defaults of false, false and 1, so they have data
            // even when unconnected.
            pManager.AddBooleanParameter    ("Flip",        "F",    "Flip the graphs X Axis from the bottom of the graph to the top of the graph",                                                                                                                              GH_ParamAccess.item,    false);
            pManager.AddBooleanParameter    ("Snap",        "S",    "Resize the graph by snapping it to the extents of the graph curves, in the plane of the boundary rectangle",                                                                                               GH_ParamAccess.item,    false);
            pManager.AddNumberParameter     ("Text Size",   "T",    "Size of the graph labels",                                                                                                                                                                                 GH_ParamAccess.item,    1);

            // Only the two domains may be left empty; SolveInstance then derives both from the
            // minimum and maximum of the input values.
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }
        // Outputs
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output indices 0 to 10 here must match the SetData calls at the end of
            // SolveInstance.
            pManager.AddNumberParameter     ("Mapped",          "M",    "Resulting graph mapped values, mapped on the Y Axis",                                                                                                                                              GH_ParamAccess.list);
            pManager.AddCurveParameter      ("Graph Curves",    "gC",   "The graph curves inside the boundary of the graph",                                                                                                                                                GH_ParamAccess.list);
            pManager.AddPointParameter      ("Graph Points",    "gP",   "The points on the graph curves where the X Axis input values intersected",                                                                                                                         GH_ParamAccess.list);
            pManager.AddLineParameter       ("Value Lines",     "vL",   "The lines from the X Axis input values to the graph curves",                                                                                                                                       GH_ParamAccess.list);
            pManager.AddPointParameter      ("Value Points",    "vP",   "The points plotted on the X Axis which represent the input values",                                                                                                                                GH_ParamAccess.list);
            pManager.AddLineParameter       ("Mapped Lines"    ,"mL",   "The lines from the graph curves to the Y Axis graph mapped values",                                                                                                                                GH_ParamAccess.list);
            pManager.AddPointParameter      ("Mapped Points",   "mP",   "The points mapped on the Y Axis which represent the graph mapped values",                                                                                                                         GH_ParamAccess.list);
            pManager.AddSurfaceParameter    ("Boundary",        "B",    "The graph boundary background as a surface",                                                                                                                                                       GH_ParamAccess.item);
            pManager.AddCurveParameter      ("Labels",          "L",    "The graph labels as curve outlines",                                                                                                                                                               GH_ParamAccess.list);
            pManager.AddBooleanParameter    ("Out Of Bounds",   "O",    "True for input values outside of the X Axis domain bounds" + Environment.NewLine + "False for input values inside of the X Axis domain bounds",                                                     GH_ParamAccess.list);
            pManager.AddBooleanParameter    ("Intersected",     "I",    "True for input values on the X Axis which intersect a graph curve" + Environment.NewLine + "False for input values on the X Axis which do not intersect a graph curve",                                    GH_ParamAccess.list);

            // Hides the viewport preview of graph points, value lines, value points, mapped lines
            // and mapped points (indices 2 to 6), so only the graph curves, boundary and labels
            // preview by default.
            pManager.HideParameter(2);
            pManager.HideParameter(3);
            pManager.HideParameter(4);
            pManager.HideParameter(5);
            pManager.HideParameter(6);
        }

        /// This is the method that actually does the work.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get inputs
            List<Curve> inCurves = new List<Curve>();
            // Curves may be anywhere in space; they are projected onto the rectangle later, so
            // only their shadow on it matters.
            DA.GetDataList(0, inCurves);

            Rectangle3d inRect = new Rectangle3d();
            DA.GetData(1, ref inRect);

            List<double> inVals = new List<double>();
            DA.GetDataList(2, inVals);

            // Default Interval that is kept only if nothing is connected; the later GetData result
            // decides whether it is replaced.
            Interval xAxis = new Interval();
            DA.GetData(3, ref xAxis);

            Interval yAxis = new Interval();
            DA.GetData(4, ref yAxis);

            bool inPFlip = false;
            DA.GetData(5, ref inPFlip);

            bool inPSnap = false;
            DA.GetData(6, ref inPSnap);

            double inPTextSize = 0;
            // Text Size scales every label height and every label offset below.
            DA.GetData(7, ref inPTextSize);

            // GetData returns false when the optional input has no data, which is how a supplied
            // domain is told apart from an absent one.
            bool inXDomain = DA.GetData(3, ref xAxis);
            bool inYDomain = DA.GetData(4, ref yAxis);

            // If domain not supplied, substitute from input value list.
            if (inXDomain == false)
            {
                // Example: values {3, 7, 5} with no X domain give the X axis 3 to 7, so 3 lands at
                // the axis start and 7 at its end.
                xAxis = new Interval(inVals.Min(), inVals.Max());
            }
            if (inYDomain == false)
            {
                // The Y axis falls back to the same value range, so with neither domain supplied,
                // values map back onto the range they came from.
                yAxis = new Interval(inVals.Min(), inVals.Max());
            }

            // Give message(s) about singleton domain numbers.
            if (xAxis.IsSingleton)
            {
                // Only a remark: solving goes on, and the singleton case is handled per value
                // inside the loop.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "X Axis domain is singleton (domain start and end are the same number), all input values will be plotted on the start of the X Axis.");
            }
            if (yAxis.IsSingleton)
            {
                // A singleton Y domain makes yDomainEnd - yDomainStart zero, so every mapped value
                // equals that single number.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Y Axis domain is singleton (domain start and end are the same number), all input values will be mapped to the Y Axis singleton domain number.");
            }

            //Declare lists
            List<double> mapVals = new List<double>();
            List<Curve> outCrvs = new List<Curve>();
            // pntVal, pntCurve, pntMap, mapVals, outOutOfBounds and outIntersected each receive
            // exactly one entry per input value, in input order, which the line loop relies on to
            // index them together.
            List<Point3d> pntCurve = new List<Point3d>();
            List<Point3d> pntVal = new List<Point3d>();
            List<Line> lineVal = new List<Line>();
            List<Point3d> pntMap = new List<Point3d>();
            List<Line> lineMap = new List<Line>();
            List<Curve> outLabels = new List<Curve>();
            List<bool> outOutOfBounds = new List<bool>();
            List<bool> outIntersected = new List<bool>();

            //Braravel - Snap
            if (inPSnap)
            {
                //Create a temporary rectangle boundary from input curves.
                BoundingBox crvBBs = BoundingBox.Unset;
                Plane tempBndPlane = new Plane();
                for (int j = 0; j < inCurves.Count; j++)
                {
                    tempBndPlane = inRect.Plane;
                    // A bounding box taken with a plane is expressed in that plane's coordinates,
                    // so the union is an axis-aligned box in the rectangle's own frame.
                    BoundingBox crvBB = inCurves[j].GetBoundingBox(tempBndPlane);
                    crvBBs.Union(crvBB);

                }
                // The rectangle is first built in WorldXY from the box's minimum and maximum
                // corners, then moved by PlaneToPlane into the boundary plane, giving a rectangle
                // in the original plane that wraps the curves.
                inRect = new Rectangle3d(Plane.WorldXY, crvBBs.Corner(true, true, true), crvBBs.Corner(false, false, false));
                inRect.Transform(Transform.PlaneToPlane(Plane.WorldXY, tempBndPlane));
            }

            //Create a surface from the input rectangle
            NurbsSurface bndSrf = NurbsSurface.CreateFromCorners(inRect.Corner(0), inRect.Corner(1), inRect.Corner(2), inRect.Corner(3));
            // The Brep form is what Curve.ProjectToBrep needs; the NurbsSurface itself becomes the
            // Boundary output.
            Brep bndBrep = bndSrf.ToBrep();

            //Project the input curves onto the boundary
            for (int i = 0; i < inCurves.Count; i++)
            {                
                //Project curve onto the input rectangle
                Curve[] pCrv = Curve.ProjectToBrep(inCurves[i], bndBrep, bndSrf.NormalAt(0.5, 0.5), GH_Component.DocumentTolerance());

                //Build list of curves projected onto the boundary rectangle
                outCrvs.AddRange(pCrv);
                               
            }

            // Curves whose projection misses the bounded surface add nothing, so outCrvs can be
            // empty even when curves were supplied.
            if (outCrvs.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "There are no curves in the graph, values will be mapped to the Y Axis domain start number.");
            }

            //Create axis lines (left to right)
            Line xLine = new Line();
            Line yLine = new Line();

            if (inPFlip == false)
            {
                // Unflipped, X runs along the edge from corner 0 to corner 1 and Y from corner 0
                // toward corner 3, so both axes start at corner 0.
                xLine = new Line(inRect.Corner(0), inRect.Corner(1));
                yLine = new Line(inRect.Corner(0), inRect.Corner(3));
            }
            if (inPFlip == true)
            {
                // Flipped, X runs along the opposite edge from corner 3 to corner 2 and Y runs
                // from corner 3 back to corner 0, so the Y axis starts at the flipped X axis.
                xLine = new Line(inRect.Corner(3), inRect.Corner(2));
                yLine = new Line(inRect.Corner(3), inRect.Corner(0));
            }

            //Convert axis lines to curves
            NurbsCurve xCrv = xLine.ToNurbsCurve();
            NurbsCurve yCrv = yLine.ToNurbsCurve();

            //Set number parameter domain and curve length range for the X Axis
            double xParamStart = xAxis.T0;
            double xParamEnd = xAxis.T1;
            // xCrvStart is 0, so the X mapping reduces to (value - T0) * axis length / (T1 - T0),
            // a length along the X axis.
            double xCrvStart = 0;
            double xCrvLength = xCrv.GetLength();

            //Reparameterize the Y Axis curve from 0 to 1
            Interval yCrvLineDomain = new Interval(0.0, 1.0);
            // On a straight line, a 0 to 1 domain makes any closest-point parameter equal to the
            // fraction of the Y axis length, which is then scaled into the Y domain.
            yCrv.Domain = yCrvLineDomain;
            //Set number parameter domain for the Y Axis
            double yParamStart = 0;
            // yParamStart and yParamEnd match the reparameterized line, so the Y formula divides
            // by 1.
            double yParamEnd = 1;
            double yDomainStart = yAxis.T0;
            double yDomainEnd = yAxis.T1;

            for (int k = 0; k < inVals.Count; k++)
            {
                //Initialize output values along X Axis
                double xMapped = 0;

                //For a singleton X Axis domain plot all values on the start of the axis
                if (xAxis.IsSingleton)
                {
                    // Singleton X domain: every value sits at length 0, and only a value exactly
                    // equal to T0 counts as in bounds.
                    xMapped = 0;
                    if (inVals[k] == xAxis.T0)
                    {
                        outOutOfBounds.Add(false);
                    }
                    else
                    {
                        outOutOfBounds.Add(true);
                    }
                }
                else
                {
                    //Map input values along X Axis
                    xMapped = xCrvStart + (((inVals[k] - xParamStart) * (xCrvLength - xCrvStart)) / (xParamEnd - xParamStart));

                    //Give runtime messages, snap to smallest and largest values on the graph
                    if (xMapped < 0)
                    {
                        // Example: X domain 0 to 10 on a 20-unit axis puts value 2.5 at (2.5 - 0)
                        // * 20 / 10 = 5. Values below the start by no more than document
                        // tolerance, measured in model length along the axis rather than domain
                        // units, are clamped but not flagged out of bounds.
                        if(xMapped < 0 - GH_Component.DocumentTolerance())
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "One or more input values are outside of the X Axis domain start, they will be plotted on the start of the X Axis");
                            outOutOfBounds.Add(true);
                        }
                        else
                        {
                            outOutOfBounds.Add(false);
                        }
                        // Clamping keeps PointAtLength on the axis, so out-of-range values plot at
                        // the start point.
                        xMapped = 0;
                    }
                    else if (xMapped > xCrv.GetLength())
                    {
                        // Example: with the same 0 to 10 domain on a 20-unit axis, value 12 gives
                        // 24, which exceeds 20 beyond tolerance, so it is flagged out of bounds
                        // and plotted at length 20.
                        if (xMapped > xCrv.GetLength() + GH_Component.DocumentTolerance())
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "One or more input values are outside of the X Axis domain end, they will be plotted on the end of the X Axis");
                            outOutOfBounds.Add(true);
                        }
                        else
                        {
                            outOutOfBounds.Add(false);
                        }
                        xMapped = xCrv.GetLength();
                    }
                    else
                    {
                        // Values inside the domain are flagged in bounds and plotted unchanged.
                        outOutOfBounds.Add(false);
                    }
                }

                //Find the point on the X Axis based on X Axis input value
                Point3d xPoint = xCrv.PointAtLength(xMapped);
                // Each value gets its X axis point, whether or not it later hits a curve.
                pntVal.Add(xPoint);

                //Create the plane at the X Axis input value, used to intersect with the graph curves
                Plane yPlane = new Plane(xPoint, xLine.Direction);

                //Create temporary list of intersection points
                List<Point3d> tempOutputPts = new List<Point3d>();

                //Intersect Curve and Plane
                for (int l = 0; l < outCrvs.Count; l++)
                {
                    // The plane through xPoint with the X axis direction as its normal cuts across
                    // the graph parallel to the Y axis, so each hit is where this value meets a
                    // curve.
                    Rhino.Geometry.Intersect.CurveIntersections sect = Rhino.Geometry.Intersect.Intersection.CurvePlane(outCrvs[l], yPlane, GH_Component.DocumentTolerance());
                    // Curves that miss the plane are skipped so that only real hits reach the
                    // pooled list.
                    if (sect==null||sect.Count==0)
                    {
                        continue;
                    }
                    for (int m = 0; m < sect.Count; m++)
                    {
                        // ParameterA is the parameter on the curve argument; hits from every curve
                        // are pooled before one is chosen.
                        tempOutputPts.Add(outCrvs[l].PointAt(sect[m].ParameterA));
                    }
                }

                //Give some runtime messages for values which do not intersect with the graph curves
                if (tempOutputPts.Count == 0)
                {
                    // The remark appears only when curves exist, since the empty-graph case was
                    // already reported once before the loop.
                    if (outCrvs.Count != 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "One or more input values on the X Axis does not intersect any graph curves, they will be mapped to the Y Axis domain start number.");
                    }
                    //Add input values and points to output list
                    pntCurve.Add(xPoint);
                    // Without a hit, the curve point falls back to xPoint and the mapped point to
                    // the Y axis start. The value line for this entry then has zero length, and
                    // the mapped line runs from the X point to the Y start.
                    pntMap.Add(yCrv.PointAtLength(0));
                    mapVals.Add(yAxis.T0);
                    outIntersected.Add(false);
                }
                else if(tempOutputPts.Count == 1)
                {
                    //Add found point on graph curve to output list
                    pntCurve.Add(tempOutputPts[0]);

                    //Find the curve parameter at the graph curve point
                    double floatyA = 0;
                    // ClosestPoint onto the 0 to 1 Y axis line gives the hit's height fraction.
                    // Example: Y domain 0 to 100 and a hit 30% up the axis give parameter 0.3,
                    // mapped to 0 + (0.3 - 0) * 100 / 1 = 30.
                    yCrv.ClosestPoint(tempOutputPts[0], out floatyA);
                    //Find the associated YAxis point from the interpolated float
                    pntMap.Add(yCrv.PointAt(floatyA));
                    //Map YAxis graph mapped values
                    floatyA = yDomainStart + (((floatyA - yParamStart) * (yDomainEnd - yDomainStart)) / (yParamEnd - yParamStart));
                    mapVals.Add(floatyA);
                    // Intersected is true whenever at least one curve was hit, independent of the
                    // out-of-bounds flag.
                    outIntersected.Add(true);
                }
                else
                {
                    //Create temporary distance list, sorted and paired with the tempOutputPts list
                    List<double> tempDistances = new List<double>();
                    // With several hits, each one is measured from xPoint, the value's point on
                    // the X axis.
                    for (int n = 0; n < tempOutputPts.Count; n++)
                    {
                        double tempDis = tempOutputPts[n].DistanceTo(xPoint);
                        tempDistances.Add(tempDis);
                    }
                    double[] distancesArray = tempDistances.ToArray();
                    Point3d[] pointsArray = tempOutputPts.ToArray();
                    // Array.Sort with a key array and an item array orders the points by their
                    // distances, so index 0 is the hit closest to the X axis; the other hits are
                    // dropped.
                    System.Array.Sort(distancesArray, pointsArray);


                    //Output only the closest point
                    pntCurve.Add(pointsArray[0]);

                    //Find the curve parameter at the graph curve point
                    double floatyB = 0;
                    // Same Y mapping as the single-hit branch, applied to the closest hit only.
                    yCrv.ClosestPoint(pointsArray[0], out floatyB);

                    //Find the associated YAxis point from the interpolated float
                    pntMap.Add(yCrv.PointAt(floatyB));
                    //Map YAxis graph mapped values
                    floatyB = yDomainStart + (((floatyB - yParamStart) * (yDomainEnd - yDomainStart)) / (yParamEnd - yParamStart));
                    mapVals.Add(floatyB);
                    outIntersected.Add(true);
                }
            }

            //Create lines
            for (int o = 0; o < mapVals.Count; o++)
            {
                // Index o is valid in all three point lists because each received one entry per
                // value; value lines run from the X axis to the curve, and mapped lines run from
                // the curve to the Y axis.
                Line lineAtoB = new Line(pntVal[o], pntCurve[o]);
                Line lineBtoC = new Line(pntCurve[o], pntMap[o]);

                lineVal.Add(lineAtoB);
                lineMap.Add(lineBtoC);
            }

            //Generate text entities

            //Generate X Axis Label
            TextEntity xLabel = new TextEntity();
            // Each label is a TextEntity placed on a plane built from the axis directions and then
            // exploded into curves.
            xLabel.Text = "X Axis - Input Values";
            xLabel.TextHeight = inPTextSize;

            //Set label plane
            Point3d xLocation = xCrv.PointAtNormalizedLength(0.5);
            // Label offsets are multiples of Text Size along the unit axis directions, so changing
            // Text Size moves labels proportionally while the graph stays fixed.
            Vector3d xMove = new Vector3d(yLine.Direction);
            xMove.Unitize();
            if (!inPFlip)
            {
                // Moving along the negated Y axis direction pushes the label to the outer side of
                // the X axis edge; flipped, yLine points the other way, so the same sign still
                // moves it outward.
                xMove = xMove * -inPTextSize * 3;
            }
            if (inPFlip)
            {
                xMove = xMove * -inPTextSize * 2;
            }
            Vector3d xMove2 = new Vector3d(xLine.Direction);
            xMove2.Unitize();
            // The shift back along X is also proportional to Text Size, independent of axis
            // length.
            xMove2 = xMove2 * -inPTextSize * 6.4;
            Vector3d xMoveTotal = xMove + xMove2;
            xLocation.Transform(Transform.Translation(xMoveTotal));
            if (!inPFlip)
            {
                // Unflipped, yLine points along the rectangle's +y; flipped, it points along -y,
                // so negating it keeps the label's up direction the same in both cases.
                xLabel.Plane = new Plane(xLocation, xLine.Direction, yLine.Direction);
            }
            if (inPFlip)
            {
                xLabel.Plane = new Plane(xLocation, xLine.Direction, -yLine.Direction);
            }

            // Explode turns the text into outline curves, which are the only form in which labels
            // are output.
            Curve[] xLabelCurve = xLabel.Explode();
            outLabels.AddRange(xLabelCurve);

            //Generate X AXIS START Label
            TextEntity xStartLabel = new TextEntity();
            // Domain numbers are printed with ToString, which uses the current culture's number
            // format.
            xStartLabel.Text = xAxis.T0.ToString();
            xStartLabel.TextHeight = inPTextSize * 0.75;

            //Set label Plane
            Point3d startLocation = xCrv.PointAtNormalizedLength(0);
            Vector3d startMove = new Vector3d(yLine.Direction);
            startMove.Unitize();
            if (!inPFlip)
            {
                startMove = startMove * -inPTextSize * 1.5;
            }
            if (inPFlip)
            {
                // The flipped start label uses a smaller outward offset than the unflipped 1.5
                // text sizes.
                startMove = startMove * -inPTextSize * 0.764;
            }
            startLocation.Transform(Transform.Translation(startMove));
            
            if (!inPFlip)
            {
                // Same plane choice as the axis title, keeping the start value upright in both
                // orientations.
                xStartLabel.Plane = new Plane(startLocation, xLine.Direction, yLine.Direction);
            }
            if (inPFlip)
            {
                xStartLabel.Plane = new Plane(startLocation, xLine.Direction, -yLine.Direction);
            }

            Curve[] xStartCurve = xStartLabel.Explode();
            outLabels.AddRange(xStartCurve);

            //Generate X AXIS END Label
            TextEntity xEndLabel = new TextEntity();
            // End label mirrors the start label at normalized length 1 of the X axis.
            xEndLabel.Text = xAxis.T1.ToString();
            xEndLabel.TextHeight = inPTextSize * 0.75;

            //Set label Plane
            Point3d endLocation = xCrv.PointAtNormalizedLength(1);
            Vector3d endMove = new Vector3d(yLine.Direction);
            endMove.Unitize();
            if (!inPFlip)
            {
                endMove = endMove * -inPTextSize * 1.5;
            }
            if (inPFlip)
            {
                // Flipped end offset matches the flipped start offset, so both domain numbers line
                // up.
                endMove = endMove * -inPTextSize * 0.764;
            }
            endLocation.Transform(Transform.Translation(endMove));

            if (!inPFlip)
            {
                xEndLabel.Plane = new Plane(endLocation, xLine.Direction, yLine.Direction);
            }
            if (inPFlip)
            {
                xEndLabel.Plane = new Plane(endLocation, xLine.Direction, -yLine.Direction);
            }
            Curve[] xEndCurve = xEndLabel.Explode();
            // Label curves accumulate in outLabels in order: X title, X start, X end, then the Y
            // labels.
            outLabels.AddRange(xEndCurve);

            //Generate Y Axis Label
            TextEntity yLabel = new TextEntity();
            // The Y title is placed at the midpoint of the Y axis and shifted outward by Text Size
            // multiples.
            yLabel.Text = "Y Axis - Mapped Values";
            yLabel.TextHeight = inPTextSize;

            //Set label plane
            Point3d yLocation = yCrv.PointAtNormalizedLength(0.5);
            Vector3d yMove = new Vector3d(xLine.Direction);
            yMove.Unitize();
            // Moving along the negated X direction places the Y labels outside the Y axis edge.
            yMove = yMove * -inPTextSize * 2;
            Vector3d yMove2 = new Vector3d(yLine.Direction);
            yMove2.Unitize();
            if (!inPFlip)
            {
                // Unflipped yLine points along +y and flipped along -y, so the sign is swapped to
                // keep this shift pointing the same way in the rectangle.
                yMove2 = yMove2 * -inPTextSize * 7.365;
            }
            if (inPFlip)
            {
                yMove2 = yMove2 * inPTextSize * 7.365;
            }
            Vector3d yMoveTotal = yMove + yMove2;
            yLocation.Transform(Transform.Translation(yMoveTotal));

            if (!inPFlip)
            {
                // Both branches give text running along the rectangle's +y with its up side toward
                // -x, so Y labels read the same whether flipped or not.
                yLabel.Plane = new Plane(yLocation, yLine.Direction, -xLine.Direction);
            }
            if (inPFlip)
            {
                yLabel.Plane = new Plane(yLocation, -yLine.Direction, -xLine.Direction);
            }
            Curve[] yLabelCurve = yLabel.Explode();
            outLabels.AddRange(yLabelCurve);

            //Generate Y AXIS START Label
            TextEntity yStartLabel = new TextEntity();
            yStartLabel.Text = yAxis.T0.ToString();
            yStartLabel.TextHeight = inPTextSize * 0.75;


            //Set label plane
            Point3d yStartLocation = yCrv.PointAtNormalizedLength(0);
            Vector3d yStartMove = new Vector3d(xLine.Direction);
            yStartMove.Unitize();
            // Y start and end labels sit 0.75 text sizes outside the Y axis edge, at the axis
            // ends.
            yStartMove = yStartMove * -inPTextSize * 0.75;
            yStartLocation.Transform(Transform.Translation(yStartMove));

            if (!inPFlip)
            {
                yStartLabel.Plane = new Plane(yStartLocation, yLine.Direction, -xLine.Direction);
            }
            if (inPFlip)
            {
                // Flipped, the Y start label sits at corner 3 since yCrv begins there, while its
                // reading direction stays unchanged.
                yStartLabel.Plane = new Plane(yStartLocation, -yLine.Direction, -xLine.Direction);
            }
            Curve[] yStartCurve = yStartLabel.Explode();
            outLabels.AddRange(yStartCurve);

            //Generate Y AXIS END Label
            TextEntity yEndLabel = new TextEntity();
            yEndLabel.Text = yAxis.T1.ToString();
            yEndLabel.TextHeight = inPTextSize * 0.75;


            //Set label plane
            Point3d yEndLocation = yCrv.PointAtNormalizedLength(1);
            Vector3d yEndMove = new Vector3d(xLine.Direction);
            yEndMove.Unitize();
            yEndMove = yEndMove * -inPTextSize * 0.75;
            // The end label sits at the far end of the Y axis, which is corner 3 unflipped or
            // corner 0 flipped.
            yEndLocation.Transform(Transform.Translation(yEndMove));

            if (!inPFlip)
            {
                yEndLabel.Plane = new Plane(yEndLocation, yLine.Direction, -xLine.Direction);
            }
            if (inPFlip)
            {
                yEndLabel.Plane = new Plane(yEndLocation, -yLine.Direction, -xLine.Direction);
            }
            Curve[] yEndCurve = yEndLabel.Explode();
            // Every label is added, whether or not any values were mapped.
            outLabels.AddRange(yEndCurve);

            //Set outputs
            DA.SetDataList(0, mapVals);
            // The projected curves are output rather than the input curves, so they show what was
            // actually intersected.
            DA.SetDataList(1, outCrvs);
            DA.SetDataList(2, pntCurve);
            DA.SetDataList(3, lineVal);
            DA.SetDataList(4, pntVal);
            DA.SetDataList(5, lineMap);
            DA.SetDataList(6, pntMap);
            // The boundary surface was built after any snap, so it matches the rectangle the graph
            // actually used.
            DA.SetData(7, bndSrf);
            DA.SetDataList(8, outLabels);
            // The flag lists align by index with the input values and the mapped values.
            DA.SetDataList(9, outOutOfBounds);
            DA.SetDataList(10, outIntersected);
        }

        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// Provides an Icon for the component.
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The component icon comes from the project's embedded resources.
                return Properties.Resources.PfCrvGraphMapIcon;
            }
        }

        /// Gets the unique ID for this component. Do not change this ID after release.
        public override Guid ComponentGuid
        {
            get { return new Guid("cae9fe53-6d63-44ed-9d6d-13180fbf6f89"); }
        }
    }
}
