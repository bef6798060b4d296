using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Hidden component that sweeps the input curves along one or two rails into a single surface.
    /// Tweens are then extracted as isocurves at remapped factors.
    /// </summary>
    public class TweenThroughCurvesAlongCurve_OBSOLETE_3 : GH_Component
    {
        public TweenThroughCurvesAlongCurve_OBSOLETE_3()
            : base("Tween Through Curves Along Curve", "TwnThruCrvsCrv", "Tween through a set of curves along a guide curve (or optionally along two guide curves).", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves along guide curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // Factors are read as curve indices by default. A factor of 2.5 lies halfway between
            // curve 2 and curve 3.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at index 0, Index number of last curve = Curve at last index), unless Normalized is true" + Environment.NewLine + Environment.NewLine + "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine + "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Curve at C start, Factor 1.0 = Curve at C end)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
            // Guide 2 is optional, so an empty input leaves guideTwo null and the one-rail sweep
            // is used.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            DA.GetDataList(0, curves);
            GH_Curve guideOneCurve = null;
            if (!DA.GetData(1, ref guideOneCurve)) { return; }
            if (!guideOneCurve.IsValid) { return; }
            Curve guideOne = null;
            guideOneCurve.CastTo(out guideOne);
            DA.GetData(1, ref guideOne);
            GH_Curve guideTwoCurve = null;
            Curve guideTwo = null;
            bool guideThere = DA.GetData(2, ref guideTwoCurve);
            if (guideThere)
            {
                // GetData is called again for input 2 after it already succeeded, so this early
                // return is not reached on that path.
                if (!DA.GetData(2, ref guideTwoCurve)) { return; }
                if (!guideTwoCurve.IsValid) { return; }
                guideTwoCurve.CastTo(out guideTwo);
                DA.GetData(2, ref guideTwo);
            }
            List<double> marker = new List<double>();
            DA.GetDataList(3, marker);
            bool normalized = false; DA.GetData(4, ref normalized);
            int refitCurves = 0; DA.GetData(5, ref refitCurves);
            int rebuildCurves = 0; DA.GetData(6, ref rebuildCurves);
            if (curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                //If you'd want to sweep in between curves based on a normalised 0-1 value.
                if (normalized)
                {
                    double oldMin = 0.0;
                    double oldMax = 1.0;
                    double newMin = 0.0;
                    // In normalized mode, 0-1 is stretched to 0..Count-1. With 5 curves, a factor
                    // of 0.5 becomes 2.0.
                    double newMax = curves.Count - 1;
                    for (int i = 0; i < marker.Count; i++)
                    {
                        //Maintaining ratios to 'map' the normalized values to the according curve indexes.
                        marker[i] = newMin + (marker[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                    }
                }
                //Create working lists, one to hold the integer, and one to hold the fractions between the integers (e.g. in case of a 2nd curve marker of 2.3, the fractions are '.3')
                List<int> wholes = new List<int>();
                List<double> fractions = new List<double>();
                for (int i = 0; i < marker.Count; i++)
                {
                    //Create a counter to know what the floored integer value of the current marker is.
                    int counter = 0;
                    //Create a value for 'fraction', in case it is on an edge, or already floored to an integer, to prevent errors.
                    double computed = 0.0;
                    //Keep it at the initial 'seat' of the tween that gets bridged, no matter what, so no out of index errors.
                    if (marker[i] <= 0.0)
                    {
                        counter = 0;
                        computed = 0.0;
                    }
                    //If the value is at or beyond the last curve, keep it at the last pair of curves.
                    else if (marker[i] >= curves.Count - 1)
                    {
                        counter = curves.Count - 2;
                        computed = 1.0;
                    }
                    //If the value ha a fraction after the digit, cache the integer part of it, so it can be used to define the seats of the tween.
                    else
                    {
                        // For example, 2.3 gives whole 2 and fraction 0.3; both are used to tween
                        // within the pair later.
                        counter = (int)Math.Floor(marker[i]);
                        //Only take what is to the right of the comma result, which outputs 0.???, which can be manually used against the initial input factor, to later map between the index and the next index in the input list.
                        computed = marker[i] % 1.0;
                    }
                    //Store the integer part of the input factor, and those of the 'what remains after the comma' part.
                    wholes.Add(counter);
                    fractions.Add(computed);
                }
                List<Curve> holderCurves = new List<Curve>();
                for (int i = 0; i < curves.Count; i++)
                {
                    //(Experimental) Rebuilds input curves if the val is higher than 0.
                    if (rebuildCurves > 0)
                    {
                        // As in the surface component, input 6 (Point Sample) drives Rebuild and
                        // input 5 (Refit) drives Fit.
                        Curve rebuiltCurve = curves[i].Rebuild(rebuildCurves, curves[i].Degree, false);
                        if (rebuiltCurve != null) { curves[i] = rebuiltCurve; }
                        else { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Point Sample count is too low to rebuild a curve; the original curve is used."); }
                    }
                    //(Experimental) Fits input curves if the val is higher than 0.
                    if (refitCurves > 0)
                    {
                        curves[i] = curves[i].Fit(refitCurves, DocumentTolerance(), DocumentAngleTolerance()) ?? curves[i];
                    }
                    //In case the curve is made up of multiple segments, meld it together first.
                    Curve cachedCurve;
                    Curve[] segments = curves[i].DuplicateSegments();
                    if (segments.Length > 1)
                    {
                        Point3d startPoint = curves[i].PointAtStart;
                        Interval curveDomain = curves[i].Domain;
                        //Refitting degree 2 segments before joining them.
                        for (int seg = 0; seg < segments.Length; seg++)
                        {
                            if (segments[seg].Degree == 2)
                            {
                                segments[seg] = segments[seg].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }
                        Curve[] joinedMeld = Curve.JoinCurves(segments);
                        double t;
                        //Fixing the seam if the duplicated segments can be joined into a closed curve.
                        joinedMeld[0].ClosestPoint(startPoint, out t);
                        joinedMeld[0].ChangeClosedCurveSeam(t);
                        //Restoring the domain of the meld, because when first duplicating and joining, things can get twisted around.
                        joinedMeld[0].Domain = curveDomain;
                        cachedCurve = joinedMeld[0];
                    }
                    else
                    {
                        if (curves[i].Degree == 2)
                        {
                            cachedCurve = curves[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            cachedCurve = curves[i];
                        }
                    }
                    //For some reason a HolderCurve is needed, then its value is assigned to a later used Brep.
                    holderCurves.Add(cachedCurve);
                }
                Surface cachedSurface = null;
                //With two guides, sweep the set of input curves along both rails.
                if (guideTwo != null)
                {
                    //Open the first guide by trimming it if neccessary.
                    if (guideOne.IsClosed && !guideTwo.IsClosed)
                    {
                        int divisor = 1;
                        //Trimming the curve from both ends iteratively, until its closed. Each time the closedcurve checks fail, trim again by 1 tolerance more.
                        while (guideOne.IsClosed)
                        {
                            // The trim distance grows by one document tolerance per pass and is
                            // measured on the already trimmed curve. The loop stops after 999
                            // passes.
                            Point3d trimStart = guideOne.PointAtLength(DocumentTolerance() * divisor);
                            Point3d trimEnd = guideOne.PointAtLength(guideOne.GetLength() - DocumentTolerance() * divisor);
                            double trimStartT;
                            guideOne.ClosestPoint(trimStart, out trimStartT);
                            double trimEndT;
                            guideOne.ClosestPoint(trimEnd, out trimEndT);
                            Interval trimStartToEnd = new Interval(trimStartT, trimEndT);
                            trimStartToEnd.MakeIncreasing();
                            guideOne = guideOne.Trim(trimStartToEnd);
                            divisor += 1;
                            if (divisor == 1000)
                            {
                                break;
                            };
                        }
                    }
                    //Open the second guide by trimming it if neccessary.
                    if (guideTwo.IsClosed && !guideOne.IsClosed)
                    {
                        int divisor = 1;
                        //Trimming the curve from both ends iteratively, until its closed. Each time the closedcurve checks fail, trim again by 1 tolerance more.
                        while (guideTwo.IsClosed)
                        {
                            Point3d trimStart = guideTwo.PointAtLength(DocumentTolerance() * divisor);
                            Point3d trimEnd = guideTwo.PointAtLength(guideTwo.GetLength() - DocumentTolerance() * divisor);
                            double trimStartT;
                            guideTwo.ClosestPoint(trimStart, out trimStartT);
                            double trimEndT;
                            guideTwo.ClosestPoint(trimEnd, out trimEndT);
                            Interval trimStartToEnd = new Interval(trimStartT, trimEndT);
                            trimStartToEnd.MakeIncreasing();
                            guideTwo = guideTwo.Trim(trimStartToEnd);
                            divisor += 1;
                            if (divisor == 1000)
                            {
                                break;
                            };
                        }
                    }
                    // Only the first surface of the first Brep is used. The indexing happens after
                    // the sweep result is checked.
                    Brep[] loft = Brep.CreateFromSweep(guideOne, guideTwo, holderCurves, true, DocumentTolerance());
                    if (loft == null || loft.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The sweep along the guide curves could not be created.");
                        return;
                    }
                    cachedSurface = loft[0].Surfaces[0];
                }
                //With one guide, sweep the set of input curves along that single rail.
                else if (guideTwo == null)
                {
                    Brep[] loft = Brep.CreateFromSweep(guideOne, holderCurves, true, DocumentTolerance());
                    if (loft == null || loft.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The sweep along the guide curve could not be created.");
                        return;
                    }
                    cachedSurface = loft[0].Surfaces[0];
                }
                //Give the surface a simple 0-1 domain on U and V, to make things intuitive.
                Interval simpleDomain = new Interval(0.0, 1.0);
                // A 0-1 domain in both directions lets the most frequent closest U be used
                // directly as a normalized position.
                cachedSurface.SetDomain(0, simpleDomain);
                cachedSurface.SetDomain(1, simpleDomain);
                List<double> curveCloseness = new List<double>();
                for (int c = 0; c < holderCurves.Count; c++)
                {
                    //Set closest seat in the tween as 0.
                    if (c == 0) { curveCloseness.Add(0.0); }
                    //Set furthest seat in the tween as 1.
                    else if (c == holderCurves.Count - 1) { curveCloseness.Add(1.0); }
                    else
                    {
                        //List to store all closest divisions.
                        List<double> paramTs = new List<double>();
                        //Amount of points x divisions.
                        int size = 100;
                        Point3d[] divisions = new Point3d[size];
                        //Divide the current curve by a set amount, retrieving its points.
                        double[] markerResults = holderCurves[c].DivideByCount(size - 1, true, out divisions);
                        for (int d = 0; d < divisions.Length; d++)
                        {
                            //Dummy values.
                            double u = 0.0;
                            double v = 0.0;
                            //Get the closest point's parameters to the current division.
                            cachedSurface.ClosestPoint(divisions[d], out u, out v);
                            //The 'U' of the closest point is enough to work on the isocurves of the surface when all surface domains are 0.0 to 1.0.
                            paramTs.Add(u);
                        };
                        //Arrays to hold all the points in the divisions, and their occurances.
                        List<double> allUniqueClosestTs = new List<double>();
                        List<int> countForClosestT = new List<int>();
                        for (int d = 0; d < paramTs.Count; d++)
                        {
                            int listPosition = 0;
                            bool initialized = false;
                            //The two lists hold each unique parameter, and how often it occurs.
                            for (int u = 0; u < allUniqueClosestTs.Count; u++)
                            {
                                //If the index of that closest point already occured, find it's position in the list, and up the counter list accordingly.
                                if (allUniqueClosestTs[u] == paramTs[d])
                                {
                                    countForClosestT[listPosition] += 1;
                                    initialized = true;
                                    break;
                                }
                                //Keep stepping in case the indices don't match.
                                listPosition += 1;
                            }
                            //In case the index doesn't yet show up, add it to the list of indices, and mark their addresses in the counter list as 1.
                            if (!initialized)
                            {
                                allUniqueClosestTs.Add(paramTs[d]);
                                countForClosestT.Add(1);
                            }
                        }
                        //Create the 'fake' dictionary.
                        double[] sortedUniqueParamTs = allUniqueClosestTs.ToArray();
                        int[] presortingT = countForClosestT.ToArray();
                        //Sort the pair by occurances, which will then use the same address to sort the indices themselves into a 1 to many lookup list.
                        Array.Sort(presortingT, sortedUniqueParamTs);
                        //Save the last 'u', indexed parameter on the surface for later.
                        curveCloseness.Add(sortedUniqueParamTs[sortedUniqueParamTs.Length - 1]);
                    }
                }
                //Tween on the surface.
                List<Curve> surfaceMarkers = new List<Curve>();
                for (int m = 0; m < marker.Count; m++)
                {
                    //Take the u values for each input curves, and if needed do the same for a second guide curve. Then go through and tween them through this method, where if the floor values wholes are equal to the amount of input curves, they're sealed in the last curve, instead of going out of index.
                    double oldMin = wholes[m];
                    double oldMax = wholes[m] + 1;
                    double newMin = curveCloseness[wholes[m]];
                    double newMax = curveCloseness[wholes[m] + 1];
                    double remapMarker = marker[m];
                    remapMarker = newMin + fractions[m] * (newMax - newMin) / (oldMax - oldMin);
                    //After the value is mapped (tweened) it can just be mapped to the surface's actual u value, to extract the 'middle' isocurve.
                    double surfaceParameter = cachedSurface.Domain(0).ParameterAt(remapMarker);
                    Curve isoCurve = cachedSurface.IsoCurve(1, surfaceParameter);
                    surfaceMarkers.Add(isoCurve);
                }
                DA.SetDataList(0, surfaceMarkers);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnThruCrvsCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("765223bd-7bea-4866-8e32-9512d56f8d7f"); }
        }
    }
}
