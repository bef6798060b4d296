// Stand-in for the Grasshopper host's transform goo, written from the plug-in's calls.
using System.Collections.Generic;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// A list of transform steps; Value is their product, the first step applied first. Casts
    /// from transforms, steps (ITransform) and 16 numbers row by row.
    /// </summary>
    public class GH_Transform : GH_Goo<Transform>
    {
        private readonly List<ITransform> compound = new List<ITransform>();

        public GH_Transform()
        {
            m_value = Rhino.Geometry.Transform.Identity;
        }

        public GH_Transform(ITransform x)
            : this()
        {
            if (x != null)
            {
                compound.Add(x);
            }
        }

        public List<ITransform> CompoundTransforms
        {
            get { return compound; }
        }

        /// <summary>Value is worked out from the steps on every read, so there is nothing cached to clear.</summary>
        public void ClearCaches()
        {
            m_value = Value;
        }

        public override Transform Value
        {
            get
            {
                Transform product = Rhino.Geometry.Transform.Identity;
                foreach (ITransform x in compound)
                {
                    if (x != null)
                    {
                        product = x.ToMatrix() * product;
                    }
                }
                m_value = product;
                return product;
            }
            set
            {
                compound.Clear();
                compound.Add(new Generic(value));
                m_value = value;
            }
        }

        public override bool IsValid
        {
            get { return Value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Transform"; }
        }

        /// <summary>"Transform (kind)": the step's name, "Identity" or "Compound".</summary>
        public override string ToString()
        {
            string kind = compound.Count == 0 ? "Identity" : compound.Count == 1 ? compound[0].Name : "Compound";
            return "Transform (" + kind + ")";
        }

        public override bool CastFrom(object source)
        {
            if (source is ITransform step)
            {
                compound.Clear();
                compound.Add(step);
                m_value = Value;
                return true;
            }
            if (!GooCast.TryTransform(source, out Transform matrix))
            {
                return false;
            }
            Value = matrix;
            return true;
        }

        public override bool CastTo<Q>(out Q target)
        {
            return GooCast.CastTo(this, Value, out target);
        }

        public override object ScriptVariable()
        {
            return Value;
        }
    }
}
