/*
 * Computes a weighted mean of a list of planes as a Grasshopper component. Each plane's origin, X
 * axis and Y axis is scaled by its weight divided by the sum of all weights, and the scaled values
 * are summed. A plane is then built from the three sums. The blended X and Y axes need not be
 * perpendicular, so the result is rotated about its origin to split the difference between its own
 * Y axis and the blended Y axis. A single input plane is passed through unchanged with a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Plane._1_Plane
{
    public class WeightedAveragePlane : GH_Component
    {
        public WeightedAveragePlane() : base("Weighted Average Plane", "WavPln", "Solve the arithmetic weighted average for a set of planes.", "Braravel", "Plane")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes for averaging", GH_ParamAccess.list);
            // Weights are matched to planes by index, so the i-th weight applies to the i-th
            // plane.
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each plane", GH_ParamAccess.list);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input planes", GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Plane> planes = new List<Plane>();
            DA.GetDataList(0, planes);

            List<double> weight = new List<double>();
            DA.GetDataList(1, weight);

            Plane averagePlane = new Plane();

            #region Error Checking

            // With one plane the weights are neither read nor checked, and that plane is the
            // output.
            if (planes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Weighted Average Plane requires atleast two planes, the output plane will be the same as the input plane.");
                averagePlane = planes[0];

                #endregion
            }
            else
            {
                #region Error Checking
                
                // A count mismatch is reported whenever planes are supplied, including when the
                // weight list is empty.
                if (planes.Count != weight.Count && planes.Count != 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of weights and planes.");
                    return;
                }

                else if (weight.Sum() == 0 && weight.Count != 0)
                {
                    // Negative weights are accepted. Only a total of exactly zero is rejected,
                    // because every blending factor divides by that total.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The added weights of all planes equals zero, this is not valid.");
                    return;
                }
                #endregion

                // Origins and axes are split into separate lists so that each one can be blended
                // on its own.
                List<Point3d> origins = new List<Point3d>();
                List<Vector3d> xaxes = new List<Vector3d>();
                List<Vector3d> yaxes = new List<Vector3d>();

                #region Get Plane Properties

                for (int i = 0; i < planes.Count; i++)
                {
                    Point3d eachOrigin = planes[i].Origin;
                    Vector3d eachXV = planes[i].XAxis;
                    Vector3d eachYV = planes[i].YAxis;

                    origins.Add(eachOrigin);
                    xaxes.Add(eachXV);
                    yaxes.Add(eachYV);
                }
                #endregion

                #region Calculate Weighted Average
                Point3d averageOrigin = new Point3d(0, 0, 0);
                Vector3d averageXV = new Vector3d(0, 0, 0);
                Vector3d averageYV = new Vector3d(0, 0, 0);

                for (int i = 0; i < planes.Count; i++)
                {
                    // Example: weights 1 and 3 with origins (0,0,0) and (4,0,0) give factors 0.25
                    // and 0.75, so the mean origin is (3,0,0). The axes are blended the same way
                    // without being normalised, so the summed vectors can be shorter than unit
                    // length.
                    averageOrigin = averageOrigin + (origins[i] * (weight[i] / weight.Sum()));
                    averageXV = averageXV + (xaxes[i] * (weight[i] / weight.Sum()));
                    averageYV = averageYV + (yaxes[i] * (weight[i] / weight.Sum()));
                }

                // The Plane constructor takes its X axis from the blended X direction. It then
                // makes Y perpendicular to X within the plane of the two directions, so the
                // plane's Y can differ from the blended Y.
                averagePlane = new Plane(averageOrigin, averageXV, averageYV);

                #endregion

                #region Global Rotation
                Vector3d orginalPlaneYAxis = averageYV;

                orginalPlaneYAxis.Unitize();
                averagePlane.YAxis.Unitize();
                Vector3d halfAngleRotation;
                // Halving the difference of the two unit Y vectors and adding it to the plane's Y
                // puts the rotation target midway between them. Example: if the blended axes are
                // 80 degrees apart, the plane's Y is 10 degrees from the blended Y. Rotating
                // toward the midpoint turns the plane 5 degrees, leaving each of its axes about 5
                // degrees from its blended counterpart.
                halfAngleRotation = (orginalPlaneYAxis - averagePlane.YAxis) * .5;
                Vector3d rotationHandle = averagePlane.YAxis + halfAngleRotation;
                // Rotating about the averaged origin keeps the origin fixed while both axes turn.
                averagePlane.Transform(Transform.Rotation(averagePlane.YAxis, rotationHandle, averageOrigin));

                #endregion

            }
            #region Set Data
            DA.SetData(0, averagePlane);
            #endregion

        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfWavPlnIcon;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("17c46485-f517-48a4-828d-3ca801efca2b");
    }
}
