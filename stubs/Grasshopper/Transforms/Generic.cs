// Stand-in for the Grasshopper host's generic (matrix) transform, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
    /// <summary>Any 4x4 matrix.</summary>
    public class Generic : ITransform
    {
        private readonly Transform xform;

        public Generic(Transform xform)
        {
            this.xform = xform;
        }

        public string Name
        {
            get { return "Generic"; }
        }

        public Transform ToMatrix()
        {
            return xform;
        }

        public ITransform Duplicate()
        {
            return new Generic(xform);
        }
    }
}
