/*
 * Turns the owning scene object toward a new forward direction at a constant angular speed, in
 * degrees per second. SetForward measures the angle and sets the duration. Update then slerps from
 * the start rotation to the end rotation until that time has passed.
 */
using UnityEngine;
using SceneBase.Components;
using SceneBase.SceneObjects;

namespace Game.Comp
{
	public class FixedSpeedRotateComp : FrameComponent
	{
		public bool isRun
		{
			get;
			private set;
		}

		public FixedSpeedRotateComp()
		{
			this.compName = "FixedSpeedRotateComp";
			this.priority = 9998;
			this.frameRate = 1;
		}

		SceneObject m_so;
		float m_passTime;
		float m_totalTime;
		public float speed = 1000;	//度/秒

		Quaternion m_fromR;
		Quaternion m_toR;

		public override void Added()
		{
			base.Added();
			m_so = this.m_Owner as SceneObject;
		}

		public override void Removed()
		{
			m_so = null;
			base.Removed();
		}

		public override void Update()
		{
			if (!isRun)
				return;
			m_passTime += Time.deltaTime;
			// The elapsed time is clamped so the last frame lands exactly on m_toR and stops the
			// rotation.
			if(m_passTime >= m_totalTime)
			{
				m_passTime = m_totalTime;
				isRun = false;
			}
			m_so.rotation = Quaternion.Slerp(m_fromR, m_toR, m_passTime / m_totalTime);
		}

		public void SetForward(Vector3 forward)
		{
			// Gets the target rotation by assigning forward temporarily and reading it back, then
			// restores the original rotation so the turn itself happens in Update.
			m_fromR = m_so.rotation;
			m_so.forward = forward;
			m_toR = Quaternion.Euler(m_so.eulerAngles);
			m_so.rotation = m_fromR;

			float angle = Quaternion.Angle(m_fromR, m_toR);
			// Turns under 1 degree are ignored and leave any rotation already in progress
			// unchanged.
			if(angle < 1)
				return;
			// Example: a 90 degree turn at 1000 degrees per second takes 0.09 s.
			m_totalTime = angle / speed;
			m_passTime = 0;
			isRun = true;
		}
	}
}
