// Stand-in for the Grasshopper host's parameter interface, written from the plug-in's calls.
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// An input or output of a component: its names, access, goo type and data.
    /// </summary>
    public interface IGH_Param
    {
        string Name { get; set; }

        string NickName { get; set; }

        GH_ParamAccess Access { get; set; }

        bool Optional { get; set; }

        /// <summary>The name of the goo type the parameter holds.</summary>
        string TypeName { get; }

        /// <summary>The data given to (inputs) or made by (outputs) the component.</summary>
        IGH_Structure VolatileData { get; }

        /// <summary>The parameter's own data: the defaults an input uses when given nothing.</summary>
        IGH_Structure PersistentData { get; }

        /// <summary>
        /// Puts the data, cast to the parameter's goo, at the index of the branch (appended when
        /// the index is negative or past the end). False when it cannot be cast.
        /// </summary>
        bool AddVolatileData(GH_Path path, int index, object data);

        void ClearData();
    }
}
