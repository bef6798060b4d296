using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace Braravel.Components.Components_Number._2_Number
{
    /// <summary>
    /// Grasshopper component that outputs evenly spaced numbers from 0 to the last index of a list.
    /// </summary>
    public class LastIndexRange : GH_Component
    {
        public LastIndexRange()
          : base("Last Index Range", "LastRange",
              "Create a range of numbers between 0 and the last index of a list (list length -1).",
              "Braravel", "Number")
        {
        }

        //Inputs
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List of data to obtain the last index of", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Steps", "N", "Number of steps in the range", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Include", "I", "Include 0 and the last index in the range", GH_ParamAccess.item, true);
        }

        //Outputs
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Range", "R", "Range of numbers between 0 and the last index", GH_ParamAccess.list);
        }

        //Calculations
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Inputs
            List<object> inputList = new List<object>();
            DA.GetDataList(0, inputList);

            int inputNumbers = 0;
            DA.GetData(1, ref inputNumbers);

            bool inputIncludeBool = false;
            DA.GetData(2, ref inputIncludeBool);

            //Calculations
            List<double> output = new List<double>();

            double lastIndex = 0;

            // An empty list is treated as a last index of 1 rather than -1.
            if (inputList.Count > 0)
            {
                ///Find the list input length
                lastIndex = inputList.Count - 1;
            }
            else
            {
                lastIndex = 1;
            }
            
            if (inputIncludeBool == true)
            {
                ///Calculate the list with specified number of steps, including 0 and the last index in the output.
                ///Handle the edge case where the user input 0 for number of steps.
                if (inputNumbers == 0)
                {
                    output.Add(0);
                }
                else
                {
                    // Inclusive range: N steps give N + 1 values. Example: 5 items (last index 4),
                    // N 2 gives 0, 2, 4.
                    double modifiedInputNumber = lastIndex / inputNumbers;

                    for (int i = 0; i < inputNumbers + 1; i++)
                    {
                        double listSequence = modifiedInputNumber * i;
                        output.Add(listSequence);
                    }
                }
            }

            if (inputIncludeBool == false)
            {
                ///Handle the edge case where the user input 0 for number of steps.
                if (inputNumbers == 0)
                {
                    // With zero steps and ends excluded, only the midpoint is returned.
                    output.Add(lastIndex / 2);
                }
                else
                {
                    ///Calculate the list with specified number of steps, excluding 0 and the last index in the output.
                    double modifiedInputNumber = lastIndex / (inputNumbers + 2);

                    for (int i = 1; i < inputNumbers + 2; i++)
                    {
                        double listSequence = modifiedInputNumber * i;
                        output.Add(listSequence);
                    }
                }
            }
            
            DA.SetDataList(0, output);

        }


        /// Provides an Icon for the component.
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfLstRangeIcon;
            }
        }

        /// Gets the unique ID for this component. Do not change this ID after release.
        public override Guid ComponentGuid
        {
            get { return new Guid("113419de-d095-41fb-a1ed-3fd9bd98741d"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }
    }

    /// <summary>
    /// Same as LastIndexRange but spans 0 to the list length instead of the last index.
    /// </summary>
    public class ListLengthRange : GH_Component
    {
        public ListLengthRange()
          : base("List Length Range", "LengRange",
              "Create a range of numbers between 0 and the length of a list.",
              "Braravel", "Number")
        {
        }

        //Inputs
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List of data to obtain the length of", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Steps", "N", "Number of steps in the range", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Include", "I", "Include 0 and the list length in the range", GH_ParamAccess.item, true);
        }

        //Outputs
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Range", "R", "Range of numbers between 0 and the list length", GH_ParamAccess.list);
        }

        //Calculations
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Inputs
            List<object> inputList = new List<object>();
            DA.GetDataList(0, inputList);

            int inputNumbers = 0;
            DA.GetData(1, ref inputNumbers);

            bool inputIncludeBool = false;
            DA.GetData(2, ref inputIncludeBool);

            //Calculations
            List<double> output = new List<double>();

            double listLength = 0;

            // An empty list is treated as length 1 rather than 0.
            if (inputList.Count > 0)
            {
                ///Find the list input length
                listLength = inputList.Count;
            }
            else
            {
                listLength = 1;
            }

            if (inputIncludeBool == true)
            {
                ///Calculate the list with specified number of steps, including 0 and the list length in the output.
                ///Handle the edge case where the user input 0 for number of steps.
                if (inputNumbers == 0)
                {
                    output.Add(0);
                }
                else
                {
                    // Example: 4 items, N 2 gives step 2, so 0, 2, 4.
                    double modifiedInputNumber = listLength / inputNumbers;

                    for (int i = 0; i < inputNumbers + 1; i++)
                    {
                        double listSequence = modifiedInputNumber * i;
                        output.Add(listSequence);
                    }
                }
            }

            if (inputIncludeBool == false)
            {
                ///Handle the edge case where the user input 0 for number of steps.
                if (inputNumbers == 0)
                {
                    output.Add(listLength / 2);
                }
                else
                {
                    ///Calculate the list with specified number of steps, excluding 0 and the list length in the output.
                    double modifiedInputNumber = listLength / (inputNumbers + 2);

                    for (int i = 1; i < inputNumbers + 2; i++)
                    {
                        double listSequence = modifiedInputNumber * i;
                        output.Add(listSequence);
                    }
                }
            }

            DA.SetDataList(0, output);

        }


        /// Provides an Icon for the component.
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfLngRangeIcon;
            }
        }

        /// Gets the unique ID for this component. Do not change this ID after release.
        public override Guid ComponentGuid
        {
            get { return new Guid("1b3088d6-97bd-4825-9123-be0e8fd1ea3d"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }
    }
}
