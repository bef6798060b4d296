/*
 * Produces intermediate surfaces between consecutive surfaces in an ordered list, as a Grasshopper
 * component. SolveInstance reads surfaces and fractional tween factors, optionally rebuilds or
 * refits the surfaces, converts them to NURBS with unit domains, then splits each factor into a
 * pair index and a fraction within that pair. Linear mode builds ruled surfaces between matching
 * isocurves of adjacent surfaces and lofts their cross-sections at that fraction. The cubic modes
 * pass an interpolated curve through corresponding points of every surface and sample its segments
 * instead. Inputs are transposed at the start and each result is transposed back before output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Security.Permissions;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;

using RhinoMath = Rhino.RhinoMath;

namespace Braravel.Components.Components_Surface._2_Surface
{
    /// <summary>
    /// Registers five inputs and one list output; all work happens in a single SolveInstance call,
    /// with no fields keeping state between calls.
    /// </summary>
    public class TweenThroughSurfaces_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Arguments are name, nickname, description, category and subcategory, the last two
        /// choosing the tab and panel that list the component.
        /// </summary>
        public TweenThroughSurfaces_OBSOLETE_2() : base("Tween Through Surfaces",
                                                        "TwnThruSrfs",
                                                        "Tween through a set of surfaces, trimmed surfaces will be treated as untrimmed.",
                                                        "Braravel",
                                                        "Surface")
        { }

        /// <summary>
        /// The order of registration fixes the indices 0 to 4 that SolveInstance reads from, so
        /// inserting or reordering inputs must be mirrored there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to tween through", GH_ParamAccess.list);
            // The default of 0.5 gives one tween halfway between the first two surfaces; values
            // are read as a list, and each factor yields one output surface.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface at index 0, Index number of last surface = Surface at last index)" + Environment.NewLine + Environment.NewLine +
                                                                                   "The tween factor range from one surface to the next surface in the list is:" + Environment.NewLine +
                                                                                   "Index number of a surface = the surface at that index, Index number of the next surface = the next surface in the list, numbers between the surface index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                                                                                   "For instance:" + Environment.NewLine +
                                                                                   "A tween factor of 2.5 will result in a tween surface halfway between the surface at index 2 and the surface at index 3.",
                                                                                   GH_ParamAccess.list, 0.5);
            // Values 1 to 3 map to entries 0 to 2 of the knot style list in the cubic branch, and
            // any value outside 0 to 3 is later replaced with 0.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // The integer is used as both the U and V degree of Surface.Fit, with the document
            // tolerance.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine +
                                                       "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine +
                                                       "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.",
                                                       GH_ParamAccess.item, 0);
            // The integer becomes both the U and V control point count of Surface.Rebuild, keeping
            // each surface's current degrees; it runs before Refit, so with both set the sampled
            // surface is then fitted.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine +
                                                              "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
                                                              "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.",
                                                              GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // One entry per input factor, in the order given, whenever more than one surface
            // arrives.
            pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var inputSrfList = new List<Surface>();
            DA.GetDataList(0, inputSrfList);

            var inputFactorList = new List<double>();
            DA.GetDataList(1, inputFactorList);

            int interpolationType = new int();
            DA.GetData(2, ref interpolationType);

            int refit = new int();
            DA.GetData(3, ref refit);
            
            int pointSample = new int();
            DA.GetData(4, ref pointSample);

            // With a single surface there is no pair to tween, so only a warning is raised and the
            // output is never assigned.
            if (inputSrfList.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
            }

            else
            {
                // The cubic branch reads the knot style at interpolationType - 1, so clamping to 0
                // keeps that lookup inside the three-entry list.
                if (interpolationType < 0 || interpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationType = 0;
                }

                var outputSrfs = new List<Surface>();

                for (int i = 0; i < inputSrfList.Count; i++)
                {
                    // Every working surface is transposed, swapping its U and V directions; each
                    // result is transposed again before output, which restores the input
                    // orientation.
                    inputSrfList[i] = inputSrfList[i].Transpose();
                }

                if (pointSample > 0)
                {
                    for (int i = 0; i < inputSrfList.Count; i++)
                    {
                        // A null rebuild leaves the surface unchanged, and the same holds for a
                        // failed fit below.
                        var rebuiltSrf = inputSrfList[i].Rebuild(inputSrfList[i].Degree(0), inputSrfList[i].Degree(1), pointSample, pointSample);
                        if (rebuiltSrf != null)
                        {
                            inputSrfList[i] = rebuiltSrf;
                        }
                    }
                }

                if (refit > 0)
                {
                    for (int i = 0; i < inputSrfList.Count; i++)
                    {
                        var fitSrf = inputSrfList[i].Fit(refit, refit, GH_Component.DocumentTolerance());
                        if (fitSrf != null)
                        {
                            inputSrfList[i] = fitSrf;
                        }
                    }
                }

                // Each factor splits into a pair index and a fraction within that pair, e.g. 2.5
                // gives index 2 and fraction 0.5, meaning halfway from surface 2 to surface 3.
                var factorIndexList = new List<int>();
                var factorTList = new List<double>();

                for (int i = 0; i < inputFactorList.Count; i++)
                {
                    int part1 = 0;
                    double part2 = 0.0;

                    // Zero and negative factors clamp to the start of the first pair.
                    if (inputFactorList[i] <= 0)
                    {
                        part1 = 0;
                        part2 = 0.0;
                    }

                    else if (inputFactorList[i] >= inputSrfList.Count - 1)
                    {
                        // Factors at or past the last index clamp to the end of the final pair;
                        // with 4 surfaces, both 3.0 and 7.2 give index 2 and fraction 1.0.
                        part1 = inputSrfList.Count - 2;
                        part2 = 1.0;
                    }

                    else
                    {
                        // Only positive values reach here, so the floor and the remainder after
                        // division by 1.0 give the whole and fractional parts.
                        part1 = (int)Math.Floor(inputFactorList[i]);
                        part2 = inputFactorList[i] % 1.0;
                    }

                    factorIndexList.Add(part1);
                    factorTList.Add(part2);
                }

                var nurbsList = new List<NurbsSurface>();
                for (int i = 0; i < inputSrfList.Count; i++)
                {
                    // Surfaces of degree 2 or less in either direction become cubic with three
                    // times the control points per direction, e.g. a degree-1 surface with 2 by 3
                    // points becomes degree 3 with 6 by 9; all others are only converted to NURBS.
                    if (inputSrfList[i].Degree(0) <= 2 || inputSrfList[i].Degree(1) <= 2)
                    {
                        NurbsSurface nurbSrf = inputSrfList[i].Rebuild(3, 3, inputSrfList[i].ToNurbsSurface().Points.CountU * 3, inputSrfList[i].ToNurbsSurface().Points.CountV * 3);
                        nurbsList.Add(nurbSrf);
                    }

                    else
                    {
                        NurbsSurface nurbSrf = inputSrfList[i].ToNurbsSurface();
                        nurbsList.Add(nurbSrf);
                    }               
                }

                // Setting both domains to 0..1 lets the same normalized parameter address
                // corresponding places on every surface in the sampling below.
                var domain = new Interval(0.0, 1.0);
                for (int i = 0; i < nurbsList.Count; i++)
                {
                    nurbsList[i].SetDomain(0, domain);
                    nurbsList[i].SetDomain(1, domain);
                }

                //Tween surface result
                if (interpolationType == 0 || inputSrfList.Count < 3)
                {
                    // The linear sample count is twice the largest U span count minus one, e.g. a
                    // maximum of 4 U control points gives 3 spans and 5 steps, so 6 sample
                    // positions at u = 0, 0.2, up to 1.
                    var maxCountU = new List<int>();
                    for (int i = 0; i < nurbsList.Count; i++)
                    {
                        int surfaceCountU = nurbsList[i].Points.CountU - 1;
                        maxCountU.Add(surfaceCountU);
                    }

                    int maxRemapCountU = maxCountU.Max();
                    maxRemapCountU = maxRemapCountU * 2 - 1;
                    var maxLoftSrfList = new List<Surface>();
                    // For each adjacent pair, builds one ruled surface per sample position; the
                    // list therefore holds maxRemapCountU + 1 entries per pair, stored pair after
                    // pair.
                    for (int i = 0; i < nurbsList.Count - 1; i++)
                    {
                        double uStep = 1.0 / maxRemapCountU;
                        for (int j = 0; j < maxRemapCountU + 1; j++)
                        {
                            double sampleV0 = nurbsList[i].Domain(0).ParameterAt(j * uStep);
                            double sampleV1 = nurbsList[i + 1].Domain(0).ParameterAt(j * uStep);
                            // IsoCurve with direction 1 holds the first parameter fixed, so each
                            // curve runs along V at the sampled u on its surface.
                            var iso0 = nurbsList[i].IsoCurve(1, sampleV0);
                            var iso1 = nurbsList[i + 1].IsoCurve(1, sampleV1);
                            var ruledSurface = NurbsSurface.CreateRuledSurface(iso0, iso1);
                            maxLoftSrfList.Add(ruledSurface);
                        }
                    }

                    for (int i = 0; i < inputFactorList.Count; i++)
                    {
                        var tweenCrvList = new List<Curve>();

                        for (int j = 0; j < maxRemapCountU + 1; j++)
                        {
                            // The offset (maxRemapCountU + 1) times the pair index jumps to the
                            // block of ruled surfaces for this factor's pair, and the fraction
                            // picks a parameter along each one's second direction, giving one
                            // cross-section curve per sample position.
                            double sampleU = maxLoftSrfList[j + (maxRemapCountU + 1) * factorIndexList[i]].Domain(1).ParameterAt(factorTList[i]);
                            var crv = maxLoftSrfList[j + (maxRemapCountU + 1) * factorIndexList[i]].IsoCurve(0, sampleU);
                            tweenCrvList.Add(crv);
                        }

                        // A factor of exactly 0 returns the first working surface, transposed
                        // back, instead of a loft; because inputs may have been rebuilt or refit,
                        // this is the processed surface rather than the raw input.
                        if (inputFactorList[i] == 0.0)
                        {
                            var edgeSrf0 = inputSrfList[0];
                            edgeSrf0 = edgeSrf0.Transpose();

                            outputSrfs.Add(edgeSrf0);
                        }

                        else if (inputFactorList[i] == Math.Round(inputFactorList[i], MidpointRounding.AwayFromZero))
                        {
                            // Whole-number factors return the working surface at that index,
                            // clamped to the list, e.g. 2.0 gives surface 2 and 9.0 with 4
                            // surfaces gives surface 3.
                            int edgeIndex = (int)Math.Round(inputFactorList[i], MidpointRounding.AwayFromZero);
                            edgeIndex = Math.Max(0, Math.Min(inputSrfList.Count - 1, edgeIndex));
                            var edgeSrfN = inputSrfList[edgeIndex];
                            edgeSrfN = edgeSrfN.Transpose();
                            outputSrfs.Add(edgeSrfN);
                        }

                        else if (inputFactorList[i] > inputSrfList.Count - 1)
                        {
                            // Non-integer factors beyond the last index return the last working
                            // surface.
                            var edgeSrfLast = inputSrfList[inputSrfList.Count - 1];
                            edgeSrfLast = edgeSrfLast.Transpose();
                            outputSrfs.Add(edgeSrfLast);
                        }

                        else if (nurbsList[factorIndexList[i]].IsClosed(0) && nurbsList[factorIndexList[i] + 1].IsClosed(0))
                        {
                            // Brep Loft surface result - untrimmed
                            tweenCrvList.RemoveAt(tweenCrvList.Count - 1);
                            // When both surfaces of the pair are closed in their first direction,
                            // the sample at u = 1 lies on the same seam as the one at u = 0, so
                            // the last curve is dropped above and the rest are lofted as a closed
                            // loft.
                            var brep = Brep.CreateFromLoft(tweenCrvList, Point3d.Unset, Point3d.Unset, LoftType.Loose, true);
                            var surface = brep[0].Surfaces[0];
                            surface = surface.Transpose();
                            outputSrfs.Add(surface);
                        }

                        else if (nurbsList[factorIndexList[i]].IsClosed(0) && factorTList[i] < 0.001)
                        {
                            // If only the first surface of the pair is closed, the closed loft is
                            // used only for a fraction under 0.001, where the tween is essentially
                            // that surface; the next branch does the same for the second surface
                            // above 0.999.
                            tweenCrvList.RemoveAt(tweenCrvList.Count - 1);
                            var brep = Brep.CreateFromLoft(tweenCrvList, Point3d.Unset, Point3d.Unset, LoftType.Loose, true);
                            var surface = brep[0].Surfaces[0];
                            surface = surface.Transpose();
                            outputSrfs.Add(surface);
                        }

                        else if (nurbsList[factorIndexList[i] + 1].IsClosed(0) && factorTList[i] > 0.999)
                        {
                            tweenCrvList.RemoveAt(tweenCrvList.Count - 1);
                            var brep = Brep.CreateFromLoft(tweenCrvList, Point3d.Unset, Point3d.Unset, LoftType.Loose, true);
                            var surface = brep[0].Surfaces[0];
                            surface = surface.Transpose();
                            outputSrfs.Add(surface);
                        }

                        else
                        {
                            // Every other case lofts all curves, the seam curve included, as an
                            // open loose loft and keeps the surface of its first face.
                            var brep = Brep.CreateFromLoft(tweenCrvList, Point3d.Unset, Point3d.Unset, LoftType.Loose, false);
                            var surface = brep[0].Surfaces[0];
                            surface = surface.Transpose();
                            outputSrfs.Add(surface);
                        }
                    }
                }

                //Cubic interpolation
                else
                {
                    // Entries 0 to 2 correspond to interpolation types 1 to 3, read with
                    // interpolationType - 1.
                    var curveInterpolationMethodList = new List<CurveKnotStyle>();
                    var chord = CurveKnotStyle.Chord;
                    var sqrt = CurveKnotStyle.ChordSquareRoot;
                    var uni = CurveKnotStyle.Uniform;
                    curveInterpolationMethodList.Add(chord);
                    curveInterpolationMethodList.Add(sqrt);
                    curveInterpolationMethodList.Add(uni);

                    var maxCountU = new List<int>();
                    var maxCountV = new List<int>();
                    var degreeU = new List<int>();
                    var degreeV = new List<int>();

                    for (int i = 0; i < nurbsList.Count; i++)
                    {
                        int surfaceCountU = nurbsList[i].Points.CountU - 1;
                        int surfaceCountV = nurbsList[i].Points.CountV - 1;
                        // Each direction's sample count is twice its span count minus one, e.g. 4
                        // by 6 control points give 5 and 9 steps, a 6 by 10 grid; the maximum over
                        // all surfaces is used so every surface is sampled on the same grid.
                        surfaceCountU = surfaceCountU * 2 - 1;
                        surfaceCountV = surfaceCountV * 2 - 1;
                        maxCountU.Add(surfaceCountU);
                        maxCountV.Add(surfaceCountV);

                        int surfaceDegreeU = nurbsList[i].Degree(0);
                        int surfaceDegreeV = nurbsList[i].Degree(1);
                        degreeU.Add(surfaceDegreeU);
                        degreeV.Add(surfaceDegreeV);
                    }

                    int maxRemapCountU = maxCountU.Max();
                    int maxRemapCountV = maxCountV.Max();

                    double uStep = 1.0 / maxRemapCountU;
                    double vStep = 1.0 / maxRemapCountV;

                    // The highest degree in each direction becomes the degree of the tween surface
                    // built through the sampled points.
                    int maxDegreeU = degreeU.Max();
                    int maxDegreeV = degreeV.Max();

                    var byPointCrvList = new List<Curve>();

                    for (int i = 0; i < maxRemapCountU + 1; i++)
                    {
                        for (int j = 0; j < maxRemapCountV + 1; j++)
                        {
                            var interpolatedCrvPts = new List<Point3d>();

                            for (int k = 0; k < nurbsList.Count; k++)
                            {
                                // Because domains were set to 0..1, i * uStep and j * vStep run
                                // from 0 to 1 and name the same relative position on each surface.
                                Point3d srfPoint = nurbsList[k].PointAt(i * uStep, j * vStep);
                                interpolatedCrvPts.Add(srfPoint);
                            }

                            // A degree-3 curve through that position on every surface, in list
                            // order, with the chosen knot style; this is the path a tween point
                            // follows.
                            Curve interpolatedCrv = Curve.CreateInterpolatedCurve(interpolatedCrvPts, 3, curveInterpolationMethodList[interpolationType - 1]);

                            var interpolatedCrvPtsParam = new List<double>();
                            // The parameters where the curve passes each surface's point are found
                            // with ClosestPoint and used to cut the curve into pieces between
                            // consecutive surfaces.
                            for (int k = 0; k < interpolatedCrvPts.Count; k++)
                            {
                                double getCrvParam = new double();
                                interpolatedCrv.ClosestPoint(interpolatedCrvPts[k], out getCrvParam);
                                interpolatedCrvPtsParam.Add(getCrvParam);
                            }

                            var splitCrvs = interpolatedCrv.Split(interpolatedCrvPtsParam);
                            byPointCrvList.AddRange(splitCrvs);
                        }
                    }
                    
                    for (int i = 0; i < inputFactorList.Count; i++)
                    {                       
                        var interpolatedSrfPts = new List<Point3d>();
                        for (int j = 0; j < (maxRemapCountU + 1) * (maxRemapCountV + 1); j++)
                        {
                            // The lookup expects count - 1 segments per grid point in grid order,
                            // segment k running from surface k to k + 1, so j * (count - 1) + pair
                            // index picks this pair's segment; with 3 surfaces and factor 1.25,
                            // grid point j uses segment 2j + 1 at fraction 0.25.
                            byPointCrvList[(j * (inputSrfList.Count - 1)) + factorIndexList[i]].Domain = domain;
                            // PointAtNormalizedLength places the point at that fraction of the
                            // segment's arc length, so every path is sampled at the same
                            // proportional distance.
                            Point3d srfRemapPoint = byPointCrvList[(j * (inputSrfList.Count - 1)) + factorIndexList[i]].PointAtNormalizedLength(factorTList[i]);
                            interpolatedSrfPts.Add(srfRemapPoint);
                        }

                        // Points were gathered with u outer and v inner, matching the point counts
                        // passed here, and the grid is treated as open in both directions.
                        var loftedSrf = NurbsSurface.CreateThroughPoints(interpolatedSrfPts, maxRemapCountU + 1, maxRemapCountV + 1, maxDegreeU, maxDegreeV, false, false).ToBrep();

                        var surface = loftedSrf.Surfaces[0];
                        surface = surface.Transpose();
                        outputSrfs.Add(surface);
                    }
                }

                // Reached only on the multi-surface path, with one surface per factor.
                DA.SetDataList(0, outputSrfs);
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                // Icon shown on the toolbar and canvas, taken from the project's resources.
                return Properties.Resources.PfTwnThruSrfsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get 
            { 
                // Hidden keeps the component off the ribbon while definitions that already use it
                // still load it.
                return GH_Exposure.hidden; 
            }
        }
        
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this Guid when saving and opening
            // definitions, so it must stay unchanged for saved files to keep finding it.
            get { return new Guid("a9142b90-1379-47f8-9931-c7ca26669bcd"); }
        }
    }
}
