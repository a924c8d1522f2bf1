/*
 * Layers extra materials onto the renderers of a scene object's main body while keeping each
 * renderer's own materials in the middle. The renderers' material arrays are saved as the base set
 * in two cases: on Added if the main body already exists, or later on the CS_MAINBODY_ATTACHED
 * event. AddMat and RemoveMat record named extras per renderer, each flagged to go in front of or
 * behind the base set. Each call schedules RefreshMat through GI.timerMgr.DoFrameNext, and
 * RefreshMat rebuilds every tracked renderer's array as front extras, then base materials, then
 * behind extras.
 */
using System.Collections.Generic;
using UnityEngine;
using SceneBase.Components;
using SceneBase.SceneObjects;
using SceneBase;
using UnityBase.Event;
using UnityBase;
using UnityBase.Timer;

namespace Game.Comp
{
    public class ModelMatComp : SceneBase.Components.Component
    {
        private SceneObject m_so;
        private Renderer[] m_renderers;
        private Renderer m_tempRender;
        /// <summary>
        /// Base material arrays per renderer, filled only for MeshRenderer and SkinnedMeshRenderer;
        /// RefreshMat skips any renderer missing here.
        /// </summary>
        private Dictionary<Renderer, Material[]> m_originMats = new Dictionary<Renderer, Material[]>();
        public Dictionary<Renderer, Material[]> originMats { get { return m_originMats; } }

        /// <summary>
        /// Extras keyed by renderer, then by name; a name is unique per renderer, so adding it
        /// again replaces its material.
        /// </summary>
        private Dictionary<Renderer, Dictionary<string, MatCtrlData>> m_curAddMatData = new Dictionary<Renderer, Dictionary<string, MatCtrlData>>();

        /// <summary>
        /// Scratch lists cleared and refilled for each renderer in RefreshMat.
        /// </summary>
        private List<Material> m_tempFrontMatList = new List<Material>();
        private List<Material> m_tempBehindMatList = new List<Material>();
        private List<Material> m_tempOriginMatList = new List<Material>();
        private List<Material> m_tempFinalMatList = new List<Material>();

        public Renderer[] renderers { get { return m_renderers; } }

        public ModelMatComp()
        {
            this.compName = "ModelMatComp";
        }

        public override void Added()
        {
            base.Added();
            // The owner is expected to be a SceneObject. A base set is saved now only if the main
            // body already exists; the event covers a body attached later.
            m_so = this.m_Owner as SceneObject;
            if (m_so.mainBody != null)
            {
                SaveOriginMatData();
            }
            m_so.evtCtrl.On(EvtEnum.CS_MAINBODY_ATTACHED, OnMainbodyAttached);
        }

        private void OnMainbodyAttached(object value, object attachParam)
        {
            SaveOriginMatData();
        }

        //存储原始材质球数据
        private void SaveOriginMatData()
        {
            if (m_so.mainBody == null)
            {
                return;
            }
            // Clearing first drops the renderers of a replaced main body. m_curAddMatData keeps
            // its entries, so extras recorded against old renderers stay but are skipped by
            // RefreshMat.
            m_originMats.Clear();
            m_renderers = m_so.mainBody.GetComponentsInChildren<Renderer>();
            Renderer renderer = null;
            for (int i = 0; i < m_renderers.Length; i++)
            {
                renderer = m_renderers[i];
                if (renderer is MeshRenderer || renderer is SkinnedMeshRenderer)
                {
                    m_originMats[renderer] = renderer.materials;
                }
            }

            // Tells listeners the base set is ready, passing this component.
            m_so.evtCtrl.Event(EvtEnum.CS_MODEL_MAT_SET_UP, this);
        }
        //恢复原始材质球数据
        private void RecoverOriginMatData()
        {
            if (m_so.mainBody == null)
            {
                return;
            }
            foreach (var kv in m_originMats)
            {
                kv.Key.materials = kv.Value;
            }
        }

