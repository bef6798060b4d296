// Stand-in for the Grasshopper host's data tree path, written from the plug-in's calls.
using System;

namespace Grasshopper.Kernel.Data
{
    /// <summary>
    /// The address of a branch in a data tree: a list of indices, shown as {0;1}. Paths sort
    /// element by element; a path sorts before the longer paths it starts.
    /// </summary>
    public class GH_Path : IComparable<GH_Path>
    {
        private readonly int[] indices;

        public GH_Path(params int[] indices)
        {
            this.indices = indices == null ? new int[0] : (int[])indices.Clone();
        }

        /// <summary>A copy of the path's indices.</summary>
        public int[] Indices
        {
            get { return (int[])indices.Clone(); }
        }

        /// <summary>A new path: this one with one more index at its end.</summary>
        public GH_Path AppendElement(int index)
        {
            int[] longer = new int[indices.Length + 1];
            indices.CopyTo(longer, 0);
            longer[indices.Length] = index;
            return new GH_Path(longer);
        }

        public int CompareTo(GH_Path other)
        {
            if (other == null)
            {
                return 1;
            }
            int n = Math.Min(indices.Length, other.indices.Length);
            for (int i = 0; i < n; i++)
            {
                int c = indices[i].CompareTo(other.indices[i]);
                if (c != 0)
                {
                    return c;
                }
            }
            return indices.Length.CompareTo(other.indices.Length);
        }

        public override string ToString()
        {
            return "{" + string.Join(";", indices) + "}";
        }

        /// <summary>Reads "{0;1}" (braces optional, spaces ignored).</summary>
        public static bool TryParse(string path, out GH_Path result)
        {
            result = null;
            if (path == null)
            {
                return false;
            }
            string s = path.Trim();
            if (s.StartsWith("{") && s.EndsWith("}"))
            {
                s = s.Substring(1, s.Length - 2).Trim();
            }
            if (s.Length == 0)
            {
                result = new GH_Path();
                return true;
            }
            string[] parts = s.Split(';');
            int[] values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i].Trim(), System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.InvariantCulture, out values[i]))
                {
                    return false;
                }
            }
            result = new GH_Path(values);
            return true;
        }
    }
}
