/*
 * Holds the request and reply types for the HTTP API. Each Action class passes its fixed path to
 * ActionBase, builds its form from its public send fields in pack and reads the reply in unPack,
 * mostly by handing the full reply text to LitJson's JsonMapper. The Ack classes and RespondBase
 * are plain field sets for that mapping, so their field names must stay equal to the JSON keys.
 * Form keys are written out per action and differ in spelling and case between actions, so they
 * must be copied exactly.
 */
using System;
using LitJson;
using UnityEngine;

/// <summary>
/// Shared reply envelope; data is a plain string that ActionRegister and ActionForgetpwd read
/// directly rather than a nested object.
/// </summary>
public class RespondBase
{
    public string action;
    public string code;
    public string data;
}

/// <summary>
/// Common reply base; error is set from a top-level error key in the reply.
/// </summary>
public class BaseAck
{
    public string error;
}
/// <summary>
/// User record carried as userData by CheckAck and LoginAck.
/// </summary>
public class PlayerDataAck
{
    public int ID;
    public string User;
    public int VipLvl;
    public int Coin;
    public string Custom;
    public string Collect;
    public int VipTime;
    public int PushTime;
    public int CurDayPushTime;
}
public class CheckAck : BaseAck
{
    public PlayerDataAck userData;
}
public class LoginAck : BaseAck
{
    public PlayerDataAck userData;
    public int rewardCoin;
}
/// <summary>
/// Reply of /addscan and /getscan: a single count.
/// </summary>
public class ScanAck
{
    public int count;
}

public class ProductAck : BaseAck
{
    public string custom;
}

public class OssSignAck : BaseAck
{
    public string signUrl;
    public string serverFileName;
}
public class AppVersionAck
{
    public int iosVersion;
    public int androidVersion;
    public string iosUrl;
    public string androidUrl;
}

/// <summary>
/// ActionID is the request path. pack fills Param before sending. NetHttp sets unPackData (the
/// answer read as the RespondBase envelope) and respondSucess (its code is NETSUCCESS) before unPack.
/// </summary>
public class ActionBase
{
    public string ActionID = null;
    public WWWForm Param = null;
    public RespondBase unPackData = null;
    public bool respondSucess = false;
    /// <summary>
    /// Every subclass calls this with a fixed path, so each action type always targets one path.
    /// </summary>
    public ActionBase(string id)
    {
        ActionID = id;
    }
    /// <summary>
    /// Both base hooks are empty; overrides call them first and then do all the work themselves.
    /// </summary>
    public virtual void pack()
    {
    }
    public virtual void unPack(string jsonData)
    {
    }
}

public class ActionRegister : ActionBase
{
    public ActionRegister()
        : base("/users/register")
    {
      
    }
    public string sendUserName;
    public string sendPassWord;
    public string sendMail;
    public string sendQuest1;
    public string sendAnswer1;
    public string sendQuest2;
    public string sendAnswer2;

    public string SessionID { get; set; }
    /// <summary>
    /// Every pack creates a new WWWForm, so packing again replaces the previous fields rather than
    /// adding to them.
    /// </summary>
    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("user",sendUserName);
        Param.AddField("pwd", sendPassWord);
        Param.AddField("mail", sendMail);
        Param.AddField("quest1", sendQuest1);
        Param.AddField("answer1", sendAnswer1);
        Param.AddField("quest2", sendQuest2);
        Param.AddField("answer2", sendAnswer2);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        // Reads the session from the envelope's data string, not from jsonData, so unPackData must
        // be set before unPack is called.
        SessionID = unPackData.data;
    }
}

public class ActionCode : ActionBase
{
    public ActionCode()
        : base("/reqcode")
    {
    }
    public string sendUserName;

    public BaseAck ackData { get; set; }

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("user",sendUserName);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        // Parses the full reply text; only the error key is kept, since BaseAck has no other
        // field.
        ackData = JsonMapper.ToObject<BaseAck>(jsonData);
    }
}

public class ActionLogin : ActionBase
{
    public ActionLogin()
        : base("/login")
    {
    }
    public string sendUserName;
    public string sendCode;
    public int sendAuto;

