// Stand-in for the Grasshopper host's colour goo, written from the plug-in's calls.
using System.Drawing;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A colour; casts from "R,G,B" and "A,R,G,B".</summary>
    public class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour()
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
