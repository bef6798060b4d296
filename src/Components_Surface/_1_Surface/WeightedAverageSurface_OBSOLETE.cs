using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._1_Surface
{
    /// <summary>
    /// Works like the plain average, but each sample point is scaled by its weight divided by the
    /// sum of all weights.
    /// </summary>
    public class WeightedAverageSurface_OBSOLETE: GH_Component
    {
        public WeightedAverageSurface_OBSOLETE() : base("Weighted Average Surface", "WavSrf", "Solve the arithmetic weighted average for a set of surfaces, trimmed surfaces will be treated as untrimmed.", "Braravel", "Surface") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Surfaces for averaging", GH_ParamAccess.list);
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each surface", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input surfaces", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare a placeholder list variable for adding incoming data dump from Grasshopper Data Access (DA)
            List<Surface> allSurfaces = new List<Surface>();
            List<Double> allWeights = new List<double>();

            // Retrieve incoming surface data from Grasshopper Data Access (DA)
            DA.GetDataList(0, allSurfaces);
            DA.GetDataList(1, allWeights);

            // A count mismatch stops the component only when both lists are non-empty. If either
            // list is empty, the check is skipped, and later code fails on Max or on indexing.
            if (allSurfaces.Count != allWeights.Count && allSurfaces.Count != 0 && allWeights.Count != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of weights and surfaces.");
                return;
            }

            // Declare a list to store incoming surfaces converted to NurbsSurfaces
            List<NurbsSurface> allNurbsSurfaces = new List<NurbsSurface>();

            // Declare a domain to assign to NurbsSurface conversions
            Interval standardDomain = new Interval(0, 1);

            // Convert incoming surface to NurbsSurfaces, then make NurbsSurfaces standard domain [0 to 1], and add them to declared list
            for (int i = 0; i < allSurfaces.Count; i++)
            {
                allSurfaces[i].SetDomain(0, standardDomain);
                allSurfaces[i].SetDomain(1, standardDomain);

                NurbsSurface nurbsSurface = allSurfaces[i].ToNurbsSurface();

                allNurbsSurfaces.Add(nurbsSurface);
            }

            // Declare lists to store values for each NurbsSurface
            List<Int32> allCountsU = new List<Int32>();
            List<Int32> allCountsV = new List<Int32>();
            List<Int32> allDegreesU = new List<Int32>();
            List<Int32> allDegreesV = new List<Int32>();

            // For each NurbsSurface store its counts (in X and Y) and its degrees (in X and Y)
            // and then add the values to their declared list
            for (int i = 0; i < allNurbsSurfaces.Count; i++)
            {
                int countU = allNurbsSurfaces[i].Points.CountU;
                int degreeU = allNurbsSurfaces[i].Degree(0);

                int countV = allNurbsSurfaces[i].Points.CountV;
                int degreeV = allNurbsSurfaces[i].Degree(1);

                allCountsU.Add(countU);
                allCountsV.Add(countV);
                allDegreesU.Add(degreeU);
                allDegreesV.Add(degreeV);
            }

            // Get the maximum X and Y counts and then double it, maximum X and Y degrees

            //Get maximum X count and double it
            int maxCountU = allCountsU.Max() * 2 - 1;

            //Get maximum Y count and double it
            int maxCountV = allCountsV.Max() * 2 - 1;

            //Get maximum X degree
            int maxDegreeU = allDegreesU.Max();

            //Get maximum Y degree
            int maxDegreeV = allDegreesV.Max();

            // Get counts for a standard domain [0 to 1] in X and Y to interpret X and Y counts [0 to (maxCountX/Y - 1)] to standard domain
            double standardU = 1.0 / (maxCountU);
            double standardV = 1.0 / (maxCountV);

            // Declare list to add points to create new control point grid for all surfaces
            List<Point3d> newPts = new List<Point3d>();

            // Go to each "digital output" (X and Y local XY of surface on standard domain [0 to 1]) of grid 
            for (int i = 0; i < maxCountU + 1; i++)
            {
                for (int j = 0; j < maxCountV + 1; j++)
                {
                    // Go to each NurbsSurface in the input surfaces collection and store X Y Z point data  
                    for (int k = 0; k < allNurbsSurfaces.Count; k++)
                    {
                        // Get all points of surfaces at "digital output" X Y of declared grid
                        Point3d renewedPt = allSurfaces[k].PointAt(i * standardU, j * standardV);

                        // Add points to declared list
                        newPts.Add(renewedPt);
                    }
                }
            }

            // Declare list to store new points after they have been averaged
            List<Point3d> resultPts = new List<Point3d>();

            // Check if the weights add up to 0, if so then don't divide all incoming point3ds coordinate components by 0
            double totalWeights = allWeights.Sum();

            // Dividing by a zero total would give infinite or NaN points. Weights that cancel out,
            // such as 1 and -1, also reach this check.
            if (totalWeights == 0  && allWeights.Count != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The added weights of all surfaces equals zero, this is not valid.");
                return;
            }

            // The divisor is the surface count, so the weights list must be at least as long as
            // the surface list for the weight indexing below.
            for (int i = 0; i < newPts.Count / allSurfaces.Count; i++)
            {
                // Declare a list to store X Y Z points components for each surface, these values will be added together after this (X1+X2+X3... and Y1+Y2+Y3... and Z1+Z2+Z3...)
                List<Point3d> oldPts = new List<Point3d>();

                // Go to each surface and get its point data at its "digital" point collection components and add them to their respective list
                for (int k = 0; k < allSurfaces.Count; k++)
                {
                    var oldPt = newPts[i * allSurfaces.Count + k];
                    oldPts.Add(oldPt);
                }

                // Get average X, Y and Z component from each surfaces point data and get their point components back together to get their average point
                Point3d newPt = new Point3d(0, 0, 0);

                for (int j = 0; j < allSurfaces.Count; j++)
                {
                    // The normalised weights add up to 1. For weights 1 and 3 each point is 0.25 *
                    // P0 + 0.75 * P1.
                    newPt += oldPts[j] * (allWeights[j] / totalWeights);
                }

                // Add points to declared list
                resultPts.Add(newPt);
            }

            // check if any weight matches the total weight, if so then output surface is the same as that input surface
            List<int> indexOfMaxWeight = new List<int>();
            for (int i = 0; i < allSurfaces.Count; i++)
            {
                // A weight within 0.001 of the total means the others sum to about zero. Negative
                // weights count here, for example 2, 1 and -1.
                if (Math.Abs(allWeights[i] - totalWeights) < 0.001)
                {
                    indexOfMaxWeight.Add(i);
                }
            }

            NurbsSurface averagedSrf;

            // When exactly one surface carries the whole weight, its converted surface is returned
            // unchanged instead of a refitted copy. If more than one surface matches, the fitted
            // surface is used.
            if (indexOfMaxWeight.Count == 1)
            {
                int index = indexOfMaxWeight[0];
                averagedSrf = allNurbsSurfaces[index];
            }
            else
            {
                // Create one surface from averaged points and number of U & V counts
                averagedSrf = NurbsSurface.CreateThroughPoints(resultPts, maxCountU + 1, maxCountV + 1, maxDegreeU, maxDegreeV, false, false);
            }

            // Pass output surface
            DA.SetData(0, averagedSrf);
        }

        protected override System.Drawing.Bitmap Icon { get { return Resources.PfWavSrfIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override Guid ComponentGuid { get { return new Guid("f1f7058b-ed91-4af8-90b6-896ce468c52f"); } }
    }
}
