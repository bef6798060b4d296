/*
 * Turns a u factor and a v factor into one parameter inside each direction of a two-dimensional
 * domain. SolveInstance reads the domain and both factors, then evaluates the u interval and the v
 * interval separately with Interval.ParameterAt, so the two outputs never affect each other.
 */
using System;
using Grasshopper.Kernel;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Domain._5_Domain
{
    public class SlideWithinDomain2 : GH_Component
    {
        public SlideWithinDomain2() : base("Slide Within Domain\u00B2", "SlideInDom\u00B2", "Slide within the start and end of a domain\u00B2 to get a {u} and {v} domain number from inside the domain\u00B2.", "Braravel", "Domain") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Domain\u00B2", "I\u00B2", "Domain\u00B2 to slide within", GH_ParamAccess.item);
            // Both factors default to 0.5, so with no factors connected the outputs are the centre
            // of each direction.
            pManager.AddNumberParameter("Factor U", "uF", "Slide factor {u} (0.0 = Domain\u00B2 {u} Start, 1.0 = Domain\u00B2 {u} End)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Factor V", "vF", "Slide factor {v} (0.0 = Domain\u00B2 {v} Start, 1.0 = Domain\u00B2 {v} End)", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Slid U", "uS", "Resulting {u} domain number within domain\u00B2", GH_ParamAccess.item);
            pManager.AddNumberParameter("Slid V", "vS", "Resulting {v} domain number within domain\u00B2", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            UVInterval uvInt = new UVInterval();
            double uFactor = 0.0;
            double vFactor = 0.0;

            DA.GetData(0, ref uvInt);
            DA.GetData(1, ref uFactor);
            DA.GetData(2, ref vFactor);

            // U and V are plain one-dimensional intervals, so each direction is evaluated with the
            // ordinary interval method.
            Interval interval = uvInt.U;
            Interval interval2 = uvInt.V;

            // ParameterAt maps the factor linearly from the interval's start to its end. For a u
            // interval from 2 to 6, a factor of 0.25 gives 2 + 0.25*4 = 3; for a reversed interval
            // from 6 to 2 it gives 5.
            DA.SetData(0, interval.ParameterAt(uFactor));
            DA.SetData(1, interval2.ParameterAt(vFactor));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfSlideInDom2Icon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        /// <summary>
        /// Grasshopper matches saved instances to this component type by this value, so it must
        /// stay fixed and unique within the plugin.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Change GUID to avoid overwriting.
            get { return new Guid("d5744fac-4332-48c2-8ba7-f4b26626de72"); }
        }
    }
}
