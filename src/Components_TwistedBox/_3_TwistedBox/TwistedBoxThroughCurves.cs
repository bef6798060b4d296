/*
 * Builds a layered array of twisted boxes from two or more curves. It reads the curves and
 * division settings, optionally rebuilds or refits each curve, trims closed curves open, and lofts
 * them into a surface whose domain is set to 0..1 in both directions. It takes iso curves at the
 * {u} values, samples {v} points on each, offsets those points along the surface normal by the
 * thickness, and interpolates {w} layers between each point and its offset. Eight corner lists
 * share one cell index order, so each index gives the eight corners of one box, which is emitted
 * as a GH_TwistedBox.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Grasshopper component. All geometry work happens in SolveInstance, which reads inputs by
    /// registration index, so the order of the Add calls below must match the DA.GetData indices.
    /// </summary>
    public class TwistedBoxThroughCurves : GH_Component
    {
        #region Tab "TwistedBoxArray" {3 TwistedBox}

        /// Default Construtor [No Obsolete]
        public TwistedBoxThroughCurves()
            : base("Twisted Box Through Curves", // Framework [Name & NickName], //
                  "TBoxThruCrvs", @"Create a layered array of connected twisted boxes through a set of curves from a thickness and domain dividing parameters.",
                  "Braravel", "Twisted Box")
        {
           
        }

        #region Input Output

        // IGH_Params
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Index 0. Loopback appends a copy of the first curve, and SolveInstance stops with an
            // error when exactly one curve is given.
            pManager.AddCurveParameter("Curves", "C", "Set of curves to create twisted box array through", GH_ParamAccess.list);
            // Index 1. Multiplies the surface normal, so a negative value offsets the boxes to the
            // other side of the loft surface.
            pManager.AddNumberParameter("Thickness", "T", @"Overall thickness of the twisted box array, offset from the curves", GH_ParamAccess.item, 2.0);
            // Index 2. Each adjacent pair of {u} values bounds one row of cells, so the five
            // defaults give four rows.
            pManager.AddNumberParameter("Parameters U", "u", @"Division parameters through curves {u} domain ({u}0.0 = Curve at C start, {u}1.0 = Curve at C end), unless Normalized is False" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            // Index 3. Each adjacent pair bounds one column of cells; the values are read as iso
            // curve parameters when Weighted is on and as length fractions otherwise.
            pManager.AddNumberParameter("Parameters V", "v", @"Division parameters along curve {v} domains ({v}0.0 = Curve starts, {v}1.0 = Curve ends)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            // Index 4. Each value is a fraction of the way from the curve-side point to its
            // thickness point, and adjacent pairs bound one layer, so the three defaults give two
            // layers.
            pManager.AddNumberParameter("Parameters W", "w", @"Division parameters along thickness {w} domain ({w}0.0 = Curves, {w}1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for {u} parameters are ({u}0.0 = Curve at index 0, {u}Index number of last curve = Curve at last index)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and the index of the last curve, in numerical order, and non duplicate", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, parameters {u} distribution is evaluated along the interpolation path without considering the locations of the input curve set", GH_ParamAccess.item, false);
            // When true, v points come from PointAt on a 0..1 iso curve domain, so their spacing
            // follows the curve's parameterization instead of its arc length.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {v} distribution is weighted by the input curves curvatures", GH_ParamAccess.item, false);
            // Loopback appends the first curve again and lofts closed, so the non-normalized {u}
            // range gains one extra index.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the parameters {u} interpolation path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the division parameters {u} range maximum by 1)", GH_ParamAccess.item, false);
            // Index 9 selects an entry of the LoftType list built in SolveInstance; values outside
            // 0..3 fall back to Straight with a warning.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {u} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 1);
            // Passed as the degree to Curve.Fit; if the fit returns null, the curve is kept as it
            // was.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            // Used as the point count for Curve.Rebuild, with the degree capped at the point count
            // minus one.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // A custom parameter type, so downstream components receive twisted box data rather
            // than plain geometry.
            var param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB", @"Resulting twisted box array through curves", GH_ParamAccess.list);
        }

        #endregion

        #region SolveInstance

        /// <summary>
        /// Runs in a fixed order: curve repair, loft, u iso curves, v and thickness points, corner
        /// lists, boxes. Each stage consumes the previous stage's lists, and inptParamU is
        /// overwritten in place, first with rescaled values and then with surface parameters.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each Get call fills its local from the input registered at that index; unconnected
            // inputs supply the defaults registered above.
            List<Curve> inptCrv   = new List<Curve>();  
                DA.GetDataList(0, inptCrv);
            double inptThc = 0.0;   
                DA.GetData(1, ref inptThc);
            List<double> inptParamU = new List<double>();  
                DA.GetDataList(2, inptParamU);
            List<double> inptParamV = new List<double>();  
                DA.GetDataList(3, inptParamV);
            List<double> inptParamW = new List<double>();   
                DA.GetDataList(4, inptParamW);
            bool inptNrm = false; 
                DA.GetData(5, ref inptNrm);
            bool inptEq = false;    
                DA.GetData(6, ref inptEq);
            bool inptWtd = false;
                DA.GetData(7, ref inptWtd);
            bool inptLpk = false;   
                DA.GetData(8, ref inptLpk);
            int inptType = 0;   
                DA.GetData(9, ref inptType);
            int reFit = 0;
                DA.GetData(10, ref reFit);
            int ptMatch = 0;
                DA.GetData(11, ref ptMatch);

            #region Errors

            // A loft needs at least two section curves, so the method returns before any output is
            // set.
            if        (inptCrv.Count == 1) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Curves requires atleast two curves.");
                return;
            }
            else if   (inptType < 0 || inptType > 3) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                // Resetting to 0 keeps the later inptLoftOpt[inptType] lookup in range.
                inptType = 0;
            }

            #endregion

            #region Variables

            // The copy gets the last u slot. The loft below leaves it out and lofts closed
            // instead, but correctCrvs.Count still counts it when u values are scaled.
            if (inptLpk) { inptCrv.Add(inptCrv[0]); }

            // A single value would give no interval and therefore no cells; inserting 0.0 turns
            // {0.5} into {0.0, 0.5}, which is one interval.
            if (inptParamU.Count == 1) { inptParamU.Insert(0, 0.0); }
            if (inptParamV.Count == 1) { inptParamV.Insert(0, 0.0); }
            if (inptParamW.Count == 1) { inptParamW.Insert(0, 0.0); }

            // For Curves on surface math fixing
            int crvFind = 1;

            // Curve rebuilds/fixes before distribution
            List<Curve> correctCrvs = new List<Curve>();
            // Each pass may write a rebuilt curve back into inptCrv and always adds exactly one
            // repaired curve to correctCrvs, so the curve order is kept.
            for (int v = 0; v < inptCrv.Count; v++)
            {
                // Through curve counts
                if (ptMatch > 0) { Curve smpCrv = inptCrv[v].Rebuild(ptMatch, Math.Min(inptCrv[v].Degree, ptMatch - 1), false); if (smpCrv != null) { inptCrv[v] = smpCrv; } }
                // When both match methods are on, Refit runs after Point Sample and therefore fits
                // the already sampled curve.
                if (reFit > 0) { inptCrv[v] = inptCrv[v].Fit(reFit, DocumentTolerance(), DocumentAngleTolerance()) ?? inptCrv[v]; }
                
                // Join-able and closeable segments fixing
                Curve setCrv;
                // Only curves with more than one segment are split and rejoined; single-segment
                // curves take the other two branches.
                Curve[] getSegs = inptCrv[v].DuplicateSegments();
                if (getSegs.Length > 1)
                {
                    // The start point and domain are saved so the joined result can be reseamed
                    // and reparameterized to match the input.
                    Point3d saveCrvStart = inptCrv[v].PointAtStart;
                    Interval saveCrvDom = inptCrv[v].Domain;
                    for (int h = 0; h < getSegs.Length; h++)
                    {
                        // Degree-2 segments are replaced by degree-4 fitted curves before joining,
                        // the same conversion that single-segment degree-2 curves get below.
                        if (getSegs[h].Degree == 2) { getSegs[h] = getSegs[h].Fit(4, DocumentTolerance(), DocumentAngleTolerance()); }
                    }
                    // Only rJoined[0] is used afterward, so any segment that does not join into
                    // that first curve is not carried forward.
                    Curve[] rJoined = Curve.JoinCurves(getSegs);
                    double setPm;
                    rJoined[0].ClosestPoint(saveCrvStart, out setPm);
                    // Moving the seam to the parameter nearest the saved start matters for closed
                    // joins, whose start point may have moved during joining.
                    rJoined[0].ChangeClosedCurveSeam(setPm);               
                    // Restoring the original domain keeps the parameter range of the repaired
                    // curve equal to that of the input.
                    rJoined[0].Domain = saveCrvDom;

                    setCrv = rJoined[0];
                } else if (inptCrv[v].Degree == 2)
                {
                    // Fits the whole degree-2 curve to degree 4 in place of the original.
                    setCrv = inptCrv[v].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                } else {
                    setCrv = inptCrv[v];
                }
                
                // Closed curve on surface fix
                while(setCrv.IsClosed)
                {
                    // Each pass trims tolerance × crvFind of length from both ends. For example, a
                    // tolerance of 0.01 with crvFind 1 removes 0.01 at each end, and a second pass
                    // on a still-closed curve removes 0.02.
                    Point3d ptA = setCrv.PointAtLength(DocumentTolerance()*crvFind);
                    Point3d ptB = setCrv.PointAtLength(setCrv.GetLength()-(DocumentTolerance()*crvFind));

                    double prmA, prmB;
                    setCrv.ClosestPoint(ptA, out prmA);
                    setCrv.ClosestPoint(ptB, out prmB);
                    // MakeIncreasing swaps the ends when prmB comes before prmA, so Trim always
                    // gets an increasing interval.
                    Interval newDom = new Interval(prmA, prmB);
                    newDom.MakeIncreasing();
                    setCrv = setCrv.Trim(newDom);
                    // crvFind is declared outside the curve loop, so it keeps counting across all
                    // curves. Its final value later scales the closable tolerance for the iso
                    // curves.
                    crvFind++;
                    // The trimming loop ends when the shared counter reaches 1000, even if the
                    // curve is still closed.
                    if (crvFind == 1000)
                    {
                        break;
                    }
                }
                // One curve is added per input, including the loopback copy.
                correctCrvs.Add(setCrv);                
            }


            // Loft surface setup
            List<Curve> ptGridCrvs = new List<Curve>();
            // The list order matches the numbering in the Interpolation Type description, so
            // inptType indexes it directly.
            var inptLoftOpt = new List<LoftType>{ LoftType.Straight, LoftType.Normal, LoftType.Tight, LoftType.Uniform};
            Brep[] ptSrf;
            // The closed flag makes the loft wrap from the last section back to the first, which
            // is why the duplicated last curve is left out here.
            if (!inptLpk) { ptSrf = Brep.CreateFromLoft(correctCrvs, Point3d.Unset , Point3d.Unset  , inptLoftOpt[inptType], false); }
            else { List<Curve> reduceCrvs = new List<Curve>(); for (int v = 0; v < correctCrvs.Count-1; v ++) { reduceCrvs.Add(correctCrvs[v]); } ptSrf = Brep.CreateFromLoft(reduceCrvs, Point3d.Unset, Point3d.Unset, inptLoftOpt[inptType], true); }           

            // Grid surface setup
            var ptSrfSc = ptSrf[0].Surfaces[0];
            // Both surface directions are set to 0..1, so iso curve parameters below are plain
            // fractions of the surface.
            var ptBnds = new Interval(0.0,1.0);
            ptSrfSc.SetDomain(0, ptBnds);
            ptSrfSc.SetDomain(1, ptBnds);

            // Trackers for normalized or non normalized grid line distribution
            if (inptEq)
            {
                // Non-normalized u values count curve indices, so they are divided by Count-1. For
                // example, with 5 curves u=3 becomes 0.75.
                if (!inptNrm)
                {
                    double oldU0 = 0.0; double oldU1 = (double)correctCrvs.Count-1.0; double newU0 = 0.0; double newU1 = 1.0;
                    for (int v = 0; v < inptParamU.Count; v++){inptParamU[v] = newU0 + ((inptParamU[v] - oldU0) * (newU1 - newU0) / (oldU1 - oldU0));}
                }

                // In the Equalized branch, the fraction is used directly as the surface parameter,
                // so rows follow the loft's parameterization rather than where the input curves
                // lie on it.
                for (int v = 0; v < inptParamU.Count; v ++)
                {             
                    // Direction 1 holds the first surface parameter fixed at u, giving an iso
                    // curve that runs across the v direction.
                    Curve setCrvs = ptSrfSc.IsoCurve(1, inptParamU[v]);
                    // The domain is set to 0..1 so v values can be sampled as fractions later.
                    setCrvs.Domain = ptBnds;
                    ptGridCrvs.Add(setCrvs);
                }
            } else
            {
                if (inptNrm)
                {
                    // Normalized values are scaled from 0..1 to 0..Count-1, so whole numbers land
                    // on curves. For example, with 5 curves u=0.3 becomes 1.2, between curve 1 and
                    // curve 2.
                    double oldU0 = 0.0; double oldU1 = 1.0; double newU0 = 0.0; double newU1 = (double)correctCrvs.Count - 1.0;
                    for (int v = 0; v < inptParamU.Count; v ++){inptParamU[v] = newU0 + ((inptParamU[v] - oldU0) * (newU1 - newU0) / (oldU1 - oldU0));}
                } 

                // indexAs holds the lower curve index of the span containing each u value.
                List<int> indexAs = new List<int>();
                List<double> indexBs = new List<double>();
                for (int v = 0; v < inptParamU.Count; v ++)
                {
                    int newIA = 0; double newIB = 0.0;
                    // Values at or beyond either end are clamped to the first or last span, so
                    // indexAs[v]+1 is always a valid curve index. For example, u=2.3 gives indexAs
                    // 2.
                    if (inptParamU[v] <= 0.0) { newIA = 0; newIB = 0.0; }
                    else if (inptParamU[v] >= correctCrvs.Count - 1) { newIA = correctCrvs.Count - 2; newIB = 1.0; }
                    else { newIA = (int)Math.Floor(inptParamU[v]); newIB = inptParamU[v] % 1; }

                    indexAs.Add(newIA);
                    indexBs.Add(newIB);
                }

                // lengthMods[i] is the first surface parameter at which curve i lies; the first
                // and last curves are fixed at 0 and 1.
                List<double> lengthMods = new List<double>();
                for (int v = 0; v < correctCrvs.Count; v++)
                {
                    if (v == 0) { lengthMods.Add(0.0); }
                    else if (v == correctCrvs.Count - 1) { lengthMods.Add(1.0); }
                    else
                    {
                        List<double> getParams = new List<double>();

                        int ptDivCnt = 100;
                        Point3d[] ptPrms = new Point3d[ptDivCnt];
                        // DivideByCount with 99 segments and ends included gives the 100 sample
                        // points.
                        double[] ptLens = correctCrvs[v].DivideByCount(ptDivCnt-1, true, out ptPrms);

                        for (int h = 0; h < ptPrms.Length; h++)
                        {
                            double prmU = 0; double prmV = 0;
                            // Only the first parameter of each closest point is kept, because only
                            // that one locates the curve across the loft.
                            ptSrfSc.ClosestPoint(ptPrms[h], out prmU, out prmV);
                            getParams.Add(prmU);
                        }

                        // Counts how many samples share each exactly equal u value.
                        var popVls = new List<double>();
                        var popCnt = new List<int>();
                        for (int h = 0; h < getParams.Count; h++)
                        {
                            bool existVl = false;
                            for (int m = 0; m < popVls.Count; m++)
                            {
                                if (popVls[m] == getParams[h])
                                {
                                    popCnt[m] += 1;
                                    existVl = true;
                                    break;
                                }
                            }
                            if (!existVl)
                            {
                                popVls.Add(getParams[h]);
                                popCnt.Add(1);
                            }
                        }

                        double[] vlArray = popVls.ToArray();
                        int[] vlCnt = popCnt.ToArray();
                        // Array.Sort(keys, items) orders the u values by ascending count, so the
                        // last element is the value with the highest count.
                        Array.Sort(vlCnt, vlArray);

                        double getMaxEval = vlArray[vlArray.Length - 1];                        
                        lengthMods.Add(getMaxEval);
                    }
                }   

                for (int v = 0; v < inptParamU.Count; v ++)
                {                    
                    double oldIA0 = (double)indexAs[v]; double oldIA1 = (double)indexAs[v]+1.0;
                    double newIA0 = lengthMods[indexAs[v]]; double newIA1 = lengthMods[indexAs[v]+1];
                    // A linear remap from span [A, A+1] to [lengthMods[A], lengthMods[A+1]]. For
                    // example, u=2.3 with lengthMods 0.4 and 0.7 gives 0.4 + 0.3 × 0.3 = 0.49, so
                    // a u between two curves lands between their surface positions.
                    inptParamU[v] = newIA0 + ((inptParamU[v] - oldIA0) * (newIA1 - newIA0) / (oldIA1 - oldIA0));

                    // Domain(0) was set to 0..1, so ParameterAt returns the remapped value
                    // unchanged.
                    double ptBounds = ptSrfSc.Domain(0).ParameterAt(inptParamU[v]);
                    Curve ptGridCrv = ptSrfSc.IsoCurve(1, ptBounds);
                    ptGridCrvs.Add(ptGridCrv);
                }
            }

            // Cleaning of closed random start-end surface isocurves
            for (int v = 0; v < inptParamU.Count; v ++)
            {
                // The tolerance grows with the trimming counter. For example, a tolerance of 0.01
                // with crvFind 3 gives 0.06. Iso curves whose ends fall within it get their end
                // point moved onto their start point.
                if (ptGridCrvs[v].IsClosable(DocumentTolerance()*(crvFind*2)))
                {
                    ptGridCrvs[v].SetEndPoint(ptGridCrvs[v].PointAtLength(0.0));
                }
            }

            // Create curve grid and through thickness guide curves
            List<Polyline> ptRptcs = new List<Polyline>();  
            // ptRptcs holds one polyline of surface points per u iso curve, and ptThrughSrfrPts
            // holds the matching thickness-offset points; both are indexed [u][v].
            List<Polyline> ptThrughSrfrPts = new List<Polyline>();  
            for (int v = 0; v < inptParamU.Count; v++)
            {
                Polyline ptRptc = new Polyline();
                Polyline ptThrougheSrfrPt = new Polyline();
                // Resetting the domain makes PointAt take v as a 0..1 fraction in the
                // non-equalized branch as well.
                ptGridCrvs[v].Domain = ptBnds;
                for (int h = 0; h < inptParamV.Count; h++)
                {
                    Point3d ptRptcPts = Point3d.Unset;
                    Point3d ptThrougheSrfrPts = Point3d.Unset;
                    
                    // Without Weighted, v is an arc-length fraction, so v=0.5 is the midpoint of
                    // the iso curve by length.
                    if (inptWtd) { ptRptcPts = ptGridCrvs[v].PointAt(inptParamV[h]);}
                    else { ptRptcPts = ptGridCrvs[v].PointAtNormalizedLength(inptParamV[h]); }
                   
                    double crvPr, crvPv;
                    // The normal is taken at the surface point closest to the sample, which gives
                    // the offset direction.
                    ptSrfSc.ClosestPoint(ptRptcPts, out crvPr, out crvPv);
                    // Scaling the normal by the thickness puts the second point at the far side of
                    // the box array.
                    Vector3d ptsHtCrv = ptSrfSc.NormalAt(crvPr, crvPv) * inptThc;
                    ptThrougheSrfrPts = ptRptcPts + ptsHtCrv;
                    ptRptc.Add(ptRptcPts);
                    ptThrougheSrfrPt.Add(ptThrougheSrfrPts);
                }
                ptRptcs.Add(ptRptc);
                ptThrughSrfrPts.Add(ptThrougheSrfrPt);
            }

            // Create Grid Outer Points Per Cell
            List<Point3d> Pt0 = new List<Point3d>();
            // Pt0 and Pt1 hold the (u,v) corner of each cell on the surface and at full thickness,
            // with cell index = u × (nV-1) + v. For example, with 5 v values, cell (1,2) is index
            // 6. A whole-number PointAt on a polyline returns that vertex.
            List<Point3d> Pt1 = new List<Point3d>();
            for (int v = 0; v < inptParamU.Count-1; v++)
            {
                for (int h = 0; h < inptParamV.Count-1; h++)
                {
                    Pt0.Add(ptRptcs[v].PointAt((double)h));
                    Pt1.Add(ptThrughSrfrPts[v].PointAt((double)h));
                }
            }

            // Create Grid Outer Points Per Cell + Thickness Divisions
            List<Point3d> Pt0Thn = new List<Point3d>();
            // Bottom corners of each layer, taken at fraction w between Pt0 and Pt1. Layers are
            // appended one after another, so the index is layer × cellsPerLayer + cell, the same
            // order every Thn list uses.
            for (int v = 0; v < inptParamW.Count-1; v++)
            {
                for (int h = 0;h< Pt0.Count; h++)
                {                    
                    Vector3d ptThHtCrv = (Pt1[h]-Pt0[h])*(inptParamW[v]);
                    Point3d newPtThHt = Pt0[h] + ptThHtCrv;
                    Pt0Thn.Add(newPtThHt);
                }
            }

            // Create Grid Outer Points +1 V Offset
            List<Point3d> Pt0Cell = new List<Point3d>();
            // The same cells' corners at v+1, obtained by starting h at 1.
            List<Point3d> Pt1Cell = new List<Point3d>();
            for (int v = 0; v < inptParamU.Count-1; v++)
            {
                for (int h = 1; h < inptParamV.Count; h++)
                {
                    Pt0Cell.Add(ptRptcs[v].PointAt((double)h));
                    Pt1Cell.Add(ptThrughSrfrPts[v].PointAt((double)h));
                }
            }

            // Create Grid Outer Points +1 V Offset + Thickness Divisions
            List<Point3d> Pt0CellThn = new List<Point3d>();
            for (int v = 0; v < inptParamW.Count-1; v++)
            {
                for (int h = 0;h< Pt0Cell.Count; h++)
                {                    
                     Vector3d ptThHtCrv = (Pt1Cell[h]-Pt0Cell[h])*(inptParamW[v]);
                     Point3d newPtThHt = Pt0Cell[h] + ptThHtCrv;
                     Pt0CellThn.Add(newPtThHt);
                }
            }

            // Create Grid Outer Points +1 U Offset 
            List<Point3d> Pt0Cells = new List<Point3d>();
            // The same cells' corners at u+1, obtained by starting the u loop at 1.
            List<Point3d> Pt1Cells = new List<Point3d>();
            for (int v = 1; v < inptParamU.Count; v++)
            {
                for (int h = 0; h < inptParamV.Count-1; h++)
                {
                    Pt0Cells.Add(ptRptcs[v].PointAt((double)h));
                    Pt1Cells.Add(ptThrughSrfrPts[v].PointAt((double)h));
                }
            }

            // Create Grid Outer Points +1 U Offset + Thickness Divisions
            List<Point3d> Pt0CellsThn = new List<Point3d>(); 
            for (int v = 0; v < inptParamW.Count-1; v++)
            {
                for (int h = 0;h< Pt0Cells.Count; h++)
                {
                    Vector3d ptThHtCrv = (Pt1Cells[h]-Pt0Cells[h])*(inptParamW[v]);
                    Point3d newPtThHt = Pt0Cells[h] + ptThHtCrv;
                    Pt0CellsThn.Add(newPtThHt);
                }
            }

            // Create Grid Outer Points +1 U +1 V Offset 
            List<Point3d> Pt0CellCell = new List<Point3d>();
            // Corners at u+1 and v+1, which close the quad of each cell.
            List<Point3d> Pt1CellCell = new List<Point3d>();
            for (int v = 1; v < inptParamU.Count; v++)
            {
                for (int h = 1; h < inptParamV.Count; h++)
                {
                    Pt0CellCell.Add(ptRptcs[v].PointAt((double)h));
                    Pt1CellCell.Add(ptThrughSrfrPts[v].PointAt((double)h));
                }
            }

            // Create Grid Outer Points +1 U +1 V Offset + Thickness Divisions
            List<Point3d> Pt0CellCellThn = new List<Point3d>();   
            for (int v = 0; v < inptParamW.Count-1; v++)
            {
                for (int h = 0; h < Pt0CellCell.Count; h++)
                {
                    Vector3d ptThHtCrv = (Pt1CellCell[h]-Pt0CellCell[h])*(inptParamW[v]);
                    Point3d newPtThHt = Pt0CellCell[h] + ptThHtCrv;
                    Pt0CellCellThn.Add(newPtThHt);
                }
            }

            // Create Grid Outer Points Per Cell + Upper Thickness Divisions
            List<Point3d> Pt1Thn = new List<Point3d>();
            // Top corners use w from index 1, so layer k's top equals layer k+1's bottom and
            // stacked boxes share faces.
            for (int v = 1; v < inptParamW.Count; v++)
            {
                for (int h = 0; h < Pt0.Count; h++)
                {
                    Vector3d ptThHtCrv = (Pt1[h]-Pt0[h])*(inptParamW[v]);
                    Point3d newPtThHt = Pt0[h] + ptThHtCrv;
                    Pt1Thn.Add(newPtThHt);
                }
            }

            // Create Grid Outer Points +1 V Offset + Upper Thickness Divisions
            List<Point3d> Pt1CellThn = new List<Point3d>();
            for (int v = 1; v < inptParamW.Count; v++)
            {
                for (int h = 0; h < Pt0Cell.Count; h++)
                {
                    Vector3d ptThHtCrv = (Pt1Cell[h]-Pt0Cell[h])*(inptParamW[v]);
                    Point3d newPtThHt = Pt0Cell[h] + ptThHtCrv;
                    Pt1CellThn.Add(newPtThHt);
                }
            }

            // Create Grid Outer Points +1 U Offset + Upper Thickness Divisions
            List<Point3d> Pt1CellsThn = new List<Point3d>();
            for (int v = 1; v < inptParamW.Count; v++)
            {
                for (int h = 0; h < Pt0Cells.Count; h++)
                {
                    Vector3d ptThHtCrv = (Pt1Cells[h]-Pt0Cells[h])*(inptParamW[v]);
                    Point3d newPtThHt = Pt0Cells[h] + ptThHtCrv;
                    Pt1CellsThn.Add(newPtThHt);
                }
            }

            // Create Grid Outer Points +1 U +1 V Offset + Upper Thickness Divisions
            List<Point3d> Pt1CellCellThn = new List<Point3d>();
            for (int v = 1; v < inptParamW.Count; v++)
            {
                for (int h = 0; h < Pt0CellCell.Count; h++)
                {
                    Vector3d ptThHtCrv = (Pt1CellCell[h]-Pt0CellCell[h])*(inptParamW[v]);
                    Point3d newPtThHt = Pt0CellCell[h] + ptThHtCrv;
                    Pt1CellCellThn.Add(newPtThHt);
                }
            }

            // Grid cell count
            double cellCount = ((double)inptParamU.Count-1) * ((double)inptParamV.Count-1) * ((double)inptParamW.Count-1);

            // Create bounding geometry for twisted boxes
            List<GH_TwistedBox> twistBoxes = new List<GH_TwistedBox>();
            // The bound equals the length of each of the eight Thn lists. For example, the
            // defaults give 4 × 4 × 2 = 32 boxes.
            for (int v = 0; v < cellCount; v++)
            {
                var boxBnds = new List<Point3d>();
                // Corner order is the bottom face (u,v), (u+1,v), (u+1,v+1), (u,v+1), then the top
                // face in the same order.
                boxBnds.Add(Pt0Thn[v]);
                boxBnds.Add(Pt0CellsThn[v]);
                boxBnds.Add(Pt0CellCellThn[v]);
                boxBnds.Add(Pt0CellThn[v]);

                boxBnds.Add(Pt1Thn[v]);
                boxBnds.Add(Pt1CellsThn[v]);
                boxBnds.Add(Pt1CellCellThn[v]);
                boxBnds.Add(Pt1CellThn[v]);

                // Each box is built from its eight corner points in that order.
                GH_TwistedBox boxes = new GH_TwistedBox(boxBnds);
                twistBoxes.Add(boxes);
            }

            #endregion

            // Output 0 receives the boxes as a list.
            DA.SetDataList(0, twistBoxes); 
        }
        #endregion

        #endregion

        #region Additional

        /// <summary>
        /// Icon shown for the component on the toolbar and canvas.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfTBoxThruCrvsIcon; } }
        /// <summary>
        /// Tertiary exposure places the component in the third group of its panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        /// <summary>
        /// Grasshopper uses this GUID to match saved definitions to the component, so it must stay
        /// constant.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("0a1edba4-a08e-41f5-8237-2b26199fb8bf"); } }

        #endregion      
    }
}
