/*
 * Builds a layered grid of twisted boxes between each pair of consecutive curves, as a Grasshopper
 * component. SolveInstance reads the curves and the u, v and w division lists. It can rebuild or
 * refit each curve, trims closed curves open, and lofts them all into one surface whose domain is
 * set to the unit square. Each inner curve's position across the loft is then recovered, so every
 * consecutive pair of curves gets its own share of the u values. Within each pair, iso curves are
 * divided by v, offset along the surface normal by the thickness and blended by w. The eight
 * corners of every grid cell become one twisted box on the single list output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using SquishyXMorphs;
using Braravel.Properties;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Exposure is hidden, so Grasshopper leaves it off the component toolbar, and the fixed
    /// ComponentGuid lets saved definitions still find it.
    /// </summary>
    public class TwistedBoxConsecutiveCurves_OBSOLETE:GH_Component
    {
        /// <summary>
        /// Passes name, nickname, description, the Braravel category and the Twisted Box
        /// subcategory to GH_Component.
        /// </summary>
        public TwistedBoxConsecutiveCurves_OBSOLETE()
        : base("Twisted Box Consecutive Curves", "TBoxConCrvs",
            "Create a layered array of connected twisted boxes consecutively between curves from a thickness and domain dividing parameters.",
            "Braravel", "Twisted Box")
        { }

        /// <summary>
        /// Registers nine inputs whose order fixes the indices 0 to 8 read in SolveInstance. Every
        /// input except the curves has a default.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves to create twisted box array between", GH_ParamAccess.list);

            // Multiplies the surface normal, so a negative value offsets the boxes to the other
            // side of the loft.
            pManager.AddNumberParameter("Thickness", "T", "Overall thickness of the twisted box array, offset from the curves", GH_ParamAccess.item, 2);

            // Each u value is later remapped into the span between two consecutive curves, so 0
            // and 1 land on those two curves rather than on the first and last curve of the whole
            // set.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters between each curves {u} domain ({u}0.0 = Curve at C, {u}1.0 = Curve at C +1)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list,
                new List<double> { 0, 0.25, 0.5, 0.75, 1 }
                );

            // After each iso curve's domain is set to 0 to 1, these values serve either as curve
            // parameters or as normalized lengths, depending on Weighted.
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along curve {v} domains ({v}0.0 = Curve starts, {v}1.0 = Curve ends)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list,
                new List<double> { 0, 0.25, 0.5, 0.75, 1 }
                );

            // Blends linearly from a point on the loft to its offset point, so with thickness 2 a
            // w of 0.5 gives a point 1 unit along the normal.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters along thickness {w} domain ({w}0.0 = Curves, {w}1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list,
                new List<double> { 0, 0.5, 1 }
                );

            // True samples iso curves by parameter, so the spacing follows their parameterization.
            // False samples by arc length, which gives even spacing.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {v} distribution is weighted by the input curves curvatures", GH_ParamAccess.item, false);

            // Indexes the LoftType list built in SolveInstance, in the same order. Values outside
            // 0 to 3 fall back to 0.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {u} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 1);

            // Passed as the degree to Curve.Fit, after any point sample rebuild.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.", GH_ParamAccess.item, 0);

            // Passed as the control point count to Curve.Rebuild, keeping each curve's degree.
            // This rebuild runs before any refit.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // One list output of the plug-in's twisted box parameter type, filled with the boxes
            // from every curve pair.
            Parameter_TwistedBox ParamTB = new Parameter_TwistedBox();
            pManager.AddParameter(ParamTB, "Twisted Boxes", "TB", "Resulting twisted box array consecutively between curves", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs everything in one pass: read inputs, pad single-value lists, clean the curves, loft
        /// them, place each curve on the loft, then build boxes pair by pair and output them
        /// together.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Fetch data
            List<Curve> iC = new List<Curve>();
            DA.GetDataList(0, iC);

            double iT = 0;
            DA.GetData(1, ref iT);

            List<double> iU = new List<double>();
            DA.GetDataList(2, iU);

            List<double> iV = new List<double>();
            DA.GetDataList(3, iV);

            List<double> iW = new List<double>();
            DA.GetDataList(4, iW);

            bool iWeight = new bool();
            DA.GetData(5, ref iWeight);

            int iInter = new int();
            DA.GetData(6, ref iInter);

            int iRefit = new int();
            DA.GetData(7, ref iRefit);

            int iPointSample = new int();
            DA.GetData(8, ref iPointSample);

            // Collects boxes across all curve pairs. It is set as output only after the last pair.
            List<GH_TwistedBox> outTBs = new List<GH_TwistedBox>();

            // A single division value gives no interval to divide, so 0 is put in front of it. For
            // example u = {0.5} becomes {0, 0.5}, which makes one layer from 0 to 0.5. Only lists
            // with exactly one entry are padded.
            if (iU.Count == 1)
            {
                iU.Insert(0, 0);
            }
            if (iV.Count == 1)
            {
                iV.Insert(0, 0);
            }
            if (iW.Count == 1)
            {
                iW.Insert(0, 0);
            }

            //Check data
            if (iC.Count == 1)
            {
                // With exactly one curve there is no pair to span, so the warning is raised and no
                // output is set.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Twisted Box Consecutive Curves requires atleast two curves.");
            }
            else
            {
                // Clamping to Straight keeps the index into loftTypeOptions in range.
                if (iInter < 0 || iInter > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    iInter = 0;
                }

                //Max curve cleaning tries
                int maxCleanTry = 1;

                //Clean Curves
                List<Curve> cleanedInCurves = new List<Curve>();
                // maxCleanTry is not reset for each curve. Each curve's trimming starts from the
                // count the previous curve reached, and the final value also scales the closable
                // tolerance used on the iso curves later.
                for (int i = 0; i < iC.Count; i++)
                {
                    if (iPointSample > 0)
                    {
                        // Rebuild and Fit return null when they fail, and the null-coalescing
                        // keeps the curve as it was in that case.
                        iC[i] = iC[i].Rebuild(iPointSample, iC[i].Degree, false) ?? iC[i];
                    }

                    if (iRefit > 0)
                    {
                        iC[i] = iC[i].Fit(iRefit, DocumentTolerance(), DocumentAngleTolerance()) ?? iC[i];
                    }

                    Curve fitOut;
                    // Splits a polycurve into its segments. A plain curve yields one segment and
                    // takes the else branch.
                    Curve[] fitSegs = iC[i].DuplicateSegments();
                    if (fitSegs.Length > 1)
                    {
                        // The start point and domain are stored first so that, after joining, the
                        // seam and the parameter range can be put back to match the input curve.
                        Point3d cuS = iC[i].PointAtStart;
                        Interval cuD = iC[i].Domain;

                        for (int s = 0; s < fitSegs.Length; s++)
                        {
                            // Degree-2 segments are refit as degree 4. Other segments are joined
                            // unchanged.
                            if (fitSegs[s].Degree == 2)
                            {
                                fitSegs[s] = fitSegs[s].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        // Only the first joined curve is kept, so any segments that do not join
                        // into it are dropped.
                        Curve[] joinedCurve = Curve.JoinCurves(fitSegs);
                        double jt;
                        joinedCurve[0].ClosestPoint(cuS, out jt);
                        // Moves the seam of a closed result to the point nearest the original
                        // start, so the curve begins where the input did.
                        joinedCurve[0].ChangeClosedCurveSeam(jt);
                        // Restoring the input domain keeps the curve's parameters on the same
                        // range as the input curve.
                        joinedCurve[0].Domain = cuD;

                        fitOut = joinedCurve[0];
                    }
                    else
                    {
                        // Same degree rule as for segments: degree 2 is refit to degree 4, any
                        // other degree passes through.
                        if (iC[i].Degree == 2)
                        {
                            fitOut = iC[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            fitOut = iC[i];
                        }
                    }
                    // Opens a closed curve by trimming a short piece around its seam. The kept
                    // interval runs from the point at length tol*k after the start to the point at
                    // length tol*k before the end, where k is maxCleanTry. With tolerance 0.01 and
                    // k = 1, 0.01 units are cut from each side of the seam. If the result is still
                    // closed, k grows and a longer piece is cut.
                    while (fitOut.IsClosed)
                    {
                        Point3d x1 = fitOut.PointAtLength(DocumentTolerance() * maxCleanTry);
                        Point3d x2 = fitOut.PointAtLength(fitOut.GetLength() - DocumentTolerance() * maxCleanTry);

                        double xp1;
                        fitOut.ClosestPoint(x1, out xp1);
                        double xp2;
                        fitOut.ClosestPoint(x2, out xp2);

                        Interval xin = new Interval(xp1, xp2);
                        // The parameters come from closest-point searches, so the interval is made
                        // increasing in case xp1 came out larger than xp2.
                        xin.MakeIncreasing();

                        fitOut = fitOut.Trim(xin);

                        maxCleanTry++;
                        // Stops once the counter reaches 1000, so a curve that stays closed cannot
                        // loop forever. It is then passed on closed.
                        if (maxCleanTry == 1000)
                        {
                            break;
                        }
                    }

                    cleanedInCurves.Add(fitOut);
                }

                // The order matches the Interpolation Type input: 0 Straight, 1 Normal, 2 Tight, 3
                // Uniform.
                List<LoftType> loftTypeOptions = new List<LoftType>();
                loftTypeOptions.Add(LoftType.Straight);
                loftTypeOptions.Add(LoftType.Normal);
                loftTypeOptions.Add(LoftType.Tight);
                loftTypeOptions.Add(LoftType.Uniform);

                // Lofts all cleaned curves at once, with no start or end point and not closed.
                // Only the first face of the first brep is used.
                Brep[] lofts = Brep.CreateFromLoft(cleanedInCurves, Point3d.Unset, Point3d.Unset, loftTypeOptions[iInter], false);
                Surface loft = lofts[0].Surfaces[0];
                // Both directions are set to 0 to 1, so the u values map straight onto surface
                // parameters, and ParameterAt below returns its argument unchanged.
                Interval unidom = new Interval(0, 1);
                loft.SetDomain(0, unidom);
                loft.SetDomain(1, unidom);

                List<double> loftParams = new List<double>();
                // Finds where each curve sits along the loft's first direction. The first and last
                // curves are fixed at 0 and 1. Each inner curve is sampled at 100 points, and the
                // first closest-point parameter that occurs most often among those samples is
                // taken.
                for (int i = 0; i < cleanedInCurves.Count; i++)
                {
                    if (i == 0)
                    {
                        loftParams.Add(0);
                    }
                    else if (i == cleanedInCurves.Count - 1)
                    {
                        loftParams.Add(1);
                    }
                    else
                    {
                        List<double> clPar = new List<double>();

                        int pts = 100;
                        Point3d[] clPts = new Point3d[pts];
                        // With 99 segments and ends included, DivideByCount fills clPts with 100
                        // points. The parameters it returns are not used.
                        double[] clCrvPts = cleanedInCurves[i].DivideByCount(pts - 1, true, out clPts);

                        for (int p = 0; p < clPts.Length; p++)
                        {
                            double clS; double clT;
                            loft.ClosestPoint(clPts[p], out clS, out clT);

                            clPar.Add(clS);
                        }

                        List<double> par = new List<double>();
                        List<int> parDupCount = new List<int>();
                        // Counts exact repeats of each parameter value. Values that differ by any
                        // amount count as distinct.
                        for (int p = 0; p < clPar.Count; p++)
                        {
                            bool dup = false;

                            for (int d = 0; d < par.Count; d++)
                            {
                                if (par[d] == clPar[p])
                                {
                                    parDupCount[d]++;
                                    dup = true;
                                    break;
                                }
                            }

                            if (!dup)
                            {
                                par.Add(clPar[p]);
                                parDupCount.Add(1);
                            }
                        }

                        double[] parArray = par.ToArray();
                        int[] parDups = parDupCount.ToArray();

                        // Sorts the values by their counts in ascending order, so the last entry
                        // is a value with the highest count. For example, 0.4 seen 97 times and
                        // 0.41 seen 3 times gives 0.4.
                        Array.Sort(parDups, parArray);

                        loftParams.Add(parArray[parArray.Length - 1]);
                    }
                }

                //Interpolate
                for (int cv = 0; cv < cleanedInCurves.Count - 1; cv++)
                {
                    //Corrected U
                    List<Curve> UIso = new List<Curve>();
                    // Each consecutive pair of curves, cv and cv + 1, is handled on its own. Here
                    // each u is mapped linearly from 0..1 onto the span between the two curves'
                    // loft parameters. With loft parameters 0, 0.4, 1 and cv = 1, u = 0.5 gives
                    // 0.4 + 0.5 * 0.6 = 0.7.
                    for (int u = 0; u < iU.Count; u++)
                    {
                        //Closest
                        double uclosestLo; uclosestLo = 0;
                        // The source range is 0 to 1, so the formula reduces to lo + u * (hi -
                        // lo).
                        double uclosestHi; uclosestHi = 1;

                        //Current
                        double uclosestLoC = loftParams[cv];
                        double uclosestHiC = loftParams[cv + 1];

                        //Normalized and Corrected
                        double NuValue = iU[u];
                        NuValue = uclosestLoC + (iU[u] - uclosestLo) * (uclosestHiC - uclosestLoC) / (uclosestHi - uclosestLo);

                        double UisoP = loft.Domain(0).ParameterAt(NuValue);

                        // Takes the iso curve at a constant first parameter, which runs in the
                        // loft's second direction, along the input curves.
                        Curve UisoCrv = loft.IsoCurve(1, UisoP);
                        UIso.Add(UisoCrv);
                    }

                    for (int ua = 0; ua < UIso.Count; ua++)
                    {
                        // An iso curve whose ends lie within twice the tolerance times maxCleanTry
                        // is snapped shut by moving its end onto its start, so on a closed loop
                        // the v values 0 and 1 give the same point.
                        if (UIso[ua].IsClosable(DocumentTolerance() * maxCleanTry * 2))
                        {
                            UIso[ua].SetEndPoint(UIso[ua].PointAtLength(0));
                        }
                    }

                    //Project and divide
                    List<Polyline> curveSections = new List<Polyline>();
                    List<Polyline> curveSectionsThickness = new List<Polyline>();

                    for (int d = 0; d < UIso.Count; d++)
                    {
                        Polyline cPc = new Polyline();
                        Polyline cPtc = new Polyline();

                        // The unit domain lets v values be used directly as parameters when
                        // Weighted is true.
                        UIso[d].Domain = unidom;

                        for (int divs = 0; divs < iV.Count; divs++)
                        {
                            Point3d pOnSrfV; pOnSrfV = new Point3d();
                            Point3d ptOnSrfV; ptOnSrfV = new Point3d();

                            if (iWeight)
                            {
                                pOnSrfV = UIso[d].PointAt(iV[divs]);
                            }
                            else
                            {
                                // Normalized length spaces the samples evenly by arc length,
                                // whatever the parameterization.
                                pOnSrfV = UIso[d].PointAtNormalizedLength(iV[divs]);
                            }

                            double closSV = 0; double closTV = 0;
                            // The normal is taken at the sample's closest surface point, so each
                            // offset is perpendicular to the loft there, scaled by iT.
                            loft.ClosestPoint(pOnSrfV, out closSV, out closTV);

                            Vector3d vecNV = loft.NormalAt(closSV, closTV) * iT;
                            ptOnSrfV = pOnSrfV + vecNV;

                            // Vertex divs of each polyline belongs to v index divs, so PointAt
                            // with a whole number below returns exactly that vertex.
                            cPc.Add(pOnSrfV);
                            cPtc.Add(ptOnSrfV);
                        }

                        curveSections.Add(cPc);
                        curveSectionsThickness.Add(cPtc);
                    }

                    // Each of the eight blocks from here collects one corner of every cell: lower
                    // or upper section, lower or upper v index, lower or upper w. Every block
                    // walks w layers, then sections, then v steps. Entry con2 * (nU - 1) * (nV -
                    // 1) + section * (nV - 1) + vstep is therefore the same cell in every list.
                    // This first block gives the lower section, lower v and lower w corner.
                    List<Point3d> midPts = new List<Point3d>();
                    for (int csA = 0; csA < UIso.Count - 1; csA++)
                    {
                        for (int pr = 0; pr < iV.Count - 1; pr++)
                        {
                            midPts.Add(curveSections[csA].PointAt(pr));
                        }
                    }
                    List<Point3d> midTPts = new List<Point3d>();
                    for (int tcsA = 0; tcsA < UIso.Count - 1; tcsA++)
                    {
                        for (int tpr = 0; tpr < iV.Count - 1; tpr++)
                        {
                            midTPts.Add(curveSectionsThickness[tcsA].PointAt(tpr));
                        }
                    }

                    List<Point3d> outPtsA = new List<Point3d>();
                    for (int con2 = 0; con2 < iW.Count - 1; con2++)
                    {
                        for (int segL = 0; segL < midPts.Count; segL++)
                        {
                            // The base point plus (offset - base) * w. At w = 0 the corner stays
                            // on the loft, and at w = 1 it is at full thickness.
                            Vector3d conV = (midTPts[segL] - midPts[segL]) * iW[con2];
                            Point3d conP = midPts[segL] + conV;

                            outPtsA.Add(conP);
                        }
                    }

                    // Corner at the lower section, upper v and lower w.
                    List<Point3d> midPtsAV = new List<Point3d>();
                    for (int csA = 0; csA < UIso.Count - 1; csA++)
                    {
                        for (int pr = 1; pr < iV.Count; pr++)
                        {
                            midPtsAV.Add(curveSections[csA].PointAt(pr));
                        }
                    }
                    List<Point3d> midTPtsAV = new List<Point3d>();
                    for (int tcsA = 0; tcsA < UIso.Count - 1; tcsA++)
                    {
                        for (int tpr = 1; tpr < iV.Count; tpr++)
                        {
                            midTPtsAV.Add(curveSectionsThickness[tcsA].PointAt(tpr));
                        }
                    }

                    List<Point3d> outPtsAV = new List<Point3d>();
                    for (int con2 = 0; con2 < iW.Count - 1; con2++)
                    {
                        for (int segL = 0; segL < midPtsAV.Count; segL++)
                        {
                            Vector3d conV = (midTPtsAV[segL] - midPtsAV[segL]) * iW[con2];
                            Point3d conP = midPtsAV[segL] + conV;

                            outPtsAV.Add(conP);
                        }
                    }

                    // Corner at the upper section, upper v and lower w.
                    List<Point3d> midPtsAU = new List<Point3d>();
                    for (int csA = 1; csA < UIso.Count; csA++)
                    {
                        for (int pr = 1; pr < iV.Count; pr++)
                        {
                            midPtsAU.Add(curveSections[csA].PointAt(pr));
                        }
                    }
                    List<Point3d> midTPtsAU = new List<Point3d>();
                    for (int tcsA = 1; tcsA < UIso.Count; tcsA++)
                    {
                        for (int tpr = 1; tpr < iV.Count; tpr++)
                        {
                            midTPtsAU.Add(curveSectionsThickness[tcsA].PointAt(tpr));
                        }
                    }

                    List<Point3d> outPtsAU = new List<Point3d>();
                    for (int con2 = 0; con2 < iW.Count - 1; con2++)
                    {
                        for (int segL = 0; segL < midPtsAU.Count; segL++)
                        {

                            Vector3d conV = (midTPtsAU[segL] - midPtsAU[segL]) * iW[con2];
                            Point3d conP = midPtsAU[segL] + conV;

                            outPtsAU.Add(conP);
                        }
                    }

                    // Corner at the upper section, lower v and lower w.
                    List<Point3d> midPtsU = new List<Point3d>();
                    for (int csA = 1; csA < UIso.Count; csA++)
                    {
                        for (int pr = 0; pr < iV.Count - 1; pr++)
                        {
                            midPtsU.Add(curveSections[csA].PointAt(pr));
                        }
                    }
                    List<Point3d> midTPtsU = new List<Point3d>();
                    for (int tcsA = 1; tcsA < UIso.Count; tcsA++)
                    {
                        for (int tpr = 0; tpr < iV.Count - 1; tpr++)
                        {
                            midTPtsU.Add(curveSectionsThickness[tcsA].PointAt(tpr));
                        }
                    }

                    List<Point3d> outPtsU = new List<Point3d>();
                    for (int con2 = 0; con2 < iW.Count - 1; con2++)
                    {
                        for (int segL = 0; segL < midPtsU.Count; segL++)
                        {
                            Vector3d conV = (midTPtsU[segL] - midPtsU[segL]) * iW[con2];
                            Point3d conP = midPtsU[segL] + conV;

                            outPtsU.Add(conP);
                        }
                    }

                    // Corner at the lower section, lower v and upper w. This and the blocks after
                    // it use iW[con2 + 1].
                    List<Point3d> midPtsW = new List<Point3d>();
                    for (int csA = 0; csA < UIso.Count - 1; csA++)
                    {
                        for (int pr = 0; pr < iV.Count - 1; pr++)
                        {
                            midPtsW.Add(curveSections[csA].PointAt(pr));
                        }
                    }
                    List<Point3d> midTPtsW = new List<Point3d>();
                    for (int tcsA = 0; tcsA < UIso.Count - 1; tcsA++)
                    {
                        for (int tpr = 0; tpr < iV.Count - 1; tpr++)
                        {
                            midTPtsW.Add(curveSectionsThickness[tcsA].PointAt(tpr));
                        }
                    }

                    List<Point3d> outPtsW = new List<Point3d>();
                    for (int con2 = 0; con2 < iW.Count - 1; con2++)
                    {
                        for (int segL = 0; segL < midPtsW.Count; segL++)
                        {
                            // Upper w of the layer. With w = {0, 0.5, 1}, layer con2 = 0 spans 0
                            // to 0.5 and con2 = 1 spans 0.5 to 1.
                            Vector3d conV = (midTPtsW[segL] - midPtsW[segL]) * iW[con2 + 1];
                            Point3d conP = midPtsW[segL] + conV;

                            outPtsW.Add(conP);
                        }
                    }

                    // Corner at the upper section, upper v and upper w.
                    List<Point3d> midPtsAUV = new List<Point3d>();
                    for (int csA = 1; csA < UIso.Count; csA++)
                    {
                        for (int pr = 1; pr < iV.Count; pr++)
                        {
                            midPtsAUV.Add(curveSections[csA].PointAt(pr));
                        }
                    }
                    List<Point3d> midTPtsAUV = new List<Point3d>();

                    for (int tcsA = 1; tcsA < UIso.Count; tcsA++)
                    {
                        for (int tpr = 1; tpr < iV.Count; tpr++)
                        {
                            midTPtsAUV.Add(curveSectionsThickness[tcsA].PointAt(tpr));
                        }
                    }

                    List<Point3d> outPtsAUV = new List<Point3d>();
                    for (int con2 = 0; con2 < iW.Count - 1; con2++)
                    {
                        for (int segL = 0; segL < midPtsAUV.Count; segL++)
                        {
                            Vector3d conV = (midTPtsAUV[segL] - midPtsAUV[segL]) * iW[con2 + 1];
                            Point3d conP = midPtsAUV[segL] + conV;

                            outPtsAUV.Add(conP);
                        }
                    }

                    // Corner at the upper section, lower v and upper w.
                    List<Point3d> midPtsNAV = new List<Point3d>();
                    for (int csA = 1; csA < UIso.Count; csA++)
                    {
                        for (int pr = 0; pr < iV.Count - 1; pr++)
                        {
                            midPtsNAV.Add(curveSections[csA].PointAt(pr));
                        }
                    }
                    List<Point3d> midTPtsNAV = new List<Point3d>();
                    for (int tcsA = 1; tcsA < UIso.Count; tcsA++)
                    {
                        for (int tpr = 0; tpr < iV.Count - 1; tpr++)
                        {
                            midTPtsNAV.Add(curveSectionsThickness[tcsA].PointAt(tpr));
                        }
                    }

                    List<Point3d> outPtsNAV = new List<Point3d>();
                    for (int con2 = 0; con2 < iW.Count - 1; con2++)
                    {
                        for (int segL = 0; segL < midPtsNAV.Count; segL++)
                        {
                            Vector3d conV = (midTPtsNAV[segL] - midPtsNAV[segL]) * iW[con2 + 1];
                            Point3d conP = midPtsNAV[segL] + conV;

                            outPtsNAV.Add(conP);
                        }
                    }

                    // Corner at the lower section, upper v and upper w.
                    List<Point3d> midPtsAVNA = new List<Point3d>();
                    for (int csA = 0; csA < UIso.Count - 1; csA++)
                    {
                        for (int pr = 1; pr < iV.Count; pr++)
                        {
                            midPtsAVNA.Add(curveSections[csA].PointAt(pr));
                        }
                    }
                    List<Point3d> midTPtsAVNA = new List<Point3d>();
                    for (int tcsA = 0; tcsA < UIso.Count - 1; tcsA++)
                    {
                        for (int tpr = 1; tpr < iV.Count; tpr++)
                        {
                            midTPtsAVNA.Add(curveSectionsThickness[tcsA].PointAt(tpr));
                        }
                    }

                    List<Point3d> outPtsAVNA = new List<Point3d>();
                    for (int con2 = 0; con2 < iW.Count - 1; con2++)
                    {
                        for (int segL = 0; segL < midPtsAVNA.Count; segL++)
                        {
                            Vector3d conV = (midTPtsAVNA[segL] - midPtsAVNA[segL]) * iW[con2 + 1];
                            Point3d conP = midPtsAVNA[segL] + conV;

                            outPtsAVNA.Add(conP);
                        }
                    }

                    //FINISH

                    double finTB = (UIso.Count - 1) * (iV.Count - 1) * (iW.Count - 1);
                    // Each of the eight lists has this many entries. The defaults of 5 u, 5 v and
                    // 3 w values give 4 * 4 * 2 = 32 boxes for each curve pair.
                    for (int addpt = 0; addpt < finTB; addpt++)
                    {
                        // Corners go in as the lower-w face (u0,v0), (u1,v0), (u1,v1), (u0,v1),
                        // then the upper-w face in the same order. GH_TwistedBox receives them in
                        // this order.
                        List<Point3d> TBpt = new List<Point3d>();
                        TBpt.Add(outPtsA[addpt]);
                        TBpt.Add(outPtsU[addpt]);
                        TBpt.Add(outPtsAU[addpt]);
                        TBpt.Add(outPtsAV[addpt]);
                        TBpt.Add(outPtsW[addpt]);
                        TBpt.Add(outPtsNAV[addpt]);
                        TBpt.Add(outPtsAUV[addpt]);
                        TBpt.Add(outPtsAVNA[addpt]);

                        GH_TwistedBox outTB = new GH_TwistedBox(TBpt);
                        outTBs.Add(outTB);
                    }
                }
                // Set once after all pairs, so the output is one flat list ordered by curve pair,
                // then w layer, section and v step.
                DA.SetDataList(0, outTBs);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            // Toolbar icon taken from the plug-in's resources.
            get { return Resources.PfTBoxConCrvsIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Fixed identity that Grasshopper uses to match this component in saved definitions,
            // so it must stay the same.
            get { return new Guid("550b3515-25da-468b-b64d-d55e89f41b4d"); }
        }
    }
}
