/*
 * Builds a grid of twisted boxes through an ordered stack of surfaces: U and V parameters pick
 * grid nodes on every surface, and W parameters pick layers through the stack. SolveInstance
 * corrects the inputs, rebuilds each surface to at least degree 3 with a 0 to 1 domain, and maps W
 * into surface-index space or whole-curve space. For each grid node it interpolates a curve
 * through the matching point on every surface and samples it at the W values, filling eight corner
 * lists that share one index order. The lists are then zipped into eight-point boxes for the
 * single output.
 */
using System;
using System.Collections.Generic;

using System.Linq;


using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;


namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Grasshopper component whose computation all runs in SolveInstance; it keeps no fields, so
    /// each solution depends only on the nine inputs.
    /// </summary>
    public class TwistedBoxThroughSurfaces_OBSOLETE_4 : GH_Component
    {

        /// <summary>
        /// Registers the display name, nickname, description, tab and panel under which Grasshopper
        /// lists the component.
        /// </summary>
        public TwistedBoxThroughSurfaces_OBSOLETE_4()
            : base("Twisted Box Through Surfaces", "TBoxThruSrfs", "Create a layered array of connected twisted boxes through a set of surfaces from domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Declares the nine inputs; their order fixes the indices 0 to 8 that SolveInstance reads
        /// with GetData and GetDataList, so inserting or reordering one here must be matched there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access delivers all surfaces in one call; their list order is the order the
            // interpolation curves pass through them, and that order also defines index-space W
            // values.
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to create twisted box array through", GH_ParamAccess.list);

            // The default gives five values and thus four intervals; a single supplied value later
            // gets 0.0 prepended so it still yields one interval.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domains ({u}0.0 = Surfaces start, {u}1.0 = Surfaces end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>()
            {
                0.0,
                0.25,
                0.5, 
                0.75,
                1.0, 
            });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domains ({v}0.0 = Surfaces start, {v}1.0 = Surfaces end)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>()
            {
                0.0,
                0.25,
                0.5, 
                0.75,
                1.0, 
            });
            // The default three values give two layers. With Normalized true and Equalized false
            // these values are scaled by the index of the last surface, so with three surfaces 0.5
            // becomes 1.0, the middle surface.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters through surfaces {w} domain ({w}0.0 = Surface at S start, {w}1.0 = Surface at S end), unless Normalized is False" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>()
            {
                0.0,
                0.5,
                1.0, 
            });
            // Works together with Equalized: SolveInstance scales W up when Normalized is true and
            // Equalized false, and scales it down when Normalized is false and Equalized true; in
            // the other two combinations W is used as given.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for {w} parameters are ({w}0.0 = Surface at index 0, {w}Index number of last surface = Surface at last index)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and the index of the last surface, in numerical order, and non duplicate", GH_ParamAccess.item, true);
            // When true, W positions are taken along the whole interpolated curve as 0 to 1
            // fractions, instead of within the span between two consecutive surfaces.
            pManager.AddBooleanParameter("Equalized", "E", "If True, parameters {w} distribution is evaluated along the interpolation path without considering the locations of the input surface set", GH_ParamAccess.item, false);
            // When true, points are found by curve parameter instead of by fraction of arc length,
            // so spacing follows the curve parameterization rather than even length.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {w} distribution is weighted by the input surface set and the interpolation path curvature", GH_ParamAccess.item, false);
            // Corrected in SolveInstance: negatives are made positive, and zero or even values are
            // raised by one.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the {w} interpolation path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Values 1 to 3 index a knot-style list as value minus one; 0 forces degree 1 curves
            // whatever Degree says.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {w} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output uses the custom twisted-box parameter type so the list carries
            // twisted-box goo rather than plain geometry.
            SquishyXMorphs.Parameter_TwistedBox gType = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(gType, "Twisted Boxes", "TB", "Resulting twisted box array through surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// All eight corner lists are filled by loops of identical shape over the same counts,
        /// which is what lets the final loop combine them by one shared index.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Each input is read into a local by its registration index; the initial values here
            // only matter if GetData leaves the variable unchanged.
            List<Surface> tSurfaces = new List<Surface>(); DA.GetDataList(0, tSurfaces);
            List<double> pU = new List<double>(); DA.GetDataList(1, pU);
            List<double> pV = new List<double>(); DA.GetDataList(2, pV);
            List<double> pW = new List<double>(); DA.GetDataList(3, pW);
            bool nlzed = false; DA.GetData(4, ref nlzed);
            bool eqlzed = false; DA.GetData(5, ref eqlzed);
            bool wtd = false; DA.GetData(6, ref wtd);
            int degree = 0; DA.GetData(7, ref degree);
            int interType = 0; DA.GetData(8, ref interType);

            // Collects one box per U, V, W interval cell, in the order the final loop creates
            // them.
            List<SquishyXMorphs.GH_TwistedBox> tTBs = new List<SquishyXMorphs.GH_TwistedBox>();


            // With exactly one surface there is nothing to interpolate between, so the component
            // stops with an error and outputs nothing.
            if (tSurfaces.Count == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Surfaces requires atleast two surfaces.");

                return;
            }

            // Out-of-range types fall back to linear, which also keeps the later types[interType -
            // 1] lookup inside the three-entry list.
            if (interType < 0 || interType > 3)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interType = 0;
            }

            // Taking the absolute value first means a negative odd degree such as -3 becomes 3 and
            // passes unchanged.
            degree = Math.Abs(degree);

            // Examples: 0 becomes 1, 2 becomes 3, and -4 becomes 4 and then 5. The raise happens
            // once, and an even number plus one is odd, so the result is a positive odd degree.
            if (degree <= 0 || degree % 2 == 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                degree += 1;
            }

            // Warns when Weighted is requested without Equalized but the path is linear, degree 1,
            // or built from fewer than three surfaces; processing continues and Weighted still
            // switches sampling to PointAt.
            if (((interType == 0 || tSurfaces.Count < 3) || degree == 1) && (wtd && !eqlzed))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires a {w} interpolation path with curvature.");
            }


            // A single parameter cannot bound an interval, so 0.0 is inserted before it: an input
            // of [0.6] becomes [0.0, 0.6] and yields one interval. An empty list is left empty.
            if (pU.Count == 1) { pU.Insert(0, 0.0); }
            if (pV.Count == 1) { pV.Insert(0, 0.0); }
            if (pW.Count == 1) { pW.Insert(0, 0.0); }

            // Shared 0 to 1 interval assigned to surface and curve domains so U, V and W values
            // can be used as normalized parameters.
            Interval xD = new Interval(0.0, 1.0);

            List<NurbsSurface> surfaces = new List<NurbsSurface>();

            for (int i = 0; i < tSurfaces.Count; i++)
            {
                NurbsSurface newSurf;
                // Surfaces of degree 2 or less in either direction are rebuilt as degree 3 in
                // both, with three times the control point count of their NURBS form in each
                // direction; a 4 by 5 point surface is rebuilt with 12 by 15. Others are only
                // converted to NURBS.
                if (tSurfaces[i].Degree(0) <= 2 || tSurfaces[i].Degree(1) <= 2) { newSurf = tSurfaces[i].Rebuild(3, 3, tSurfaces[i].ToNurbsSurface().Points.CountU * 3, tSurfaces[i].ToNurbsSurface().Points.CountV * 3); } else { newSurf = tSurfaces[i].ToNurbsSurface(); }
                // Reparameterizing both directions to 0 to 1 lets PointAt(pU[i], pV[j]) read U and
                // V as fractions of each surface, whatever its original domain.
                newSurf.SetDomain(0, xD);
                newSurf.SetDomain(1, xD);
                surfaces.Add(newSurf);
            }


            // Number of boxes, the product of the interval counts in U, V and W; with the defaults
            // 4 x 4 x 2 = 32. It also equals the length of each corner list.
            double scale = (pU.Count - 1) * (pV.Count - 1) * (pW.Count - 1);

            // Knot styles looked up by interType - 1: 1 is Chord, 2 is ChordSquareRoot, 3 is
            // Uniform; type 0 never reads this list.
            List<CurveKnotStyle> types = new List<CurveKnotStyle>();
            CurveKnotStyle type1 = CurveKnotStyle.Chord;
            CurveKnotStyle type2 = CurveKnotStyle.ChordSquareRoot;
            CurveKnotStyle type3 = CurveKnotStyle.Uniform;
            types.Add(type1);
            types.Add(type2);
            types.Add(type3);

            // Without Equalized, W is used in surface-index space, where the integer part picks
            // the gap between two surfaces and the fraction the position within it.
            if (!eqlzed)
            {
                if (nlzed)
                {
                    double newMin0 = 0.0;
                    double newMax0 = 1.0;
                    double tMin0 = 0.0;
                    double tMax0 = tSurfaces.Count - 1;

                    for (int i = 0; i < pW.Count; i++)
                    {
                        // Linear remap from 0..1 to 0..(count - 1): with four surfaces, 0.5
                        // becomes 1.5, halfway between the surfaces at index 1 and 2.
                        pW[i] = (tMin0 + ((pW[i] - newMin0) * (tMax0 - tMin0)) / (newMax0 - newMin0));
                    }
                }
            }
            // With Equalized, W must be a 0 to 1 fraction of the whole curve; normalized input is
            // already in that range and is left as is.
            if (eqlzed)
            {
                if (!nlzed)
                {
                    double tMin0 = 0.0;
                    double tMax0 = tSurfaces.Count - 1;
                    double newMin0 = 0.0;
                    double newMax0 = 1.0;

                    for (int i = 0; i < pW.Count; i++)
                    {
                        // Inverse remap from 0..(count - 1) to 0..1: with five surfaces, 2.0
                        // becomes 0.5.
                        pW[i] = (newMin0 + ((pW[i] - tMin0) * (newMax0 - newMin0)) / (tMax0 - tMin0));
                    }
                }
            }


            // Corner list for the lower U and lower V edge of each cell at the lower W of each
            // interval. Loop order is U interval, then V interval, then W interval, so cell (i, j,
            // k) lands at index (i * (pV.Count - 1) + j) * (pW.Count - 1) + k; every other corner
            // list uses this same order.
            List<Point3d> p1list = new List<Point3d>();
            for (int i = 0; i < pU.Count - 1; i++)
            {
                for (int j = 0; j < pV.Count - 1; j++)
                {
                    List<Point3d> tPts0 = new List<Point3d>();

                    for (int k = 0; k < surfaces.Count; k++)
                    {
                        // One point per surface at the same normalized U and V, in surface list
                        // order, giving the through-points of the W path for this grid node.
                        Point3d p0 = surfaces[k].PointAt(pU[i], pV[j]);
                        tPts0.Add(p0);
                    }

                    Curve newCurve0;

                    // Linear type or degree 1 builds a degree 1 curve through the points;
                    // otherwise the corrected degree and the chosen knot style are used.
                    if (interType == 0 || degree == 1)
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, 1);
                    }
                    else
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, degree, types[interType - 1]);
                    }


                    // The curve domain is set to 0 to 1 so equalized W values and the split
                    // parameters below share one known scale.
                    newCurve0.Domain = xD;

                    // Span mode: positions are measured within the piece of the curve between two
                    // consecutive surfaces.
                    if (!eqlzed)
                    {
                        List<double> tP = new List<double>();
                        for (int t = 0; t < tPts0.Count; t++)
                        {
                            double param;
                            // Finds the curve parameter at each through-point, that is where the
                            // curve meets each surface, so the curve can be cut there.
                            newCurve0.ClosestPoint(tPts0[t], out param);
                            tP.Add(param);
                        }

                        // The lookup below treats piece k of this array as the span from surface k
                        // to surface k + 1.
                        Curve[] nC = newCurve0.Split(tP);

                        // k runs over the start of each W interval, pW[0] to pW[Count - 2],
                        // because this list holds the lower-W corners.
                        for (int k = 0; k < pW.Count - 1; k++)
                        {

                            int curveNum = 0;
                            double temp = 0.0;

                            // Values at or below 0 clamp to the start of the first span, and
                            // values at or above the last surface index clamp to the end of the
                            // last span; with three surfaces, 2.0 gives span 1 at fraction 1.0.
                            if (pW[k] <= 0.0)
                            {
                                curveNum = 0;
                                temp = 0.0;
                            }

                            else if (pW[k] >= tSurfaces.Count - 1)
                            {
                                curveNum = tSurfaces.Count - 2;
                                temp = 1.0;
                            }

                            else
                            {
                                // Floor gives the span index and the remainder the position inside
                                // it: 1.25 selects span 1 at fraction 0.25.
                                curveNum = (int)Math.Floor(pW[k]);
                                temp = pW[k] % 1.0;
                            }

                            // Reparameterizing the span to 0 to 1 makes the fraction usable as a
                            // parameter in the weighted branch; setting it again for a later k
                            // leaves it unchanged.
                            nC[curveNum].Domain = xD;
                            Point3d p;

                            // Weighted sampling evaluates by parameter, so spacing follows how the
                            // span is parameterized; the other branch evaluates by fraction of arc
                            // length, giving evenly spaced points for evenly spaced W.
                            if (wtd)
                            {
                                p = nC[curveNum].PointAt(temp);

                            }


                            else
                            {
                                p = nC[curveNum].PointAtNormalizedLength(temp);
                            }


                            p1list.Add(p);

                        }
                    }


                    else
                    {
                        // Equalized mode samples the whole curve directly with W as a 0 to 1
                        // fraction, so the input surfaces shape the curve but do not anchor W
                        // values.
                        for (int k = 0; k < pW.Count - 1; k++)
                        {
                            Point3d p;
                            if (wtd)
                            {
                                // PointAt here reads W as a parameter of the whole 0 to 1 curve
                                // rather than of one span.
                                p = newCurve0.PointAt(pW[k]);

                            }


                            else
                            {
                                p = newCurve0.PointAtNormalizedLength(pW[k]);
                            }


                            p1list.Add(p);
                        }
                    }

                }
            }



            // Second corner list: lower U and upper V edge, since j starts at 1, at lower W;
            // sampling is the same as for the first list.
            List<Point3d> p2list = new List<Point3d>();
            for (int i = 0; i < pU.Count - 1; i++)
            {
                for (int j = 1; j < pV.Count; j++)
                {

                    List<Point3d> tPts0 = new List<Point3d>();

                    for (int k = 0; k < surfaces.Count; k++)
                    {
                        Point3d p0 = surfaces[k].PointAt(pU[i], pV[j]);
                        tPts0.Add(p0);
                    }

                    Curve newCurve0;

                    if (interType == 0 || degree == 1)
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, 1);
                    }
                    else
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, degree, types[interType - 1]);
                    }

                    newCurve0.Domain = xD;

                    if (!eqlzed)
                    {

                        List<double> tP = new List<double>();
                        for (int t = 0; t < tPts0.Count; t++)
                        {
                            double param;
                            newCurve0.ClosestPoint(tPts0[t], out param);
                            tP.Add(param);
                        }

                        Curve[] nC = newCurve0.Split(tP);

                        for (int k = 0; k < pW.Count - 1; k++)
                        {

                            int curveNum = 0;
                            double temp = 0.0;

                            if (pW[k] <= 0.0)
                            {
                                curveNum = 0;
                                temp = 0.0;
                            }

                            else if (pW[k] >= tSurfaces.Count - 1)
                            {
                                curveNum = tSurfaces.Count - 2;
                                temp = 1.0;
                            }

                            else
                            {
                                curveNum = (int)Math.Floor(pW[k]);
                                temp = pW[k] % 1.0;
                            }

                            nC[curveNum].Domain = xD;
                            Point3d p;

                            if (wtd)
                            {
                                p = nC[curveNum].PointAt(temp);

                            }


                            else
                            {
                                p = nC[curveNum].PointAtNormalizedLength(temp);
                            }

                            p2list.Add(p);
                        }
                    }


                    else
                    {
                        for (int k = 0; k < pW.Count - 1; k++)
                        {
                            Point3d p;
                            if (wtd)
                            {
                                p = newCurve0.PointAt(pW[k]);

                            }


                            else
                            {
                                p = newCurve0.PointAtNormalizedLength(pW[k]);
                            }


                            p2list.Add(p);
                        }
                    }


                }
            }



            // Third corner list: upper U and upper V, at lower W.
            List<Point3d> p3list = new List<Point3d>();
            for (int i = 1; i < pU.Count; i++)
            {
                for (int j = 1; j < pV.Count; j++)
                {
                    List<Point3d> tPts0 = new List<Point3d>();

                    for (int k = 0; k < surfaces.Count; k++)
                    {
                        Point3d p0 = surfaces[k].PointAt(pU[i], pV[j]);
                        tPts0.Add(p0);
                    }

                    Curve newCurve0;

                    if (interType == 0 || degree == 1)
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, 1);
                    }
                    else
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, degree, types[interType - 1]);
                    }

                    newCurve0.Domain = xD;

                    if (!eqlzed)
                    {

                        List<double> tP = new List<double>();
                        for (int t = 0; t < tPts0.Count; t++)
                        {
                            double param;
                            newCurve0.ClosestPoint(tPts0[t], out param);
                            tP.Add(param);
                        }

                        Curve[] nC = newCurve0.Split(tP);

                        for (int k = 0; k < pW.Count - 1; k++)       
                        {

                            int curveNum = 0;
                            double temp = 0.0;

                            if (pW[k] <= 0.0)
                            {
                                curveNum = 0;
                                temp = 0.0;
                            }

                            else if (pW[k] >= tSurfaces.Count - 1)
                            {
                                curveNum = tSurfaces.Count - 2;
                                temp = 1.0;
                            }

                            else
                            {
                                curveNum = (int)Math.Floor(pW[k]);
                                temp = pW[k] % 1.0;
                            }

                            nC[curveNum].Domain = xD;
                            Point3d p;

                            if (wtd)
                            {
                                p = nC[curveNum].PointAt(temp);

                            }


                            else
                            {
                                p = nC[curveNum].PointAtNormalizedLength(temp);
                            }

                            p3list.Add(p);
                        }
                    }


                    else
                    {
                        for (int k = 0; k < pW.Count - 1; k++)    
                        {
                            Point3d p;
                            if (wtd)
                            {
                                p = newCurve0.PointAt(pW[k]);

                            }


                            else
                            {
                                p = newCurve0.PointAtNormalizedLength(pW[k]);
                            }


                            p3list.Add(p);
                        }
                    }


                }
            }


            // Fourth corner list: upper U and lower V, at lower W.
            List<Point3d> p4list = new List<Point3d>();
            for (int i = 1; i < pU.Count; i++)
            {
                for (int j = 0; j < pV.Count - 1; j++)
                {
                    List<Point3d> tPts0 = new List<Point3d>();

                    for (int k = 0; k < surfaces.Count; k++)
                    {
                        Point3d p0 = surfaces[k].PointAt(pU[i], pV[j]);
                        tPts0.Add(p0);
                    }

                    Curve newCurve0;

                    if (interType == 0 || degree == 1)
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, 1);
                    }
                    else
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, degree, types[interType - 1]);
                    }

                    newCurve0.Domain = xD;

                    if (!eqlzed)
                    {
                        List<double> tP = new List<double>();
                        for (int t = 0; t < tPts0.Count; t++)
                        {
                            double param;
                            newCurve0.ClosestPoint(tPts0[t], out param);
                            tP.Add(param);
                        }

                        Curve[] nC = newCurve0.Split(tP);

                        for (int k = 0; k < pW.Count - 1; k++)      
                        {

                            int curveNum = 0;
                            double temp = 0.0;

                            if (pW[k] <= 0.0)
                            {
                                curveNum = 0;
                                temp = 0.0;
                            }

                            else if (pW[k] >= tSurfaces.Count - 1)
                            {
                                curveNum = tSurfaces.Count - 2;
                                temp = 1.0;
                            }

                            else
                            {
                                curveNum = (int)Math.Floor(pW[k]);
                                temp = pW[k] % 1.0;
                            }

                            nC[curveNum].Domain = xD;
                            Point3d p;

                            if (wtd)
                            {
                                p = nC[curveNum].PointAt(temp);

                            }


                            else
                            {
                                p = nC[curveNum].PointAtNormalizedLength(temp);
                            }

                            p4list.Add(p);
                        }
                    }


                    else
                    {
                        for (int k = 0; k < pW.Count - 1; k++)  
                        {
                            Point3d p;
                            if (wtd)
                            {
                                p = newCurve0.PointAt(pW[k]);

                            }


                            else
                            {
                                p = newCurve0.PointAtNormalizedLength(pW[k]);
                            }


                            p4list.Add(p);
                        }
                    }

                }
            }



            // Fifth corner list uses the same node choice as the first, lower U and lower V, but
            // takes the upper W of each interval.
            List<Point3d> p5list = new List<Point3d>();
            for (int i = 0; i < pU.Count - 1; i++)
            {
                for (int j = 0; j < pV.Count - 1; j++)
                {
                    List<Point3d> tPts0 = new List<Point3d>();

                    for (int k = 0; k < surfaces.Count; k++)
                    {
                        Point3d p0 = surfaces[k].PointAt(pU[i], pV[j]);
                        tPts0.Add(p0);
                    }

                    Curve newCurve0;

                    if (interType == 0 || degree == 1)
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, 1);
                    }
                    else
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, degree, types[interType - 1]);
                    }

                    newCurve0.Domain = xD;

                    if (!eqlzed)
                    {
                        List<double> tP = new List<double>();
                        for (int t = 0; t < tPts0.Count; t++)
                        {
                            double param;
                            newCurve0.ClosestPoint(tPts0[t], out param);
                            tP.Add(param);
                        }

                        Curve[] nC = newCurve0.Split(tP);

                        // k from 1 to Count - 1 selects each interval's upper W, so the same list
                        // index refers to the same cell as in the lower-W lists.
                        for (int k = 1; k < pW.Count; k++)         
                        {

                            int curveNum = 0;
                            double temp = 0.0;

                            if (pW[k] <= 0.0)
                            {
                                curveNum = 0;
                                temp = 0.0;
                            }

                            else if (pW[k] >= tSurfaces.Count - 1)
                            {
                                curveNum = tSurfaces.Count - 2;
                                temp = 1.0;
                            }

                            else
                            {
                                curveNum = (int)Math.Floor(pW[k]);
                                temp = pW[k] % 1.0;
                            }

                            nC[curveNum].Domain = xD;
                            Point3d p;

                            if (wtd)
                            {
                                p = nC[curveNum].PointAt(temp);

                            }


                            else
                            {
                                p = nC[curveNum].PointAtNormalizedLength(temp);
                            }

                            p5list.Add(p);

                        }
                    }


                    else
                    {
                        for (int k = 1; k < pW.Count; k++)     
                        {
                            Point3d p;
                            if (wtd)
                            {
                                p = newCurve0.PointAt(pW[k]);

                            }


                            else
                            {
                                p = newCurve0.PointAtNormalizedLength(pW[k]);
                            }


                            p5list.Add(p);
                        }
                    }

                }
            }




            // Sixth corner list: lower U, upper V, upper W.
            List<Point3d> p6list = new List<Point3d>();
            for (int i = 0; i < pU.Count - 1; i++)
            {
                for (int j = 1; j < pV.Count; j++)
                {
                    List<Point3d> tPts0 = new List<Point3d>();

                    for (int k = 0; k < surfaces.Count; k++)
                    {
                        Point3d p0 = surfaces[k].PointAt(pU[i], pV[j]);
                        tPts0.Add(p0);
                    }

                    Curve newCurve0;

                    if (interType == 0 || degree == 1)
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, 1);
                    }
                    else
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, degree, types[interType - 1]);
                    }

                    newCurve0.Domain = xD;

                    if (!eqlzed)
                    {
                        List<double> tP = new List<double>();
                        for (int t = 0; t < tPts0.Count; t++)
                        {
                            double param;
                            newCurve0.ClosestPoint(tPts0[t], out param);
                            tP.Add(param);
                        }

                        Curve[] nC = newCurve0.Split(tP);

                        for (int k = 1; k < pW.Count; k++)       
                        {

                            int curveNum = 0;
                            double temp = 0.0;

                            if (pW[k] <= 0.0)
                            {
                                curveNum = 0;
                                temp = 0.0;
                            }

                            else if (pW[k] >= tSurfaces.Count - 1)
                            {
                                curveNum = tSurfaces.Count - 2;
                                temp = 1.0;
                            }

                            else
                            {
                                curveNum = (int)Math.Floor(pW[k]);
                                temp = pW[k] % 1.0;
                            }

                            nC[curveNum].Domain = xD;
                            Point3d p;

                            if (wtd)
                            {
                                p = nC[curveNum].PointAt(temp);

                            }


                            else
                            {
                                p = nC[curveNum].PointAtNormalizedLength(temp);
                            }

                            p6list.Add(p);
                        }
                    }


                    else
                    {
                        for (int k = 1; k < pW.Count; k++)    
                        {
                            Point3d p;
                            if (wtd)
                            {
                                p = newCurve0.PointAt(pW[k]);

                            }


                            else
                            {
                                p = newCurve0.PointAtNormalizedLength(pW[k]);
                            }


                            p6list.Add(p);
                        }
                    }

                }
            }


            // Seventh corner list: upper U, upper V, upper W.
            List<Point3d> p7list = new List<Point3d>();
            for (int i = 1; i < pU.Count; i++)
            {
                for (int j = 1; j < pV.Count; j++)
                {
                    List<Point3d> tPts0 = new List<Point3d>();

                    for (int k = 0; k < surfaces.Count; k++)
                    {
                        Point3d p0 = surfaces[k].PointAt(pU[i], pV[j]);
                        tPts0.Add(p0);
                    }

                    Curve newCurve0;

                    if (interType == 0 || degree == 1)
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, 1);
                    }
                    else
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, degree, types[interType - 1]);
                    }

                    newCurve0.Domain = xD;

                    if (!eqlzed)
                    {
                        List<double> tP = new List<double>();
                        for (int t = 0; t < tPts0.Count; t++)
                        {
                            double param;
                            newCurve0.ClosestPoint(tPts0[t], out param);
                            tP.Add(param);
                        }

                        Curve[] nC = newCurve0.Split(tP);

                        for (int k = 1; k < pW.Count; k++)       
                        {

                            int curveNum = 0;
                            double temp = 0.0;

                            if (pW[k] <= 0.0)
                            {
                                curveNum = 0;
                                temp = 0.0;
                            }

                            else if (pW[k] >= tSurfaces.Count - 1)
                            {
                                curveNum = tSurfaces.Count - 2;
                                temp = 1.0;
                            }

                            else
                            {
                                curveNum = (int)Math.Floor(pW[k]);
                                temp = pW[k] % 1.0;
                            }

                            nC[curveNum].Domain = xD;
                            Point3d p;

                            if (wtd)
                            {
                                p = nC[curveNum].PointAt(temp);

                            }


                            else
                            {
                                p = nC[curveNum].PointAtNormalizedLength(temp);
                            }

                            p7list.Add(p);
                        }
                    }


                    else
                    {
                        for (int k = 1; k < pW.Count; k++)       
                        {
                            Point3d p;
                            if (wtd)
                            {
                                p = newCurve0.PointAt(pW[k]);

                            }


                            else
                            {
                                p = newCurve0.PointAtNormalizedLength(pW[k]);
                            }


                            p7list.Add(p);
                        }
                    }

                }
            }

            // Eighth corner list: upper U, lower V, upper W.
            List<Point3d> p8list = new List<Point3d>();
            for (int i = 1; i < pU.Count; i++)
            {
                for (int j = 0; j < pV.Count - 1; j++)
                {
                    List<Point3d> tPts0 = new List<Point3d>();

                    for (int k = 0; k < surfaces.Count; k++)
                    {
                        Point3d p0 = surfaces[k].PointAt(pU[i], pV[j]);
                        tPts0.Add(p0);
                    }

                    Curve newCurve0;

                    if (interType == 0 || degree == 1)
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, 1);
                    }
                    else
                    {
                        newCurve0 = Curve.CreateInterpolatedCurve(tPts0, degree, types[interType - 1]);
                    }

                    newCurve0.Domain = xD;

                    if (!eqlzed)
                    {
                        List<double> tP = new List<double>();
                        for (int t = 0; t < tPts0.Count; t++)
                        {
                            double param;
                            newCurve0.ClosestPoint(tPts0[t], out param);
                            tP.Add(param);
                        }

                        Curve[] nC = newCurve0.Split(tP);

                        for (int k = 1; k < pW.Count; k++)       
                        {

                            int curveNum = 0;
                            double temp = 0.0;

                            if (pW[k] <= 0.0)
                            {
                                curveNum = 0;
                                temp = 0.0;
                            }

                            else if (pW[k] >= tSurfaces.Count - 1)
                            {
                                curveNum = tSurfaces.Count - 2;
                                temp = 1.0;
                            }

                            else
                            {
                                curveNum = (int)Math.Floor(pW[k]);
                                temp = pW[k] % 1.0;
                            }

                            nC[curveNum].Domain = xD;
                            Point3d p;

                            if (wtd)
                            {
                                p = nC[curveNum].PointAt(temp);

                            }


                            else
                            {
                                p = nC[curveNum].PointAtNormalizedLength(temp);
                            }

                            p8list.Add(p);

                        }
                    }


                    else
                    {
                        for (int k = 1; k < pW.Count; k++)       
                        {
                            Point3d p;
                            if (wtd)
                            {
                                p = newCurve0.PointAt(pW[k]);

                            }


                            else
                            {
                                p = newCurve0.PointAtNormalizedLength(pW[k]);
                            }


                            p8list.Add(p);
                        }
                    }

                }
            }

            // Every corner list has scale entries in the same cell order, so index i picks the
            // eight corners of one cell.
            for (int i = 0; i < scale; i++)
            {
                List<Point3d> newList = new List<Point3d>();
                // Corners go as a loop around the lower-W face, (u0,v0), (u1,v0), (u1,v1),
                // (u0,v1), then the same loop on the upper-W face, which is why the lists are
                // added as 1, 4, 3, 2 and then 5, 8, 7, 6.
                newList.Add(p1list[i]);
                newList.Add(p4list[i]);
                newList.Add(p3list[i]);
                newList.Add(p2list[i]);
                newList.Add(p5list[i]);
                newList.Add(p8list[i]);
                newList.Add(p7list[i]);
                newList.Add(p6list[i]);

                // Neighbouring boxes share corner positions, because each shared corner is sampled
                // from the same node curve at the same W value.
                SquishyXMorphs.GH_TwistedBox newTB = new SquishyXMorphs.GH_TwistedBox(newList);

                tTBs.Add(newTB);

            }

            // Sends all boxes as one list on output 0.
            DA.SetDataList(0, tTBs);

        }

        /// <summary>
        /// Icon shown on the canvas and in the toolbar, taken from the assembly's resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxThruSrfsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // XOR with 0 leaves the value unchanged, so the exposure is hidden: the component
                // is not shown in the toolbar but still loads in existing definitions.
                return (GH_Exposure)(GH_Exposure.hidden ^ 0);
            }
        }

        /// <summary>
        /// Fixed identifier Grasshopper uses to match saved instances to this class; changing it
        /// stops existing definitions from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1fb4b7ac-d767-4d2a-8767-51c3500eb29f"); }
        }



    }
}
