// Stand-in for the Grasshopper host's generic object goo, written from the plug-in's calls.
namespace Grasshopper.Kernel.Types
{
    /// <summary>Any object the other goo do not hold; a goo given to it is unwrapped to its value.</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper()
        {
        }

        public GH_ObjectWrapper(object value)
            : base(value)
        {
        }

        public GH_ObjectWrapper(GH_ObjectWrapper other)
            : base(other)
        {
        }

        public override bool IsValid
        {
            get { return m_value != null; }
        }

        public override string TypeName
        {
            get { return m_value == null ? "Null" : m_value.GetType().Name; }
        }

        public override string TypeDescription
        {
            get { return "A wrapped object"; }
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_ObjectWrapper(m_value);
        }

        public override string ToString()
        {
            return m_value == null ? "Null" : m_value.ToString();
        }

        public override bool CastFrom(object source)
        {
            object value = GooCast.Unwrap(source);
            if (value == null)
            {
                return false;
            }
            m_value = value;
            return true;
        }
    }
}
