using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Curve._2_Curve
{
    /// <summary>
    /// Obsolete tween component kept for old definitions. Each factor counts from 0 to 1 inside
    /// every neighbouring curve pair, so each factor produces one tween per pair.
    /// </summary>
    public class TweenConsecutiveCurves_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TweenConsecutiveCurves_OBSOLETE()
          : base("Tween Consecutive Curves", "TwnConCrvs",
              "Tween consecutively between a set of curves.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves to tween between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(False = Off, True = On)" + Environment.NewLine + Environment.NewLine +
                "If true, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature without changing their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Sample Point", "P", "Optional Sample Point match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Sample Point match method is used. When input curves are sampled their control points are recreated by equally dividing by the input integer. Sample point results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves", GH_ParamAccess.list);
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
            bool refit = false;
            DA.GetData<bool>(3, ref refit);
            int ctrlPts = 0;
            DA.GetData<int>(4, ref ctrlPts);
            // END SET INPUTS

            //VALIDATE INPUTS
            if (curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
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
            // format input curves
            double tol = DocumentTolerance();
            // This counter is shared by all curves and never reset. Its final value also widens
            // the closing tolerance at the end of the method.
            int tryIter = 1;
            List<Curve> tweenReadyCurves = new List<Curve>();
            for (int c = 0; c < curves.Count; c++)
            {
                if (ctrlPts > 0)
                {
                    // Sampling runs before the degree-2 replacement and before refitting, so those
                    // steps work on the rebuilt curve.
                    curves[c] = curves[c].Rebuild(ctrlPts, curves[c].Degree, false) ?? curves[c];
                }
                // replace open deg 2 polylined curves start/end so loft doesnt fail
                Curve format;
                Curve[] segments = curves[c].DuplicateSegments();
                if (segments.Length > 1)
                {
                    for (int s = 0; s < segments.Length; s++)
                    {
                        if (segments[s].Degree == 2)
                        {
                            segments[s] = segments[s].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                    }
                    Curve[] joined = Curve.JoinCurves(segments);
                    // The joined curve is used without restoring the seam or the domain, so its
                    // start and parameter range may differ from the input curve.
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
                // refit match method
                if (refit == true)
                {
                    // Refit keeps the curve's current degree. A degree-2 curve has already been
                    // refit to degree 4 by this point.
                    format = format.Fit(format.Degree,DocumentTolerance(), DocumentAngleTolerance());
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
                Interval iniInterval = new Interval(0.0, 1.0);
                srf.SetDomain(0, iniInterval);
                srf.SetDomain(1, iniInterval);
                // find how loft changes domains
                List<double> ivals = new List<double>();
                // For each input curve this finds its loft parameter: 0 for the first curve, 1 for
                // the last, and in between the u value that occurs most often among 100 projected
                // sample points.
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
                        // The u values follow their counts through the sort, so the last entry is
                        // the most frequent u.
                        Array.Sort(cpCountOrdered, cpUOrdered);
                        ivals.Add(cpUOrdered[cpUOrdered.Length - 1]);
                    }
                }
                // map factors into each curve pair's domain
                for (int f = 0; f < (tweenReadyCurves.Count - 1); f++) //f is index of curve on input list
                {
                    for (int fP = 0; fP < factors.Count; fP++)
                    {
                        double indexMin = 0;
                        double indexMax = 1;
                        double domainMin = ivals[f];
                        double domainMax = ivals[f + 1];
                        // The factor is mapped from 0-1 to [ivals[f], ivals[f + 1]]. For example,
                        // with ivals 0, 0.4, 1, a factor of 0.5 on pair 1 gives 0.7.
                        double mappedFactor = domainMin + (factors[fP] - indexMin) * (domainMax - domainMin) / (indexMax - indexMin);
                        double srfVDomain = srf.Domain(0).ParameterAt(mappedFactor);
                        Curve srfVDomainIso = srf.IsoCurve(1, srfVDomain);
                        tweenCurves.Add(srfVDomainIso);
                    }
                }
            }
            // ruled tween
            if (loftType == 0)
            {
                // create list of srfs by lofting two curves individually
                List<Surface> srfs = new List<Surface>();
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
                for (int s = 0; s < srfs.Count; s++)
                {
                    for (int f = 0; f < factors.Count; f++)
                    {
                        // The factor is used directly as a normalised parameter on the pair
                        // surface, and it is not clamped.
                        double srfVDomain = srfs[s].Domain(0).ParameterAt(factors[f]);
                        Curve srfVDomainIso = srfs[s].IsoCurve(1, srfVDomain);
                        tweenCurves.Add(srfVDomainIso);
                    }
                }
            }

            // closed updating
            double docTol = DocumentTolerance();
            // Every tween of every curve pair is checked, so all pairs close alike.
            for (int tWC = 0; tWC < tweenCurves.Count; tWC++)
            {
                if (tweenCurves[tWC].IsClosable(docTol * (tryIter * 2.0)))
                {
                    tweenCurves[tWC].SetEndPoint(tweenCurves[tWC].PointAtLength(0));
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
                return Resources.PfTwnConCrvsIcon;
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
            get { return new Guid("e3bd97f3-bffd-426c-8f5b-d14bb6c6b636"); }
        }
    }
}
