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
    /// Same sampling average as the older component, but with optional resampling and refitting
    /// first, and a pass-through when there is a single surface.
    /// </summary>
    public class AverageSurface : GH_Component
    {
        public AverageSurface() : base("Average Surface", "AvrSrf", "Solve the arithmetic average for a set of surfaces, trimmed surfaces will be treated as untrimmed.", "Braravel", "Surface") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces for averaging", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine 
                                                     + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine 
                                                     + "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped averages, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine
                                                             + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine 
                                                             + "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped averages, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input surfaces", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare a placeholder list variable for adding incoming data dump from Grasshopper Data Access (DA)
            List<Surface> allSurfaces = new List<Surface>();
            int refitInput = 0;
            int pointSampleInput = 0;

            // Retrieve incoming surface data from Grasshopper Data Access (DA)
            DA.GetDataList(0, allSurfaces);
            DA.GetData(1, ref refitInput);
            DA.GetData(2, ref pointSampleInput);

            NurbsSurface resultingAverageSurface;

            // Declare a domain to assign to NurbsSurface conversions
            Interval standardDomain = new Interval(0, 1);

            // Check if there is more than one surface, if not output input surface
            if (allSurfaces.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Average Surface requires atleast two surfaces, the output surface will be the same as the input surface.");
                // An empty list takes the else branch and throws at Max. Only exactly one surface
                // is returned unchanged.
                resultingAverageSurface = allSurfaces[0].ToNurbsSurface();
            }
            else
            {
                // Resample input surface control point layout if "Point Sample" integer is greater than 0
                if (pointSampleInput > 0)
                {
                    // Resampling comes before refit, so when both are set, the refit works on the
                    // resampled surfaces. The sample count is used for both U and V, and the
                    // degrees are kept.
                    for (int i = 0; i < allSurfaces.Count; i++)
                    {
                        NurbsSurface rebuiltSurface = allSurfaces[i].Rebuild(allSurfaces[i].Degree(0), allSurfaces[i].Degree(1), pointSampleInput, pointSampleInput);

                        if (rebuiltSurface != null)
                        {
                            allSurfaces[i] = rebuiltSurface;
                        }
                    }
                }

                // Rebuild input surface control point layout if "Refit" integer is greater than 0
                if (refitInput > 0)
                {
                    for (int i = 0; i < allSurfaces.Count; i++)
                    {
                        // A failed fit leaves the surface as it was, so surfaces may still differ
                        // in control point layout.
                        Surface fitSurface = allSurfaces[i].Fit(refitInput, refitInput, GH_Component.DocumentTolerance());

                        if (fitSurface != null)
                        {
                            allSurfaces[i] = fitSurface;
                        }
                    }
                }

                // Declare a list to store incoming surfaces converted to NurbsSurfaces
                List<NurbsSurface> allNurbsSurfaces = new List<NurbsSurface>();

                // Convert incoming surface to NurbsSurfaces, then make NurbsSurfaces standard domain [0 to 1], and add them to declared list
                for (int i = 0; i < allSurfaces.Count; i++)
                {
                    // The rebuilt or fitted surfaces are reset to 0 to 1 here, after the
                    // replacements above, so the sampling uses the final objects.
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
                    newPt /= allNurbsSurfaces.Count;

                    // Add points to declared list
                    resultPts.Add(newPt);
                }

                // Create one surface from averaged points and number of U & V counts
                resultingAverageSurface = NurbsSurface.CreateThroughPoints(resultPts, maxCountU + 1, maxCountV + 1, maxDegreeU, maxDegreeV, false, false);
            }

            // Pass output surface
            DA.SetData(0, resultingAverageSurface);
        }

        protected override System.Drawing.Bitmap Icon { get { return Resources.PfAvrSrfIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        public override Guid ComponentGuid { get { return new Guid("1b3b47d1-d783-454b-9e71-2423b62be640"); } }
    }
}
