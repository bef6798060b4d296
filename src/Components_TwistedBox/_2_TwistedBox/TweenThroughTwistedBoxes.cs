/*
 * Builds a Grasshopper component that takes a list of twisted boxes and a list of tween factors,
 * and outputs one in-between twisted box for each factor. For each of the eight corners, it
 * gathers that corner from every input box into a path. The path is either a polyline or an
 * interpolated curve of the chosen degree and knot style, and it is evaluated at the factor.
 * Without Equalized, the factor picks a segment between two neighbouring boxes and a position
 * inside it; with Equalized, the whole corner path is evaluated at once. The interpolation type
 * and degree are corrected before any geometry is built, and Loopback appends the first box before
 * the box count is used anywhere else.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._2_TwistedBox
{
    /// <summary>
    /// Derived from GH_Component
    /// It implements the Grasshopper specific stuff such as:
    ///     the user interface exposure
    ///     ratified UUID
    ///     AddRuntimeMessage
    ///     The Grasshopper specific data matching algorithms
    /// </summary>
    public class TweenThroughTwistedBoxes : GH_Component
    {

        #region class constructors

        /// <summary>
        /// Registers the name, nickname, description, category and subcategory under which the
        /// component appears in the Grasshopper toolbar.
        /// </summary>
        public TweenThroughTwistedBoxes()
            : base(
                    // Name
                    "Tween Through Twisted Boxes",
                    // Nickname
                    "TwnThruTBoxs",
                    // Description
                    "Tween through a set of twisted boxes.",
                    // Category
                    "Braravel",
                    // Subcategory
                    "Twisted Box"
                  )
        { }

        #endregion

        #region GH_Component constructor

        /// <summary>
        /// Declares eight inputs in the order SolveInstance reads them back, by index 0 to 7, so a
        /// reorder here needs the same change there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Parameter_TwistedBox tweenTBoxsList = new Parameter_TwistedBox();
            // List access delivers all boxes together in one solve, so a single path can run
            // through every one of them.
            pManager.AddParameter(tweenTBoxsList, "Twisted Boxes", "TB", "Set of twisted boxes to tween through", GH_ParamAccess.list);

            // Factor is a list, so one solve yields one tween per factor; the default 0.5 is the
            // middle of the normalized range.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Twisted Box at TB start, 1.0 = Twisted Box at TB end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Twisted Box at index 0, Index number of last twisted box = Twisted Box at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one twisted box to the next twisted box in the list is:" + Environment.NewLine + "Index number of a twisted box = the twisted box at that index, Index number of the next twisted box = the next twisted box in the list, factors between the twisted box index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween twisted box halfway between the twisted box at index 2 and the twisted box at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input twisted box set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input twisted box set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }
        
        /// <summary>
        /// The single output is a list holding one tween box per factor, in the same order as the
        /// factors.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox tweenTBox = new Parameter_TwistedBox();
            pManager.AddParameter(tweenTBox, "Tween", "T", "Resulting tween twisted box", GH_ParamAccess.list);
        }
        
        /// <summary>
        /// Reads the inputs and corrects them, builds the corner paths when they are needed, then
        /// turns each factor into eight evaluated corners that form one tween box.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_TwistedBox> tBoxes = new List<GH_TwistedBox>();
            DA.GetDataList(0, tBoxes);
            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);
            bool isNormalized = false;
            DA.GetData(2, ref isNormalized);
            bool isEqualized = false;
            DA.GetData(3, ref isEqualized);
            bool isWeighted = false;
            DA.GetData(4, ref isWeighted);
            bool isLoopback = false;
            DA.GetData(5, ref isLoopback);
            int degree = 0;
            DA.GetData(6, ref degree);
            int interp = 0;
            DA.GetData(7, ref interp);

            List<GH_TwistedBox> tweenTBoxes = new List<GH_TwistedBox>();
            
            // A single box leaves nothing to tween between, so an error is raised and no output is
            // set for this solve.
            if (tBoxes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Twisted Boxes requires atleast two twisted boxes. Tweens will be null in lists containing only one twisted box.");
            }
            else
            {
                // Out-of-range types fall back to 0, so the later styles[interp - 1] lookup never
                // reaches outside its three entries.
                if (interp < 0 || interp > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interp = 0;
                }
                
                // Negatives are made positive, then even values including 0 are raised by one: 0
                // becomes 1, -4 becomes 4 and then 5, and 3 stays 3.
                degree = Math.Abs(degree);
                if (degree <=0 || degree % 2 == 0 )
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree++;
                }
                
                // This matches the condition that selects the straight-line branch below, where
                // Weighted has no effect; under Equalized the flag still chooses between parameter
                // and length evaluation, so no warning is given then.
                if ((!(interp != 0 && tBoxes.Count >= 3) || degree == 1) && (isWeighted == true) && (isEqualized == false))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                if (isLoopback == true)
                {
                    // Appending the first box closes the path and raises the box count by one, so
                    // every later use of tBoxes.Count, including both factor ranges, covers the
                    // extra return segment.
                    tBoxes.Add(tBoxes[0]);
                }

                // The shared [0,1] domain is assigned to each corner curve and to each split
                // piece, so factors can be passed straight to PointAt.
                Interval domain = new Interval( 0, 1 );
                
                NurbsCurve tboxPointCurve = null;
                List<NurbsCurve> tweenTBoxCurves = new List<NurbsCurve>();
                // Holds the three knot styles in the order of interpolation types 1, 2 and 3; it
                // stays empty when no curves are built.
                List<CurveKnotStyle> styles = new List<CurveKnotStyle>();
                
                // Corner curves are skipped only when the path is linear with fewer than three
                // boxes and the degree is 1, unless Equalized is on. Both the Equalized branch
                // and the split branch below index into these curves.
                if (isEqualized || !(interp == 0 && tBoxes.Count < 3) || !(degree == 1))
                {
                    // Loopback uses the periodic variants, so the interpolated curve closes
                    // smoothly through the appended first box.
                    if ( isLoopback == false )
                    {
                        CurveKnotStyle chord = CurveKnotStyle.Chord;
                        CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle uni = CurveKnotStyle.Uniform;

                        styles.Add(chord);
                        styles.Add(sqrt);
                        styles.Add(uni);
                    }
                    else
                    {
                        CurveKnotStyle chord = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle uni = CurveKnotStyle.UniformPeriodic;

                        styles.Add(chord);
                        styles.Add(sqrt);
                        styles.Add(uni);
                    }
                    // One curve is built per corner index 0 to 7, so tweenTBoxCurves[k] is the
                    // path of corner k through all the boxes in list order.
                    for (int tBoxPoint = 0; tBoxPoint < 8; tBoxPoint++)
                    {
                        List<Point3d> tBoxPoints = new List<Point3d>();

                        for (int tBoxInList = 0; tBoxInList < tBoxes.Count; tBoxInList++)
                        {
                            tBoxPoints.Add(tBoxes[tBoxInList].Corner(tBoxPoint));
                        }

                        if (interp == 0)
                        {
                            // Type 0 joins the corners with straight segments, and the degree is
                            // not used for it.
                            Polyline tboxPointPoly = new Polyline(tBoxPoints);
                            tboxPointCurve = tboxPointPoly.ToNurbsCurve();
                        }
                        else
                        {    
                            // Interpolation type 1, 2 or 3 selects styles index 0, 1 or 2: Chord,
                            // ChordSquareRoot or Uniform, or their periodic forms under Loopback.
                            Curve tboxPointInterpCurve = Curve.CreateInterpolatedCurve(tBoxPoints, degree, styles[interp - 1]);
                            tboxPointCurve = tboxPointInterpCurve.ToNurbsCurve();
                        }
                        
                        // Reparameterizing to [0,1] lets the Equalized branch use a normalized
                        // factor directly as the curve parameter.
                        tboxPointCurve.Domain = domain;
                        tweenTBoxCurves.Add(tboxPointCurve);
                    }
                }

                if (isEqualized == false)
                {
                    // Maps a factor from [0,1] to [0, Count-1] in place: with four boxes, 0.5
                    // becomes 0 + 0.5 * 3 / 1 = 1.5.
                    if (isNormalized == true)
                    {
                        double originalA = 0;
                        double originalB = 1;
                        double convertA = 0;
                        double convertB = tBoxes.Count - 1;
                        
                        for (int tweenFactorInList = 0; tweenFactorInList < factors.Count; tweenFactorInList++)
                        {
                            factors[tweenFactorInList] = convertA + (factors[tweenFactorInList] - originalA) * (convertB - convertA) / (originalB - originalA);
                        }
                    }
                    // These are parallel lists: for each factor, the index of the box that starts
                    // its segment, and the position from 0 to 1 inside that segment.
                    List<int> allWhichTweens = new List<int>();
                    List<double> allTweenFactors = new List<double>();

                    for( int tweenFactorInList = 0; tweenFactorInList < factors.Count; tweenFactorInList++ )
                    {
                        int whichTween = 0;
                        double tweenFactor = 0;

                        // Factors at or below 0 go to the start of the first segment, and factors
                        // at or past the last index go to the end of the last segment. Any other
                        // factor splits into a whole part and a fractional part: 2.5 gives segment
                        // 2 at 0.5.
                        if ( factors[tweenFactorInList] <= 0.0 )
                        {
                            whichTween = 0;
                            tweenFactor = 0.0;
                        }
                        else if (factors[tweenFactorInList] >= tBoxes.Count - 1)
                        {
                            whichTween = tBoxes.Count - 2;
                            tweenFactor = 1.0;
                        }
                        else
                        {
                            whichTween = (int)Math.Floor(factors[tweenFactorInList]);
                            tweenFactor = factors[tweenFactorInList] % 1;
                        }

                        allWhichTweens.Add(whichTween);
                        allTweenFactors.Add(tweenFactor);
                    }

                    // Straight-line tweening is used for linear type, fewer than three boxes or
                    // degree 1; otherwise the curved corner paths are cut at each box and
                    // evaluated segment by segment.
                    if (!(interp != 0 && tBoxes.Count >= 3) || degree == 1)
                    {
                        
                        for (int tweenFactorInList = 0; tweenFactorInList < factors.Count; tweenFactorInList++)
                        {
                            GH_TwistedBox tweenTBox = new GH_TwistedBox();
                            
                            List<Point3d> tweenTBoxPoints = new List<Point3d>();
                            for (int tBoxPoint = 0; tBoxPoint < 8; tBoxPoint++)
                            {
                                // Moves each corner from the segment's start box toward the next
                                // box by the segment factor: with factor 0.25, a corner at (0,0,0)
                                // heading to (4,0,0) lands at (1,0,0).
                                Vector3d tweenDirection = (tBoxes[allWhichTweens[tweenFactorInList] + 1].Corner(tBoxPoint) - tBoxes[allWhichTweens[tweenFactorInList]].Corner(tBoxPoint)) * allTweenFactors[tweenFactorInList];
                                Point3d newPt = tBoxes[allWhichTweens[tweenFactorInList]].Corner(tBoxPoint) + tweenDirection;
                                tweenTBoxPoints.Add(newPt);
                            }
                            tweenTBox.Set(tweenTBoxPoints);
                            tweenTBoxes.Add(tweenTBox);
                        }
                    }
                    else
                    {
                        List<Curve> tboxPointCurvesSplit = new List<Curve>();
                        for (int tboxPoint = 0; tboxPoint < 8; tboxPoint++)
                        {
                            // The split list starts with parameter 0, then adds the parameter on
                            // the corner curve closest to that corner of each interior box, so the
                            // pieces run from box to box.
                            List<double> allUpTos = new List<double>{ 0 };
                            for (int tBoxInList = 1; tBoxInList < tBoxes.Count - 1; tBoxInList++)
                            {
                                double upTo = 0;
                                tweenTBoxCurves[tboxPoint].ClosestPoint(tBoxes[tBoxInList].Corner(tboxPoint), out upTo);
                                allUpTos.Add(upTo);
                            }
                            // Pieces of all eight corners are stored back to back in one list; the
                            // lookup below relies on each corner giving Count-1 pieces in box
                            // order.
                            Curve[] tboxPointCurveSplit = tweenTBoxCurves[tboxPoint].Split(allUpTos);
                            tboxPointCurvesSplit.AddRange(tboxPointCurveSplit);
                        }
                        for (int tweenFactorInList = 0; tweenFactorInList < factors.Count; tweenFactorInList++)
                        {
                            GH_TwistedBox tweenTBox = new GH_TwistedBox();

                            List<Point3d> tweenTBoxPoints = new List<Point3d>();
                            Point3d tboxPointPointAt = new Point3d();
                            for (int tboxPoint = 0; tboxPoint < 8; tboxPoint++)
                            {
                                // The piece index is corner * (Count-1) + segment: with four
                                // boxes, corner 2 and segment 1, it is 2 * 3 + 1 = 7. Its domain
                                // is reset to [0,1] so the segment factor applies directly.
                                tboxPointCurvesSplit[tboxPoint * (tBoxes.Count - 1) + allWhichTweens[tweenFactorInList]].Domain = domain;
                                // Weighted evaluates by curve parameter, so spacing follows the
                                // curve's parameterization; otherwise the factor is a fraction of
                                // the piece's arc length, which gives even spacing along it.
                                if( isWeighted )
                                {
                                    tboxPointPointAt = tboxPointCurvesSplit[tboxPoint * (tBoxes.Count - 1) + allWhichTweens[tweenFactorInList]].PointAt(allTweenFactors[tweenFactorInList]);
                                }
                                else
                                {
                                    tboxPointPointAt = tboxPointCurvesSplit[tboxPoint * (tBoxes.Count - 1) + allWhichTweens[tweenFactorInList]].PointAtNormalizedLength(allTweenFactors[tweenFactorInList]);
                                }
                                tweenTBoxPoints.Add(tboxPointPointAt);
                            }
                            tweenTBox.Set(tweenTBoxPoints);
                            tweenTBoxes.Add(tweenTBox);
                        }
                    }
                }
                else
                {
                    // Equalized evaluates the whole corner path, so index-style factors are scaled
                    // down to [0,1]: with four boxes, 1.5 becomes 1.5 * 1 / 3 = 0.5.
                    if (isNormalized == false)
                    {
                        double originalA = 0;
                        double originalB = tBoxes.Count - 1;
                        double convertA = 0;
                        double convertB = 1;

                        for (int tweenFactorInList = 0; tweenFactorInList < factors.Count; tweenFactorInList++)
                        {
                            factors[tweenFactorInList] = convertA + (factors[tweenFactorInList] - originalA) * (convertB - convertA) / (originalB - originalA);
                        }
                    }

                    for( int tweenFactorInList = 0; tweenFactorInList < factors.Count; tweenFactorInList++ )
                    {
                        GH_TwistedBox tweenTBox = new GH_TwistedBox();

                        List<Point3d> tweenTBoxPoints = new List<Point3d>();
                        Point3d tweenCurveEvaluationPoint = new Point3d();
                        for (int tboxPoint = 0; tboxPoint < 8; tboxPoint++)
                        {
                            // The same parameter-or-length choice as in the segment branch, but on
                            // the full corner curve, so the tween position is not tied to where
                            // the input boxes sit along the path.
                            if( isWeighted )
                            {
                                tweenCurveEvaluationPoint = tweenTBoxCurves[tboxPoint].PointAt(factors[tweenFactorInList]);
                            }
                            else
                            {
                                tweenCurveEvaluationPoint = tweenTBoxCurves[tboxPoint].PointAtNormalizedLength(factors[tweenFactorInList]);
                            }
                            
                            tweenTBoxPoints.Add(tweenCurveEvaluationPoint);
                        }
                        tweenTBox.Set(tweenTBoxPoints);
                        tweenTBoxes.Add(tweenTBox);
                    }
                }
                // Output is set only on this path, after the single-box check has passed.
                DA.SetDataList(0, tweenTBoxes);
            }
        }
        #endregion

        #region more old schoool GH stuff
        
        /// <summary>
        /// Supplies the toolbar icon from the assembly's embedded resources.
        /// </summary>
        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfTwnThruTBoxsIcon; }
        }

        /// <summary>
        /// Places the component in the secondary group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }
        
        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed identity to match saved definitions to this component,
            // so changing it breaks that link.
            get { return new Guid("b890ca5a-a56e-4acd-906f-4e7d5f075e05"); }
        }
        
        #endregion
    }
}
