/*
 * Describes one asset by its relative file name, expected MD5 and platform flag, and reads or
 * writes those three fields through an XQFileStream in a fixed order.
 */
using System;
using Utility;
public class AssetInfo
{
    /// <summary>
    /// Defaults to true, so GetNetPath uses ResURL unless a loaded record or a caller sets it
    /// otherwise.
    /// </summary>
    private bool mIgnorePlatform = true;

    public AssetInfo()
    {
    }

    public string FileName { get; set; }

    public string MD5 { get; set; }

    public bool IgnorePlatform
    {
        get
        {
            return mIgnorePlatform;
        }
        set
        {
            mIgnorePlatform = value;
        }
    }

    public bool NeedRandTick = false;

    /// <summary>
    /// Reads the name, then the MD5, then the flag, the same order Save writes them in. A null
    /// stream leaves the object unchanged.
    /// </summary>
    public void Load(XQFileStream fs)
    {
        if (fs != null)
        {
            FileName = fs.ReadString();
            MD5 = fs.ReadString();
            fs.ReadBool(ref mIgnorePlatform);
        }
    }

    public void Save(XQFileStream fs)
    {
        if (fs != null)
        {
            fs.WriteString(FileName);
            fs.WriteString(MD5);
            fs.WriteBool(mIgnorePlatform);
        }
    }

    /// <summary>
    /// Only the last dot counts: "a.tar.gz" gives "a.tar". A dot in a folder name does not, so
    /// "dir.v/file" stays "dir.v/file".
    /// </summary>
    public string GetFileNameNoExtension()
    {
        string name = FileName;
        // With no dot the index is -1, which is never greater than LastIndexOf('/'), so the name
        // is returned whole.
        int index = FileName.LastIndexOf('.');
        if (index > FileName.LastIndexOf('/'))
        {
            name = FileName.Substring(0, index);
        }
        return name;
    }
}
