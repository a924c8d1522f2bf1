/*
 * Drives a monster through a NavMeshAgent that Added puts on its owner. Speed and avoidance
 * priority are stored, and copied to the agent when it exists, so they can be set before or after
 * it is added. A fixed destination goes to the agent only when it is set, when the mover resumes,
 * or when the agent is added, while a target transform is re-pathed on every Update. isRun pauses
 * and resumes the agent through isStopped.
 */
using SceneBase.Motion;
using SceneBase.Components;
using SceneBase.SceneObjects;
using UnityEngine;
using UnityEngine.AI;

namespace Game.Comp
{
	public class MonsterMoveComp : FrameComponent,IMoveComp
	{
		private SceneObject _so;
		
		private NavMeshAgent _agent;

		private float _speed;
		public float speed
		{
			get => _speed;
			set
			{
				_speed = value;
				if (_agent != null)
				{
					_agent.speed = _speed;
				}
			}
		}

		private int _avoidancePriority;

		public int avoidancePriority
		{
			get => _avoidancePriority;
			set
			{
				_avoidancePriority = value;
				if (_agent != null)
				{
					_agent.avoidancePriority = _avoidancePriority;
				}
			}
		}

		public float distance2Target { get; set; } = 1.5f;  //怪离目标点距离
		
		public bool _isRun = true;

		public bool isRun
		{
			get => _isRun;
			set
			{
				// Setting the same value returns early, so a repeated Start neither re-sends the
				// destination nor re-paths.
				if (_isRun == value)
				{
					return;
				}

				_isRun = value;
				if (_agent)
				{
					_agent.isStopped = !value;
					if (value)
					{
						DoMove();
						// A destination stored while stopped is handed to the agent on start.
						if (moveType == MoveType.Dest) _agent.SetDestination(_dest);
					}
				}
			}
		}

		public int moveType = MoveType.Idle;

		public MonsterMoveComp()
		{
			compName = "MonsterMoveComp";
			priority = 9999;
			frameRate = 2;
		}

		public override void Added()
		{
			base.Added();
			
			_so = (SceneObject)this.owner;
			_agent = _so.AddUComp<NavMeshAgent>();
			_agent.radius = _so.realRadius;
			_agent.height = _so.height;
			_agent.speed = speed;
			_agent.acceleration = 1000;
			_agent.avoidancePriority = avoidancePriority;
			// IsArrive compares the remaining distance against this stopping distance.
			_agent.stoppingDistance = 0.1f;
			this.DoMove();
			// A destination stored before the agent existed is handed to it now.
			if (isRun && moveType == MoveType.Dest) _agent.SetDestination(_dest);
		}

		public override void Removed()
		{
			_so = null;
			_agent = null;
			_target = null;
			base.Removed();
		}

		public override void ResetData()
		{
			// The field is set directly instead of through isRun, so the agent's isStopped is left
			// as it was.
			_isRun = true;
			this.moveType = MoveType.Idle;
			base.ResetData();
		}

		public void Init(int priority)
		{
			avoidancePriority = priority;
		}
		
		public override void Update()
		{
			if (!isRun || _agent == null)
			{
				return;
			}

			this.DoMove();
		}
		
		private void DoMove()
		{
			// Only target mode is re-pathed each update, because a fixed destination is set once
			// in SetDest, or on start or add when it was stored before.
			if (moveType == MoveType.Target && _target)
			{
				_agent.SetDestination(_target.position);
			}
		}

		public bool IsArrive()
		{
			// While a path is still being computed, the remaining distance cannot be relied on, so
			// a pending path counts as not arrived. With no agent this returns false.
			return _agent != null && !_agent.pathPending && _agent.remainingDistance < _agent.stoppingDistance;
		}
		
		private Transform _target;

		public void SetTarget(Transform target)
		{
			this._target = target;
			// A null target clears the transform but keeps the previous move type, so DoMove then
			// does nothing in target mode.
			if (this._target != null)
			{
				moveType = MoveType.Target;
			}
		}
		
		private Vector3 _dest;
		public void SetDest(Vector3 pos)
		{
			this._dest = pos;
			moveType = MoveType.Dest;
			// When stopped, or before Added, the point is only stored and is sent later by isRun
			// or Added.
			if (isRun && _agent != null)
			{
				this._agent.SetDestination(_dest);
			}
		}

		public void Start()
		{
			this.isRun = true;
		}

		public void Stop()
		{
			this.isRun = false;
		}

		public void SetNavMeshAgentQuality(ObstacleAvoidanceType obstacleAvoidanceType)
		{
			if (_agent != null)
			{
				_agent.obstacleAvoidanceType = obstacleAvoidanceType;
			}
		}
	}
}
