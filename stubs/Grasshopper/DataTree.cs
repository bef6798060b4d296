// Stand-in for the Grasshopper host's DataTree, written from the plug-in's calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
    /// <summary>
    /// A data tree of any item type: one list per path, the paths kept in sorted order.
    /// </summary>
    public class DataTree<T> : IGH_Structure
    {
        private readonly SortedList<GH_Path, List<T>> branches = new SortedList<GH_Path, List<T>>();

        public void Add(T data, GH_Path path)
        {
            List<T> branch;
            if (!branches.TryGetValue(path, out branch))
            {
                branch = new List<T>();
                branches.Add(new GH_Path(path), branch);
            }
            branch.Add(data);
        }

        public IList<GH_Path> Paths
        {
            get { return branches.Keys; }
        }

        public GH_Path Path(int index)
        {
            return branches.Keys[index];
        }

        public bool PathExists(GH_Path path)
        {
            return branches.ContainsKey(path);
        }

        /// <summary>The branch at the path, or null when there is none.</summary>
        public List<T> Branch(GH_Path path)
        {
            List<T> branch;
            return branches.TryGetValue(path, out branch) ? branch : null;
        }

        IList IGH_Structure.get_Branch(GH_Path path)
        {
            return Branch(path);
        }

        public int BranchCount
        {
            get { return branches.Count; }
        }

        int IGH_Structure.PathCount
        {
            get { return branches.Count; }
        }

        public int DataCount
        {
            get { return branches.Values.Sum(b => b.Count); }
        }
    }
}
