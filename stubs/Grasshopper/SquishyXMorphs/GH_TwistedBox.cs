// Stand-in for the twisted box goo of Grasshopper's morph library, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace SquishyXMorphs
{
    /// <summary>
    /// A box with eight free corners. Corners 0-3 are the w=0 ring at {uv} (0,0), (1,0), (1,1),
    /// (0,1) and corners 4-7 the w=1 ring in the same order, as Box.GetCorners lists a box's corners.
    /// Points inside are trilinear between the corners.
    /// </summary>
    public class GH_TwistedBox : GH_GeometricGoo<Point3d[]>
    {
        public GH_TwistedBox()
        {
            m_value = new Point3d[8];
        }

        public GH_TwistedBox(IEnumerable<Point3d> corners)
        {
            m_value = new Point3d[8];
            Set(corners);
        }

        public GH_TwistedBox(GH_TwistedBox other)
        {
            m_value = new Point3d[8];
            if (other != null && other.m_value != null)
            {
                Array.Copy(other.m_value, m_value, Math.Min(8, other.m_value.Length));
            }
        }

        public Point3d Corner(int i)
        {
            return m_value[i];
        }

        public void Corner(int i, Point3d p)
        {
            m_value[i] = p;
        }

        /// <summary>
        /// Takes the first eight points as the corners; with fewer than eight, the missing corners
        /// are unset and the box is not valid.
        /// </summary>
        public void Set(IEnumerable<Point3d> corners)
        {
            var points = new Point3d[8];
            for (int i = 0; i < 8; i++)
            {
                points[i] = Point3d.Unset;
            }
            if (corners != null)
            {
                int n = 0;
                foreach (Point3d p in corners)
                {
                    if (n == 8)
                    {
                        break;
                    }
                    points[n++] = p;
                }
            }
            m_value = points;
        }

        /// <summary>
        /// Trilinear point at normalised {uvw}; values outside 0..1 extrapolate.
        /// </summary>
        public Point3d PointAt(double u, double v, double w)
        {
            Point3d[] c = m_value;
            Point3d bottom = Bilinear(c[0], c[1], c[2], c[3], u, v);
            Point3d top = Bilinear(c[4], c[5], c[6], c[7], u, v);
            return new Point3d(
                bottom.X + (top.X - bottom.X) * w,
                bottom.Y + (top.Y - bottom.Y) * w,
                bottom.Z + (top.Z - bottom.Z) * w);
        }

        private static Point3d Bilinear(Point3d a, Point3d b, Point3d c, Point3d d, double u, double v)
        {
            double wa = (1 - u) * (1 - v);
            double wb = u * (1 - v);
            double wc = u * v;
            double wd = (1 - u) * v;
            return new Point3d(
                a.X * wa + b.X * wb + c.X * wc + d.X * wd,
                a.Y * wa + b.Y * wb + c.Y * wc + d.Y * wd,
                a.Z * wa + b.Z * wb + c.Z * wc + d.Z * wd);
        }

        /// <summary>
        /// The six faces as one closed brep of bilinear faces. When corners coincide (a collapsed
        /// box) the faces that are not collapsed to a line or point are appended into one brep,
        /// unjoined; null when none is left.
        /// </summary>
        public Brep ToBRep()
        {
            if (!IsValid)
            {
                return null;
            }
            Brep brep = Brep.CreateFromBox(m_value);
            if (brep != null)
            {
                return brep;
            }
            Point3d[] c = m_value;
            int[][] faces =
            {
                new[] { 0, 3, 2, 1 },
                new[] { 4, 5, 6, 7 },
                new[] { 0, 1, 5, 4 },
                new[] { 1, 2, 6, 5 },
                new[] { 2, 3, 7, 6 },
                new[] { 3, 0, 4, 7 },
            };
            Brep result = null;
            foreach (int[] f in faces)
            {
                Brep face = BilinearFace(c[f[0]], c[f[1]], c[f[2]], c[f[3]]);
                if (face == null)
                {
                    continue;
                }
                if (result == null)
                {
                    result = face;
                }
                else
                {
                    result.Append(face);
                }
            }
            return result;
        }

        private static Brep BilinearFace(Point3d a, Point3d b, Point3d c, Point3d d)
        {
            if (a.DistanceTo(b) <= RhinoMath.ZeroTolerance || d.DistanceTo(c) <= RhinoMath.ZeroTolerance)
            {
                return null;
            }
            NurbsSurface srf = NurbsSurface.CreateRuledSurface(new LineCurve(a, b), new LineCurve(d, c));
            if (srf == null || !srf.IsValid)
            {
                return null;
            }
            return Brep.CreateFromSurface(srf);
        }

        public override bool IsValid
        {
            get
            {
                if (m_value == null || m_value.Length != 8)
                {
                    return false;
                }
                foreach (Point3d p in m_value)
                {
                    if (!p.IsValid)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public override string TypeName
        {
            get { return "Twisted Box"; }
        }

        public override string ToString()
        {
            return "Twisted Box";
        }

        /// <summary>From a Box (its corners) or a box-like Brep or extrusion.</summary>
        public override bool CastFrom(object source)
        {
            switch (source)
            {
                case Box box:
                    if (!box.IsValid)
                    {
                        return false;
                    }
                    m_value = box.GetCorners();
                    return true;
                case Brep brep:
                    return FromBrep(brep);
                case Extrusion extrusion:
                    return FromBrep(extrusion.ToBrep(true));
            }
            return false;
        }

        /// <summary>
        /// A box-like brep (eight vertices, twelve edges, six four-sided faces) gives its eight
        /// vertices in a box's corner order: vertex 0 is corner 0, its lowest-numbered neighbour
        /// corner 1, its other two neighbours corners 3 and 4 so that the corners 0-1-3-4 make a
        /// right-handed frame, and the rest follow from the faces.
        /// </summary>
        private bool FromBrep(Brep brep)
        {
            if (brep == null || brep.Vertices.Count != 8 || brep.Edges.Count != 12 || brep.Faces.Count != 6)
            {
                return false;
            }
            var faceRings = new List<HashSet<int>>();
            foreach (BrepFace face in brep.Faces)
            {
                if (face.Loops.Count != 1 || face.OuterLoop.Trims.Count != 4)
                {
                    return false;
                }
                var ring = new HashSet<int>();
                foreach (BrepTrim trim in face.OuterLoop.Trims)
                {
                    if (trim.Edge == null)
                    {
                        return false;
                    }
                    ring.Add(trim.StartVertex.VertexIndex);
                }
                if (ring.Count != 4)
                {
                    return false;
                }
                faceRings.Add(ring);
            }
            var neighbours = new List<int>[8];
            for (int i = 0; i < 8; i++)
            {
                neighbours[i] = new List<int>();
            }
            foreach (BrepEdge edge in brep.Edges)
            {
                int a = edge.StartVertex.VertexIndex;
                int b = edge.EndVertex.VertexIndex;
                if (a == b || neighbours[a].Contains(b))
                {
                    return false;
                }
                neighbours[a].Add(b);
                neighbours[b].Add(a);
            }
            foreach (List<int> n in neighbours)
            {
                if (n.Count != 3)
                {
                    return false;
                }
            }
            Point3d[] v = brep.DuplicateVertices();
            var near = new List<int>(neighbours[0]);
            near.Sort();
            int[] index = new int[8];
            index[0] = 0;
            index[1] = near[0];
            Vector3d e1 = v[near[0]] - v[0];
            Vector3d e2 = v[near[1]] - v[0];
            Vector3d e3 = v[near[2]] - v[0];
            bool rightHanded = Vector3d.CrossProduct(e1, e2) * e3 >= 0;
            index[3] = rightHanded ? near[1] : near[2];
            index[4] = rightHanded ? near[2] : near[1];
            index[2] = FourthOfFace(faceRings, index[0], index[1], index[3]);
            index[5] = FourthOfFace(faceRings, index[0], index[1], index[4]);
            index[7] = FourthOfFace(faceRings, index[0], index[3], index[4]);
            if (index[2] < 0 || index[5] < 0 || index[7] < 0)
            {
                return false;
            }
            var used = new HashSet<int> { index[0], index[1], index[2], index[3], index[4], index[5], index[7] };
            if (used.Count != 7)
            {
                return false;
            }
            index[6] = -1;
            for (int i = 0; i < 8; i++)
            {
                if (!used.Contains(i))
                {
                    index[6] = i;
                }
            }
            var corners = new Point3d[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = v[index[i]];
            }
            m_value = corners;
            return true;
        }

        private static int FourthOfFace(List<HashSet<int>> faceRings, int a, int b, int c)
        {
            foreach (HashSet<int> ring in faceRings)
            {
                if (ring.Contains(a) && ring.Contains(b) && ring.Contains(c))
                {
                    foreach (int i in ring)
                    {
                        if (i != a && i != b && i != c)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        public override bool CastTo<Q>(out Q target)
        {
            target = default(Q);
            if (typeof(Q).IsAssignableFrom(typeof(GH_TwistedBox)))
            {
                target = (Q)(object)new GH_TwistedBox(this);
                return true;
            }
            if (typeof(Q).IsAssignableFrom(typeof(Point3d[])))
            {
                target = (Q)(object)(Point3d[])m_value.Clone();
                return true;
            }
            if (typeof(Q).IsAssignableFrom(typeof(Brep)))
            {
                Brep brep = ToBRep();
                if (brep == null)
                {
                    return false;
                }
                target = (Q)(object)brep;
                return true;
            }
            return false;
        }

        public override BoundingBox Boundingbox
        {
            get { return IsValid ? new BoundingBox(m_value) : BoundingBox.Empty; }
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_TwistedBox(this);
        }

        /// <summary>
        /// Transforms the corners in place.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            for (int i = 0; i < 8; i++)
            {
                m_value[i].Transform(xform);
            }
            return this;
        }

        /// <summary>
        /// A new twisted box with the corners moved through the morph.
        /// </summary>
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            var result = new GH_TwistedBox(this);
            for (int i = 0; i < 8; i++)
            {
                result.m_value[i] = xmorph.MorphPoint(result.m_value[i]);
            }
            return result;
        }
    }
}
