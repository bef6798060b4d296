// Stand-in for the Grasshopper host's generic object goo, written from the plug-in's calls.
namespace Grasshopper.Kernel.Types
{
    /// <summary>Any object the other goo do not hold.</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper(object value)
            : base(value)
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

        public override string ToString()
        {
            return m_value == null ? "Null" : m_value.ToString();
        }
    }
}
