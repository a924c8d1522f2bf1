using UnityBase.ObjPool;
using UnityEngine;

namespace Game.Comp
{
    /// <summary>
    /// One extra material ModelMatComp layers on a renderer (pooled in GI.objPool; Dispose gives it back).
    /// </summary>
    public class MatCtrlData : RecyclableObj
    {
        public Renderer renderer;
        public string name;
        public bool bFront;
        public Material mat;

        public override void ResetData()
        {
            renderer = null;
            name = null;
            bFront = false;
            mat = null;
            base.ResetData();
        }
    }
}
