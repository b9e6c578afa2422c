/*
 * Request for the check-update endpoint: pack posts a form with one fileName field, and unPack
 * maps the reply JSON into ackData.
 */
using UnityEngine;

public class ActionCheckUpdate : ActionBase
{
    public AppVersionAck ackData;
    public ActionCheckUpdate() : base("/checkupdate")
    {
    }

    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("fileName", "123");
    }

    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = LitJson.JsonMapper.ToObject<AppVersionAck>(jsonData);
    }
}
