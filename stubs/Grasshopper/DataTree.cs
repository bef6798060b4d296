// Stand-in for the Grasshopper host's DataTree, written from the plug-in's calls.
using System.Collections.Generic;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
    /// <summary>
    /// A data tree of any item type: one list per path, the paths kept in sorted order.
    /// </summary>
    public class DataTree<T>
    {
        private readonly SortedList<GH_Path, List<T>> branches = new SortedList<GH_Path, List<T>>();

        public void Add(T data, GH_Path path)
        {
            List<T> branch;
            if (!branches.TryGetValue(path, out branch))
            {
                branch = new List<T>();
                branches.Add(path, branch);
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
    }
}
