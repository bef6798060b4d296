/*
 * Blends a list of surfaces into one weighted-average NURBS surface. Each input can first be
 * rebuilt by point sampling and then refit, and is reparameterized to the 0 to 1 domain in both
 * directions. Every surface is then sampled on a shared parameter grid, and each grid point's
 * positions are averaged using the normalized weights. The averaged points are interpolated into
 * the output surface. If exactly one surface carries the whole weight, that surface is returned
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._1_Surface
{
    public class WeightedAverageSurface : GH_Component
    {
        public WeightedAverageSurface() : base("Weighted Average Surface", "WavSrf",
          "Solve the arithmetic weighted average for a set of surfaces, trimmed surfaces will be treated as untrimmed.",
          "Braravel", "Surface")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces for averaging", GH_ParamAccess.list);
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each surface", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine +
              Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped averages, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine +
              Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped averages, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input surfaces", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Surface> surfaces = new List<Surface>();
            DA.GetDataList(0, surfaces);

            List<double> weights = new List<double>();
            DA.GetDataList(1, weights);

            int fitInt = 0;
            DA.GetData(2, ref fitInt);

            int samplesInt = 0;
            DA.GetData(3, ref samplesInt);

            NurbsSurface avgSurface;
            Interval domain = new Interval(0, 1);

            // The mismatch error is raised only when both lists have items and their counts
            // differ. An empty surface list or an empty weight list passes this check.
            if (surfaces.Count != weights.Count && surfaces.Count != 0 && weights.Count != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of weights and surfaces.");
            }
            else
            {
                // A single surface is passed through as NURBS. Its weight, the refit and the
                // sampling inputs are all ignored.
                if (surfaces.Count == 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Weighted Average Surface requires atleast two surfaces" + ", the output" + " surface will be the same as the input surface.");
                    avgSurface = surfaces[0].ToNurbsSurface();
                }
                else
                {
                    // Point sampling rebuilds each surface with samplesInt control points in both
                    // directions and keeps its original degrees. A surface that cannot be rebuilt
                    // is kept as it was.
                    if (samplesInt > 0)
                    {
                        // Sampling runs before refitting, so when both inputs are positive the
                        // refit works on the already rebuilt surface.
                        for (int i = 0; i < surfaces.Count; i++)
                        {
                            Surface rebuiltSurface = surfaces[i].Rebuild(surfaces[i].Degree(0), surfaces[i].Degree(1), samplesInt, samplesInt);
                            if (rebuiltSurface != null)
                                surfaces[i] = rebuiltSurface;
                        }
                    }

                    // Refit surface
                    if (fitInt > 0)
                    {
                        for (int i = 0; i < surfaces.Count; i++)
                        {
                            // Refits with degree fitInt in both directions at the document
                            // tolerance. A null result leaves the surface unchanged.
                            Surface fittedSurface = surfaces[i].Fit(fitInt, fitInt, GH_Component.DocumentTolerance());
                            if (fittedSurface != null)
                                surfaces[i] = fittedSurface;
                        }
                    }

                    List<NurbsSurface> nurbsSrfs = new List<NurbsSurface>();

                    for (int i = 0; i < surfaces.Count; i++)
                    {
                        // Both directions are set to 0 to 1 on the surfaces in the list itself,
                        // which are the ones sampled later through PointAt. This makes the same
                        // (u, v) pair land at matching relative positions on every surface.
                        surfaces[i].SetDomain(0, domain);
                        surfaces[i].SetDomain(1, domain);

                        NurbsSurface nurbsSrf = surfaces[i].ToNurbsSurface();
                        nurbsSrfs.Add(nurbsSrf);
                    }

                    List<int> countsU = new List<int>();
                    List<int> countsV = new List<int>();
                    List<int> degreesU = new List<int>();
                    List<int> degreesV = new List<int>();

                    for (int i = 0; i < nurbsSrfs.Count; i++)
                    {
                        int countU = nurbsSrfs[i].Points.CountU;
                        int degreeU = nurbsSrfs[i].Degree(0);
                        int countV = nurbsSrfs[i].Points.CountV;
                        int degreeV = nurbsSrfs[i].Degree(1);

                        countsU.Add(countU);
                        countsV.Add(countV);
                        degreesU.Add(degreeU);
                        degreesV.Add(degreeV);
                    }

                    // The grid uses about twice the densest control point count. For example, a
                    // largest CountU of 4 gives 7 intervals, so sampleU is 1/7 and i runs from 0
                    // to 7. That yields 8 samples covering 0 to 1.
                    int maxCountU = Enumerable.Max(countsU) * 2 - 1;
                    int maxCountV = Enumerable.Max(countsV) * 2 - 1;
                    int maxDegreeU = Enumerable.Max(degreesU);
                    int maxDegreeV = Enumerable.Max(degreesV);

                    double sampleU = 1 / (double)maxCountU;
                    double sampleV = 1 / (double)maxCountV;

                    List<Point3d> cpsAllSrfs = new List<Point3d>();

                    for (int i = 0; i < maxCountU + 1; i++)
                    {
                        for (int j = 0; j < maxCountV + 1; j++)
                        {
                            // The surface index is the innermost loop, so each run of
                            // surfaces.Count consecutive points belongs to one grid location, in
                            // surface order.
                            for (int k = 0; k < nurbsSrfs.Count; k++)
                            {
                                Point3d cp = surfaces[k].PointAt(i * sampleU, j * sampleV);
                                cpsAllSrfs.Add(cp);
                            }
                        }
                    }

                    List<Point3d> avgCps = new List<Point3d>();

                    // Weights are divided by their sum, so their absolute scale does not matter.
                    // For example, weights 1 and 3 sum to 4 and become 0.25 and 0.75. This check
                    // only runs after all the sampling is done.
                    double weightSum = weights.Sum();

                    if (weightSum == 0 && weights.Count != 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The added weights of all surfaces equals zero, this is not valid.");
                        return;
                    }

                    // Each pass handles one grid location, reading its block at offset i *
                    // surfaces.Count.
                    for (int i = 0; i < cpsAllSrfs.Count / surfaces.Count; i++)
                    {
                        List<Point3d> cpsSet = new List<Point3d>();

                        for (int j = 0; j < surfaces.Count; j++)
                        {
                            Point3d cp = cpsAllSrfs[i * surfaces.Count + j];
                            cpsSet.Add(cp);
                        }

                        Point3d oneAvgCp = new Point3d(0, 0, 0);

                        for (int k = 0; k < surfaces.Count; k++)
                        {
                            // Each surface's sample is scaled by its normalized weight and added,
                            // starting from the origin.
                            oneAvgCp += cpsSet[k] * (weights[k] / weightSum);
                        }

                        avgCps.Add(oneAvgCp);
                    }

                    List<int> indexWeight1 = new List<int>();

                    for (int i = 0; i < surfaces.Count; i++)
                    {
                        // Finds weights equal to the total within 0.001. For example, weights 0,
                        // 1, 0 sum to 1, so only index 1 matches. Weights 2, -2, 2 sum to 2, so
                        // indices 0 and 2 both match.
                        if (Math.Abs(weights[i] - weightSum) < 0.001)    // if there is a surface in weights where it = 100%
                        {
                            indexWeight1.Add(i);    // store it's index in the weights list
                        }
                    }

                    // With exactly one match, the output is that surface's NURBS form after any
                    // sampling, refit and domain reset. With zero or several matches, the averaged
                    // grid is interpolated.
                    if (indexWeight1.Count == 1)    // if it exists, only 1 counts
                    {
                        int index100 = indexWeight1[0];
                        avgSurface = nurbsSrfs[index100];
                    }
                    else
                    {
                        // Interpolates the (maxCountU + 1) by (maxCountV + 1) grid, using the
                        // highest U and V degrees found among the inputs. Neither direction is
                        // closed.
                        avgSurface = NurbsSurface.CreateThroughPoints(avgCps, maxCountU + 1, maxCountV + 1, maxDegreeU, maxDegreeV, false, false);
                    }
                }

                DA.SetData(0, avgSurface);
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfWavSrfIcon;
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("64d492ab-3f43-46f2-941b-c2376580f0dc");
    }
}
