/*
 * Wraps one pooled scene entity around a Unity render node it creates itself, and a separately
 * attached model (the main body) that hangs under that node. Position, rotation, scale, layer,
 * tag, visibility and Unity component access all go through the node. The pool lifecycle drives
 * everything: OnRecycleUse creates the node and fetches an event controller, and ResetData or
 * GiveUp tear them down. So nearly every member that touches transform or the node works only
 * between those calls. Configured size, center and radius are scaled lazily through dirty flags,
 * and the aabb built from them feeds the manager's quadtree.
 */
using System;
using UnityEngine;
using UnityBase;
using UnityBase.Event;

namespace SceneBase.SceneObjects
{
    /// <summary>
    /// 不想用Unity官方的Component和GameObject。
    /// 首先，整个游戏的结构树是以GameObject构成的，有的GameObject挂Component有的不挂Component可能导致结构混乱。
    /// 其次，脚本都快速引用或保存GameObject到私有变量了，这样Component还是有用的吗？接着遍历Component的时候，会把
    /// 本应用快速引用的GameObject遍历到，这样就导致难以确定在多个挂同个Component的GameObject里哪个是应该遍历的正常的GameObject。
    /// 最后，SO上挂了各种脚本，脚本可以修改SO，那下次获取Component的时候，就去遍历了吗？那为什么刚开始脚本不修改SO，以便Component类去
    /// 获得。
    /// 综上是脚本作祟，脚本可以修改参数、属性和游戏逻辑，那么整个游戏逻辑又不能通过SO获得结果，我认为Component无法通过SO获得完整逻辑。就
    /// 像Uniyt编辑器里摆放的SO，就无法知道其中的逻辑会实现什么效果。
    /// 注意！需要子类重写的方法尽量使用override，便于继承体系一眼看清楚改方法是否被重写
    /// </summary>
    public class SceneObject : ComponentObject, IAABB
    {
        /// <summary>
        /// Set to "SceneObject" by the constructor; the protected setter lets subclasses store
        /// their own value.
        /// </summary>
        public string ClassType { get; protected set; }
        //场景对象类型(为了性能使用int存储,参考 SOType)
        public int soType { get; set; }

        /// <summary>
        /// Taken from the shared event manager on first reuse and kept across reuses; it is null
        /// while the object is idle, after ResetData and after GiveUp.
        /// </summary>
        private UnityBase.Event.EvtCtrl m_evtCtrl;
        public UnityBase.Event.EvtCtrl evtCtrl { get { return m_evtCtrl; } }
        /// <summary>
        /// 冗余通过模型世界朝向计算而来的朝向缓存
        /// </summary>
        protected float m_vWorldForwardY;

        /// <summary>
        /// 对象自身对于服务器看到的的ID信息，和soMgr封装的唯一id_soList是有区别的
        /// #这是真正的soID
        /// </summary>
        public int id { get; set; }

        protected bool m_posIsChange;
        /// <summary>
        /// Mirrors the render node's active state; the visible setter calls SetActive only when
        /// this differs, so it must stay in step with the node, which CreateRenderObj and ResetData
        /// see to.
        /// </summary>
        protected bool m_bVisible = true;
        /// <summary>
        /// Cached transform of the render node; null whenever the node is absent, so every
        /// transform-based member below throws until OnRecycleUse has run.
        /// </summary>
        private Transform _transform;
        /// <summary>
        /// Local offset and angles of the main body relative to the render node; kept here so they
        /// outlive a body swap and are reapplied by SetAttachGameObject.
        /// </summary>
        protected Vector3 m_MainBodyOffectPos = Vector3.zero;
        protected Vector3 m_MainBodyEulerAngles = Vector3.zero;
        protected GameObject m_RenderObject;
        /// <summary>
        /// Last layer assigned, stored so a main body attached later can be brought onto it.
        /// </summary>
        protected int m_Layer;
        private string _tag;

