/*
 * Parses the static data blob into a product list, prefab and video records keyed by ID, and URL
 * records, then answers lookups on them. Products are sorted by descending ID. A product's
 * FileType and FileID select a prefab or video record, which supplies the source file name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProductInfoMgr : StaticInfoMgr, IDataMgr
{
	private List<ProductInfo> mListProductInfo = new List<ProductInfo>();
    private Dictionary<uint, PrefabInfo> mDicPrefabInfo = new Dictionary<uint, PrefabInfo>();
    private Dictionary<uint, VideoInfo> mDicVideoInfo = new Dictionary<uint, VideoInfo>();
    private List<UrlInfo> mUrlInfo = new List<UrlInfo>();

    public List<ProductInfo> ListProductInfo
    {
        get
        {
            return mListProductInfo;
        }
    }
    public UrlInfo UrlInfo
	{
		get
		{
			if (mUrlInfo.Count > 0)
				return mUrlInfo[0];
			else
				return null;
		}
	}

	public ProductInfo getProductInfo(uint id)
	{
		for (int index = 0; index < ListProductInfo.Count ; ++index)
		{
			if (ListProductInfo[index].ID == id)
			{
				return ListProductInfo[index];
			}
		}
		return null;
	}

    public ProductInfo GetRandProductInfo(int ignoreId = -1)
    {
        int r = 0;
		while (true)
		{
			r = UnityEngine.Random.Range(0, ListProductInfo.Count);
			// Keeps drawing random indices until one differs from ignoreId, does not hold ID 45
			// and is listed.
			if (r != ignoreId && ListProductInfo[r].ID != 45 && ListProductInfo[r].ShowInList)
			{
				break;
			}
		}
        return ListProductInfo[r];
    }

    public  void Load(byte[] bytes)
    {
        // A null array leaves every collection as it was.
        if (null == bytes)
        {
        }
        else
        {
            // Only the product list is cleared; prefab and video entries are overwritten by ID,
            // and URL records are appended.
            mListProductInfo.Clear();

            var fs = new XQFileStream();
            if (fs.Open(bytes))
            {
                // Sections are read in the fixed order products, prefabs, videos, URLs, because
                // each one follows the previous one in the stream.
                Load(mListProductInfo, fs);
                mListProductInfo.Sort((ProductInfo info1, ProductInfo info2) =>
                {
                    // Comparing info2 to info1 sorts the highest ID first.
                    return info2.ID.CompareTo(info1.ID);
                });
                Load(mDicPrefabInfo, fs);
                Load(mDicVideoInfo, fs);
                Load(mUrlInfo, fs);
            }

            fs.Close();
        }
    }

    public VideoInfo getVideoInfo(ProductInfo info)
    {
        VideoInfo tmp;
        mDicVideoInfo.TryGetValue(info.FileID, out tmp);
        return tmp;
    }
    public PrefabInfo getPrefabInfo(ProductInfo info)
    {
        PrefabInfo tmp;
        mDicPrefabInfo.TryGetValue(info.FileID, out tmp);
        return tmp;
    }
    public string getFileName(ProductInfo info)
    {
        // FileType 1 reads the prefab table and FileType 2 the video table; any other type, or a
        // FileID with no record, gives null.
        switch ((ProductType)info.FileType)
        {
            case ProductType.Prefab:
                if (mDicPrefabInfo.ContainsKey(info.FileID))
                {
                    return mDicPrefabInfo[info.FileID].Source;
                }
                break;
            case ProductType.Video:
                if (mDicVideoInfo.ContainsKey(info.FileID))
                {
                    return mDicVideoInfo[info.FileID].Source;
                }
                break;
        }

        return null;
    }
}
