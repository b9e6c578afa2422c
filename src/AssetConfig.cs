/*
 * Keeps a binary file of asset name and MD5 pairs in step with an in-memory linked list. The file
 * starts with a ushort record count, followed by records written by AssetCheckInfo.Save. Each
 * record remembers its start and end offsets, so AssetConfig.Save can overwrite a known record in
 * place, or bump the header count and append a new record after the last one. Init must set the
 * path before any load or save.
 */
using System.IO;
using System.Collections.Generic;

public class AssetCheckInfo
{
    private string m_strAssetName;//文件名称
    private string m_strMD5;//文件MD5
    private bool m_IsValid = false;

    public AssetCheckInfo()
    {

    }
    public AssetCheckInfo(string assetName, string md5)
    {
        m_strAssetName = assetName;
        m_strMD5 = md5;
    }

    /// <summary>
    /// Byte offsets of this record's start and end in the file, set by Save or Load; AssetConfig
    /// overwrites at BeginPos and appends the next record at LastPosition.
    /// </summary>
    public long BeginPos { get; set; }
    public long LastPosition { get; set; }
    public string AssetName { get { return m_strAssetName; } }
    public string MD5 { get { return m_strMD5; } }

    /// <summary>
    /// 保存到文件
    /// </summary>
    public void Save(XQFileStream fs)
    {
        BeginPos = fs.Position();
        fs.WriteString(m_strAssetName);
        fs.WriteString(m_strMD5);
        LastPosition = fs.Position();
    }

    /// <summary>
    /// 文件流读取
    /// </summary>
    public void Load(XQFileStream fs)
    {
        BeginPos = fs.Position();
        m_strAssetName = fs.ReadString();
        m_strMD5 = fs.ReadString();
        LastPosition = fs.Position();
    }

    public string Content()
    {
        return string.Format("{0}:{1}", m_strAssetName, m_strMD5);
    }
}

/// <summary>
/// 资源操作类
/// </summary>
public class AssetConfig
{
    private string m_strFilePath;
    private long m_LastPosition;
    /// <summary>
    /// List order matches record order in the file, which GetLastPosition relies on to find the end
    /// of the data.
    /// </summary>
    private System.Collections.Generic.LinkedList<AssetCheckInfo> m_linkedListInfo = new System.Collections.Generic.LinkedList<AssetCheckInfo>();

    /// <summary>
    /// 已经注册的资源
    /// </summary>
    public System.Collections.Generic.LinkedList<AssetCheckInfo> ListAsset
    {
        get
        {
            return m_linkedListInfo;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(string filePath)
    {
        m_strFilePath = filePath;
    }

    public void Clear()
    {
        m_linkedListInfo.Clear();
        SaveAll(new List<AssetCheckInfo>());
    }

    /// <summary>
    /// 加载资源配置
    /// </summary>
    public void LoadConfig()
    {
        if (File.Exists(m_strFilePath))
        {
            // Cleared first so a reload replaces the list; a missing file leaves the list as it
            // was.
            m_linkedListInfo.Clear();
            XQFileStream fs = new XQFileStream(m_strFilePath, true);//二进制读取
            // The finally block closes the stream even if a read fails partway, leaving the
            // records read so far in the list.
            try
            {
                ushort count = fs.ReadUShort();//首位是资源长度
                for (int i = 0; i < count; i++)
                {
                    AssetCheckInfo info = new AssetCheckInfo();
                    info.Load(fs);
                    m_linkedListInfo.AddLast(info);
                }
            }
            finally
            {
                fs.Close();
            }
        }
    }

    /// <summary>
    /// 保存(修改)资源
    /// </summary>
    /// <param name="info">资源检测信息</param>
    public void Save(AssetCheckInfo info)
    {
        // Matching is by asset name only: a hit overwrites the old record at its BeginPos and
        // swaps the node's value, while a miss bumps the count and appends.
        AssetCheckInfo assetInfo = GetAssetCheckInfo(info.AssetName);
        long position = 0;
        if (assetInfo != null)//之前有加载的资源，直接修改
        {
            System.Collections.Generic.LinkedListNode<AssetCheckInfo> node = m_linkedListInfo.Find(assetInfo);//需要修改的结点

            if (node != null)
            {
                position = node.Value.BeginPos;
                node.Value = info;
            }
        }
        else
        {
            // Called before AddLast, so UpdateCount still sees the old size; with an empty list it
            // writes 1 without reading the header and keeps the offset just past it as the first
            // append point.
            UpdateCount(true);
            position = GetLastPosition();
            m_linkedListInfo.AddLast(info);
        }

        XQFileStream fs = new XQFileStream(m_strFilePath, false);
        fs.Seek(position);
        info.Save(fs);
        fs.Close();
    }

    /// <summary>
    /// 链表中最后一个的位置
    /// </summary>
    private long GetLastPosition()
    {
        // With records loaded, the end of the last one is the append point; with none, the offset
        // saved by UpdateCount is used.
        if (m_linkedListInfo.Last != null && m_linkedListInfo.Last.Value != null)
        {
            return m_linkedListInfo.Last.Value.LastPosition;
        }
        return m_LastPosition;
    }

    /// <summary>
    /// 更新总数
    /// </summary>
    private void UpdateCount(bool add)
    {
        //修改保存总数
        XQFileStream fs = new XQFileStream(m_strFilePath, false);
        ushort count = 0;
        // An empty list means no count is read and counting starts from 0; with two records it
        // reads 2 and writes 3.
        if (m_linkedListInfo.Count > 0)
        {
            count = fs.ReadUShort();
        }
        fs.Seek(0);
        if (add)
        {
            count++;
        }
        else
        {
            count--;
        }
        fs.WriteUShort(count);
        if (count == 1)
        {
            //第0位保存总数
            m_LastPosition = fs.Position();
        }
        fs.Close();
    }

    /// <summary>
    /// 获取 资源检测信息
    /// </summary>
    public AssetCheckInfo GetAssetCheckInfo(string assetName)
    {
        foreach (AssetCheckInfo info in m_linkedListInfo)
        {
            if (info.AssetName.Equals(assetName))
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// 保存所有
    /// 整理下配置，将已经删除的文件清理掉
    /// </summary>
    public void SaveAll(List<AssetCheckInfo> listAsset)
    {
        // Deleting first means the rewrite leaves no bytes of longer old content behind.
        if (File.Exists(m_strFilePath))
        {
            File.Delete(m_strFilePath);
        }

        XQFileStream fs = new XQFileStream(m_strFilePath, false);

        // The count is stored as a ushort, so the header holds at most 65535; only the file is
        // rewritten, not m_linkedListInfo.
        fs.WriteUShort((ushort)listAsset.Count);

        foreach (AssetCheckInfo info in listAsset)
        {
            info.Save(fs);
        }
        fs.Close();
    }
}
