// Stand-in for the Grasshopper host's untyped data tree, written from the plug-in's calls.
using System.Collections;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Data
{
    /// <summary>
    /// A data tree seen without its item type: branches addressed by paths.
    /// </summary>
    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }

        /// <summary>The branch at the path, or null when there is none.</summary>
        IList get_Branch(GH_Path path);

        int PathCount { get; }

        int DataCount { get; }
    }
}
