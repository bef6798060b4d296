// Stand-in for the Grasshopper host's Instances class, written from the plug-in's calls.
using System;
using Grasshopper.Kernel;

namespace Grasshopper
{
    /// <summary>
    /// The host's shared objects: the component server and the active document's tolerances.
    /// </summary>
    public static class Instances
    {
        private static readonly GH_ComponentServer componentServer = new GH_ComponentServer();

        public static GH_ComponentServer ComponentServer
        {
            get { return componentServer; }
        }

        /// <summary>Absolute tolerance of the active document (model units).</summary>
        public static double DocumentTolerance { get; set; } = 0.001;

        /// <summary>Angle tolerance of the active document, in radians.</summary>
        public static double DocumentAngleTolerance { get; set; } = Math.PI / 180.0;
    }
}
