// Stand-in for the Grasshopper host's typed data tree, written from the plug-in's calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    /// <summary>
    /// A data tree of goo: one list of items per path, the paths kept in sorted order.
    /// </summary>
    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        private readonly SortedList<GH_Path, List<T>> branches = new SortedList<GH_Path, List<T>>();

        public IList<GH_Path> Paths
        {
            get { return branches.Keys; }
        }

        public int PathCount
        {
            get { return branches.Count; }
        }

        public int DataCount
        {
            get { return branches.Values.Sum(b => b.Count); }
        }

        /// <summary>The branch at the path, or null when there is none.</summary>
        IList IGH_Structure.get_Branch(GH_Path path)
        {
            List<T> branch;
            return branches.TryGetValue(path, out branch) ? branch : null;
        }

        /// <summary>The branch at the path, made empty when there was none.</summary>
        public List<T> EnsurePath(GH_Path path)
        {
            List<T> branch;
            if (!branches.TryGetValue(path, out branch))
            {
                branch = new List<T>();
                branches.Add(path, branch);
            }
            return branch;
        }

        public void AppendRange(IEnumerable<T> data, GH_Path path)
        {
            EnsurePath(path).AddRange(data);
        }

        public void Clear()
        {
            branches.Clear();
        }
    }
}
