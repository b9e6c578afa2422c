/*
 * Cuts a person out of a photo. Awake stores the component in _Instance and requests an access
 * token, and Init registers a callback that the next token response fires once. BodySeg keeps the
 * caller's callback and source texture in fields and posts the image file as base64. When the
 * answer arrives, BodySeg_Finished and BodySegData_Handle read those fields, so a second BodySeg
 * call made before the first returns replaces both. The returned label map is decoded, stretched
 * to the source size on the GPU and merged pixel by pixel, so only pixels where the mask is not
 * black keep their source colour.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using BestHTTP;
using BestHTTP.JSON;
public class BDBodySeg : MonoBehaviour
{
    /// <summary>
    /// Set by each Awake, so it refers to the last instance that woke.
    /// </summary>
    static public BDBodySeg _Instance;
    Texture2D Tex_Source;
    /// <summary>
    /// Written only when a token reply holds access_token and kept otherwise; it is null until the
    /// first such reply.
    /// </summary>
    string ACToken;
    Action<Texture2D> BDSegFinished;
    Action<bool> BDSegInitFinished;
    public BDBodySeg()
    {

    }
    void Awake()
    {
        _Instance = this;
       StartCoroutine(GetAscessToken());
    }
    public void Init(Action<bool> finished)
    {
        BDSegInitFinished = finished;
        // Awake already starts one token request, so this is a second one. The first to answer
        // once BDSegInitFinished is set reports to it.
        StartCoroutine(GetAscessToken());
    }
    /// <summary>
    /// 获取百度AI开发平台访问Token
    /// </summary>
    /// <returns></returns>
    IEnumerator GetAscessToken()
    {
        string API_KEY = "YOUR_API_KEY";
        string SECRET_KEY = "YOUR_SECRET_KEY";
        WWWForm form = new WWWForm();
        form.AddField("grant_type", "client_credentials");
        form.AddField("client_id", API_KEY);
        form.AddField("client_secret", SECRET_KEY);
        using(UnityWebRequest www=UnityWebRequest.Post("https://aip.baidubce.com/oauth/2.0/token", form))
        {
           yield return www.Send();
            Debug.Log("12312312:" + www.isError);
            bool inited = false;
            if (!www.isError)
            {
                var dict = Json.Decode(www.downloadHandler.text) as Dictionary<string, object>;
                inited = dict.ContainsKey("access_token");
                if (inited)
                    ACToken = dict["access_token"].ToString();
            }
            // The field is cleared before the call, so a later token reply does not report again,
            // and a callback that calls Init re-registers without being wiped.
            if(this.BDSegInitFinished!=null)
            {
                Action<bool> finished = this.BDSegInitFinished;
                this.BDSegInitFinished = null;
                finished(inited);
            }
        }
       
    }
    /// <summary>
    /// 请求token回调
    /// </summary>
    /// <param name="req"></param>
    /// <param name="resp"></param>
    void GetAscessToken_Finished(HTTPRequest req, HTTPResponse resp)
    {
        bool inited = false;
        if (req.State == HTTPRequestStates.Finished && resp.IsSuccess)
        {
            var dict = Json.Decode(resp.DataAsText) as Dictionary<string, object>;
            ACToken = dict["access_token"].ToString();
            inited = true;
        }
        if (this.BDSegInitFinished != null)
        {
            this.BDSegInitFinished(inited);
        }
    }
    /// <summary>
    /// 人像分割
    /// </summary>
    public void BodySeg(string filepath,Texture2D texSource,Action<Texture2D> SegFinished)
    {
        this.BDSegFinished = SegFinished;
        this.Tex_Source = texSource;
        string strimg = ImgToBase64String(filepath);
        // An unreadable file ends the call here, and SegFinished gets null.
        if (string.IsNullOrEmpty(strimg))
        {
            SegFinished(null);
            return;
        }
        HTTPRequest req = new HTTPRequest(new Uri("https://aip.baidubce.com/rest/2.0/image-classify/v1/body_seg"), BodySeg_Finished);
        req.MethodType = HTTPMethods.Post;
        req.SetHeader("Content-Type", "application/x-www-form-urlencoded");
        req.AddField("access_token", ACToken);
        req.AddField("image", strimg);
        req.Send();
    }
    /// <summary>
    /// 人像分割请求回调
    /// </summary>
    /// <param name="req"></param>
    /// <param name="resp"></param>
    void BodySeg_Finished(HTTPRequest req, HTTPResponse resp)
    {
        // A failed request, or an answer with no labelmap (an error_code), gives the callback null.
        if (req.State == HTTPRequestStates.Finished && resp.IsSuccess)
        {
            var dict = Json.Decode(resp.DataAsText) as Dictionary<string, object>;
            if (dict.ContainsKey("labelmap"))
            {
                BodySegData_Handle(dict["labelmap"].ToString());
                return;
            }
        }
        if (this.BDSegFinished != null)
        {
            this.BDSegFinished(null);
        }
    }
    void BodySegData_Handle(string labelmap)
    {
        // The mask is resized to these dimensions so that index i names the same pixel in both
        // arrays; for a 640x480 source, both arrays hold 307200 colours.
        int width = this.Tex_Source.width;
        int height = this.Tex_Source.height;
        Texture2D tex_Segged = Base64StringToImg(labelmap);
        tex_Segged = ReSetTextureSize(tex_Segged, width, height);
        Color[] maskPixels = tex_Segged.GetPixels();
        Color[] sourcePixels = Tex_Source.GetPixels();
        for (int i = 0; i < maskPixels.Length; i++)
        {
            // Any mask colour other than black, including grey edge pixels, counts as body and
            // takes the source colour.
            if (maskPixels[i] != Color.black)
            {
                maskPixels[i] = sourcePixels[i];
            }
            else
            {
                // Background becomes fully transparent, so only the body shows in the result.
                maskPixels[i] = Color.clear;
            }
        }
        // SetPixels needs width*height colours, which the resized mask supplies.
        Texture2D tex_last = new Texture2D(width, height);
        tex_last.SetPixels(maskPixels);
        tex_last.Apply();
        Resources.UnloadUnusedAssets();
        if (this.BDSegFinished != null)
        {
            this.BDSegFinished(tex_last);
        }
    }
    /// <summary>
    /// 把本地图片转成base64编码
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    string ImgToBase64String(string path)
    {
        try
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // Reads the whole file in one call, which needs its length to fit in an int.
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, (int)fs.Length);
                return Convert.ToBase64String(buffer);
            }
        }
        catch (Exception e)
        {
            Debug.Log("ImgToBase64String 转换失败:" + e.Message);
            // BodySeg treats this null as failure and reports null to its callback.
            return null;
        }
     }
    /// <summary>
    /// base64编码转成图片
    /// </summary>
    /// <param name="recordBase64String"></param>
    /// <returns></returns>
    Texture2D Base64StringToImg(string recordBase64String)
    {
        byte[] bts = Convert.FromBase64String(recordBase64String);
        // LoadImage replaces the 2000x2000 placeholder size with the decoded image's own
        // dimensions.
        Texture2D newTexture = new Texture2D(2000,2000);
        newTexture.LoadImage(bts);
        return newTexture;
    }
    Texture2D ReSetTextureSize(Texture2D tex, int width, int height)
    {
        RenderTexture rt = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
        rt.Create();
        Graphics.SetRenderTarget(rt);
        GL.PushMatrix();
        // Starts from transparent so nothing left in the new target leaks into the result.
        GL.Clear(true, true, Color.clear);
        GL.PopMatrix();
        Material mat = new Material(Shader.Find("Unlit/Transparent"));
        mat.mainTexture = tex;
        Graphics.SetRenderTarget(rt);
        GL.PushMatrix();
        // LoadOrtho maps 0..1 to the whole target, so the unit quad below stretches the mask to
        // width x height.
        GL.LoadOrtho();
        mat.SetPass(0);
        GL.Begin(GL.QUADS);
        // Each texture coordinate matches its vertex corner, so the image is neither flipped nor
        // cropped.
        GL.TexCoord2(0, 0);
        GL.Vertex3(0, 0, 0);

        GL.TexCoord2(0, 1);
        GL.Vertex3(0, 1, 0);

        GL.TexCoord2(1, 1);
        GL.Vertex3(1, 1, 0);

        GL.TexCoord2(1, 0);
        GL.Vertex3(1, 0, 0);
        GL.End();
        GL.PopMatrix();
        Texture2D newTex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        // ReadPixels copies from the active render target, so rt must be active here.
        RenderTexture.active = rt;
        newTex.ReadPixels(new Rect(0, 0, newTex.width, newTex.height), 0, 0);
        newTex.Apply();
        RenderTexture.active = null;
        // The render texture and material are freed after the copy, while the input texture stays
        // allocated.
        rt.Release();
        Destroy(rt);
        Destroy(mat);
        return newTex;
    }
}
