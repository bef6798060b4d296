// Stand-in for the Grasshopper host's document object, written from the plug-in's calls.
using System;
using System.Drawing;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// What every object on the canvas has: names, tab placement, identity and icon.
    /// </summary>
    public abstract class GH_DocumentObject
    {
        public string Name { get; set; }

        public string NickName { get; set; }

        public string SubCategory { get; set; }

        public abstract Guid ComponentGuid { get; }

        public virtual GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected virtual Bitmap Icon
        {
            get { return null; }
        }
    }
}