        //添加材质球
        public MatCtrlData AddMat(Renderer r, string name, Material mat, bool bFront = false)
        {
            // A null renderer, empty name or null material makes AddMat return null without
            // recording or scheduling anything.
            if (r == null || string.IsNullOrEmpty(name) || mat == null)
            {
                return null;
            }
            Dictionary<string, MatCtrlData> rendererData = null;
            if (!m_curAddMatData.TryGetValue(r, out rendererData))
            {
                rendererData = new Dictionary<string, MatCtrlData>();
                m_curAddMatData[r] = rendererData;
            }
            MatCtrlData matCtrlData = null;
            // bFront is set only when the name is first added; a later AddMat with the same name
            // swaps the material but keeps its original side.
            if (!rendererData.TryGetValue(name, out matCtrlData))
            {
                matCtrlData = GI.objPool.GetObj<MatCtrlData>();
                matCtrlData.renderer = r;
                matCtrlData.name = name;
                matCtrlData.bFront = bFront;
                rendererData[name] = matCtrlData;
            }
            matCtrlData.mat = mat;

            // The renderer is not touched here; its materials change only when the scheduled
            // OnMatChanged runs RefreshMat.
            GI.timerMgr.DoFrameNext(OnMatChanged);

            return matCtrlData;
        }

        //删除材质球
        public void RemoveMat(Renderer r, string name)
        {
            if (r == null || string.IsNullOrEmpty(name))
            {
                return;
            }
            Dictionary<string, MatCtrlData> rendererData = null;
            if (!m_curAddMatData.TryGetValue(r, out rendererData))
            {
                return;
            }
            MatCtrlData matCtrlData = null;
            if (!rendererData.TryGetValue(name, out matCtrlData))
            {
                return;
            }
            // The pooled entry is disposed before being dropped. The renderer's outer entry stays
            // even when its last extra goes, so the next refresh writes back its base materials
            // alone.
            matCtrlData.Dispose();
            rendererData.Remove(name);
            GI.timerMgr.DoFrameNext(OnMatChanged);
        }

        private void OnMatChanged(object args, float delta)
        {
            this.RefreshMat();
        }

        private void RefreshMat()
        {
            // With no tracked renderers nothing is written, and renderers never given an extra
            // keep whatever materials they have.
            if (m_curAddMatData.Count <= 0)
            {
                return;
            }
            Material[] originMats = null;
            foreach (var kv in m_curAddMatData)
            {
                m_tempFrontMatList.Clear();
                m_tempBehindMatList.Clear();
                m_tempOriginMatList.Clear();
                m_tempFinalMatList.Clear();
                foreach (var matCtrlData in kv.Value)
                {
                    if (matCtrlData.Value.mat != null)
                    {
                        if (matCtrlData.Value.bFront)
                        {
                            m_tempFrontMatList.Add(matCtrlData.Value.mat);
                        }
                        else
                        {
                            m_tempBehindMatList.Add(matCtrlData.Value.mat);
                        }
                    }
                }

                // Example: base [A, B] with front extra X and behind extra Y gives [X, A, B, Y];
                // extras on one side follow the inner dictionary's enumeration order.
                if (m_originMats.TryGetValue(kv.Key, out originMats))
                {
                    m_tempRender = kv.Key;
                    for (int i = 0; i < originMats.Length; i++)
                    {
                        m_tempOriginMatList.Add(originMats[i]);
                    }
                    m_tempFinalMatList.AddRange(m_tempFrontMatList);
                    m_tempFinalMatList.AddRange(m_tempOriginMatList);
                    m_tempFinalMatList.AddRange(m_tempBehindMatList);
                    m_tempRender.materials = m_tempFinalMatList.ToArray();
                }
            }
        }

        public override void Removed()
        {
            if (m_so != null)
            {
                m_so.evtCtrl.Off(EvtEnum.CS_MAINBODY_ATTACHED, OnMainbodyAttached);
                m_so = null;
            }
            // The event is taken off while m_so is still set. The saved and added data are then
            // dropped without writing anything back to the renderers.
            GI.timerMgr.ClearUpdateTimerFunc(this.OnMatChanged);
            m_originMats.Clear();
            m_curAddMatData.Clear();
            m_renderers = null;
            base.Removed();
        }

        public override void ResetData()
        {
            m_so = null;
            m_originMats.Clear();
            m_curAddMatData.Clear();
            base.ResetData();
        }

        public override void GiveUp()
        {
            m_so = null;
            m_originMats.Clear();
            // After GiveUp both dictionaries are null, so no member that touches them may be
            // called afterwards.
            m_originMats = null;
            m_curAddMatData.Clear();
            m_curAddMatData = null;
            m_renderers = null;
            base.GiveUp();
        }
    }
}
