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

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeName
        {
            get { return "Integer"; }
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
