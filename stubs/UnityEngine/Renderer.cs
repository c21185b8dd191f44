// Stand-in for Unity's Material, MaterialPropertyBlock, Renderer and SkinnedMeshRenderer. Nothing
// is drawn: a renderer keeps its material slots and a copy of the property block set on each slot.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public bool isEmpty => colors.Count == 0;

        public void SetColor(string name, Color value) => colors[name] = value;

        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : default;
    }

    public class Renderer : Component
    {
        readonly Dictionary<int, Dictionary<string, Color>> slotProperties = new Dictionary<int, Dictionary<string, Color>>();

        public Material[] sharedMaterials { get; set; } = new Material[0];

        public Material sharedMaterial
        {
            get => sharedMaterials[0];
            set => sharedMaterials[0] = value;
        }

        // The block's values are copied, so a block reused for another slot leaves this one as set.
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) =>
            slotProperties[materialIndex] = new Dictionary<string, Color>(properties.colors);

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) =>
            properties.colors = slotProperties.TryGetValue(materialIndex, out Dictionary<string, Color> kept)
                ? new Dictionary<string, Color>(kept)
                : new Dictionary<string, Color>();
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
