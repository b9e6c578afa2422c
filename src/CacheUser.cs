/*
 * Tracks which products each session has cached and persists the lists to one binary file.
 * CacheConfig holds the CacheUser objects and rewrites the whole file after each change made
 * through AddCache, DelCache or Clear. The file holds an int user count, then for each user the
 * session string, an int product count and an id and time uint pair per product. Removing products
 * through Clear or the two-argument DelCache also deletes their downloaded files and extracted
 * frame images through delFile. Init must set the path before Load or any save.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
public class CacheUser
{
    public string SessionID { get; set; }

    List<CacheProductData> mListProduct = new List<CacheProductData>();
    public List<CacheProductData> ListProduct
    {
        get
        {
            return mListProduct;
        }
    }

    /// <summary>
    /// Reads in the order Save writes: session, count, then id and time per product; entries are
    /// added to whatever the list already holds.
    /// </summary>
    public void Load(XQFileStream fs)
    {
        this.SessionID = fs.ReadString();
        int productDataCount = fs.ReadInt();
        for(int i = 0; i < productDataCount; ++i) {
            CacheProductData cachePd = new CacheProductData();
            cachePd.Id = fs.ReadUInt();
            cachePd.time = fs.ReadUInt();
            mListProduct.Add(cachePd);
        }
    }

    public void Save(XQFileStream fs)
    {
        fs.WriteString(this.SessionID);
        int productDataCount = mListProduct.Count;
        fs.WriteInt(productDataCount);
        for (int i = 0; i < productDataCount; ++i)
        {
            fs.WriteUInt(mListProduct[i].Id);
            fs.WriteUInt(mListProduct[i].time);
        }
    }

    public void DelAllProduct()
    {
        this.mListProduct.Clear();
    }

    /// <summary>
    /// Removes only the first matching entry; an unknown id leaves the list unchanged.
    /// </summary>
    public void DelProduct(uint productID)
    {
        int index = -1;
        for (int i = 0; i < mListProduct.Count; i++)
        {
            if (mListProduct[i].Id == productID)
            {
                index = i;
                break;
            }
        }

        if (index >= 0)
        {
            mListProduct.RemoveAt(index);
        }
    }

    /// <summary>
    /// Duplicate ids are ignored, so the stored time is that of the first add.
    /// </summary>
    public void AddProduct(uint productID)
    {
        if (HasProduct(productID) == false)
        {
            CacheProductData pd = new CacheProductData();
            pd.Id = productID;
            pd.time = AppDefine.TimeNowStamp;
            this.mListProduct.Add(pd);
        }
    }

    public bool HasProduct(uint productId)
    {
        for (int i = 0; i < mListProduct.Count; i++)
        {
            if (mListProduct[i].Id == productId)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Returns 0 when the product is not cached.
    /// </summary>
    public uint GetProductTime(uint productId) {
        for (int i = 0; i < mListProduct.Count; i++)
        {
            if (mListProduct[i].Id == productId)
            {
                return mListProduct[i].time;
            }
        }
        return 0;
    }

    public class CacheProductData {
        public uint Id;
        public uint time;
    }
}

public class CacheConfig
{
    string mPath;
    public void Init(string path)
    {
        mPath = path;
    }

    /// <summary>
    /// Returns the same fixed string every time, so Clear always works on that one user's entry.
    /// </summary>
    public string CacheSessionID
    {
        get
        {
            return "test";
        }
    }

    List<CacheUser> mListUser = new List<CacheUser>();

    /// <summary>
    /// Does nothing unless that session has an entry; otherwise deletes each product's files,
    /// empties the list, saves, deletes every .jpg in the persistent data folder and shows a tip.
    /// </summary>
    public void Clear()
    {
        CacheUser cu = this.GetUser(this.CacheSessionID);
        if (cu != null)
        {
            for (int i = 0; i < cu.ListProduct.Count; i++)
            {
                delFile(cu.ListProduct[i].Id);
            }


            cu.DelAllProduct();
            Save();

            string[] paths = Directory.GetFiles(Application.persistentDataPath, "*.jpg");
            for (int i = 0; i < paths.Length; i++)
            {
                File.Delete(paths[i]);
            }

            GameManager.Instance.UIMgr.tipInfo().showTip("缓存已清除！", Color.white, 1.5f);
        }
    }

    public void Load()
    {
        if (File.Exists(mPath))
        {
            XQFileStream fs = new XQFileStream(mPath, true);
            try
            {
                // Users are added without clearing mListUser; the finally block closes the stream
                // even if a read fails.
                int userCount = fs.ReadInt();
                for (int i = 0; i < userCount; i++)
                {
                    CacheUser user = new CacheUser();
                    user.Load(fs);
                    mListUser.Add(user);
                }
            }
            finally
            {
                fs.Close();
            }
        }
    }

    /// <summary>
    /// Exact match on session id; returns null when no user matches.
    /// </summary>
    public CacheUser GetUser(string sessionId)
    {
        CacheUser playerData = null;
        for (int i = 0; i < mListUser.Count; i++)
        {
            if (mListUser[i].SessionID.Equals(sessionId))
            {
                playerData = mListUser[i];
                break;
            }
        }
        return playerData;
    }

    public void AddCache(string sessionID,uint prodcutID)
    {
        // A null or empty id is ignored; otherwise the user is created on first use and the file
        // is rewritten.
        if (!string.IsNullOrEmpty(sessionID))
        {
            CacheUser user = GetUser(sessionID);
            if (user == null)
            {
                user = new CacheUser();
                user.SessionID = sessionID;
                mListUser.Add(user);
            }
            user.AddProduct(prodcutID);
            Save();
        }
    }

    public void DelCache(string sessionID,uint productID)
    {
        CacheUser data = GetUser(sessionID);
        if (data != null)
        {
            // delFile works from the product id alone, so the files are deleted even if this
            // user's list lacks the id.
            delFile(productID);
            data.DelProduct(productID);
            Save();
        }
    }

    /// <summary>
    /// Unlike the other overload and Clear, this empties the list without deleting any product
    /// files.
    /// </summary>
    public void DelCache(string sessionID)
    {
        CacheUser data = GetUser(sessionID);
        if (data != null)
        {
            data.DelAllProduct();
            Save();
        }
    }

    /// <summary>
    /// Products missing from the game config are skipped; otherwise the downloaded file and the
    /// frame images named after the product ID are deleted.
    /// </summary>
    private void delFile(uint productID) {
        GameConfigInfo.ProductInfo info = GameManager.Instance.DataMgr.Config.GetProduct(productID);
        if (info != null)
        {
            AssetInfo asset = new AssetInfo();
            asset.FileName = info.GetFileName();
            GameManager.Instance.ResMgr.DeleteFile(asset);

            MyPicPlayer.DeleteTex(info.ID + "");
        }
    }

    void Save()
    {
        // Deleting first lets the rewrite start from an empty file.
        if (File.Exists(mPath))
        {
            File.Delete(mPath);
        }

        int userCount = mListUser.Count;

        XQFileStream fs = new XQFileStream(mPath, false);
        fs.WriteInt(userCount);
        for (int i = 0; i < mListUser.Count; i++)
        {
            mListUser[i].Save(fs);
        }
        fs.Close();
    }
}
