/*
 * Builds a chain of eight-cornered boxes along a curve. Each input value becomes a point on the
 * curve, a rectangle is placed in the plane perpendicular to the curve there, and each pair of
 * neighbouring rectangles is joined into one box. Values are first turned into curve parameters,
 * either as given or from fractions of arc length depending on the Weighted input. Those
 * parameters then become perpendicular frames, and the frames become rectangles sized by the X and
 * Y domains and turned by the two rotation angles. Before output, every box is rebuilt with its
 * corners in a fixed new order, so two or more values give one box fewer than there are values.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System.Drawing;
using Braravel.Properties;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxCurve : GH_Component
    {
        public TwistedBoxCurve() : base("Twisted Box Curve", "TBoxCrv",
            "Create connected twisted boxes along a curve from domain dividing parameters.",
            "Braravel", "Twisted Box")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted boxes along", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Size X", "X", "Domain size of the twisted box curve {x} dimension", GH_ParamAccess.item, new Interval(-.5, .5));
            pManager.AddIntervalParameter("Size Y", "Y", "Domain size of the twisted box curve {y} dimension", GH_ParamAccess.item, new Interval(-.5, .5));
            // The default list holds 31 values from 0 to 1 in steps of about 1/30, giving 31
            // rectangles and therefore 30 boxes.
            pManager.AddNumberParameter("Parameters T", "t",
                "Division parameters along curve {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine +
                "For best results parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0, 0.033333, 0.066667, 0.1, 0.133333, 0.166667, 0.2, 0.233333, 0.266667, 0.3, 0.333333, 0.366667, 0.4, 0.433333, 0.466667, 0.5, 0.533333, 0.566667, 0.6, 0.633333, 0.666667, 0.7, 0.733333, 0.766667, 0.8, 0.833333, 0.866667, 0.9, 0.933333, 0.966667, 1 });
            pManager.AddBooleanParameter("Weighted", "W",
                "If True, parameters {t} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Rotation 1", "R¹",
                "Rotation of the twisted box curve around the twisted box centers, in degrees",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Rotation 2", "R²",
                "Rotation of the twisted box curve around the curve, in degrees" + Environment.NewLine +
                "(if the twisted box curve is centered on the curve the effect will look the same as rotation 1)",
                GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted boxes along curve", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gH_curve = null;
            // With no curve connected, or an invalid one, the method returns before setting any
            // output.
            if (!DA.GetData(0, ref gH_curve)) return;
            if (!gH_curve.IsValid) return;
            Curve curve = null;
            gH_curve.CastTo(out curve);

            DA.GetData(0, ref curve);

            Interval intervalX = new Interval();
            DA.GetData(1, ref intervalX);

            Interval intervalY = new Interval();
            DA.GetData(2, ref intervalY);

            List<double> parameters = new List<double>();
            DA.GetDataList(3, parameters);

            bool weight = false;
            DA.GetData(4, ref weight);

            double r1 = 0;
            DA.GetData(5, ref r1);

            double r2 = 0;
            DA.GetData(6, ref r2);

            List<GH_TwistedBox> Boxes = new List<GH_TwistedBox>();

            // A zero-width X or Y domain would give a flat rectangle, so either case only reports
            // an error and leaves the output unset.
            if (intervalX.IsSingleton)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Size X domain start and end cannot be the same number.");
            }

            else if (intervalY.IsSingleton)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Size Y domain start and end cannot be the same number.");
            }

            else
            {
                // A single value is paired with a leading 0 so that one box results: [0.4] becomes
                // [0, 0.4], a box from the curve start to the point at 0.4; a lone 0 becomes [0,
                // 0], two equal rectangles.
                if (parameters.Count == 1)
                {
                    parameters.Insert(0, 0);
                }

                var currentDomain = new Interval(0, 1);
                // Resetting the domain to 0..1 lets the same 0..1 values serve as curve parameters
                // in the weighted branch and in the frame lookups below; it changes the domain of
                // the curve object read from the input.
                curve.Domain = currentDomain;
                List<double> normalizedParameters = new List<double>();

                for (int i = 0; i < parameters.Count; i++)
                {
                    // When Weighted is true each value is used as a curve parameter as it stands,
                    // so spacing follows the curve's own parameterization; otherwise it is read as
                    // a fraction of arc length and converted to the matching parameter.
                    if (weight == true)
                    {
                        normalizedParameters.Add(parameters[i]);
                    }

                    else
                    {
                        double normalizedParameter = 0;
                        List<double> paramSearch = new List<double>();

                        // NormalizedLengthParameters is given a two-entry array and only the entry
                        // for this value is kept: 0 is paired with 1 and read from slot 0, any
                        // other value is paired with 0 and read from slot 1, so the two entries
                        // are never both 0.
                        if (parameters[i] == 0)
                        {
                            paramSearch.Add(parameters[i]);
                            paramSearch.Add(1);
                            double[] searchResult = curve.NormalizedLengthParameters(paramSearch.ToArray(), DocumentTolerance());
                            normalizedParameter = searchResult[0];
                        }

                        else
                        {
                            paramSearch.Add(0);
                            paramSearch.Add(parameters[i]);
                            double[] searchResult = curve.NormalizedLengthParameters(paramSearch.ToArray(), DocumentTolerance());
                            normalizedParameter = searchResult[1];
                        }

                        normalizedParameters.Add(normalizedParameter);
                    }
                }

                List<Plane> CrvFrames = new List<Plane>();

                for (int i = 0; i < normalizedParameters.Count; i++)
                {
                    List<double> paramSearch = new List<double>();
                    Plane f = new Plane();

                    // GetPerpendicularFrames uses the same pairing: it computes a frame for this
                    // parameter together with one curve end, and only the frame for this parameter
                    // is kept, so each frame is found apart from its neighbours.
                    if (normalizedParameters[i] == 0)
                    {
                        paramSearch.Add(normalizedParameters[i]);
                        paramSearch.Add(1);
                        Plane[] searchResult = curve.GetPerpendicularFrames(paramSearch);
                        f = searchResult[0];
                    }

                    else
                    {
                        paramSearch.Add(0);
                        paramSearch.Add(normalizedParameters[i]);
                        Plane[] searchResult = curve.GetPerpendicularFrames(paramSearch);
                        f = searchResult[1];
                    }

                    CrvFrames.Add(f);
                }

                List<Rectangle3d> Rectangles = new List<Rectangle3d>();

                for (int i = 0; i < CrvFrames.Count; i++)
                {
                    // Each rectangle lies in its frame's plane and spans intervalX along the frame
                    // X axis and intervalY along its Y axis, both measured from the curve point.
                    Rectangle3d rect = new Rectangle3d(CrvFrames[i], intervalX, intervalY);
                    // Rotation 1 turns the rectangle about the curve tangent (the frame Z axis)
                    // through the rectangle's own center; degrees become radians by π/180, so 90
                    // becomes about 1.5708.
                    rect.Transform(Transform.Rotation(Math.PI / 180.0 * r1, CrvFrames[i].ZAxis, rect.Center));
                    // Rotation 2 then turns it about the same axis through the curve point; with
                    // the default −0.5..0.5 domains the center and the curve point coincide, so
                    // the two angles simply add.
                    rect.Transform(Transform.Rotation(Math.PI / 180.0 * r2, CrvFrames[i].ZAxis, CrvFrames[i].Origin));
                    Rectangles.Add(rect);
                }

                // Consecutive rectangles i and i + 1 form one box, so the loop stops one short;
                // with fewer than two rectangles no box is made and an empty list is output.
                for (int i = 0; i < Rectangles.Count - 1; i++)
                {
                    List<Point3d> botPoints = new List<Point3d>();
                    List<Point3d> topPoints = new List<Point3d>();

                    for (int j = 0; j < 4; j++)
                    {
                        // The first four control points of the rectangle's closed NURBS curve are
                        // its corners in order; the fifth repeats the first and is not read.
                        botPoints.Add(Rectangles[i + 1].ToNurbsCurve().Points[j].Location);
                        topPoints.Add(Rectangles[i].ToNurbsCurve().Points[j].Location);
                    }

                    List<Point3d> boxPoints = new List<Point3d>();
                    // Corners of rectangle i come first and those of rectangle i + 1 follow, so
                    // the first four box points lie at the earlier curve position.
                    boxPoints.AddRange(topPoints);
                    boxPoints.AddRange(botPoints);

                    GH_TwistedBox b = new GH_TwistedBox(boxPoints);
                    Boxes.Add(b);
                }

                List<GH_TwistedBox> BoxesSorted = new List<GH_TwistedBox>();

                // Each box is rebuilt from its own corners taken in the order 0, 3, 7, 4, 1, 2, 6,
                // 5, and only these rebuilt boxes are output.
                for (int i = 0; i < Boxes.Count; i++)
                {
                    List<Point3d> sortedPoints = new List<Point3d>();
                    sortedPoints.Add(Boxes[i].Corner(0));
                    sortedPoints.Add(Boxes[i].Corner(3));
                    sortedPoints.Add(Boxes[i].Corner(7));
                    sortedPoints.Add(Boxes[i].Corner(4));
                    sortedPoints.Add(Boxes[i].Corner(1));
                    sortedPoints.Add(Boxes[i].Corner(2));
                    sortedPoints.Add(Boxes[i].Corner(6));
                    sortedPoints.Add(Boxes[i].Corner(5));

                    GH_TwistedBox box = new GH_TwistedBox(sortedPoints);
                    BoxesSorted.Add(box);
                }

                DA.SetDataList(0, BoxesSorted);
            }
        }
        protected override Bitmap Icon { get { return Resources.PfTBoxCrvIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("c375eed0-372f-41c0-891d-2e6700071efa"); } }
    }
}
