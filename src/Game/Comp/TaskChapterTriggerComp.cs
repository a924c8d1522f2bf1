/*
 * Marks a trigger area that completes when the main role stays inside long enough. Entering starts
 * a timer and exiting clears it, each sending an event with the trigger id. After the interaction
 * time inside, Update sends the completion event once and destroys the object.
 */
using UnityEngine;

namespace Game.Comp
{
    /// <summary>
    /// 章节任务触发组件，挂在节点上对角色进入节点360度判断
    /// </summary>
    public class TaskChapterTriggerComp : MonoBehaviour
    {
        private int _triggerID;//当前章节任务触发id
        private float _interactiveTime;//交互时间
        private bool _isComplete;//交互是否已经结束

        private float _startTime;

        public void Init(int triggerID, float interactiveTime, Vector3 pos, float width, float height = 0)
        {
            _triggerID = triggerID;
            _interactiveTime = interactiveTime;
            this.transform.position = pos;
            // When both sizes are above zero, a box width by height on x and z is used, with a
            // fixed Y size of 10; otherwise a sphere with radius width is used.
            if (width > 0 && height > 0)
            {
                BoxCollider collider = this.gameObject.AddComponent<BoxCollider>();
                collider.center = Vector3.zero;
                collider.size = new Vector3(width, 10, height);
                collider.isTrigger = true;
            }
            else
            {
                SphereCollider collider = this.gameObject.AddComponent<SphereCollider>();
                collider.radius = width;
                collider.isTrigger = true;
            }
            // The Rigidbody gives Unity a body for trigger contacts on this side; gravity is off
            // so it does not fall.
            Rigidbody rig = this.gameObject.AddComponent<Rigidbody>();
            rig.useGravity = false;
        }
        private void Update()
        {
            // A zero _startTime means the main role is not inside, so leaving before the time is
            // up resets progress.
            if (_startTime > 0 && Time.time - _startTime >= _interactiveTime && !_isComplete)
            {
                _isComplete = true;
                //发送章节任务当前触发器完成事件
                GI.evtMgr.Event(PbProto.EvtEnum.CLIENT_COMPLETE_CHAPTER_TASK_TRIGGER, _triggerID);
                DestroyImmediate(this.gameObject);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only the collider on the main role's renderObject itself counts; colliders on any
            // other object, children included, are ignored.
            if (GI.soMgr.mainRole != null && GI.soMgr.mainRole.renderObject == other.gameObject)
            {
                _startTime = Time.time;
                GI.evtMgr.Event(PbProto.EvtEnum.CLIENT_ENTER_CHAPTER_TASK_TRIGGER, _triggerID);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (GI.soMgr.mainRole != null && GI.soMgr.mainRole.renderObject == other.gameObject)
            {
                _startTime = 0;
                GI.evtMgr.Event(PbProto.EvtEnum.CLIENT_EXIT_CHAPTER_TASK_TRIGGER, _triggerID);
            }
        }
    }
}
