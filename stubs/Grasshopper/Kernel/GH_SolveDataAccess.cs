// Stand-in for the Grasshopper host's data access of one solver iteration, written from the plug-in's calls.
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// The inputs and outputs of one SolveInstance call. Reads cast the input's goo to what the
    /// caller asks for; writes cast values into the output's goo. Item outputs go to the branch
    /// path; list outputs get a branch per iteration when the branch iterates more than once.
    /// </summary>
    internal sealed class GH_SolveDataAccess : IGH_DataAccess
    {
        private readonly GH_Component component;
        private readonly IGH_Structure[] data;
        private readonly GH_Path[] paths;
        private readonly int[] indices;
        private readonly GH_Path branchPath;
        private readonly int branchIteration;
        private readonly int branchIterations;

        internal GH_SolveDataAccess(GH_Component component, IGH_Structure[] data, GH_Path[] paths, int[] indices,
            GH_Path branchPath, int branchIteration, int branchIterations)
        {
            this.component = component;
            this.data = data;
            this.paths = paths;
            this.indices = indices;
            this.branchPath = branchPath;
            this.branchIteration = branchIteration;
            this.branchIterations = branchIterations;
        }

        public GH_Path ParameterTargetPath(int index)
        {
            return paths[index] ?? branchPath;
        }

        public int ParameterTargetIndex(int index)
        {
            return indices[index];
        }

        public bool GetData<T>(int index, ref T destination)
        {
            IList branch = CurrentBranch(index);
            if (branch == null || branch.Count == 0)
            {
                return false;
            }
            IGH_Goo goo = branch[component.Params.Input[index].Access == GH_ParamAccess.item ? indices[index] : 0] as IGH_Goo;
            if (goo == null)
            {
                return false;
            }
            T value;
            if (!Cast(Own(goo), out value))
            {
                return false;
            }
            destination = value;
            return true;
        }

        /// <summary>
        /// Geometry is handed out as a copy, so that a component transforming its input in place leaves
        /// the input's data (repeated by longest-list matching) as it was.
        /// </summary>
        static IGH_Goo Own(IGH_Goo goo)
        {
            return goo is IGH_GeometricGoo geometry ? geometry.DuplicateGeometry() : goo;
        }

        public bool GetData<T>(string name, ref T destination)
        {
            int index = Find(component.Params.Input, name);
            return index >= 0 && GetData(index, ref destination);
        }

        /// <summary>Clears the list and fills it with the branch's items that cast.</summary>
        public bool GetDataList<T>(int index, List<T> list)
        {
            IList branch = CurrentBranch(index);
            if (branch == null || branch.Count == 0)
            {
                return false;
            }
            IEnumerable items = branch;
            if (component.Params.Input[index].Access == GH_ParamAccess.item)
            {
                items = new[] { branch[indices[index]] };
            }
            list.Clear();
            foreach (object item in items)
            {
                IGH_Goo goo = item as IGH_Goo;
                T value;
                if (goo != null && Cast(Own(goo), out value))
                {
                    list.Add(value);
                }
            }
            return true;
        }

        public bool GetDataList<T>(string name, List<T> list)
        {
            int index = Find(component.Params.Input, name);
            return index >= 0 && GetDataList(index, list);
        }

        public bool SetData(int index, object data)
        {
            IGH_Param output = component.Params.Output[index];
            return Put(output, OutputPath(output), data);
        }

        public bool SetDataList(int index, IEnumerable data)
        {
            if (data == null)
            {
                return false;
            }
            IGH_Param output = component.Params.Output[index];
            GH_Path path = OutputPath(output);
            EnsurePath(output, path);
            bool ok = true;
            foreach (object item in data)
            {
                ok &= Put(output, path, item);
            }
            return ok;
        }

        public bool SetDataList(string name, IEnumerable data)
        {
            int index = Find(component.Params.Output, name);
            return index >= 0 && SetDataList(index, data);
        }

        /// <summary>Merges the tree's branches into the output, path by path.</summary>
        public bool SetDataTree(int index, IGH_Structure tree)
        {
            if (tree == null)
            {
                return false;
            }
            IGH_Param output = component.Params.Output[index];
            bool ok = true;
            foreach (GH_Path path in tree.Paths)
            {
                EnsurePath(output, path);
                foreach (object item in tree.get_Branch(path))
                {
                    ok &= Put(output, path, item);
                }
            }
            return ok;
        }

        private IList CurrentBranch(int index)
        {
            return paths[index] == null ? null : data[index].get_Branch(paths[index]);
        }

        private GH_Path OutputPath(IGH_Param output)
        {
            if (output.Access == GH_ParamAccess.list && branchIterations > 1)
            {
                return branchPath.AppendElement(branchIteration);
            }
            return branchPath;
        }

        private static void EnsurePath(IGH_Param output, GH_Path path)
        {
            IGH_ParamBranches branches = output as IGH_ParamBranches;
            if (branches != null)
            {
                branches.EnsureVolatilePath(path);
            }
        }

        private bool Put(IGH_Param output, GH_Path path, object item)
        {
            if (output.AddVolatileData(path, -1, item))
            {
                return true;
            }
            component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "Data conversion failed from " + TypeNameOf(item) + " to " + output.TypeName);
            return false;
        }

        private int Find(List<IGH_Param> list, string name)
        {
            int index = list.FindIndex(p => p.Name == name);
            if (index < 0)
            {
                index = list.FindIndex(p => p.NickName == name);
            }
            if (index < 0)
            {
                component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There is no parameter named " + name);
            }
            return index;
        }

        /// <summary>
        /// The goo itself when it is a T (a goo type asked for is always its input's own); else what
        /// its CastTo gives. Otherwise an error message names both types.
        /// </summary>
        private bool Cast<T>(IGH_Goo goo, out T value)
        {
            if (goo is T)
            {
                value = (T)(object)goo;
                return true;
            }
            if (goo.CastTo<T>(out value))
            {
                return true;
            }
            component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid cast: " + goo.TypeName + " » " + typeof(T).Name);
            value = default(T);
            return false;
        }

        private static string TypeNameOf(object item)
        {
            IGH_Goo goo = item as IGH_Goo;
            return goo != null ? goo.TypeName : item.GetType().Name;
        }
    }
}
