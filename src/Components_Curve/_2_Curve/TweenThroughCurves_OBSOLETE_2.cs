using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Curve._2_Curve
{
    /// <summary>
    /// Obsolete tween component kept for old definitions. It lofts the input curves and returns
    /// isocurves at factors that count in curve indices, so 2.5 lands halfway between curves 2 and
    /// 3.
    /// </summary>
    public class TweenThroughCurves_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TweenThroughCurves_OBSOLETE_2()
          : base("Tween Through Curves", "TwnThruCrvs",
              "Tween through a set of curves.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" + Environment.NewLine + Environment.NewLine + 
                "The tween factor range from one curve to the next curve in the list is:"+ Environment.NewLine + "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, numbers between the curve index numbers will be the corresponding tweens."+ Environment.NewLine + Environment.NewLine +
                "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // SET INPUTS
            List<Curve> curves = new List<Curve>();
            DA.GetDataList(0, curves);
            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);
            int loftType = 0;
            DA.GetData<int>(2, ref loftType);
            int refit = 0;
            DA.GetData<int>(3, ref refit);
            int ctrlPts = 0;
            DA.GetData<int>(4, ref ctrlPts);
            // END SET INPUTS

            //VALIDATE INPUTS
            if (curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
                return;
            }
            else
            {
                if (loftType < 0 || loftType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    loftType = 0;
                }
            }
            //END VALIDATE INPUTS
            // MAIN

            // build a list of tween curves by interating through input factors
            List<Curve> tweenCurves = new List<Curve>();
            //factor input lists
            List<int> factorIndex = new List<int>();
            List<double> factorDomain = new List<double>();
            // Each factor is split into a curve-pair index and a 0-1 position inside that pair.
            // For example, 2.5 becomes index 2 and position 0.5.
            foreach (double factor in factors)
            {
                int index = 0;
                double domain = 0.0;
                //int first/last factor
                if (factor <= 0)
                {
                    index = 0;
                    domain = 0;
                }
                else if (factor >= curves.Count - 1)
                {
                    index = curves.Count - 2;
                    domain = 1;
                }
                else
                {
                    index = (int)Math.Floor(factor);
                    // This remainder is used only by the ruled branch. The lofted branch remaps
                    // the raw factor from factorIndex instead.
                    domain = factor % 1;
                }
                factorIndex.Add(index);
                factorDomain.Add(domain);
            }
            // format input curves 
            double tol = DocumentTolerance();
            // The counter is shared across all curves and never reset. Later closed curves start
            // trimming deeper, and its final value also scales the closing tolerance at the end of
            // the method.
            int tryIter = 1;
            List<Curve> tweenReadyCurves = new List<Curve>();
            for (int c = 0; c < curves.Count; c++)
            {
                if (ctrlPts > 0)
                {
                    // Sampling runs before refit, so when both inputs are positive the refit works
                    // on the rebuilt curve.
                    curves[c] = curves[c].Rebuild(ctrlPts, curves[c].Degree, false) ?? curves[c];
                }
                if (refit > 0)
                {
                    curves[c] = curves[c].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? curves[c];
                }
                // replace open deg 2 polylined curves start/end so loft doesnt fail
                Curve format;
                Curve[] segments = curves[c].DuplicateSegments();
                if (segments.Length > 1)
                {
                    Point3d start = curves[c].PointAtStart;
                    Interval domain = curves[c].Domain;
                    for (int s = 0; s < segments.Length; s++)
                    {
                        if (segments[s].Degree == 2)
                        {
                            segments[s] = segments[s].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                    }
                    Curve[] joined = Curve.JoinCurves(segments);
                    // keep the original seam and domain
                    double position;
                    // JoinCurves may return a curve with a different seam and parameter range.
                    // Moving the seam back to the old start point and restoring the old domain
                    // keeps the curves lined up for the loft.
                    joined[0].ClosestPoint(start, out position);
                    joined[0].ChangeClosedCurveSeam(position);
                    joined[0].Domain = domain;
                    format = joined[0];
                }
                else
                {
                    if (curves[c].Degree == 2)
                    {
                        format = curves[c].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                    else
                    {
                        format = curves[c];
                    }
                }
                // gh bug fix to try avoid duplicate control points with loft input
                while (format.IsClosed)
                {
                    Point3d pushInStart = format.PointAtLength(tol * tryIter);
                    Point3d pushInEnd = format.PointAtLength(format.GetLength() - (tol * tryIter));
                    double newStart;
                    double newEnd;
                    format.ClosestPoint(pushInStart, out newStart);
                    format.ClosestPoint(pushInEnd, out newEnd);
                    Interval newDomains = new Interval(newStart, newEnd);
                    newDomains.MakeIncreasing();
                    format = format.Trim(newDomains);
                    tryIter++;
                    if (tryIter == 1000)
                    {
                        break;
                    }
                }
                tweenReadyCurves.Add(format);
            }

            // create a list of loft types
            List<LoftType> loftTypes = new List<LoftType>();
            loftTypes.Add(LoftType.Straight);
            loftTypes.Add(LoftType.Normal);
            loftTypes.Add(LoftType.Tight);
            loftTypes.Add(LoftType.Uniform);

            // create list of tweens for each factor input
            // interpolation tween
            if (loftType > 0)
            {
                //loft all curves
                Brep[] references = Brep.CreateFromLoft(tweenReadyCurves, Point3d.Unset, Point3d.Unset, loftTypes[loftType], false);
                // set ref srf domains to 0-1
                Surface srf = references[0].Surfaces[0];
                // After the surface is normalised to 0-1 in both directions, ivals and factors can
                // be read as 0-1 parameters.
                Interval iniInterval = new Interval(0.0, 1.0);
                srf.SetDomain(0, iniInterval);
                srf.SetDomain(1, iniInterval);
                // find how loft changes domains
                List<double> ivals = new List<double>();
                // For each input curve this finds the loft parameter that curve actually sits at.
                // The first and last curves are fixed at 0 and 1.
                for (int l = 0; l < tweenReadyCurves.Count; l++)
                {
                    // add curve at index 0 domain
                    if (l == 0)
                    {
                        ivals.Add(0);
                    }
                    // add curve at last index domain
                    else if (l == tweenReadyCurves.Count - 1)
                    {
                        ivals.Add(1);
                    }
                    else
                    {
                        List<double> closestPointAts = new List<double>();
                        int divisionCount = 100;
                        Point3d[] divisionPoints = new Point3d[divisionCount];
                        // The curve is sampled at 100 points, including both ends, and each point
                        // is projected onto the surface.
                        double[] divs = tweenReadyCurves[l].DivideByCount(divisionCount - 1, true, out divisionPoints);
                        for (int dP = 0; dP < divisionPoints.Length; dP++)
                        {
                            double srfUInterval = 0;
                            double srfVInterval = 0;
                            srf.ClosestPoint(divisionPoints[dP], out srfUInterval, out srfVInterval);
                            closestPointAts.Add(srfUInterval);
                        }
                        List<double> cpAtFrequency = new List<double>();
                        List<int> cpFrequency = new List<int>();
                        // This counts how often each exact u value occurs. The comparison uses
                        // exact equality, so only values that come back bit-for-bit the same are
                        // grouped together.
                        for (int cpAt = 0; cpAt < closestPointAts.Count; cpAt++)
                        {
                            bool hasEntered = false;
                            for (int cpfreq = 0; cpfreq < cpAtFrequency.Count; cpfreq++)
                            {
                                if (cpAtFrequency[cpfreq] == closestPointAts[cpAt])
                                {
                                    cpFrequency[cpfreq] = cpFrequency[cpfreq] + 1;
                                    hasEntered = true;
                                    break;
                                }
                            }
                            if (hasEntered == false)
                            {
                                cpAtFrequency.Add(closestPointAts[cpAt]);
                                cpFrequency.Add(1);
                            }
                        }
                        double[] cpUOrdered = cpAtFrequency.ToArray();
                        int[] cpCountOrdered = cpFrequency.ToArray();
                        // Sorting by count carries the u values along with it, so the last entry
                        // is the u that occurs most often. With a tie, the order between the tied
                        // values is not defined.
                        Array.Sort(cpCountOrdered, cpUOrdered);
                        ivals.Add(cpUOrdered[cpUOrdered.Length - 1]);
                    }
                }
                //isocurve at each factor 
                for (int v = 0; v < factorIndex.Count; v++)
                {
                    double indexMin = factorIndex[v];
                    double indexMax = factorIndex[v] + 1;
                    double domainMin = ivals[factorIndex[v]];
                    double domainMax = ivals[factorIndex[v] + 1];
                    // The factor is mapped linearly from [index, index + 1] to [ivals[index],
                    // ivals[index + 1]]. For example, with ivals 0, 0.4, 1, a factor of 0.5 gives
                    // 0.2 and a factor of 1.5 gives 0.7. The factor is first clamped to 0 to
                    // Count - 1, so parameters stay inside 0-1.
                    factors[v] = Math.Max(0.0, Math.Min(factors[v], tweenReadyCurves.Count - 1));
                    factors[v] = domainMin + (factors[v] - indexMin) * (domainMax - domainMin) / (indexMax - indexMin);
                    double srfVDomain = srf.Domain(0).ParameterAt(factors[v]);
                    Curve srfVDomainIso = srf.IsoCurve(1, srfVDomain);
                    tweenCurves.Add(srfVDomainIso);
                }
            }
            // ruled tween
            if (loftType == 0)
            {
                // create list of srfs by lofting two curves individually
                List<Surface> srfs = new List<Surface>();
                // Each neighbouring pair is lofted separately, which gives Count - 1 surfaces
                // indexed the same way as factorIndex.
                for (int i = 0; i < tweenReadyCurves.Count - 1; i++)
                {
                    List<Curve> tempCurves = new List<Curve>();
                    tempCurves.Add(tweenReadyCurves[i]);
                    tempCurves.Add(tweenReadyCurves[i + 1]);
                    Brep[] references = Brep.CreateFromLoft(tempCurves, Point3d.Unset, Point3d.Unset, loftTypes[loftType], false);
                    Surface srf = references[0].Surfaces[0];
                    srfs.Add(srf);
                }
                // create tween curve from each srf
                for (int i = 0; i < factorIndex.Count; i++)
                {
                    // Here the 0-1 position inside the pair is used directly as a normalised
                    // parameter on that pair's surface.
                    double srfVDomain = srfs[factorIndex[i]].Domain(0).ParameterAt(factorDomain[i]);
                    Curve srfVDomainIso = srfs[factorIndex[i]].IsoCurve(1, srfVDomain);
                    tweenCurves.Add(srfVDomainIso);
                }
            }

            double docTol = DocumentTolerance();
            for (int i = 0; i < factors.Count; i++)
            {
                // This check runs once per factor, and there is exactly one tween per factor. The
                // tolerance grows with the trimming depth, so ends opened by the trim loop can be
                // closed again.
                if (tweenCurves[i].IsClosable(docTol * (tryIter * 2.0)))
                {
                    // The end is moved onto the start point so the tween comes out closed.
                    tweenCurves[i].SetEndPoint(tweenCurves[i].PointAtLength(0));
                }
            }
            // END MAIN

            // SET OUTPUTS
            DA.SetDataList(0, tweenCurves);
            // END SET OUTPUT
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwnThruCrvsIcon;
            }
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. This component is hidden from the panels.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1e7ea799-b9e8-4a9c-8ba5-9e0cb0ce682e"); }
        }
    }
}
