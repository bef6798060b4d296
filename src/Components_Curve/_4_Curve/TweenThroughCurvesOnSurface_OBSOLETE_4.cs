using System;
using System.Collections.Generic;
using System.Linq;

using Braravel.Properties;
using GH = Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using System.Drawing;

namespace Braravel.Components.Components_Curve._4_Curve
{
    /// <summary>
    /// Grasshopper component that maps curves into the surface's normalized uv space, builds tween
    /// curves there at given factors and maps the tweens back onto the surface.
    /// </summary>
    public class TweenThroughCurvesOnSurface_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TweenThroughCurvesOnSurface_OBSOLETE_4()
            : base("Tween Through Curves On Surface", "TwnThruCrvsSrf",
                "Tween through a set of curves on a surface, if curves are not on the surface they will be pulled to it.",
                "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curves", "C", "Set of curves on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curve on", GH_ParamAccess.item);
            // Several factors produce several tweens; each factor is converted independently
            // below.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N",
                "If False, the rules for factor are (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" + Environment.NewLine +
                Environment.NewLine +
                "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine +
                "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between " +
                "the curve index numbers will be the corresponding tweens." + Environment.NewLine +
                Environment.NewLine +
                "For instance:" + Environment.NewLine +
                "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Interpolation Type", "I",
                "Determines how the tween path is interpolated" + Environment.NewLine +
                Environment.NewLine +
                "0 = Straight" + Environment.NewLine +
                "1 = Normal" + Environment.NewLine +
                "2 = Tight" + Environment.NewLine +
                "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Refit", "R",
                "Optional Refit match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine +
                Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to " +
                "maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Point Sample", "P",
                "Optional Point Sample match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine +
                Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by " +
                "equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve on surface", GH_ParamAccess.list);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">
        /// The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA) {
            List<Rhino.Geometry.Curve> crvs = new List<Rhino.Geometry.Curve>();

            DA.GetDataList(0, crvs);

            GH_Surface srfGH = null;
            if (!DA.GetData(1, ref srfGH)) { return; }
            if (!srfGH.IsValid) { return; }

            Rhino.Geometry.Surface srf = null;
            srfGH.CastTo(out srf);

            DA.GetData(1, ref srf);

            List<double> fctrs = new List<double>();

            DA.GetDataList(2, fctrs);

            bool nrm = false;
            DA.GetData(3, ref nrm);

            int intp = 0;
            DA.GetData(4, ref intp);

            int rfDg = 0;
            DA.GetData(5, ref rfDg);

            int ptSmp = 0;
            DA.GetData(6, ref ptSmp);

            // Output curves.
            List<Rhino.Geometry.NurbsCurve> twCrvs = new List<Rhino.Geometry.NurbsCurve>();

            // With exactly one curve nothing is output and only a remark is raised; with zero
            // curves the else branch runs.
            if (crvs.Count == 1) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else {

                // Validate intp value and force another when conditions are not met.
                if (intp < 0 || intp > 3) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current " +
                        "interpolation value is not in this range.");
                    intp = 0;
                }

                // Normalize factor inputs.
                if (nrm) {
                    double fctrStrt = 0;
                    double fctrEnd = 1;

                    double indxStrt = 0;
                    double indxEnd = (double)crvs.Count - 1;

                    for (int i = 0; i < fctrs.Count; i++) {
                        fctrs[i] = indxStrt + (fctrs[i] - fctrStrt) * (indxEnd - indxStrt) / (fctrEnd - fctrStrt);
                    }
                }

                // Sort factors (indices and decimals) into lists.
                List<int> indcs = new List<int>();
                List<double> fctds = new List<double>();

                for (int i = 0; i < fctrs.Count; i++) {

                    int indx = 0;
                    double fctd = 0;

                    // Each factor splits into the index of the lower curve and the fraction toward
                    // the next one. Factors at or past the last index clamp to the last pair with
                    // fraction 1, so indx + 1 is always a valid curve index. Example: 2.5 gives
                    // index 2 and fraction 0.5.
                    if (fctrs[i] <= 0) {
                        indx = 0;
                        fctd = 0.0;
                    }
                    else if (fctrs[i] >= (double)crvs.Count - 1) {
                        indx = crvs.Count - 2;
                        fctd = 1.0;
                    }
                    else {
                        indx = (int)Math.Floor(fctrs[i]);
                        fctd = fctrs[i] % 1;
                    }

                    indcs.Add(indx);
                    fctds.Add(fctd);

                }
                // loopBrk is shared across all curves and never reset, and its final value later
                // scales the closing tolerance.
                int loopBrk = 1;

                // Pull input curves to surface.
                List<Rhino.Geometry.Curve> srfCrvs = new List<Rhino.Geometry.Curve>();

                for (int i = 0; i < crvs.Count; i++) {

                    // Rebuilding by point count runs before refitting, so when both are set the
                    // refit is applied to the rebuilt curve.
                    if (ptSmp > 0) {
                        crvs[i] = (Rhino.Geometry.Curve)crvs[i].Rebuild(ptSmp, crvs[i].Degree, false) ?? crvs[i];
                    }

                    if (rfDg > 0) {
                        crvs[i] = crvs[i].Fit(rfDg, DocumentTolerance(), DocumentAngleTolerance()) ?? crvs[i];
                    }

                    Rhino.Geometry.Curve fitCrv;

                    Rhino.Geometry.Curve[] fitCrvSgs = crvs[i].DuplicateSegments();

                    // Check for segments.
                    if (fitCrvSgs.Length > 1) {

                        Point3d strtPnt = crvs[i].PointAtStart;

                        Interval domn = crvs[i].Domain;

                        // Check for degree 2 segments.
                        for (int j = 0; j < fitCrvSgs.Length; j++) {
                            if (fitCrvSgs[j].Degree == 2) {
                                fitCrvSgs[j] = fitCrvSgs[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        Rhino.Geometry.Curve[] rjnCrv = Rhino.Geometry.Curve.JoinCurves(fitCrvSgs);

                        double edtT = 0;

                        rjnCrv[0].ClosestPoint(strtPnt, out edtT);

                        rjnCrv[0].ChangeClosedCurveSeam(edtT);
                        rjnCrv[0].Domain = domn;

                        fitCrv = rjnCrv[0];

                    }
                    else {

                        // Check for degree 2 curve.
                        if (crvs[i].Degree == 2) {
                            fitCrv = crvs[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else {
                            fitCrv = crvs[i];
                        }
                    }

                    // Check end-start points for possible overlap.
                    while (fitCrv.IsClosed) {

                        Point3d strtPnt = fitCrv.PointAtLength(DocumentTolerance() * loopBrk);
                        Point3d endPnt = fitCrv.PointAtLength(fitCrv.GetLength() - (DocumentTolerance() * loopBrk));

                        double strtT;
                        fitCrv.ClosestPoint(strtPnt, out strtT);

                        double endT;
                        fitCrv.ClosestPoint(endPnt, out endT);

                        Interval ptsToRmv = new Interval(strtT, endT);
                        ptsToRmv.MakeIncreasing();

                        fitCrv = fitCrv.Trim(ptsToRmv);
                        loopBrk++;

                        if (loopBrk == 1000) {
                            break;
                        }
                    }

                    srfCrvs.Add(fitCrv);
                }

                // Set srf domain from 0 to 1 so that any similarly domained srfs will have the same intervals for u & v values (ya... domain is domain, but u & v values are distinct on different sized srfs).
                Interval uvDmn = new Interval(0, 1);

                // Normalizing the surface domain to 0 to 1 makes the uv points below unit based.
                // This changes the input surface object itself.
                srf.SetDomain(0, uvDmn);
                srf.SetDomain(1, uvDmn);

                List<Rhino.Geometry.NurbsCurve> nrsCrvs = new List<Rhino.Geometry.NurbsCurve>();

                // Rebuild sampled pts on surface as curve (nurbs conversion for b-rep lofting).
                for (int h = 0; h < srfCrvs.Count; h++) {

                    // Convert curve to nurbs.
                    NurbsCurve nrsCrvsArray = srfCrvs[h].ToNurbsCurve();

                    List<Point3d> uvPts = new List<Point3d>();
                    List<double> crvWgts = new List<double>();
                    List<double> crvKnts = new List<double>();

                    // Add control points to list so they can be recreated with uv values from 0 to 1.
                    for (int i = 0; i < nrsCrvsArray.Points.Count; i++) {

                        Point3d crvPt = nrsCrvsArray.Points[i].Location;

                        double uvPtCoordX = 0;
                        double uvPtCoordY = 0;

                        srf.ClosestPoint(crvPt, out uvPtCoordX, out uvPtCoordY);

                        Point3d uvPt = new Point3d(uvPtCoordX, uvPtCoordY, 0);

                        uvPts.Add(uvPt);

                        double weight = nrsCrvsArray.Points[i].Weight;

                        crvWgts.Add(weight);
                    }

                    // Add knots to list so they can be recreated correctly with each control point.
                    for (int i = 0; i < nrsCrvsArray.Knots.Count; i++) {
                        double knot = nrsCrvsArray.Knots[i];
                        crvKnts.Add(knot);
                    }

                    // Create new curve from uv pts.
                    NurbsCurve uvCrvs = NurbsCurve.Create(false, nrsCrvsArray.Degree, uvPts);

                    // Add weights to control points.
                    for (int i = 0; i < uvCrvs.Points.Count; i++) {
                        uvCrvs.Points[i] = new ControlPoint(uvPts[i], crvWgts[i]);
                    }

                    // Recreate knots.
                    for (int i = 0; i < uvCrvs.Knots.Count; i++) {
                        uvCrvs.Knots[i] = crvKnts[i];
                    }

                    nrsCrvs.Add(uvCrvs);

                }

                // Create lists of available loft types.
                List<Rhino.Geometry.LoftType> tps = new List<Rhino.Geometry.LoftType>();
                tps.Add(Rhino.Geometry.LoftType.Straight);
                tps.Add(Rhino.Geometry.LoftType.Normal);
                tps.Add(Rhino.Geometry.LoftType.Tight);
                tps.Add(Rhino.Geometry.LoftType.Uniform);

                // Non straight interpolation lofts all curves at once, so the tween path is shaped
                // by every curve, not just the neighbouring pair.
                if (intp > 0) {

                    // Loft to create contours to tween along and edit.
                    Rhino.Geometry.Brep[] brps = Brep.CreateFromLoft(nrsCrvs, Point3d.Unset, Point3d.Unset, tps[intp], false);

                    Surface cntrSrf = brps[0].Surfaces[0];

                    // Set srf domain from 0 to 1 so that any similarly domained srfs will have the same intervals for u & v values (ya... domain is domain, but u & v values are distinct on different sized srfs).
                    Interval tweenDmn = new Interval(0, 1);

                    cntrSrf.SetDomain(0, tweenDmn);
                    cntrSrf.SetDomain(1, tweenDmn);

                    // Find input curve positions along cnrt srf as unevenly spaced factors.
                    List<double> crvPos = new List<double>();

                    for (int i = 0; i < nrsCrvs.Count; i++) {

                        // The first and last curves sit at the loft's start and end; inner curves
                        // are located by sampling, since loft parameters are not spaced evenly.
                        if (i == 0) {
                            crvPos.Add(0.0);
                        }
                        else if (i == nrsCrvs.Count - 1) {
                            crvPos.Add(1.0);
                        }
                        else {
                            // Create list of uv parameters.
                            List<double> uvPrms = new List<double>();

                            // Need to sample preciesly to get close enough uv values (since circular contours are not linear this won't precisely match the input curve positions at a lower sampling).
                            int sampCnt = 100;

                            Point3d[] sampPts = new Point3d[sampCnt];

                            double[] sampDistr = nrsCrvs[i].DivideByCount(sampCnt - 1, true, out sampPts);

                            // Get list of auxiliary uv parameter values (these will be mostly accurate).
                            for (int j = 0; j < sampPts.Length; j++) {
                                double srfPtX = 0;
                                double srfPtY = 0;

                                cntrSrf.ClosestPoint(sampPts[j], out srfPtX, out srfPtY);

                                uvPrms.Add(srfPtX);
                            }

                            // Count the occurance of each auxiliary uv parameter to find the most common uv value among all uv auxiliary parameter values.
                            List<double> chckVals = new List<double>();
                            List<int> chckValsCntd = new List<int>();

                            for (int j = 0; j < uvPrms.Count; j++) {
                                bool clear = false;

                                for (int k = 0; k < chckVals.Count; k++) {
                                    if (chckVals[k] == uvPrms[j]) {
                                        chckValsCntd[k] += 1;

                                        clear = true;

                                        break;
                                    }
                                }
                                if (clear == false) {
                                    chckVals.Add(uvPrms[j]);
                                    chckValsCntd.Add(1);
                                }
                            }

                            // Sort list of uv auxiliary parameters by counted instances (larger count = most applicable uv value).
                            double[] chckValsAry = chckVals.ToArray();
                            int[] chckValsCntdAry = chckValsCntd.ToArray();
                            // Sorting the values by their counts puts the most frequent value
                            // last.
                            Array.Sort(chckValsCntdAry, chckValsAry);

                            crvPos.Add(chckValsAry[chckValsAry.Length - 1]);
                        }
                    }

                    // Edit factors to be within surface cnt crv domain  (create uneven factors between 0 and 1).
                    for (int i = 0; i < fctrs.Count; i++) {

                        // Create domain for start and end factors of curves.
                        double strtNrmlz = (double)indcs[i];
                        double endNrmlz = (double)indcs[i] + 1;

                        // Create domain for start and end positions of srf contours.
                        double strtMrmlz = crvPos[indcs[i]];
                        double endMrmlz = crvPos[indcs[i] + 1];

                        // Normalize factors to cnt crv domain.
                        fctrs[i] = strtMrmlz + fctds[i] * (endMrmlz - strtMrmlz) / (endNrmlz - strtNrmlz);

                        // Set uv parameter on surface by converting factors to proper param.
                        double prmU = cntrSrf.Domain(0).ParameterAt(fctrs[i]);

                        // Get iso of contour on surface.
                        Rhino.Geometry.Curve isoCnr = cntrSrf.IsoCurve(1, prmU);
                        Rhino.Geometry.NurbsCurve nrbCrv = isoCnr.ToNurbsCurve();

                        // Output contour.
                        twCrvs.Add(nrbCrv);

                    }
                }
                // Straight interpolation lofts each neighbouring pair separately and reads the
                // tween at the pair's fraction.
                if (intp == 0) {

                    // Create circular contours to tween along.
                    List<Rhino.Geometry.Surface> cirSrfs = new List<Rhino.Geometry.Surface>();

                    for (int i = 0; i < nrsCrvs.Count - 1; i++) {

                        List<Curve> crvList = new List<Curve>();
                        crvList.Add(nrsCrvs[i]);
                        crvList.Add(nrsCrvs[i + 1]);

                        // Loft to create contours to tween along and edit.
                        Rhino.Geometry.Brep[] brps = Brep.CreateFromLoft(crvList, Point3d.Unset, Point3d.Unset, tps[intp], false);

                        Rhino.Geometry.Surface cirSrf = brps[0].Surfaces[0];

                        cirSrfs.Add(cirSrf);
                    }

                    for (int i = 0; i < fctrs.Count; i++) {

                        // Set uv parameter on surface by converting factors to proper param.
                        double prmU = cirSrfs[indcs[i]].Domain(0).ParameterAt(fctds[i]);

                        // Get iso of contour on surface.
                        Rhino.Geometry.Curve isoCir = cirSrfs[indcs[i]].IsoCurve(1, prmU);
                        Rhino.Geometry.NurbsCurve nrbCrv = isoCir.ToNurbsCurve();

                        twCrvs.Add(nrbCrv);

                    }
                }

                // If for some reason the tweens can not trim end - start points then close them (one method to ensure closed curves).
                for (int i = 0; i < fctrs.Count; i++) {
                    if (twCrvs[i].IsClosable((DocumentTolerance() * (loopBrk * 2)))) {
                        twCrvs[i].SetEndPoint(twCrvs[i].PointAtLength(0));
                    }
                }

                List<Rhino.Geometry.NurbsCurve> retCrvs = new List<Rhino.Geometry.NurbsCurve>();

                // Return curve to surface so that it is on the surface.
                for (int i = 0; i < twCrvs.Count; i++) {

                    // Create list to hold control points and weights&uv parameters.
                    List<Point3d> crvPts = new List<Point3d>();
                    List<double> crvWgts = new List<double>();

                    // Create list to hold nurbs curve knots.
                    List<double> crvKnts = new List<double>();

                    // Add control points to list so they can be recreated on surface.
                    for (int j = 0; j < twCrvs[i].Points.Count; j++) {

                        Point3d uvPt = twCrvs[i].Points[j].Location;

                        // Evaluate the uv point on the surface.
                        Point3d crvPt = srf.PointAt(uvPt.X, uvPt.Y);

                        crvPts.Add(crvPt);

                        double weight = twCrvs[i].Points[j].Weight;

                        crvWgts.Add(weight);
                    }

                    // Add knots to list so they can be recreated correctly with each control point.
                    for (int i2 = 0; i2 < twCrvs[i].Knots.Count; i2++) {
                        double knot = twCrvs[i].Knots[i2];
                        crvKnts.Add(knot);
                    }

                    // Create curve degree based on knot vector and point counts.
                    int deg = crvKnts.Count - crvPts.Count + 1;

                    // Create new curve
                    NurbsCurve crvsRtn = NurbsCurve.Create(false, deg, crvPts);

                    // Add weights to control points.
                    for (int j = 0; j < crvsRtn.Points.Count; j++) {
                        crvsRtn.Points[j] = new ControlPoint(crvPts[j], crvWgts[j]);
                    }

                    // Recreate knots.
                    for (int j = 0; j < crvsRtn.Knots.Count; j++) {
                        crvsRtn.Knots[j] = crvKnts[j];
                    }

                    retCrvs.Add(crvsRtn);

                }

                DA.SetDataList(0, retCrvs);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon {
            get {
                return Resources.PfTwnThruCrvsSrfIcon;
            }
        }

        public override GH_Exposure Exposure {
            get {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid {
            get { return new Guid("12f9b845-322b-4e84-b591-a4283886d8ca"); }
        }
    }


}
