/*
 * Keeps the list of live scene objects and a quadtree over them for area and collision queries. It
 * hands out pooled scene objects and components through the global object pool and caches inactive
 * GameObjects per resource id. Objects enter through AddObjToList and leave through
 * RemoveObjFromList, which also returns them to the pool. Init registers a late-update handler
 * that rebuilds the tree from the list, and OnSceneLoaded replaces the tree with one sized to the
 * new scene's bounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityBase;
using UnityBase.ObjPool;

namespace SceneBase.SceneObjects
{
    /// <summary>
    /// SceneObject管理类
    /// </summary>
    public class SceneObjectMgr
    {
        /// <summary>
        /// Parent for cached GameObjects, created in the constructor and kept across scene loads.
        /// </summary>
        protected GameObject _goPoolGo;

        /// <summary>
        /// Incremented by every SceneObject constructor.
        /// </summary>
        public int maxID;
        protected List<SceneObject> _objs = new List<SceneObject>();
        /// <summary>
        /// Starts with a default AABB until OnSceneLoaded supplies the scene bounds.
        /// </summary>
        QuadTree<SceneObject> _qt = new QuadTree<SceneObject>(null, new AABB());
        /// <summary>
        /// Scratch lists shared by the rect and circle queries and cleared at the start of each.
        /// </summary>
        List<SceneObject> _tmpSoList = new List<SceneObject>();
        List<int> _ids = new List<int>();
        AABB _tmpAABB;

        public SceneObjectMgr() 
        {
            _goPoolGo = new GameObject();
            _goPoolGo.name = "GoPool";
            UnityEngine.Object.DontDestroyOnLoad(_goPoolGo);
        }

        public SceneObject mainRole { get; set; }

        /// <summary>
        /// Without this the tree holds only objects inserted by AddObjToList and never follows
        /// their movement.
        /// </summary>
        public void Init() { RegisterLateUpdate(1, OnLateUpdate); }

        #region Timer
        public virtual object RegisterUpdate(float frequence, UnityBase.Timer.OnTimerEvent method, int priority = 0, object args = null)
        {
            // The priority is offset by the timer manager's scene priority, so handlers added here
            // are ordered among scene handlers by the given value; the late variant uses the scene
            // late priority.
            return GI.timerMgr.DoFrameLoop(frequence, method, args, 0, true, false, GI.timerMgr.scenePriority + priority);
        }
        public virtual void UnRegisterUpdate(object key)
        {
            GI.timerMgr.ClearUpdateTimer(key);
        }
        public virtual void UnRegisterUpdate(UnityBase.Timer.OnTimerEvent method)
        {
            GI.timerMgr.ClearUpdateTimer(method);
        }


        public virtual object RegisterLateUpdate(float frequence, UnityBase.Timer.OnTimerEvent method, int priority = 0, object args = null)
        {
            return GI.timerMgr.DoLateFrameLoop(frequence, method, args, 0, true, false, GI.timerMgr.sceneLatePriority + priority);
        }
        public virtual void UnRegisterLateUpdate(object key)
        {
            GI.timerMgr.ClearLateTimer(key);
        }
        public virtual void UnRegisterLateUpdate(UnityBase.Timer.OnTimerEvent method)
        {
            GI.timerMgr.ClearLateTimer(method);
        }
        #endregion
        #region Pool
        public virtual T GetFreeObj<T>() where T : SceneObject, new()
        {
            return GI.objPool.GetObj<T>();
        }
        public virtual SceneObject GetFreeObj(Type type)
        {
            return GI.objPool.GetObj(type) as SceneObject;
        }
        /// <summary>
        /// Only returns the object to the pool; it stays in the list and tree unless
        /// RemoveObjFromList took it out first.
        /// </summary>
        public virtual void RecycleObj(SceneObject obj)
        {
            GI.objPool.RecycleObj(obj);
        }
        public virtual T GetFreeComp<T>() where T : SceneBase.Components.Component, new()
        {
            return GI.objPool.GetObj<T>();
        }
        public virtual SceneBase.Components.Component GetFreeComp(Type t)
        {
            return GI.objPool.GetObj(t) as SceneBase.Components.Component;
        }
        public virtual void RecycleComp(SceneBase.Components.Component comp)
        {
            GI.objPool.RecycleObj(comp);
        }
        #endregion
        #region 缓存池
        /// <summary>
        /// Returns the live list itself, not a copy; changing it directly bypasses the quadtree
        /// until the next rebuild.
        /// </summary>
        public virtual List<SceneObject> GetSceneObjs()
        {
            return _objs;
        }
        /// <summary>
        /// 对象数量
        /// </summary>
        public virtual int objCount
        {
            get { return _objs.Count; }
        }
        public virtual void AddObjToList(SceneObject obj)
        {
            if (obj == null)
            {
                return;
            }

            // Lookups go by id, so objects with an id of zero or less are logged and neither
            // listed nor inserted.
            if (obj.id <= 0)
            {
                GI.LogError("SoMgr.AddObjToList-error:id<=0");
                return;
            }

            _objs.Add(obj);
            // Inserted now so queries can find the object before the next late-update rebuild.
            _qt.Insert(obj);
        }
        /// <summary>
        /// 通过id删除对象
        /// </summary>
        public virtual void RemoveObjFromList(int id)
        {
            RemoveObjFromList(GetObj(id));
        }
        /// <summary>
        /// 通过指针删除对象
        /// </summary>
        public virtual void RemoveObjFromList(SceneObject obj)
        {
            // Removes the first match scanning from the end, drops it from the tree and recycles
            // it, so callers must not use obj afterwards. An object not in the list is left alone
            // and not recycled.
            if (obj == null)
            {
                return;
            }
            for (int i = _objs.Count - 1; i >= 0; --i)
            {
                if (_objs[i] == obj)
                {
                    _objs.RemoveAt(i);
                    _qt.Remove(obj);
                    RecycleObj(obj);
                    return;
                }
            }
        }
        /// <summary>
        /// id返回对象，如果没有返回null
        /// </summary>
        public virtual SceneObject GetObj(int id)
        {
            // Linear scan from the end, so with duplicate ids the most recently added object wins;
            // an unknown id gives null.
            for (int i = _objs.Count - 1; i >= 0; --i)
            {
                if (_objs[i].id == id)
                {
                    return _objs[i];
                }
            }
            return null;
        }
        /// <summary>
        /// renderObj返回对象，如果没有返回null
        /// </summary>
        public virtual SceneObject GetObjByRenderObj(GameObject renderObj)
        {
            // Compares by reference, scanning from the end; GetObjByMainBody works the same way.
            for (int i = _objs.Count - 1; i >= 0; --i)
            {
                if (_objs[i].renderObject == renderObj)
                {
                    return _objs[i];
                }
            }
            return null;
        }
        /// <summary>
        /// 模型body返回对象，如果没有返回null
        /// </summary>
        public virtual SceneObject GetObjByMainBody(GameObject mainBody)
        {
            for (int i = _objs.Count - 1; i >= 0; --i)
            {
                if (_objs[i].mainBody == mainBody)
                {
                    return _objs[i];
                }
            }
            return null;
        }

        #endregion
        #region 四叉树
        /// <summary>
        /// The tree is rebuilt from the list each time because objects move and the tree does not
        /// follow position changes. Init registers this handler for late update.
        /// </summary>
        private void OnLateUpdate(object args, float efTime)
        {
            _qt.Clear();
            for (int i = 0, j = _objs.Count; i < j; ++i)
            {
                _qt.Insert(_objs[i]);
            }
        }
        public void GetPossibleColSo(SceneObject so, List<SceneObject> list, Func<SceneObject, bool> filter = null)
        {
            // Appends to list without clearing it. It uses so's current aabb against the tree as
            // last built or inserted into, and passes filter through to Retrieve.
            _qt.Retrieve(list, so.aabb, filter);
        }
        public void OnSceneLoaded(float xMin, float xMax, float yMin, float yMax)
        {
            // Replaces the tree with an empty one over the new bounds; the next late update fills
            // it again from the list.
            _qt = new QuadTree<SceneObject>(null, new AABB(xMin, xMax, yMin, yMax));
        }
        public int[] GetObjsInRect(float xMin, float xMax, float yMin, float yMax)
        {
            // Returns a new array of ids. The y bounds match world z, because object aabbs are
            // built from x and z.
            _tmpSoList.Clear();
            _ids.Clear();
            _tmpAABB.Set(xMin, xMax, yMin, yMax);
            _qt.Retrieve(_tmpSoList, _tmpAABB);
            for (int i = 0; i < _tmpSoList.Count; i++)
            {
                _ids.Add(_tmpSoList[i].id);
            }
            return _ids.ToArray();
        }
        public int[] GetObjsInCircle(float x, float y, float r)
        {
            // Same as the rect query, but with a center and radius; y here is the world z
            // coordinate.
            _tmpSoList.Clear();
            _ids.Clear();
            _tmpAABB.Set(x, y, r);
            _qt.Retrieve(_tmpSoList, _tmpAABB);
            for (int i = 0; i < _tmpSoList.Count; i++)
            {
                _ids.Add(_tmpSoList[i].id);
            }
            return _ids.ToArray();
        }
        #endregion

        #region GoPool
        /// <summary>
        /// 获取Go缓存
        /// </summary>
        public virtual GameObject GetSceneGo(string resID)
        {
            // Returns null for an empty id or one never recycled.
            if (string.IsNullOrEmpty(resID))
            {
                return null;
            }
            ObjCon<GameObject> list = null;
            _goPool.TryGetValue(resID, out list);
            if (list == null)
            {
                return null;
            }
            GameObject go = null;
            // Entries that are null, including ones Unity has destroyed since they were cached,
            // are popped and skipped until a live one turns up or the container is empty. The
            // returned object is activated but stays parented under the pool holder.
            while (go == null && list.Count > 0)
            {
                go = list.GetObj();
            }
            if (go != null)
            {
                go.SetActive(true);
            }
            return go;
        }
        /// <summary>
        /// 回收Go缓存
        /// </summary>
        public virtual void RecycleSceneGo(string resID, GameObject go)
        {
            if (string.IsNullOrEmpty(resID) || go == null)
            {
                return;
            }
            // The object is moved under the pool holder and deactivated before it is stored.
            go.transform.parent = _goPoolGo.transform;
            go.SetActive(false);
            ObjCon<GameObject> list = null;
            _goPool.TryGetValue(resID, out list);
            if (list == null)
            {
                // The container for a new id comes from m_goListPool, so containers returned by
                // DestroyAllSceneGo are reused.
                list = m_goListPool.GetObj();
                _goPool.Add(resID, list);
            }
            list.RecycleObj(go);
        }
        /// <summary>
        /// 销毁所有go缓存
        /// </summary>
        public virtual void DestroyAllSceneGo()
        {
            // Destroys every cached object, empties each container and returns it to m_goListPool,
            // then clears the map, so later recycles start from fresh entries.
            foreach (KeyValuePair<string, ObjCon<GameObject>> pairs in _goPool)
            {
                foreach (GameObject go in pairs.Value)
                {
                    if (go != null)
                    {
                        UnityEngine.Object.Destroy(go);
                    }
                }
                pairs.Value.Clear();
                m_goListPool.RecycleObj(pairs.Value);
            }
            _goPool.Clear();
        }
        /// <summary>
        /// Cached objects per resource id, filled by RecycleSceneGo and drained by GetSceneGo.
        /// </summary>
        protected Dictionary<string, ObjCon<GameObject>> _goPool = new Dictionary<string, ObjCon<GameObject>>();
        protected ObjCon<ObjCon<GameObject>> m_goListPool = new ObjCon<ObjCon<GameObject>>();
        #endregion
    }
}
