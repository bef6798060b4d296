/*
 * Builds a layered grid of twisted boxes that runs through an ordered set of surfaces, as one
 * Grasshopper component. SolveInstance reads eleven inputs and cleans up the degree, interpolation
 * type and single-value parameter lists. It can resample or refit the surfaces, then converts them
 * to NURBS surfaces with [0,1] domains. For each (u,v) grid node it samples every surface at that
 * node, interpolates a curve through the samples in surface order, and places points along that
 * curve at the {w} values. Eight corner lists built this way share one cell index, and a last loop
 * joins their matching entries into eight-point boxes for the single output.
 */
using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    /// <summary>
    /// Grasshopper component with no fields; all of its work happens in SolveInstance, so each
    /// solve depends only on the values read from its inputs.
    /// </summary>
    public class TwistedBoxThroughSurfaces_OBSOLETE_5 : GH_Component
    {

        /// <summary>
        /// Registers the display name, nickname and description, with "Braravel" as category and
        /// "Twisted Box" as subcategory.
        /// </summary>
        public TwistedBoxThroughSurfaces_OBSOLETE_5()
          : base("Twisted Box Through Surfaces", "TBoxThruSrfs",
              "Create a layered array of connected twisted boxes through a set of surfaces from domain dividing parameters.",
              "Braravel", "Twisted Box")
        {
        }



        /// <summary>
        /// Input indices follow registration order, 0 through 10, and SolveInstance reads them by
        /// those numbers. Reordering or inserting an input therefore means renumbering every
        /// DA.GetData call.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List input. The order of the surfaces sets the direction of {w}, because each column
            // curve passes through its samples from the first surface to the last.
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to create twisted box array through", GH_ParamAccess.list);

            // The default five values split the {u} domain into four spans; a list of n values
            // gives n - 1 box columns in that direction.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domains ({u}0.0 = Surface starts, {u}1.0 = Surface ends)" + System.Environment.NewLine + System.Environment.NewLine +
                "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.00, 0.25, 0.50, 0.75, 1.00 });

            // Same rule as {u}: consecutive values bound each span, so the default gives four
            // spans in {v}.
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domains ({v}0.0 = Surface starts, {v}1.0 = Surface ends)" + System.Environment.NewLine + System.Environment.NewLine +
                "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.00, 0.25, 0.50, 0.75, 1.00 });

            // The default three values give two layers of boxes from the first surface to the
            // last.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters through surfaces {w} domain ({w}0.0 = Surface at S start, {w}1.0 = Surface at S end), unless Normalized is False" + System.Environment.NewLine + System.Environment.NewLine +
                "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.00, 0.50, 1.00 });


            // Chooses the scale of {w}. With the default True the values are read on 0 to 1 and
            // rescaled in SolveInstance. With False they are read as surface indices, so 1.5 falls
            // inside the piece between the second and third surface.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for {w} parameters are ({w}0.0 = Surface at index 0, {w}Index number of last surface = Surface at last index)" + System.Environment.NewLine + System.Environment.NewLine +
                "For best results {w} parameters should be between 0 and the index of the last surface, in numerical order, and non duplicate", GH_ParamAccess.item, true);

            // When True, the {w} points are placed along the whole column curve instead of first
            // picking the piece between two neighbouring surfaces.
            pManager.AddBooleanParameter("Equalized", "E", "If True, parameters {w} distribution is evaluated along the interpolation path without considering the locations of the input surface set", GH_ParamAccess.item, false);

            // Switches between curve-parameter spacing (True) and arc-length spacing (False) when
            // {w} points are placed.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {w} distribution is weighted by the input surface set and the interpolation path curvature", GH_ParamAccess.item, false);

            // SolveInstance turns this into a positive odd number before use.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the {w} interpolation path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Values outside 0 to 3 fall back to 0. Values 1 to 3 pick a knot style by position,
            // so this order has to match the knot style list built in SolveInstance.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {w} interpolation path is interpolated" + System.Environment.NewLine + System.Environment.NewLine +
                "0 = Linear" + System.Environment.NewLine + "1 = Chord" + System.Environment.NewLine + "2 = Square Root" + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);

            // Applied after Point Sample, so both can act on the same surface in one solve.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + System.Environment.NewLine + System.Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.", GH_ParamAccess.item, 0);

            // Rebuilds each surface with this many control points in both directions while keeping
            // its degrees.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + System.Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + System.Environment.NewLine + System.Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// One list output; each item wraps the eight corner points of one cell.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Boxes", "TB", "Resulting twisted box array through surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs in one pass: read and clean inputs, prepare the surfaces, rescale {w}, build the
        /// eight corner lists, then join them into boxes. Every corner list is filled in the same
        /// nested order (u outer, v middle, w inner). That shared order is what lets the final loop
        /// take index i from all eight lists for one box.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If an input holds no data, GetData returns false and leaves the local at the value
            // set just before it. These initial values are therefore fallbacks behind the
            // registered defaults.
            List<Surface> surfaces = new List<Surface>();
            DA.GetDataList(0, surfaces);
            List<double> lenU = new List<double>();
            DA.GetDataList(1, lenU);
            List<double> lenV = new List<double>();
            DA.GetDataList(2, lenV);
            List<double> lenW = new List<double>();
            DA.GetDataList(3, lenW);
            bool normalized = false;
            DA.GetData(4, ref normalized);
            bool equalized = false;
            DA.GetData(5, ref equalized);
            bool weighted = false;
            DA.GetData(6, ref weighted);
            int degree = 0;
            DA.GetData(7, ref degree);
            int type = 0;
            DA.GetData(8, ref type);
            int refit = 0;
            DA.GetData(9, ref refit);
            int point = 0;
            DA.GetData(10, ref point);

            List<GH_TwistedBox> twistedBoxes = new List<GH_TwistedBox>();

            // Only a list of exactly one surface stops the solve here. Each column curve below is
            // interpolated through one sample per surface and then split into pieces between
            // surfaces, which needs two or more samples.
            if (surfaces.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Through Surfaces requires atleast two surfaces.");
                return;
            }

            // Type is used further down as knotStyle[type - 1], so it is kept within 0 to 3 here;
            // 0 means a degree 1 curve and never reads the list.
            if (type < 0 || type > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                type = 0;
            }

            // Taking the absolute value first means a negative input keeps its size: -4 becomes 4
            // here and then 5 in the next step.
            degree = Math.Abs(degree);

            // Adding one turns 0 and any even value into the next odd number: 0 becomes 1, 2
            // becomes 3, 4 becomes 5. Odd values pass through unchanged.
            if (degree <= 0 || degree % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                degree = degree + 1;
            }

            // Only a message is raised; the weighted flag stays set and is still used below. The
            // check applies only when equalized is off, the case in which {w} is placed on the
            // pieces between surfaces.
            if (((type == 0 || surfaces.Count < 3) || degree == 1) && (weighted == true && equalized == false))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires a {w} interpolation path with curvature.");
            }

            // A single value becomes a span starting at 0: [0.6] turns into [0.0, 0.6], which
            // gives exactly one span in that direction. The same is done for {v} and {w} below.
            if (lenU.Count == 1)
            {
                lenU.Insert(0, 0.0);
            }

            if (lenV.Count == 1)
            {
                lenV.Insert(0, 0.0);
            }

            if (lenW.Count == 1)
            {
                lenW.Insert(0, 0.0);
            }

            // Number of boxes, one per cell. With the default inputs (5, 5 and 3 values) it is 4 *
            // 4 * 2 = 32, and each of the eight corner lists below ends up with exactly this many
            // points.
            double quantity = (lenU.Count - 1) * (lenV.Count - 1) * (lenW.Count - 1);

            // Point Sample runs before Refit. A null result from Rebuild keeps the original
            // surface through the ?? fallback.
            if (point > 0)
            {
                for (int i = 0; i < surfaces.Count; i++)
                {
                    surfaces[i] = surfaces[i].Rebuild(surfaces[i].Degree(0), surfaces[i].Degree(1), point, point) ?? surfaces[i];
                }
            }

            // Fits each surface at degree refit in both directions within the document tolerance.
            // A surface whose fit returns null stays unchanged.
            if (refit > 0)
            {
                for (int i = 0; i < surfaces.Count; i++)
                {
                    Surface surfaceRefit = surfaces[i].Fit(refit, refit, DocumentTolerance());
                    if (surfaceRefit != null)
                    {
                        surfaces[i] = surfaceRefit;
                    }
                }
            }

            // Shared [0,1] interval. It becomes the domain of every surface, every column curve
            // and every curve piece, which is why {u}, {v}, piece fractions and equalized {w}
            // values are all read on 0 to 1.
            Interval ival = new Interval(0.0, 1.0);
            List<NurbsSurface> nurbsSurfaces = new List<NurbsSurface>();
            for (int i = 0; i < surfaces.Count; i++)
            {
                NurbsSurface nurbsSurface;

                // A surface of degree 2 or lower in either direction is rebuilt at degree 3 with
                // three times the control points in each direction. For example, 4 by 5 control
                // points become 12 by 15. Higher-degree surfaces are only converted.
                if ((surfaces[i].Degree(0) <= 2) || (surfaces[i].Degree(1) <= 2))
                {
                    nurbsSurface = surfaces[i].Rebuild(3, 3, (surfaces[i].ToNurbsSurface().Points.CountU * 3), (surfaces[i].ToNurbsSurface().Points.CountV * 3));
                }
                else
                {
                    nurbsSurface = surfaces[i].ToNurbsSurface();
                }

                // Resetting both domains to [0,1] makes each lenU and lenV value mean the same
                // relative place on every surface, whatever its original parameter range.
                nurbsSurface.SetDomain(0, ival);
                nurbsSurface.SetDomain(1, ival);
                nurbsSurfaces.Add(nurbsSurface);
            }

            // Index 0 is Chord, 1 is ChordSquareRoot and 2 is Uniform. Type 1, 2 or 3 reads this
            // list as knotStyle[type - 1], matching the order listed in the Interpolation Type
            // description.
            List<CurveKnotStyle> knotStyle = new List<CurveKnotStyle>();
            CurveKnotStyle chord = CurveKnotStyle.Chord;
            CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
            CurveKnotStyle uniform = CurveKnotStyle.Uniform;
            knotStyle.Add(chord);
            knotStyle.Add(sqrt);
            knotStyle.Add(uniform);

            // After these two blocks, {w} is on an index scale (0 to surfaces.Count - 1) when not
            // equalized and on 0 to 1 when equalized. Here, index-scale input that will be
            // equalized is divided by the last index: with 4 surfaces, 1.5 becomes 0.5.
            if (normalized == false)
            {
                if (equalized == true)
                {
                    double oldMin1 = 0.0;
                    double oldMax1 = (double)surfaces.Count - 1;
                    double newMin1 = 0.0;
                    double newMax1 = 1.0;

                    for (int i = 0; i < lenW.Count; i++)
                    {
                        lenW[i] = (newMin1 + (lenW[i] - oldMin1) * (newMax1 - newMin1) / (oldMax1 - oldMin1));
                    }
                }
            }

            // Normalized input that will be used per piece is multiplied by the last index: with 4
            // surfaces, 0.5 becomes 1.5, the middle of the second piece. Normalized with
            // equalized, and not normalized without equalized, are already on the scale they need,
            // so neither block touches them.
            if (normalized == true)
            {
                if (equalized == false)
                {
                    double oldMin0 = 0.0;
                    double oldMax0 = 1.0;
                    double newMin0 = 0.0;
                    double newMax0 = (double)surfaces.Count - 1;

                    for (int i = 0; i < lenW.Count; i++)
                    {
                        lenW[i] = (newMin0 + (lenW[i] - oldMin0) * (newMax0 - newMin0) / (oldMax0 - oldMin0));
                    }
                }
            }

            // Corner at the lower {u}, lower {v} and lower {w} bound of each cell. Cell (u, v, w)
            // lands at index (u * (lenV.Count - 1) + v) * (lenW.Count - 1) + w, and every other
            // corner list uses this same layout.
            List<Point3d> pt0 = new List<Point3d>();
            for (int u = 0; u < lenU.Count - 1; u++)
            {
                for (int v = 0; v < lenV.Count - 1; v++)
                {
                    List<Point3d> pts = new List<Point3d>();

                    // One sample per surface, in input order, at the same relative (u, v)
                    // location. These are the points the column curve must pass through.
                    for (int i = 0; i < nurbsSurfaces.Count; i++)
                    {
                        Point3d pt = nurbsSurfaces[i].PointAt(lenU[u], lenV[v]);
                        pts.Add(pt);
                    }

                    Curve crv0;
                    // Type 0 or degree 1 gives a degree 1 curve, straight between samples.
                    // Otherwise the cleaned odd degree and the chosen knot style shape the curve.
                    if (type == 0 || degree == 1)
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, 1);
                    }
                    else
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, degree, knotStyle[type - 1]);
                    }
                    // With the domain on [0,1], closest-point parameters and equalized {w} values
                    // are read on the same range.
                    crv0.Domain = ival;

                    if (!equalized)
                    {
                        // Finds where each sample lies on the curve. Because the curve is
                        // interpolated through the samples, these parameters mark where it meets
                        // each surface.
                        List<double> t0 = new List<double>();
                        for (int p = 0; p < pts.Count; p++)
                        {
                            double t = 0.0;
                            crv0.ClosestPoint(pts[p], out t);
                            t0.Add(t);
                        }

                        // Splitting at those parameters cuts the curve at each surface. Below, the
                        // whole part of {w} selects piece k, which the code uses as the span from
                        // surface k to surface k + 1.
                        Curve[] crv1 = crv0.Split(t0);

                        for (int i = 0; i < lenW.Count - 1; i++)
                        {
                            int curve;
                            double division;

                            // Values at or below 0 clamp to the start of the first piece. Values
                            // at or above the last index clamp to the end of the last piece (index
                            // surfaces.Count - 2), so Math.Floor never points past the end. With 4
                            // surfaces, 1.5 gives piece 1 at 0.5, and 3.0 gives piece 2 at 1.0.
                            if (lenW[i] <= 0.0)
                            {
                                curve = 0;
                                division = 0.0;
                            }

                            else if (lenW[i] >= (double)surfaces.Count - 1)
                            {
                                curve = surfaces.Count - 2;
                                division = 1.0;
                            }

                            else
                            {
                                curve = (int)Math.Floor(lenW[i]);
                                division = lenW[i] % 1;
                            }

                            // The piece's domain is reset so the fractional part can be used
                            // directly as a parameter on 0 to 1.
                            crv1[curve].Domain = ival;
                            Point3d pt = new Point3d();

                            // Weighted reads the fraction as a curve parameter, so spacing follows
                            // how the interpolation spreads its parameter, which depends on
                            // degree, knot style and shape. Unweighted reads it as a share of the
                            // piece's length, so 0.5 is the length midpoint of the piece.
                            if (weighted == true)
                            {
                                pt = crv1[curve].PointAt(division);
                            }

                            else if (weighted == false)
                            {
                                pt = crv1[curve].PointAtNormalizedLength(division);
                            }

                            pt0.Add(pt);
                        }
                    }

                    else if (equalized == true)
                    {
                        // Equalized ignores where the surfaces sit on the curve and places the 0
                        // to 1 {w} values along the whole curve. Value 0.5 is the curve's length
                        // midpoint when unweighted, or parameter 0.5 when weighted.
                        for (int i = 0; i < lenW.Count - 1; i++)
                        {
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv0.PointAt(lenW[i]);
                            }

                            else if (weighted == false)
                            {
                                pt = crv0.PointAtNormalizedLength(lenW[i]);
                            }

                            pt0.Add(pt);
                        }
                    }
                }
            }

            // Corner at lower {u}, upper {v}, lower {w}. The v loop starts at 1, so cell v reads
            // node lenV[v + 1].
            List<Point3d> pt1 = new List<Point3d>();
            for (int u = 0; u < lenU.Count - 1; u++)
            {
                for (int v = 1; v < lenV.Count; v++)
                {
                    List<Point3d> pts = new List<Point3d>();

                    // This node is the one the next cell in {v} uses as its lower-{v} corner in
                    // pt0. Both lists must build and sample the curve the same way, or
                    // neighbouring boxes will not meet.
                    for (int i = 0; i < nurbsSurfaces.Count; i++)
                    {
                        Point3d pt = nurbsSurfaces[i].PointAt(lenU[u], lenV[v]);
                        pts.Add(pt);
                    }

                    Curve crv0;
                    if (type == 0 || degree == 1)
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, 1);
                    }
                    else
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, degree, knotStyle[type - 1]);
                    }
                    crv0.Domain = ival;


                    // The column curve, its pieces and the {w} mapping follow the same steps as in
                    // pt0. Any change to those steps has to be copied into all eight blocks so
                    // corners shared between boxes stay identical.
                    if (!equalized)
                    {
                        List<double> t0 = new List<double>();
                        for (int p = 0; p < pts.Count; p++)
                        {
                            double t = 0.0;
                            crv0.ClosestPoint(pts[p], out t);
                            t0.Add(t);
                        }

                        Curve[] crv1 = crv0.Split(t0);

                        for (int i = 0; i < lenW.Count - 1; i++)
                        {
                            int curve;
                            double division;

                            if (lenW[i] <= 0.0)
                            {
                                curve = 0;
                                division = 0.0;
                            }

                            else if (lenW[i] >= (double)surfaces.Count - 1)
                            {
                                curve = surfaces.Count - 2;
                                division = 1.0;
                            }

                            else
                            {
                                curve = (int)Math.Floor(lenW[i]);
                                division = lenW[i] % 1;
                            }

                            // Split returns new curves for each node, so this domain reset affects
                            // only the current node's pieces.
                            crv1[curve].Domain = ival;
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv1[curve].PointAt(division);
                            }

                            else if (weighted == false)
                            {
                                pt = crv1[curve].PointAtNormalizedLength(division);
                            }

                            pt1.Add(pt);
                        }
                    }

                    else if (equalized == true)
                    {
                        for (int i = 0; i < lenW.Count - 1; i++)
                        {
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv0.PointAt(lenW[i]);
                            }

                            else if (weighted == false)
                            {
                                pt = crv0.PointAtNormalizedLength(lenW[i]);
                            }

                            pt1.Add(pt);
                        }
                    }
                }
            }

            // Corner at upper {u}, upper {v}, lower {w}. Both loops start at 1, so cell (u, v)
            // reads node (u + 1, v + 1).
            List<Point3d> pt2 = new List<Point3d>();
            for (int u = 1; u < lenU.Count; u++)
            {
                for (int v = 1; v < lenV.Count; v++)
                {
                    List<Point3d> pts = new List<Point3d>();

                    // With the default 5 by 5 values these nodes run over lenU and lenV indices 1
                    // to 4, while pt0 covers 0 to 3.
                    for (int i = 0; i < nurbsSurfaces.Count; i++)
                    {
                        Point3d pt = nurbsSurfaces[i].PointAt(lenU[u], lenV[v]);
                        pts.Add(pt);
                    }

                    Curve crv0;
                    if (type == 0 || degree == 1)
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, 1);
                    }
                    else
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, degree, knotStyle[type - 1]);
                    }
                    crv0.Domain = ival;

                    if (!equalized)
                    {
                        List<double> t0 = new List<double>();
                        for (int p = 0; p < pts.Count; p++)
                        {
                            double t = 0.0;
                            crv0.ClosestPoint(pts[p], out t);
                            t0.Add(t);
                        }

                        Curve[] crv1 = crv0.Split(t0);

                        for (int i = 0; i < lenW.Count - 1; i++)
                        {
                            int curve;
                            double division;

                            if (lenW[i] <= 0.0)
                            {
                                curve = 0;
                                division = 0.0;
                            }

                            else if (lenW[i] >= (double)surfaces.Count - 1)
                            {
                                curve = surfaces.Count - 2;
                                division = 1.0;
                            }

                            else
                            {
                                curve = (int)Math.Floor(lenW[i]);
                                division = lenW[i] % 1;
                            }

                            crv1[curve].Domain = ival;
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv1[curve].PointAt(division);
                            }

                            else if (weighted == false)
                            {
                                pt = crv1[curve].PointAtNormalizedLength(division);
                            }

                            pt2.Add(pt);
                        }
                    }

                    else if (equalized == true)
                    {
                        for (int i = 0; i < lenW.Count - 1; i++)
                        {
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv0.PointAt(lenW[i]);
                            }

                            else if (weighted == false)
                            {
                                pt = crv0.PointAtNormalizedLength(lenW[i]);
                            }

                            pt2.Add(pt);
                        }
                    }
                }
            }

            // Corner at upper {u}, lower {v}, lower {w}. Here u starts at 1 and v at 0, the
            // reverse of pt1.
            List<Point3d> pt3 = new List<Point3d>();
            for (int u = 1; u < lenU.Count; u++)
            {
                for (int v = 0; v < lenV.Count - 1; v++)
                {
                    List<Point3d> pts = new List<Point3d>();

                    for (int i = 0; i < nurbsSurfaces.Count; i++)
                    {
                        Point3d pt = nurbsSurfaces[i].PointAt(lenU[u], lenV[v]);
                        pts.Add(pt);
                    }

                    Curve crv0;
                    if (type == 0 || degree == 1)
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, 1);
                    }
                    else
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, degree, knotStyle[type - 1]);
                    }
                    crv0.Domain = ival;

                    if (!equalized)
                    {
                        List<double> t0 = new List<double>();
                        for (int p = 0; p < pts.Count; p++)
                        {
                            double t = 0.0;
                            crv0.ClosestPoint(pts[p], out t);
                            t0.Add(t);
                        }

                        Curve[] crv1 = crv0.Split(t0);

                        for (int i = 0; i < lenW.Count - 1; i++)
                        {
                            int curve;
                            double division;

                            // In the per-piece mode this clamp also holds {w} values below 0 or
                            // beyond the last surface at the first or last surface, so such a
                            // corner sits on an end surface.
                            if (lenW[i] <= 0.0)
                            {
                                curve = 0;
                                division = 0.0;
                            }

                            else if (lenW[i] >= (double)surfaces.Count - 1)
                            {
                                curve = surfaces.Count - 2;
                                division = 1.0;
                            }

                            else
                            {
                                curve = (int)Math.Floor(lenW[i]);
                                division = lenW[i] % 1;
                            }

                            crv1[curve].Domain = ival;
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv1[curve].PointAt(division);
                            }

                            else if (weighted == false)
                            {
                                pt = crv1[curve].PointAtNormalizedLength(division);
                            }

                            pt3.Add(pt);
                        }
                    }

                    else if (equalized == true)
                    {
                        for (int i = 0; i < lenW.Count - 1; i++)
                        {
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv0.PointAt(lenW[i]);
                            }

                            else if (weighted == false)
                            {
                                pt = crv0.PointAtNormalizedLength(lenW[i]);
                            }

                            pt3.Add(pt);
                        }
                    }
                }
            }

            // Corner at lower {u}, lower {v}, upper {w}. It uses the same nodes as pt0, but the
            // {w} loops start at 1, so each cell takes its upper layer value lenW[w + 1].
            List<Point3d> pt4 = new List<Point3d>();
            for (int u = 0; u < lenU.Count - 1; u++)
            {
                for (int v = 0; v < lenV.Count - 1; v++)
                {
                    List<Point3d> pts = new List<Point3d>();

                    for (int i = 0; i < nurbsSurfaces.Count; i++)
                    {
                        Point3d pt = nurbsSurfaces[i].PointAt(lenU[u], lenV[v]);
                        pts.Add(pt);
                    }

                    Curve crv0;
                    if (type == 0 || degree == 1)
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, 1);
                    }
                    else
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, degree, knotStyle[type - 1]);
                    }
                    crv0.Domain = ival;

                    if (!equalized)
                    {
                        List<double> t0 = new List<double>();
                        for (int p = 0; p < pts.Count; p++)
                        {
                            double t = 0.0;
                            crv0.ClosestPoint(pts[p], out t);
                            t0.Add(t);
                        }

                        Curve[] crv1 = crv0.Split(t0);

                        // i runs from 1 to lenW.Count - 1, the upper bound of each layer. Together
                        // with pt0's range of 0 to lenW.Count - 2, each layer gets both faces. An
                        // inner {w} value is the top of one layer and the bottom of the next, so
                        // it is placed once in pt0 and once here.
                        for (int i = 1; i < lenW.Count; i++)
                        {
                            int curve;
                            double division;

                            if (lenW[i] <= 0.0)
                            {
                                curve = 0;
                                division = 0.0;
                            }

                            else if (lenW[i] >= (double)surfaces.Count - 1)
                            {
                                curve = surfaces.Count - 2;
                                division = 1.0;
                            }

                            else
                            {
                                curve = (int)Math.Floor(lenW[i]);
                                division = lenW[i] % 1;
                            }

                            crv1[curve].Domain = ival;
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv1[curve].PointAt(division);
                            }

                            else if (weighted == false)
                            {
                                pt = crv1[curve].PointAtNormalizedLength(division);
                            }

                            pt4.Add(pt);
                        }
                    }

                    else if (equalized == true)
                    {
                        // Upper {w} bound again, now placed along the whole curve as in pt0's
                        // equalized branch.
                        for (int i = 1; i < lenW.Count; i++)
                        {
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv0.PointAt(lenW[i]);
                            }

                            else if (weighted == false)
                            {
                                pt = crv0.PointAtNormalizedLength(lenW[i]);
                            }

                            pt4.Add(pt);
                        }
                    }
                }
            }

            // Corner at lower {u}, upper {v}, upper {w}; the same nodes as pt1 with the upper {w}
            // values.
            List<Point3d> pt5 = new List<Point3d>();
            for (int u = 0; u < lenU.Count - 1; u++)
            {
                for (int v = 1; v < lenV.Count; v++)
                {
                    List<Point3d> pts = new List<Point3d>();

                    // Samples at lenV[v] with v starting at 1, matching the nodes of pt1 so the
                    // vertical edge of each box joins its two ends on one curve.
                    for (int i = 0; i < nurbsSurfaces.Count; i++)
                    {
                        Point3d pt = nurbsSurfaces[i].PointAt(lenU[u], lenV[v]);
                        pts.Add(pt);
                    }

                    Curve crv0;
                    if (type == 0 || degree == 1)
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, 1);
                    }
                    else
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, degree, knotStyle[type - 1]);
                    }
                    crv0.Domain = ival;

                    if (!equalized)
                    {
                        List<double> t0 = new List<double>();
                        for (int p = 0; p < pts.Count; p++)
                        {
                            double t = 0.0;
                            crv0.ClosestPoint(pts[p], out t);
                            t0.Add(t);
                        }

                        Curve[] crv1 = crv0.Split(t0);

                        for (int i = 1; i < lenW.Count; i++)
                        {
                            int curve;
                            double division;

                            if (lenW[i] <= 0.0)
                            {
                                curve = 0;
                                division = 0.0;
                            }

                            else if (lenW[i] >= (double)surfaces.Count - 1)
                            {
                                curve = surfaces.Count - 2;
                                division = 1.0;
                            }

                            else
                            {
                                curve = (int)Math.Floor(lenW[i]);
                                division = lenW[i] % 1;
                            }

                            crv1[curve].Domain = ival;
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv1[curve].PointAt(division);
                            }

                            else if (weighted == false)
                            {
                                pt = crv1[curve].PointAtNormalizedLength(division);
                            }

                            pt5.Add(pt);
                        }
                    }

                    else if (equalized == true)
                    {
                        for (int i = 1; i < lenW.Count; i++)
                        {
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv0.PointAt(lenW[i]);
                            }

                            else if (weighted == false)
                            {
                                pt = crv0.PointAtNormalizedLength(lenW[i]);
                            }

                            pt5.Add(pt);
                        }
                    }
                }
            }

            // Corner at upper {u}, upper {v}, upper {w}, opposite pt0 in every direction; the same
            // nodes as pt2 with the upper {w} values.
            List<Point3d> pt6 = new List<Point3d>();
            for (int u = 1; u < lenU.Count; u++)
            {
                for (int v = 1; v < lenV.Count; v++)
                {
                    List<Point3d> pts = new List<Point3d>();

                    for (int i = 0; i < nurbsSurfaces.Count; i++)
                    {
                        Point3d pt = nurbsSurfaces[i].PointAt(lenU[u], lenV[v]);
                        pts.Add(pt);
                    }

                    Curve crv0;
                    if (type == 0 || degree == 1)
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, 1);
                    }
                    else
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, degree, knotStyle[type - 1]);
                    }
                    crv0.Domain = ival;

                    if (!equalized)
                    {
                        List<double> t0 = new List<double>();
                        for (int p = 0; p < pts.Count; p++)
                        {
                            double t = 0.0;
                            crv0.ClosestPoint(pts[p], out t);
                            t0.Add(t);
                        }

                        // Each node splits its own curve. pt6 therefore reads pieces of the curve
                        // through node (u + 1, v + 1), the same curve pt2 uses for the lower face.
                        Curve[] crv1 = crv0.Split(t0);

                        for (int i = 1; i < lenW.Count; i++)
                        {
                            int curve;
                            double division;

                            if (lenW[i] <= 0.0)
                            {
                                curve = 0;
                                division = 0.0;
                            }

                            else if (lenW[i] >= (double)surfaces.Count - 1)
                            {
                                curve = surfaces.Count - 2;
                                division = 1.0;
                            }

                            else
                            {
                                curve = (int)Math.Floor(lenW[i]);
                                division = lenW[i] % 1;
                            }

                            crv1[curve].Domain = ival;
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv1[curve].PointAt(division);
                            }

                            else if (weighted == false)
                            {
                                pt = crv1[curve].PointAtNormalizedLength(division);
                            }

                            pt6.Add(pt);
                        }
                    }

                    else if (equalized == true)
                    {
                        for (int i = 1; i < lenW.Count; i++)
                        {
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv0.PointAt(lenW[i]);
                            }

                            else if (weighted == false)
                            {
                                pt = crv0.PointAtNormalizedLength(lenW[i]);
                            }

                            pt6.Add(pt);
                        }
                    }
                }
            }

            // Corner at upper {u}, lower {v}, upper {w}; the same nodes as pt3 with the upper {w}
            // values.
            List<Point3d> pt7 = new List<Point3d>();
            for (int u = 1; u < lenU.Count; u++)
            {
                for (int v = 0; v < lenV.Count - 1; v++)
                {
                    List<Point3d> pts = new List<Point3d>();

                    for (int i = 0; i < nurbsSurfaces.Count; i++)
                    {
                        Point3d pt = nurbsSurfaces[i].PointAt(lenU[u], lenV[v]);
                        pts.Add(pt);
                    }

                    Curve crv0;
                    if (type == 0 || degree == 1)
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, 1);
                    }
                    else
                    {
                        crv0 = Curve.CreateInterpolatedCurve(pts, degree, knotStyle[type - 1]);
                    }
                    crv0.Domain = ival;

                    if (!equalized)
                    {
                        List<double> t0 = new List<double>();
                        for (int p = 0; p < pts.Count; p++)
                        {
                            double t = 0.0;
                            crv0.ClosestPoint(pts[p], out t);
                            t0.Add(t);
                        }

                        Curve[] crv1 = crv0.Split(t0);

                        // Same upper-layer range as pt4 to pt6, which keeps all eight lists at
                        // quantity entries in the same order.
                        for (int i = 1; i < lenW.Count; i++)
                        {
                            int curve;
                            double division;

                            if (lenW[i] <= 0.0)
                            {
                                curve = 0;
                                division = 0.0;
                            }

                            else if (lenW[i] >= (double)surfaces.Count - 1)
                            {
                                curve = surfaces.Count - 2;
                                division = 1.0;
                            }

                            else
                            {
                                curve = (int)Math.Floor(lenW[i]);
                                division = lenW[i] % 1;
                            }

                            crv1[curve].Domain = ival;
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv1[curve].PointAt(division);
                            }

                            else if (weighted == false)
                            {
                                pt = crv1[curve].PointAtNormalizedLength(division);
                            }

                            pt7.Add(pt);
                        }
                    }

                    else if (equalized == true)
                    {
                        for (int i = 1; i < lenW.Count; i++)
                        {
                            Point3d pt = new Point3d();

                            if (weighted == true)
                            {
                                pt = crv0.PointAt(lenW[i]);
                            }

                            else if (weighted == false)
                            {
                                pt = crv0.PointAtNormalizedLength(lenW[i]);
                            }

                            pt7.Add(pt);
                        }
                    }
                }
            }

            // quantity equals the length of each corner list, so index i picks the same cell from
            // all eight.
            for (int i = 0; i < quantity; i++)
            {
                // Corner order is the lower-{w} face first, as (u0,v0), (u1,v0), (u1,v1), (u0,v1)
                // taken from pt0, pt3, pt2 and pt1. The upper-{w} face follows in the same order
                // from pt4, pt7, pt6 and pt5. Point k of the upper face lies on the same column
                // curve as point k of the lower face, and GH_TwistedBox receives the points in
                // exactly this order.
                List<Point3d> point4s = new List<Point3d>();
                point4s.Add(pt0[i]);
                point4s.Add(pt3[i]);
                point4s.Add(pt2[i]);
                point4s.Add(pt1[i]);
                point4s.Add(pt4[i]);
                point4s.Add(pt7[i]);
                point4s.Add(pt6[i]);
                point4s.Add(pt5[i]);

                GH_TwistedBox twistedBox = new GH_TwistedBox(point4s);
                twistedBoxes.Add(twistedBox);
            }

            // Output 0 receives the boxes as one flat list in cell order: u outer, v middle, w
            // inner.
            DA.SetDataList(0, twistedBoxes);
        }



        /// <summary>
        /// Icon drawn on the component, loaded from the assembly's resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxThruSrfsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while documents that already
        /// contain it still load and solve.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Grasshopper identifies the component in saved documents by this fixed GUID, so changing
        /// it stops existing files from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("2feec13b-9054-4f19-812b-5aa0b9a781fa"); }
        }
    }
}
