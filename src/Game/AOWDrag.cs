/*
 * Turns mouse and touch input into events sent through GI.evtMgr and keeps the latest coordinates
 * in x and y for listeners to read. A left click raycasts against the DummyCol layer to pick an
 * object. While the button is held, the object follows the Ground hit point at dragHeight, and on
 * release it returns to its start position. The scroll wheel, one-finger moves and two-finger
 * pinches raise scale and drag events.
 */
using Spine.Unity;
using UnityEngine;

namespace Game
{
    public class AOWDrag : MonoBehaviour
    {
        Camera _camera;
        LayerMask _dragMask;//射线的遮罩
        LayerMask _ground;
        GameObject _dragGo;
        Vector3 _startPos;
        bool _isDrag;
        public float dragHeight = 1;      // 物体拖拽高度
        public float x, y;
        // 手势放大方法相关
        float _deltaD;      // 两次计算差值
        float _lastDist;        // 上次二根手指距离
        float _curDist;     // 本次二根手指距离
        int _touchFlag = 0; // 初次用来标记
        private void Awake()
        {
            // Keeps this object alive across scene loads.
            DontDestroyOnLoad(this);
        }

        void Start()
        {
            _camera = Camera.main;
            _dragMask = 1 << LayerMask.NameToLayer("DummyCol");
            _ground = 1 << LayerMask.NameToLayer("Ground");
        }

        // Update is called once per frame
        void Update()
        {
            //按下鼠标左键后，射线检测是否为可拖拽物体
            if (Input.GetMouseButtonDown(0) && CheckGameObject())
            {
                // CheckGameObject runs first because of the short-circuit &&, so _dragGo and
                // _isDrag are already set here.
                _startPos = _dragGo.transform.position;
                x = _startPos.x;//保存初始坐标
                y = _startPos.z;
                GI.evtMgr.Event(EventType.OnClickDown,null);
            }

            if (_isDrag)
            {
                _ray = _camera.ScreenPointToRay(Input.mousePosition);
                //地面检测
                if (Physics.Raycast(_ray, out _hit, 100, _ground))
                {
                    // The height is fixed at dragHeight whatever the ground height at the hit
                    // point.
                    _dragGo.transform.position = new Vector3(_hit.point.x, dragHeight, _hit.point.z);//hitPoint可以直接取出坐标
                    x = _hit.point.x;
                    y = _hit.point.z;
                    GI.evtMgr.Event(EventType.OnDraging,null);
                }
            }

            if (Input.GetMouseButtonUp(0) && _isDrag)
            {
                _isDrag = false;
                _dragGo.transform.position = _startPos;//归位
                // Reuses the ray built earlier this frame, because _isDrag was still true when the
                // drag step ran.
                if (Physics.Raycast(_ray, out _hit, 100, _ground))
                {
                    x = _hit.point.x;
                    y = _hit.point.z;
                }
                else
                {
                    // On a miss only x is overwritten, so y keeps the last dragged z.
                    x = 10000;
                }
                GI.evtMgr.Event(EventType.OnClickUp,null);
            }

            //摄像机缩放
            float d = Input.GetAxis("Mouse ScrollWheel");
            if (d != 0.0f)
            {
                GI.evtMgr.Event(EventType.Scale,d);
            }

            int touchCount = Input.touchCount;
            if (touchCount == 0)//检测是否有触摸
            {
                // Resetting the flag makes the first delta of the next pinch 0.
                _touchFlag = 0;
                return;
            }
            if (touchCount == 1)//检测一个手指是否移动
            {
                var touch = Input.GetTouch(0);//获取手指对象信息
                if (touch.phase == TouchPhase.Moved)//检测当前手指状态
                {
                    Vector2 deltaPos = touch.deltaPosition;//获取手指当前位置与上一帧位置的偏移量，赋值给deltaPos
                    // This threshold is in squared pixels, so a move of about 0.32 pixels is
                    // enough.
                    if (deltaPos.sqrMagnitude > 0.1f)//判断偏移量的大小达到一定的距离
                    {
                        // From here x and y hold a screen-pixel delta, not ground coordinates.
                        x = deltaPos.x;    //保存手指的偏移量
                        y = deltaPos.y;
                        GI.evtMgr.Event(EventType.Dragging,null);
                        return;
                    }
                }
                else
                {
                    // Every other phase, such as Began, Stationary or Ended, reports DragOver.
                    GI.evtMgr.Event(EventType.DragOver,null);
                    return;
                }   
            }

            if (touchCount > 1)//两个及以上手指的触摸，处理手势放大缩小
            {
                var touch = Input.GetTouch(0);
                var touch2 = Input.GetTouch(1);
                if (touch.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)
                {
                    _curDist = Vector2.Distance(touch.position, touch2.position);
                    // On a pinch's first moved frame the last distance equals the current one. For
                    // example, fingers 200 apart and then 230 apart send TouchScale with 0 and
                    // then 30.
                    if (_touchFlag == 0)
                    {
                        _lastDist = _curDist;
                        _touchFlag =1;
                    }
                    _deltaD = (_curDist - _lastDist);
                    GI.evtMgr.Event(EventType.TouchScale,_deltaD);

                    _lastDist = _curDist;
                }
            }
        }

        //Drag
        Ray _ray;
        RaycastHit _hit;
        /// <summary>
        /// Sets _ray, _hit, _isDrag and _dragGo as side effects, so Update can use them afterwards.
        /// </summary>
        bool CheckGameObject()
        {
            _ray = _camera.ScreenPointToRay(Input.mousePosition);//获取从摄像机发射到点击坐标的射线
            if (Physics.Raycast(_ray, out _hit, 100, _dragMask))//对可拖拽层的碰撞体进行射线检测
            {
                _isDrag = true;
                _dragGo = _hit.collider.gameObject;
                return true;
            }
            return false;
        }
    }
}
