/*
 * Keeps one configuration record per resource id, holding its url and a file extension parsed from
 * that url, plus a list of records marked for early loading. InitSyncCfgs then batch-loads those
 * marked records whose url is found neither as a local file nor as a data file.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace UnityBase.Res
{

    public class ResCfg
    {
        public virtual string id { get; set; }
        public virtual string url { get; set; }
        public virtual string ext { get; set; }
    }
    
    public class ResCfgCtrl
    {
        /// <summary>
        /// The first group is greedy, so the extension is whatever follows the last dot:
        /// "ui/a.b.png" gives "png". A url with no dot, or with whitespace, does not match.
        /// </summary>
        public Regex urlRegex = new Regex(@"^(\S+)\.(\S+)$", RegexOptions.Singleline);
        protected Dictionary<string, ResCfg> m_cfgs = new Dictionary<string, ResCfg>();
        protected List<ResCfg> m_syncCfgs = new List<ResCfg>();//需要同步加载的资源列表

        public virtual List<ResCfg> syncCfgs
        {
            get { return m_syncCfgs; }
        }
        public virtual ResCfg GetResCfg(string resID)
        {
            return CreateResCfg(true,ref resID, null, false);
        }
        public virtual void SetResCfg(ref string resID,string url,bool isSync)
        {
            CreateResCfg(false, ref resID, url,isSync);
        }
        public virtual ResCfg CreateResCfg()
        { 
            return new ResCfg();
        }
        public virtual ResCfg CreateResCfg(bool isGet,ref string resID,string url,bool isSync)
        {
            ResCfg cfg = null;
            m_cfgs.TryGetValue(resID, out cfg);
            // Get mode returns an existing record untouched. Set mode, or get on an unknown id,
            // falls through and rewrites url and ext.
            if (isGet && cfg != null) { return cfg; }
            
            if (cfg==null)
            {
                cfg = CreateResCfg();
                cfg.id = resID;
                m_cfgs[resID] = cfg;
            }
            if (isSync)
            {
                // The record is appended on every call with isSync, so setting the same id twice
                // adds it twice.
                m_syncCfgs.Add(cfg);
            }
            
            // When no url is given, GetResUrl supplies one, which here is the id itself.
            cfg.url = string.IsNullOrEmpty(url) ? GetResUrl(resID):url;

            ParseCfgUrl(cfg);
            return cfg;
        }

        public virtual string GetResUrl(string resID)
        {
            return resID;
        }



        public virtual void ParseCfgUrl(ResCfg resCfg)
        {
            if (resCfg == null)
                return;
            // An id starting with "http" is given ext "png" without looking at the url.
            if (resCfg.id.StartsWith("http"))
            {
                resCfg.ext = "png";
                return;
            }
            // When the url does not match, ext keeps its previous value.
            Match match = urlRegex.Match(resCfg.url);
            if (match != null && match.Success)
            {
                resCfg.ext = match.Groups[2].Value;
            }

        }


        public virtual void InitSyncCfgs(Action endFunc, OnBatchLoading ingFunc)
        {
            //按需加载
            List<string> loadIDs = new List<string>();
            for (int i = 0, len = m_syncCfgs.Count; i < len; i++)
            {
                ResCfg cfg = m_syncCfgs[i];
                bool notExist = (!UB.resMgr.loadCtrl.IsLocalFileExist(cfg.url) && !UB.resMgr.loadCtrl.IsDataFileExist(cfg.url));
                if (notExist)
                    loadIDs.Add(cfg.id);
            }
            // Called even when nothing is missing, so Loads receives endFunc with an empty list.
            UB.resMgr.Loads(loadIDs, endFunc, null, ingFunc);
        }

    }
}
