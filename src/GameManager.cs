/*
 * Process-wide holder that creates each manager the first time it is used. Most members are built
 * with new, and the config objects are initialised from files under AppDefine.ResDir. ResMgr is
 * different: it finds an existing ResManager component in the scene.
 */
using System;
using UnityEngine;

public class GameManager
{
	static GameManager sInstance = null;
	public static GameManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new GameManager();
			}
			return sInstance;
		}
	}

    UIMgr mUIMgr;
    public UIMgr UIMgr {
        get
        {
            if (mUIMgr == null)
            {
                mUIMgr = new UIMgr();
            }
            return mUIMgr;
        }
    }

    DataManager mDataMgr;
    public DataManager DataMgr
    {
        get
        {
            if (mDataMgr == null)
            {
                mDataMgr = new DataManager();
            }
            return mDataMgr;
        }
    }

    ResManager mResManager;
    public ResManager ResMgr
    {
        get
        {
            if (mResManager == null)
            {
                // If no ResManager exists in the scene this stays null, and the search runs again
                // on the next access.
                mResManager = UnityEngine.Object.FindObjectOfType<ResManager>();
            }
            return mResManager;
        }
    }

    AssetConfig mServerConfig;
    public AssetConfig ServerConfig
    {
        get
        {
            if (mServerConfig == null)
            {
                mServerConfig = new AssetConfig();
                // Server and client configs are both AssetConfig objects, loaded from different
                // files in the same directory.
                string localPath = AppDefine.ResDir + "servermd5.txt";
                mServerConfig.Init(localPath);
            }
            return mServerConfig;
        }
    }

    AssetConfig mClientConfig;
    public AssetConfig ClientConfig
    {
        get
        {
            if(mClientConfig == null)
            {
                mClientConfig = new AssetConfig();
                string localPath = AppDefine.ResDir + AppDefine.MD5File;
                mClientConfig.Init(localPath);
            }
            return mClientConfig;
        }
    }

    CacheConfig mCacheConfig;
    public CacheConfig CacheConfig
    {
        get
        {
            if (mCacheConfig == null)
            {
                mCacheConfig = new CacheConfig();
                // Loaded from its file only once; after that the same object is returned,
                // including after ResManager.ClearAllCache clears it.
                mCacheConfig.Init(AppDefine.ResDir + AppDefine.CacheFile);
            }
            return mCacheConfig;
        }
    }
}
