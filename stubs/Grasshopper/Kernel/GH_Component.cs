// Stand-in for the Grasshopper host's component base class and its solver, written from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// A component: registers its inputs and outputs when constructed, and is solved by
    /// ComputeData, which calls SolveInstance once per iteration over its input data.
    /// </summary>
    public abstract class GH_Component : GH_DocumentObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages =
            new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        /// <summary>
        /// This stub drops the description and category arguments, unlike Grasshopper, which stores
        /// them on the component.
        /// </summary>
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            SubCategory = subCategory;
            Params = new GH_ComponentParamServer();
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected abstract void SolveInstance(IGH_DataAccess DA);

        /// <summary>The active document's absolute tolerance.</summary>
        public static double DocumentTolerance()
        {
            return Instances.DocumentTolerance;
        }

        /// <summary>The active document's angle tolerance, in radians.</summary>
        public static double DocumentAngleTolerance()
        {
            return Instances.DocumentAngleTolerance;
        }

        /// <summary>Adds a message to the component; the same message twice shows once.</summary>
        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            KeyValuePair<GH_RuntimeMessageLevel, string> message = new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text);
            if (!messages.Contains(message))
            {
                messages.Add(message);
            }
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            return messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        }

        /// <summary>Every message, in the order added.</summary>
        public IList<KeyValuePair<GH_RuntimeMessageLevel, string>> AllRuntimeMessages
        {
            get { return messages.ToList(); }
        }

        /// <summary>The worst level among the messages (Blank when there are none).</summary>
        public GH_RuntimeMessageLevel RuntimeMessageLevel
        {
            get { return messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : messages.Max(m => m.Key); }
        }

        /// <summary>
        /// Solves the component. Clears outputs and messages; takes each input's given data, else
        /// its defaults; a required input without data stops it with a warning. Then it walks the
        /// branches (the input with most branches leads; shorter inputs repeat their last branch)
        /// and, within a branch, the items (item inputs advance item by item and repeat their last,
        /// list inputs hand the whole branch, tree inputs the whole tree), calling SolveInstance
        /// once each. An exception becomes an error message and the next iteration runs.
        /// </summary>
        public void ComputeData()
        {
            foreach (IGH_Param output in Params.Output)
            {
                output.ClearData();
            }
            messages.Clear();

            int n = Params.Input.Count;
            IGH_Structure[] data = new IGH_Structure[n];
            bool missing = false;
            for (int i = 0; i < n; i++)
            {
                IGH_Param input = Params.Input[i];
                data[i] = input.VolatileData.PathCount > 0 ? input.VolatileData : input.PersistentData;
                if (!input.Optional && data[i].DataCount == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + input.Name + " failed to collect data");
                    missing = true;
                }
            }
            if (missing)
            {
                return;
            }

            int branchCount = 0;
            int lead = -1;
            for (int i = 0; i < n; i++)
            {
                if (Params.Input[i].Access != GH_ParamAccess.tree && data[i].PathCount > branchCount)
                {
                    branchCount = data[i].PathCount;
                    lead = i;
                }
            }
            branchCount = Math.Max(1, branchCount);

            for (int b = 0; b < branchCount; b++)
            {
                GH_Path branchPath = lead >= 0 ? data[lead].Paths[b] : new GH_Path(0);
                GH_Path[] paths = new GH_Path[n];
                IList[] branches = new IList[n];
                int itemCount = 0;
                for (int i = 0; i < n; i++)
                {
                    if (data[i].PathCount == 0)
                    {
                        continue;
                    }
                    if (Params.Input[i].Access == GH_ParamAccess.tree)
                    {
                        paths[i] = data[i].Paths[0];
                    }
                    else
                    {
                        paths[i] = data[i].Paths[Math.Min(b, data[i].PathCount - 1)];
                    }
                    branches[i] = data[i].get_Branch(paths[i]);
                    if (Params.Input[i].Access == GH_ParamAccess.item)
                    {
                        itemCount = Math.Max(itemCount, branches[i].Count);
                    }
                }

                int iterations = Math.Max(1, itemCount);
                for (int k = 0; k < iterations; k++)
                {
                    int[] indices = new int[n];
                    for (int i = 0; i < n; i++)
                    {
                        if (Params.Input[i].Access == GH_ParamAccess.item && branches[i] != null && branches[i].Count > 0)
                        {
                            indices[i] = Math.Min(k, branches[i].Count - 1);
                        }
                    }
                    GH_SolveDataAccess access = new GH_SolveDataAccess(this, data, paths, indices, branchPath, k, iterations);
                    try
                    {
                        SolveInstance(access);
                    }
                    catch (Exception ex)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The description argument is ignored here, unlike Grasshopper, which sets it as the
        /// parameter's description.
        /// </summary>
        private static int AddParam(List<IGH_Param> list, IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
        {
            param.Name = name;
            param.NickName = nickname;
            param.Access = access;
            list.Add(param);
            return list.Count - 1;
        }

        private static int AddParam<T>(List<IGH_Param> list, GH_Param<T> param, string name, string nickname, string description, GH_ParamAccess access, IEnumerable<T> defaults)
            where T : class, IGH_Goo
        {
            param.PersistentData.AppendRange(defaults, new GH_Path(0));
            return AddParam(list, param, name, nickname, description, access);
        }

        /// <summary>What the input and output managers share: the parameters, and each Add returns the new one's index.</summary>
        public abstract class GH_ParamManager
        {
            private readonly List<IGH_Param> list;

            internal GH_ParamManager(List<IGH_Param> list)
            {
                this.list = list;
            }

            protected List<IGH_Param> List
            {
                get { return list; }
            }

            public IGH_Param this[int index]
            {
                get { return List[index]; }
            }

            /// <summary>Nothing is drawn here, so there is no preview to hide.</summary>
            public void HideParameter(int index)
            {
            }

            public int AddParameter(IGH_Param p, string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, p, name, nickname, description, access);
            }

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Boolean(), name, nickname, description, access);
            }

            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Integer(), name, nickname, description, access);
            }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Number(), name, nickname, description, access);
            }

            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Interval(), name, nickname, description, access);
            }

            public int AddInterval2DParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Interval2D(), name, nickname, description, access);
            }

            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Plane(), name, nickname, description, access);
            }

            public int AddRectangleParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Rectangle(), name, nickname, description, access);
            }

            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Curve(), name, nickname, description, access);
            }

            public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Surface(), name, nickname, description, access);
            }

            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Brep(), name, nickname, description, access);
            }

            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Mesh(), name, nickname, description, access);
            }

            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Point(), name, nickname, description, access);
            }

            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Vector(), name, nickname, description, access);
            }

            public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Line(), name, nickname, description, access);
            }

            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Colour(), name, nickname, description, access);
            }

            public int AddTransformParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Transform(), name, nickname, description, access);
            }

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_GenericObject(), name, nickname, description, access);
            }

            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Geometry(), name, nickname, description, access);
            }
        }

        /// <summary>Registers a component's inputs, with the overloads that give default data.</summary>
        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner) : base(owner.Params.Input)
            {
            }

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default)
            {
                return AddParam(List, new Param_Boolean(), name, nickname, description, access, new[] { new GH_Boolean(@default) });
            }

            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default)
            {
                return AddParam(List, new Param_Integer(), name, nickname, description, access, new[] { new GH_Integer(@default) });
            }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default)
            {
                return AddParam(List, new Param_Number(), name, nickname, description, access, new[] { new GH_Number(@default) });
            }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<double> @default)
            {
                return AddParam(List, new Param_Number(), name, nickname, description, access, @default.Select(d => new GH_Number(d)));
            }

            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access, Interval @default)
            {
                return AddParam(List, new Param_Interval(), name, nickname, description, access, new[] { new GH_Interval(@default) });
            }

            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<Interval> @default)
            {
                return AddParam(List, new Param_Interval(), name, nickname, description, access, @default.Select(d => new GH_Interval(d)));
            }

            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default)
            {
                return AddParam(List, new Param_Plane(), name, nickname, description, access, new[] { new GH_Plane(@default) });
            }

            public int AddRectangleParameter(string name, string nickname, string description, GH_ParamAccess access, Rectangle3d @default)
            {
                return AddParam(List, new Param_Rectangle(), name, nickname, description, access, new[] { new GH_Rectangle(@default) });
            }

            public int AddBoxParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParam(List, new Param_Box(), name, nickname, description, access);
            }

            public int AddBoxParameter(string name, string nickname, string description, GH_ParamAccess access, Box @default)
            {
                return AddParam(List, new Param_Box(), name, nickname, description, access, new[] { new GH_Box(@default) });
            }
        }

        /// <summary>Registers a component's outputs.</summary>
        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner) : base(owner.Params.Output)
            {
            }
        }
    }
}
