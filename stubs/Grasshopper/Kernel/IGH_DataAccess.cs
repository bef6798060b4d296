// Stand-in for the Grasshopper host's data access interface, written from the plug-in's calls.
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// What SolveInstance reads its inputs from and writes its outputs to, for one iteration.
    /// </summary>
    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);

        bool GetData<T>(string name, ref T destination);

        bool GetDataList<T>(int index, List<T> list);

        bool GetDataList<T>(string name, List<T> list);

        bool SetData(int index, object data);

        bool SetDataList(int index, IEnumerable data);

        bool SetDataList(string name, IEnumerable data);

        bool SetDataTree(int index, IGH_Structure tree);

        GH_Path ParameterTargetPath(int index);

        int ParameterTargetIndex(int index);
    }
}
