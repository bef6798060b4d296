/*
 * Grasshopper component that turns a path through reference points into a polyline whose segments
 * point only along the given target vectors. For each step it measures the angle from the step's
 * direction to every target and picks the smallest. The chosen unit vector is scaled to a length
 * and added to the last placed point. In keep-length mode the direction and length come from each
 * pair of reference points. The total length then matches the reference polyline, but the error
 * adds up along the path. Otherwise each step aims from the point already placed to the next
 * reference point, so earlier error is corrected as it goes.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Braravel.Components.Components_Curve._5_Curve
{
    /// <summary>
    /// DiscretePolyline component
    /// </summary>
    public class DiscretePolyline : GH_Component
    {
        /// <summary>
        /// DiscretePolyline Constructor
        /// </summary>
        public DiscretePolyline()
            : base("Discrete Polyline", "DPLine", "Create a polyline made of target vector oriented segments by finding the closest target vector by angle to each vector between the reference vertices.", "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("References", "R", "Reference vertices", GH_ParamAccess.list);
            pManager.AddVectorParameter("Targets", "T", "Target vector set", GH_ParamAccess.list);
            // Defaults to false, which selects the self-correcting mode below.
            pManager.AddBooleanParameter("Keep Length", "K", "Keep the lengths between reference vertices for the discrete polyline segment lengths, result " +
                "discrete polyline will deviate more from reference vertices but have the same length as a regular polyline through the vertices would have", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Discrete", "D", "Resulting discrete polyline", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Variables
            List<Point3d> refVertices = new List<Point3d>();
            List<Vector3d> targetVectors = new List<Vector3d>();
            bool keepLength = false;

            //Access Data
            DA.GetDataList(0, refVertices);
            DA.GetDataList(1, targetVectors);
            DA.GetData(2, ref keepLength);

            //Set output
            List<Point3d> points = new List<Point3d>();
            // Both modes start from the first reference point, so the result begins exactly there.
            points.Add(refVertices[0]);

            // The two ifs are exclusive, so exactly one mode adds the remaining points.
            if (keepLength)
            {
                List<Vector3d> dVectors = new List<Vector3d>();

                // Builds every step vector first; points are chained afterwards from the seeded
                // first point.
                for (int i = 0; i < refVertices.Count - 1; i++)
                {
                    double[] angles = new double[targetVectors.Count];
                    for (int j = 0; j < targetVectors.Count; j++)
                    {
                        Vector3d vector = refVertices[i + 1] - refVertices[i];
                        // VectorAngle gives the unsigned angle between the vectors, so a target
                        // and its reverse are different choices. For a step of (3,1,0), X gives
                        // about 0.32 and Y about 1.25, so X is chosen.
                        angles[j] = Vector3d.VectorAngle(vector, targetVectors[j]);
                    }

                    // A fresh copy is taken for each segment because the sort below reorders it,
                    // and the input list must keep its order for the next segment.
                    Vector3d[] targets = targetVectors.ToArray();

                    // Sorts the angles and reorders the targets in step with them, so targets[0]
                    // is the target closest by angle. Array.Sort is not stable, so ties are not
                    // settled by input order.
                    Array.Sort(angles, targets);

                    // Uses the spacing of the reference points, so the total length equals the
                    // reference polyline's. For (0,0,0) to (3,1,0) this is √10 ≈ 3.162.
                    double length = refVertices[i].DistanceTo(refVertices[i + 1]);

                    Vector3d nVector = targets[0];
                    // Unitizing makes the target's own magnitude irrelevant; only its direction is
                    // used.
                    nVector.Unitize();
                    dVectors.Add(nVector * length);
                }

                for (int i = 0; i < refVertices.Count - 1; i++)
                {
                    // Each new point is the previous one plus its step vector. With targets X and
                    // Y, references (0,0,0), (3,1,0), (3,4,0) give (3.162,0,0), then (3.162,3,0).
                    Point3d next = points[i] + dVectors[i];
                    points.Add(next);
                }
            }
            
            if (!keepLength)
            {
                // Tracks the last placed point, which is where both direction and length are
                // measured from.
                Point3d start = points[0];
                for (int i = 0; i < refVertices.Count - 1; i++)
                {
                    // Measures from the point already placed rather than from the previous
                    // reference, so earlier drift is corrected.
                    Vector3d vector = refVertices[i + 1] - start;

                    double[] angles = new double[targetVectors.Count];
                    for (int j = 0; j < targetVectors.Count; j++)
                    {
                        angles[j] = Vector3d.VectorAngle(vector, targetVectors[j]);
                    }

                    Vector3d[] targets = targetVectors.ToArray();

                    Array.Sort(angles, targets);

                    Vector3d nVector = targets[0];
                    nVector.Unitize();

                    // With the same example, the second step runs from (3.162,0,0) toward (3,4,0).
                    // It picks Y with length about 4.003 and ends at (3.162,4.003,0).
                    double length = start.DistanceTo(refVertices[i + 1]);

                    start += nVector * length;
                    points.Add(start);
                }
            }
            
            Polyline dsPoly = new Polyline(points);
            // Each reference point after the first adds one point, so a single reference point
            // leaves a one-point polyline.
            if (dsPoly.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Discrete Polyline requires atleast 2 points.");
            }
            DA.SetData(0, dsPoly);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfDPlineIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("754cc740-cd7c-43df-8ec4-7737d3a8cafe"); }
        }

        /// <summary>
        /// Places the component in the fifth exposure group of its tab.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
    }
}
