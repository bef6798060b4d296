using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._2_TwistedBox
{
    /// <summary>
    /// Tween consecutively between a set of twisted boxes.
    /// </summary>
    public class TweenConsecutiveTwistedBoxes : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Tween Consecutive Twisted Boxes class.
        /// </summary>
        public TweenConsecutiveTwistedBoxes()
          : base("Tween Consecutive Twisted Boxes", "TwnConTBoxs",
              "Tween consecutively between a set of twisted boxes.",
              "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Consecutive boxes form pairs, so n boxes give n - 1 segments, or n segments when
            // loopback is on.
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Twisted Boxes", "TB", "Set of twisted boxes to tween between", GH_ParamAccess.list);
            // Every factor is applied within every segment. With 4 boxes and 3 factors, the output
            // is 3 × 3 = 9 boxes, ordered segment by segment.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Twisted Box at TB, 1.0 = Twisted Box at TB +1)", GH_ParamAccess.list, 0.5);
            // Weighting only takes effect on the curved path. The linear branch ignores it and
            // shows a warning instead.
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input twisted box set and the tween path curvature", GH_ParamAccess.item, false);
            // Loopback appends the first box to the end of the list, which adds a closing segment,
            // and it switches to the periodic knot styles.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
            // An even or zero degree is raised by one after taking the absolute value, so 2
            // becomes 3 and 0 becomes 1.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Type 0 builds a polyline path, while types 1 to 3 read the knot style list at index
            // type minus one.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + System.Environment.NewLine + System.Environment.NewLine + "0 = Linear" + System.Environment.NewLine + "1 = Chord" + System.Environment.NewLine + "2 = Square Root" + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output count is segments × factors.
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Tween", "T", "Resulting tween twisted boxes", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // DECLARE INPUT: LIST OF TWISTED BOXES
            List<SquishyXMorphs.GH_TwistedBox> twisted_box_list_input = new List<SquishyXMorphs.GH_TwistedBox>();

            // ACCESS LIST OF TWISTED BOXES
            DA.GetDataList<SquishyXMorphs.GH_TwistedBox>(0, twisted_box_list_input);

            // DECLARE INPUT: LIST OF FACTORS
            List<double> factor_list_input = new List<double>();

            // ACCESS LIST OF FACTORS
            DA.GetDataList<double>(1, factor_list_input);

            // DECLARE INPUT: BOOLEAN DETERMING IF LIST SHOULD BE WEIGHTED ACCORDING TO THE TWISTED BOX LIST AND POLYLINE LENGTHS
            bool weighted = false;

            // ACCESS BOOLEAN DETERMING IF LIST SHOULD BE WEIGHTED ACCORDING TO THE TWISTED BOX LIST AND POLYLINE LENGTHS
            DA.GetData<bool>(2, ref weighted);

            // DECLARE INPUT: BOOLEAN DETERMING IF LIST SHOULD CONTINUE FROM ONE END BACK TO START
            bool loopback = false;

            // ACCESS BOOLEAN DETERMING IF LIST SHOULD CONTINUE FROM ONE END BACK TO START
            DA.GetData<bool>(3, ref loopback);

            // DECLARE INPUT: DEGREE OF CURVATURE 
            // DEFAULT IS A CUBIC CURVE
            // MUST BE A POSITIVE ODD NUMBER
            int curvature_degree = 0;

            // ACCESS DEGREE OF CURVATURE
            DA.GetData<int>(4, ref curvature_degree);

            // DECLARE INTEGER DETERMING INTERPOLATE TYPE FOR TWEEN
            // INTEGERS ARE 0, 1, 2 OR 3
            // 0 = Linear Interpolation (DEFAULT)
            // 1 = Chord Interpolation (Uniform Length for Parameters)
            // 2 = Square Root Uniform Interpolation
            // 3 = Uniform Interpolation
            int interpolation_type = 0;

            // ACCESS INTEGER DETERMING INTERPOLATE TYPE FOR TWEEN
            DA.GetData<int>(5, ref interpolation_type);

            // DECLARE LIST OF TWISTED BOXES FOR OUTPUT
            List<SquishyXMorphs.GH_TwistedBox> twisted_box_list_output = new List<SquishyXMorphs.GH_TwistedBox>();

            // CHECK IF LIST OF POINTS CONTAINS ONLY ONE POINT
            if (twisted_box_list_input.Count == 1)
            {
                // ADD RUNTIME MESSAGE IF LIST CONTAINS ONLY ONE POINT
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Twisted Boxes requires atleast two twisted boxes. Tweens will be null in lists containing only one twisted box.");
                // A single box yields one null output item, which keeps the output list from being
                // empty.
                twisted_box_list_output.Add(null);
            }
            // LIST CONTAINS MORE THAN ONE POINT
            else
            {
                // CHECK IF INTERPOLATE TYPE IS EQUAL TO 0, 1, 2 OR 3
                if (interpolation_type < 0 || interpolation_type > 3)
                {
                    // ADD RUNTIME MESSAGE IF INTERPOLATE TYPE IS NOT EQUAL TO 0, 1, 2 OR 3
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");

                    // SET INTEGER TO 0
                    interpolation_type = 0;
                }

                // ABSOLUTE DEGREE
                curvature_degree = Math.Abs(curvature_degree);

                // ONLY ODD DEGREES ARE SUPPORTED
                if (curvature_degree <= 0 || curvature_degree % 2 == 0)
                {
                    // ADD RUNTIME MESSAGE IF DEGREE IS NOT AN ODD POSITIVE INTEGER
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");

                    // INCREASE DEGREE BY ONE
                    curvature_degree = curvature_degree + 1;
                }

                // CHECK IF WEIGHTED WILL BE USED WITH A LINEAR INTERPOLATION OR WITH A TWO DATA POINT SET
                if (((interpolation_type == 0 || twisted_box_list_input.Count < 3) || curvature_degree == 1) && weighted)
                {
                    // The solve still runs when this warning is shown, and the linear blend is
                    // used without weighting.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                // COPY LIST AND ADD FIRST SET OF CORNER POINTS SO IT LOOPS BACKS AROUND
                if (loopback == true)
                {
                    // This appends a reference to the first box rather than a copy. It must run
                    // before curves are built and before the segment loops, because both use the
                    // extended count.
                    twisted_box_list_input.Add(twisted_box_list_input[0]);
                }

                // DEFINE DOMAIN
                Interval curve_domain = new Interval(0, 1);

                // DECLARE CURVE
                NurbsCurve tween_curve = null;

                // DECLARE LIST OF CURVES FOR EACH CORNER POINT
                List<NurbsCurve> nurbs_curve_list = new List<NurbsCurve>();

                #region CURVE INTERPOLATION
                // CHECK TO SEE IF USING COLLINEAR POINTS OR MORE THAN TWO POINTS WITH CURVATURE TO CREATE A TWEEN PATHS FOR EACH CORNER POINT, 
                if (interpolation_type != 0 || twisted_box_list_input.Count >= 3 || curvature_degree != 1)
                {
                    // CREATE CURVE KNOT STYLE LIST
                    List<CurveKnotStyle> curve_knot_style_list = new List<CurveKnotStyle>();

                    // DECLARE CURVE KNOT STYLE USED FOR CURVES WITHOUT LOOPBACK
                    if (loopback == false)
                    {
                        // DECLARE CURVE KNOT STYLE FOR LINEAR PARAMETER
                        CurveKnotStyle linear_parameter = CurveKnotStyle.Chord;

                        // DECLARE CURVE KNOT STYLE FOR CHORD PARAMETER
                        CurveKnotStyle chord_parameter = CurveKnotStyle.ChordSquareRoot;

                        // DECLARE CURVE KNOT STYLE FOR UNIFORM PARAMETER
                        CurveKnotStyle uniform_parameter = CurveKnotStyle.Uniform;

                        // ADD CURVE KNOT STYLE ENUMS TO LIST
                        curve_knot_style_list.Add(linear_parameter);
                        // Entry order maps type 1 to 0, type 2 to 1 and type 3 to 2.
                        curve_knot_style_list.Add(chord_parameter);
                        // This is the entry for type 3.
                        curve_knot_style_list.Add(uniform_parameter);
                    }
                    // DECLARE CURVE KNOT STYLE USED FOR CURVES WITH LOOPBACK
                    else
                    {
                        // DECLARE CURVE KNOT STYLE FOR LINEAR PARAMETER
                        CurveKnotStyle linear_parameter = CurveKnotStyle.ChordPeriodic;

                        // DECLARE CURVE KNOT STYLE FOR CHORD PARAMETER
                        CurveKnotStyle chord_parameter = CurveKnotStyle.ChordSquareRootPeriodic;

                        // DECLARE CURVE KNOT STYLE FOR UNIFORM PARAMETER
                        CurveKnotStyle uniform_parameter = CurveKnotStyle.UniformPeriodic;

                        // ADD CURVE KNOT STYLE ENUMS TO LIST
                        curve_knot_style_list.Add(linear_parameter);
                        // The periodic styles keep the same index order as the open ones.
                        curve_knot_style_list.Add(chord_parameter);
                        // This is the entry for type 3 with loopback.
                        curve_knot_style_list.Add(uniform_parameter);
                    }

                    // ITERATE FOR EACH CORNER POINT IN TWISTED BOX
                    for (int i = 0; i < 8; i++)
                    {
                        // DECLARE LIST OF CORNER POINTS FOR EACH CORNER OF A TWISTED BOX
                        List<Point3d> corner_point_list = new List<Point3d>();

                        // ITERATE TWISTED BOXES IN LIST
                        for (int j = 0; j < twisted_box_list_input.Count; j++)
                        {
                            // ADD CORNER POINT OF TWISTED BOX TO LIST OF CORNER POINTS FOR ALL CORNERS OF A TWISTED BOX
                            corner_point_list.Add(twisted_box_list_input[j].Corner(i));
                        }

                        // LINEAR INTERPOLATION
                        if (interpolation_type == 0)
                        {
                            // CONVERT TO POLYLINE
                            Polyline test_poly = new Polyline(corner_point_list);

                            // CONVERT TO NURBS CURVE
                            tween_curve = test_poly.ToNurbsCurve();
                        }
                        // OTHER NON-LINEAR INTERPOLATION
                        else
                        {
                            // CREATE INTERPOLATED CURVE FROM CORNER POINTS OF TWISTED BOX
                            Curve interpolated_curve = Curve.CreateInterpolatedCurve(corner_point_list, curvature_degree, curve_knot_style_list[interpolation_type - 1]);

                            // INTERPOLATED CURVES, WHICH ARE TYPICALLY POLYCURVES, MUST BE CONVERTED TO NURBS CURVES
                            tween_curve = interpolated_curve.ToNurbsCurve();
                        }

                        // ADJUST DOMAIN
                        tween_curve.Domain = curve_domain;

                        // ADD CURVE TO NURBS CURVE LIST
                        nurbs_curve_list.Add(tween_curve);
                    }
                }
                #endregion

                #region WEIGHTED BY TWISTED BOX SET AND CURVE LENGTH
                // ITERATE POLYLINES TO CREATE TWEEN BETWEEN TWISTED BOXES
                // POINTS ARE EQUALLY DISTRIBUTED IF TWISTED BOX LIST DOES NOT CONTAIN COLLINEAR POINTS
                // WEIGHTS THIER DISTRIBUTION BY THE TWISTED BOX LIST AND POLYLINE LENGTHS IF TWISTED BOX LIST CONTAINS COLLINEAR POINTS
                if ((interpolation_type == 0 || twisted_box_list_input.Count < 3) || curvature_degree == 1)
                {
                    // ITERATE ALL POINTS IN TWISTED BOX LIST
                    for (int i = 0; i < twisted_box_list_input.Count - 1; i++)
                    {
                        // ITERATE ALL FACTORS IN LIST
                        for (int j = 0; j < factor_list_input.Count; j++)
                        {
                            // DECLARE LIST TO STORE NEW TWISTED BOX CORNER POINTS
                            List<Point3d> tween_point_list = new List<Point3d>();

                            // ITERATE ALL CORNER POINTS IN TWISTED BOX
                            for (int k = 0; k < 8; k++)
                            {
                                // DETERMINE VECTOR BETWEEN POINTS
                                Vector3d box_vector = (twisted_box_list_input[i + 1].Corner(k) - twisted_box_list_input[i].Corner(k)) * factor_list_input[j];

                                // DETERMINE POINT FROM VECTOR
                                Point3d box_point = twisted_box_list_input[i].Corner(k) + box_vector;

                                // ADD POINT TO LIST OF NEW TWISTED BOX CORNER POINTS
                                tween_point_list.Add(box_point);
                            }

                            // DEFINE TWEEN TWISTED BOX
                            SquishyXMorphs.GH_TwistedBox tween_twisted_box = new SquishyXMorphs.GH_TwistedBox(tween_point_list);

                            // ADD PT TO LIST
                            twisted_box_list_output.Add(tween_twisted_box);
                        }
                    }
                }
                // CREATE TWEEN BETWEEN TWISTED BOXES USING COLLINEAR POINTS AND CURVATURE
                else
                {
                    // DECLARE LIST OF MODIFIED TWEEN CURVES
                    List<Curve> tween_modified_curve_list = new List<Curve>();

                    // ITERATE FOR EACH CORNER POINT IN TWISTED BOX
                    for (int i = 0; i < 8; i++)
                    {
                        // DECLARE LIST TO STORE SPLIT FACTORS
                        List<double> split_parameter_list = new List<double>() { 0 };

                        // ITERATE FOR ALL POINTS IN LIST, SKIPPING FIRST AND LAST
                        for (int j = 1; j < twisted_box_list_input.Count - 1; j++)
                        {
                            // DECLARE VARIABLE TO STORE FACTOR
                            double curve_parameter = 0;

                            // CALCULATE CLOSEST POINT ON CURVE AND DETERMINE FACTOR
                            nurbs_curve_list[i].ClosestPoint(twisted_box_list_input[j].Corner(i), out curve_parameter);

                            // ADD FACTOR TO LIST
                            split_parameter_list.Add(curve_parameter);
                        }

                        // SPLIT CURVE BY FACTORS
                        Curve[] split_points = nurbs_curve_list[i].Split(split_parameter_list);

                        // ADD SPLIT CURVES TO LIST
                        tween_modified_curve_list.AddRange(split_points);
                    }

                    // ITERATE ALL POINTS IN TWISTED BOX LIST
                    for (int i = 0; i < twisted_box_list_input.Count - 1; i++)
                    {
                        // ITERATE ALL FACTORS IN LIST
                        for (int j = 0; j < factor_list_input.Count; j++)
                        {
                            // DECLARE LIST TO STORE NEW TWISTED BOX CORNER POINTS
                            List<Point3d> tween_point_list = new List<Point3d>();

                            // ITERATE ALL CORNER POINTS IN TWISTED BOX
                            for (int k = 0; k < 8; k++)
                            {
                                // SET DOMAIN FOR MODIFIED CURVE
                                tween_modified_curve_list[k * (twisted_box_list_input.Count - 1) + i].Domain = curve_domain;

                                // DECLARE POINT TO STORE POINT ON CURVE AT FACTOR
                                Point3d box_point = new Point3d();

                                // DETERMINE POINT BASED ON FACTOR AND IF TWEEN IS WEIGHTED
                                if (weighted)
                                {
                                    // WEIGHTED POINTS ARE BASED ON CURVATURE, THE CLUSTERING CLOSER TO MATCH LOCATION OF TWISTED BOX CORNER TO CURVE
                                    box_point = tween_modified_curve_list[k * (twisted_box_list_input.Count - 1) + i].PointAt(factor_list_input[j]);
                                }
                                else
                                {
                                    // FACTORS MUST BE 0 TO 1

                                    // CHECK IF FACTOR IS LESS THAN 0
                                    if (factor_list_input[j] < 0)
                                    {
                                        // The clamp overwrites the shared factor list, so later
                                        // segments and corners see the clamped value.
                                        factor_list_input[j] = 0;
                                    }
                                    // CHECK IF FACTOR IS GREATER THAN 1
                                    else if (factor_list_input[j] > 1)
                                    {

                                        // Clamping to 1 keeps PointAtNormalizedLength within its
                                        // 0..1 range.
                                        factor_list_input[j] = 1;
                                    }
                                    // GET POINT AT NORMALIZED
                                    box_point = tween_modified_curve_list[k * (twisted_box_list_input.Count - 1) + i].PointAtNormalizedLength(factor_list_input[j]);
                                }

                                // ADD POINT TO LIST OF POINTS FOR NEW TWISTED BOX
                                tween_point_list.Add(box_point);
                            }

                            // DEFINE TWEEN TWISTED BOX
                            SquishyXMorphs.GH_TwistedBox tween_twisted_box = new SquishyXMorphs.GH_TwistedBox(tween_point_list);

                            // ADD PT TO LIST
                            twisted_box_list_output.Add(tween_twisted_box);
                        }
                    }
                }
                #endregion

                // SET DATA TREE FOR OUTPUT
                DA.SetDataList(0, twisted_box_list_output);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            // This is the icon resource for the consecutive component.
            get { return Properties.Resources.PfTwnConTBoxsIcon; }
        }

        /// <summary>
        /// Gets the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve to this component by this ID, so it must stay stable.
            get { return new Guid("765d210c-5393-4aa4-9af5-89b4bae1c1d6"); }
        }

        /// <summary>
        /// Gets the exposure for this component
        /// </summary>
        public override GH_Exposure Exposure
        {
            // Secondary exposure places the component in the second toolbar group.
            get
            {
                // This is a single flag, so the component is visible on the toolbar.
                return GH_Exposure.secondary;
            }
        }
    }
}
