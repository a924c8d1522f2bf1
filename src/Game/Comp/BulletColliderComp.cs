/*
 * Gives a bullet object a trigger collider and a gravity-free Rigidbody, then routes trigger or
 * collision contacts to one of two callbacks by layer. Contacts on layer 9 report the id of the
 * scene object found for that body, and contacts on layer 8 report a ground hit. Init must run
 * once before contacts can occur. SetCallback arms the component and Stop disarms it. Nothing
 * limits how many times a callback fires.
 */
using SceneBase.SceneObjects;
using UnityEngine;

namespace Game.Comp
{
	/// <summary>
	/// 子弹的碰撞组件
	/// </summary>
	public class BulletColliderComp : MonoBehaviour
	{
		System.Action _hitGroundCallback;
		System.Action<int> _hitCreatureCallback;
		bool _isRun;

		static int GROUND_LAYER = 8;
		static int CREATURE_LAYER = 9;

		/// <summary>
		/// Shared scratch vector. Vector3 is a struct, so assigning it to a collider property
		/// copies its value.
		/// </summary>
		static Vector3 tmpV3;

		public void Init(float r, float x, float y, float z, float sizeY = 0, float sizeZ = 0)
		{
			// When sizeY and sizeZ are both 0, r is a sphere radius. Otherwise r becomes the box's
			// x size, so (r, sizeY, sizeZ) is the full box size.
			if (sizeY == 0 && sizeZ == 0)
			{
				SphereCollider sc = gameObject.AddComponent<SphereCollider>();
				sc.radius = r;
				tmpV3.Set(x, y, z);
				sc.center = tmpV3;
				sc.isTrigger = true;
			}
			else
			{
				BoxCollider bc = gameObject.AddComponent<BoxCollider>();
				tmpV3.Set(r, sizeY, sizeZ);
				bc.size = tmpV3;
				tmpV3.Set(x, y, z);
				bc.center = tmpV3;
				bc.isTrigger = true;
			}
			// Unity reports trigger and collision events only when one of the two bodies has a
			// Rigidbody; gravity is turned off so the bullet does not fall.
			Rigidbody rb = gameObject.AddComponent<Rigidbody>();
			rb.useGravity = false;
		}

		public void SetCallback(System.Action<int> hitCreatureCallback, System.Action hitGroundCallback)
		{
			_hitCreatureCallback = hitCreatureCallback;
			_hitGroundCallback = hitGroundCallback;
			_isRun = true;
		}

		void OnTriggerEnter(Collider other)
		{
			OnCol2Other(other.gameObject);
		}
		void OnCollisionEnter(Collision collision)
		{
			OnCol2Other(collision.gameObject);
		}

		void OnCol2Other(GameObject go)
		{
			if (!_isRun)
				return;
			if (go.layer == CREATURE_LAYER)
			{
				SceneObject so = GI.soMgr.GetObjByMainBody(go);
				// A creature-layer object with no matching scene object produces no callback.
				if(so != null)
				{
					if (null != _hitCreatureCallback)
					{
						_hitCreatureCallback(so.id);
					}
				}
			}
			else if (go.layer == GROUND_LAYER)
			{
				if (null != _hitGroundCallback)
				{
					_hitGroundCallback();
				}
			}
		}


		public void Stop()
		{
			_hitCreatureCallback = null;
			_hitGroundCallback = null;
			_isRun = false;
		}
	}
}
