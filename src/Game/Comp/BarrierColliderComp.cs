/*
 * Turns an obstacle's BoxCollider into a trigger and, once armed with SetCallback, reports where
 * the main role's render object touches it. Stop disarms it and drops the callback.
 */
using SceneBase.SceneObjects;
using UnityEngine;

namespace Game.Comp
{
	/// <summary>
	/// 固定障碍物的碰撞组件
	/// </summary>
	public class BarrierColliderComp : MonoBehaviour
	{
		System.Action<Vector3> _hitCreatureCallback;
		bool _isRun;
		public void Init()
		{
			BoxCollider bc = GetComponent<BoxCollider>();
			// Without a BoxCollider the object is left as it is and only an error is logged.
			if (null == bc)
			{
				Debug.LogError(string.Format("{0}:该障碍物体没有设置BoxCollider组件!!!", gameObject.name));
				return;
			}
			bc.isTrigger = true;
		}

		public void SetCallback(System.Action<Vector3> hitCreatureCallback)
		{
			_hitCreatureCallback = hitCreatureCallback;
			_isRun = true;
		}

		void OnTriggerEnter(Collider other)
		{
			OnCol2Other(other);
		}

		void OnCol2Other(Collider coll)
		{
			// Contacts are ignored until SetCallback arms the component, and again after Stop.
			if (!_isRun)
				return;
			//0.玩家
			if (GI.soMgr.mainRole != null && GI.soMgr.mainRole.renderObject == coll.gameObject)
			{
				// Reports the point on the player's collider nearest this barrier's origin.
				var hitPoint = coll.ClosestPoint(transform.position);
				if (null != _hitCreatureCallback)
				{
					_hitCreatureCallback(hitPoint);
				}
			}
		}


		public void Stop()
		{
			_hitCreatureCallback = null;
			_isRun = false;

		}
	}
}
