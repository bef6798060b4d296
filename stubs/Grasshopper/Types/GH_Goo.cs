// Stand-in for the Grasshopper host's goo base class, written from the plug-in's calls.
namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// Base of every goo: holds a value of type T. CastTo gives the goo itself, its value, or the
    /// value's plain conversions (number to integer, point to vector, curve to line...).
    /// </summary>
    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        public GH_Goo()
        {
        }

        public GH_Goo(T value)
        {
            m_value = value;
        }

        public virtual T Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public abstract bool IsValid { get; }

        public abstract string TypeName { get; }

        public abstract override string ToString();

        public virtual bool CastFrom(object source)
        {
            return false;
        }

        public virtual bool CastTo<Q>(out Q target)
        {
            return GooCast.CastTo(this, m_value, out target);
        }

        public virtual object ScriptVariable()
        {
            return m_value;
        }
    }
}
