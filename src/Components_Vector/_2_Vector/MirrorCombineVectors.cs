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
    /// Builds a palindrome-like set: the input plus its reversed copy, which may be negated or
    /// plane-mirrored, placed after the input or, with Flip, before it.
    /// </summary>
    public class MirrorCombineVectors : GH_Component
    {
        public MirrorCombineVectors() : base("Mirror Combine Vectors", "MirComVecs",
            "Mirror a set of vectors across its end or start and combine it with the original set.", //component description
            "Braravel", // component category
            "Vector" // component sub-category
         ) { }

        // componen parameters inputs
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", //parameter name, nickname and description
                "Set of vectors to mirror combine", //parameter description
                GH_ParamAccess.list); // parameter access pattern
            pManager.AddBooleanParameter("Flip", "F", //parameter name, nickname and description
                "Flip the mirror direction (False = End of set, True = Start of set)", //parameter description
                GH_ParamAccess.item, false); // parameter access pattern, default or fallback value
            pManager.AddBooleanParameter("Join", "J", //parameter name, nickname and description
                "Join the mirror combined vector set (removes the duplicate vector in the middle of the set)", //parameter description
                GH_ParamAccess.item, false); // parameter access pattern, default or fallback value
            pManager.AddIntegerParameter("Mirror Type", "T", //parameter name, nickname and description
                "Determines how the vector set is mirrored" + Environment.NewLine + Environment.NewLine + //parameter description
                "0 = Reflected" + Environment.NewLine +
                "1 = Inverted", 
                GH_ParamAccess.item, 0); // parameter access pattern, default or fallback value
            pManager.AddPlaneParameter("Plane", "Pl", //parameter name, nickname and description
                "Optional plane to mirror the vector directions when using reflected mirror type, otherwise only the set order is reflected", //parameter description
                GH_ParamAccess.item); // parameter access pattern
            pManager[4].Optional = true; //if you remove the input, the algorithm will use a fallback value.
        }

        // component parameters ouputs
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Mirrored", "M", //parameter name, nickname and description
                "Resulting mirror combined vector set", // parameter description
                GH_ParamAccess.list); // parameter access pattern
            pManager.AddIntegerParameter("Split Index", "i", //parameter name, nickname and description
                "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + //parameter description
                "To split the mirror combined vector set at the mirror use this as the index input on Grasshopper's Split List component.", // parameter description
                GH_ParamAccess.item); //parameter access pattern
        }

        // solve
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //variables
            List<Vector3d> inputVectors = new List<Vector3d>(); // the set of input vectors
            bool flip = false; // flip the mirror direction
            bool join = false; // join the combined set at the mirror
            int mirrType = 0; // the type of mirror to use
            Plane mirrPlane = new Plane(); // the plane to use for reflected mirror types
            List<Vector3d> finalVectors = new List<Vector3d>(); // the mirror combined vector set

            //input
            DA.GetDataList(0, inputVectors); // get our inputVectors and store our data in the list
            DA.GetData(1, ref flip); // get our flip and store our data in the variable
            DA.GetData(2, ref join); // get our join and store our data in the variable
            DA.GetData(3, ref mirrType); // get our mirrType and store our data in the variable
            // Without a plane the default Plane stays invalid, so reflected mode only reverses the
            // order and leaves directions unchanged.
            DA.GetData(4, ref mirrPlane); //get our mirrPlane and store it into the variable, has a fallback value if the getdata is null

            if (mirrType < 0 || mirrType > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");
                mirrType = 0;
            }

            List<Vector3d> backwardList = new List<Vector3d>(); //our second vector set
            backwardList.AddRange(inputVectors); //copy our input vectors into our second vector set
            backwardList.Reverse(); //reverse our second vector set

            if (mirrType == 1) //if mirror type is 1, the inverted mirror type
            {
                for(int bla = 0; bla < backwardList.Count; bla ++) // iterate through the second vector set
                {
                    backwardList[bla] = -backwardList[bla]; //reverse the direction of every vector in our second vector set
                }
            }
            // The plane mirror applies only in reflected mode; inverted mode never uses the plane.
            if (mirrPlane.IsValid && mirrType == 0) //if mirror type is 0, the reflected mirror type and the plane is valid
            {
                for(int fla = 0; fla < backwardList.Count; fla ++) // iterate through the second vector set
                {
                    Vector3d transVector = new Vector3d(backwardList[fla]); //a temporary vector variable to adjust our vector with
                    transVector.Transform(Transform.Mirror(mirrPlane)); //transform the temporary vector across the mirror
                    backwardList[fla] = transVector; //set our second vector to the new transformed temporary vector
                }
            }


            if (!flip) //if we are mirroring across the end of the set
            {
                //add our sets into our combined vector set
                finalVectors.AddRange(inputVectors);
                finalVectors.AddRange(backwardList);

                if (join) //if we are joining our sets at the mirror
                {
                    // The combined list has an even count 2n. Index n is the first reversed
                    // vector, which duplicates the last input in reflected mode without a plane.
                    // For n=3 this removes index 3.
                    finalVectors.RemoveAt(finalVectors.Count / 2);
                }
            }
            else //if we are mirroring across the start of the set
            {
                finalVectors.AddRange(backwardList); //add on our backward list to our finalVectors
                finalVectors.AddRange(inputVectors); //add on our input vectors to our finalVectors
                if (join) //if we are joining our sets at the mirror
                {
                    // With Flip the duplicate pair sits at n-1 and n; (2n-1)/2 equals n-1, so the
                    // reversed copy's last element is removed.
                    finalVectors.RemoveAt((finalVectors.Count - 1) / 2); //remove the duplicate vector at the mirror
                }
            }

            int? index = null; //create our index integer holder
            // For unjoined sets, Count/2 is where the second half begins, which is the index for
            // Split List.
            index = finalVectors.Count / 2; //set our index on the middle as the index to split the final vectors at
            // A null index leaves the Split Index output empty when the sets are joined.
            if (join) index = null; //no split index when the sets are joined

            //output
            DA.SetDataList(0, finalVectors); // send out our finalVectors into the grasshopper data structure
            DA.SetData(1, index); //send out our index integer holder to the grasshopper data structure
        }

        protected override System.Drawing.Bitmap Icon => Resources.PfMirComVecsIcon;

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new Guid("3189a4bb-e4b1-4414-a0d1-678b64909b82");
    }
}
