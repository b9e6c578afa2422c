/*
 * Defines the record types of the static data stream. Each IData reads its fields from an
 * XQFileStream in a fixed order and exposes an ID, which StaticInfoMgr uses to key its
 * dictionaries. The read order is the file format, so fields must not be reordered.
 */
using System;

public interface IData
{
    UInt32 ID { get; }
    void Load(XQFileStream fs);
}

public class PrefabInfo : IData {

    public UInt32 ID { get; set; }
    public string Source { get; set; }

    public void Load(XQFileStream fs)
    {
        ID = fs.ReadUInt();
        Source = fs.ReadString();
    }
}

/// <summary>
/// After Source, the fields are read in this order: two scale values, two bytes, then width and
/// height.
/// </summary>
public class VideoInfo : IData {
    public UInt32 ID { get; set; }
    public string Source { get; set; }
    public UInt32 ScaleX { get; set; }
    public UInt32 ScaleY { get; set; }
    public Byte VideoType { get; set; }
    public Byte VideoInitOri { get; set; }
    public UInt32 Width { get; set; }
    public UInt32 Height { get; set; }

    public void Load(XQFileStream fs)
    {
        ID = fs.ReadUInt();
        Source = fs.ReadString();
        ScaleX = fs.ReadUInt();
        ScaleY = fs.ReadUInt();
        VideoType = fs.ReadByte();
        VideoInitOri = fs.ReadByte();
        Width = fs.ReadUInt();
        Height = fs.ReadUInt();
    }
}

//URL信息表
public class UrlInfo : IData {

    public UInt32 ID { get; set; }
    public string Url1 { get; set; }
    public string Url2 { get; set; }
    public string Url3 { get; set; }
    public string Url4 { get; set; }
    public string Url5 { get; set; }
    public string AdUrl { get; set; }
    public string MemberReward { get; set; }
    public string GetVipCode { get; set; }
    public string LocalHelp { get; set; }
    public string VipHelp { get; set; }
    public string LocalUpdate { get; set; }

    public string DouPai { get; set; }

    public void Load(XQFileStream fs)
    {
        ID = fs.ReadUInt();
        Url1 = fs.ReadString();
        Url2 = fs.ReadString();
        Url3 = fs.ReadString();
        Url4 = fs.ReadString();
        Url5 = fs.ReadString();
		
        // Url5 carries extra URLs packed with semicolons. For "a;b;c", Url5 becomes "a", AdUrl "b"
        // and MemberReward "c", and the later fields stay null. Without a semicolon, Url5 is kept
        // whole and no extra field is set.
        string[] split = Url5.Split(new char[]{';'}); 
		
        if (split.Length > 1)
        {
            Url5 = split[0];
            AdUrl = split[1];
        }
        if (split.Length > 2)
        {
            MemberReward = split[2];
        }
        if (split.Length > 3)
        {
            GetVipCode = split[3];
        }
        if (split.Length > 4)
        {
            LocalHelp = split[4];
        }
        if (split.Length > 5)
        {
            VipHelp = split[5];
        }
        if (split.Length > 6)
        {
            LocalUpdate = split[6];
        }
        if (split.Length > 7)
        {
            DouPai = split[7];
        }
    }
}
