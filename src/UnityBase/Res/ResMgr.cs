using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityBase.Res
{
    /// <summary>
    /// Where resource files are looked for: local files ship with the app, data files are the
    /// downloaded/extracted ones. A path may name a file or a folder.
    /// </summary>
    public class ResLoadCtrl
    {
        public virtual string localPath
        {
            get { return Application.streamingAssetsPath + "/"; }
        }

        public virtual string dataPath
        {
            get { return Application.persistentDataPath + "/"; }
        }

        public virtual bool IsLocalFileExist(string url)
        {
            return Exists(localPath + url);
        }

        public virtual bool IsDataFileExist(string url)
        {
            return Exists(dataPath + url);
        }

        protected static bool Exists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }
    }

    /// <summary>
    /// Keeps one ResData per id and loads them. The base knows no resource kind: LoadResObj and
    /// GetDepends are the game manager's part.
    /// </summary>
    public class ResMgr
    {
        public ResLoadCtrl loadCtrl;
        protected Dictionary<string, ResData> m_resDatas = new Dictionary<string, ResData>();
        protected List<ResData> m_asyncList = new List<ResData>();

        public ResMgr()
        {
            loadCtrl = CreateLoadCtrl();
        }

        protected virtual ResLoadCtrl CreateLoadCtrl()
        {
            return new ResLoadCtrl();
        }

        protected virtual ResData CreateResData(string id)
        {
            return new ResData();
        }

        public virtual void Init()
        {
        }

        public virtual string[] GetDepends(ResData data)
        {
            return null;
        }

        /// <summary>
        /// The object for data, or null when it cannot be read.
        /// </summary>
        protected internal virtual object LoadResObj(ResData data)
        {
            return null;
        }

        public virtual ResData GetResData(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            ResData data = null;
            if (!m_resDatas.TryGetValue(id, out data))
            {
                data = CreateResData(id);
                data.id = id;
                m_resDatas.Add(id, data);
            }
            return data;
        }

        public T Load<T>(string id) where T : ResData
        {
            return Load<T>(id, null, false);
        }

        public T Load<T>(string id, OnResLoadEnd endFunc, bool async) where T : ResData
        {
            T data = GetResData(id) as T;
            if (data != null)
                data.Load(endFunc, async, null);
            return data;
        }

        /// <summary>
        /// Loads every id asynchronously. oneEndFunc runs as each ends, ingFunc reports the count,
        /// endFunc runs when all have ended (at once for an empty list).
        /// </summary>
        public virtual void Loads(List<string> ids, Action endFunc, OnResLoadEnd oneEndFunc, OnBatchLoading ingFunc)
        {
            int total = ids.Count;
            int done = 0;
            if (total == 0)
            {
                endFunc?.Invoke();
                return;
            }
            for (int i = 0; i < total; i++)
            {
                GetResData(ids[i]).Load((res) =>
                {
                    done++;
                    oneEndFunc?.Invoke(res);
                    ingFunc?.Invoke(done, total);
                    if (done == total)
                        endFunc?.Invoke();
                }, true, null);
            }
        }

        internal void LoadAsync(ResData data)
        {
            m_asyncList.Add(data);
            UB.timerMgr.DoFrameNext(OnAsyncLoad);
        }

        private void OnAsyncLoad(object args, float efTime)
        {
            ResData[] list = m_asyncList.ToArray();
            m_asyncList.Clear();
            for (int i = 0; i < list.Length; i++)
                list[i].DoLoad();
        }
    }
}
