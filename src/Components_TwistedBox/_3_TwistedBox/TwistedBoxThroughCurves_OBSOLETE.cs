/*
 * Builds a Grasshopper component that lofts a set of curves into a surface and splits a thickened
 * shell over that surface into a grid of eight-corner twisted boxes. SolveInstance reads the
 * inputs by index and cleans each curve: an optional rebuild or refit, degree-2 pieces refit to
 * degree 4, and closed curves trimmed open. It then lofts the curves and turns each u parameter
 * into an isocurve on the loft, either directly or remapped so whole numbers land near the input
 * curves. Points at the v parameters along each isocurve become anchors, each pushed along the
 * surface normal by the thickness to a lid. Boxes are cut from the anchor-to-lid lines at the w
 * parameters, so the input order registered here must match the indices read back in
 * SolveInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

using System.Drawing;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Component shown under the Braravel tab in the Twisted Box panel; each solve outputs one flat
    /// list of boxes built from the whole curve set.
    /// </summary>
    public class TwistedBoxThroughCurves_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel. If you use non-existing tab or panel names,
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TwistedBoxThroughCurves_OBSOLETE()
            : base("Twisted Box Through Curves", "TBoxThruCrvs",
                "Create a layered array of connected twisted boxes through a set of curves from a thickness and domain dividing parameters.",
                "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Index 0. Read as a list so a single solve sees every curve; their order sets the
            // loft order and so the direction in which u runs.
            pManager.AddCurveParameter("Curves", "C", "Set of curves to create twisted box array through", GH_ParamAccess.list);
            // Index 1. Multiplies the surface normal at each anchor to place its lid, so a
            // negative value builds the boxes on the other side of the loft.
            pManager.AddNumberParameter("Thickness", "T", "Overall thickness of the twisted box array, offset from the curves", GH_ParamAccess.item, 2.0);
            // Index 2. The five defaults give four box rows across the curve set.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters through curves {u} domain ({u}0.0 = Curve at C start, {u}1.0 = Curve at C end), unless Normalized is False" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            // Index 3. The five defaults give four box columns along the curves.
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along curve {v} domains ({v}0.0 = Curve starts, {v}1.0 = Curve ends)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.25, 0.5, 0.75, 1.0 });
            // Index 4. A w value is the fraction of the anchor-to-lid line, so 0.0 sits on the
            // loft and 1.0 at the full thickness; the three defaults give two layers.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness {w} domain ({w}0.0 = Curves, {w}1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });
            // Index 5. Chooses whether u values are fractions of the whole span or curve indices;
            // the two u branches in SolveInstance convert between these scales in opposite
            // directions.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for {u} parameters are ({u}0.0 = Curve at index 0, {u}Index number of last curve = Curve at last index)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and the index of the last curve, in numerical order, and non duplicate", GH_ParamAccess.item, true);
            // Index 6. Chooses which u branch runs: direct surface parameters, or the remap that
            // pins whole numbers to the input curves.
            pManager.AddBooleanParameter("Equalized", "E", "If True, parameters {u} distribution is evaluated along the interpolation path without considering the locations of the input curve set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {v} distribution is weighted by the input curves curvatures", GH_ParamAccess.item, false);
            // Index 8. Used as an index into the loft type list built in SolveInstance; values
            // outside 0 to 3 are replaced by 0 with a warning.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {u} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 1);
            // Index 9. Any value above zero refits every curve with that degree after the optional
            // rebuild.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            // Index 10. Any value above zero rebuilds every curve with this point count and its
            // own degree, before any refit.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output uses the plugin's own twisted box parameter type so that GH_TwistedBox
            // values pass downstream as boxes.
            Parameter_TwistedBox twistedBox = new Parameter_TwistedBox();
            pManager.AddParameter(twistedBox, "Twisted Boxes", "TB", "Resulting twisted box array through curves", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> crvs = new List<Curve>();
            // Input indices below match the registration order; changing one side without the
            // other misreads the data.
            DA.GetDataList(0, crvs);

            // These local values are only fallbacks, since every input registers a default that
            // GetData supplies.
            double tk = 0.0;
            DA.GetData(1, ref tk);
            List<double> prmsU = new List<double>();
            DA.GetDataList(2, prmsU);
            List<double> prmsV = new List<double>();
            DA.GetDataList(3, prmsV);
            List<double> prmsW = new List<double>();
            DA.GetDataList(4, prmsW);
            bool nrmlzd = false;
            DA.GetData(5, ref nrmlzd);
            bool eqlzd = false;
            DA.GetData(6, ref eqlzd);
            bool wtd = false;
            DA.GetData(7, ref wtd);
            int interpType = 0;
            DA.GetData(8, ref interpType);
            int rfit = 0;
            DA.GetData(9, ref rfit);
            int smpl = 0;
            DA.GetData(10, ref smpl);

            //DefaultPrmsU and W Safety
            if (prmsU.Count == 1)
            { prmsU.Insert(0, 0.0); }
            // A lone parameter gets 0.0 put in front of it so the direction still has one
            // interval; for example v = {0.6} becomes {0.0, 0.6} and gives one column from the
            // curve start to 60 percent. The same rule applies to u above and w below.
            if (prmsV.Count == 1)
            { prmsV.Insert(0, 0.0); }
            if (prmsW.Count == 1)
            { prmsW.Insert(0, 0.0); }

            //Too Few Curves Error
            if (crvs.Count < 2)
            {
                // With fewer than two curves the error is raised and nothing is written to the
                // output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Curves requires atleast two curves.");
            }

            //Bad Interpolation Type Warning
            else
            {
                // The interpolation value later indexes a four-item list, so it is forced into 0
                // to 3 before that use.
                if (interpType < 0 || interpType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    interpType = 0;
                }
                //Curve Validation
                int crvCount = 1;
                // Cleaned curves, one per input in input order; these, not crvs, are lofted.
                List<Curve> ctrs = new List<Curve>();
                for (int i = 0; i < crvs.Count; i++)
                {
                    // The rebuild and refit results replace the entries in crvs, and the fit sees
                    // the rebuilt curve when both are on; a null result keeps the curve as it was.
                    if (smpl > 0)
                    { crvs[i] = crvs[i].Rebuild(smpl, crvs[i].Degree, false) ?? crvs[i]; }
                    if (rfit > 0)
                    { crvs[i] = crvs[i].Fit(rfit, DocumentTolerance(), DocumentAngleTolerance()) ?? crvs[i]; }

                    Curve validCrv;
                    // A curve made of several segments is taken apart so its degree-2 pieces can
                    // be refit one by one before the pieces are joined again.
                    Curve[] crvSegments = crvs[i].DuplicateSegments();
                    if (crvSegments.Length > 1)
                    {
                        // The start point and domain are saved first, because the join below can
                        // move the seam and reparameterize the curve.
                        Point3d cpStart = crvs[i].PointAtStart;
                        Interval cpDomain = crvs[i].Domain;
                        for (int c = 0; c < crvSegments.Length; c++)
                        {
                            if (crvSegments[c].Degree == 2)
                            {
                                // Degree-2 segments are refit with degree 4 at document
                                // tolerances; segments of other degrees stay as they are.
                                crvSegments[c] = crvSegments[c].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }
                        // Only the first joined curve is kept, so segments that fail to join into
                        // one piece are dropped.
                        Curve[] joinedCrv = Curve.JoinCurves(crvSegments);
                        double cp;
                        // The seam is moved to the point nearest the old start so the curve begins
                        // where the input did.
                        joinedCrv[0].ClosestPoint(cpStart, out cp);
                        joinedCrv[0].ChangeClosedCurveSeam(cp);
                        // The old domain is put back so parameter values keep the meaning they had
                        // on the input curve.
                        joinedCrv[0].Domain = cpDomain;
                        validCrv = joinedCrv[0];
                    }
                    else
                    {
                        if (crvs[i].Degree == 2)
                        {
                            // A single-segment degree-2 curve gets the same degree-4 refit as the
                            // segments above.
                            validCrv = crvs[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            validCrv = crvs[i];
                        }
                    }

                    //Chops the ends of closed valid curves off by incriments the size of DocumentTolerance incase atEnds are Coincident and will create a ruledSurface to close it properly.
                    while (validCrv.IsClosed)
                    {
                        // Each pass trims DocumentTolerance times crvCount of length from both
                        // ends. With a tolerance of 0.01 and crvCount 1, the first pass trims 0.01
                        // from each end; crvCount then becomes 2, so a second pass would trim
                        // 0.02. crvCount is declared outside the curve loop, so each curve starts
                        // from the count the earlier curves reached, and the loop stops once the
                        // curve is open or the count hits 1000.
                        Point3d splitCtrStart = validCrv.PointAtLength(DocumentTolerance() * crvCount);
                        Point3d splitCtrEnd = validCrv.PointAtLength(validCrv.GetLength() - (DocumentTolerance() * crvCount));
                        double ctrStart;
                        validCrv.ClosestPoint(splitCtrStart, out ctrStart);
                        double ctrEnd;
                        validCrv.ClosestPoint(splitCtrEnd, out ctrEnd);
                        Interval splitPrms = new Interval(ctrStart, ctrEnd);
                        // The two closest-point parameters can come back in either order, so the
                        // interval is flipped to increasing before it is used for Trim.
                        splitPrms.MakeIncreasing();
                        validCrv = validCrv.Trim(splitPrms);
                        crvCount++;
                        if (crvCount == 1000)
                        {
                            break;
                        }
                    }
                    // A curve that was still closed when the count limit broke the loop is added
                    // as it is.
                    ctrs.Add(validCrv);
                }

                //Makes list of Curves to be used as isocurves for vCrv Domain.
                List<Curve> domains = new List<Curve>();

                // The list order matches the input codes: 0 Straight, 1 Normal, 2 Tight, 3
                // Uniform.
                List<LoftType> lofts = new List<LoftType>();
                lofts.Add(LoftType.Straight);
                lofts.Add(LoftType.Normal);
                lofts.Add(LoftType.Tight);
                lofts.Add(LoftType.Uniform);

                //Interpolation Lofter
                Brep[] takeLoft = Brep.CreateFromLoft(ctrs, Point3d.Unset, Point3d.Unset, lofts[interpType], false);
                // Only the surface of the first face of the first loft result is used. The code
                // treats its first parameter as running across the curve set and its second as
                // running along each curve, which is why IsoCurve(1, u) below gives a curve at a
                // fixed position between the inputs.
                Surface srf = takeLoft[0].Surfaces[0];

                //Srf U and V Domain Manipulator
                Interval srfDomain = new Interval(0.0, 1.0);
                // Both directions are reset to 0 to 1 so u values and closest-point parameters are
                // plain fractions of the surface.
                srf.SetDomain(0, srfDomain);
                srf.SetDomain(1, srfDomain);

                //Standard UDomain Ordering
                if (eqlzd)
                {
                    // In equalized mode u is used directly as a surface parameter, so index-scale
                    // values are first divided down to fractions.
                    if (!nrmlzd)
                    {
                        double old_lowerBnd = 0.0;
                        double old_upperBnd = (crvs.Count - 1);
                        double new_lowerBnd = 0.0;
                        double new_upperBnd = 1.0;
                        for (int i = 0; i < prmsU.Count; i++)
                        {
                            // This maps 0 to curve count minus 1 onto 0 to 1; with five curves, u
                            // = 3 becomes 3 × 1 / 4 = 0.75.
                            prmsU[i] = new_lowerBnd + ((prmsU[i] - old_lowerBnd) * (new_upperBnd - new_lowerBnd) / (old_upperBnd - old_lowerBnd));
                        }

                    }
                    for (int i = 0; i < prmsU.Count; i++)
                    {
                        // The isocurve at fixed u gets a 0 to 1 domain so the v lookups later work
                        // on fractions.
                        Curve dm = srf.IsoCurve(1, prmsU[i]);
                        dm.Domain = srfDomain;
                        domains.Add(dm);
                    }
                }

                //Semi-Normalized UDomain Ordering
                if (eqlzd == false)
                {
                    //Start and count data for normalized domains
                    if (nrmlzd)
                    {
                        // In non-equalized mode the remap works on the curve-index scale, so
                        // normalized fractions are scaled up to it first.
                        double old_lowerBnd = 0.0;
                        double old_upperBnd = 1.0;
                        double new_lowerBnd = 0.0;
                        double new_upperBnd = (crvs.Count - 1);
                        for (int i = 0; i < prmsU.Count; i++)
                        {
                            // With five curves, u = 0.25 becomes 0.25 × 4 = 1.0, the index of the
                            // second curve.
                            prmsU[i] = new_lowerBnd + ((prmsU[i] - old_lowerBnd) * (new_upperBnd - new_lowerBnd) / (old_upperBnd - old_lowerBnd));
                        }
                    }

                    // Each u gets the index of the curve just below it, which chooses the pair of
                    // input curves its remap uses.
                    List<int> floors = new List<int>();
                    List<double> tweeners = new List<double>();
                    for (int i = 0; i < prmsU.Count; i++)
                    {
                        //Initialize
                        int floor = 0;
                        double tween = 0.0;

                        //Set floor to 0, and tween to 0.0 if prmsU equals or is less than 0
                        if (prmsU[i] <= 0.0)
                        {
                            // Values at or below zero take the first curve pair.
                            floor = 0;
                            tween = 0.0;
                        }

                        else if (prmsU[i] >= crvs.Count - 1)
                        {
                            // Values at or past the last index take the last pair, count minus 2,
                            // so floor + 1 below stays a valid index.
                            floor = crvs.Count - 2;
                            tween = 1.0;
                        }

                        else
                        {
                            // Values inside the range take their whole part; u = 2.6 gives floor 2
                            // and tween 0.6.
                            floor = (int)(Math.Floor(prmsU[i]));
                            tween = (prmsU[i] % 1.0);
                        }
                        floors.Add(floor);
                        tweeners.Add(tween);
                    }

                    //Section that finds norm domain u from _floorOfU
                    List<double> ctrPLus = new List<double>();
                    // ctrPLus holds, for each input curve, the surface u where that curve lies;
                    // the first and last are fixed at 0.0 and 1.0.
                    for (int i = 0; i < ctrs.Count; i++)
                    {
                        if (i == 0)
                        {
                            ctrPLus.Add(0.0);
                        }
                        else if (i == ctrs.Count - 1)
                        {
                            ctrPLus.Add(1.0);
                        }
                        else
                        {
                            List<double> rpts = new List<double>();
                            // Interior curves are sampled at 100 points, since DivideByCount(99,
                            // true) includes both ends.
                            int fence = 100;
                            Point3d[] ptsOnCrv = new Point3d[fence];
                            ctrs[i].DivideByCount(fence - 1, true, out ptsOnCrv);
                            for (int j = 0; j < ptsOnCrv.Length; j++)
                            {
                                double heres = 0.0;
                                double heret = 0.0;
                                // Only the first surface parameter is kept, since it is the
                                // position across the curve set.
                                srf.ClosestPoint(ptsOnCrv[j], out heres, out heret);
                                rpts.Add(heres);
                            }
                            List<double> unq = new List<double> { };
                            List<int> cnt = new List<int> { };

                            // Exact equal u values are counted, building a list of distinct values
                            // with how often each one occurs.
                            for (int k = 0; k < rpts.Count; k++)
                            {
                                bool isin = false;
                                for (int p = 0; p < unq.Count; p++)
                                {
                                    if (unq[p] == rpts[k])
                                    {
                                        cnt[p] += 1;
                                        isin = true;
                                        break;

                                    }
                                }
                                if (!isin)
                                {
                                    unq.Add(rpts[k]);
                                    cnt.Add(1);
                                }
                            }
                            double[] unqArr = unq.ToArray();
                            int[] cntArr = cnt.ToArray();
                            // Sorting the counts in ascending order carries the values along, so
                            // the last value is the most frequent u, the one most sample points
                            // agree on; the order among tied counts is not fixed by Array.Sort.
                            Array.Sort(cntArr, unqArr);
                            ctrPLus.Add(unqArr[unqArr.Length - 1]);
                        }
                    }
                    for (int i = 0; i < prmsU.Count; i++)
                    {
                        // Each u is mapped linearly from its interval [floor, floor + 1] onto the
                        // surface span between the two curves' ctrPLus values. With ctrPLus = {0,
                        // 0.4, 0.7, 1} and u = 1.5, floor is 1, so the result is 0.4 + 0.5 × 0.3 =
                        // 0.55.
                        double old_lowerBnd = floors[i];
                        double old_upperBnd = floors[i] + 1;
                        double new_lowerBnd = ctrPLus[floors[i]];
                        double new_upperBnd = ctrPLus[floors[i] + 1];
                        prmsU[i] = new_lowerBnd + ((prmsU[i] - old_lowerBnd) * (new_upperBnd - new_lowerBnd) / (old_upperBnd - old_lowerBnd));

                        // With the domain set to 0 to 1, ParameterAt gives back the same value, so
                        // the remapped u is used as is.
                        double uPrm = srf.Domain(0).ParameterAt(prmsU[i]);
                        Curve vCrv = srf.IsoCurve(1, uPrm);
                        domains.Add(vCrv);
                    }
                }

                //Snap ends
                for (int i = 0; i < prmsU.Count; i++)
                {
                    // The closable tolerance grows with the crvCount left over from the trimming
                    // loop, so the ends of isocurves from trimmed closed inputs are joined back
                    // together.
                    if (domains[i].IsClosable(DocumentTolerance() * (crvCount * 2)))
                    {
                        // PointAtLength(0.0) is the start point, so the end is moved onto the
                        // start.
                        domains[i].SetEndPoint(domains[i].PointAtLength(0.0));
                    }
                }

                //rC Point based rail setup
                List<Polyline> anchorsTall = new List<Polyline>();
                List<Polyline> lidsTall = new List<Polyline>();

                //Ctr Centre TWIST based surface domain ruling, and curve closest point
                for (int i = 0; i < prmsU.Count; i++)
                {
                    // Each u row builds one polyline of anchors on the loft and a matching
                    // polyline of lids, with one vertex for each v value.
                    Polyline anchors = new Polyline();
                    Polyline lids = new Polyline();

                    // The 0 to 1 domain is set again here because the remapped branch's isocurves
                    // did not get it, and the snap above may have changed it.
                    domains[i].Domain = srfDomain;
                    for (int j = 0; j < prmsV.Count; j++)
                    {
                        // Weighted mode reads v as a curve parameter, so the points follow the
                        // curve's parameter spacing; otherwise v is a fraction of arc length, with
                        // 0.5 at the length midpoint.
                        Point3d anchor = new Point3d(); //anchor point stem
                        Point3d lid = new Point3d(); //lid point stem

                        //u and v normalized parameters of how you want to sort twisted box geometry
                        if (wtd)
                        { anchor = domains[i].PointAt(prmsV[j]); }
                        else
                        { anchor = domains[i].PointAtNormalizedLength(prmsV[j]); }

                        double u = 0.0;
                        double v = 0.0;

                        //Lid Creation by rhino curve method (uv values are closestu and closestv)
                        srf.ClosestPoint(anchor, out u, out v);

                        // The lid sits at thickness along the surface normal at the anchor's
                        // closest point; the normal is unit length, so the distance from anchor to
                        // lid equals tk.
                        Vector3d normalish = srf.NormalAt(u, v) * tk;
                        lid = anchor + normalish;

                        anchors.Add(anchor);
                        lids.Add(lid);
                    }

                    // After this loop anchorsTall[i] vertex j is the anchor at u row i and v
                    // column j, and lidsTall matches it.
                    anchorsTall.Add(anchors);
                    lidsTall.Add(lids);
                }

                //1ASector
                List<Point3d> ctrPts1A = new List<Point3d>();
                List<Point3d> lidPts1A = new List<Point3d>();
                // Corner 1A is (i, j) for every cell, listed with i in the outer loop, so the cell
                // index is k = i × (V − 1) + j.
                for (int i = 0; i < prmsU.Count - 1; i++)
                {
                    for (int j = 0; j < prmsV.Count - 1; j++)
                    {
                        ctrPts1A.Add(anchorsTall[i].PointAt(j));
                        lidPts1A.Add(lidsTall[i].PointAt(j));
                    }
                }

                //Makes list of points on the twisted box between the 1A anchor points and lid points
                List<Point3d> box1As = new List<Point3d>();
                // Boxes 1A to 4A use the lower w value of each layer. The list is ordered by layer
                // first, so each entry's index is w × cell count + k, the same ordering every box
                // list below keeps.
                for (int i = 0; i < prmsW.Count - 1; i++)
                {
                    for (int j = 0; j < ctrPts1A.Count; j++)
                    {
                        Vector3d interpol1 = (lidPts1A[j] - ctrPts1A[j]) * prmsW[i];
                        Point3d evalAt = ctrPts1A[j] + interpol1;
                        box1As.Add(evalAt);
                    }
                }

                //2ASector
                List<Point3d> ctrPts2A = new List<Point3d>();
                List<Point3d> lidPts2A = new List<Point3d>();
                // Corner 2A is (i, j + 1), one step along v.
                for (int i = 0; i < prmsU.Count - 1; i++)
                {
                    for (int j = 1; j < prmsV.Count; j++)
                    {
                        ctrPts2A.Add(anchorsTall[i].PointAt(j));
                        lidPts2A.Add(lidsTall[i].PointAt(j));
                    }
                }

                //Makes list of points on the twisted box between the 2A anchor points and lid points
                List<Point3d> box2As = new List<Point3d>();
                for (int i = 0; i < prmsW.Count - 1; i++)
                {
                    for (int j = 0; j < ctrPts2A.Count; j++)
                    {
                        Vector3d interpol2 = (lidPts2A[j] - ctrPts2A[j]) * prmsW[i];
                        Point3d evalAt = ctrPts2A[j] + interpol2;
                        box2As.Add(evalAt);
                    }
                }

                //3APoints
                List<Point3d> ctrPts3A = new List<Point3d>();
                List<Point3d> lidPts3A = new List<Point3d>();
                // Corner 3A is (i + 1, j + 1), the corner opposite 1A.
                for (int i = 1; i < prmsU.Count; i++)
                {
                    for (int j = 1; j < prmsV.Count; j++)
                    {
                        ctrPts3A.Add(anchorsTall[i].PointAt(j));
                        lidPts3A.Add(lidsTall[i].PointAt(j));
                    }
                }

                //Makes list of points on the twisted box between the 3A anchor points and lid points
                List<Point3d> box3As = new List<Point3d>();
                for (int i = 0; i < prmsW.Count - 1; i++)
                {
                    for (int j = 0; j < ctrPts3A.Count; j++)
                    {
                        Vector3d interpol3 = (lidPts3A[j] - ctrPts3A[j]) * prmsW[i];
                        Point3d evalAt = ctrPts3A[j] + interpol3;
                        box3As.Add(evalAt);
                    }
                }

                //4APoints
                List<Point3d> ctrPts4A = new List<Point3d>();
                List<Point3d> lidPts4A = new List<Point3d>();
                // Corner 4A is (i + 1, j), one step along u.
                for (int i = 1; i < prmsU.Count; i++)
                {
                    for (int j = 0; j < prmsV.Count - 1; j++)
                    {
                        ctrPts4A.Add(anchorsTall[i].PointAt(j));
                        lidPts4A.Add(lidsTall[i].PointAt(j));
                    }
                }

                //Makes list of points on the twisted box between the 4A anchor points and lid points
                List<Point3d> box4As = new List<Point3d>();
                for (int i = 0; i < prmsW.Count - 1; i++)
                {
                    for (int j = 0; j < ctrPts4A.Count; j++)
                    {
                        Vector3d interpol4 = (lidPts4A[j] - ctrPts4A[j]) * prmsW[i];
                        Point3d evalAt = ctrPts4A[j] + interpol4;
                        box4As.Add(evalAt);
                    }
                }

                //5APoints
                List<Point3d> ctrPts5A = new List<Point3d>();
                List<Point3d> lidPts5A = new List<Point3d>();
                // 5A uses the same corner as 1A, paired with the upper w value below.
                for (int i = 0; i < prmsU.Count - 1; i++)
                {
                    for (int j = 0; j < prmsV.Count - 1; j++)
                    {
                        ctrPts5A.Add(anchorsTall[i].PointAt(j));
                        lidPts5A.Add(lidsTall[i].PointAt(j));
                    }
                }

                //Makes list of points on the twisted box between the 5A anchor points and lid points
                List<Point3d> box5As = new List<Point3d>();
                // Starting w at index 1 makes entry n the upper face of the same layer whose lower
                // face is entry n in the 1A to 4A lists.
                for (int i = 1; i < prmsW.Count; i++)
                {
                    for (int j = 0; j < ctrPts5A.Count; j++)
                    {
                        Vector3d interpol5 = (lidPts5A[j] - ctrPts5A[j]) * prmsW[i];
                        Point3d evalAt = ctrPts5A[j] + interpol5;
                        box5As.Add(evalAt);
                    }
                }

                //6APoints
                List<Point3d> ctrPts6A = new List<Point3d>();
                List<Point3d> lidPts6A = new List<Point3d>();
                // 6A matches corner 2A at the upper w.
                for (int i = 0; i < prmsU.Count - 1; i++)
                {
                    for (int j = 1; j < prmsV.Count; j++)
                    {
                        ctrPts6A.Add(anchorsTall[i].PointAt(j));
                        lidPts6A.Add(lidsTall[i].PointAt(j));
                    }
                }

                //Makes list of points on the twisted box between the 6A anchor points and lid points
                List<Point3d> box6As = new List<Point3d>();
                for (int i = 1; i < prmsW.Count; i++)
                {
                    for (int j = 0; j < ctrPts6A.Count; j++)
                    {
                        Vector3d interpol6 = (lidPts6A[j] - ctrPts6A[j]) * prmsW[i];
                        Point3d evalAt = ctrPts6A[j] + interpol6;
                        box6As.Add(evalAt);
                    }
                }

                //7APoints
                List<Point3d> ctrPts7A = new List<Point3d>();
                List<Point3d> lidPts7A = new List<Point3d>();
                // 7A matches corner 3A at the upper w.
                for (int i = 1; i < prmsU.Count; i++)
                {
                    for (int j = 1; j < prmsV.Count; j++)
                    {
                        ctrPts7A.Add(anchorsTall[i].PointAt(j));
                        lidPts7A.Add(lidsTall[i].PointAt(j));
                    }
                }

                //Makes list of points on the twisted box between the 7A anchor points and lid points
                List<Point3d> box7As = new List<Point3d>();
                for (int i = 1; i < prmsW.Count; i++)
                {
                    for (int j = 0; j < ctrPts7A.Count; j++)
                    {
                        Vector3d interpol7 = (lidPts7A[j] - ctrPts7A[j]) * prmsW[i];
                        Point3d evalAt = ctrPts7A[j] + interpol7;
                        box7As.Add(evalAt);
                    }
                }

                //8APoints
                List<Point3d> ctrPts8A = new List<Point3d>();
                List<Point3d> lidPts8A = new List<Point3d>();
                // 8A matches corner 4A at the upper w.
                for (int i = 1; i < prmsU.Count; i++)
                {
                    for (int j = 0; j < prmsV.Count - 1; j++)
                    {
                        ctrPts8A.Add(anchorsTall[i].PointAt(j));
                        lidPts8A.Add(lidsTall[i].PointAt(j));
                    }
                }

                //Makes list of points on the twisted box between the 8A anchor points and lid points
                List<Point3d> box8As = new List<Point3d>();
                for (int i = 1; i < prmsW.Count; i++)
                {
                    for (int j = 0; j < ctrPts8A.Count; j++)
                    {
                        Vector3d interpol8 = (lidPts8A[j] - ctrPts8A[j]) * prmsW[i];
                        Point3d evalAt = ctrPts8A[j] + interpol8;
                        box8As.Add(evalAt);
                    }
                }

                //Finds the amount of directions branched from Anchors, Lids, and Rail Layed Curves.
                double totalCounter = (prmsU.Count - 1) * (prmsV.Count - 1) * (prmsW.Count - 1);

                //List for storing GH_TwistedBox(s) with paths
                List<GH_TwistedBox> comboListTB = new List<GH_TwistedBox>();

                // One box per cell per layer; with the default counts 5, 5 and 3 this gives 4 × 4
                // × 2 = 32 boxes, and every corner list has exactly this many entries.
                for (int i = 0; i < totalCounter; i++)
                {

                    //Incrimental Boxmaker
                    List<Point3d> incBox = new List<Point3d>();
                    // The corners run around the lower face in the order (i, j), (i+1, j), (i+1,
                    // j+1), (i, j+1), then around the upper face in the same order; GH_TwistedBox
                    // receives them in this order.
                    incBox.Add(box1As[i]);
                    incBox.Add(box4As[i]);
                    incBox.Add(box3As[i]);
                    incBox.Add(box2As[i]);
                    incBox.Add(box5As[i]);
                    incBox.Add(box8As[i]);
                    incBox.Add(box7As[i]);
                    incBox.Add(box6As[i]);

                    //Calls incremental polymesh to add to LISTED twisted boxes
                    GH_TwistedBox point8TwistedBox = new GH_TwistedBox(incBox);
                    comboListTB.Add(point8TwistedBox);
                }

                // Every box goes to the single output as one flat list.
                DA.SetDataList(0, comboListTB);
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Icon image taken from the plugin's embedded resources.
                return Properties.Resources.PfTBoxThruCrvsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component off the toolbar panel, while existing
                // definitions that use it still load.
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Files look the component up by this Guid, so changing it breaks definitions that
            // already contain it.
            get { return new Guid("f2df6866-684b-48d8-a1fc-d76f2448fbfc"); }
        }
    }
}
