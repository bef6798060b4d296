// Stands in for RhinoCommon's TextEntity.Explode, which Rhino3dm lacks, written from the plug-in's
// calls: the outlines of the text's glyphs as curves, laid out on the entity's plane. The glyph
// outlines come from System.Drawing's GraphicsPath.AddString with the installed DejaVu Sans font
// (bold / italic when the whole text is); the text height is the height of a capital letter and
// lines are 1.6 text heights apart. Rhino's own fonts and layout cannot be matched exactly, so this
// gives the plainest honest result: the same characters, of the asked height, on the plane, placed by
// the entity's horizontal and vertical alignment.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Rhino.DocObjects;
using Rhino.Geometry;

/// <summary>
/// The members as extension members. The class is in the global namespace so that, like the real
/// members, they are found wherever a TextEntity is, also in files that name Rhino.Geometry in full or
/// through an alias instead of importing it.
/// </summary>
public static class TextEntityMembers
{
    extension(TextEntity text)
    {
        /// <summary>Closed outline curves of the glyphs (one per contour).</summary>
        public Curve[] Explode()
        {
            return TextOutlines.Explode(text);
        }
    }
}

namespace Rhino.Geometry
{
    internal static class TextOutlines
    {
        const string FontName = "DejaVu Sans";
        const float EmSize = 1000f;
        const double LineSpacing = 1.6;

        sealed class Contour
        {
            internal readonly List<PointF> Points = new List<PointF>();
            internal readonly List<byte> Kinds = new List<byte>();
        }

        static List<Contour> Contours(string line, FontFamily family, FontStyle style, out RectangleF bounds)
        {
            var result = new List<Contour>();
            bounds = RectangleF.Empty;
            if (string.IsNullOrEmpty(line.Trim()))
                return result;
            using (var path = new GraphicsPath())
            {
                path.AddString(line, family, (int)style, EmSize, new PointF(0f, 0f), StringFormat.GenericTypographic);
                if (path.PointCount == 0)
                    return result;
                bounds = path.GetBounds();
                PointF[] pts = path.PathPoints;
                byte[] types = path.PathTypes;
                Contour cur = null;
                for (int i = 0; i < pts.Length; i++)
                {
                    byte kind = (byte)(types[i] & 0x07);
                    if (kind == 0 || cur == null)
                    {
                        cur = new Contour();
                        result.Add(cur);
                        kind = 0;
                    }
                    cur.Points.Add(pts[i]);
                    cur.Kinds.Add(kind);
                    if ((types[i] & 0x80) != 0)
                        cur = null;
                }
            }
            return result;
        }

        /// <summary>One glyph contour as a closed curve: a polyline when it has only straight pieces,
        /// else a cubic NURBS curve made of its Bezier pieces (straight pieces raised to cubic).</summary>
        static Curve ToCurve(Contour c, Func<PointF, Point3d> map)
        {
            var pts = new List<Point3d>();
            foreach (var p in c.Points)
                pts.Add(map(p));
            if (pts.Count < 2)
                return null;
            bool lines = true;
            foreach (byte k in c.Kinds)
                lines &= k != 3;
            if (lines)
            {
                var poly = new Polyline(pts);
                if (poly[0].DistanceTo(poly[poly.Count - 1]) > 0.0)
                    poly.Add(poly[0]);
                poly.DeleteShortSegments(1e-12);
                return poly.Count >= 3 ? new PolylineCurve(poly) : null;
            }
            var cvs = new List<Point3d> { pts[0] };
            int i = 1;
            while (i < pts.Count)
            {
                if (c.Kinds[i] == 3 && i + 2 < pts.Count)
                {
                    cvs.Add(pts[i]);
                    cvs.Add(pts[i + 1]);
                    cvs.Add(pts[i + 2]);
                    i += 3;
                }
                else
                {
                    AddLine(cvs, pts[i]);
                    i += 1;
                }
            }
            if (cvs[cvs.Count - 1].DistanceTo(cvs[0]) > 0.0)
                AddLine(cvs, cvs[0]);
            int pieces = (cvs.Count - 1) / 3;
            if (pieces < 1)
                return null;
            // Knots 0,0,0, 1,1,1, ..., pieces x3: piecewise Bezier.
            var knots = new double[cvs.Count + 2];
            for (int k = 0; k < knots.Length; k++)
                knots[k] = k / 3;
            return CurveFitting.MakeCurve(3, knots, cvs);
        }

