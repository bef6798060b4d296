// Stand-in for the Grasshopper host's geometric goo base class, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>Base of the goo that holds geometry; DuplicateGeometry is a deep copy.</summary>
    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        public GH_GeometricGoo()
        {
        }

        public GH_GeometricGoo(T value)
            : base(value)
        {
        }

        public abstract BoundingBox Boundingbox { get; }

        public abstract IGH_GeometricGoo DuplicateGeometry();

        public abstract IGH_GeometricGoo Transform(Transform xform);

        public abstract IGH_GeometricGoo Morph(SpaceMorph xmorph);
    }
}
