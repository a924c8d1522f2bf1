/*
 * Places a trigger volume that reports when the main role enters it, leaves it, or stays inside
 * long enough. Entering starts a timer and raises the enter event, and leaving clears the timer
 * and raises the exit event. Once the main role has stayed inside for interactiveTime seconds,
 * Update raises the generation trigger event once and then destroys this object. Init must run
 * first to build the collider.
 */
using UnityEngine;

namespace Game.Comp
{
    public class GenMonsterTriggerComp : MonoBehaviour
    {
        private int _triggerID;
        private float _interactiveTime;
        private bool _isComplete = false;
        /// <summary>
        /// Zero means the main role is not inside, and any positive value is the time it entered.
        /// </summary>
        private float _startTime = 0;

        public void Init(int triggerID, float interactiveTime, Vector3 pos, float width, float height = 0)
        {
            this._triggerID = triggerID;
            _interactiveTime = interactiveTime;
            transform.position = pos;

            if (width > 0 && height > 0)
            {
                var box = gameObject.AddComponent<BoxCollider>();
                box.center = Vector3.zero;
                box.size = new Vector3(width, 10, height);
                box.isTrigger = true;
            }
            else
            {
                var col = gameObject.AddComponent<SphereCollider>();
                col.radius = width;
                col.isTrigger = true;
            }
            //因为我们动态添加的是箱型碰撞器， 产生碰撞需要添加rigibody
            var rg = gameObject.AddComponent<Rigidbody>();
            rg.useGravity = false;
        }

		private void Update()
		{
			// Example: with interactiveTime 3 and entry at 10.0 s, the event fires on the first
			// frame at or after 13.0 s. Leaving at 12.0 s resets the timer to 0, and nothing
			// fires.
			if (_startTime > 0 && Time.time - _startTime >= _interactiveTime && !this._isComplete)
			{
				_isComplete = true;
				GI.evtMgr.Event(EventEnum.SCENE_MONSTER_GEN_TRIGGER, this._triggerID);
				GameObject.DestroyImmediate(this.gameObject);
			}
		}
		
		void OnTriggerEnter(Collider other)
        {
            if (GI.soMgr.mainRole != null && GI.soMgr.mainRole.renderObject == other.gameObject)
            {
                _startTime = Time.time;
                GI.evtMgr.Event(EventEnum.SCENE_MONSTER_TRIGGER_ENTER, this._triggerID);
            }
		}

        void OnTriggerExit(Collider other)
        {
            if (GI.soMgr.mainRole != null && GI.soMgr.mainRole.renderObject == other.gameObject)
            {
                _startTime = 0;
                GI.evtMgr.Event(EventEnum.SCENE_MONSTER_TRIGGER_EXIT, this._triggerID);
            }
        }
    }
}
