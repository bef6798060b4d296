// Stand-in for the Grasshopper host's transform description interface, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
    /// <summary>One step of a transform goo: its matrix, a copy, and its kind's name.</summary>
    public interface ITransform
    {
        Transform ToMatrix();

        ITransform Duplicate();

        string Name { get; }
    }
}
