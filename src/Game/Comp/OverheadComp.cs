/*
 * Keeps a UI transform over its scene object on each update by converting the object's world
 * position plus an offset with MyUnity.WorldToUIPos.
 */
using UnityEngine;
using SceneBase;
using SceneBase.Components;
using SceneBase.SceneObjects;

namespace Game.Comp
{
    public class OverheadComp : LateFrameComponent
    {
        private SceneObject _so;
        private Transform _ui;
        private Vector3 _offset;

        public OverheadComp()
        {
            this.compName = "OverheadComp";
            frameRate = 1;
        }

        public override void Added()
        {
            base.Added();
            _so = owner as SceneObject;
        }

        public override void Removed()
        {
            _so = null;
            _ui = null;
            _offset = Vector3.zero;
            base.Removed();
        }

        public void SetFloatUI(GameObject ui)
        {
            // A null UI is ignored, keeping any UI set before.
            if (ui != null)
            {
                _ui = ui.transform;
            }
        }

        public void SetOffset(float x, float y, float z)
        {
            _offset.Set(x, y, z);
        }

        public override void Update()
        {
            if (_ui != null)
            {
                // Nothing moves until SetFloatUI is called; the offset is in world units, added
                // before conversion.
                _ui.localPosition = MyUnity.WorldToUIPos(_so.position + _offset);
            }
        }

    }
}
