using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;

using Rhino;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Vector._2_Vector
{
    /// <summary>
    /// Picks the target vector with the smallest angle to the reference. Angles run 0..π, so
    /// direction matters but length does not.
    /// </summary>
    public class ClosestVector : GH_Component
    {
        public ClosestVector() : base("Closest Vector", "CVec",
            "Find the closest target vector by angle to a reference vector.", //component description
            "Braravel", // component category
            "Vector" // component sub-category
         ) { }

        // componen parameters inputs
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Reference", "R", //parameter name, nickname and description
                "Reference vector to search from", //parameter description
                GH_ParamAccess.item); // parameter access pattern
            pManager.AddVectorParameter("Targets", "T", //parameter name, nickname and description
                "Target vector set to search", //parameter description
                GH_ParamAccess.list); // parameter access pattern
            pManager.AddBooleanParameter("Keep Length", "K", //parameter name, nickname and description
                "Keep the length of the reference vector", //parameter description
                GH_ParamAccess.item, false); // parameter access pattern, default or fallback value
        }

        // component parameters ouputs
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Closest", "C", //parameter name, nickname and description
                "Closest target vector by angle to the reference vector", // parameter description
                GH_ParamAccess.item); // parameter access pattern
            pManager.AddIntegerParameter("Index", "i", //parameter name, nickname and description
                "Index of the closest target vector by angle to the reference vector", // parameter description
                GH_ParamAccess.item); // parameter access pattern
            pManager.AddNumberParameter("Angle", "A", //parameter name, nickname and description
                "Angle between the reference vector and closest target vector in radians", //parameter description
                GH_ParamAccess.item); // parameter access pattern
        }

        // solve
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //variables
            Vector3d refVec = new Vector3d(); // reference vector
            List<Vector3d> targVecs = new List<Vector3d>(); // target vectors
            bool keepLen = false; // keep the length of the refVec
            double[] angles; // sorting angles : number array
            int[] indeces; // new indeces based on angles : number array
            Vector3d[] sortedVecs; // sorted vectors

            Vector3d closestVec = new Vector3d();
            int closestIndx = new int();
            double closestAngl = new double();

            //input
            DA.GetData(0, ref refVec); // get our refVec and store our data in the variable
            DA.GetDataList(1, targVecs); // get our targVecs and store our data in the variable
            DA.GetData(2, ref keepLen); // get our keepLen and store our data in the variable

            //solve
            angles = new double[targVecs.Count]; //our angles
            indeces = new int[targVecs.Count]; //our new indeces
            for(int ita = 0; ita < targVecs.Count; ita ++) //iterate through our target vectors
            {
                angles[ita] = Vector3d.VectorAngle(refVec, targVecs[ita]); //append the angle between two vectors to our angles array
                indeces[ita] = ita; //append an index to our new indeces array
            }

            //sort our vectors by angles
            sortedVecs = targVecs.ToArray(); //turn our list of target vectors into an array
            // Separate copies of the angles are sorted each time, because sorting the same key
            // array twice would leave it already ordered for the second call. Both sorts therefore
            // see identical keys.
            Array.Sort(angles.ToArray(), sortedVecs); //sortedVecs change based on a sorted copy of the angles
            Array.Sort(angles.ToArray(), indeces); //reassigned indeces numbers based on a sorted copy of the angles

            //new variables based on sorted vectors to return closest indexed target vector, vector and angle
            closestVec = sortedVecs[0]; //closest vector target, our element before it is sorted should be the smallest angle 
            closestIndx = indeces[0]; //the index of to the closest vector target
            closestAngl = Vector3d.VectorAngle(refVec, closestVec); //the angle between the reference and closest vector target

            //change on input option
            if (keepLen)
            {
                closestVec.Unitize(); //unitize the closest vector target
                // With Keep Length on, the closest vector takes the reference vector's length. The
                // reported angle is unaffected because it was computed beforehand.
                closestVec = closestVec * refVec.Length; //scale the closest vector target by the length of reference vector
            }

            //output
            DA.SetData(0, closestVec); //output, our closest vector target
            DA.SetData(1, closestIndx); //output, our index of the closest vector target
            DA.SetData(2, closestAngl); //output, our angle between the closest vector target and reference vector
        }

        protected override System.Drawing.Bitmap Icon => Resources.PfCVecIcon;

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new Guid("56199cff-c5f8-43ed-b24a-60260a54478d");
    }
}
