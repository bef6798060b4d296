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
    /// Samples every surface on a shared parameter grid and averages the samples point by point.
    /// Because the average is fitted through these points, the result is a surface that passes
    /// through the averaged samples, not one that averages the control points.
    /// </summary>
    public class AverageSurface_OBSOLETE: GH_Component
    {
        public AverageSurface_OBSOLETE() : base("Average Surface", "AvrSrf", "Solve the arithmetic average for a set of surfaces, trimmed surfaces will be treated as untrimmed.", "Braravel", "Surface") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Surfaces for averaging", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input surfaces", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare a placeholder list variable for adding incoming data dump from Grasshopper Data Access (DA)
            List<Surface> allSurfaces = new List<Surface>();

            // Retrieve incoming surface data from Grasshopper Data Access (DA)
            DA.GetDataList(0, allSurfaces);

            // Declare a list to store incoming surfaces converted to NurbsSurfaces
            List<NurbsSurface> allNurbsSurfaces = new List<NurbsSurface>();

            // Declare a domain to assign to NurbsSurface conversions
            Interval standardDomain = new Interval(0, 1);

            // Convert incoming surface to NurbsSurfaces, then make NurbsSurfaces standard domain [0 to 1], and add them to declared list
            for (int i = 0; i < allSurfaces.Count; i++)
            {
                // This changes the domains of the input surfaces in place. The sampling below uses
                // the input surfaces directly, so each one must have a 0 to 1 domain for its grid
                // parameters to line up.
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
            // This is the step between sample parameters, so i * standardU runs from 0 to exactly
            // 1 at i = maxCountU.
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

            // Go to each point collection (one for each surface)
            for (int i = 0; i < newPts.Count / allNurbsSurfaces.Count; i++)
            {
                // Declare a list to store X Y Z points components for each surface, these values will be summed after this (X1+X2+X3... and Y1+Y2+Y3... and Z1+Z2+Z3...)
                List<double> oldPtsX = new List<double>();
                List<double> oldPtsY = new List<double>();
                List<double> oldPtsZ = new List<double>();

                // Go to each surface and get its point data at its "digital" point collection components and add them to their respective list
                for (int k = 0; k < allNurbsSurfaces.Count; k++)
                {
                    double oldX = newPts[i * allNurbsSurfaces.Count + k].X;
                    double oldY = newPts[i * allNurbsSurfaces.Count + k].Y;
                    double oldZ = newPts[i * allNurbsSurfaces.Count + k].Z;

                    oldPtsX.Add(oldX);
                    oldPtsY.Add(oldY);
                    oldPtsZ.Add(oldZ);
                }

                // Get average X, Y and Z component from each surfaces point data and get their point components back together to get their average point
                Point3d newPt = new Point3d(oldPtsX.Sum(), oldPtsY.Sum(), oldPtsZ.Sum());
                // Divides the summed coordinates by the surface count to get the mean point.
                newPt /= allNurbsSurfaces.Count;

                // Add points to declared list
                resultPts.Add(newPt);
            }

            // Create one surface from averaged points and number of U & V counts
            NurbsSurface averagedSrf = NurbsSurface.CreateThroughPoints(resultPts, maxCountU + 1, maxCountV + 1, maxDegreeU, maxDegreeV, false, false);

            // Pass output surface
            DA.SetData(0, averagedSrf);
        }

        protected override System.Drawing.Bitmap Icon { get { return Resources.PfAvrSrfIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override Guid ComponentGuid { get { return new Guid("e5f34c16-ec7b-4b97-8a1a-b75bba08c04a"); } }
    }
}
