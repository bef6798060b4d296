/*
 * Rebuilds the first face of an input Brep as a new NURBS surface with a chosen control point
 * count, degree and domain in each direction. Any input left empty takes the source surface's
 * value. SolveInstance gathers the inputs, calls NurbsSurface.Rebuild and sets the domains on the
 * result. It then carries the source face's trims onto the new surface and outputs an untrimmed
 * Brep if that fails. When Rebuild returns null, an error is reported and nothing is output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Surface._4_Surface
{ 
    public class RebuildSurface : GH_Component
    {

        public RebuildSurface()
            : base
            (
                "Rebuild Surface",
                "RebSrf",
                "Rebuild a surface to a given point count, degree, and domain in the {u} and {v} directions, also works with trimmed surfaces.",
                "Braravel",
                "Surface"
            ) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface to rebuild", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count U", "uP", "Control point count {u} direction (if omitted input " +
                                         "surface {u} control point count is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count V", "vP", "Control point count {v} direction (if omitted input " +
                                         "surface {v} control point count is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree U", "uD", "Degree of surface {u} direction " +
                                         "(if omitted input surface {u} degree is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree V", "vD", "Degree of surface {v} direction " +
                                         "(if omitted input surface {v} degree is used)", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain U", "uI", "Domain of surface {u} direction " +
                                          "(if omitted input surface {u} domain is used)", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain V", "vI", "Domain of surface {v} direction " +
                                          "(if omitted input surface {v} domain is used)", GH_ParamAccess.item);

            // All six inputs after the surface are optional; SolveInstance fills each empty one
            // from the source surface.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Rebuilt", "R", "Resulting rebuilt surface", GH_ParamAccess.item);
        }
        
        /// <summary>
        /// The work runs in this order: read inputs, apply fallbacks from the source surface,
        /// rebuild, set domains, then reapply trims. The domain and trim steps run on the rebuilt
        /// surface, so they must come after Rebuild.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep sourceBrep = new Brep();
            DA.GetData(0, ref sourceBrep);

            int inputU = 0;
            DA.GetData(1, ref inputU);
            int inputV = 0;
            DA.GetData(2, ref inputV);
            int inputDegreeU = 0;
            DA.GetData(3, ref inputDegreeU);
            int inputDegreeV = 0;
            DA.GetData(4, ref inputDegreeV);
            Interval inputDomainU = new Interval();
            DA.GetData(5, ref inputDomainU);
            Interval inputDomainV = new Interval();
            DA.GetData(6, ref inputDomainV);

            // Only the first face is rebuilt; other faces do not reach the output.
            BrepFace sourceFacePlaceHolder = sourceBrep.Faces[0];
            NurbsSurface sourceSrf = sourceFacePlaceHolder.ToNurbsSurface();

            // Each input is read again so the returned boolean shows whether it was supplied.
            // These flags drive both the fallbacks below and the choice of trim method further
            // down.
            bool checkU = DA.GetData(1, ref inputU);
            bool checkV = DA.GetData(2, ref inputV);

            bool checkDegreeU = DA.GetData(3, ref inputDegreeU);
            bool checkDegreeV = DA.GetData(4, ref inputDegreeV);

            bool checkDomainU = DA.GetData(5, ref inputDomainU);
            bool checkDomainV = DA.GetData(6, ref inputDomainV);

            if (!checkU)
            {
                inputU = sourceSrf.ToNurbsSurface().Points.CountU; // Source surface {u} control point count
            }
            if (!checkV)
            {
                inputV = sourceSrf.ToNurbsSurface().Points.CountV; // Source surface {v} control point count
            }

            if (!checkDegreeU)
            {
                inputDegreeU = sourceSrf.ToNurbsSurface().Degree(0); // The source surface {u} degree
            }
            if (!checkDegreeV)
            {
                inputDegreeV = sourceSrf.ToNurbsSurface().Degree(1); // The source surface {v} degree
            }

            if (!checkDomainU)
            {
                inputDomainU = sourceSrf.ToNurbsSurface().Domain(0); // The source surface {u} domain
            }
            if (!checkDomainV)
            {
                inputDomainV = sourceSrf.ToNurbsSurface().Domain(1); // The source surface {v} domain
            }

            // The arguments are the degrees first, then the point counts. For example, with
            // nothing supplied on a degree 3 by 3 face with 6 by 5 points, this calls Rebuild(3,
            // 3, 6, 5). A count of 3 with degree 3 returns null and triggers the error below.
            NurbsSurface rebuiltSrf = sourceSrf.Rebuild(inputDegreeU, inputDegreeV, inputU, inputV);
            if (rebuiltSrf == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The surface could not be rebuilt; each point count has to be larger than its degree.");
                return;
            }

            // A zero-length interval such as 5 to 5 cannot serve as a domain, so the source {u}
            // domain is applied instead.
            if (inputDomainU.IsSingleton)
            {
                var u1 = new Interval(sourceSrf.Domain(0).T0, sourceSrf.Domain(0).T1);
                rebuiltSrf.SetDomain(0, u1);
            }
            else
            {
                // MakeIncreasing puts reversed ends in order, so 10 to 2 becomes 2 to 10 before it
                // is set as the domain.
                inputDomainU.MakeIncreasing();
                var u1 = new Interval(inputDomainU.T0, inputDomainU.T1);
                rebuiltSrf.SetDomain(0, u1);
            }

            // Same rule as for {u}: a zero-length {v} interval keeps the source {v} domain, and
            // any other interval is made increasing first.
            if (inputDomainV.IsSingleton)
            {
                var v1 = new Interval(sourceSrf.Domain(1).T0, sourceSrf.Domain(1).T1);
                rebuiltSrf.SetDomain(1, v1);
            }
            else
            {
                inputDomainV.MakeIncreasing();
                var v1 = new Interval(inputDomainV.T0, inputDomainV.T1);
                rebuiltSrf.SetDomain(1, v1);
            }

            // If at least one domain was given, copy the trims onto the rebuilt surface
            Brep rebuiltSurface;
            if (checkDomainU || checkDomainV)
            {
                rebuiltSurface = Brep.CopyTrimCurves(sourceBrep.Faces[0], rebuiltSrf, DocumentTolerance());
            }
            // If no domain was given
            else
            {
                rebuiltSurface = Brep.CreateTrimmedSurface(sourceBrep.Faces[0], rebuiltSrf);
            }

            // Either trim method can return null when the trims cannot be placed; in that case the
            // rebuilt surface is output untrimmed.
            if (rebuiltSurface == null)
            {
                rebuiltSurface = rebuiltSrf.ToBrep(); // Rebuilt Brep
            }

            DA.SetData(0, rebuiltSurface); // Rebuilt and/or retrimmed surface
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfRebSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        public override Guid ComponentGuid
        {
            // The GUID identifies this component in saved Grasshopper definitions, so changing it
            // breaks existing files that use it.
            get { return new Guid("{B645FFEE-00A0-4B93-AD1C-BC5279675ED1}"); }
        }
    }
}
