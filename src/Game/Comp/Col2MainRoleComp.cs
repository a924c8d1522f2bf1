/*
 * Places a trigger volume and calls a stored callback when the main role's render object enters
 * it. Init adds the collider and a gravity-free Rigidbody, and SetCallback may run before or after
 * it.
 */
using UnityEngine;
using SceneBase.SceneObjects;
using Delegate = System.Delegate;
using Action = System.Action;

namespace Game.Comp
{
	public class Col2MainRoleComp : MonoBehaviour
	{
		private Action _callback;
		public void Init(Vector3 pos, float width, float height = 0)
		{
			transform.position = pos;
			
			// With both sizes positive the box spans width by height on the ground plane and is 10
			// units tall. Otherwise, as with the default height of 0, width is used as a sphere
			// radius.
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

		public void SetCallback(Action callback)
		{
			this._callback = callback;
		}

		void OnTriggerEnter(Collider other)
		{
			if (GI.soMgr.mainRole != null && GI.soMgr.mainRole.renderObject == other.gameObject && _callback != null)
			{
				_callback();
			}
		}
	}
}