    public LoginAck ackData { get; set; }

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("user", sendUserName);
        Param.AddField("code", sendCode);
        // The int overload of AddField sends sendAuto as decimal text.
        Param.AddField("auto", sendAuto);
        // Login and verify also send SystemInfo.deviceUniqueIdentifier under the key deviceId.
        Param.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = JsonMapper.ToObject<LoginAck>(jsonData);     
    }
}

public class ActionForgetpwd : ActionBase
{
    public ActionForgetpwd()
        : base("/users/forgetpwd")
    {
    }
    public string sendUserName;

    /// <summary>
    /// Set only by a successful unPack whose data has at least two parts.
    /// </summary>
    public string quest1 { get; set; }
    public string quest2 { get; set; }

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("user", sendUserName);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        Debug.Log(unPackData.data);
        if (respondSucess)
        {
            // data is split on '|': for "a|b" quest1 becomes a and quest2 b, parts after the
            // second are ignored, and with fewer than two parts both keep their previous values
            // (null on a new instance). Nothing is read when the reply failed.
            string[] dataSplit = unPackData.data.Split('|');
            if (dataSplit.Length > 1)
            {
                quest1 = dataSplit[0];
                quest2 = dataSplit[1];
            }
        } 
    }
}
public class ActionCommitanswer : ActionBase
{
    public ActionCommitanswer()
        : base("/users/commitanswer")
    {

    }
    public string sendUserName;
    public string sendAnswer1;
    public string sendAnswer2;
    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("user", sendUserName);
        Param.AddField("answer1", sendAnswer1);
        Param.AddField("answer2", sendAnswer2);
    }
    public override void unPack(string jsonData)
    {
        // Nothing is parsed; callers read the outcome from respondSucess and unPackData.
        base.unPack(jsonData);
    }
}
public class ActionResetPassword : ActionBase
{
    public ActionResetPassword()
        : base("/users/changepwd")
    {

    }
    public string sessionid;
    public string pwd;

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        // The session id goes under the form key user, the same key other actions use for a user
        // name.
        Param.AddField("user", sessionid);
        Param.AddField("pwd", pwd);
    }
    public override void unPack(string jsonData)
    {
        // As with ActionCommitanswer, only the envelope carries the result.
        base.unPack(jsonData);
    }
}
public class ActionVerify : ActionBase
{

    public ActionVerify()
        : base("/verify")
    {

    }

    public int sendSessionId;

    public CheckAck ackData { get; set; }

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("uid", sendSessionId);
        Param.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        // Parsed as CheckAck: the error key plus userData.
        ackData = JsonMapper.ToObject<CheckAck>(jsonData);   
    }
}

public class ActionCollect : ActionBase
{
    public ActionCollect()
        : base("/collect")
    {

    }

    public int sendUid;
    public int sendProductId;
    public bool sendAdd;

    public CheckAck ackData { get; set; }

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("uid", sendUid);
        Param.AddField("productId", sendProductId);
        // The flag is sent as the text true or false.
        Param.AddField("add", sendAdd ? "true" : "false");
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = JsonMapper.ToObject<CheckAck>(jsonData);
    }
}

public class ActionDelMyQiPai : ActionBase
{
    public ActionDelMyQiPai()
        : base("/custom")
    {

    }

    public int sendSessionId;
    public string sendCustomID;
    public bool sendAdd;

    public CheckAck ackData { get; set; }

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("uid", sendSessionId);
        // /custom reuses the collect keys, but productId carries the string sendCustomID here.
        Param.AddField("productId", sendCustomID);
        Param.AddField("add", sendAdd ? "true" : "false");
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = JsonMapper.ToObject<CheckAck>(jsonData);
    }
}

public class ActionAddScan : ActionBase
{
    public string sendProductId;
    public ScanAck ackData;
    public ActionAddScan()
        : base("/addscan")
    {

    }
    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        // The key is productID with a capital D, unlike productId in ActionCollect; both scan
        // actions use it.
        Param.AddField("productID", sendProductId);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = JsonMapper.ToObject<ScanAck>(jsonData);
    }
}

