/*
 * Records movement requests for a monster (speed, run flag, move type, target and destination) in
 * the same form as the NavMesh mover. None of its methods move the owner: Update only checks
 * isRun, and SetTarget and SetDest only store values and switch the move type.
 */
using SceneBase.Motion;
using SceneBase.Components;
using SceneBase.SceneObjects;
using UnityEngine;

namespace Game.Comp
{
	public class MonsterMoveComp2 : FrameComponent,IMoveComp
	{
		private SceneObject _so;
		
		public float speed { get; set; }
		public int moveType = MoveType.Idle;
		
		private Transform _target;
		public bool isRun { get; set; }
		
		private Vector3 _dest; 	
		
		public MonsterMoveComp2()
		{
			compName = "MonsterMoveComp2";
			priority = 9999;
			frameRate = 1;
		}

		public override void Added()
		{
			base.Added();
			
			_so = (SceneObject)this.owner;
		}

		public override void Removed()
		{
			_so = null;
			_target = null;
			base.Removed();
		}

		public override void ResetData()
		{
			this.isRun = true;
			this.moveType = MoveType.Idle;
			base.ResetData();
		}
		
		public override void Update()
		{
			if (!isRun)
			{
				return;
			}
		}
		
		public void SetTarget(Transform target)
		{
			this._target = target;
			// A null target leaves the move type unchanged.
			if (this._target != null)
			{
				moveType = MoveType.Target;
			}
		}
		
		public void SetDest(Vector3 pos)
		{
			this._dest = pos;
			moveType = MoveType.Dest;
		}

		public void Start()
		{
			this.isRun = true;
		}
		
		public void Stop()
		{
			this.isRun = false;
		}
	}
}