        //大小概念：constSize和规范Size（记录着size和center）
        private bool _sizeDirty = true;
        /// <summary>
        /// Configured size before scaling and its scaled result; m_realSize is valid only while
        /// _sizeDirty is false, or for an axis just written by a per-axis scale setter.
        /// </summary>
        protected Vector3 m_cfgSize = Vector3.one;
        protected Vector3 m_realSize = Vector3.one;
        //大小概念：半径
        private float m_radius;
        /// <summary>
        /// m_radius times the x scale, recomputed together with m_realSize.
        /// </summary>
        private float m_realRadius;
        //中心点（大小可变）
        private bool _centerDirty = true;
        /// <summary>
        /// Configured center offset and its scaled result, guarded by _centerDirty.
        /// </summary>
        protected Vector3 m_cfgCenter = Vector3.zero;
        protected Vector3 m_realCenter = Vector3.zero;
        /// <summary>
        /// 主体对象，挂在渲染父对象的下
        /// </summary>
        protected GameObject m_MainBody;
        /// <summary>
        /// When true, TryRemoveMainBody hands the body to TryRecycleMainBody instead of destroying
        /// it.
        /// </summary>
        public bool needRecycleRes = false;
        /// <summary>
        /// Reused for every aabb read and rewritten from the current position each time.
        /// </summary>
        private AABB _aabb;

        /// <summary>
        /// Counts constructions in the manager's maxID; pooled reuse goes through OnRecycleUse and
        /// does not increment it.
        /// </summary>
        public SceneObject()
        {
            ++GI.soMgr.maxID;
            ClassType = "SceneObject";
        }
        /// <summary>
        /// Runs base first, then builds the render node and gets an event controller;
        /// SetAttachGameObject needs both, since it parents to transform and raises an event
        /// through evtCtrl. A controller already held is kept rather than replaced.
        /// </summary>
        public override void OnRecycleUse()
        {
            base.OnRecycleUse();

            CreateRenderObj();
            if (m_evtCtrl == null)
            {
                m_evtCtrl = UB.evtMgr.GetFreeEvtCtrl();
            }
        }
        /// <summary>
        /// Order matters here: components are removed while the node still exists, and every
        /// transform write (angles, scale, parent) comes before DestroyRenderObj nulls _transform.
        /// The body is removed before the node is destroyed, because destroying a GameObject also
        /// destroys its children, so a recycling override of TryRecycleMainBody has to get the body
        /// first.
        /// </summary>
        public override void ResetData()
        {
            RemoveAllComponents();
            m_vWorldForwardY = 0;
            eulerAnglesY = 0;

            m_posIsChange = false;

            DiposeEvt();
            id = 0;
            tag = null;

            // Scale is reset on the transform directly rather than through the scale setter, so
            // the dirty flags are set by hand further down.
            transform.localScale = Vector3.one;
            transform.parent = null;
            // m_bVisible is forced false first so the visible setter sees no change and skips
            // SetActive; the render node is therefore left active until it is destroyed below, and
            // CreateRenderObj marks the next node visible.
            m_bVisible = false;
            visible = false;

            TryRemoveMainBody();
            DestroyRenderObj();

            m_MainBodyOffectPos = Vector3.zero;
            m_MainBodyEulerAngles = Vector3.zero;

            _sizeDirty = true;
            _centerDirty = true;

            base.ResetData();
        }
        /// <summary>
        /// Unlike ResetData, this leaves transform values and size data alone and does not call
        /// TryRemoveMainBody. A body still parented under the node is destroyed along with it, and
        /// m_MainBody is not cleared here.
        /// </summary>
        public override void GiveUp()
        {
            RemoveAllComponents();
            DestroyRenderObj();
            DiposeEvt();

            base.GiveUp();
        }



        #region Event//////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Returns early when there is no controller, so repeated calls after ResetData or GiveUp
        /// do nothing.
        /// </summary>
        public virtual void DiposeEvt()
        {
            if (m_evtCtrl == null)
            {
                return;
            }
            m_evtCtrl.Dispose();
            m_evtCtrl = null;
        }
        #endregion
        #region 渲染对象///////////////////////////////////////////////////////////////////////
        public virtual GameObject renderObject { get { return m_RenderObject; } }
        /// <summary>
        /// 控制渲染显隐
        /// </summary>
        public virtual bool visible
        {
            get { return m_bVisible; }
            // Needs the render node, since a change with m_RenderObject null throws; toggle only
            // between OnRecycleUse and DestroyRenderObj. Hiding deactivates the whole node, main
            // body included.
            set
            {
                if (m_bVisible == value) return;
                m_bVisible = value;
                m_RenderObject.SetActive(m_bVisible);
            }
        }
        /// <summary>
        /// 控制渲染层。UNITY自带的layer是int类型，为了便于直接赋值，没有使用LayerMask
        /// </summary>
        public virtual int layer
        {
            get { return m_Layer; }
            set
            {
                // Applied at once to the node's whole tree and remembered, so a body attached
                // later gets the same layer through SetAttachGameObject.
                m_Layer = value;
                UpdateLayer();
            }
        }
        protected virtual void UpdateLayer()
        {
            UpdateLayerRecursively(m_RenderObject, m_Layer);
        }
        /// <summary>
        /// Sets layer for transform tree recursively.
        /// </summary>
        /// <param name="target">Target.</param>
        /// <param name="iLayer">I layer.</param>
        protected virtual void UpdateLayerRecursively(GameObject target, int iLayer)
        {
            // Depth-first over the whole subtree; a null target (no render node yet) ends the
            // walk, so the layer is only stored.
            if (target == null)
            {
                return;
            }
            target.layer = iLayer;
            int numChildren = target.transform.childCount;
            for (int i = 0; i < numChildren; ++i)
            {
                UpdateLayerRecursively(target.transform.GetChild(i).gameObject, iLayer);
            }
        }

