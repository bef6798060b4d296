// Stand-in for the Grasshopper host's translation transform, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
    /// <summary>A move along a vector.</summary>
    public class Translation : ITransform
    {
        private readonly Vector3d v;

        public Translation(Vector3d v)
        {
            this.v = v;
        }

        public string Name
        {
            get { return "Translation"; }
        }

        public Transform ToMatrix()
        {
            return Transform.Translation(v);
        }

        public ITransform Duplicate()
        {
            return new Translation(v);
        }
    }
}
