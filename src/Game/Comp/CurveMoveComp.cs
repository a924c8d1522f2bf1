/*
 * Moves the owning scene object toward a target transform. Each frame it turns to face the target,
 * adds a fixed yaw offset, and steps forward, so the path curves instead of running straight.
 * MoveTo arms a move and Update drives it. Reaching within 0.5 units ends the move and calls the
 * callback with the owner's id and true. With a null target the object keeps translating along its
 * own forward axis indefinitely.
 */
using UnityEngine;
using SceneBase.Components;
using SceneBase.SceneObjects;
namespace Game.Comp
{
	public class CurveMoveComp : FrameComponent
	{
		protected bool m_isRun;
		public float m_speed = 30;
		public float m_rotationAngle = 30;

		protected MoveEndCallBack m_EndCallBack;

		Transform m_target;
		public CurveMoveComp()
		{
			this.compName = "CurveMoveComp";
			this.priority = 9998;
			this.frameRate = 1;
		}

		public override void ResetData()
		{
			ClearMoveData();
			base.ResetData();
		}

		public virtual void MoveTo(Transform targetTf, float speed, float angle, MoveEndCallBack callBack = null)
		{
			ClearMoveData();
			m_target = targetTf;
			m_speed = speed;
			m_rotationAngle = angle;
			m_EndCallBack = callBack;
			m_isRun = true;
		}

		/// <summary>
		/// This overload keeps whatever speed and angle the component already holds, which starts
		/// at 30 and 30.
		/// </summary>
		public virtual void MoveTo(Transform targetTf, MoveEndCallBack callBack = null)
		{
			ClearMoveData();
			m_target = targetTf;
			m_EndCallBack = callBack;
			m_isRun = true;
		}

		public override void Update()
		{
			if (!m_isRun)
				return;
			if (m_target == null)
			{
				(this.owner as SceneObject).transform.Translate(Vector3.forward * m_speed * Time.deltaTime);
				return;
			}
			Track();
		}

		void Track()
		{
			SceneObject so = this.owner as SceneObject;
			var v = (m_target.position - so.position);
			//后面3个值 是分别绕X Y Z轴 转的角度 
			var angle = Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;
			so.eulerAngles = new Vector3(0, angle, 0);
			// With the offset, the heading is m_rotationAngle degrees off the direct line. With
			// 30, for example, the object approaches along a curve instead of straight.
			so.rotation = so.rotation * Quaternion.Euler(0, m_rotationAngle, 0);
			so.transform.Translate(Vector3.forward * m_speed * Time.deltaTime);
			if (Vector3.Distance(so.position, m_target.position) <= 0.5f)
			{
				MoveSuccess();
			}
		}

		protected virtual void MoveSuccess()
		{

			// The move is cleared before the callback runs, so a MoveTo issued inside the callback
			// stays active.
			ClearMoveData();
			if (m_EndCallBack != null)
			{
				m_EndCallBack((this.owner as SceneObject).id, true);
			}
		}

		protected virtual void ClearMoveData()
		{
			m_isRun = false;
		}
	}
}
