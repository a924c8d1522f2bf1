using UnityBase.Util;
using UnityEngine;

namespace Game.Util
{
    /// <summary>
    /// The game's helpers (GI.util, also UB.ubUtil).
    /// </summary>
    public class GUtil : UBUtil
    {
        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public int GetInt32(string key)
        {
            return PlayerPrefs.GetInt(key);
        }

        public void SetInt32(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The world yaw in degrees, clockwise from +z in [0, 360), that faces the direction (x, z);
        /// y is not used.
        /// </summary>
        public float CoverLookAt(float x, float y, float z)
        {
            return Mathf.Repeat(Mathf.Atan2(x, z) * Mathf.Rad2Deg, 360f);
        }

        /// <summary>
        /// The height of the first collider straight below from; 0 when there is none.
        /// </summary>
        public float GetGroundY(Vector3 from)
        {
            RaycastHit hit;
            if (Physics.Raycast(new Ray(from, Vector3.down), out hit))
            {
                return hit.point.y;
            }
            return 0;
        }
    }
}
