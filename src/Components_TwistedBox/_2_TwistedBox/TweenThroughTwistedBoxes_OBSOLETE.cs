/*
 * Builds an older Grasshopper component with the same name and nickname as the list-based tween
 * component. It takes a list of twisted boxes, one factor and an interpolation type, and outputs a
 * single tween box. The factor is an index-style position: its whole part picks the segment
 * between two neighbouring boxes and its fractional part the position inside it. Corners move in
 * straight lines for linear type or fewer than three boxes; otherwise each corner's path is a
 * degree-3 interpolated curve, split at the boxes and evaluated by arc length.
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
    public class TweenThroughTwistedBoxes_OBSOLETE : GH_Component
    {

        #region class constructors

        public TweenThroughTwistedBoxes_OBSOLETE()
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
        /// Declares three inputs that SolveInstance reads back by index 0 to 2, so their order must
        /// stay in step with it.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Parameter_TwistedBox tweenTBoxsList = new Parameter_TwistedBox();
            pManager.AddParameter(tweenTBoxsList, "Twisted Boxes", "TB", "Set of twisted boxes to tween through", GH_ParamAccess.list);

            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Twisted Box at index 0, Index number of last Twisted Box = Twisted Box at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one twisted box to the next twisted box in the list is:" + Environment.NewLine + "Index number of a twisted box = the twisted box at that index, Index number of the next twisted box = the next twisted box in the list, numbers between the twisted box index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween twisted box halfway between the twisted box at index 2 and the twisted box at index 3.", GH_ParamAccess.item, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }
        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox tweenTBox = new Parameter_TwistedBox();
            // Item access means each solve outputs exactly one tween box.
            pManager.AddParameter(tweenTBox, "Tween", "T", "Resulting tween twisted box", GH_ParamAccess.item);
        }
        
        /// <summary>
        /// Reads the inputs, corrects the interpolation type, turns the factor into a segment and
        /// an in-segment position, then builds the eight corners of one tween box.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_TwistedBox> tBoxes = new List<GH_TwistedBox>();
            DA.GetDataList(0, tBoxes);
            double factor = 0;
            DA.GetData(1, ref factor);
            int interp = 0;
            DA.GetData(2, ref interp);
            
            // A single box leaves nothing to tween between, so an error is raised and no output is
            // set.
            if (tBoxes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Twisted Boxes requires atleast two twisted boxes. Tweens will be null in lists containing only one twisted box.");
            }
            else
            {
                // Out-of-range types fall back to 0, so the styles[interp - 1] lookup stays inside
                // its three entries.
                if (interp < 0 || interp > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interp = 0;
                }
                
                int whichTween = 0;
                double tweenFactor = 0.0;

                // Clamps to the start of the first segment or the end of the last one; inside the
                // range, 2.5 gives segment 2 at 0.5. With three boxes, a factor of 5 gives segment
                // 1 at 1.0, which is the last box.
                if (factor <= 0.0)
                {
                    whichTween = 0;
                    tweenFactor = 0.0;
                }
                else if (factor >= tBoxes.Count - 1)
                {
                    whichTween = tBoxes.Count - 2;
                    tweenFactor = 1.0;
                }
                else
                {
                    whichTween = (int)Math.Floor(factor);
                    tweenFactor = factor % 1;
                }

                GH_TwistedBox tweenTBox = new GH_TwistedBox();
                
                if (interp == 0 || tBoxes.Count < 3)
                {
                    List<Point3d> tweenTBoxPoints = new List<Point3d>();
                    for (int tBoxPoint = 0; tBoxPoint < 8; tBoxPoint++)
                    {
                        // Moves each corner from the segment's start box toward the next box by
                        // the in-segment factor.
                        Vector3d tweenDirection = (tBoxes[whichTween + 1].Corner(tBoxPoint) - tBoxes[whichTween].Corner(tBoxPoint)) * tweenFactor;
                        Point3d newPt = tBoxes[whichTween].Corner(tBoxPoint) + tweenDirection;
                        tweenTBoxPoints.Add(newPt);
                    }
                    tweenTBox.Set(tweenTBoxPoints);
                }
                else
                {
                    // Types 1, 2 and 3 map to these styles through interp - 1; only open,
                    // non-periodic styles are used.
                    List<CurveKnotStyle> styles = new List<CurveKnotStyle>();
                    CurveKnotStyle chord = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uni = CurveKnotStyle.Uniform; 
                    
                    styles.Add(chord);
                    styles.Add(sqrt);
                    styles.Add(uni);
                    
                    List<Curve> twinterpTBoxPoints = new List<Curve>();
                    for ( int tBoxPoint = 0; tBoxPoint < 8; tBoxPoint++)
                    {
                        List<Point3d> tBoxPoints = new List<Point3d>();

                        for( int tBoxList = 0; tBoxList < tBoxes.Count; tBoxList++ )
                        {
                            tBoxPoints.Add(tBoxes[tBoxList].Corner(tBoxPoint));
                        }

                        // The degree is fixed at 3 here, unlike the list-based component where it
                        // is an input.
                        Curve tBoxPointCurve = Curve.CreateInterpolatedCurve(tBoxPoints, 3, styles[interp - 1]);
                        twinterpTBoxPoints.Add(tBoxPointCurve);
                    }
                    
                    List<Curve> tweenTBoxCurves = new List<Curve>();
                    for( int tBoxPoint = 0; tBoxPoint < 8; tBoxPoint++ )
                    {
                        List<double> upTos = new List<double>();

                        // Split parameters come from the interior boxes only, so each corner curve
                        // is cut into Count-1 pieces, and the pieces of all eight corners are
                        // stored back to back.
                        for (int tBoxList = 1; tBoxList < tBoxes.Count - 1; tBoxList++)
                        {
                            double upTo = 0;
                            twinterpTBoxPoints[tBoxPoint].ClosestPoint(tBoxes[tBoxList].Corner(tBoxPoint), out upTo);
                            upTos.Add(upTo);
                        }

                        Curve[] tBoxSplit = twinterpTBoxPoints[tBoxPoint].Split(upTos);
                        tweenTBoxCurves.AddRange(tBoxSplit);
                    }

                    List<Point3d> tweenTBoxPoints = new List<Point3d>();
                    for (int tBoxPoint = 0; tBoxPoint < 8; tBoxPoint++)
                    {
                        Interval domain = new Interval(0, 1);
                        // The piece index is corner * (Count-1) + segment: with three boxes,
                        // corner 4 and segment 1, it is 4 * 2 + 1 = 9. Its domain is reset to
                        // [0,1] before evaluation.
                        tweenTBoxCurves[tBoxPoint * (tBoxes.Count - 1) + whichTween].Domain = domain;
                        // Evaluating by fraction of arc length makes equal factor steps give equal
                        // distances along the piece.
                        Point3d unintPtAtTweenFactor = tweenTBoxCurves[tBoxPoint * (tBoxes.Count - 1) + whichTween].PointAtNormalizedLength(tweenFactor);
                        tweenTBoxPoints.Add(unintPtAtTweenFactor);
                    }
                    tweenTBox.Set(tweenTBoxPoints);
                }
                DA.SetData(0, tweenTBox);
            }
        }
        #endregion

        #region more old schoool GH stuff
        
        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfTwnThruTBoxsIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar, while definitions that
            // reference its GUID can still load it.
            get { return GH_Exposure.hidden; }
        }
        
        public override Guid ComponentGuid
        {
            // This GUID differs from the list-based component's, so Grasshopper treats the two as
            // separate components despite the shared name.
            get { return new Guid("8e794a80-08ac-41db-aec8-bced9565d7b9"); }
        }
        
        #endregion
    }
}
