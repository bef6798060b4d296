// Stand-in for the Grasshopper host's typed parameter, written from the plug-in's calls.
using System;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>
    /// A parameter holding goo of type T: data given or made (VolatileData) and defaults
    /// (PersistentData). Anything put in is cast to T first.
    /// </summary>
    public abstract class GH_Param<T> : IGH_Param, IGH_ParamBranches where T : class, IGH_Goo
    {
        private readonly GH_Structure<T> volatileData = new GH_Structure<T>();
        private readonly GH_Structure<T> persistentData = new GH_Structure<T>();

        public string Name { get; set; }

        public string NickName { get; set; }

        public GH_ParamAccess Access { get; set; }

        public bool Optional { get; set; }

        /// <summary>The goo type's own name (e.g. Number, Curve).</summary>
        public virtual string TypeName
        {
            get { return ((IGH_Goo)Activator.CreateInstance(typeof(T))).TypeName; }
        }

        public GH_Structure<T> PersistentData
        {
            get { return persistentData; }
        }

        IGH_Structure IGH_Param.VolatileData
        {
            get { return volatileData; }
        }

        IGH_Structure IGH_Param.PersistentData
        {
            get { return persistentData; }
        }

        /// <summary>
        /// Casts data (never null) to T: a T is kept, else a new T takes it through CastFrom.
        /// Null when it cannot.
        /// </summary>
        protected virtual T Cast(object data)
        {
            T goo = data as T;
            if (goo != null)
            {
                return goo;
            }
            T target = (T)Activator.CreateInstance(typeof(T));
            return target.CastFrom(data) ? target : null;
        }

        public bool AddVolatileData(GH_Path path, int index, object data)
        {
            T goo = null;
            if (data != null)
            {
                goo = Cast(data);
                if (goo == null)
                {
                    return false;
                }
            }
            System.Collections.Generic.List<T> branch = volatileData.EnsurePath(path);
            if (index < 0 || index >= branch.Count)
            {
                while (index > branch.Count)
                {
                    branch.Add(null);
                }
                branch.Add(goo);
            }
            else
            {
                branch[index] = goo;
            }
            return true;
        }

        public void ClearData()
        {
            volatileData.Clear();
        }

        void IGH_ParamBranches.EnsureVolatilePath(GH_Path path)
        {
            volatileData.EnsurePath(path);
        }
    }

    /// <summary>The solver's way to make an empty output branch.</summary>
    internal interface IGH_ParamBranches
    {
        void EnsureVolatilePath(GH_Path path);
    }
}
