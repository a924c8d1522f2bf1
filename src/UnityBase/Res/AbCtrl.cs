/*
 * Extends an asset bundle record with a table of sub-asset entries keyed by resource name.
 * GetSubData looks an entry up by name and creates it on first request, so GetSubObj leaves an
 * entry behind for any non-empty name, even when the bundle holds no asset of that name. An
 * entry's obj reads back through DoGetSubObj, which scans the bundle's loaded asset array by name
 * and caches the match on the entry. Reference changes made through an entry are passed on to the
 * bundle's own count. Clear empties each entry's cache before the bundle itself is unloaded.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace UnityBase.Res
{
    public class AbCtrl : AbData
    {
        /// <summary>
        /// Clear resets each entry but leaves it in this table.
        /// </summary>
        protected Dictionary<string, AbSubData> m_abSubDatas = null;//资源 key为资源名
        public AbCtrl()
        {
            m_abSubDatas = new Dictionary<string, AbSubData>();
        }
        public virtual AbSubData GetSubData(string resName,string ext)
        {
            return GetSubData<AbSubData>(resName,ext);
        }
        
        /// <summary>
        /// 获取当前bundle的SubData，不存在则创建
        /// </summary>
        /// <param name="resName">资源名字</param>
        /// <returns></returns>
        public virtual T GetSubData<T>(string resName, string ext)  where T : AbSubData
        {
            // A null or empty name gets no entry and returns null.
            if (string.IsNullOrEmpty(resName))
            {
                return null;
            }
            AbSubData resData = null;
            m_abSubDatas.TryGetValue(resName, out resData); 
            if (resData == null)
            {
                resData = CreateSubData<T>(resName,ext);
                m_abSubDatas.Add(resName, resData);
            }
            return resData as T;
        }
        protected virtual T CreateSubData<T>(string resName,string ext) where T:AbSubData
        {
            return new AbSubData(this,resName,ext) as T;
        }
        public virtual UnityEngine.Object DoGetSubObj(AbSubData subData)
        {
            return DoGetSelfSubObj(subData);
        }

        public virtual UnityEngine.Object DoGetSelfSubObj(AbSubData subData)
        {
            if (subData == null)
                return null;
            if (m_subObjs == null)
                return null;
            //在allassetname中找这个资源
            if (subData.GetResObj() == null)
            {
                // The first asset with an equal name wins. If none matches, nothing is cached and
                // the next call scans again.
                for (int i = 0; i < m_subObjs.Length; i++)
                {
                    if (m_subObjs[i].name == subData.name)
                    {
                        subData.SetResObj(m_subObjs[i]);
                        break;
                    }
                }
            }
            return subData.GetResObj();
        }
        /// <summary>
        /// 获取资源
        /// </summary>
        /// <param name="resName"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        public virtual Object GetSubObj(string resName, string ext)
        {
            AbSubData subData = GetSubData<AbSubData>(resName,ext);
            if (subData != null)
                return subData.obj;
            return null;
        }
        public virtual void AddResRefer(AbSubData resData)//被subdata调用
        {
            if (resData == null)
            { return; }
            // A null entry is ignored; otherwise the bundle's own count from the base class moves
            // once per entry reference.
            AddResRefer();
        }

        public virtual void RemoveResRefer(AbSubData resData)//被subdata调用
        {
            if (resData == null)
            { return; }
            RemoveResRefer();
        }
        //清除
        public override void Clear()
        {
            // Entries are cleared before base.Clear unloads the bundle's assets, so no entry keeps
            // a cached object after the unload.
            foreach (KeyValuePair<string, AbSubData> subData in m_abSubDatas)
            {
                subData.Value.Clear();
            }
            base.Clear();
        }

        public virtual string ReferInfo()
        {
            StringBuilder sb = new StringBuilder();
            // One line gives the bundle's total count, then one line per entry gives its own
            // count.
            sb.AppendLine("ab包:" + id+"总引用计数:"+m_referCount);
            foreach (KeyValuePair<string, AbSubData> subData in m_abSubDatas)
            {
                sb.AppendLine(subData.Value.name+",引用计数:"+subData.Value.referCount);
            }
            return sb.ToString();
        }
    }
}
