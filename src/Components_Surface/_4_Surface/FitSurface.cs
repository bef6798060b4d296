/*
 * Fits a new NURBS surface to the first face of an input Brep within a tolerance, optionally at
 * new {u} and {v} degrees, and outputs a Brep plus a flag saying whether the fit worked.
 * SolveInstance reads the inputs and uses the source degrees for any degree input left empty. It
 * then calls NurbsSurface.Fit and tries to carry the source face's trims onto the result with
 * Brep.CopyTrimCurves. If fitting fails, the untrimmed source NURBS is passed through and the flag
 * is false. If the trims cannot be copied, the surface is output untrimmed.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Surface._4_Surface
{
    /// <summary>
    /// Grasshopper component with two outputs: the fitted Brep and a boolean reporting whether a
    /// new surface was produced.
    /// </summary>
    public class FitSurface : GH_Component
    {

        public FitSurface()
            : base
            (
                "Fit Surface",
                "FitSrf",
                "Fit a new surface through an existing surface when possible without changing the general shape, also works with trimmed surfaces.",
                "Braravel",
                "Surface"
            ) { }

        /// <summary>
        /// Only the two degree inputs are marked optional. The tolerance input has the document
        /// tolerance as its default instead, so it always has a value.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface to fit", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree U", "U", "Degree to fit the surface {u} direction to " +
                                         "(if omitted input surface {u} degree is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree V", "V", "Degree to fit the surface {v} direction to " +
                                         "(if omitted input surface {v} degree is used)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Tolerance", "t", "Tolerance for fitting (if omitted document tolerance is used)", GH_ParamAccess.item, DocumentTolerance());

            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Fitted", "F", "Resulting fitted surface", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if surface was fitted", GH_ParamAccess.item);
        }
        
        /// <summary>
        /// Each call handles one Brep. The degree inputs fall back to the source surface's degrees
        /// before fitting, and the output falls back twice: to the source surface when fitting
        /// fails, and to an untrimmed Brep when trims cannot be copied.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep sourceBrep = new Brep();
            DA.GetData(0, ref sourceBrep);

            int inputFitDegreeU = 0;
            DA.GetData(1, ref inputFitDegreeU);
            int inputFitDegreeV = 0;
            DA.GetData(2, ref inputFitDegreeV);
            double inputTolerance = 0.0;
            DA.GetData(3, ref inputTolerance);

            // Only the first face is used; further faces of a polysurface do not reach the output.
            BrepFace sourceFacePlaceHolder = sourceBrep.Faces[0];
            NurbsSurface sourceSrf = sourceFacePlaceHolder.ToNurbsSurface();

            // The degree inputs are read again here so the returned booleans show whether the user
            // supplied a value; false means the source degree is used below.
            bool checkDegreeU = DA.GetData(1, ref inputFitDegreeU);
            bool checkDegreeV = DA.GetData(2, ref inputFitDegreeV);
            if (!checkDegreeU)
            {
                inputFitDegreeU = sourceSrf.ToNurbsSurface().Degree(0); // The source surface {u} degree
            }
            if (!checkDegreeV)
            {
                inputFitDegreeV = sourceSrf.ToNurbsSurface().Degree(1); // The source surface {v} degree
            }

            // Fit returns null when it cannot build a surface. For example, with both degree
            // inputs empty on a degree 3 by 2 face at tolerance 0.01, this calls Fit(3, 2, 0.01).
            Surface fitResult = sourceSrf.Fit(inputFitDegreeU, inputFitDegreeV, inputTolerance);
            NurbsSurface fittedSrf = fitResult == null ? null : fitResult.ToNurbsSurface(); // Fitted surface

            bool fitBool = false;
            if (fittedSrf == null)
            {
                // On failure the source surface itself is output, so the result is still a usable
                // Brep and only the R output shows that nothing was fitted.
                fittedSrf = sourceSrf;
                fitBool = false;
            }
            else
            {
                fitBool = true;
            }
            
            // Trims are copied from the original face using the document tolerance, not the
            // fitting tolerance; null means they could not be placed on the new surface.
            Brep fittedBrep = Brep.CopyTrimCurves(sourceBrep.Faces[0], fittedSrf, DocumentTolerance());

            if (fittedBrep == null)
            {
                // This fallback drops all trimming and outputs the full untrimmed surface.
                fittedBrep = fittedSrf.ToBrep(); // Fitted Brep
            }

            DA.SetData(0, fittedBrep); // Fitted surface
            DA.SetData(1, fitBool); // Fit bool
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfFitSrfIcon;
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
            get { return new Guid("{119C0D0D-3B98-4AF0-8956-4AF08F10373C}"); }
        }
    }
}
