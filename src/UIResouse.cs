/*============= 游戏资源加载器 ================*/
using System;
using System.Collections.Generic;
using Game.Res;
using UnityBase.Res;
using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// Loads UI prefabs, atlases and textures through GI.resMgr and pairs each load with AddResRefer
/// calls. For each panel path, it records which extra bundles that panel pulled in, so
/// UnLoadUIPrefab can release them as well.
/// </summary>
public class UIResouse
{
    #region 面板资源

    /// <summary>
    /// Maps a panel path to the atlas and texture bundles requested for it. Each bundle is listed
    /// at most once per panel and gets one reference on that panel's behalf.
    /// </summary>
    static Dictionary<string, List<string>> panelDependElse = new Dictionary<string, List<string>>();
    /// <summary>
    /// 获取Ui面板
    /// </summary>
    public static GameObject LoadUIPrefab(string path, int layer, Transform parent)
    {
        if (string.IsNullOrEmpty(path)) return null;
        GameObject obj = null;
        //1.1添加自身资源引用
        AbData abData = null;
        // Lookups in the resource manager use the lowercased path, so callers may pass any case.
        abData = GI.resMgr.Load<AbData>(path.ToLower());
        // The panel bundle and every bundle named by GetDepends each get one AddResRefer.
        // UnLoadUIPrefab must later be called with the same path to make the matching
        // RemoveResRefer calls.
        abData.AddResRefer();
        //1.2添加依赖资源引用
        string[] depends = GI.resMgr.GetDepends(abData);
        if (depends != null)
        {
            for (int i = 0; i < depends.Length; i++)
                GI.resMgr.GetResData(depends[i]).AddResRefer();
        }
        obj = abData.GetSubObj<GameObject>(null);
        // Layer 0 with no parent returns a bare instance. Otherwise InitPanel attaches it to the
        // given parent or to a UIRoot layer root.
        if (layer == 0 && parent == null)
        {
            return GameObject.Instantiate(obj);
        }
        else
        {
            var go = GameObject.Instantiate(obj);
            return InitPanel(go, layer, parent);
        }
    }

    static GameObject InitPanel(GameObject go, int layer, Transform parent)
    {
        // The RectTransform values are saved first because reparenting and resetting the transform
        // may change them. Restoring them afterwards keeps the prefab's anchors, size and offsets
        // as authored.
        RectTransform rt = go.transform as RectTransform;
        //获取原有坐标信息
        Vector2 anchoredPosition = rt.anchoredPosition;
        Vector3 anchoredPosition3D = rt.anchoredPosition3D;
        Vector2 anchorMax = rt.anchorMax;
        Vector2 anchorMin = rt.anchorMin;
        Vector2 pivot = rt.pivot;
        Vector2 sizeDelta = rt.sizeDelta;
        Vector2 offsetMin = rt.offsetMin;
        Vector2 offsetMax = rt.offsetMax;
        // With no parent given, layers 1 to 4 select lowRoot, normalRoot, popRoot or tipsRoot. Any
        // other layer leaves parent null.
        if (parent == null)
        {
            UIRoot roor = UIRoot.Instance;
            if (layer == 1) parent = roor.lowRoot.transform;
            else if (layer == 2) parent = roor.normalRoot.transform;
            else if (layer == 3) parent = roor.popRoot.transform;
            else if (layer == 4) parent = roor.tipsRoot.transform;
        }
        go.SetParent(parent);
        go.SetLocalPosition(0, 0, 0);
        go.SetLocalRotation(0, 0, 0);
        go.SetLocalScale(1);
        //还原
        rt.offsetMin = offsetMin;
        rt.offsetMax = offsetMax;
        rt.anchoredPosition = anchoredPosition;
        rt.anchoredPosition3D = anchoredPosition3D;
        rt.anchorMax = anchorMax;
        rt.anchorMin = anchorMin;
        rt.pivot = pivot;
        rt.sizeDelta = sizeDelta;
        return go;
    }

