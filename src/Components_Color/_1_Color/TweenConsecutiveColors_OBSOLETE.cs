using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Color._1_Color
{
    /// <summary>
    /// Hidden component that tweens every consecutive pair of colors by every factor, giving
    /// (Count-1) × factors outputs in pair-major order.
    /// </summary>
    public class TweenConsecutiveColors_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenConsecutiveColors_OBSOLETE class.
        /// </summary>
        public TweenConsecutiveColors_OBSOLETE()
          : base("Tween Consecutive Colors", "TwnConCols", "Tween consecutively between a set of colors.", "Braravel", "Color")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "C", "Set of colors to tween between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Color at C, 1.0 = Color at C +1)", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Tween the transparencies (alpha values) of the colors", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Tween", "T", "Resulting tween colors", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<Color> colors = new List<Color>();
            DA.GetDataList(0, colors);

            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);

            int interpolationType = 0;
            DA.GetData(2, ref interpolationType);

            bool tweenAlpha = false;
            DA.GetData(3, ref tweenAlpha);

            List<Color?> tweenColors = new List<Color?>();

            // A single color adds one null, and because the pair loops run zero times, that null
            // is the whole output; an empty list gives an empty output.
            if (colors.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Consecutive Colors requires atleast two colors. Tweens will be null in lists containing only one color.");

                tweenColors.Add(null);
            }

            /// Check valid interpolation values 
            if (interpolationType < 0 || interpolationType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolationType = 0;
            }

            /// Restrict tween factor value range
            for (int f = 0; f < factors.Count; f++)
            {
                if (factors[f] < 0.0)
                {
                    factors[f] = 0.0;
                }
                if (factors[f] > 1.0)
                {
                    factors[f] = 1.0;
                }
            }

            /// Linear tween algorithm 
            if (interpolationType == 0 || colors.Count < 3)
            {
                for (int c = 0; c < colors.Count - 1; c++)
                {
                    for (int f = 0; f < factors.Count; f++)
                    {
                        int aStart = colors[c].A;
                        int rStart = colors[c].R;
                        int gStart = colors[c].G;
                        int bStart = colors[c].B;

                        int aEnd = colors[c + 1].A;
                        int rEnd = colors[c + 1].R;
                        int gEnd = colors[c + 1].G;
                        int bEnd = colors[c + 1].B;

                        int a = 255;
                        if (tweenAlpha)
                        {
                            // Convert.ToInt32 rounds halves to the even value.
                            a = Convert.ToInt32(aStart + (factors[f] * (aEnd - aStart)));
                        }

                        int r = Convert.ToInt32(rStart + (factors[f] * (rEnd - rStart)));
                        int g = Convert.ToInt32(gStart + (factors[f] * (gEnd - gStart)));
                        int b = Convert.ToInt32(bStart + (factors[f] * (bEnd - bStart)));

                        Color tween = Color.FromArgb(a, r, g, b);
                        tweenColors.Add(tween);
                    }
                }
            }

            /// Advanced tween algorithm 
            else
            {
                /// Create a curve through the color points
                List<Point3d> points = new List<Point3d>();
                for (int c = 0; c < colors.Count; c++)
                {
                    int r = colors[c].R;
                    int g = colors[c].G;
                    int b = colors[c].B;
                    // Each color becomes a point with R, G and B as X, Y and Z; alpha is blended
                    // separately.
                    Point3d pt = new Point3d(r, g, b);
                    points.Add(pt);
                }

                /// Select interpolation type
                List<CurveKnotStyle> curveKnotStyle = new List<CurveKnotStyle>();
                CurveKnotStyle chord = CurveKnotStyle.Chord;
                CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle uniform = CurveKnotStyle.Uniform;

                curveKnotStyle.Add(chord);
                curveKnotStyle.Add(sqrt);
                curveKnotStyle.Add(uniform);

                /// Create curve 
                Curve interpolatedCurve = Curve.CreateInterpolatedCurve(points, 3, curveKnotStyle[interpolationType - 1]);

                /// Get existing color points on the curve and find their parameters on the curve 
                List<double> existingColorParameters = new List<double>() { interpolatedCurve.Domain.T0 };

                // Splitting only at inner colors that differ from the previous color gives one
                // piece for each pair of differing colors. Each color is looked for after the
                // previous split, so a color that repeats an earlier one is not found there. The
                // start parameter cuts a closed curve (last color equal to the first) at its seam.
                double previousT = interpolatedCurve.Domain.T0;
                for (int c = 1; c < colors.Count - 1; c++)
                {
                    if (points[c] == points[c - 1])
                    {
                        continue;
                    }
                    double t = 0;
                    interpolatedCurve.Trim(previousT, interpolatedCurve.Domain.T1).ClosestPoint(points[c], out t);
                    existingColorParameters.Add(t);
                    previousT = t;
                }

                /// Split curve at the parameters of existing color points
                Curve[] moarCurves = interpolatedCurve.Split(existingColorParameters);
                if (moarCurves == null || moarCurves.Length == 0)
                {
                    moarCurves = new Curve[] { interpolatedCurve };
                }

                int piece = 0;
                for (int c = 0; c < colors.Count - 1; c++)
                {
                    bool samePoint = points[c] == points[c + 1];
                    for (int f = 0; f < factors.Count; f++)
                    {
                        /// Evaluation is from the range of 0 to 1 and it's not weighted
                        Interval interval = new Interval(0.0, 1.0);

                        Point3d tweenColor_Brep = points[c];
                        if (!samePoint)
                        {
                            // The domain is reset on every factor even though the piece does not
                            // change within the inner loop.
                            moarCurves[piece].Domain = interval;

                            /// Evaluation is normalized 
                            tweenColor_Brep = moarCurves[piece].PointAtNormalizedLength(factors[f]);
                        }

                        int a = 255;
                        if (tweenAlpha)
                        {
                            int aStart = colors[c].A;
                            int aEnd = colors[c + 1].A;
                            a = Convert.ToInt32(aStart + (factors[f] * (aEnd - aStart)));
                        }

                        int r2 = Convert.ToInt32(tweenColor_Brep.X);
                        int g2 = Convert.ToInt32(tweenColor_Brep.Y);
                        int b2 = Convert.ToInt32(tweenColor_Brep.Z);

                        // Each channel is clamped to 0..255 because the interpolated curve may
                        // leave the RGB cube.
                        r2 = r2 > 255 ? 255 : r2;
                        r2 = r2 < 0 ? 0 : r2;
                        g2 = g2 > 255 ? 255 : g2;
                        g2 = g2 < 0 ? 0 : g2;
                        b2 = b2 > 255 ? 255 : b2;
                        b2 = b2 < 0 ? 0 : b2;

                        Color tween = Color.FromArgb(a, r2, g2, b2);
                        tweenColors.Add(tween);
                    }
                    if (!samePoint)
                    {
                        piece++;
                    }
                }
            }

            DA.SetDataList(0, tweenColors);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnConColsIcon;
               
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("6f255502-022a-4f8b-83ea-b1b4c143f69b"); }
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
