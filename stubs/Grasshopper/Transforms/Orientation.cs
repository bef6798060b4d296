// Stand-in for the Grasshopper host's orientation transform, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
    /// <summary>A plane-to-plane orientation.</summary>
    public class Orientation : ITransform
    {
        private readonly Plane a;
        private readonly Plane b;

        public Orientation(Plane a, Plane b)
        {
            this.a = a;
            this.b = b;
        }

        public string Name
        {
            get { return "Orientation"; }
        }

        public Transform ToMatrix()
        {
            return Transform.PlaneToPlane(a, b);
        }

        public ITransform Duplicate()
        {
            return new Orientation(a, b);
        }
    }
}
