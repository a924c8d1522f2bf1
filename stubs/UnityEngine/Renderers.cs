// Stand-in for the engine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer): components that hold their materials; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>sharedMaterial(s) are the assets as given; material(s) first replace every material this renderer
    /// does not own yet with its own copy ("name (Instance)"), as the engine does, and hand those out.</summary>
    public partial class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        HashSet<Material> m_Owned = new HashSet<Material>();
        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                    if (m_Materials[i] != null && !m_Owned.Contains(m_Materials[i]))
                    {
                        m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                        m_Owned.Add(m_Materials[i]);
                    }
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }
        public Material material
        {
            get => m_Materials.Length > 0 ? materials[0] : null;
            set => sharedMaterial = value;
        }
        internal override void ResetEngineState() { m_Materials = (Material[])m_Materials.Clone(); m_Owned = new HashSet<Material>(); }
    }

    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }
}