        /// <summary>
        /// Does nothing when a node already exists, so repeated OnRecycleUse calls keep the current
        /// node and its children.
        /// </summary>
        protected virtual void CreateRenderObj()
        {
            if (m_RenderObject != null)
            {
                return;
            }
            m_RenderObject = new GameObject();
            // A new node is active, so the flag says visible too.
            m_bVisible = true;
            _transform = m_RenderObject.transform;
            // Marked to survive scene loads, so its lifetime ends only through DestroyRenderObj.
            UnityEngine.Object.DontDestroyOnLoad(m_RenderObject);
        }

        protected virtual void DestroyRenderObj()
        {
            // Detaching first takes the node out of its parent's hierarchy at once, since
            // Object.Destroy takes effect only after the current frame's update. The fields are
            // nulled even when there was no node, so a second call changes nothing.
            if (m_RenderObject != null)
            {
                transform.parent = null;
                UnityEngine.Object.Destroy(m_RenderObject);
            }
            m_RenderObject = null;
            _transform = null;
        }

        public Transform transform { get { return _transform; } }
        public string tag
        {
            get { return _tag; }
            set
            {
                // _tag keeps the raw value, while null or empty is written to the node as
                // "Untagged"; reading tag back gives what was set. With no node only the stored
                // value changes.
                _tag = value;
                if (m_RenderObject != null)
                {
                    m_RenderObject.tag = string.IsNullOrEmpty(_tag) ? "Untagged" : _tag;
                }
            }
        }
        /// <summary>
        /// 获取Unity的组件
        /// </summary>
        public T GetUComp<T>() where T : UnityEngine.Component
        {
            // Returns null with no render node; lookup and add work on the render node only, not
            // on components inside the main body.
            if (m_RenderObject == null)
            {
                return null;
            }
            return m_RenderObject.GetComponent<T>();
        }
        /// <summary>
        /// 添加Unity组件
        /// </summary>
        public T AddUComp<T>() where T : UnityEngine.Component
        {
            if (m_RenderObject == null)
            {
                return null;
            }
            return m_RenderObject.AddComponent<T>();
        }
        /// <summary>
        /// 获取Unity组件，没有则添加
        /// </summary>
        public T GetAddUComp<T>() where T : UnityEngine.Component
        {
            // Adds only when the lookup finds nothing, so a type already on the node is never
            // added a second time through this method.
            T comp = GetUComp<T>();
            if (comp != null)
            {
                return comp;
            }
            return AddUComp<T>();
        }
        /// <summary>
        /// 删除Unity组件
        /// </summary>
        public void RemoveUComp<T>() where T : UnityEngine.Component
        {
            T comp = GetUComp<T>();
            if (comp != null)
            {
                // Object.Destroy is deferred until after the current update, so a lookup in the
                // same frame can still find the component.
                UnityEngine.Object.Destroy(comp);
            }
        }
        /// <summary>
        /// 获取Unity组件，没有则添加
        /// </summary>
        public UnityEngine.Component GetAddUComp(Type t)
        {
            UnityEngine.Component comp = GetUComp(t);
            if (comp != null)
            {
                return comp;
            }
            return AddUComp(t);
        }
        /// <summary>
        /// 添加Unity组件
        /// </summary>
        public UnityEngine.Component AddUComp(Type t)
        {
            if (m_RenderObject == null)
            {
                return null;
            }
            return m_RenderObject.AddComponent(t);
        }
        /// <summary>
        /// 获取Unity组件
        /// </summary>
        public UnityEngine.Component GetUComp(Type t)
        {
            if (m_RenderObject == null)
            {
                return null;
            }
            UnityEngine.Component comp = m_RenderObject.GetComponent(t);
            // Besides a real null, a component whose ToString gives "null" is treated as absent
            // and never returned to callers.
            if (comp == null || comp.ToString() == "null")
            {
                return null;
            }
            return comp;
        }
        /// <summary>
        /// 删除Unity组件
        /// </summary>
        public void RemoveUComp(Type t)
        {
            UnityEngine.Component comp = GetUComp(t);
            if (comp == null)
            {
                return;
            }
            UnityEngine.Object.Destroy(comp);
        }

