// Stand-in for the Grasshopper host's plug-in description, written from the plug-in's calls.
using System;
using System.Drawing;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// A plug-in assembly describes itself by deriving from this class.
    /// </summary>
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name
        {
            get { return null; }
        }

        public virtual Bitmap Icon
        {
            get { return null; }
        }

        public virtual string Description
        {
            get { return null; }
        }

        public virtual Guid Id
        {
            get { return Guid.Empty; }
        }

        public virtual string AuthorName
        {
            get { return null; }
        }

        public virtual string AuthorContact
        {
            get { return null; }
        }

        public virtual string Version
        {
            get { return null; }
        }
    }
}
