/*
 * Loads assets by file name, from a local copy when one exists and otherwise from the network,
 * then saves the download. Requests for a name that is still loading are queued in m_LoadRequests,
 * so one load serves all of them. The result goes into m_LoadedAssetBundles as an AssetBundleInfo.
 * OnLoadAsset then calls every queued callback and adds one reference per queued request.
 * UnloadAssetBundleInternal removes a reference and releases the entry when the count reaches
 * zero. ClearAllCache ignores counts and removes everything listed in the client config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Loaded assetBundle contains the references count which can be used to
// unload dependent assetBundles automatically.
public class AssetBundleInfo
{
    /// <summary>
    /// Set only for Prefab loads; Texture and Txt loads keep m_Bytes instead, and Video entries
    /// hold neither.
    /// </summary>
    public AssetBundle m_AssetBundle;
    public int m_ReferencedCount;
    public byte[] m_Bytes;
    private Texture2D m_Tex;
    public AssetBundleInfo(AssetBundle assetBundle, byte[] bytes)
    {
        m_AssetBundle = assetBundle;
        m_Bytes = bytes;
        m_ReferencedCount = 0;
    }

    /// <summary>
    /// The texture is built once from m_Bytes and cached; later calls return it whatever width and
    /// height they pass, and LoadImage resizes it to the image anyway.
    /// </summary>
    public Texture2D GetTexture(int width, int height)
    {
        if (m_Tex == null)
        {
            m_Tex = new Texture2D(width, height);
            m_Tex.LoadImage(m_Bytes);
            m_Tex.Apply();
        }
        return m_Tex;
    }

    /// <summary>
    /// Unload(true) also destroys objects already loaded from the bundle, so nothing taken from it
    /// should still be in use.
    /// </summary>
    public void Release()
    {
        if (m_Tex != null)
        {
            UnityEngine.Object.Destroy(m_Tex);
        }
        m_Tex = null;
        m_Bytes = null;
        if (m_AssetBundle != null)
        {
            m_AssetBundle.Unload(true);
        }
        m_AssetBundle = null;
    }
}

public class ResManager : MonoBehaviour
{
    public enum AssetType
    { 
        Prefab,
        Texture,
        Video,
        Txt,
    }
    /// <summary>
    /// Checked only during Video and Prefab downloads; the first download that sees it aborts and
    /// resets it, so one stop request cancels one download.
    /// </summary>
    public bool StopAllLoad { get; set; }

    /// <summary>
    /// Shared by all loads and replaced by each LoadProductInfo call, so progress goes to the most
    /// recent caller.
    /// </summary>
    Action<float> m_DownLoadProcess;

    // Assetbundles cache.
    private Dictionary<string, AssetBundleInfo> m_LoadedAssetBundles = new Dictionary<string, AssetBundleInfo>();
    // AssetBundle load request. AB名为Key，
    private Dictionary<string, List<LoadAssetRequest>> m_LoadRequests = new Dictionary<string, List<LoadAssetRequest>>();

    void Start()
    {
    }

    AssetPath mAssetPath = new AssetPath();
    /// <summary>
    /// Model files load as prefabs with IgnorePlatform false; every other FileType goes through
    /// LoadVideo. The returned AssetInfo carries the name needed to unload later.
    /// </summary>
    public AssetInfo LoadProductInfo(GameConfigInfo.ProductInfo info,Action<float> downloadProcess, Action<AssetBundleInfo> func)
    {
        m_DownLoadProcess = downloadProcess;
        AssetInfo assetInfo = new AssetInfo();
        assetInfo.FileName = info.GetFileName();
        AppDefine.ELocalType et = (AppDefine.ELocalType)info.FileType;
        switch(et)
        {
            case AppDefine.ELocalType.Model:
                assetInfo.IgnorePlatform = false;
                LoadPrefab(assetInfo, func);
                break;
            default:
                LoadVideo(assetInfo, func);
                break;
        }
        return assetInfo;
    }

    // 加载Prefab文件
    public void LoadPrefab(AssetInfo assetInfo, Action<AssetBundleInfo> func)
    {
        LoadAsset(AssetType.Prefab, assetInfo, func);
    }

    // 加载Json文件
    public void LoadTxt(AssetInfo assetInfo, Action<AssetBundleInfo> func)
    {
        LoadAsset(AssetType.Txt, assetInfo, func);
    }

    // 加载Texture文件
    public void LoadTexture(AssetInfo assetInfo, Action<AssetBundleInfo> func)
    {
        LoadAsset(AssetType.Texture, assetInfo, func);
    }

    // 加载Video文件
    public void LoadVideo(AssetInfo assetInfo, Action<AssetBundleInfo> func)
    {
        LoadAsset(AssetType.Video, assetInfo, func);
    }

    string GetAssetBundleName(AssetInfo assetInfo)
    {
        return assetInfo.FileName;
    }

    void LoadAsset(AssetType assetType, AssetInfo assetInfo, Action<AssetBundleInfo> action)
    {
        string abName = assetInfo.FileName;

        LoadAssetRequest request = new LoadAssetRequest();
        request.assetType = assetType;
        request.assetName = abName;
        request.sharpFunc = action;

        List<LoadAssetRequest> requests = null;
        // Only the first request for a name starts a load; later ones join its list. Two
        // LoadPrefab calls for "a" before it finishes mean one download, both callbacks get the
        // same info, and the count becomes 2. The first request's asset type decides how the file
        // is stored.
        if (!m_LoadRequests.TryGetValue(abName, out requests))
        {
            requests = new List<LoadAssetRequest>();
            requests.Add(request);
            m_LoadRequests.Add(abName, requests);
            StartCoroutine(OnLoadAsset(assetType, assetInfo));
        }
        else
        {
            requests.Add(request);
        }
    }

    IEnumerator OnLoadAsset(AssetType assetType, AssetInfo assetInfo)
    {
        string abName = GetAssetBundleName(assetInfo);
        List<LoadAssetRequest> list = null;

        // A name already cached skips the load and is handed out again, with one more reference
        // per request.
        AssetBundleInfo bundleInfo = GetLoadedAssetBundle(abName);
        if (bundleInfo == null)
        {
            // The inner iterator is stepped by hand, one frame per step, so its completion is
            // known before the cache is checked again.
            var itor = OnLoadAssetBundle(assetType, assetInfo);
            while(itor.MoveNext())
            {
                yield return null;
            }
            bundleInfo = GetLoadedAssetBundle(abName);
            if(bundleInfo == null)
            { //加载失败
                // On failure every waiting callback gets null, and the list is removed so a later
                // request for the same name starts a fresh load.
                if(m_LoadRequests.TryGetValue(abName, out list))
                {
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if(list[i].sharpFunc != null)
                            {
                                list[i].sharpFunc(null);
                                list[i].sharpFunc = null;
                            }
                        }
                    }
                }
                m_LoadRequests.Remove(abName);
                Debug.LogError("OnLoadAsset LogError--->>>" + abName);
                yield break;
            }
        }

        if(!m_LoadRequests.TryGetValue(abName, out list))
        {//已经Cancel
            m_LoadRequests.Remove(abName);
            yield break;
        }
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].sharpFunc != null)
                {
                    list[i].sharpFunc(bundleInfo);
                    list[i].sharpFunc = null;
                }
                // The count rises for each queued request, including ones whose callback was
                // already cleared.
                bundleInfo.m_ReferencedCount++;
            }
        }
        m_LoadRequests.Remove(abName);
    }

    /// <summary>
    /// Only the file's existence is checked; an outdated or partial local file is still used.
    /// </summary>
    private bool NeedDown( AssetInfo assetInfo)
    {
        string localPath = mAssetPath.GetLocalPath(assetInfo);

        bool needDown = false;
        if (!System.IO.File.Exists(localPath))
        {
            needDown = true;
        }
        return needDown;
    }
    private IEnumerator OnLoadAssetBundle(AssetType assetType, AssetInfo assetInfo)
    {
        string localPath = mAssetPath.GetLocalPath(assetInfo);
        bool needDown = NeedDown(assetInfo);
        string wwwPath = mAssetPath.GetLocalWWWPath(assetInfo);
        if(needDown)
        {
            wwwPath = mAssetPath.GetNetPath(assetInfo);
            if (assetInfo.NeedRandTick)
            {
                // Appends the current tick count as a query string so each download gets a
                // distinct URL.
                wwwPath = wwwPath + "?v=" + System.DateTime.Now.Ticks.ToString();
            }
        }

        using (WWW www = new WWW(wwwPath))
        {
            while (!www.isDone)
            {
                if( assetType == AssetType.Video || assetType == AssetType.Prefab)
                {
                    // Entered when a progress callback exists or a stop is requested; the stop is
                    // handled before any progress call.
                    if (m_DownLoadProcess != null || StopAllLoad)
                    {
                        var p = www.progress;
                        if (StopAllLoad)
                        {
                            Debug.Log("stop download :" + wwwPath);
                            StopAllLoad = false;//还原状态
                            // Leaving without a cache entry makes OnLoadAsset take its failure
                            // path, so waiting callbacks receive null.
                            www.Dispose();
                            yield break;
                        }
                        m_DownLoadProcess(p);
                    }
                }
                yield return null;
            }
            // Only logged; with no cache entry added, the failure shows up in OnLoadAsset.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("OnLoadAssetBundle error:" + www.error+";;;;;;url" + wwwPath);
            }
            else
            {
                string abName = GetAssetBundleName(assetInfo);
                if (assetType == AssetType.Prefab)
                {
                    m_LoadedAssetBundles.Add(abName, new AssetBundleInfo(www.assetBundle, null));
                }
                else if (assetType == AssetType.Video)
                {
                    m_LoadedAssetBundles.Add(abName, new AssetBundleInfo(null, null));
                }
                else
                {
                    m_LoadedAssetBundles.Add(abName, new AssetBundleInfo(null, www.bytes));
                }
                if (needDown)
                {
                    // Only downloaded data is saved, so the next load of this name reads the local
                    // file instead of the network.
                    SaveFile(www.bytes, localPath);
                }
            }
        }
    }

    AssetBundleInfo GetLoadedAssetBundle(string abName)
    {
        AssetBundleInfo bundle = null;
        m_LoadedAssetBundles.TryGetValue(abName, out bundle);
        return bundle;
    }


    /// <summary>
    /// Deletes any existing file first, then writes the bytes into a new file.
    /// </summary>
    void SaveFile(byte[] bytes, string path)
    {
        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
        System.IO.FileStream s = new System.IO.FileStream(path, System.IO.FileMode.Create);
        s.Write(bytes, 0, bytes.Length);
        s.Close();
    }

    public void UnloadAssetBundle(AssetInfo assetInfo)
    {
        string abName = GetAssetBundleName(assetInfo);
        UnloadAssetBundleInternal(abName);

    }

    public void UnloadAssetBundleInternal(string abName)
    {
        AssetBundleInfo bundle = GetLoadedAssetBundle(abName);
        if (bundle == null) return;

        // Names not loaded are ignored; the entry is released and removed only when the count
        // reaches exactly zero.
        if (--bundle.m_ReferencedCount == 0)
        {
            bundle.Release();
            m_LoadedAssetBundles.Remove(abName);
        }
    }

    /// <summary>
    /// Releases at once whatever the reference count, so holders of this AssetBundleInfo are left
    /// with an emptied object.
    /// </summary>
    private void UnLoadAssetBundleImmediate(AssetInfo assetInfo)
    {
        string abName = GetAssetBundleName(assetInfo);
        AssetBundleInfo bundle = GetLoadedAssetBundle(abName);
        if (bundle == null) return;
        bundle.Release();
        m_LoadedAssetBundles.Remove(abName);
    }

    public void DeleteFile(AssetInfo assetInfo)
    {
        string localPath = mAssetPath.GetLocalPath(assetInfo);
        if (System.IO.File.Exists(localPath))
        {
            System.IO.File.Delete(localPath);
        }
    }

    public bool IsFileExit(AssetInfo assetInfo)
    {
        string localPath = mAssetPath.GetLocalPath(assetInfo);
        return System.IO.File.Exists(localPath);
    }

    /// <summary>
    /// 清除本地缓存
    /// </summary>
    public void ClearAllCache()
    {
        // Unloads and deletes every asset named in the client config; files not listed there stay
        // on disk. Both configs are cleared afterwards.
        var configs = GameManager.Instance.ClientConfig.ListAsset;
        var itor = configs.GetEnumerator();
        while (itor.MoveNext())
        {
            AssetInfo tempAssetInfo = new AssetInfo();
            tempAssetInfo.FileName = itor.Current.AssetName;
            UnLoadAssetBundleImmediate(tempAssetInfo);
            string localPath = mAssetPath.GetLocalPath(tempAssetInfo);
            if (System.IO.File.Exists(localPath))
            {
                System.IO.File.Delete(localPath);
            }
        }

        GameManager.Instance.ClientConfig.Clear();
        GameManager.Instance.CacheConfig.Clear();
    }

    // 加载请求体
    class LoadAssetRequest
    {
        public AssetType assetType;
        public string assetName;
        /// <summary>
        /// Set to null after it runs, so each request's callback fires at most once.
        /// </summary>
        public Action<AssetBundleInfo> sharpFunc;
    }
}
