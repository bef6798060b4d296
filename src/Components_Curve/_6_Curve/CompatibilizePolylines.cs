/*
 * Brings a list of polylines to a common control point count, the largest among them, by adding
 * vertices along existing segments so that each shape stays the same. Curves already at that count
 * pass through unchanged. Two-point curves are rebuilt as degree-1 curves with the target count.
 * All others get midpoints or evenly spaced points, which are merged with their original vertices
 * in curve-parameter order. A parallel boolean list reports, for each input, whether its count
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class CompatibilizePolylines : GH_Component
    {
        public CompatibilizePolylines()
            : base("Compatibilize Polylines", "ComPLines",
                "Make a set of polylines compatible(equal) in control point count without changing their shapes.",
                "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polylines", "Pl", "Set of polylines to make compatible", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Compatibilized", "C", "Resulting compatible polylines",
                GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R",
                "True if polyline was made compatible(control point count changed), False if polyline was already compatible",
                GH_ParamAccess.list);
        }

        /// <summary>
        /// Counts and segment tallies are gathered in a first pass, so the target is known before
        /// any curve is changed.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var dupInput = new List<Rhino.Geometry.Curve>();
            DA.GetDataList(0, dupInput);

            var outputCurve = new List<Rhino.Geometry.Curve>();
            var outputCurveBool = new List<bool>();
            var controlPointCountList = new List<int>();
            var segCount = new List<int>();

            for (var i = 0; i < dupInput.Count; i++)
            {
                var controlPointCount = dupInput[i].ToNurbsCurve().Points.Count;
                controlPointCountList.Add(controlPointCount);

                var segments = dupInput[i].DuplicateSegments();
                var count = segments.Length;
                segCount.Add(count);
            }

            // The target is the plain maximum, so the polyline with the most points is left alone;
            // counts 4, 7 and 5 give 7.
            var controlPointCountMax = controlPointCountList.Max();

            for (var i = 0; i < dupInput.Count; i++)
            {
                // Always the target minus this curve's count, because the target is the maximum.
                var controlPointNeed = Math.Abs(dupInput[i].ToNurbsCurve().Points.Count - controlPointCountMax);
                if (controlPointNeed == 0)
                {
                    var output = dupInput[i];
                    outputCurve.Add(output);
                    outputCurveBool.Add(false);
                }
                else if (controlPointCountList[i] == 2)
                {
                    // A two-point curve is a single segment, so it is rebuilt as degree 1 with the
                    // target number of points.
                    var output = dupInput[i].Rebuild(controlPointCountMax, 1, false);
                    outputCurve.Add(output);
                    outputCurveBool.Add(true);
                }
                else
                {
                    // making a list of points for reconstructing a curve
                    var ptList = new List<Rhino.Geometry.Point3d>();

                    // new curve point added at equal distance between segments
                    var ptListInBetween = new List<Rhino.Geometry.Point3d>();

                    // all the points added with the computation of the closest point
                    var ptListAllOrdered = new List<Rhino.Geometry.Point3d>();
                    var parA = new List<double>(); // point parameter for the closest point computation
                    var dm = new Rhino.Geometry.Interval(0, 1);
                    var splitSegments = dupInput[i].DuplicateSegments();

                    // Unit domains make PointAt(.5) the parameter midpoint of each segment.
                    for (var j = 0; j < segCount[i]; j++)
                    {
                        splitSegments[j].Domain = dm;
                    }

                    // If no more points are missing than there are segments, each of the first
                    // segments gets one midpoint; 2 missing points on a 5-segment polyline halve
                    // segments 0 and 1.
                    if (controlPointNeed <= segCount[i])
                    {
                        for (var j = 0; j < controlPointNeed; j++)
                        {
                            var pt = splitSegments[j].PointAt(.5);
                            ptListInBetween.Add(pt);
                        }
                    }
                    else
                    {
                        // Otherwise each segment gets the quotient, the first rem segments get one
                        // extra, and the points sit at equal fractions. For example, 5 points over
                        // 2 segments give 3 at 1/4, 1/2 and 3/4, then 2 at 1/3 and 2/3.
                        var div = controlPointNeed / segCount[i];
                        var rem = controlPointNeed % segCount[i];
                        var a = new List<int>();

                        for (var j = 0; j < segCount[i]; j++)
                        {
                            a.Add(div);
                        }

                        for (var j = 0; j < rem; j++)
                        {
                            a[j] = a[j] + 1;
                        }

                        for (var j = 0; j < segCount[i]; j++)
                        {
                            for (var k = 0; k < a[j]; k++)
                            {
                                var pt = splitSegments[j].PointAt(1.0 / (a[j] + 1.0) * (k + 1.0));
                                ptListInBetween.Add(pt);
                            }
                        }
                    }

                    // The original vertices join the new points, and the sort below puts them all
                    // in order along the curve.
                    for (var j = 0; j < controlPointCountList[i]; j++)
                    {
                        ptList.Add(dupInput[i].ToNurbsCurve().Points[j].Location);
                    }

                    ptListInBetween.AddRange(ptList);

                    // getting the parameter for the newly created points
                    for (var j = 0; j < ptListInBetween.Count; j++)
                    {
                        double a;
                        dupInput[i].ClosestPoint(ptListInBetween[j], out a);
                        parA.Add(a);
                    }

                    // arrange order of the points and params
                    var arrayA = ptListInBetween.ToArray();
                    var paramA = parA.ToArray();

                    // With the parameter array as keys, Array.Sort reorders the points by where
                    // they lie on the curve.
                    Array.Sort(paramA, arrayA);
                    ptListAllOrdered = arrayA.ToList();
                    // The first and last vertices of a closed polyline coincide; moving the first
                    // sorted point to the end keeps the result closed.
                    if (dupInput[i].IsClosed)
                    {
                        var ptLast = ptListAllOrdered[0];
                        ptListAllOrdered.RemoveAt(0);
                        ptListAllOrdered.Insert(ptListAllOrdered.Count, ptLast);
                    }

                    // make polyline from the arranged points
                    var output = Rhino.Geometry.Curve.CreateControlPointCurve(ptListAllOrdered, 1);
                    outputCurve.Add(output);
                    outputCurveBool.Add(true);
                }
            }

            // Both outputs are lists aligned with the input, holding one curve and one flag per
            // polyline.
            DA.SetDataList(0, outputCurve);
            DA.SetDataList(1, outputCurveBool);
        }

        protected override Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfComPLinesIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("d4539e28-430e-495f-a691-e79d1b83eb01"); }
        }
    }
}
