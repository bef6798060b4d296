// Stand-in for the Grasshopper host's integer goo, written from the plug-in's calls.
using System.Globalization;

namespace Grasshopper.Kernel.Types
{
    /// <summary>An int; numbers are rounded (halves away from zero), booleans are 1/0.</summary>
    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer()
        {
        }

        public GH_Integer(int value)
            : base(value)
        {
        }

        public GH_Integer(GH_Integer other)
            : base(other)
        {
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeName
        {
            get { return "Integer"; }
        }

        public override string TypeDescription
        {
            get { return "A 32-bit signed integer"; }
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_Integer(m_value);
        }

        public override string ToString()
        {
            return m_value.ToString(CultureInfo.InvariantCulture);
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryInt(source, out int value))
            {
                return false;
            }
            m_value = value;
            return true;
        }
    }
}
