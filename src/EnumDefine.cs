public enum EAssetType
{
    None,
    Texture,
    Prefab,
}

/// <summary>
/// 产品分类。The numbers are ProductInfo.ProductType in the catalogue.
/// </summary>
public enum EProductType
{
    None = 0,
    Shouye = 1,     //首页
    Tuijian = 2,    //推荐
    Texiao = 3,     //特效
    Zhaiwu = 4,     //舞蹈
    Kongbu = 5,     //奇幻
    Shengling = 6,  //萌物
    Qijing = 7,     //奇境
}

/// <summary>
/// 声音类型, one per VoiceControl source.
/// </summary>
public enum VoiceType
{
    takecam,
    download,
    scan,
    shibie,
    pt,
    vip,
}

public enum GyroType
{
    None,
    Gyro,
}
