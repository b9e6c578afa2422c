/*
 * Asks the osssign endpoint to sign a file name: set sendFileName before pack copies it into the
 * form, and unPack maps the JSON reply into ackData.
 */
using UnityEngine;

public class ActionOssSignUrl : ActionBase
{
    public string sendFileName;
    public OssSignAck ackData { get; set; }
    public ActionOssSignUrl() : base("/osssign")
    {
    }
    public override void pack()
    {
        base.pack();
        Param = new WWWForm();
        Param.AddField("fileName", sendFileName);
    }

    public override void unPack(string jsonData)
    {
        base.unPack(jsonData);
        ackData = LitJson.JsonMapper.ToObject<OssSignAck>(jsonData);
    }
}