        static void AddLine(List<Point3d> cvs, Point3d to)
        {
            Point3d from = cvs[cvs.Count - 1];
            cvs.Add(from + (to - from) / 3.0);
            cvs.Add(from + (to - from) * (2.0 / 3.0));
            cvs.Add(to);
        }

        internal static Curve[] Explode(TextEntity text)
        {
            if (text == null)
                return new Curve[0];
            string plain = text.PlainText;
            if (string.IsNullOrEmpty(plain))
                plain = text.Text;
            if (string.IsNullOrEmpty(plain))
                return new Curve[0];
            double height = text.TextHeight;
            if (!(height > 0.0))
                return new Curve[0];
            Plane plane = text.Plane;
            FontStyle style = FontStyle.Regular;
            if (text.IsAllBold())
                style |= FontStyle.Bold;
            if (text.IsAllItalic())
                style |= FontStyle.Italic;
            using (var family = new FontFamily(FontName))
            {
                // The capital H gives the cap height (text height) and the baseline.
                RectangleF cap;
                Contours("H", family, style, out cap);
                if (!(cap.Height > 0f))
                    return new Curve[0];
                double scale = height / cap.Height;
                double baseline = cap.Bottom;
                string[] lines = plain.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
                var perLine = new List<List<Contour>>();
                var lineBounds = new List<RectangleF>();
                RectangleF ink = RectangleF.Empty;
                bool any = false;
                foreach (string line in lines)
                {
                    RectangleF b;
                    perLine.Add(Contours(line, family, style, out b));
                    lineBounds.Add(b);
                    if (b.Width > 0f || b.Height > 0f)
                    {
                        ink = any ? RectangleF.Union(ink, b) : b;
                        any = true;
                    }
                }
                if (!any)
                    return new Curve[0];
                // Model y of line k's baseline, before the vertical alignment shift.
                double gap = LineSpacing * height;
                int n = lines.Length;
                double firstTop = height;            // cap top of the first line
                double lastBase = -(n - 1) * gap;    // baseline of the last line
                double dy;
                switch (text.TextVerticalAlignment)
                {
                    case TextVerticalAlignment.Top:
                        dy = -firstTop;
                        break;
                    case TextVerticalAlignment.MiddleOfTop:
                        dy = -0.5 * height;
                        break;
                    case TextVerticalAlignment.BottomOfTop:
                        dy = 0.0;
                        break;
                    case TextVerticalAlignment.Middle:
                        dy = -0.5 * (firstTop + lastBase);
                        break;
                    case TextVerticalAlignment.MiddleOfBottom:
                        dy = -(lastBase + 0.5 * height);
                        break;
                    case TextVerticalAlignment.BottomOfBoundingBox:
                        dy = -(lastBase - (ink.Bottom - baseline) * scale);
                        break;
                    default:
                        dy = -lastBase;
                        break;
                }
                var result = new List<Curve>();
                for (int k = 0; k < n; k++)
                {
                    if (perLine[k].Count == 0)
                        continue;
                    RectangleF b = lineBounds[k];
                    double dx;
                    switch (text.TextHorizontalAlignment)
                    {
                        case TextHorizontalAlignment.Center:
                            dx = -0.5 * (b.Left + b.Right) * scale;
                            break;
                        case TextHorizontalAlignment.Right:
                            dx = -b.Right * scale;
                            break;
                        default:
                            dx = 0.0;
                            break;
                    }
                    double lineY = -k * gap + dy;
                    Func<PointF, Point3d> map = p => plane.PointAt(p.X * scale + dx, (baseline - p.Y) * scale + lineY);
                    foreach (var contour in perLine[k])
                    {
                        var c = ToCurve(contour, map);
                        if (c != null)
                            result.Add(c);
                    }
                }
                return result.ToArray();
            }
        }
    }
}
