// Stand-in for the Grasshopper host's kernel enumerations, written from the plug-in's calls.
using System;

namespace Grasshopper.Kernel
{
    /// <summary>How a parameter hands its data to SolveInstance.</summary>
    public enum GH_ParamAccess
    {
        item,
        list,
        tree
    }

    /// <summary>Where a component shows on its tab (hidden: not shown).</summary>
    [Flags]
    public enum GH_Exposure
    {
        hidden = -1,
        primary = 2,
        secondary = 4,
        tertiary = 8,
        quarternary = 16,
        quinary = 32,
        senary = 64,
        septenary = 128,
        obscure = 65536
    }

    public enum GH_RuntimeMessageLevel
    {
        Blank,
        Remark,
        Warning,
        Error
    }

    public enum GH_LoadingInstruction
    {
        Proceed,
        Abort
    }

    public enum GH_Conversion
    {
        Both
    }
}
