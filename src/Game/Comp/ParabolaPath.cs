using UnityEngine;

namespace Game.Comp
{
    /// <summary>
    /// A ballistic arc from start to end under gravity (negative, along y) that peaks height above
    /// the higher end point. The flight time follows from the rise and the fall; x and z move at a
    /// constant speed over it. Example: (0,0,0) to (10,0,0), height 5, gravity -10 takes 2 s and is
    /// at (5,5,0) after 1 s.
    /// </summary>
    public class ParabolaPath
    {
        private Vector3 _start;
        private Vector3 _end;
        private float _gravity;
        private float _vy;
        private float _totalTime;

        /// <summary>
        /// When set, times before 0 give the start and times after totalTime give the end.
        /// </summary>
        public bool isClampStartEnd { get; set; }
        public float time { get; set; }
        public float totalTime { get { return _totalTime; } }
        public Vector3 position { get { return GetPosition(time); } }

        public void Init(Vector3 start, Vector3 end, float height, float gravity)
        {
            _start = start;
            _end = end;
            _gravity = gravity;
            float apex = Mathf.Max(start.y, end.y) + height;
            float tUp = Mathf.Sqrt(2f * (apex - start.y) / -gravity);
            float tDown = Mathf.Sqrt(2f * (apex - end.y) / -gravity);
            _vy = -gravity * tUp;
            _totalTime = tUp + tDown;
            time = 0;
        }

        public Vector3 GetPosition(float t)
        {
            if (isClampStartEnd)
            {
                if (t <= 0) return _start;
                if (t >= _totalTime) return _end;
            }
            float k = _totalTime > 0 ? t / _totalTime : 1f;
            return new Vector3(_start.x + (_end.x - _start.x) * k,
                _start.y + _vy * t + 0.5f * _gravity * t * t,
                _start.z + (_end.z - _start.z) * k);
        }
    }
}
