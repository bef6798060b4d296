// Stand-in for the Grasshopper host's text goo, written from the plug-in's calls.
namespace Grasshopper.Kernel.Types
{
    /// <summary>Text; any value casts to its panel text, and text casts on to numbers, points, etc.</summary>
    public class GH_String : GH_Goo<string>
    {
        public GH_String()
        {
        }

        public GH_String(string value)
            : base(value)
        {
        }

        public GH_String(GH_String other)
            : base(other)
        {
        }

        public override bool IsValid
        {
            get { return m_value != null; }
        }

        public override string TypeName
        {
            get { return "Text"; }
        }

        public override string TypeDescription
        {
            get { return "A line of text"; }
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_String(m_value);
        }

        public override string ToString()
        {
            return m_value ?? string.Empty;
        }

        public override bool CastFrom(object source)
        {
            switch (source)
            {
                case null:
                    return false;
                case string text:
                    m_value = text;
                    return true;
                case IGH_Goo goo:
                    m_value = goo.ToString();
                    return true;
                case double d:
                    m_value = GooCast.Format(d);
                    return true;
                case float f:
                    m_value = GooCast.Format(f);
                    return true;
            }
            IGH_Goo wrapped = Kernel.GH_Convert.ToGoo(source);
            m_value = wrapped != null ? wrapped.ToString() : source.ToString();
            return true;
        }
    }
}
