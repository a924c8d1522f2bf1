/*
 * Moves the owning scene object through its CharacterController along a fixed normalized direction
 * each frame while running. MoveForward starts movement and Stop pauses it. ResetData zeroes
 * speed, the running flag and the direction.
 */
using UnityEngine;
using SceneBase.Components;
using SceneBase.SceneObjects;

namespace Game.Comp
{
	public class CharacterMoveForwardsComp : FrameComponent
	{
		public float speed
		{
			get;
			set;
		}
		
		public bool isRun
		{
			get;
			set;
		}

		public Vector3 forward
		{
			get;
			private set;
		}
		
		public CharacterMoveForwardsComp()
		{
			this.compName = "CharacterMoveForwardsComp";
			this.priority = 9998;
			this.frameRate = 1;
		}

		private SceneObject _so;
		private CharacterController _cc;

		public override void Added()
		{
			base.Added();
			_so = this.owner as SceneObject;
			// The controller is cached once, when the component is attached.
			_cc = _so.GetAddUComp<CharacterController>();
		}

		public override void Removed()
		{
			_so = null;
			_cc = null;
			base.Removed();
		}

		public override void ResetData()
		{
			speed = 0;
			isRun = false;
			forward = Vector3.zero;
			base.ResetData();
		}

		public override void Update()
		{
			// Example: with speed 5 and a frame time of 0.02 s, the controller moves 0.1 units
			// along forward.
			if(_cc != null && isRun  && speed > 0)
			{
				_cc.Move(forward * Time.deltaTime * speed);
			}
		}

		public void MoveForward(Vector3 forward)
		{
			this.isRun = true;
			// The direction is normalized so that speed alone sets the distance moved per second.
			this.forward = forward.normalized;
		}

		public void Stop()
		{
			this.isRun = false;
		}		
	}
}
