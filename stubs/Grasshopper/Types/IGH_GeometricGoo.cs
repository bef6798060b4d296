// Stand-in for the Grasshopper host's geometric goo interface, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>Goo that holds geometry: it can be measured, copied, transformed and morphed.</summary>
    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }

        IGH_GeometricGoo DuplicateGeometry();

        IGH_GeometricGoo Transform(Transform xform);

        IGH_GeometricGoo Morph(SpaceMorph xmorph);
    }
}
