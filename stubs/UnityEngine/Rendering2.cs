// Stand-in for the engine's LineRenderer (a list of positions), Renderer's sorting layer and SkinnedMeshRenderer's blend-shape weights.
using System.Collections.Generic;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = { Vector3.zero, Vector3.forward };
        /// <summary>Resizing keeps the positions that still fit; new ones are zero.</summary>
        public int positionCount
        {
            get => m_Positions.Length;
            set { if (value < 0) value = 0; System.Array.Resize(ref m_Positions, value); }
        }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError($"LineRenderer.SetPosition index {index} out of bounds!"); return; }
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index) => m_Positions[index];
        internal override void ResetEngineState() { base.ResetEngineState(); m_Positions = (Vector3[])m_Positions.Clone(); }
    }

    public partial class Renderer
    {
        public int sortingLayerID { get; set; }
    }

    public partial class SkinnedMeshRenderer
    {
        readonly Dictionary<int, float> m_BlendShapeWeights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) => m_BlendShapeWeights[index] = value;
        public float GetBlendShapeWeight(int index) => m_BlendShapeWeights.TryGetValue(index, out var w) ? w : 0f;
    }
}
