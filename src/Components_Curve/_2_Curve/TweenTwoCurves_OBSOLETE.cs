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
    /// Tween Two Curves Component Class
    /// Component is derived from Grasshopper's GH_Component class.
    /// </summary>
    /// 

    /*
     * RegisterInputParams registers the input Parameters of the component with Grasshopper, in this case two Curves,
     * a Factor Number, a Refit Boolean and a Sample Point Integer.
     * RegisterOutputPar registers the output Parameters of the component with Grasshopper, in this case Tween Curve.
     * SolveInstance gets the data from Grasshopper, processes the data, and returns the output data.
     * 
     */


    /// <summary>
    /// The Grasshopper documentation will explain:
    /// Reterive Grasshopper data Access - http://developer.rhino3d.com/api/grasshopper/html/M_Grasshopper_Kernel_IGH_DataAccess_GetDataList__1.htm
    /// </summary>
    public class TweenTwoCurves_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Each component class must have at least one public constructor with zero arguments.
        /// </summary>
        public TweenTwoCurves_OBSOLETE() : base
        (
            /// <summary>
            /// Name of Tool: Tween Two Curves
            /// </summary>
            "Tween Two Curves",
            /// <summary>
            /// Abbreviation of Tool Name: Twn2Crvs
            /// </summary>
            "Twn2Crvs",
            /// <summary>
            /// Description of Tool: Tween between two curves.
            /// </summary>
            "Tween between two curves.",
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
            //Parameter 0 Input = Curve A
            pManager.AddCurveParameter("Curve A", "A", "Curve to tween from", GH_ParamAccess.item);
            //Parameter 1 Input = Curve B
            pManager.AddCurveParameter("Curve B", "B", "Curve to tween to", GH_ParamAccess.item);
            //Parameter 2 Input = Factor
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve A, 1.0 = Curve B)", GH_ParamAccess.item, 0.5);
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
        /// Reads two curves, prepares them the same way as the multi-curve tween, lofts them with
        /// the Normal style, and returns one isocurve at the factor.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve aCurveObject = null;
            // Missing or invalid curve input ends the solve with no output.
            if (!DA.GetData(0, ref aCurveObject) || !aCurveObject.IsValid) return;
            Curve aCurve = null;
            aCurveObject.CastTo(out aCurve);
            // The same input is read again directly as a Curve and replaces the value produced by
            // the cast.
            DA.GetData(0, ref aCurve);

            GH_Curve bCurveObject = null;
            if (!DA.GetData(1, ref bCurveObject) || !bCurveObject.IsValid) return;
            Curve bCurve = null;
            bCurveObject.CastTo(out bCurve);
            DA.GetData(1, ref bCurve);

            double tValue = 0;
            DA.GetData(2, ref tValue);

            bool match = false;//initialize transform match - match curves before tween.
            DA.GetData<bool>(3, ref match);

            int pnts = 0;//initialize transform match_pnts - resample curves to match control point counts before tween.
            DA.GetData<int>(4, ref pnts);

            // Curve A is first, so a factor of 0 lies at A's side of the loft and a factor of 1
            // lies at B's side.
            List<Curve> crvs = new List<Curve>(){ aCurve, bCurve};

            Curve tween;

            // Shared by both curves. If A is closed and trimmed, B's trimming starts from A's
            // final count, and the closing tolerance uses the last value.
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
                // Polycurves are split so quadratic segments can be refit to degree 4 before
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
                            crvSegs[j] = crvSegs[j].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                        }
                    }
                    // Rejoin curve segments to degree 3 (Cubit Curve) or greater
                    Curve[] crvJoin = Curve.JoinCurves(crvSegs);
                    // Only the first piece of the join is kept.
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
                    // The refit keeps each curve's degree and redistributes its control points
                    // within document tolerance.
                    cParam = cParam.Fit(cParam.Degree, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                }

                //Trim so that:
                // Lofts Don't map to ends (shrink fit) when matching to the neighboring different closed curve.
                // Zero Length Edge Matches increment closer move away from ends when matching to the neighboring different closed curve.
                // Zero Area Edge Matches
                if (cParam.IsClosed == true)
                {
                    // Each pass cuts the seam gap one document tolerance wider at both ends until
                    // the curve reports open. The cap is 1000 passes, counted across both curves.
                    while (cParam.IsClosed == true)
                    {
                        //Get Start and End Points based on count
                        Point3d start = cParam.PointAtLength(GH_Component.DocumentTolerance() * count);
                        Point3d end = cParam.PointAtLength(cParam.GetLength() - (GH_Component.DocumentTolerance() * count));

                        //Get Closest Parameters
                        double sNormalized;
                        cParam.ClosestPoint(start, out sNormalized);
                        double eNormalized;
                        cParam.ClosestPoint(end, out eNormalized);

                        //Make Interval Normal and Increasing
                        Interval _interval = new Interval(sNormalized, eNormalized);
                        // The closest parameters at a closed seam may come back reversed. Making
                        // the interval increasing keeps the trim on the long span.
                        _interval.MakeIncreasing();

                        //Trim Curve
                        cParam = cParam.Trim(_interval);

                        count++;
                        if (count == 1000)
                        {
                            break;
                        }
                    }
                    //Note: This Trim Usually Shrink Fits the Closed Curve
                }

                crvsRevised.Add(cParam);
            }

            // Loft the two curves and take the tween as an isocurve of the surface
            Brep[] tweenBrep = Brep.CreateFromLoft(crvsRevised, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
            // Only the first face of the first brep is used.
            Surface tweenSrf = tweenBrep[0].Surfaces[0];
            // The factor is taken as normalised over the surface's u domain. Values outside 0 to 1
            // give a u outside that domain.
            double tweenSrfU = tweenSrf.Domain(0).ParameterAt(tValue);
            // The isocurve at constant u runs across the loft between the two input curves.
            Curve _tween = tweenSrf.IsoCurve(1, tweenSrfU);

            tween = _tween;

            // Make simple closed curves have closed tweens
            if (tween.IsClosable(GH_Component.DocumentTolerance() * (count * 2))) tween.SetEndPoint(tween.PointAtLength(0));


            DA.SetData(0, tween);
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this id, so it must stay fixed.
            get { return new Guid("63fc3490-b067-4da0-bf28-660235bf0779"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwn2CrvsIcon;
            }
        }
        /// <summary>
        /// Must return a value from the Grasshopper.Kernel.GH_Exposure enumeration to indicate where on the Toolbar this Component should be exposed.  
        /// </summary>        
        public override GH_Exposure Exposure
        {
            // Hidden keeps the component loadable in existing files without showing it on the
            // toolbar.
            get { return GH_Exposure.hidden; }
        }
    }
}
