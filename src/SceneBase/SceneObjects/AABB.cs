namespace SceneBase.SceneObjects
{
    /// <summary>
    /// An axis-aligned box on the ground plane: x is world x, y is world z. Edges count as inside.
    /// </summary>
    public struct AABB
    {
        public float xMin;
        public float xMax;
        public float yMin;
        public float yMax;

        public AABB(float xMin, float xMax, float yMin, float yMax) : this()
        {
            Set(xMin, xMax, yMin, yMax);
        }

        public void Set(float xMin, float xMax, float yMin, float yMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
            this.yMin = yMin;
            this.yMax = yMax;
        }

        /// <summary>
        /// The square of half side r around (cx, cy).
        /// </summary>
        public void Set(float cx, float cy, float r)
        {
            Set(cx - r, cx + r, cy - r, cy + r);
        }

        public bool Intersects(AABB other)
        {
            return xMin <= other.xMax && other.xMin <= xMax && yMin <= other.yMax && other.yMin <= yMax;
        }

        public bool Contains(AABB other)
        {
            return xMin <= other.xMin && other.xMax <= xMax && yMin <= other.yMin && other.yMax <= yMax;
        }
    }

    public interface IAABB
    {
        AABB aabb { get; }
    }
}
