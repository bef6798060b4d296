// Stand-in for the Grasshopper host's boolean goo, written from the plug-in's calls.
namespace Grasshopper.Kernel.Types
{
    /// <summary>A bool; casts from true/false, 1/0 text and from numbers (non-zero is true).</summary>
    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean()
        {
        }

        public GH_Boolean(bool value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeName
        {
            get { return "Boolean"; }
        }

        public override string ToString()
        {
            return m_value ? "True" : "False";
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryBool(source, out bool value))
            {
                return false;
            }
            m_value = value;
            return true;
        }
    }
}
