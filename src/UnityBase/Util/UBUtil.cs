using UnityEngine;

namespace UnityBase.Util
{
    /// <summary>
    /// Shared helpers (UB.ubUtil). tv3 and tqt are scratch values, fields on purpose: callers call
    /// Set on them in place and then read them.
    /// </summary>
    public class UBUtil
    {
        public Vector3 tv3;
        public Quaternion tqt;

        /// <summary>
        /// True while the game runs; outside it (tools) managers are not kept across scene loads.
        /// </summary>
        public virtual bool isGameEnv
        {
            get { return Application.isPlaying; }
        }

        /// <summary>
        /// Client yaw in degrees (clockwise from +z) to the server's angle in radians
        /// (counterclockwise from +x), in [0, 2π).
        /// </summary>
        public virtual float Angle2Server(float clientDeg)
        {
            return Mathf.Repeat(90f - clientDeg, 360f) * Mathf.Deg2Rad;
        }

        /// <summary>
        /// Server angle in degrees (counterclockwise from +x) to client yaw in degrees, in [0, 360).
        /// </summary>
        public virtual float Angle2Client(float serverDeg)
        {
            return Mathf.Repeat(90f - serverDeg, 360f);
        }
    }
}
