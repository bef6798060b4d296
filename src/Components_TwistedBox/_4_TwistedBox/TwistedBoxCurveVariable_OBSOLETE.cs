/*
 * Builds a chain of connected twisted boxes along one curve, with its own size and rotation at
 * each division parameter. SolveInstance reads the curve and four index-aligned lists and checks
 * that their counts match. It then computes a perpendicular frame at each parameter and places a
 * centred, rotated rectangle on each frame. Each pair of neighbouring rectangles becomes one
 * eight-corner box, so n parameters give n-1 boxes.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino.Geometry;
using SquishyXMorphs;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Represents the OBSOLETE TwistedBoxCurveVariable component
    /// </summary>
    public class TwistedBoxCurveVariable_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Passes the display name, nickname, description, tab and panel to GH_Component.
        /// </summary>
        public TwistedBoxCurveVariable_OBSOLETE()
            : base(
                "Twisted Box Curve Variable",
                "TBoxCrvVar",
                "Create connected twisted boxes along a curve from domain dividing parameters, with variable sizes and rotations.",
                "Braravel",
                "Twisted Box"
                )
        {
        }


        // Registers all the input parameters for this component
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted boxes along", GH_ParamAccess.item);
            // The 31 evenly spaced defaults from 0 to 1 match the 31 defaults of Sizes X, Sizes Y
            // and Rotations, so the component works unconnected. Any user list must keep all four
            // counts equal, or SolveInstance reports errors instead of building boxes.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along curve {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, 0.033333, 0.066667, 0.1, 0.133333, 0.166667, 0.2, 0.233333, 0.266667, 0.3, 0.333333, 0.366667, 0.4, 0.433333, 0.466667, 0.5, 0.533333, 0.566667, 0.6, 0.633333, 0.666667, 0.7, 0.733333, 0.766667, 0.8, 0.833333, 0.866667, 0.9, 0.933333, 0.966667, 1 });
            pManager.AddBooleanParameter("Normalized", "N", "If True, the parameters {t} input is used as normalized lengths (0.5 = Curve middle)." + Environment.NewLine + "If False, the parameters {t} input is used as curve parameters. (0.5 = Domain middle).", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Sizes X", "X", "A list of sizes for the twisted box curve {x} dimensions at every division parameter {t}", GH_ParamAccess.list, new List<double> { 1, 1.1, 1.2, 1.3, 1.4, 1.5, 1.6, 1.7, 1.8, 1.9, 2, 2.1, 2.2, 2.3, 2.4, 2.5, 2.6, 2.7, 2.8, 2.9, 3, 3.1, 3.2, 3.3, 3.4, 3.5, 3.6, 3.7, 3.8, 3.9, 4.0 });
            pManager.AddNumberParameter("Sizes Y", "Y", "A list of sizes for the twisted box curve {y} dimensions at every division parameter {t}", GH_ParamAccess.list, new List<double> { 1.0, 1.0333, 1.0666, 1.0999, 1.332, 1.665, 1.998, 1.2331, 1.2664, 1.2997, 1.333, 1.3663, 1.3996, 1.4329, 1.4662, 1.4995, 1.5328, 1.5661, 1.5994, 1.6327, 1.666, 1.6993, 1.7326, 1.7659, 1.7992, 1.8325, 1.8658, 1.8991, 1.9324, 1.9657, 1.999 });
            // Defaults step by 12 degrees from 0 to 360, one full turn over the curve.
            pManager.AddNumberParameter("Rotations", "R", "A list of rotations around curve for the twisted box curve at every division parameter {t}, in degrees", GH_ParamAccess.list, new List<double> { 0, 12, 24, 36, 48, 60, 72, 84, 96, 108, 120, 132, 144, 156, 168, 180, 192, 204, 216, 228, 240, 252, 264, 276, 288, 300, 312, 324, 336, 348, 360 });
        }


        // Registers all the output parameters for this component
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output uses the custom twisted box parameter so downstream components receive
            // GH_TwistedBox items.
            Parameter_TwistedBox tbox_param1 = new Parameter_TwistedBox();
            pManager.AddParameter(tbox_param1, "Twisted Boxes", "TB", "Resulting twisted boxes along curve", GH_ParamAccess.list);
        }


        // This is the method that actually does the work.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //LETS GET THE INPUT DATA FROM GRASSHOPPER FIRST
            //Get the input data from Grasshopper first
            GH_Curve gh_crv = null;
            // A missing or invalid curve ends the method before any output is set.
            if (!DA.GetData(0, ref gh_crv)) { return; }
            if (!gh_crv.IsValid) { return; }
            Curve region = null;
            gh_crv.CastTo(out region);
            DA.GetData(0, ref region);

            List<double> tList_input = new List<double>();
            DA.GetDataList(1, tList_input);
            bool normalizedlength = false;
            DA.GetData(2, ref normalizedlength);

            List<double> sizeX = new List<double>();
            List<double> sizeY = new List<double>();
            List<double> rotations = new List<double>();

            // Entry i of each of these lists describes the rectangle at t[i].
            DA.GetDataList(3, sizeX);
            DA.GetDataList(4, sizeY);
            DA.GetDataList(5, rotations);
            //
            if (!(tList_input.Count == sizeX.Count && tList_input.Count == sizeY.Count) || !(tList_input.Count == rotations.Count))
            {
                // Each mismatched list adds its own error, so several messages can appear at once;
                // this branch sets no output.
                if (!(tList_input.Count == sizeX.Count))
                { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of {x} sizes to {t} curve division parameters."); }
                if (!(tList_input.Count == sizeY.Count))
                { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of {y} sizes to {t} curve division parameters."); }
                if (!(tList_input.Count == rotations.Count))
                { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of rotations to {t} curve division parameters."); }
            }
            else
            {
                // Inserting 0 if user's list starts with one number
                if (tList_input.Count == 1) { tList_input.Insert(0, 0.0); sizeX.Insert(0, sizeX[0]); sizeY.Insert(0, sizeY[0]); rotations.Insert(0, rotations[0]); }

                // After the single-value case above, a lone t such as {0.5} has become {0, 0.5},
                // with its size and rotation duplicated, so one box spans from the curve start to
                // 0.5.
                List<GH_TwistedBox> TwistedBoxCrvList = new List<GH_TwistedBox>();

                Interval iStd = new Interval(0, 1);
                // Reparameterizing the curve itself to 0..1 lets non-normalized t values act as
                // fractions of its domain.
                region.Domain = iStd;

                bool invertList = false;
                // Only the first and last values are compared to decide the order; invertList
                // records the flip so the frames can be put back in input order later.
                if (tList_input[0] > tList_input[tList_input.Count - 1]) { tList_input.Reverse(); invertList = true; } //reverses list if given parameters are in descending order

                List<double> toNormalized = new List<double>();
                if (normalizedlength == true)
                {
                    // input values are a normalized length
                    double[] normal = tList_input.ToArray();
                    // Converts each fraction of total arc length into a curve parameter. For
                    // example, 0.5 becomes the parameter at half the curve's length, which can
                    // differ from 0.5 on an unevenly parameterized curve.
                    double[] lengths = region.NormalizedLengthParameters(normal, GH_Component.DocumentTolerance());
                    toNormalized.AddRange(lengths);
                }
                else
                {
                    // input values are the same as the actual domain
                    toNormalized.AddRange(tList_input);
                }

                // removeFrame records whether an extra start parameter was added, so that its
                // frame can be dropped and the frames stay one-to-one with the t values.
                bool removeFrame = false;
                if (toNormalized[0] > 0) { toNormalized.Insert(0, 0); removeFrame = true; } // this guarantees a frame is created at start of curve

                // Returns one plane per parameter, with its Z axis along the curve, so rectangles
                // built in each frame's XY plane lie across the curve.
                Plane[] frames = region.GetPerpendicularFrames(toNormalized);
                List<Plane> frames_List = frames.ToList();

                // Drops the frame added at parameter 0, leaving one frame per t value.
                if (removeFrame) { frames_List.RemoveAt(0); }

                if (invertList) { frames_List.Reverse(); } // reverse order so that twisted box cage is created in correct order

                List<Rectangle3d> RectList = new List<Rectangle3d>();
                for (int i = 0; i < frames_List.Count; i++)
                {
                    // These intervals centre the rectangle on the frame origin; a sizeX of 2 gives
                    // x from -1 to 1.
                    Interval xsize = new Interval((sizeX[i] / 2) * -1, sizeX[i] / 2);
                    Interval ysize = new Interval((sizeY[i] / 2) * -1, sizeY[i] / 2);
                    Rectangle3d rect = new Rectangle3d(frames_List[i], xsize, ysize);
                    // Turns the rectangle about the frame's Z axis through its origin; degrees
                    // become radians, so 90 gives pi/2. Index i reads the size and rotation lists
                    // in step with the frames.
                    rect.Transform(Rhino.Geometry.Transform.Rotation(rotations[i] * (Math.PI / 180.0), frames_List[i].ZAxis, frames_List[i].Origin));
                    RectList.Add(rect);
                }

                // Each pair of neighbouring rectangles makes one box, so n rectangles give n-1
                // boxes; with one rectangle the loop does not run.
                for (int i = 0; i < RectList.Count - 1; i++)
                {
                    List<Point3d> newPoints = new List<Point3d>();
                    List<Point3d> newPoints2 = new List<Point3d>();

                    // A closed rectangle converted to NURBS repeats its first point as the last
                    // control point, so indices 0-3 are its four distinct corners in order around
                    // it.
                    for (int j = 0; j < 4; j++)
                    {
                        newPoints.Add(RectList[i + 1].ToNurbsCurve().Points[j].Location);
                        newPoints2.Add(RectList[i].ToNurbsCurve().Points[j].Location);
                    }

                    // Corners 0-3 come from the earlier rectangle and 4-7 from the later one, so
                    // corner k and corner k+4 are matching corners of the two rectangles.
                    List<Point3d> newPoints3 = new List<Point3d>();
                    newPoints3.AddRange(newPoints2);
                    newPoints3.AddRange(newPoints);

                    GH_TwistedBox gh_tbox = new GH_TwistedBox(newPoints3);
                    TwistedBoxCrvList.Add(gh_tbox);
                }

                // Now lets preview them for an update!
                List<GH_TwistedBox> TwistedBoxCrvPreview_List = new List<GH_TwistedBox>();
                // Each box is rebuilt from its eight corners into a new GH_TwistedBox, and these
                // copies are what the output receives.
                for (int i = 0; i < TwistedBoxCrvList.Count; i++)
                {
                    List<Point3d> newPoints = new List<Point3d>();

                    newPoints.Add(TwistedBoxCrvList[i].Corner(0));
                    newPoints.Add(TwistedBoxCrvList[i].Corner(1));
                    newPoints.Add(TwistedBoxCrvList[i].Corner(2));
                    newPoints.Add(TwistedBoxCrvList[i].Corner(3));
                    newPoints.Add(TwistedBoxCrvList[i].Corner(4));
                    newPoints.Add(TwistedBoxCrvList[i].Corner(5));
                    newPoints.Add(TwistedBoxCrvList[i].Corner(6));
                    newPoints.Add(TwistedBoxCrvList[i].Corner(7));

                    GH_TwistedBox gh_tbox = new GH_TwistedBox(newPoints);
                    TwistedBoxCrvPreview_List.Add(gh_tbox);
                }

                //finally, let send the output to Grasshopper
                DA.SetDataList(0, TwistedBoxCrvPreview_List);

            }
        }

        protected override System.Drawing.Bitmap Icon => Resources.PfTBoxCrvVarIcon;

        /// <summary>
        /// Hidden keeps the component out of the toolbar panels, while definitions that already
        /// contain it can still load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Grasshopper finds this component in saved definitions by this GUID, so it must not
        /// change.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("666d1381-234d-4b8a-9fbb-f5a8008787a2"); } }
    }
}
