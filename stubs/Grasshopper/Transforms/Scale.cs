// Stand-in for the Grasshopper host's scale transform, written from the plug-in's calls.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
    /// <summary>A scale along a plane's axes, about its origin.</summary>
    public class Scale : ITransform
    {
        private readonly Plane plane;
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Scale(Plane plane, double x, double y, double z)
        {
            this.plane = plane;
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public string Name
        {
            get { return "Scale"; }
        }

        public Transform ToMatrix()
        {
            return Transform.Scale(plane, x, y, z);
        }

        public ITransform Duplicate()
        {
            return new Scale(plane, x, y, z);
        }
    }
}