    /// <summary>
    /// 释放Ui资源
    /// </summary>
    public static void UnLoadUIPrefab(string path)
    {
        if (string.IsNullOrEmpty(path))
            return;
        //1.1移除自身资源引用
        GI.resMgr.GetResData(path.ToLower()).RemoveResRefer();
        //1.2移除依赖
        string[] depends = GI.resMgr.GetDepends(GI.resMgr.GetResData(path.ToLower()));
        List<string> elseDepends;
        if (depends != null)
        {
            for (int i = 0; i < depends.Length; i++)
                GI.resMgr.GetResData(depends[i]).RemoveResRefer();
        }
        //2.移除该面板引用的其它资源
        if (panelDependElse.TryGetValue(path, out elseDepends))
        {
            for (int i = 0; i < elseDepends.Count; i++)
                GI.resMgr.GetResData(elseDepends[i]).RemoveResRefer();
            panelDependElse.Remove(path);
        }
    }
    #endregion 面板资源

    #region 外部资源引用

    /// <summary>
    /// 获取图集Sprite
    /// <param name="atlasName">图集名称</param>
    /// <param name="spriteName">sprite名称不带尾缀</param>
    /// <param name="panelPath">图集资源被面板引用的面板路径，为null则是由公用资源引用</param>
    /// </summary>
    public static void GetAtlasSprite(string atlasName, string spriteName, string panelPath, Action<SpriteAtlas> endFunc)
    {
        if (string.IsNullOrEmpty(atlasName) || string.IsNullOrEmpty(spriteName))
            return;
        SpriteAtlas atlas = null;
        // The bundle name comes from atlasName; for example, "Icons" becomes
        // "ui/spriteatlas/icons". spriteName is only checked for being empty, and endFunc receives
        // the whole atlas.
        string bundle = "UI/SpriteAtlas/" + atlasName;
        bundle = bundle.ToLower();
        AbData abData = GI.resMgr.Load<AbData>(bundle, (( resData ) =>
        {
            atlas = (resData as AbData).GetSubObj<SpriteAtlas>();
            endFunc(atlas);
        }), false);
        // With a panel path, the bundle is referenced only the first time that panel asks for it.
        // Without one, every call adds a shared reference that is not tied to any panel.
        if (!string.IsNullOrEmpty(panelPath))
        {
            List<string> depends;
            if (panelDependElse.TryGetValue(panelPath, out depends))
            {
                if (!depends.Contains(bundle))
                {
                    depends.Add(bundle);
                    abData.AddResRefer();
                }
            }
            else
            {
                depends = new List<string>();
                depends.Add(bundle);
                panelDependElse[panelPath] = depends;
                abData.AddResRefer();
            }
        }
        else
        {
            abData.AddResRefer();
        }
    }

    /// <summary>
    /// 获取图集Texture
    /// <param name="texName">图集名称</param>
    /// <param name="panelPath">图集资源被面板引用的面板路径，为null则是由公用资源引用</param>
    /// </summary>
    public static void GetAtlasTexture(string texName, string panelPath, Action<Texture2D> endFunc)
    {
        if (string.IsNullOrEmpty(texName))
            return;
        Texture2D texture = null;
        // The asset path is built as "UI/Texture/<texName>.png" and resolved to a bundle through
        // GetAbAssetNode. An unknown path returns without calling endFunc.
        string path = "UI/Texture/" + texName + ".png";
        if (!path.EndsWith(".png"))
            path += ".png";
        AbAssetNode node = GI.resMgr.GetAbAssetNode(path);
        if (node != null)
        {
            AbData abData = GI.resMgr.Load<AbData>(node.bundleUrl, ((resData) =>
            {
                // The texture is fetched by node.assetName, while panel tracking uses
                // node.bundleUrl. Textures that share a bundle therefore count as one dependency
                // per panel.
                texture = (resData as AbData).GetSubObj<Texture2D>(node.assetName);
                endFunc(texture);
            }), true);
            if (!string.IsNullOrEmpty(panelPath))
            {
                List<string> depends;
                if (panelDependElse.TryGetValue(panelPath, out depends))
                {
                    if (!depends.Contains(node.bundleUrl))
                    {
                        depends.Add(node.bundleUrl);
                        abData.AddResRefer();
                    }
                }
                else
                {
                    depends = new List<string>();
                    depends.Add(node.bundleUrl);
                    panelDependElse[panelPath] = depends;
                    abData.AddResRefer();
                }
            }
            else
            {
                abData.AddResRefer();
            }
        }
    }
    #endregion
}
