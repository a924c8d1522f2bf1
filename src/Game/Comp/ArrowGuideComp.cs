/*
 * Keeps an on-screen arrow pointing toward a world target whenever that target is off screen or
 * behind the main camera. SetArrows supplies the arrow, which starts hidden, and the transform
 * that gets rotated. SetGuide supplies the target. Each Update projects the target into screen
 * space. If the target is visible the arrow is hidden; otherwise the arrow is shown, rotated to
 * face the target from the screen centre, and placed against the left or right UI edge, with its
 * height clamped inside top and bottom margins.
 */
using System;
using UnityEngine;
using SceneBase.Components;
using SceneBase.SceneObjects;
namespace Game.Comp
{
    public class ArrowGuideComp : LateFrameComponent
    {
        public ArrowGuideComp()
        {
            this.compName = "ArrowGuideComp";
            this.frameRate = 1;
        }

        public void SetGuide(Transform _target)
        {
            target = _target;
        }
        public void SetArrows(Transform trans, Transform _rotateTrans)
        {
            this.arrow = trans;
            this.arrow.gameObject.SetActive(false);
            this.roateTran = _rotateTrans;

        }

        public override void Update()
        {
            UpdateArrow(arrow, roateTran, target);
        }
        Transform arrow;
        Transform roateTran;
        Transform target;
        private void UpdateArrow(Transform arrow, Transform roateTrans, Transform target)
        {
            // Nothing is shown or moved until both a target and an arrow have been set.
            if (target == null || arrow == null)
            {
                return;
            }
            Vector3 pos = Camera.main.WorldToScreenPoint(target.transform.position);
            // The target counts as visible only when it is inside the screen rectangle and in
            // front of the camera (positive z). Anything else shows the arrow.
            if (0f < pos.x && pos.x < Screen.width && pos.y > 0f && pos.y < Screen.height && pos.z > 0f)
            {
                arrow.gameObject.SetActive(false);
                return;
            }
            else
            {
                arrow.gameObject.SetActive(true);
            }
            if (pos.z < 0f)
            {
                // A point behind the camera projects mirrored through the screen centre. Mirroring
                // it back puts the arrow on the side where the target actually lies.
                pos.x = Screen.width - pos.x;
                pos.y = Screen.height - pos.y;
            }
            var start_pos = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            var dir = (pos - start_pos);
            // Degrees measured from the screen's right-pointing axis: a target to the left gives
            // about 180 and one straight above gives 90.
            var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            roateTrans.localEulerAngles = new Vector3(0, 0, angle);
            var screenrote = Screen.height / (float)Screen.width;
            var per = Math.Abs(dir.y / dir.x);
            var arrowsize = arrow.GetComponent<RectTransform>().sizeDelta.x;
            Vector3 v3;
            // Only the y of GetNode's result is kept. x is overwritten with a fixed inset from the
            // left or right UI edge, and that inset grows as height/width grows.
            if (pos.x < start_pos.x)
            {
                // Example on 1920x1080 with a 100-wide arrow and pos (-240, 300): dir is (-1200,
                // -240), GetNode scales it by (960 - 50) / 1200 to (-910, -182), then x becomes
                // -referenceWidth/2 + 150 / 0.5625.
                v3 = GetNode(pos, start_pos, arrowsize * 1f / 2);
                v3.x = -UIRoot.Instance.canvasScaler.referenceResolution.x * 1f / 2 + arrowsize * 3f / 2 / screenrote;
            }
            else
            {
                v3 = GetNode(pos, start_pos, Screen.width - arrowsize * 1f / 2);
                v3.x = UIRoot.Instance.canvasScaler.referenceResolution.x * 1f / 2 - arrowsize * 3f / 2 / screenrote;
            }
            // Keeps the arrow 1.8 arrow widths, scaled by height/width, inside the top and bottom
            // of the UI root's rect.
            if (v3.y <= -UIRoot.Instance.rectTransform().sizeDelta.y * 1f / 2 + arrowsize * 1.8f * screenrote)
            {
                v3.y = -UIRoot.Instance.rectTransform().sizeDelta.y * 1f / 2 + arrowsize * 1.8f * screenrote;
            }
            else if (v3.y > UIRoot.Instance.rectTransform().sizeDelta.y * 1f / 2 - arrowsize * 1.8f * screenrote)
            {
                v3.y = UIRoot.Instance.rectTransform().sizeDelta.y * 1f / 2 - arrowsize * 1.8f * screenrote;
            }
            arrow.transform.localPosition = v3;
        }

        private Vector3 GetNode2(Vector3 pos, Vector3 startpos, float v)
        {
            pos = new Vector3(pos.x, pos.y, 0f);
            return (pos - startpos) * (Math.Abs(startpos.y - v) / Math.Abs(pos.y - startpos.y));
        }
        /// <summary>
        /// Drops z, then scales the offset from startpos so its horizontal extent equals the
        /// distance between startpos.x and v, keeping the direction unchanged.
        /// </summary>
        private Vector3 GetNode(Vector3 pos, Vector3 startpos, float v)
        {
            pos = new Vector3(pos.x, pos.y, 0f);
            return (pos - startpos) * (Math.Abs(startpos.x - v) / Math.Abs(pos.x - startpos.x));
        }
    }

}
