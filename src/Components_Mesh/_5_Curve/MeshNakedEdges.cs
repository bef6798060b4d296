/*
 * Outputs the naked edge polylines of an open mesh together with a flag. A closed mesh gives a
 * warning, an empty list and False. Any other mesh gives the polylines from GetNakedEdges and
 * True. The class also holds loop-walking helpers that work on vertex indices and on the
 * per-vertex naked field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;

namespace Braravel.Components.Components_Mesh._5_Curve
{
    public class MeshNakedEdges : GH_Component
    {
        /// <summary>
        /// Holds the naked status of each vertex, by index; meshloop reads it, so it must hold an
        /// entry for every vertex the walk reaches before meshloop is called.
        /// </summary>
        List<Boolean> naked = new List<bool>();

        public MeshNakedEdges()
            : base("Mesh Naked Edges", "MshNakedEdgs",
                "Extract the naked edge polylines of a mesh if any exist.",
                "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to get naked edge polylines of", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Naked", "N", "Resulting mesh naked edge polylines", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if the mesh has naked edges, False if the mesh does not have naked edges", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            List<Polyline> nakedPLs = new List<Polyline>();
            Boolean result = false;

            // The flag follows IsClosed alone, so an open mesh outputs True even when the list
            // ends up empty.
            if(mesh.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh has no naked edges.");
                result = false;
            }
            else
            {
                Polyline[] nPLA = mesh.GetNakedEdges();
                // A null result leaves the list empty, so SetDataList still receives a list.
                if (nPLA != null)
                    nakedPLs = nPLA.ToList();
                result = true;
            }

            DA.SetDataList(0, nakedPLs);
            DA.SetData(1, result);
        }

        /// <summary>
        /// Keeps each polyline except a later one j whose second point equals an earlier i's
        /// second-to-last point at the same point count, as a closed loop walked in reverse would
        /// give. A del value of true means keep.
        /// </summary>
        public List<Polyline> deleteSame(List<Polyline> pl)
        {
            List<Polyline> newPl = new List<Polyline>();
            List<Boolean> del = new List<Boolean>();

            for (int i = 0; i <= pl.Count - 1; i++)
                del.Add(true);

            for (int i = 0; i <= pl.Count - 1; i++)
            {
                for (int j = 0; j <= pl.Count - 1; j++)
                {
                    if (i < j)
                    {
                        Polyline plI = pl[i];
                        Polyline plJ = pl[j];
                        if (plI[plI.Count - 2] == plJ[1] & plI.Count == plJ.Count)
                            del[j] = false;
                    }
                }
            }

            for (int i = 0; i <= pl.Count - 1; i++)
            {
                if (del[i])
                    newPl.Add(pl[i]);
            }

            return newPl;
        }
        /// <summary>
        /// Walks from fI through neis[n], where neis is fI's connected-vertex list used without
        /// clean. Each pass moves to a neighbour of act that is not adjacent to pre's other
        /// neighbours. The walk ends on returning beside fI, on an unexpected neighbour count (4
        /// for interior vertices, 3 for naked ones), or after 100 passes.
        /// </summary>
        public Polyline meshloop(Mesh msh, int fI, int n)
        {

            Polyline pl = new Polyline();
            List<int> neis = new List<int>(msh.Vertices.GetConnectedVertices(fI));
            Boolean status = false;
            int counter = 0;
            int pre = fI;
            int act = neis[n];
            pl.Add(msh.Vertices[pre]);
            pl.Add(msh.Vertices[act]);
            while (!status & counter < 100)
            {
                List<int> vNeis = new List<int>(msh.Vertices.GetConnectedVertices(act));
                List<int> pVNeis = new List<int>();
                pVNeis.AddRange(prevVneis(msh, pre, act));
                clean(ref vNeis, act);
                if (vNeis.Contains(fI) & counter > 0 & pl.Count > 2)
                {
                    pl.Add(msh.Vertices[fI]);
                    break;
                }
                if (vNeis.Count != 4 & !naked[act])
                    break;

                if (vNeis.Count != 3 & naked[act])
                    break;

                for (int i = 0; i <= vNeis.Count - 1; i++)
                {
                    int vn = vNeis[i];
                    if (!pVNeis.Contains(vn))
                    {
                        pl.Add(msh.Vertices[vn]);
                        pre = act;
                        act = vn;
                        break;
                    }
                }
                counter++;
            }
            return pl;
        }
        /// <summary>
        /// Deletes every occurrence of del, going backwards so that removals do not skip items; the
        /// return value is always true.
        /// </summary>
        public Boolean clean(ref List<int> neis, int del)
        {
            for (int i = neis.Count - 1; i >= 0; i += -1)
            {
                if (neis[i] == del)
                    neis.RemoveAt(i);
            }
            return true;
        }
        /// <summary>
        /// Returns the neighbours of each of ind's neighbours except omit, with duplicates;
        /// meshloop treats these as vertices that the next step must avoid.
        /// </summary>
        public List<int> prevVneis(Mesh msh, int ind, int omit)
        {
            List<int> mVI = new List<int>(msh.Vertices.GetConnectedVertices(ind));
            List<int> pVNeis = new List<int>();
            for (int i = 0; i <= mVI.Count - 1; i++)
            {
                if (mVI[i] != omit)
                    pVNeis.AddRange(msh.Vertices.GetConnectedVertices(mVI[i]));
            }
            return pVNeis;
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfMshNakedEdgsIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        public override Guid ComponentGuid { get { return new Guid("ddfa808e-f567-41b3-b88f-b246b352befb"); } }
    }

}
