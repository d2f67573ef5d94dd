// Stand-ins for UnityEngine's Renderer, Material, TrailRenderer and ParticleSystem: they keep
// their settings; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Matrix4x4> matrices = new Dictionary<string, Matrix4x4>();

        public Vector2 mainTextureOffset;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
            colors = new Dictionary<string, Color>(source.colors);
            matrices = new Dictionary<string, Matrix4x4>(source.matrices);
        }

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

        public void SetMatrix(string propertyName, Matrix4x4 matrix) { matrices[propertyName] = matrix; }

        /// <summary>An unset matrix reads as the identity.</summary>
        public Matrix4x4 GetMatrix(string propertyName)
        {
            return matrices.TryGetValue(propertyName, out Matrix4x4 m) ? m : Matrix4x4.identity;
        }
    }

    public class Renderer : Component
    {
        Material materialRef;

        public bool enabled = true;
        public bool castShadows = true;

        public Material material
        {
            // Unity makes this material a copy of the shared material, named with " (Instance)"
            // added; here it is a new, empty material named after the object.
            get { return materialRef ?? (materialRef = new Material { name = gameObject.name }); }
        }

        internal override Component CloneFor(GameObject owner)
        {
            Renderer copy = (Renderer)base.CloneFor(owner);
            copy.materialRef = materialRef == null ? null : new Material(materialRef);
            return copy;
        }
    }

    public class TrailRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }
}