        /// <summary>
        /// 寻找子对象
        /// </summary>
        public Transform FindChildTransform(string childName)
        {
            // Searches from the render node and throws when the node is absent, because transform
            // is then null.
            return FindChildTransform(transform, childName);
        }
        protected Transform FindChildTransform(Transform transform, string childName)
        {
            // Find first checks direct children (or a slash path); only then is each child
            // searched recursively in index order. So any match under child 0, however deep, is
            // returned before a grandchild under child 1.
            Transform child = transform.Find(childName);
            if (child != null)
            {
                return child;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                child = FindChildTransform(transform.GetChild(i), childName);
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }
        /// <summary>
        /// offset is a point in the found node's local space, returned in world space. With no
        /// match the root's matrix is used instead and the height is replaced by renderY, which is
        /// the body's world height when a body exists.
        /// </summary>
        public Vector3 GetPositionForGameObject(string nodeName, Vector3 offset)
        {
            Transform child = FindChildTransform(nodeName);
            if (child)
            {
                return child.localToWorldMatrix.MultiplyPoint(offset);
            }
            Vector3 v = transform.localToWorldMatrix.MultiplyPoint(offset);
            //策划要求这个默认节点的与root对象一样的高度
            v.y = renderY;
            return v;
        }
        #endregion
        #region MainBody///////////////////////////////////////////////////////////////////////
        /// <summary>
        /// 唯指模型或角色实体
        /// </summary>
        public GameObject mainBody { get { return m_MainBody; } }
        /// <summary>
        /// go must not be null and evtCtrl must exist, so call after OnRecycleUse. Any previous
        /// body is removed first; the new one is parented to the node with the stored offset and
        /// angles and unit local scale, then activated.
        /// </summary>
        protected virtual void SetAttachGameObject(GameObject go)
        {
            TryRemoveMainBody();

            m_MainBody = go;
            m_MainBody.transform.parent = transform;
            m_MainBody.transform.localPosition = m_MainBodyOffectPos;
            m_MainBody.transform.localEulerAngles = m_MainBodyEulerAngles;
            m_MainBody.transform.localScale = Vector3.one;
            m_MainBody.SetActive(true);

            //恢复缩放、旋转、层数
            position = position;
            eulerAngles = eulerAngles;
            scale = scale;
            layer = m_Layer;

            // Raised last, so listeners see the body already placed, scaled and on the right
            // layer.
            evtCtrl.Event(1001, this);
        }
        protected virtual void TryRemoveMainBody()
        {
            // With needRecycleRes the body is left to TryRecycleMainBody, which does nothing in
            // this class, so a subclass has to take the body. In both branches the reference is
            // dropped afterwards.
            if (needRecycleRes)
            {
                TryRecycleMainBody();
            }
            else if (m_MainBody != null)
            {
                UnityEngine.Object.Destroy(m_MainBody);
            }
            m_MainBody = null;
        }
        /// <summary>
        /// 回收资源
        /// </summary>
        protected virtual void TryRecycleMainBody() { }
        /// <summary>
        /// Stored even with no body attached, so it applies to the next body SetAttachGameObject
        /// attaches; SetMainBodyEulerAngles works the same way.
        /// </summary>
        public void SetMainBodyOffectPos(Vector3 pos)
        {
            m_MainBodyOffectPos = pos;
            if (m_MainBody != null)
            {
                m_MainBody.transform.localPosition = m_MainBodyOffectPos;
            }
        }

        public void SetMainBodyEulerAngles(Vector3 eulerAngles)
        {
            m_MainBodyEulerAngles = eulerAngles;
            if (m_MainBody != null)
            {
                m_MainBody.transform.localEulerAngles = m_MainBodyEulerAngles;
            }
        }
        public void TryShowMainbody()
        {
            if (m_MainBody != null)
            {
                m_MainBody.SetActive(true);
            }
        }
        public void TryHideMainbody()
        {
            if (m_MainBody != null)
            {
                m_MainBody.SetActive(false);
            }
        }
        /// <summary>
        /// Toggles from activeInHierarchy, not activeSelf: while the render node is hidden the body
        /// reads as inactive, so this always activates it.
        /// </summary>
        public void TryTriggerMainbody()
        {
            if (m_MainBody != null)
            {
                m_MainBody.SetActive(!m_MainBody.activeInHierarchy);
            }
        }
        #endregion
        #region Transform///////////////////////////////////////////////////////////////////////
        public Vector3 scale
        {
            // Local scale only; parent scales never enter realSize, realCenter or realRadius.
            get { return transform.localScale; }
            set
            {
                transform.localScale = value;
                _sizeDirty = true;
                _centerDirty = true;
            }
        }

        public float scaleX
        {
            get { return transform.localScale.x; }
            set
            {
                // UB.ubUtil.tv3 is a shared scratch vector filled and then assigned; Vector3 is a
                // struct, so the assignment copies it and the scratch can be reused at once.
                UB.ubUtil.tv3.Set(value, transform.localScale.y, transform.localScale.z);
                transform.localScale = UB.ubUtil.tv3;
                // Instead of marking dirty, this updates only this axis of realSize and realCenter
                // in place; e.g. cfgSize.x 2 and value 3 give realSize.x 6. realRadius is not
                // recomputed here.
                m_realSize.x = m_cfgSize.x * value;
                m_realCenter.x = m_cfgCenter.x * value;
            }
        }
        public float scaleY
        {
            get { return transform.localScale.y; }
            set
            {
                UB.ubUtil.tv3.Set(transform.localScale.x, value, transform.localScale.z);
                transform.localScale = UB.ubUtil.tv3;
                m_realSize.y = m_cfgSize.y * value;
                m_realCenter.y = m_cfgCenter.y * value;
            }
        }
        public float scaleZ
        {
            get { return transform.localScale.z; }
            set
            {
                UB.ubUtil.tv3.Set(transform.localScale.x, transform.localScale.y, value);
                transform.localScale = UB.ubUtil.tv3;
                m_realSize.z = m_cfgSize.z * value;
                m_realCenter.z = m_cfgCenter.z * value;
            }
        }
        /// <summary>
        /// Sets a uniform scale and marks size and center dirty. Reading returns only the x
        /// component, which is also the factor UpdateRealSize applies to the radius.
        /// </summary>
        public float scaleXYZ
        {
            get { return transform.localScale.x; }
            set
            {
                UB.ubUtil.tv3.Set(value, value, value);
                transform.localScale = UB.ubUtil.tv3;
                _sizeDirty = true;
                _centerDirty = true;
            }
        }

        public Vector3 localPosition
        {
            get { return transform.localPosition; }
            set
            {
                transform.localPosition = value;
            }
        }
        public float localPositionX
        {
            get { return transform.localPosition.x; }
            set
            {
                UB.ubUtil.tv3.Set(value, transform.localPosition.y, transform.localPosition.z);
                transform.localPosition = UB.ubUtil.tv3;
            }
        }
        public float localPositionY
        {
            get { return transform.localPosition.y; }
            set
            {
                UB.ubUtil.tv3.Set(transform.localPosition.x, value, transform.localPosition.z);
                transform.localPosition = UB.ubUtil.tv3;
            }
        }
        public float localPositionZ
        {
            get { return transform.localPosition.z; }
            set
            {
                UB.ubUtil.tv3.Set(transform.localPosition.x, transform.localPosition.y, value);
                transform.localPosition = UB.ubUtil.tv3;
            }
        }
        public Vector3 position
        {
            get { return transform.position; }
            set
            {
                transform.position = value;
            }
        }
        public float positionX
        {
            get { return transform.position.x; }
            set
            {
                UB.ubUtil.tv3.Set(value, transform.position.y, transform.position.z);
                transform.position = UB.ubUtil.tv3;
            }
        }
        public float positionY
        {
            get { return transform.position.y; }
            set
            {
                UB.ubUtil.tv3.Set(transform.position.x, value, transform.position.z);
                transform.position = UB.ubUtil.tv3;
            }
        }
        public float positionZ
        {
            get { return transform.position.z; }
            set
            {
                UB.ubUtil.tv3.Set(transform.position.x, transform.position.y, value);
                transform.position = UB.ubUtil.tv3;
            }
        }
        /// <summary>
        /// x, y and z alias the world position components; aabb reads x and z.
        /// </summary>
        public float x
        {
            get { return positionX; }
            set { positionX = value; }
        }
        public float y
        {
            get { return positionY; }
            set { positionY = value; }
        }
        public float z
        {
            get { return positionZ; }
            set { positionZ = value; }
        }
        public void SetLocalPos(float x, float y, float z)
        {
            UB.ubUtil.tv3.Set(x, y, z);
            transform.localPosition = UB.ubUtil.tv3;
        }
        public void SetPos(float x, float y, float z)
        {
            UB.ubUtil.tv3.Set(x, y, z);
            transform.position = UB.ubUtil.tv3;
        }
        /// <summary>
        /// Keeps the current world y and replaces only the horizontal coordinates.
        /// </summary>
        public void SetPosXZ(float x, float z)
        {
            UB.ubUtil.tv3.Set(x, transform.position.y, z);
            transform.position = UB.ubUtil.tv3;
        }
        public void SetPosXY(float x, float y)
        {
            UB.ubUtil.tv3.Set(x, y, transform.position.z);
            transform.position = UB.ubUtil.tv3;
        }
        #endregion
        #region HeightPos///////////////////////////////////////////////////////////////////////
        /// <summary>
        /// 客户端Terrain的引擎物理高度值
        /// </summary>
        public void SetTerrainY(float value)
        {
            // Only the body moves; the render node stays put. The value is divided by scaleY
            // because the node scales the body's local position. E.g. value 10, scaleY 2 and
            // offset y 0.5 give local y 5.5, which puts the body 10 above the node plus the scaled
            // offset when the node is unrotated.
            if (m_MainBody)
            {
                UB.ubUtil.tv3.Set(m_MainBody.transform.localPosition.x, value / scaleY + m_MainBodyOffectPos.y, m_MainBody.transform.localPosition.z);
                m_MainBody.transform.localPosition = UB.ubUtil.tv3;
            }
        }

        /// <summary>
        /// 客户端Terrain的渲染高度值
        /// </summary>
        public float renderY
        {
            // Prefers the body's world height, because SetTerrainY may have raised the body above
            // the node.
            get
            {
                if (m_MainBody)
                {
                    return m_MainBody.transform.position.y;
                }
                else
                {
                    return transform.position.y;
                }
            }
        }
        #endregion
        #region Euler角度///////////////////////////////////////////////////////////////////////
        public Quaternion rotation
        {
            get { return transform.rotation; }
            set
            {
                transform.rotation = value;
            }
        }
        /// <summary>
        /// rotationX to rotationW read and write raw quaternion components, not angles in degrees
        /// or radians.
        /// </summary>
        public float rotationX
        {
            get { return transform.rotation.x; }
            set
            {
                UB.ubUtil.tqt.Set(value, transform.rotation.y, transform.rotation.z, transform.rotation.w);
                transform.rotation = UB.ubUtil.tqt;
            }
        }
        public float rotationY
        {
            get { return transform.rotation.y; }
            set
            {
                UB.ubUtil.tqt.Set(transform.rotation.x, value, transform.rotation.z, transform.rotation.w);
                transform.rotation = UB.ubUtil.tqt;
            }
        }
        public float rotationZ
        {
            get { return transform.rotation.z; }
            set
            {
                UB.ubUtil.tqt.Set(transform.rotation.x, transform.rotation.y, value, transform.rotation.w);
                transform.rotation = UB.ubUtil.tqt;
            }
        }
        public float rotationW
        {
            get { return transform.rotation.w; }
            set
            {
                UB.ubUtil.tqt.Set(transform.rotation.x, transform.rotation.y, transform.rotation.z, value);
                transform.rotation = UB.ubUtil.tqt;
            }
        }
        public Vector3 eulerAngles
        {
            get { return transform.eulerAngles; }
            set
            {
                transform.eulerAngles = value;
            }
        }
        public float eulerAnglesX
        {
            get { return transform.eulerAngles.x; }
            set
            {
                UB.ubUtil.tv3.Set(value, transform.eulerAngles.y, transform.eulerAngles.z);
                transform.eulerAngles = UB.ubUtil.tv3;
            }
        }
        public float eulerAnglesY
        {
            get { return transform.eulerAngles.y; }
            set
            {
                UB.ubUtil.tv3.Set(transform.eulerAngles.x, value, transform.eulerAngles.z);
                transform.eulerAngles = UB.ubUtil.tv3;
            }
        }
        public float eulerAnglesZ
        {
            get { return transform.eulerAngles.z; }
            set
            {
                UB.ubUtil.tv3.Set(transform.eulerAngles.x, transform.eulerAngles.y, value);
                transform.eulerAngles = UB.ubUtil.tv3;
            }
        }
        public Vector3 localEulerAngles
        {
            get { return transform.localEulerAngles; }
            set
            {
                transform.localEulerAngles = value;
            }
        }
        public float localEulerAnglesX
        {
            get { return transform.localEulerAngles.x; }
            set
            {
                UB.ubUtil.tv3.Set(value, transform.localEulerAngles.y, transform.localEulerAngles.z);
                transform.localEulerAngles = UB.ubUtil.tv3;
            }
        }
        public float localEulerAnglesY
        {
            get { return transform.localEulerAngles.y; }
            set
            {
                UB.ubUtil.tv3.Set(transform.localEulerAngles.x, value, transform.localEulerAngles.z);
                transform.localEulerAngles = UB.ubUtil.tv3;
            }
        }
        public float localEulerAnglesZ
        {
            get { return transform.localEulerAngles.z; }
            set
            {
                UB.ubUtil.tv3.Set(transform.localEulerAngles.x, transform.localEulerAngles.y, value);
                transform.localEulerAngles = UB.ubUtil.tv3;
            }
        }
        /// <summary>
        /// The setter takes radians, turns them into degrees with Rad2Deg, passes them through
        /// Angle2Client and writes the world yaw; e.g. π/2 becomes 90 before conversion. The getter
        /// passes the world yaw through Angle2Server.
        /// </summary>
        public float dir
        {
            get { return UB.ubUtil.Angle2Server(eulerAnglesY); }
            set { eulerAnglesY = UB.ubUtil.Angle2Client(Mathf.Rad2Deg * value); }
        }
        #endregion
        #region Forward///////////////////////////////////////////////////////////////////////
        /// <summary>
        /// 前朝向（Z）
        /// </summary>
        public Vector3 forward
        {
            get { return transform.forward; }
            set
            {
                transform.forward = value;
            }
        }
        public float forwardX
        {
            get { return transform.forward.x; }
            set
            {
                UB.ubUtil.tv3.Set(value, transform.forward.y, transform.forward.z);
                transform.forward = UB.ubUtil.tv3;
            }
        }
        /// <summary>
        /// Same pattern as forwardX: one component of the current world forward is replaced and the
        /// node is turned to face the result.
        /// </summary>
        public float forwardY { get { return transform.forward.y; } set { UB.ubUtil.tv3.Set(transform.forward.x, value, transform.forward.z); transform.forward = UB.ubUtil.tv3; } }

        public float forwardZ
        {
            get { return transform.forward.z; }
            set
            {
                UB.ubUtil.tv3.Set(transform.forward.x, transform.forward.y, value);
                transform.forward = UB.ubUtil.tv3;
            }
        }
        public void SetForward(float x, float y, float z)
        {
            UB.ubUtil.tv3.Set(x, y, z);
            transform.forward = UB.ubUtil.tv3;
        }

        public void SetEulerAngles(float x, float y, float z)
        {
            UB.ubUtil.tv3.Set(x, y, z);
            transform.eulerAngles = UB.ubUtil.tv3;
        }

        public void SetLocalEulerAngles(float x, float y, float z)
        {
            UB.ubUtil.tv3.Set(x, y, z);
            transform.localEulerAngles = UB.ubUtil.tv3;
        }
        #endregion
        #region Size///////////////////////////////////////////////////////////////////////
        /// <summary>
        /// A change marks only size dirty; realSize and realRadius are recomputed on the next read.
        /// </summary>
        public Vector3 cfgSize
        {
            get { return m_cfgSize; }
            set
            {
                m_cfgSize = value;
                _sizeDirty = true;
            }
        }
        public void SetCfgSize(float x, float y, float z)
        {
            // m_cfgSize is a field, so Set changes it in place; the cfgSize property returns a
            // copy and could not be changed per axis this way.
            m_cfgSize.Set(x, y, z);
            _sizeDirty = true;
        }
        public Vector3 realSize
        {
            get
            {
                // Recomputed lazily when dirty; e.g. cfgSize (1,2,1) at scale (2,2,2) reads
                // (2,4,2).
                if (_sizeDirty)
                {
                    UpdateRealSize();
                }
                return m_realSize;
            }
        }
        protected void UpdateRealSize()
        {
            // Also refreshes m_realRadius, so realSize and realRadius share _sizeDirty. The radius
            // uses only the x scale: radius 0.5 at scale (2,1,1) gives 1.
            _sizeDirty = false;
            m_realSize.Set(m_cfgSize.x * scale.x, m_cfgSize.y * scale.y, m_cfgSize.z * scale.z);
            m_realRadius = radius * scaleXYZ;
        }
        public float width { get { return realSize.x; } }
        /// <summary>
        /// The scaled y extent, not the object's world height.
        /// </summary>
        public float height { get { return realSize.y; } }
        #endregion
        #region Radius///////////////////////////////////////////////////////////////////////
        public float radius
        {
            get { return m_radius; }
            set
            {
                // Marks size dirty so realRadius picks up the change on its next read.
                m_radius = value;
                _sizeDirty = true;
            }
        }
        public float realRadius
        {
            get
            {
                if (_sizeDirty)
                {
                    UpdateRealSize();
                }
                return m_realRadius;
            }
        }
        #endregion
        #region Center///////////////////////////////////////////////////////////////////////
        public Vector3 cfgCenter
        {
            get { return m_cfgCenter; }
            set
            {
                m_cfgCenter = value;
                _centerDirty = true;
            }
        }
        /// <summary>
        /// An offset scaled per axis, not a world point; e.g. cfgCenter (0,1,0) at scale y 3 reads
        /// (0,3,0).
        /// </summary>
        public Vector3 realCenter
        {
            get
            {
                if (_centerDirty)
                {
                    UpdateRealCenter();
                }
                return m_realCenter;
            }
        }
        private void UpdateRealCenter()
        {
            _centerDirty = false;
            m_realCenter.Set(m_cfgCenter.x * scale.x, m_cfgCenter.y * scale.y, m_cfgCenter.z * scale.z);
        }
        #endregion
        #region 组拼///////////////////////////////////////////////////////////////////////
        public void SetAsFirstSibling()
        {
            transform.SetAsFirstSibling();
        }

        public void SetAsLastSibling()
        {
            transform.SetAsLastSibling();
        }
        public void SetSiblingIndex(int index)
        {
            transform.SetSiblingIndex(index);
        }

        public int GetSiblingIndex()
        {
            return transform.GetSiblingIndex();
        }
        public void SetParent(Transform p, bool stayWorldPosition = true)
        {
            // With stayWorldPosition true (the default), world position, rotation and scale are
            // kept and the local values adjust to the new parent.
            transform.SetParent(p, stayWorldPosition);
        }
        /// <summary>
        /// A null so detaches the object to the scene root.
        /// </summary>
        public void SetParentSo(SceneObject so, bool stayWorldPosition = true)
        {
            if (so != null)
            {
                SetParent(so.transform, stayWorldPosition);
                return;
            }
            SetParent(null, stayWorldPosition);
        }
        public void AddChild(Transform child)
        {
            if (child != null)
            {
                // Assigning parent keeps the child's world position, rotation and scale.
                child.parent = transform;
            }
        }
        #endregion
        #region 朝向（需要y轴分量）///////////////////////////////////////////////////////////////////////
        public void SetForward(Vector3 vForward)
        {
            // Near-zero vectors are ignored because they give no direction.
            if (vForward.sqrMagnitude < Mathf.Epsilon)
            {
                return;
            }
            // The y is replaced by the cached m_vWorldForwardY, so a pitch set through SetForwardY
            // survives; e.g. (3,5,4) with a cached 0 becomes (3,0,4).
            vForward.y = m_vWorldForwardY;
            forward = vForward;
        }
        public void SetForwardY(float forwardY)
        {
            // Remembered for later SetForward calls and applied to the current unit forward; e.g.
            // forward (0,0,1) with 1 becomes (0,1,1), about 45 degrees up.
            m_vWorldForwardY = forwardY;
            Vector3 f = forward;
            f.y = m_vWorldForwardY;
            forward = f;
        }
        #endregion
        #region AABB///////////////////////////////////////////////////////////////////////
        public AABB aabb
        {
            get
            {
                // Rebuilt on every read from world x, world z and realRadius, so the quadtree sees
                // the object in the XZ plane with its scaled radius; height plays no part.
                _aabb.Set(x, z, realRadius);
                return _aabb;
            }
        }
        #endregion
    }
}
