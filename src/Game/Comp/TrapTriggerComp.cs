/*
 * Places a trigger volume for a scene object and passes entries and exits of other scene objects
 * to that object's event controller. Any collider whose game object resolves to a scene object
 * through GetObjByMainBody counts, not only the main role. The event carries that object's id,
 * sent with SO_CS_GRID1001 on entry and SO_CS_GRID1002 on exit. Init must run first to set the
 * owner and build the collider.
 */
using UnityEngine;
using SceneBase.SceneObjects;

namespace Game.Comp
{
    public class TrapTriggerComp : MonoBehaviour
    {
        private SceneObject _so;

        public void Init(SceneObject so, Vector3 pos, float width, float height = 0)
        {
            this._so = so;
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

        void OnTriggerEnter(Collider other)
        {
            var obj = GI.soMgr.GetObjByMainBody(other.gameObject);
            if (obj != null)
            {
                this._so.evtCtrl.Event(EventEnum.SO_CS_GRID1001, obj.id);
            }
        }

        void OnTriggerExit(Collider other)
        {
            var obj = GI.soMgr.GetObjByMainBody(other.gameObject);
            if (obj != null)
            {
                this._so.evtCtrl.Event(EventEnum.SO_CS_GRID1002, obj.id);
            }
        }
    }
}
