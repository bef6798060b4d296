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
    /// Tween through a set of twisted boxes.
    /// </summary>
    public class TweenThroughTwistedBoxes_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Tween Through Twisted Boxes class.
        /// </summary>
        public TweenThroughTwistedBoxes_OBSOLETE_2()
          : base("Tween Through Twisted Boxes", "TwnThruTBoxs",
              "Tween through a set of twisted boxes.",
              "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The list order of the boxes sets the pair that each factor's whole part selects.
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Twisted Boxes", "TB", "Set of twisted boxes to tween through", GH_ParamAccess.list);
            // Whole part = pair index, fractional part = blend, so 2.5 gives the midpoint of boxes
            // 2 and 3. Out-of-range factors are clamped to the end boxes. This version has no
            // normalized option.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Twisted Box at index 0, Index number of last Twisted Box = Twisted Box at last index)" + System.Environment.NewLine + System.Environment.NewLine + "The tween factor range from one twisted box to the next twisted box in the list is:" + System.Environment.NewLine + "Index number of a twisted box = the twisted box at that index, Index number of the next twisted box = the next twisted box in the list, numbers between the twisted box index numbers will be the corresponding tweens." + System.Environment.NewLine + System.Environment.NewLine + "For instance:" + System.Environment.NewLine + "A tween factor of 2.5 will result in a tween twisted box halfway between the twisted box at index 2 and the twisted box at index 3.", GH_ParamAccess.list, 0.5);
            // A value of n from 1 to 3 reads knot style entry n - 1. Any value outside 0..3 is
            // reset to linear.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + System.Environment.NewLine + "1 = Chord" + System.Environment.NewLine + "2 = Square Root" + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Each input factor produces one tween, kept in factor order.
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Tween", "T", "Resulting tween twisted box", GH_ParamAccess.list);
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

            // DECLARE INTEGER DETERMING INTERPOLATE TYPE FOR TWEEN
            // INTEGERS ARE 0, 1, 2 OR 3
            // 0 = Linear Interpolation (DEFAULT)
            // 1 = Chord Interpolation (Uniform Length for Parameters)
            // 2 = Square Root Uniform Interpolation
            // 3 = Uniform Interpolation
            int interpolation_type = 0;

            // ACCESS INTEGER DETERMING INTERPOLATE TYPE FOR TWEEN
            DA.GetData<int>(2, ref interpolation_type);

            // CHECK IF LIST CONTAINS MORE THAN ONE TWISTED BOX
            if (twisted_box_list_input.Count == 1)
            {
                // ADD RUNTIME MESSAGE IF LIST CONTAINS ONLY ONE TWISTED BOX
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Twisted Boxes requires atleast two twisted boxes. Tweens will be null in lists containing only one twisted box.");
            }
            // LIST CONTAINS MORE THAN ONE TWISTED BOX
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

                // DECLARE LIST OF TWISTED BOXES FOR OUTPUT
                List<SquishyXMorphs.GH_TwistedBox> twisted_box_list_output = new List<SquishyXMorphs.GH_TwistedBox>();

                // DECLARE LIST OF INTEGERS TO STORE TWISTED BOX INDEX NUMBERS
                List<int> index_list_test = new List<int>();

                // DECLARE LIST OF DOUBLE TO STORE TWEEN FACTORS
                List<double> tween_factor_list_test = new List<double>();

                // ITERATE ALL FACTORS IN LIST
                for (int i = 0; i < factor_list_input.Count; i++)
                {
                    // DECLARE VARIABLE TO STORE THE SECOND BOX INDEX
                    int second_box_index = 0;

                    // DECLARE VARIABLE TO STORE THE FACTOR OF THE OUTSIDE TWISTED BOX THE TWEEN IS CLOSEST TOO
                    double outside_factor = 0;

                    // CHECK IF FACTOR IS LESS THAN OR EQUAL TO 0
                    if (factor_list_input[i] <= 0)
                    {
                        // SECOND INDEX AND TWEEN FACTOR TO FIRST TWISTED BOX
                        second_box_index = 0;
                        // Factors at or below zero reproduce the first box through pair 0 at blend
                        // 0.
                        outside_factor = 0;
                    }
                    // CHECK IF FACTOR IS GREATER THAN OR EQUAL TO THE MAXIMUM TWISTED BOX INDEX
                    else if (factor_list_input[i] >= twisted_box_list_input.Count - 1)
                    {
                        // SECOND INDEX AND TWEEN FACTOR TO  SECOND LAST TWISTED BOX
                        second_box_index = twisted_box_list_input.Count - 2;
                        // Factors at or above count - 1 reproduce the last box, which keeps index
                        // + 1 inside the list.
                        outside_factor = 1;
                    }
                    // FACTOR IS WITHIN THE LIST
                    else
                    {
                        // INITIALIZE SECOND INDEX BY ROUNDING THE FACTOR
                        second_box_index = (int)Math.Floor(factor_list_input[i]);

                        // INITIALIZE TWEEN FACTOR BY SUBTRACTING SECOND INDEX FROM FACTOR
                        outside_factor = factor_list_input[i] % 1;
                    }

                    // ADD SECOND INDEX TO LIST
                    index_list_test.Add(second_box_index);

                    // ADD TWEEN FACTOR TO LIST
                    tween_factor_list_test.Add(outside_factor);
                }

                // CREATE TWEEN-BETWEEN TWISTED BOXES BASED ON INTERPOLATION TYPE
                // CHECK IF INTERPOLATION TYPE IS LINEAR (DEFAULT) OR LIST CONTAINS ONLY TWO TWISTED BOXES
                if (interpolation_type == 0 || twisted_box_list_input.Count < 3)
                {
                    // ITERATE ALL FACTORS IN LIST
                    for (int i = 0; i < factor_list_input.Count; i++)
                    {
                        // DECLARE VARIABLE TO STORE NEW TWISTED BOX
                        SquishyXMorphs.GH_TwistedBox tween_twisted_box = new SquishyXMorphs.GH_TwistedBox();

                        // DECLARE LIST TO STORE NEW TWISTED BOX CORNER POINTS
                        List<Point3d> tween_point_list = new List<Point3d>();

                        // ITERATE ALL CORNER POINTS IN TWISTED BOX
                        for (int j = 0; j < 8; j++)
                        {
                            // DETERMINE VECTOR BETWEEN POINTS
                            Vector3d box_vector = (twisted_box_list_input[index_list_test[i] + 1].Corner(j) - twisted_box_list_input[index_list_test[i]].Corner(j)) * tween_factor_list_test[i];

                            // DETERMINE POINT FROM VECTOR
                            Point3d box_point = twisted_box_list_input[index_list_test[i]].Corner(j) + box_vector;

                            // ADD POINT TO LIST OF NEW TWISTED BOX CORNER POINTS
                            tween_point_list.Add(box_point);
                        }

                        // SET TWEEN TWISTED BOX CORNER POINTS
                        tween_twisted_box.Set(tween_point_list);

                        // ADD TWEEN TWISTED BOX TO LIST OF TWISTED BOXES FOR OUTPUT
                        twisted_box_list_output.Add(tween_twisted_box);
                    }
                }
                // USE NON LINEAR INTERPOLATION BASED ON INTERPOLATION TYPE
                else
                {
                    // DECLARE CURVE KNOT STYLE LIST
                    List<CurveKnotStyle> curve_knot_style_list = new List<CurveKnotStyle>();

                    // DECLARE CURVE KNOT STYLE FOR LINEAR PARAMETER
                    CurveKnotStyle linear_parameter = CurveKnotStyle.Chord;

                    // DECLARE CURVE KNOT STYLE FOR CHORD PARAMETER
                    CurveKnotStyle chord_parameter = CurveKnotStyle.ChordSquareRoot;

                    // DECLARE CURVE KNOT STYLE FOR UNIFORM PARAMETER
                    CurveKnotStyle uniform_parameter = CurveKnotStyle.Uniform;

                    // ADD CURVE KNOT STYLE ENUMS TO LIST
                    curve_knot_style_list.Add(linear_parameter);
                    // The position in this list is the interpolation type minus one, so the order
                    // must not change.
                    curve_knot_style_list.Add(chord_parameter);
                    // This is the entry for type 3.
                    curve_knot_style_list.Add(uniform_parameter);

                    // DECLARE LIST OF CURVES
                    List<Curve> tween_curve_list = new List<Curve>();

                    // ITERATE FOR EACH CORNER POINT IN TWISTED BOX
                    for (int i = 0; i < 8; i++)
                    {
                        // DECLARE LIST OF CORNER POINTS
                        List<Point3d> corner_point_list = new List<Point3d>();

                        // ITERATE ALL TWISTED BOXES IN LIST
                        for (int j = 0; j < twisted_box_list_input.Count; j++)
                        {
                            // ADD CORNER POINT OF TWISTED BOX TO LIST OF CORNER POINTS
                            corner_point_list.Add(twisted_box_list_input[j].Corner(i));
                        }

                        // CREATE INTERPOLATED CURVE FROM CORNER POINTS OF TWISTED BOX
                        Curve interpolated_curve = Curve.CreateInterpolatedCurve(corner_point_list, 3, curve_knot_style_list[interpolation_type - 1]);

                        // ADD CURVE TO CURVE LIST
                        tween_curve_list.Add(interpolated_curve);
                    }

                    // DECLARE LIST OF MODIFIED TWEEN CURVES
                    List<Curve> tween_modified_curve_list = new List<Curve>();

                    // ITERATE FOR EACH CORNER POINT IN TWISTED BOX
                    for (int i = 0; i < 8; i++)
                    {
                        // DECLARE LIST TO STORE SPLIT FACTORS
                        List<double> split_parameter_list = new List<double>();

                        // ITERATE FOR ALL POINTS IN LIST, SKIPPING FIRST AND LAST
                        for (int j = 1; j < twisted_box_list_input.Count-1; j++)
                        {
                            // DECLARE VARIABLE TO STORE FACTOR
                            double curve_parameter = 0;

                            // CALCULATE CLOSEST POINT ON CURVE AND DETERMINE FACTOR
                            tween_curve_list[i].ClosestPoint(twisted_box_list_input[j].Corner(i), out curve_parameter);

                            // ADD FACTOR TO LIST
                            split_parameter_list.Add(curve_parameter);
                        }

                        // SPLIT CURVE BY FACTORS
                        Curve[] split_points = tween_curve_list[i].Split(split_parameter_list);

                        // ADD SPLIT CURVES TO LIST
                        tween_modified_curve_list.AddRange(split_points);
                    }

                    // ITERATE ALL FACTORS TO CREATE NEW TWISTED BOX
                    for (int i = 0; i < factor_list_input.Count; i++)
                    {
                        // DECLARE VARIABLE TO STORE NEW TWISTED BOX
                        SquishyXMorphs.GH_TwistedBox tween_twisted_box = new SquishyXMorphs.GH_TwistedBox();

                        // DECLARE LIST TO STORE NEW TWISTED BOX CORNER POINTS
                        List<Point3d> tween_point_list = new List<Point3d>();

                        // ITERATE ALL CORNER POINTS IN TWISTED BOX
                        for (int j = 0; j < 8; j++)
                        {
                            // DECLARE DOMAIN INTERVAL
                            Interval curve_domain = new Interval(0, 1);

                            // SET DOMAIN FOR MODIFIED CURVE
                            tween_modified_curve_list[(j * (twisted_box_list_input.Count - 1)) + index_list_test[i]].Domain = curve_domain;

                            // DETERMINE POINT BASED ON FACTOR
                            Point3d box_point = tween_modified_curve_list[(j * (twisted_box_list_input.Count - 1)) + index_list_test[i]].PointAtNormalizedLength(tween_factor_list_test[i]);

                            // ADD POINT TO LIST OF POINTS FOR NEW TWISTED BOX
                            tween_point_list.Add(box_point);
                        }

                        // SET TWEEN TWISTED BOX CORNER POINTS
                        tween_twisted_box.Set(tween_point_list);

                        // ADD TWEEN TWISTED BOX TO LIST FOR OUTPUT
                        twisted_box_list_output.Add(tween_twisted_box);
                    }
                }

                // SET DATA TREE FOR OUTPUT
                DA.SetDataList(0, twisted_box_list_output);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            // The icon resource is shared with the other Tween Through version.
            get { return Properties.Resources.PfTwnThruTBoxsIcon; }
        }
        /// <summary>
        /// Gets the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this ID, so changing it breaks them.
            get { return new Guid("914b5a2f-875e-4eca-95e2-eb389fd6908b"); }
        }

        /// <summary>
        /// This component is hidden from the toolbar but still available to files that already
        /// contain it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden and obscure are combined flags.
                return GH_Exposure.hidden | GH_Exposure.obscure;
            }
        }
    }
}
