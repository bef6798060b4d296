// Stand-in for the Grasshopper host's goo interface, written from the plug-in's calls.
namespace Grasshopper.Kernel.Types
{
    /// <summary>One item of parameter data: a value wrapped with its casts.</summary>
    public interface IGH_Goo
    {
        bool IsValid { get; }

        string TypeName { get; }

        string ToString();

        bool CastFrom(object source);

        bool CastTo<Q>(out Q target);

        object ScriptVariable();
    }
}
