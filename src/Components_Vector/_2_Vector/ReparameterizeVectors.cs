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
    /// Rescales every vector's length into 0..1 (or 1..0 when inverted) by min–max mapping, keeping
    /// each vector's direction.
    /// </summary>
    public class ReparameterizeVectors : GH_Component
    {
        public ReparameterizeVectors() : base("Reparameterize Vectors", "ReparamVecs",
            "Reparameterize a set of vectors to have a length (amplitude) range from 0 to 1, or an inverted length range from 1 to 0.", //component description
            "Braravel", // component category
            "Vector" // component sub-category
         ) { }

        // componen parameters inputs
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vectors", "V", //parameter name, nickname and description
                "Set of vectors to reparameterize", //parameter description
                GH_ParamAccess.list); // parameter access pattern
            pManager.AddBooleanParameter("Invert", "I", //parameter name, nickname and description
                "Invert the length (amplitude) range to be from 1 to 0 instead of 0 to 1", //parameter description
                GH_ParamAccess.item, false); // parameter access pattern, default or fallback value
        }

        // component parameters ouputs
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Reparameterized", "R", //parameter name, nickname and description
                "Resulting reparameterized set of vectors", // parameter description
                GH_ParamAccess.list); // parameter access pattern, if it is a list or not (its a tree of items, lists or branches)
            pManager.AddIntervalParameter("Original", "O", //parameter name, nickname and description
                "The original length (amplitude) range of the set of vectors", // parameter description
                GH_ParamAccess.item); // parameter access pattern, if it is a list or not (its a tree of items, lists or branches)
        }

        // solve
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //variables
            List<Vector3d> inputVectors = new List<Vector3d>(); // the set of input vectors
            bool invert = false; // if the final interval range from 1 to 0
            List<Vector3d> finalVectors = new List<Vector3d>(); // the final set of reparameterized vectors

            List<double> getLengths = new List<double>(); // the set of vector lengths
            Interval origVecis; // the original interval of the set of vectors

            //input
            DA.GetDataList(0, inputVectors); // get our inputVectors and store our data in the list
            DA.GetData(1, ref invert); // get our invert and store our data in the variable

            //solve
            for(int vlb = 0; vlb < inputVectors.Count; vlb ++) //iterate through our inputVectors
            {
                double vectorLengths = inputVectors[vlb].Length; //the length of the current vector
                getLengths.Add(vectorLengths); //add our vector lengths into our getLengths list
            }
            // Min and Max throw on an empty list, so at least one vector is required.
            origVecis = new Interval(getLengths.Min(), getLengths.Max()); //our original interval from the set of vectors, the original length (amplitude) range

            // If all lengths are equal the mapping would divide by zero. Instead each length is
            // kept, clamped into 0..1, and Invert is ignored.
            if (getLengths.Min() == getLengths.Max()) //if all vector lengths are equal
            {
                for(int veg = 0; veg < getLengths.Count; veg ++)
                {
                    if(getLengths[veg] >= 1) //clamp values greater than or equal to 1
                    {
                        getLengths[veg] = 1; //clamp value to 1
                    }
                    else if(getLengths[veg] <= 0) //clamp values less than or equal to 0
                    {
                        getLengths[veg] = 0; //clamp value to 0
                    }
                    else
                    {
                        getLengths[veg] = getLengths[veg];
                    }
                }
            }
            else //if the vector lengths differ
            {
                //range mapping
                double oldMin = getLengths.Min();
                double oldMax = getLengths.Max();
                double newMin = 0;
                double newMax = 0;

                if (!invert)
                {
                    newMin = 0; //discrete newMin variable
                    newMax = 1; //discrete newMax variable
                }
                else
                {
                    newMin = 1; //discrete newMin variable
                    newMax = 0; //discrete newMax variable
                }

                //iterate through the set of vectors and map their lengths from their original to the new range
                for(int cvlb = 0; cvlb < getLengths.Count; cvlb ++)
                {
                    // Min–max mapping: with lengths 2..6, a length of 3 becomes 0.25, or 0.75 when
                    // inverted.
                    getLengths[cvlb] = newMin + (getLengths[cvlb] - oldMin) * (newMax - newMin) / (oldMax - oldMin); //our calculation for our range mapping
                }
            }

            //set the reparameterized set of vectors with the new vector lengths
            for (int slb = 0; slb < inputVectors.Count; slb ++)
            {
                Vector3d setLength = inputVectors[slb]; //the vector to set the length to from the set of input vectors
                // A zero vector cannot be unitized and keeps zero length whatever value is mapped
                // to it.
                setLength.Unitize(); //unitize our vector first
                setLength = setLength * getLengths[slb]; //then scale it to the length of the index that corresponds with the current input vector
                finalVectors.Add(setLength); //add our vector to the set of reparameterized vectors
            }

            //output
            DA.SetDataList(0, finalVectors); // send out our finalVectors into the grasshopper data structure
            DA.SetData(1, origVecis); // sand out our origVecis into the grasshopper data structure

        }

        protected override System.Drawing.Bitmap Icon => Resources.PfReparamVecsIcon;

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new Guid("25352a5c-062a-4db9-b26a-fa02cdaaa819");
    }
}
