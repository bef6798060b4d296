// Stand-in for the Grasshopper host's text goo, written from the plug-in's calls.
namespace Grasshopper.Kernel.Types
{
    /// <summary>Text; it casts on to numbers, points, etc.</summary>
    public class GH_String : GH_Goo<string>
    {
        public GH_String(string value)
            : base(value)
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

        public override string ToString()
        {
            return m_value ?? string.Empty;
        }
    }
}
