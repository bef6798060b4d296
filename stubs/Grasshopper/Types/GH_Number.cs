// Stand-in for the Grasshopper host's number goo, written from the plug-in's calls.
namespace Grasshopper.Kernel.Types
{
    /// <summary>A double; casts from numbers, integers, booleans (1/0) and number text.</summary>
    public class GH_Number : GH_Goo<double>
    {
        public GH_Number()
        {
        }

        public GH_Number(double value)
            : base(value)
        {
        }

        public override bool IsValid
        {
            get { return !double.IsNaN(m_value); }
        }

        public override string TypeName
        {
            get { return "Number"; }
        }

        public override string ToString()
        {
            return GooCast.Format(m_value);
        }

        public override bool CastFrom(object source)
        {
            if (!GooCast.TryDouble(source, out double value))
            {
                return false;
            }
            m_value = value;
            return true;
        }
    }
}
