/*
 * Morphs each input geometry from its reference box into the matching twisted box, pairing them by
 * index. SolveInstance first requires at least as many twisted boxes as geometries and as
 * reference boxes. It then pads the geometry and reference lists by repeating their last entries
 * until all three lists have the same length. The arrays go to TBoxMorpherParallel, which runs one
 * box morph per index across threads. The result count and order follow the targets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;
using Grasshopper.Kernel.Types;
using System.Threading.Tasks;
using SquishyXMorphs;

namespace Braravel.Components.Components_Transform._7_Transform
{
    public class MorphToTwistedBox : GH_Component
    {
        public MorphToTwistedBox() : base("Morph To Twisted Box", "Morph2Tbox", 
            "Morph geometries from reference boxes to target twisted boxes." + Environment.NewLine +
            Environment.NewLine + 
            "(*Rhino 6 only, for Rhino 5 use Grasshopper's Box Morph component.)" + Environment.NewLine +
            Environment.NewLine +
            "[Multi-Threaded]", "Braravel", "Transform") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometries", "G", "Geometries to morph", GH_ParamAccess.list);
            pManager.AddBoxParameter("References", "R", "Reference boxes to morph from (typically the geometries bounding box)", GH_ParamAccess.list);
            Parameter_TwistedBox twistedBoxParam = new Parameter_TwistedBox();
            pManager.AddParameter(twistedBoxParam, "Targets", "TB", "Target twisted boxes to morph to", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Morphed", "M", "Resulting geometries morphed to twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_GeometricGoo> geometries = new List<IGH_GeometricGoo>();
            DA.GetDataList(0, geometries);
            List<Box> references = new List<Box>();
            DA.GetDataList(1, references);
            List<GH_TwistedBox> targets=new List<GH_TwistedBox>();
            DA.GetDataList(2, targets);
            // The target count sets the result count. Fewer targets than geometries or references
            // ends the solve with errors and no output.
            if (targets.Count < geometries.Count || targets.Count < references.Count)
            {
                if(targets.Count<geometries.Count) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more geometries than target twisted boxes."); }
                if (targets.Count < references.Count) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more reference boxes than target twisted boxes."); }
            } else
            {
                List<IGH_GeometricGoo> geo = new List<IGH_GeometricGoo>();
                for (int i = 0; i<geometries.Count; i++)
                {
                    // The morph is run on these duplicates rather than on the incoming goo
                    // instances.
                    IGH_GeometricGoo dupGeo = geometries[i].DuplicateGeometry();
                    geo.Add(dupGeo);
                }
                // Padding repeats the last geometry. For example, 5 targets and 2 geometries
                // append 3 copies of the second geometry, giving 5 geometries to match the 5
                // targets.
                if (targets.Count>geo.Count)
                {
                    double abs = Math.Abs(targets.Count - geo.Count);
                    for (int i = 0; i<abs; i++)
                    {
                        geo.Add(geo[geo.Count-1].DuplicateGeometry());
                    }
                }
                if (targets.Count > references.Count)
                {
                    double abs = Math.Abs(targets.Count - references.Count);
                    for (int i = 0; i<abs; i++)
                    {
                        // Each padding step copies the current last box from its plane and
                        // corners, so the extra targets reuse the last reference box.
                        Point3d[] refCorners = references[references.Count - 1].GetCorners();
                        references.Add(new Box(references[references.Count - 1].Plane, refCorners));
                    }
                }
                IGH_GeometricGoo[] plasticGoos = geo.ToArray();
                GH_TwistedBox[] twistedBoxes = targets.ToArray();
                Box[] refs = references.ToArray();
                // The tolerance is read once here and passed as a plain value, so
                // TBoxMorpherParallel needs nothing from the component.
                double tolerance = DocumentTolerance();
                IGH_GeometricGoo[] geoOut = TBoxMorpherParallel(plasticGoos, refs, twistedBoxes, tolerance);
                DA.SetDataList(0, geoOut);
            }
        }

        /// <summary>
        /// Requires the references and targets arrays to be at least as long as geometries, and
        /// pairs geometries[i] with references[i] and targets[i]. Each iteration builds its own
        /// morph object and writes only its own slot of the result array. No locking is needed, and
        /// the result order matches the input order whatever the thread scheduling.
        /// </summary>
        public static IGH_GeometricGoo[] TBoxMorpherParallel(IGH_GeometricGoo[] geometries, Box[] references, GH_TwistedBox[] targets, double tolerance)
        {
            IGH_GeometricGoo[] geometriesMorphed = new IGH_GeometricGoo[geometries.Length];
            Parallel.For(0, geometries.Length, i =>
            {
                Component_BoxMorph.GH_BoxMorph morph = new Component_BoxMorph.GH_BoxMorph(references[i], targets[i]);
                morph.PreserveStructure = false;
                morph.QuickPreview = false;
                morph.Tolerance = tolerance;
                IGH_GeometricGoo geo = geometries[i];
                // The slot receives the goo returned by Morph, so the output holds the morphed
                // result for index i.
                geometriesMorphed[i] = geo.Morph(morph);
            });
            return geometriesMorphed;
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfMorph2tBoxsIcon; }
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        public override Guid ComponentGuid
        {
            get { return new Guid("e8d6b604-813b-48c5-bbb9-77e0dad1ddb9"); }
        }
    }
}
