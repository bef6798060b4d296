/*
 * Builds a three-dimensional grid of eight-cornered twisted boxes that runs through an ordered
 * stack of surfaces. SolveInstance reads the surfaces and three parameter lists, and converts each
 * surface to a NURBS surface with a unit domain. For each (u, v) station it interpolates a curve
 * through the matching point on every surface, taken in list order, and splits that curve where it
 * meets the inner surfaces. A w value then picks a segment by its integer part and a spot on that
 * segment by its fractional part. Eight corner lists are filled in the same u, v, w nesting order,
 * so entry n of every list belongs to the same cell, and a final loop joins the entries into
 * boxes. Nothing is kept between solutions; all working data lives in locals of SolveInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;
using System.Drawing;
using Braravel.Properties;


namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Grasshopper component with one surface-list input, three numeric parameter lists, an
    /// interpolation selector, and one list output of twisted boxes; all geometry is computed in
    /// SolveInstance.
    /// </summary>
    public class TwistedBoxThroughSurfaces_OBSOLETE : GH_Component
    {

        /// <summary>
        /// The base constructor arguments are, in order, the display name, nickname, description,
        /// tab category and subcategory under which Grasshopper lists the component.
        /// </summary>
        public TwistedBoxThroughSurfaces_OBSOLETE() : base("Twisted Box Through Surfaces", "TBoxThruSrfs", "Create a layered array of connected twisted boxes through a set of surfaces from domain dividing parameters.", "Braravel", "Twisted Box"){}

        /// <summary>
        /// Registers five inputs whose positions (0 to 4) are the indices SolveInstance later reads
        /// with DA.GetData and DA.GetDataList, so the order here and the indices there must stay in
        /// step.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Set of surfaces to create twisted box array through", GH_ParamAccess.list);
            // The u and v lists are read as normalized surface parameters, because SolveInstance
            // resets every surface domain to [0, 1]. With the default five values each direction
            // gives four intervals.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain (0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
            // The w values are in surface-index units rather than 0 to 1: with three surfaces, 0
            // is the first surface, 1 the second and 2 the last, and 0.5 lies partway between the
            // first two. The default {0, 0.5, 1} gives two layers of boxes.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters through surfaces {w} domain (0.0 = {w}Surface at index 0, Index number of last surface = {w}Surface at last index)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and the index of the last surface, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.5, 1.0 });
            // SolveInstance resets values outside 0 to 3 to 0. Value 0 gives a degree-1 curve
            // through the stacked points; 1 to 3 give degree-3 curves whose knot style comes from
            // interpolationKnotArray.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Declares one list output using the custom twisted-box parameter type, so SolveInstance
        /// can hand it GH_TwistedBox objects directly.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param = new Parameter_TwistedBox();

            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted box array through surfaces", GH_ParamAccess.list);
        }
        /// <summary>
        /// Runs once per solution. It gathers points at every (u, v, w) grid station through the
        /// surface stack, then joins eight neighbouring stations into each box. With the defaults
        /// (five u, five v, three w) it makes 4 × 4 × 2 = 32 boxes. Each corner list is filled by
        /// the same nested loop pattern; only the starting index (0 or 1) of each of the u, v and w
        /// loops differs between lists.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Surface> incomingSurfaces = new List<Surface>();
            // The order of the surfaces in this list sets the w direction. The interpolated curves
            // pass through the surfaces in this order, and w index 0 refers to the first surface.
            DA.GetDataList(0, incomingSurfaces);

            List<double> pU = new List<double>();
            DA.GetDataList(1, pU);

            List<double> pV = new List<double>();
            DA.GetDataList(2, pV);

            List<double> pW = new List<double>();
            DA.GetDataList(3, pW);

            int interpolationType = 0;
            DA.GetData(4, ref interpolationType);

            // The stacked-curve construction needs at least two points per curve. The error branch
            // fires when exactly one surface arrives, and then nothing is computed or output.
            if (incomingSurfaces.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Between Surfaces requires atleast two surfaces.");
            } // end of if multiple surfaces check
            else
            {
                // An out-of-range value would index past the three entries of
                // interpolationKnotArray, so it is replaced by linear interpolation and a warning
                // is shown.
                if (interpolationType < 0 || interpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationType = 0;
                } // end of interpolation type validity check

                // One value alone would give zero intervals and so zero boxes. Putting 0.0 in
                // front turns it into one interval: an input of {0.6} becomes {0.0, 0.6}. The same
                // rule is applied to v and w below.
                if (pU.Count == 1)
                {
                    pU.Insert(0, 0.0);
                } // end of if extra parameter

                if (pV.Count == 1)
                {
                    pV.Insert(0, 0.0);
                } // end of if extra parameter

                if (pW.Count == 1)
                {
                    pW.Insert(0, 0.0);
                } // end of if extra parameter


                //--------------------------------------------locals--------------------------------------------

                //number of twisty boxes to add at end of method
                double numOfBoxesToCreate = (pU.Count - 1) * (pV.Count - 1) * (pW.Count - 1);

                //the list of resulting twisty boxes
                List<GH_TwistedBox> twistedBoxResult = new List<GH_TwistedBox>();

                //list of surfaces with which to calculate points from
                List<NurbsSurface> surfacesToDivide = new List<NurbsSurface>();

                //--------------------------------------------end locals--------------------------------------------

                //--------------------------------------------convert to nurbsurface--------------------------------------------
                for (int srNum = 0; srNum < incomingSurfaces.Count; srNum++)
                {
                    // A surface whose degree is 2 or less in either direction is rebuilt as degree
                    // 3 in both directions, with three times its control-point count in each
                    // direction. A degree-1 plane with 2 × 2 control points, for example, becomes
                    // a degree-3 surface with 6 × 6. Other surfaces are only converted to NURBS.
                    if (incomingSurfaces[srNum].Degree(0) <= 2 || incomingSurfaces[srNum].Degree(1) <= 2)
                    {
                        // The control-point counts come from a NURBS conversion of the incoming
                        // surface, so the tripling is based on the NURBS form of any surface type.
                        NurbsSurface rebuiltAndConvertedSurface = incomingSurfaces[srNum].Rebuild(3, 3, incomingSurfaces[srNum].ToNurbsSurface().Points.CountU * 3, incomingSurfaces[srNum].ToNurbsSurface().Points.CountV * 3);
                        surfacesToDivide.Add(rebuiltAndConvertedSurface);
                    }
                    else
                    {
                        // Surfaces that are already degree 3 or higher in both directions keep
                        // their shape and are only converted, so PointAt below works on a
                        // NurbsSurface for every input.
                        NurbsSurface convertedNurbsSurface = incomingSurfaces[srNum].ToNurbsSurface();
                        surfacesToDivide.Add(convertedNurbsSurface);
                    }
                }// end of convert to nurbsurface
                //--------------------------------------------end convert to nurbsurface--------------------------------------------


                //-------------------------------------line-------------------------------------
                Interval lineInt = new Interval(0, 1);
                // Setting both domains to [0, 1] on every surface makes a (u, v) pair from the
                // inputs name the same relative spot on each surface, whatever parameter ranges
                // the surfaces had on arrival.
                for (int v = 0; v < surfacesToDivide.Count; v++)
                {
                    surfacesToDivide[v].SetDomain(0, lineInt);
                    surfacesToDivide[v].SetDomain(1, lineInt);
                } // end of unitize domains

                // The list is indexed by interpolationType - 1: type 1 uses Chord, type 2
                // ChordSquareRoot, type 3 Uniform. Type 0 never reads it. The order of the Add
                // calls below must match the numbering shown in the input description.
                List<CurveKnotStyle> interpolationKnotArray = new List<CurveKnotStyle>();
                CurveKnotStyle chordKnots = CurveKnotStyle.Chord;
                CurveKnotStyle chordSquareRootKnots = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle uniformKnots = CurveKnotStyle.Uniform;
                interpolationKnotArray.Add(chordKnots);
                interpolationKnotArray.Add(chordSquareRootKnots);
                interpolationKnotArray.Add(uniformKnots);

                //-------------------------------------line-------------------------------------


                //--------------------------------------------P0 calculation--------------------------------------------
                List<Point3d> p0PointSet1 = new List<Point3d>();
                {
                    // Corner P0 takes u index i, v index j and w index k, all starting at 0, so it
                    // is the low-u, low-v, low-w corner of each cell. The loops nest u, then v,
                    // then w, so cell (i, j, k) lands at list index (i × (V - 1) + j) × (W - 1) +
                    // k, where V and W are the v and w list counts. With the defaults, index 1 is
                    // (0, 0, 1) and index 2 is (0, 1, 0).
                    for (int p0p1 = 0; p0p1 < pU.Count - 1; p0p1++)
                    {
                        for (int p0p2 = 0; p0p2 < pV.Count - 1; p0p2++)
                        {
                            List<Point3d> constructionPoints = new List<Point3d>();
                            // Gathers one point per surface at the same (u, v) parameters, in
                            // surface-list order. These points are the stations the through-stack
                            // curve must pass.
                            for (int n0 = 0; n0 < surfacesToDivide.Count; n0++)
                            {
                                Point3d reconstructionPoint = surfacesToDivide[n0].PointAt(pU[p0p1], pV[p0p2]);
                                constructionPoints.Add(reconstructionPoint);
                            } // end of surface reference
                            Curve interpolationCurve;
                            if (interpolationType == 0)
                            {
                                // Degree 1 gives a polyline through the stacked points, so each
                                // piece between two surfaces is straight.
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 1);
                            }
                            else
                            {
                                // Degree-3 interpolation gives one smooth curve through all the
                                // stacked points. The knot style changes how the parameter spacing
                                // follows the distances between points, which changes the curve's
                                // shape between surfaces.
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 3, interpolationKnotArray[interpolationType - 1]);
                            }// end of interpolation types
                            List<double> closestPointParams = new List<double>();
                            // Only the inner points (from the second to the next-to-last surface)
                            // are projected. The curve already starts and ends at the first and
                            // last points, so their parameters are not needed as cut points.
                            for (int p0 = 1; p0 < constructionPoints.Count - 1; p0++)
                            {
                                double closestPointParam = 0.0;
                                // The interpolated curve passes through each construction point,
                                // so the closest-point parameter is where that surface's point
                                // lies on the curve.
                                interpolationCurve.ClosestPoint(constructionPoints[p0], out closestPointParam);
                                closestPointParams.Add(closestPointParam);
                            }

                            // With N surfaces, the N - 2 inner parameters cut the curve into N - 1
                            // pieces. Piece s runs from surface s to surface s + 1, which is what
                            // the w lookup below relies on.
                            Curve[] splitCurve = interpolationCurve.Split(closestPointParams);
                            // The w loop runs from index 0 to the next-to-last entry, so P0 uses
                            // the lower w bound of each layer. Each pass adds one point, so every
                            // (u, v) station adds W - 1 points in w order.
                            for (int p01 = 0; p01 < pW.Count - 1; p01++)
                            {
                                int indexOfCurveToReferenceForPoint = 0;
                                double normCurveRefParam = 0.0;
                                // A w value at or below zero is clamped to the start of the first
                                // piece, which is the point on the first surface.
                                if (pW[p01] <= 0.0)
                                {
                                    indexOfCurveToReferenceForPoint = 0;
                                    normCurveRefParam = 0.0;
                                } // end of if first result
                                else if (pW[p01] >= surfacesToDivide.Count - 1)
                                {
                                    // A w value at or beyond the last surface index is clamped to
                                    // the end of the last piece, which is the point on the last
                                    // surface. With three surfaces, any w of 2 or more gives piece
                                    // 1 at its end.
                                    indexOfCurveToReferenceForPoint = surfacesToDivide.Count - 2;
                                    normCurveRefParam = 1.0;
                                } // end of lastresult
                                else
                                {
                                    // The integer part picks the piece and the fractional part
                                    // gives the position along it. With three surfaces, w = 1.25
                                    // gives piece 1 at fraction 0.25, and w = 1.0 gives piece 1 at
                                    // fraction 0, the point on the second surface.
                                    indexOfCurveToReferenceForPoint = (int)Math.Floor(pW[p01]);
                                    normCurveRefParam = pW[p01] % 1;
                                }

                                Interval thisInterval = new Interval(0, 1);
                                splitCurve[indexOfCurveToReferenceForPoint].Domain = thisInterval;

                                // The fraction is a share of the piece's arc length, not of its
                                // curve parameter. On a curved cubic piece, w = 0.5 therefore
                                // lands halfway along the length between two surfaces.
                                Point3d newPoint3d = splitCurve[indexOfCurveToReferenceForPoint].PointAtNormalizedLength(normCurveRefParam);
                                p0PointSet1.Add(newPoint3d);
                            } // end of p01

                        } // end of p02
                    } // end of p01

                }
                //--------------------------------------------end P0 calc--------------------------------------------

                //--------------------------------------------P1 calc--------------------------------------------
                List<Point3d> p1PointSet1 = new List<Point3d>();
                {
                    // Corner P1 starts the v loop at index 1 and keeps u and w at their lower
                    // indices, so it is the corner at (i, j + 1, k). The loop counts match P0, so
                    // entry n describes the same cell.
                    for (int p1p1 = 0; p1p1 < pU.Count - 1; p1p1++)
                    {
                        for (int p1p2 = 1; p1p2 < pV.Count; p1p2++)
                        {
                            List<Point3d> constructionPoints = new List<Point3d>();
                            for (int n1 = 0; n1 < surfacesToDivide.Count; n1++)
                            {
                                Point3d reconstructionPoint = surfacesToDivide[n1].PointAt(pU[p1p1], pV[p1p2]);
                                constructionPoints.Add(reconstructionPoint);
                            } // end of surface reference

                            Curve interpolationCurve;
                            if (interpolationType == 0)
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 1);
                            }
                            else
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 3, interpolationKnotArray[interpolationType - 1]);
                            }// end of interpolation types
                            List<double> closestPointParams = new List<double>();
                            for (int p0 = 1; p0 < constructionPoints.Count - 1; p0++)
                            {
                                double closestPointParam = 0.0;
                                interpolationCurve.ClosestPoint(constructionPoints[p0], out closestPointParam);
                                closestPointParams.Add(closestPointParam);
                            }

                            Curve[] splitCurve = interpolationCurve.Split(closestPointParams);
                            for (int p11 = 0; p11 < pW.Count - 1; p11++)
                            {
                                int indexOfCurveToReferenceForPoint = 0;
                                double normCurveRefParam = 0.0;
                                if (pW[p11] <= 0.0)
                                {
                                    indexOfCurveToReferenceForPoint = 0;
                                    normCurveRefParam = 0.0;
                                } // end of if first result
                                else if (pW[p11] >= surfacesToDivide.Count - 1)
                                {
                                    indexOfCurveToReferenceForPoint = surfacesToDivide.Count - 2;
                                    normCurveRefParam = 1.0;
                                } // end of lastresult
                                else
                                {
                                    indexOfCurveToReferenceForPoint = (int)Math.Floor(pW[p11]);
                                    normCurveRefParam = pW[p11] % 1;
                                }// elses

                                Interval thisInterval = new Interval(0, 1);
                                splitCurve[indexOfCurveToReferenceForPoint].Domain = thisInterval;

                                Point3d newPoint3d = splitCurve[indexOfCurveToReferenceForPoint].PointAtNormalizedLength(normCurveRefParam);
                                p1PointSet1.Add(newPoint3d);
                            } // end of p12

                        } // end of p11
                    } // end of p10

                }
                //--------------------------------------------end P1 calc--------------------------------------------

                //--------------------------------------------P2 calc--------------------------------------------
                List<Point3d> p2PointSet1 = new List<Point3d>();
                {
                    // Corner P2 starts both the u and v loops at index 1 and keeps the lower w
                    // index, so it is the corner at (i + 1, j + 1, k), diagonally opposite P0 on
                    // the lower-w face.
                    for (int p2p1 = 1; p2p1 < pU.Count; p2p1++)
                    {
                        for (int p2p2 = 1; p2p2 < pV.Count; p2p2++)
                        {
                            List<Point3d> constructionPoints = new List<Point3d>();
                            for (int n2 = 0; n2 < surfacesToDivide.Count; n2++)
                            {
                                Point3d reconstructionPoint = surfacesToDivide[n2].PointAt(pU[p2p1], pV[p2p2]);
                                constructionPoints.Add(reconstructionPoint);
                            } // end of surface reference

                            Curve interpolationCurve;
                            if (interpolationType == 0)
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 1);
                            }
                            else
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 3, interpolationKnotArray[interpolationType - 1]);
                            }// end of interpolation types
                            List<double> closestPointParams = new List<double>();
                            for (int p0 = 1; p0 < constructionPoints.Count - 1; p0++)
                            {
                                double closestPointParam = 0.0;
                                interpolationCurve.ClosestPoint(constructionPoints[p0], out closestPointParam);
                                closestPointParams.Add(closestPointParam);
                            }

                            Curve[] splitCurve = interpolationCurve.Split(closestPointParams);
                            for (int p21 = 0; p21 < pW.Count - 1; p21++)
                            {
                                int indexOfCurveToReferenceForPoint = 0;
                                double normCurveRefParam = 0.0;
                                if (pW[p21] <= 0.0)
                                {
                                    indexOfCurveToReferenceForPoint = 0;
                                    normCurveRefParam = 0.0;
                                } // end of if first result
                                else if (pW[p21] >= surfacesToDivide.Count - 1)
                                {
                                    indexOfCurveToReferenceForPoint = surfacesToDivide.Count - 2;
                                    normCurveRefParam = 1.0;
                                } // end of lastresult
                                else
                                {
                                    indexOfCurveToReferenceForPoint = (int)Math.Floor(pW[p21]);
                                    normCurveRefParam = pW[p21] % 1;
                                }// elses

                                Interval thisInterval = new Interval(0, 1);
                                splitCurve[indexOfCurveToReferenceForPoint].Domain = thisInterval;

                                Point3d newPoint3d = splitCurve[indexOfCurveToReferenceForPoint].PointAtNormalizedLength(normCurveRefParam);
                                p2PointSet1.Add(newPoint3d);
                            } // end of p22

                        } // end of p21
                    } // end of p20

                }
                //--------------------------------------------end P2 calc--------------------------------------------

                //--------------------------------------------P4 calc--------------------------------------------
                List<Point3d> p4PointSet1 = new List<Point3d>();
                {

                    // Corner P4 starts the u loop at index 1 and keeps v and w at their lower
                    // indices, so it is the corner at (i + 1, j, k).
                    for (int p4p1 = 1; p4p1 < pU.Count; p4p1++)
                    {
                        for (int p4p2 = 0; p4p2 < pV.Count - 1; p4p2++)
                        {
                            List<Point3d> constructionPoints = new List<Point3d>();
                            for (int n4 = 0; n4 < surfacesToDivide.Count; n4++)
                            {
                                Point3d reconstructionPoint = surfacesToDivide[n4].PointAt(pU[p4p1], pV[p4p2]);
                                constructionPoints.Add(reconstructionPoint);
                            } // end of surface reference

                            Curve interpolationCurve;
                            if (interpolationType == 0)
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 1);
                            }
                            else
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 3, interpolationKnotArray[interpolationType - 1]);
                            }// end of interpolation types
                            List<double> closestPointParams = new List<double>();
                            for (int p0 = 1; p0 < constructionPoints.Count - 1; p0++)
                            {
                                double closestPointParam = 0.0;
                                interpolationCurve.ClosestPoint(constructionPoints[p0], out closestPointParam);
                                closestPointParams.Add(closestPointParam);
                            }

                            Curve[] splitCurve = interpolationCurve.Split(closestPointParams);
                            for (int p41 = 0; p41 < pW.Count - 1; p41++)
                            {
                                int indexOfCurveToReferenceForPoint = 0;
                                double normCurveRefParam = 0.0;
                                if (pW[p41] <= 0.0)
                                {
                                    indexOfCurveToReferenceForPoint = 0;
                                    normCurveRefParam = 0.0;
                                } // end of if first result
                                else if (pW[p41] >= surfacesToDivide.Count - 1)
                                {
                                    indexOfCurveToReferenceForPoint = surfacesToDivide.Count - 2;
                                    normCurveRefParam = 1.0;
                                } // end of lastresult
                                else
                                {
                                    indexOfCurveToReferenceForPoint = (int)Math.Floor(pW[p41]);
                                    normCurveRefParam = pW[p41] % 1;
                                }// elses

                                Interval thisInterval = new Interval(0, 1);
                                splitCurve[indexOfCurveToReferenceForPoint].Domain = thisInterval;

                                Point3d newPoint3d = splitCurve[indexOfCurveToReferenceForPoint].PointAtNormalizedLength(normCurveRefParam);
                                p4PointSet1.Add(newPoint3d);
                            } // end of p42

                        } // end of p41
                    } // end of p40

                }
                //--------------------------------------------end P4--------------------------------------------

                //--------------------------------------------P5 calc--------------------------------------------
                List<Point3d> p5PointSet1 = new List<Point3d>();
                {

                    // Corner P5 uses the same (u, v) stations as P0, so it rebuilds the same
                    // through-stack curve, but its w loop starts at 1. That makes it the corner at
                    // (i, j, k + 1), on the upper-w face of the cell.
                    for (int p5p1 = 0; p5p1 < pU.Count - 1; p5p1++)
                    {
                        for (int p5p2 = 0; p5p2 < pV.Count - 1; p5p2++)
                        {
                            List<Point3d> constructionPoints = new List<Point3d>();
                            for (int n5 = 0; n5 < surfacesToDivide.Count; n5++)
                            {
                                Point3d reconstructionPoint = surfacesToDivide[n5].PointAt(pU[p5p1], pV[p5p2]);
                                constructionPoints.Add(reconstructionPoint);
                            } // end of surface reference

                            Curve interpolationCurve;
                            if (interpolationType == 0)
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 1);
                            }
                            else
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 3, interpolationKnotArray[interpolationType - 1]);
                            }// end of interpolation types
                            List<double> closestPointParams = new List<double>();
                            for (int p0 = 1; p0 < constructionPoints.Count - 1; p0++)
                            {
                                double closestPointParam = 0.0;
                                interpolationCurve.ClosestPoint(constructionPoints[p0], out closestPointParam);
                                closestPointParams.Add(closestPointParam);
                            }

                            Curve[] splitCurve = interpolationCurve.Split(closestPointParams);
                            // Starting at index 1 and ending at the last w entry takes the upper
                            // bound of each layer. The iteration count is still W - 1, which keeps
                            // the indexes lined up with the lower-face lists.
                            for (int p51 = 1; p51 < pW.Count; p51++)
                            {
                                int indexOfCurveToReferenceForPoint = 0;
                                double normCurveRefParam = 0.0;
                                if (pW[p51] <= 0.0)
                                {
                                    indexOfCurveToReferenceForPoint = 0;
                                    normCurveRefParam = 0.0;
                                } // end of if first result
                                else if (pW[p51] >= surfacesToDivide.Count - 1)
                                {
                                    indexOfCurveToReferenceForPoint = surfacesToDivide.Count - 2;
                                    normCurveRefParam = 1.0;
                                } // end of lastresult
                                else
                                {
                                    indexOfCurveToReferenceForPoint = (int)Math.Floor(pW[p51]);
                                    normCurveRefParam = pW[p51] % 1;
                                }// elses

                                Interval thisInterval = new Interval(0, 1);
                                splitCurve[indexOfCurveToReferenceForPoint].Domain = thisInterval;

                                Point3d newPoint3d = splitCurve[indexOfCurveToReferenceForPoint].PointAtNormalizedLength(normCurveRefParam);
                                p5PointSet1.Add(newPoint3d);
                            } // end of p52

                        } // end of p51
                    } // end of p50

                }
                //--------------------------------------------end P5 calc--------------------------------------------

                //--------------------------------------------P6 calc--------------------------------------------
                List<Point3d> p6PointSet1 = new List<Point3d>();
                {

                    // Corner P6 starts both the v and w loops at 1, so it is the corner at (i, j +
                    // 1, k + 1), directly above P1 in the w direction.
                    for (int p6p1 = 0; p6p1 < pU.Count - 1; p6p1++)
                    {
                        for (int p6p2 = 1; p6p2 < pV.Count; p6p2++)
                        {
                            List<Point3d> constructionPoints = new List<Point3d>();
                            for (int n6 = 0; n6 < surfacesToDivide.Count; n6++)
                            {
                                Point3d reconstructionPoint = surfacesToDivide[n6].PointAt(pU[p6p1], pV[p6p2]);
                                constructionPoints.Add(reconstructionPoint);
                            } // end of surface reference

                            Curve interpolationCurve;
                            if (interpolationType == 0)
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 1);
                            }
                            else
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 3, interpolationKnotArray[interpolationType - 1]);
                            }// end of interpolation types
                            List<double> closestPointParams = new List<double>();
                            for (int p0 = 1; p0 < constructionPoints.Count - 1; p0++)
                            {
                                double closestPointParam = 0.0;
                                interpolationCurve.ClosestPoint(constructionPoints[p0], out closestPointParam);
                                closestPointParams.Add(closestPointParam);
                            }

                            Curve[] splitCurve = interpolationCurve.Split(closestPointParams);


                            // The upper w bound of each layer is used here, as in P5.
                            for (int p61 = 1; p61 < pW.Count; p61++)
                            {
                                int indexOfCurveToReferenceForPoint = 0;
                                double normCurveRefParam = 0.0;
                                if (pW[p61] <= 0.0)
                                {
                                    indexOfCurveToReferenceForPoint = 0;
                                    normCurveRefParam = 0.0;
                                } // end of if first result
                                else if (pW[p61] >= surfacesToDivide.Count - 1)
                                {
                                    indexOfCurveToReferenceForPoint = surfacesToDivide.Count - 2;
                                    normCurveRefParam = 1.0;
                                } // end of lastresult
                                else
                                {
                                    indexOfCurveToReferenceForPoint = (int)Math.Floor(pW[p61]);
                                    normCurveRefParam = pW[p61] % 1;
                                }// elses

                                Interval thisInterval = new Interval(0, 1);
                                splitCurve[indexOfCurveToReferenceForPoint].Domain = thisInterval;

                                Point3d newPoint3d = splitCurve[indexOfCurveToReferenceForPoint].PointAtNormalizedLength(normCurveRefParam);
                                p6PointSet1.Add(newPoint3d);
                            } // end of p62

                        } // end of p61
                    } // end of p60

                }
                //--------------------------------------------end P6 calc--------------------------------------------

                //--------------------------------------------p7 calc--------------------------------------------
                List<Point3d> p7PointSet1 = new List<Point3d>();
                {
                    // Corner P7 starts the u, v and w loops all at 1, so it is the corner at (i +
                    // 1, j + 1, k + 1), diagonally opposite P0 across the whole cell.
                    for (int p7p1 = 1; p7p1 < pU.Count; p7p1++)
                    {
                        for (int p7p2 = 1; p7p2 < pV.Count; p7p2++)
                        {
                            List<Point3d> constructionPoints = new List<Point3d>();
                            for (int n7 = 0; n7 < surfacesToDivide.Count; n7++)
                            {
                                Point3d reconstructionPoint = surfacesToDivide[n7].PointAt(pU[p7p1], pV[p7p2]);
                                constructionPoints.Add(reconstructionPoint);
                            } // end of surface reference

                            Curve interpolationCurve;
                            if (interpolationType == 0)
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 1);
                            }
                            else
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 3, interpolationKnotArray[interpolationType - 1]);
                            }// end of interpolation types
                            List<double> closestPointParams = new List<double>();
                            for (int p0 = 1; p0 < constructionPoints.Count - 1; p0++)
                            {
                                double closestPointParam = 0.0;
                                interpolationCurve.ClosestPoint(constructionPoints[p0], out closestPointParam);
                                closestPointParams.Add(closestPointParam);
                            }

                            Curve[] splitCurve = interpolationCurve.Split(closestPointParams);
                            for (int p71 = 1; p71 < pW.Count; p71++)
                            {
                                int indexOfCurveToReferenceForPoint = 0;
                                double normCurveRefParam = 0.0;
                                if (pW[p71] <= 0.0)
                                {
                                    indexOfCurveToReferenceForPoint = 0;
                                    normCurveRefParam = 0.0;
                                } // end of if first result
                                else if (pW[p71] >= surfacesToDivide.Count - 1)
                                {
                                    indexOfCurveToReferenceForPoint = surfacesToDivide.Count - 2;
                                    normCurveRefParam = 1.0;
                                } // end of lastresult
                                else
                                {
                                    indexOfCurveToReferenceForPoint = (int)Math.Floor(pW[p71]);
                                    normCurveRefParam = pW[p71] % 1;
                                }// elses

                                Interval thisInterval = new Interval(0, 1);
                                splitCurve[indexOfCurveToReferenceForPoint].Domain = thisInterval;

                                Point3d newPoint3d = splitCurve[indexOfCurveToReferenceForPoint].PointAtNormalizedLength(normCurveRefParam);
                                p7PointSet1.Add(newPoint3d);
                            } // end of p72

                        } // end of p71
                    } // end of p70

                }
                //--------------------------------------------end p7 calc--------------------------------------------
                //--------------------------------------------p3 calc--------------------------------------------
                List<Point3d> p3PointSet1 = new List<Point3d>();
                {

                    // Corner P3 starts the u and w loops at 1 and keeps the lower v index, so it
                    // is the corner at (i + 1, j, k + 1), directly above P4. Its name does not
                    // follow the order in which the lists are filled.
                    for (int p3p1 = 1; p3p1 < pU.Count; p3p1++)
                    {
                        for (int p3p2 = 0; p3p2 < pV.Count - 1; p3p2++)
                        {
                            List<Point3d> constructionPoints = new List<Point3d>();
                            for (int n3 = 0; n3 < surfacesToDivide.Count; n3++)
                            {
                                Point3d reconstructionPoint = surfacesToDivide[n3].PointAt(pU[p3p1], pV[p3p2]);
                                constructionPoints.Add(reconstructionPoint);
                            } // end of surface reference

                            Curve interpolationCurve;
                            if (interpolationType == 0)
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 1);
                            }
                            else
                            {
                                interpolationCurve = Curve.CreateInterpolatedCurve(constructionPoints, 3, interpolationKnotArray[interpolationType - 1]);
                            }// end of interpolation types
                            List<double> closestPointParams = new List<double>();
                            for (int p0 = 1; p0 < constructionPoints.Count - 1; p0++)
                            {
                                double closestPointParam = 0.0;
                                interpolationCurve.ClosestPoint(constructionPoints[p0], out closestPointParam);
                                closestPointParams.Add(closestPointParam);
                            }

                            Curve[] splitCurve = interpolationCurve.Split(closestPointParams);
                            for (int p31 = 1; p31 < pW.Count; p31++)
                            {
                                int indexOfCurveToReferenceForPoint = 0;
                                double normCurveRefParam = 0.0;
                                if (pW[p31] <= 0.0)
                                {
                                    indexOfCurveToReferenceForPoint = 0;
                                    normCurveRefParam = 0.0;
                                } // end of if first result
                                else if (pW[p31] >= surfacesToDivide.Count - 1)
                                {
                                    indexOfCurveToReferenceForPoint = surfacesToDivide.Count - 2;
                                    normCurveRefParam = 1.0;
                                } // end of lastresult
                                else
                                {
                                    indexOfCurveToReferenceForPoint = (int)Math.Floor(pW[p31]);
                                    normCurveRefParam = pW[p31] % 1;
                                }// elses

                                Interval thisInterval = new Interval(0, 1);
                                splitCurve[indexOfCurveToReferenceForPoint].Domain = thisInterval;

                                Point3d newPoint3d = splitCurve[indexOfCurveToReferenceForPoint].PointAtNormalizedLength(normCurveRefParam);
                                p3PointSet1.Add(newPoint3d);
                            } // end of p32

                        } // end of p31
                    } // end of p30

                }

                //--------------------------------------------end p3 calc--------------------------------------------


                for (int n = 0; n < numOfBoxesToCreate; n++)
                {

                    // The loop runs (U - 1) × (V - 1) × (W - 1) times, one pass per cell, and each
                    // pass reads entry n from all eight corner lists. The vertices are passed as
                    // the lower-w face (i, j), (i + 1, j), (i + 1, j + 1), (i, j + 1), then the
                    // upper-w face in the same order. Each upper vertex sits above the lower
                    // vertex at the same position.
                    List<Point3d> allTwistedBoxVertices = new List<Point3d>();
                    // Lower-w face corners follow, in the order (i, j), (i + 1, j), (i + 1, j +
                    // 1), (i, j + 1).
                    allTwistedBoxVertices.Add(p0PointSet1[n]);
                    allTwistedBoxVertices.Add(p4PointSet1[n]);
                    allTwistedBoxVertices.Add(p2PointSet1[n]);
                    allTwistedBoxVertices.Add(p1PointSet1[n]);
                    // Upper-w face corners follow, in the order (i, j), (i + 1, j), (i + 1, j +
                    // 1), (i, j + 1), so vertex 4 sits above vertex 0 and so on.
                    allTwistedBoxVertices.Add(p5PointSet1[n]);
                    allTwistedBoxVertices.Add(p3PointSet1[n]);
                    allTwistedBoxVertices.Add(p7PointSet1[n]);
                    allTwistedBoxVertices.Add(p6PointSet1[n]);
                    // The box is built from the eight vertices in the order above. Changing that
                    // order changes which corners the GH_TwistedBox constructor receives in each
                    // slot.
                    GH_TwistedBox currentTwistBox = new GH_TwistedBox(allTwistedBoxVertices);

                    // Boxes are added in cell order, u outermost and w innermost, so with the
                    // defaults the first two outputs are the two w layers of the cell at the
                    // lowest u and v.
                    twistedBoxResult.Add(currentTwistBox);
                } // end of final twistedBox creation


                //list gets printed at End
                DA.SetDataList(0, twistedBoxResult);

            }// end of multiple surfaces check
        } // end of solveinstance

        /// <summary>
        /// Supplies the toolbar and canvas icon from the assembly's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTBoxThruSrfsIcon;
            }
        }

        /// <summary>
        /// A hidden exposure keeps the component off the toolbar panels, while existing definitions
        /// that contain it still load and run.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Grasshopper matches saved components to this class by this identifier, so changing it
        /// would stop existing definitions from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("70514fbe-433b-46b1-b115-744514b250b0"); }
        }

    }
}
