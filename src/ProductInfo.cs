/*
 * Holds a product record read from an XQFileStream; this is a separate class from the ProductInfo
 * nested in GameConfigInfo. Load reads the fields strictly in stream order, which must match the
 * file layout, and then derives Code from the ID.
 */
using System;

public class ProductInfo : IData {

    public UInt32 ID { get; set; }
    public Byte ProductType { get; set; }
    public String Title { get; set; }
    public String Intro { get; set; }
    public String URL { get; set; }
    public Byte FileType { get; set; }
    public UInt32 FileID { get; set; }
    public String PreviewTex { get; set; }
    public Boolean ShowInList { get; set; }
    public String Sign { get; set; }
    public String URLSign { get; set; }
    public bool VipRes { get; set; }
    public String Code { get; set; }

    public  void Load(XQFileStream fs)
    {
        ID = fs.ReadUInt();
        ProductType = fs.ReadByte();
        Title = fs.ReadString();
        Intro = fs.ReadString();
        URL = fs.ReadString();
        FileType = fs.ReadByte();
        FileID = fs.ReadUInt();
        PreviewTex = fs.ReadString();
        bool showInList = false;
        fs.ReadBool(ref showInList);
        ShowInList = showInList;
        Sign = fs.ReadString();
        URLSign = fs.ReadString();
        // Any nonzero value marks a VIP resource.
        VipRes = fs.ReadUInt() == 0 ? false : true;
        this.Code = Utility.Util.GetCode((int)ID);
   }
}
