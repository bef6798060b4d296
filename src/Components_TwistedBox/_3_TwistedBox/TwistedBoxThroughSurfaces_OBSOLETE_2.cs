/*
 * Builds a layered grid of twisted boxes that run through a stack of surfaces, as a Grasshopper
 * component. Each surface is turned into a NURBS surface with a 0–1 domain in u and v. Then, for
 * each grid node picked by a u and a v parameter, the points at that node on every surface are
 * joined by an interpolated curve that crosses the stack, and w parameters pick positions along
 * that curve. Eight corner lists are filled this way, one per box corner, and each uses the same
 * u, v, w loop nesting, so one shared index refers to the same cell in all of them. The corners
 * are then grouped eight at a time into GH_TwistedBox values and sent to the single output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SquishyXMorphs;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;

// OBSOLETE

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Grasshopper component with five inputs (surfaces, u, v and w parameter lists, and an
    /// interpolation code) and one list output of twisted boxes. All work happens inside
    /// SolveInstance on each solve, and no state is kept between solves.
    /// </summary>
    public class TwistedBoxThroughSurfaces_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname and description, plus the Braravel tab and Twisted
        /// Box panel where the component is listed.
        /// </summary>
        public TwistedBoxThroughSurfaces_OBSOLETE_2() : base("Twisted Box Through Surfaces", "TBoxThruSrfs", "Create a layered array of connected twisted boxes through a set of surfaces from domain dividing parameters.", "Braravel", "Twisted Box") { }

        /// <summary>
        /// The order of registration fixes the indices 0 to 4 that SolveInstance reads, so adding
        /// or reordering inputs needs matching changes there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access: the whole list of surfaces arrives in one solve, in the order given,
            // and that order is the stacking order the w parameters index into.
            pManager.AddSurfaceParameter("Surface", "S", "Set of surfaces to create twisted box array through", GH_ParamAccess.list);

            // The defaults split the unit u domain into four equal spans, giving four boxes across
            // u.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });

            // Same scheme as u, applied to the surfaces' second direction; the defaults again give
            // four spans.
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain (0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
            
            // Unlike u and v, w is measured in surface indices, not on a unit interval: with three
            // surfaces, 1.5 lies halfway between the second and third. The default 0, 0.5, 1 gives
            // two layers between the first two surfaces.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters through surfaces {w} domain (0.0 = {w}Surface at index 0, Index number of last surface = {w}Surface at last index)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and the index of the last surface, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.5, 1.0 });

            // Codes 1 to 3 map to entries 0 to 2 of the knot-style list built in SolveInstance;
            // code 0 uses degree-1 interpolation instead.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Uses the plug-in's own twisted box parameter type so the output carries
            // GH_TwistedBox values.
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            // List access: one box per cell, in the u, v, w order that the corner lists share.
            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted box array through surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads all inputs, normalizes the surfaces, computes eight corner lists through the stack
        /// and assembles the boxes. Each corner section builds its own (u count − 1) × (v count −
        /// 1) curves, each through one point per surface, so that curve work is done eight times
        /// per solve.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Inputs are read by index, in the order they were registered.
            List<Surface> sList = new List<Surface>();
            DA.GetDataList(0, sList);
            List<double> uParams = new List<double>();
            DA.GetDataList(1, uParams);
            List<double> vParams = new List<double>();
            DA.GetDataList(2, vParams);
            List<double> wParams = new List<double>();
            DA.GetDataList(3, wParams);

            int interpType = 0;
            // Integer item input; its registered default of 0 applies when nothing is connected.
            DA.GetData(4, ref interpType);

            // Exactly one surface leaves no span in the w direction, so the component warns and
            // leaves the output unset.
            if (sList.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Twisted Box Between Surfaces requires atleast two surfaces.");
            }
            else
            {
                // Out-of-range codes fall back to linear with a remark instead of an error, which
                // also keeps the knotTypeList[interpType - 1] lookups below inside the list.
                if (interpType < 0 || interpType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpType = 0;
                }

                // A single value becomes the end of one span that starts at 0: input [0.6] turns
                // into [0.0, 0.6], giving one division from 0 to 0.6. The same applies to v and w
                // below.
                if (uParams.Count == 1)
                {
                    uParams.Insert(0, 0.0);
                }

                if (vParams.Count == 1)
                {
                    vParams.Insert(0, 0.0);
                }

                if (wParams.Count == 1)
                {
                    wParams.Insert(0, 0.0);
                }

                // Number of cells, and so the length every corner list reaches: with the defaults,
                // (5 − 1) × (5 − 1) × (3 − 1) = 32 boxes.
                double totalCount = (uParams.Count - 1) * (vParams.Count - 1) * (wParams.Count - 1);

                // Filled only in the final assembly loop.
                List<GH_TwistedBox> tBoxList = new List<GH_TwistedBox>();

                List<NurbsSurface> nSurfaceList = new List<NurbsSurface>();
                // Each surface becomes a NURBS surface at the same index, which keeps the stacking
                // order.
                for (int i = 0; i < sList.Count; i++)
                {
                    // A surface of degree 2 or less in either direction is rebuilt as degree 3 in
                    // both, with three times as many control points per direction as its NURBS
                    // form: a 4 × 2 point surface becomes 12 × 6. Surfaces already of degree 3 or
                    // more in both directions are only converted.
                    if (sList[i].Degree(0) <= 2 || sList[i].Degree(1) <= 2)
                    {
                        NurbsSurface surf = sList[i].Rebuild(3, 3, ((sList[i].ToNurbsSurface().Points.CountU) * 3), ((sList[i].ToNurbsSurface().Points.CountV) * 3));
                        nSurfaceList.Add(surf);
                    }
                    else
                    {
                        NurbsSurface surf = sList[i].ToNurbsSurface();
                        nSurfaceList.Add(surf);
                    }
                }

                // Setting both domains to 0–1 makes the u and v inputs fractions of each surface's
                // own domain, so one pair names matching spots on surfaces with different original
                // parameterizations. This must run before any PointAt call below.
                Interval normalizedDomain = new Interval(0.0, 1.0);
                for (int i = 0; i < nSurfaceList.Count; i++)
                {
                    nSurfaceList[i].SetDomain(0, normalizedDomain);
                    nSurfaceList[i].SetDomain(1, normalizedDomain);
                }

                #region Corner 0

                // Indices 0, 1 and 2 here correspond to interpolation codes 1, 2 and 3, which is
                // why the lookups subtract one.
                List<CurveKnotStyle> knotTypeList = new List<CurveKnotStyle>();
                CurveKnotStyle chord = CurveKnotStyle.Chord;
                CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                knotTypeList.Add(chord);
                knotTypeList.Add(sqrt);
                knotTypeList.Add(uniform);

                // Corner 0 is the lower-u, lower-v, lower-w corner of each cell: u index i, v
                // index ii and w index iv each run over all but the last value. The nesting u,
                // then v, then w places cell (i, ii, iv) at index (i × (v count − 1) + ii) × (w
                // count − 1) + iv, and the seven other corner lists use the same nesting so their
                // entries line up.
                List<Point3d> corner0List = new List<Point3d>();
                for (int i = 0; i < uParams.Count - 1; i++)
                {
                    for (int ii = 0; ii < vParams.Count - 1; ii++)
                    {
                        List<Point3d> currentUVSubSurfacePoints = new List<Point3d>();
                        // Samples the same (u, v) on every surface in stack order; these points
                        // become the through-points of the curve that crosses the layers.
                        for (int iii = 0; iii < nSurfaceList.Count; iii++)
                        {
                            Point3d point = nSurfaceList[iii].PointAt(uParams[i], vParams[ii]);
                            currentUVSubSurfacePoints.Add(point);
                        }

                        Curve curve;
                        // Linear uses degree 1, so the curve is a polyline through the samples;
                        // the other codes give a smooth curve that still passes through every
                        // sample.
                        if (interpType == 0)
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 1);
                        }
                        else
                        {
                            // Degree 3 with the chosen knot style: Chord spaces knots by the
                            // distance between samples, ChordSquareRoot by the square root of that
                            // distance, and Uniform evenly.
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 3, knotTypeList[interpType - 1]);
                        }

                        List<double> t = new List<double>();
                        // Finds the curve parameter at each sample point so the curve can be cut
                        // exactly at each surface.
                        for (int k = 0; k < currentUVSubSurfacePoints.Count; k++)
                        {
                            double tVal = 0.0;
                            curve.ClosestPoint(currentUVSubSurfacePoints[k], out tVal);
                            t.Add(tVal);
                        }

                        // The pieces are used below as spans between consecutive surfaces: piece k
                        // is taken to run from surface k to surface k + 1.
                        Curve[] curveArr = curve.Split(t);
                        // Lower-w corners come from every w value except the last.
                        for (int iv = 0; iv < wParams.Count - 1; iv++)
                        {
                            int normNum = 0;
                            double normDub = 0;
                            // Maps a w value to a piece and a fraction along it. Values at or
                            // below 0 clamp to the start of piece 0, values at or above the last
                            // surface index clamp to the end of the last piece, and other values
                            // split into a whole part and a fractional part. With three surfaces,
                            // w = 1.25 gives piece 1 at 0.25, and w = 2 or w = 5 gives piece 1 at
                            // 1.
                            if (wParams[iv] <= 0)
                            {
                                normNum = 0;
                                normDub = 0;
                            }
                            else if (wParams[iv] >= (sList.Count - 1))
                            {
                                // The last piece has index surface count − 2; with two surfaces
                                // that is piece 0, taken at its end.
                                normNum = sList.Count - 2;
                                normDub = 1;
                            }
                            else
                            {
                                normNum = (int)Math.Floor(wParams[iv]);
                                // For positive values the remainder is the fractional part: 0.75 %
                                // 1.0 = 0.75, and 2.4 % 1.0 is about 0.4.
                                normDub = wParams[iv] % 1.0;
                            }

                            // Reparameterizes the piece to 0–1 before sampling.
                            Interval decimalDomain = new Interval(0.0, 1.0);
                            curveArr[normNum].Domain = decimalDomain;

                            // The fraction is measured by arc length along the piece, not by curve
                            // parameter, so 0.5 is the piece's midpoint by length even where the
                            // interpolation spaces parameters unevenly.
                            Point3d corner = curveArr[normNum].PointAtNormalizedLength(normDub);
                            corner0List.Add(corner);
                        }
                    }
                }
                #endregion

                #region Corner 1

                // Corner 1 repeats corner 0's steps at the next v value: u index i, v index ii +
                // 1, lower w.
                List<Point3d> corner1List = new List<Point3d>();
                for (int i = 0; i < uParams.Count - 1; i++)
                {
                    for (int ii = 1; ii < vParams.Count; ii++)
                    {
                        List<Point3d> currentUVSubSurfacePoints = new List<Point3d>();
                        for (int iii = 0; iii < nSurfaceList.Count; iii++)
                        {
                            Point3d point = nSurfaceList[iii].PointAt(uParams[i], vParams[ii]);
                            currentUVSubSurfacePoints.Add(point);
                        }

                        Curve curve;
                        if (interpType == 0)
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 1);
                        }
                        else
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 3, knotTypeList[interpType - 1]);
                        }

                        List<double> t = new List<double>();
                        for (int k = 0; k < currentUVSubSurfacePoints.Count; k++)
                        {
                            double tVal = 0.0;
                            curve.ClosestPoint(currentUVSubSurfacePoints[k], out tVal);
                            t.Add(tVal);
                        }

                        Curve[] curveArr = curve.Split(t);
                        for (int iv = 0; iv < wParams.Count - 1; iv++)
                        {
                            int normNum = 0;
                            double normDub = 0;
                            if (wParams[iv] <= 0)
                            {
                                normNum = 0;
                                normDub = 0;
                            }
                            else if (wParams[iv] >= (sList.Count - 1))
                            {
                                normNum = sList.Count - 2;
                                normDub = 1;
                            }
                            else
                            {
                                normNum = (int)Math.Floor(wParams[iv]);
                                normDub = wParams[iv] % 1.0;
                            }

                            Interval decimalDomain = new Interval(0.0, 1.0);
                            curveArr[normNum].Domain = decimalDomain;

                            Point3d corner = curveArr[normNum].PointAtNormalizedLength(normDub);
                            corner1List.Add(corner);
                        }
                    }
                }
                #endregion

                #region Corner 2

                // Corner 2 uses the next u value and the next v value, with lower w.
                List<Point3d> corner2List = new List<Point3d>();
                for (int i = 1; i < uParams.Count; i++)
                {
                    for (int ii = 1; ii < vParams.Count; ii++)
                    {
                        List<Point3d> currentUVSubSurfacePoints = new List<Point3d>();
                        for (int iii = 0; iii < nSurfaceList.Count; iii++)
                        {
                            Point3d point = nSurfaceList[iii].PointAt(uParams[i], vParams[ii]);
                            currentUVSubSurfacePoints.Add(point);
                        }

                        Curve curve;
                        if (interpType == 0)
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 1);
                        }
                        else
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 3, knotTypeList[interpType - 1]);
                        }

                        List<double> t = new List<double>();
                        for (int k = 0; k < currentUVSubSurfacePoints.Count; k++)
                        {
                            double tVal = 0.0;
                            curve.ClosestPoint(currentUVSubSurfacePoints[k], out tVal);
                            t.Add(tVal);
                        }

                        Curve[] curveArr = curve.Split(t);
                        for (int iv = 0; iv < wParams.Count - 1; iv++)
                        {
                            int normNum = 0;
                            double normDub = 0;
                            if (wParams[iv] <= 0)
                            {
                                normNum = 0;
                                normDub = 0;
                            }
                            else if (wParams[iv] >= (sList.Count - 1))
                            {
                                normNum = sList.Count - 2;
                                normDub = 1;
                            }
                            else
                            {
                                normNum = (int)Math.Floor(wParams[iv]);
                                normDub = wParams[iv] % 1.0;
                            }

                            Interval decimalDomain = new Interval(0.0, 1.0);
                            curveArr[normNum].Domain = decimalDomain;

                            Point3d corner = curveArr[normNum].PointAtNormalizedLength(normDub);
                            corner2List.Add(corner);
                        }
                    }
                }
                #endregion

                #region Corner 3

                // Corner 3 uses the next u value and the same v value, with lower w.
                List<Point3d> corner3List = new List<Point3d>();
                for (int i = 1; i < uParams.Count; i++)
                {
                    for (int ii = 0; ii < vParams.Count - 1; ii++)
                    {
                        List<Point3d> currentUVSubSurfacePoints = new List<Point3d>();
                        for (int iii = 0; iii < nSurfaceList.Count; iii++)
                        {
                            Point3d point = nSurfaceList[iii].PointAt(uParams[i], vParams[ii]);
                            currentUVSubSurfacePoints.Add(point);
                        }

                        Curve curve;
                        if (interpType == 0)
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 1);
                        }
                        else
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 3, knotTypeList[interpType - 1]);
                        }

                        List<double> t = new List<double>();
                        for (int k = 0; k < currentUVSubSurfacePoints.Count; k++)
                        {
                            double tVal = 0.0;
                            curve.ClosestPoint(currentUVSubSurfacePoints[k], out tVal);
                            t.Add(tVal);
                        }

                        Curve[] curveArr = curve.Split(t);
                        for (int iv = 0; iv < wParams.Count - 1; iv++)
                        {
                            int normNum = 0;
                            double normDub = 0;
                            if (wParams[iv] <= 0)
                            {
                                normNum = 0;
                                normDub = 0;
                            }
                            else if (wParams[iv] >= (sList.Count - 1))
                            {
                                normNum = sList.Count - 2;
                                normDub = 1;
                            }
                            else
                            {
                                normNum = (int)Math.Floor(wParams[iv]);
                                normDub = wParams[iv] % 1.0;
                            }

                            Interval decimalDomain = new Interval(0.0, 1.0);
                            curveArr[normNum].Domain = decimalDomain;

                            Point3d corner = curveArr[normNum].PointAtNormalizedLength(normDub);
                            corner3List.Add(corner);
                        }
                    }
                }
                #endregion

                #region Corner 4

                // Corners 4 to 7 repeat corners 0 to 3 on the upper w layer; corner 4 samples the
                // same (u, v) node as corner 0.
                List<Point3d> corner4List = new List<Point3d>();
                for (int i = 0; i < uParams.Count - 1; i++)
                {
                    for (int ii = 0; ii < vParams.Count - 1; ii++)
                    {
                        List<Point3d> currentUVSubSurfacePoints = new List<Point3d>();
                        for (int iii = 0; iii < nSurfaceList.Count; iii++)
                        {
                            Point3d point = nSurfaceList[iii].PointAt(uParams[i], vParams[ii]);
                            currentUVSubSurfacePoints.Add(point);
                        }

                        Curve curve;
                        if (interpType == 0)
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 1);
                        }
                        else
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 3, knotTypeList[interpType - 1]);
                        }

                        List<double> t = new List<double>();
                        for (int k = 0; k < currentUVSubSurfacePoints.Count; k++)
                        {
                            double tVal = 0.0;
                            curve.ClosestPoint(currentUVSubSurfacePoints[k], out tVal);
                            t.Add(tVal);
                        }

                        Curve[] curveArr = curve.Split(t);
                        // Starting at 1 takes the next w value, so corner 4 lies one layer above
                        // corner 0 in the same cell, while each node still adds w count − 1
                        // entries.
                        for (int iv = 1; iv < wParams.Count; iv++)
                        {
                            int normNum = 0;
                            double normDub = 0;
                            if (wParams[iv] <= 0)
                            {
                                normNum = 0;
                                normDub = 0;
                            }
                            else if (wParams[iv] >= (sList.Count - 1))
                            {
                                normNum = sList.Count - 2;
                                normDub = 1;
                            }
                            else
                            {
                                normNum = (int)Math.Floor(wParams[iv]);
                                normDub = wParams[iv] % 1.0;
                            }

                            Interval decimalDomain = new Interval(0.0, 1.0);
                            curveArr[normNum].Domain = decimalDomain;

                            Point3d corner = curveArr[normNum].PointAtNormalizedLength(normDub);
                            corner4List.Add(corner);
                        }
                    }
                }
                #endregion

                #region Corner 5

                // Corner 5 uses the same u, the next v and upper w, so it sits above corner 1.
                List<Point3d> corner5List = new List<Point3d>();
                for (int i = 0; i < uParams.Count - 1; i++)
                {
                    for (int ii = 1; ii < vParams.Count; ii++)
                    {
                        List<Point3d> currentUVSubSurfacePoints = new List<Point3d>();
                        for (int iii = 0; iii < nSurfaceList.Count; iii++)
                        {
                            Point3d point = nSurfaceList[iii].PointAt(uParams[i], vParams[ii]);
                            currentUVSubSurfacePoints.Add(point);
                        }

                        Curve curve;
                        if (interpType == 0)
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 1);
                        }
                        else
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 3, knotTypeList[interpType - 1]);
                        }

                        List<double> t = new List<double>();
                        for (int k = 0; k < currentUVSubSurfacePoints.Count; k++)
                        {
                            double tVal = 0.0;
                            curve.ClosestPoint(currentUVSubSurfacePoints[k], out tVal);
                            t.Add(tVal);
                        }

                        Curve[] curveArr = curve.Split(t);
                        for (int iv = 1; iv < wParams.Count; iv++)
                        {
                            int normNum = 0;
                            double normDub = 0;
                            if (wParams[iv] <= 0)
                            {
                                normNum = 0;
                                normDub = 0;
                            }
                            else if (wParams[iv] >= (sList.Count - 1))
                            {
                                normNum = sList.Count - 2;
                                normDub = 1;
                            }
                            else
                            {
                                normNum = (int)Math.Floor(wParams[iv]);
                                normDub = wParams[iv] % 1.0;
                            }

                            Interval decimalDomain = new Interval(0.0, 1.0);
                            curveArr[normNum].Domain = decimalDomain;

                            Point3d corner = curveArr[normNum].PointAtNormalizedLength(normDub);
                            corner5List.Add(corner);
                        }
                    }
                }
                #endregion

                #region Corner 6

                // Corner 6 uses the next u, the next v and upper w, so it sits above corner 2.
                List<Point3d> corner6List = new List<Point3d>();
                for (int i = 1; i < uParams.Count; i++)
                {
                    for (int ii = 1; ii < vParams.Count; ii++)
                    {
                        List<Point3d> currentUVSubSurfacePoints = new List<Point3d>();
                        for (int iii = 0; iii < nSurfaceList.Count; iii++)
                        {
                            Point3d point = nSurfaceList[iii].PointAt(uParams[i], vParams[ii]);
                            currentUVSubSurfacePoints.Add(point);
                        }

                        Curve curve;
                        if (interpType == 0)
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 1);
                        }
                        else
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 3, knotTypeList[interpType - 1]);
                        }

                        List<double> t = new List<double>();
                        for (int k = 0; k < currentUVSubSurfacePoints.Count; k++)
                        {
                            double tVal = 0.0;
                            curve.ClosestPoint(currentUVSubSurfacePoints[k], out tVal);
                            t.Add(tVal);
                        }

                        Curve[] curveArr = curve.Split(t);
                        for (int iv = 1; iv < wParams.Count; iv++)
                        {
                            int normNum = 0;
                            double normDub = 0;
                            if (wParams[iv] <= 0)
                            {
                                normNum = 0;
                                normDub = 0;
                            }
                            else if (wParams[iv] >= (sList.Count - 1))
                            {
                                normNum = sList.Count - 2;
                                normDub = 1;
                            }
                            else
                            {
                                normNum = (int)Math.Floor(wParams[iv]);
                                normDub = wParams[iv] % 1.0;
                            }

                            Interval decimalDomain = new Interval(0.0, 1.0);
                            curveArr[normNum].Domain = decimalDomain;

                            Point3d corner = curveArr[normNum].PointAtNormalizedLength(normDub);
                            corner6List.Add(corner);
                        }
                    }
                }
                #endregion

                #region Corner 7

                // Corner 7 uses the next u, the same v and upper w, so it sits above corner 3.
                List<Point3d> corner7List = new List<Point3d>();
                for (int i = 1; i < uParams.Count; i++)
                {
                    for (int ii = 0; ii < vParams.Count - 1; ii++)
                    {
                        List<Point3d> currentUVSubSurfacePoints = new List<Point3d>();
                        for (int iii = 0; iii < nSurfaceList.Count; iii++)
                        {
                            Point3d point = nSurfaceList[iii].PointAt(uParams[i], vParams[ii]);
                            currentUVSubSurfacePoints.Add(point);
                        }

                        Curve curve;
                        if (interpType == 0)
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 1);
                        }
                        else
                        {
                            curve = Curve.CreateInterpolatedCurve(currentUVSubSurfacePoints, 3, knotTypeList[interpType - 1]);
                        }

                        List<double> t = new List<double>();
                        for (int k = 0; k < currentUVSubSurfacePoints.Count; k++)
                        {
                            double tVal = 0.0;
                            curve.ClosestPoint(currentUVSubSurfacePoints[k], out tVal);
                            t.Add(tVal);
                        }

                        Curve[] curveArr = curve.Split(t);
                        for (int iv = 1; iv < wParams.Count; iv++)
                        {
                            int normNum = 0;
                            double normDub = 0;
                            if (wParams[iv] <= 0)
                            {
                                normNum = 0;
                                normDub = 0;
                            }
                            else if (wParams[iv] >= (sList.Count - 1))
                            {
                                normNum = sList.Count - 2;
                                normDub = 1;
                            }
                            else
                            {
                                normNum = (int)Math.Floor(wParams[iv]);
                                normDub = wParams[iv] % 1.0;
                            }

                            Interval decimalDomain = new Interval(0.0, 1.0);
                            curveArr[normNum].Domain = decimalDomain;

                            Point3d corner = curveArr[normNum].PointAtNormalizedLength(normDub);
                            corner7List.Add(corner);
                        }
                    }
                }
                #endregion

                // Index i picks the same cell from all eight lists because they share the same
                // loop nesting.
                for (int i = 0; i < totalCount; i++)
                {
                    List<Point3d> pointList = new List<Point3d>();
                    // The order goes around the lower face as (u, v), (u+1, v), (u+1, v+1), (u,
                    // v+1), then follows the same path on the upper face. That is why the lists
                    // are added as 0, 3, 2, 1 and then 4, 7, 6, 5.
                    pointList.Add(corner0List[i]);
                    pointList.Add(corner3List[i]);
                    pointList.Add(corner2List[i]);
                    pointList.Add(corner1List[i]);
                    pointList.Add(corner4List[i]);
                    pointList.Add(corner7List[i]);
                    pointList.Add(corner6List[i]);
                    pointList.Add(corner5List[i]);

                    GH_TwistedBox tBox = new GH_TwistedBox(pointList);
                    tBoxList.Add(tBox);
                }

                // Sets the whole box list in one call; the one-surface branch sets no output.
                DA.SetDataList(0, tBoxList);
            }
        }

        /// <summary>
        /// The icon comes from the plug-in's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.PfTBoxThruSrfsIcon;

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while files that already contain it
        /// still load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Saved Grasshopper files find the component by this identifier, so changing it would stop
        /// existing files from loading it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("055d32e3-65ad-4fa6-94ea-917c29b5a64a");
    }
}
