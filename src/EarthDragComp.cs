/*
 * Turns a globe about the world Y axis while the mouse drags sideways, and snaps it to face an
 * area when that area is tapped. A press on a collider that is not under UI arms dragging. If the
 * hit object is not the globe itself, that object becomes the tap target. On release, horizontal
 * travel of at most dragPix counts as a tap. A tap or SetTargetLocation reads the area's yaw from
 * the posArr given to onInit, then either lerps toward it in Update or jumps there at once.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class EarthDragComp : MonoBehaviour
{
    public float Speed = 3;

    public float posSpeed = 8;
    public bool canStop = true;

    //移动图标
    public Transform iconTsf;
    public Transform curTsf;
    private Transform targetTsf;
    private bool canDrag;
    private bool canRoll;
    private float tempSpeed;
    private float axisX;

    private float axisY;
    private float cXY;

    public float dragPix = 0.1f;
    public float dragmaxPix = 10;
    public double minPoor = 1;


    // 滑动方向
    private Quaternion rollQuaternion;

    public float minpos;
    public float maxpos;


    //鼠标屏幕备案:
    private Vector3 startPos;
    private Vector3 nowPos;
    private float[] posArr;
    private bool isLocation;

    public Camera Cam => Camera.main;

    public void onInit(float[] posArr)
    {
        this.posArr = posArr;
    }

    // Use this for initialization
    private void Start()
    {
        canDrag = false;
        canRoll = false;
    }

    private void Update()
    {
        if (Cam == null)
        {
            return;
        }

        if (Input.GetMouseButton(0) && canDrag) // 当鼠标移动那一刻
        {
            nowPos = Input.mousePosition;
            axisX = -Input.GetAxis("Mouse X");
            axisY = Input.GetAxis("Mouse Y");
            // cXY is the horizontal distance in pixels from the press point. Rotation happens only
            // while it lies between dragPix and dragmaxPix. With the defaults 0.1 and 10, the
            // globe stops following once the pointer is more than 10 pixels sideways from where it
            // was pressed.
            cXY = Mathf.Abs(nowPos.x - startPos.x);
            if (cXY > dragPix && cXY <= dragmaxPix)
            {
                if (canStop)
                {
                    isLocation = false;
                }

                // While dragging, Rigid returns Speed, so each frame the yaw changes by the
                // negated Mouse X delta times Speed.
                var earthRotate = new Vector3(0, axisX, 0) * Rigid();
                transform.Rotate(earthRotate, Space.World);

                //开始滑动则取消点击
                canRoll = false;
                // If canStop is false and a snap is running, dragging still rotates the globe but
                // does not raise 3006.
                if (!isLocation)
                {
                    GI.evtMgr.Event(3006, null);
                }
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            var mousePos = Input.mousePosition;
            var ray = Cam.ScreenPointToRay(mousePos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // When there is a touch, the first touch's fingerId is checked; otherwise -1
                // checks the mouse pointer.
                if (!EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1))
                {
                    axisX = 0;
                    axisY = 0;
                    cXY = 0;
                    canDrag = true;
                    startPos = Input.mousePosition;

                    // The target is taken only when the hit collider's name differs from the
                    // globe's and no snap is in progress.
                    if (hit.collider.name != transform.name && !isLocation)
                    {
                        targetTsf = hit.transform;
                        canRoll = true;
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A tap needs both small horizontal travel and a target picked on press.
            if (cXY <= dragPix && canRoll)
            {
                locationCur();
            }

            canDrag = false;
            canRoll = false;
            
            // 3008 is raised on every release, whether it was a tap or a drag.
            GI.evtMgr.Event(3008, null);
        }

        if (isLocation)
        {
            // 设置当前跟目标地块的匹配位置:
            transform.rotation =
                Quaternion.Lerp(transform.rotation, rollQuaternion, Time.deltaTime * posSpeed);
            // Yaws are floored before comparing. For example, 123.7 and 124.2 become 123 and 124,
            // and a difference of 1 is within the default minPoor, so the snap ends. The
            // difference is taken the short way round, so 359 and 0 also differ by 1.
            var a = Math.Floor(transform.eulerAngles.y);
            var b = Math.Floor(rollQuaternion.eulerAngles.y);

            if (Math.Abs(Mathf.DeltaAngle((float)a, (float)b)) <= minPoor)
            {
                isLocation = false;
            }
        }
    }

    //地图惯性
    private float Rigid()
    {
        if (canDrag)
        {
            tempSpeed = Speed;
        }
        else
        {
            // When not dragging, tempSpeed falls by 2*Speed*deltaTime/cXY per call and then clamps
            // to 0. For example, Speed 3, deltaTime 0.02 and cXY 5 give a step of 0.024.
            if (tempSpeed > 0)
            {
                tempSpeed -= Speed * 2 * Time.deltaTime / cXY;
            }
            else
            {
                tempSpeed = 0;
            }
        }

        return tempSpeed;
    }

    #region 地球归位

    private void locationCur(bool isPlayAni = true)
    {
        int index;//地图索引
        // The second '_'-separated part of the area name is a 1-based index into posArr, so
        // "area_3" uses posArr[2]. A name with no '_' throws on [1], and a part that is not a
        // number returns without moving.
        if (int.TryParse(targetTsf.name.Split('_')[1], out index))
        {
            index = index - 1;
            rollQuaternion.eulerAngles = new Vector3(0, posArr[index], 0);
        }else
        {
            return;
        }

        // 3006 is raised before the move, for both the animated and the immediate case.
        GI.evtMgr.Event(3006, null);

        if (isPlayAni)
        {
            //播放动画
            isLocation = true;
        }
        else
        {
            //立刻到位
            transform.rotation = rollQuaternion;
        }
    }

    public void SetTargetLocation(string targetName, bool isPlayAni = true)
    {
        // Only direct children of the "area" child are searched, by exact name.
        targetTsf = transform.Find($"area/{targetName}");

        if(targetTsf!= null)
        {
            locationCur(isPlayAni);
        }else
        {
            GI.LogError("不存在该地图块:"+targetName);
        }
    }
    #endregion
}
