using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Input;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._2_Curve
{
    /// <summary>
    /// Tween Through Curves Component Class
    /// Component is derived from Grasshopper's GH_Component class.
    /// </summary>
    /// 

    /*
     * RegisterInputParams registers the input Parameters of the component with Grasshopper, in this case Curves List 
     * or Curve, a Factor Numeric List or Number, and Numeric number.
     * RegisterOutputPar registers the output Parameters of the component with Grasshopper, in this case Tween Curves.
     * SolveInstance gets the data from Grasshopper, processes the data, and returns the output data.
     * 
     */
    
    
    /// <summary>
    /// The Grasshopper documentation will explain:
    /// Reterive Grasshopper data Access - http://developer.rhino3d.com/api/grasshopper/html/M_Grasshopper_Kernel_IGH_DataAccess_GetDataList__1.htm
    /// </summary>
    public class TweenThroughCurves_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Each component class must have at least one public constructor with zero arguments.
        /// </summary>
        public TweenThroughCurves_OBSOLETE() : base
        (
            /// <summary>
            /// Name of Tool: Tween Through Curves
            /// </summary>
            "Tween Through Curves",
            /// <summary>
            /// Abbreviation of Tool Name: TwnThruCrvs
            /// </summary>
            "TwnThruCrvs",
            /// <summary>
            /// Description of Tool: Tween through a set of curves.
            /// </summary>
            "Tween through a set of curves.",
            /// <summary>
            /// Plugin Tab: Braravel
            /// </summary>
            "Braravel",
            /// <summary>
            /// Toolbar Panel Header: Curve
            /// </summary>
            "Curve"
        ) { }

        /// <summary>
        ///  The RegisterInputParams() method is inherited from GH_Component and is used to register the input parameters of the component with Grasshopper.
        /// </summary>
        /// <param name="pManager"></param>
        ///
        /// <summary>
        /// Grasshopper's documentation will help explain what each layer and data type is: http://developer.rhino3d.com/api/RhinoCommon/html/T_Rhino_Geometry_Curve.htm
        /// And how to register input parameters: http://developer.rhino3d.com/api/grasshopper/html/M_Grasshopper_Kernel_GH_Component_GH_InputParamManager_AddCurveParameter.htm
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            //Parameter 0 Input = Curves
            pManager.AddCurveParameter("Curves", "C", "Set of curves to tween through", GH_ParamAccess.list);
            //Parameter 1 Input = Factor Types
            pManager.AddNumberParameter("Factor", "F", 
                "Tween factor (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" + System.Environment.NewLine +
                System.Environment.NewLine + "The tween factor range from one curve to the next curve in the list is:" + System.Environment.NewLine +
                 "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, numbers between the curve index numbers will be the corresponding tweens." + System.Environment.NewLine +
                  System.Environment.NewLine + "For instance:" + System.Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3."
                , GH_ParamAccess.list, 0.5);
            //Parameter 2 Input = Interpolation Types ("Straight","Normal", "Tight", "Uniform")
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Straight" + System.Environment.NewLine + "1 = Normal" + System.Environment.NewLine + "2 = Tight" + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            //Parameter 3 Input = Refit
            pManager.AddBooleanParameter("Refit", "R",
            "Optional Refit match method." + System.Environment.NewLine + 
            "(False = Off, True = On)" + System.Environment.NewLine + 
            System.Environment.NewLine + "If true, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature without changing their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, false);
            //Parameter 4 Input = Sample Point
            pManager.AddIntegerParameter("Sample Point", "P",
            "Optional Sample Point match method." + System.Environment.NewLine + 
            "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + System.Environment.NewLine + 
            System.Environment.NewLine + "If an integer greater than zero, Sample Point match method is used. When input curves are sampled their control points are recreated by equally dividing by the input integer. Sample point results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// The RegisterOutputParams method should register each output parameter of the component with Grasshopper using the GH_OutputParamManager class. 
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads all inputs, maps each factor to a pair of neighbouring curves, prepares the
        /// curves, lofts them and outputs one isocurve per factor.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare List: Object that destribes a set of curves ordered by input order
            List<Curve> crvs = new List<Curve>();

            DA.GetDataList(0, crvs);
            List<double> t = new List<double>();
            DA.GetDataList<double>(1, t);
            int type = 0; //initialize type to 0 (int) - For tween interpolation types.
            DA.GetData<int>(2, ref type);//ref type
            bool match = false;//initialize transform match - match curves before tween.
            DA.GetData<bool>(3, ref match);
            int pnts = 0;//initialize transform match_pnts - resample curves to match control point counts before tween.
            DA.GetData<int>(4, ref pnts);

            // Checks Input Information
            if (crvs.Count == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
                return;
            }
            // Only 0 to 3 index into the loft type array below, so any other value is forced back
            // to Straight.
            if (type < 0 || type > 3)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                type = 0;
            }

            // Declare List: Tween Curve Result
            List<Curve> tws = new List<Curve>();

            List<int> curveAIndex = new List<int>();
            List<double> curveAFactor = new List<double>();
            // Splits each factor into the index of its first curve and a 0 to 1 factor within that
            // pair. For example, 2.5 gives index 2 and factor 0.5.
            for (int i = 0; i < t.Count; i++)
            {
                int curveAIndex_ = 0;
                double curveAFactor_ = 0;
                
                //if tween factor is less than or equal to 0
                if(t[i] <= 0){
                    curveAIndex_ = 0;
                    curveAFactor_ = 0;
                }
                else if (t[i] >= (crvs.Count - 1))
                {
                    curveAIndex_ = crvs.Count - 2;
                    curveAFactor_ = 1;
                }
                else
                {
                    curveAIndex_ = (int)Math.Floor(t[i]);
                    // Within the range, the factor is positive, so the remainder is its fractional
                    // part.
                    curveAFactor_ = t[i] % 1;
                }

                curveAIndex.Add(curveAIndex_);
                curveAFactor.Add(curveAFactor_);
            }

            // This count is shared by every curve and is not reset per curve. A later closed curve
            // starts trimming where an earlier one stopped, and the closing tolerance at the end
            // scales with the final value.
            int count = 1;//initialize loop count
            List<Curve> crvsRevised = new List<Curve>(); // declare curves list and initialize crvs 1	  
            for (int i = 0; i < crvs.Count; i++)
            {
                //sample points method to match points in order before curves are tweened
                if (pnts > 0)
                {
                    // Rebuild previous curve
                    //http://developer.rhino3d.com/api/RhinoCommon/html/Overload_Rhino_Geometry_Curve_Rebuild.htm
                    crvs[i] = crvs[i].Rebuild(pnts, crvs[i].Degree, false) ?? crvs[i];
                }

                // Create processed curvec
                Curve cParam;
                // Polycurves are split so each quadratic segment can be refit on its own before
                // rejoining.
                if (crvs[i].DuplicateSegments().Length > 1)//Joined
                {
                    // Check and Convert rebuilt subcurve segments to degree 3 or greater.
                    // Rhino and Grasshopper joined curves can only be degree 3 or higher.
                    Curve[] crvSegs = crvs[i].DuplicateSegments();
                    for (int j = 0; j < crvSegs.Length; j++)
                    {
                        if (crvSegs[j].Degree == 2)//Check Each SubCurve for a Degree higher than 2 (Quadratic curve)
                        {
                            // Degree 2 segments are refit to degree 4. Other segment degrees are
                            // left unchanged.
                            crvSegs[j] = crvSegs[j].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                        }
                    }
                    // Rejoin curve segments to degree 3 (Cubit Curve) or greater
                    Curve[] crvJoin = Curve.JoinCurves(crvSegs);
                    // Only the first joined result is kept. If the segments do not rejoin into one
                    // curve, the remaining pieces are dropped.
                    cParam = crvJoin[0];
                }
                else if (crvs[i].Degree == 2)//Single Segment
                {
                    // Fit segment curve to degree 3 or greater.
                    cParam = crvs[i].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                }
                else//Do nothing
                {
                    cParam = crvs[i];
                }

                // Refit curve if match is enabled
                if (match == true)
                {
                    // Refit keeps the curve's own degree and redistributes control points within
                    // document tolerance.
                    cParam = cParam.Fit(cParam.Degree, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                }

                //Trim so that:
                // Lofts Don't map to ends (shrink fit) when matching to the neighboring different closed curve.
                // Zero Length Edge Matches increment closer move away from ends when matching to the neighboring different closed curve.
                // Zero Area Edge Matches
                if (cParam.IsClosed == true)
                {
                    // Each pass cuts a slightly larger gap at the seam, one document tolerance
                    // further from each end per count, until the curve no longer reports closed.
                    // This opens the curve so the loft can match neighbours.
                    while (cParam.IsClosed == true)
                    {
                        //Get Start and End Points based on count
                        Point3d start = cParam.PointAtLength(GH_Component.DocumentTolerance() * count);
                        // The end point is measured back from the total length, so the kept
                        // interval sits symmetrically around the seam gap.
                        Point3d end = cParam.PointAtLength(cParam.GetLength() - (GH_Component.DocumentTolerance() * count));

                        //Get Closest Parameters
                        double sNormalized;
                        cParam.ClosestPoint(start, out sNormalized);
                        double eNormalized;
                        cParam.ClosestPoint(end, out eNormalized);

                        //Make Interval Normal and Increasing
                        Interval _interval = new Interval(sNormalized, eNormalized);
                        // On a closed curve the two closest parameters can come back in either
                        // order. Sorting them ensures the trim keeps the long span.
                        _interval.MakeIncreasing();

                        //Trim Curve
                        cParam = cParam.Trim(_interval);

                        count++;
                        // This caps the number of trim passes. Because count is shared, the cap
                        // counts passes across all curves, not per curve.
                        if (count == 1000)
                        {
                            break;
                        }
                    }
                    //Note: This Trim Usually Shrink Fits the Closed Curve
                }

                crvsRevised.Add(cParam);
            }


            // Create Surface that all premade tween curves correspond to
            LoftType[] loftType = new LoftType[]{LoftType.Straight,LoftType.Normal,LoftType.Tight,LoftType.Uniform};
            // Types 1 to 3 loft all curves into one surface, so tweens follow the chosen loft
            // style across the whole set.
            if (type > 0)
            {
                // Only the first brep and its first face are used. A loft that fails or splits
                // into several faces leaves nothing else to fall back on.
                Brep[] tweenBrep = Brep.CreateFromLoft(crvsRevised, Point3d.Unset, Point3d.Unset, loftType[type], false);

                Surface tweenSrf = tweenBrep[0].Surfaces[0];
                // With both directions reparameterised to 0 to 1, surface u values compare
                // directly with the normalised curve positions below.
                Rhino.Geometry.Interval tweenSrfInt = new Interval(0, 1);
                tweenSrf.SetDomain(0, tweenSrfInt);
                tweenSrf.SetDomain(1, tweenSrfInt);

                List<double> curveAFactorNormal = new List<double>();
                // This finds the u value on the loft surface where each input curve lies. The
                // first and last curves are taken as the domain ends.
                for (int i = 0; i < crvsRevised.Count; i++)
                {
                    if(i == 0)
                    {
                        curveAFactorNormal.Add(0);
                    }
                    else if (i == crvsRevised.Count - 1)
                    {
                        curveAFactorNormal.Add(1);
                    }
                    else
                    {
                        List<double> curveAFactorNormal_SortingList = new List<double>();
                        int sorting = 100;
                        Point3d[] pts = new Point3d[sorting];
                        // An inner curve is sampled at 100 points including its ends, and each
                        // point is projected back onto the surface.
                        double[] _params = crvsRevised[i].DivideByCount(sorting - 1, true, out pts);
                        for (int j = 0; j < pts.Length; j++)
                        {
                            double _paramu = 0;
                            double _paramv = 0;
                            tweenSrf.ClosestPoint(pts[j], out _paramu, out _paramv);
                            curveAFactorNormal_SortingList.Add(_paramu);
                        }

                        List<double> curveAFactorNormal_WorkingList = new List<double>();
                        List<int> curveAFactorNormal_CountsList = new List<int>();
                        
                        // Counts how often each exact u value occurs. Equality is exact on
                        // doubles, so only identical projections group together.
                        for (int j = 0; j < curveAFactorNormal_SortingList.Count; j++)
                        {
                            bool _instructionsPerformed = false;

                            for(int k = 0; k < curveAFactorNormal_WorkingList.Count; k++)
                            {
                                if(curveAFactorNormal_WorkingList[k] == curveAFactorNormal_SortingList[j])
                                {
                                    curveAFactorNormal_CountsList[k] += 1;
                                    _instructionsPerformed = true;
                                    break;
                                }
                            }
  
                            if(_instructionsPerformed == false)
                            {
                                curveAFactorNormal_WorkingList.Add(curveAFactorNormal_SortingList[j]);
                                curveAFactorNormal_CountsList.Add(1);
                            }
                        }

                        double[] curveAFactorNormal_Sorted = curveAFactorNormal_WorkingList.ToArray();
                        int[] curveAFactorNormal_CountsArray = curveAFactorNormal_CountsList.ToArray();
                        // Sorts the u values by their counts, ascending, so the last entry is the
                        // most frequent u along the curve. Ties between equal counts come out in
                        // no fixed order.
                        Array.Sort(curveAFactorNormal_CountsArray,curveAFactorNormal_Sorted);
                        curveAFactorNormal.Add(curveAFactorNormal_Sorted[curveAFactorNormal_Sorted.Length - 1]);
                    }
                }

                // Remaps each factor from curve index space into surface u space by linear
                // interpolation between the u values of its pair. With x = 0.4, y = 0.7 and factor
                // 2.5, the result is 0.4 + 0.5 × 0.3 = 0.55.
                for (int i = 0; i < t.Count; i++)
                {
                    double a = curveAIndex[i];
                    double b = curveAIndex[i] + 1;
                    double x = curveAFactorNormal[curveAIndex[i]];
                    double y = curveAFactorNormal[curveAIndex[i] + 1];
                    // The range b - a is always 1, so this is x + f(y - x), where f is the pair
                    // factor clamped to 0 to 1, so the result stays within that pair's u span.
                    t[i] = x + (curveAFactor[i] * (y - x)) / (b - a);

                    // The factor is overwritten with its surface position, and that position is
                    // taken as a normalised u value.
                    double tweenSrfU = tweenSrf.Domain(0).ParameterAt(t[i]);
                    // The isocurve at constant u runs along the v direction, across the lofted
                    // curves.
                    Curve _tween = tweenSrf.IsoCurve(1, tweenSrfU);

                    tws.Add(_tween);
                }
            }
            // Custom tween method: straight lofts between each pair of neighbouring curves
            if(type == 0)
            {
                List<Surface> tweenSrfs = new List<Surface>();
                for (int i = 0; i < crvsRevised.Count - 1; i++)
                {
                    List<Curve> crvsRevised2 = new List<Curve>();
                    crvsRevised2.Add(crvsRevised[i]);
                    crvsRevised2.Add(crvsRevised[i + 1]);

                    Brep[] tweenBrep = Brep.CreateFromLoft(crvsRevised2, Point3d.Unset, Point3d.Unset, loftType[type], false);
                    Surface tweenSrf = tweenBrep[0].Surfaces[0];

                    tweenSrfs.Add(tweenSrf);
                }

                for (int i = 0; i < t.Count; i++)
                {
                    // ParameterAt maps the 0 to 1 factor onto the surface's own u domain, which is
                    // not reparameterised here.
                    double tweenSrfU = tweenSrfs[curveAIndex[i]].Domain(0).ParameterAt(curveAFactor[i]);
                    Curve _tween = tweenSrfs[curveAIndex[i]].IsoCurve(1, tweenSrfU);

                    tws.Add(_tween);
                }
            }



            // tws holds exactly one tween per factor in both branches, so it is indexed by the
            // factor count.
            for (int i = 0; i < t.Count; i++)
            {
                // Make simple closed curves have closed tweens
                if (tws[i].IsClosable(GH_Component.DocumentTolerance() * (count * 2))) tws[i].SetEndPoint(tws[i].PointAtLength(0));
            }
            
            // Add Tween Result
            DA.SetDataList(0, tws);
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies saved instances by this id, so it must not change.
            get { return new Guid("4ade81dd-2da4-46ed-86c0-6415c5960b73"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnThruCrvsIcon;
            }
        }
        /// <summary>
        /// Must return a value from the Grasshopper.Kernel.GH_Exposure enumeration to indicate where on the Toolbar this Component should be exposed.  
        /// </summary>        
        public override GH_Exposure Exposure
        {
            // Hidden keeps the component loadable in existing files but off the toolbar.
            get { return GH_Exposure.hidden; }
        }
    }
}