public class ActionGetScan : ActionBase
{
    public string sendProductId;
    public ScanAck ackData;
    public ActionGetScan()
        : base("/getscan")
    {

    }
    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("productID", sendProductId);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = JsonMapper.ToObject<ScanAck>(jsonData);
    }
}
public class ActionVipVerify : ActionBase
{
    public ActionVipVerify()
        : base("/verifycode")
    {
    }

    public int sessionid;
    public string code;
    public CheckAck ackData { get; set; }
    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("uid", sessionid);
        Param.AddField("code", code);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = JsonMapper.ToObject<CheckAck>(jsonData);   
    }
}
public class ActionShare : ActionBase
{
    public ActionShare()
        : base("/share")
    {
    }

    public int uid;
    public CheckAck ackData { get; set; }
    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("uid", uid);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = JsonMapper.ToObject<CheckAck>(jsonData);
    }
}

public class ActionUsePt : ActionBase
{
    public ActionUsePt()
        : base("/usept")
    {

    }
    public int sessionid;
    public EType useType;

    public CheckAck ackData { get; set; }

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("uid", sessionid);
        // EType goes out as its position in the enum, none 0 and vipRes 1 through share 8, so
        // reordering or inserting members changes the number sent.
        Param.AddField("useType", (int)useType);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = JsonMapper.ToObject<CheckAck>(jsonData);   
    }

    /// <summary>
    /// 应用操作类型
    /// </summary>
    public enum EType
    {
        /// <summary>
        /// 无
        /// </summary>
        none,
        /// <summary>
        /// 开通VIP资源
        /// </summary>
        vipRes,
        /// <summary>
        /// 绿幕3D
        /// </summary>
        greenPic3d,
        /// <summary>
        /// 绿幕视频
        /// </summary>
        greenVideo,
        /// <summary>
        /// 背景贴图扫描
        /// </summary>
        bdPic,
        /// <summary>
        /// 背景3D
        /// </summary>
        bd3d,
        /// <summary>
        /// 兑换月VIP时长
        /// </summary>
        changeVipMonth,
        /// <summary>
        /// 兑换季VIP时长
        /// </summary>
        changeVipYear,
        /// <summary>
        /// 分享二维码
        /// </summary>
        share,
    }
}
public class ActionProduct : ActionBase
{
    public ActionProduct()
        : base("/product")
    {
    }
    public string sendUid;
    public int sendUploadType;
    /// <summary>
    /// sendProductType, sendShowInList and sendVip are private with fixed values 13, 1 and 1, so
    /// every product request sends them unchanged.
    /// </summary>
    private int sendProductType = 13;  //作品类型

    public string sendTitle;
    public string sendIntro;
    public AppDefine.ELocalType sendFileType;
    public string sendPreviewTex;
    private int sendShowInList = 1;
    public string sendFileName;

    public int sendWidth;
    public int sendHeight;

    private int sendVip = 1;
    public string sendUser;

    public ProductAck ackData { get; set; }

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("uid", sendUid);
        Param.AddField("uploadType", sendUploadType);
        Param.AddField("ProductType", sendProductType);
        Param.AddField("Title", sendTitle);
        Param.AddField("Intro", sendIntro);
        // ELocalType is sent as its integer value.
        Param.AddField("FileType",(int) sendFileType);
        Param.AddField("PreviewTex", sendPreviewTex);
        Param.AddField("ShowInList", sendShowInList);
        Param.AddField("FileName", sendFileName);

        Param.AddField("Width", sendWidth);
        Param.AddField("Height", sendHeight);

        Param.AddField("Vip", sendVip);
        Param.AddField("user", sendUser);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        // Mapped to ProductAck, so both the custom key and error are read.
        ackData = JsonMapper.ToObject<ProductAck>(jsonData);
    }
}


public class ActionIosIap : ActionBase
{
    public ActionIosIap()
        : base("/iosiap")
    {
    }

    public string sendUsrName;
    public string sendReceipt;
    public CheckAck ackData { get; set; }
    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        // The user name and receipt go under the keys usr and recipt, spelled differently from the
        // user key used by other actions.
        Param.AddField("usr", sendUsrName);
        Param.AddField("recipt", sendReceipt);
    }
    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = JsonMapper.ToObject<CheckAck>(jsonData);
    }
}
