using UnityEngine;

namespace SceneBase.Motion
{
    /// <summary>
    /// The common calls of the move components (MonsterMoveComp, MonsterMoveComp2).
    /// </summary>
    public interface IMoveComp
    {
        float speed { get; set; }
        bool isRun { get; set; }
        void SetTarget(Transform target);
        void SetDest(Vector3 pos);
        void Start();
        void Stop();
    }
}
