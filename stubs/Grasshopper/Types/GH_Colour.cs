// Stand-in for the Grasshopper host's colour goo, written from the plug-in's calls.
using System.Drawing;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A colour; casts from "R,G,B", "A,R,G,B" and colour names.</summary>
    public class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour()
        {
        }

        public GH_Colour(Color value)
            : base(value)
        {
        }

        public GH_Colour(GH_Colour other)
            : base(other)
        {
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeName
        {
            get { return "Colour"; }
        }

        public override string TypeDescription
        {
            get { return "An ARGB colour"; }
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_Colour(m_value);
        }

        /// <summary>"R,G,B" when opaque, else "A,R,G,B".</summary>
        public override string ToString()
        {
            Color c = m_value;
            return c.A == 255
                ? c.R + "," + c.G + "," + c.B
                : c.A + "," + c.R + "," + c.G + "," + c.B;
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryColor(source, out Color value))
            {
                return false;
            }
            m_value = value;
            return true;
        }
    }
}
