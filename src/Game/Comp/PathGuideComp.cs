/*
 * Shows a trail of model markers along a navigation path from the owning scene object to a target.
 * Once the owner's main body exists, a NavMeshAgent with zero speed is added and used only to
 * compute path corners toward the target given to SetTarget. While a target is set, each update
 * re-plans the path and adds evenly spaced points between the corners. It then grows the marker
 * pool as needed and places the markers, hiding unused ones by moving them far off on x. Init sets
 * the spacing, height offset and model used for markers, and Stop hands all markers back to the
 * scene object manager.
 */
using System.Collections.Generic;
using SceneBase;
using SceneBase.Components;
using UnityBase.Event;
using UnityEngine;
using UnityEngine.AI;
using SceneBase.SceneObjects;

namespace Game.Comp
{
    public class PathGuideComp : FrameComponent
    {
        private SceneObject _so;
        private NavMeshAgent _agent;
        private Transform _target;

        private List<Vector3> _path = new List<Vector3>();
        private List<ModelObject> _showGos = new List<ModelObject>();

        /// <summary>
        /// Spacing between inserted markers on each corner-to-corner segment; Init replaces this
        /// default.
        /// </summary>
        private float _intervalDis = 1.3f;
        private string _url;
        private float _offsetY;

        public PathGuideComp()
        {
            compName = nameof(PathGuideComp);
            frameRate = 12;
        }

        public override void Added()
        {
            base.Added();
            // The main body may load later, so initialisation waits for the attach event before
            // reading the collider radius.
            _so = owner as SceneObject;
            if (_so.mainBody != null)
            {
                InitAfterLoaded();
            }
            else
            {
                _so.evtCtrl.On(EvtEnum.CS_MAINBODY_ATTACHED, OnMainBodyAttached);
            }
        }

        public override void Removed()
        {
            _so.evtCtrl.Off(EvtEnum.CS_MAINBODY_ATTACHED, OnMainBodyAttached);
            _so = null;
            _agent = null;
            _target = null;
            _path.Clear();
            Stop();
            base.Removed();
        }

        public override void GiveUp()
        {
            _path = null;
            _showGos = null;
            base.GiveUp();
        }

        private void OnMainBodyAttached(object value, object attachParam)
        {
            InitAfterLoaded();
        }

        private void InitAfterLoaded()
        {
            var col = _so.mainBody.GetComponent<CapsuleCollider>();
            _so.radius = col.radius;
            // This guard keeps a second attach from configuring the agent again.
            if (_agent == null)
            {
                _agent = _so.GetAddUComp<NavMeshAgent>();
                _agent.isStopped = false;
                _agent.radius = _so.radius;
                _agent.height = 1.0f;
                // Zero speed keeps the agent from moving the object, so it only supplies path
                // corners.
                _agent.speed = 0;
                _agent.avoidancePriority = 0;
                _agent.stoppingDistance = 0.01f;
            }
        }

        public void Init(float d, float offsetY, string url)
        {
            _intervalDis = d;
            _offsetY = offsetY;
            _url = url;
        }

        public void SetTarget(Transform t)
        {
            if (t == null) return;
            _target = t;
            // This needs the agent created in InitAfterLoaded, which exists only after the main
            // body is attached.
            _agent.SetDestination(_target.position);
        }

        public override void Update()
        {
            if (_target == null) return;
            // Markers are hidden by moving them far away rather than recycled, so leftovers from a
            // longer earlier path stay out of sight.
            foreach (var mo in _showGos)
            {
                mo.x = 10000;
            }

            // Within 0.1 units the target counts as reached, and the markers stay hidden because
            // they were just moved off.
            if (Vector3.Distance(_so.position, _target.position) <= 0.1f)
            {
                _target = null;
                return;
            }

            _agent.SetDestination(_target.position);

            _path.Clear();
            _path.AddRange(_agent.path.corners);
            if (_path.Count >= 2)
            {
                List<Vector3> list = new List<Vector3>();
                // Example: a segment 4.0 long with spacing 1.3 gives n = floor(3.07) = 3 points,
                // at 1.3, 2.6 and 3.9 from the earlier corner. These points are appended after all
                // corners, not interleaved with them.
                for (int i = _path.Count - 1; i >= 1; i--)
                {
                    var n = Mathf.FloorToInt(Vector3.Distance(_path[i], _path[i - 1]) / _intervalDis);
                    var dir = (_path[i] - _path[i - 1]).normalized;
                    for (int j = 0; j < n; j++)
                    {
                        list.Add(_path[i - 1] + (j + 1) * _intervalDis * dir);
                    }
                }

                _path.AddRange(list);
            }

            // One marker is needed per entry except index 0, the first corner, which is never
            // shown.
            if (_showGos.Count < _path.Count - 1)
            {
                for (int i = 0, len = _path.Count - 1 - _showGos.Count; i < len; i++)
                {
                    var mo = GetMo();
                    _showGos.Add(mo);
                }
            }

            // The path is walked backward, so marker j takes entry Count-1-j, and the height
            // offset is added after the position is set.
            for (int i = _path.Count - 1, j = 0; i >= 1; i--, j++)
            {
                var mo = _showGos[j];
                mo.position = _path[i];
                mo.y += _offsetY;
            }
        }

        private ModelObject GetMo()
        {
            var mo = GI.soMgr.GetFreeObj<ModelObject>();
            mo.needRecycleRes = true;
            mo.Init();
            mo.SetModelUrl(_url);
            mo.x = 10000;
            return mo;
        }

        /// <summary>
        /// Clears the target and returns every marker to the manager; Removed also calls this.
        /// </summary>
        public void Stop()
        {
            _target = null;
            foreach (var mo in _showGos)
            {
                GI.soMgr.RecycleObj(mo);
            }

            _showGos.Clear();
        }
    }
}
