using UnityEngine;
using UnityBase.Res;

namespace SceneBase.SceneObjects
{
    /// <summary>
    /// A scene object whose main body is a model loaded from a url. With needRecycleRes the body
    /// is taken from and given back to the manager's GameObject pool under that url.
    /// </summary>
    public class ModelObject : SceneObject
    {
        protected string m_ModelUrl;

        public ModelObject()
        {
            ClassType = "ModelObject";
        }

        public virtual void Init() { }

        public void SetModelUrl(string url)
        {
            GameObject go = needRecycleRes ? GI.soMgr.GetSceneGo(url) : null;
            if (go == null)
            {
                go = LoadModel(url);
            }
            if (go == null)
            {
                GI.LogError("ModelObject.SetModelUrl-error:no model " + url);
                return;
            }
            // The old body goes back under the old url, so the url changes only after attaching.
            SetAttachGameObject(go);
            m_ModelUrl = url;
        }

        protected virtual GameObject LoadModel(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            // Bundle keys are lowercase, as in UIResouse.
            AbData ab = GI.resMgr.Load<AbData>(url.ToLower());
            GameObject prefab = ab != null ? ab.GetSubObj<GameObject>(null) : null;
            return prefab != null ? UnityEngine.Object.Instantiate(prefab) : null;
        }

        protected override void TryRecycleMainBody()
        {
            if (m_MainBody == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(m_ModelUrl))
            {
                UnityEngine.Object.Destroy(m_MainBody);
                return;
            }
            GI.soMgr.RecycleSceneGo(m_ModelUrl, m_MainBody);
        }

        public override void ResetData()
        {
            base.ResetData();
            m_ModelUrl = null;
        }
    }
}
