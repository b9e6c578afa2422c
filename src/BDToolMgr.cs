/*
 * Sends images to a remote body-segmentation service and returns the cut-out foreground as a
 * texture. The component registers itself as a static instance in Awake and requests an access
 * token in Start. Either BodySeg overload records the image size in imgW and imgH, turns the image
 * into base64, and starts BeginBodySeq. BeginBodySeq fetches the token again if it is still empty,
 * then posts the image. The reply's base64 foreground is decoded by BodySegData_Handle into a
 * texture. Every failure path calls the callback with a null texture and a size of 0 by 0, so
 * callers test the texture for null.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using System.IO;
using BestHTTP.JSON;

public class BDToolMgr : MonoBehaviour
{
    string ACToken;
    /// <summary>
    /// Each Awake overwrites this, so the most recently awoken component is the one reached through
    /// it.
    /// </summary>
    public static BDToolMgr instance = null;
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // The token request starts only once here; BeginBodySeq repeats it when ACToken is still
        // empty.
        StartCoroutine(GetAscessToken());
    }

    void Update()
    {

    }

    /// <summary>
    /// 获取Token(有效期1个月) https://aip.baidubce.com/oauth/2.0/token
    /// </summary>
    /// <returns></returns>
    IEnumerator GetAscessToken()
    {
        string API_KEY = "YOUR_API_KEY";
        string SECRET_KEY = "YOUR_SECRET_KEY";

        // Posts a client-credentials grant as form fields; on a network error or a reply without
        // access_token, ACToken keeps its previous value.
        WWWForm form = new WWWForm();
        form.AddField("grant_type", "client_credentials");
        form.AddField("client_id", API_KEY);
        form.AddField("client_secret", SECRET_KEY);

        using (UnityWebRequest www = UnityWebRequest.Post("https://aip.baidubce.com/oauth/2.0/token", form))
        {
            // Yields until the request completes, so the lines below run in a later frame.
            yield return www.Send();
            if (!www.isError)
            {
                Dictionary<string, object> data = Json.Decode(www.downloadHandler.text) as Dictionary<string, object>;
                if (!data.ContainsKey("access_token"))
                    yield break;
                ACToken = data["access_token"].ToString();
                UnityEngine.Debug.Log("init bd token sucess!");
            }
        }
    }

    private Texture2D Tex_Source;

    /// <summary>
    /// Size passed to the decoded foreground texture and to the callback; set by the latest BodySeg
    /// call and read when its reply arrives.
    /// </summary>
    private int imgW = 0;
    private int imgH = 0;
    /// <summary>
    /// 人体抠图 https://aip.baidubce.com/rest/2.0/image-classify/v1/body_seg
    /// </summary>
    public void BodySeg(string filepath, Action<Texture2D, int, int> SegFinished)
    {
        // Reads the size from the image file; a non-positive value falls back, for example width 0
        // becomes 540 and height 0 becomes 960.
        var properties = NativeGallery.GetImageProperties(filepath);
        imgW = properties.width;
        imgH = properties.height;
        if (imgW <= 0)
            imgW = 540;
        if (imgH <= 0)
            imgH = 960;

        UnityEngine.Debug.LogFormat("BodySeg:{0}:{1};{2}", filepath, imgW, imgH);
        // ImgToBase64String returns null when the file cannot be read, so this check also catches
        // a missing or locked file.
        string pic_Coded = ImgToBase64String(filepath);
        if (string.IsNullOrEmpty(pic_Coded))
        {
            UnityEngine.Debug.LogError("BodySeg error1");
            SegFinished(null, 0, 0);
            return;
        }
        
        StartCoroutine(BeginBodySeq(pic_Coded, SegFinished));
    }

    /// <summary>
    /// Here the size comes from the caller rather than from the texture, and the texture is
    /// re-encoded as JPG before being sent.
    /// </summary>
    public void BodySeg(Texture2D tex, Action<Texture2D, int, int> SegFinished,int w,int h)
    {
        imgW = w;
        imgH = h;
        string pic_Coded = Convert.ToBase64String(tex.EncodeToJPG());
        if (string.IsNullOrEmpty(pic_Coded))
        {
            Debug.LogError("BodySeg error1");
            SegFinished(null, 0, 0);
            return;
        }
        StartCoroutine(BeginBodySeq(pic_Coded, SegFinished));
    }

    /// <summary>
    /// LoadImage resizes the texture to the image's own dimensions, so w and h only set the size
    /// before loading.
    /// </summary>
    Texture2D GetTex(string filePath, int w, int h)
    {
        byte[] bytes = File.ReadAllBytes(filePath);
        Texture2D tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.LoadImage(bytes);
        return tex;
    }

    IEnumerator BeginBodySeq(string picBase64, Action<Texture2D, int, int> SegFinished)
    {
        // The token is fetched here when the one at Start has not answered yet or failed.
        if (string.IsNullOrEmpty(ACToken))
            yield return StartCoroutine(GetAscessToken());
        // Checked again after the retry; if the token still could not be fetched, the request is
        // not sent.
        if (string.IsNullOrEmpty(ACToken))
        {
            Debug.LogError("BodySeg error3");
            SegFinished(null, 0, 0);
            yield break;
        }
        WWWForm form = new WWWForm();
        form.AddField("access_token", ACToken);
        form.AddField("image", picBase64);
        using (UnityWebRequest www = UnityWebRequest.Post("https://aip.baidubce.com/rest/2.0/image-classify/v1/body_seg", form))
        {
            www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            yield return www.Send();

            if (!www.isError)
            {
                Debug.Log(www.downloadHandler.text);
                Dictionary<string, object> data = Json.Decode(www.downloadHandler.text) as Dictionary<string, object>;
                // The service signals failure with an error_code field inside a normal reply, so a
                // successful transfer can still end with a null result.
                if (data.ContainsKey("error_code"))
                {
                    Debug.LogError(data["error_code"]);
                    SegFinished(null, 0, 0);
                    yield break;
                }

                // The foreground field holds the segmented image as base64, which is decoded into
                // a texture.
                BodySegData_Handle(SegFinished, data["foreground"].ToString());
            }
            else
            {
                // Transport-level failure, as distinct from the error_code reply above; both give
                // the callback null.
                Debug.LogError("BodySeg error2");
                SegFinished(null, 0, 0);
            }
        }
    }
    /// <summary>
    /// Reads the whole file into one buffer; any exception is logged and null is returned, which
    /// BodySeg treats as failure.
    /// </summary>
    private string ImgToBase64String(string path)
    {
        try
        {
            using FileStream filestream = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] arr = new byte[filestream.Length];
            filestream.Read(arr, 0, (int)filestream.Length);
            return Convert.ToBase64String(arr);
        }
        catch (Exception ex)
        {
            Debug.Log("ImgToBase64String 转换失败:" + ex.Message);
        }
        return null;
    }

    /// <summary>
    /// As in GetTex, LoadImage gives the texture the decoded image's size, while imgW and imgH are
    /// still what the callback receives.
    /// </summary>
    private Texture2D Base64StringToImg(string recordBase64String, int w, int h)
    {
        byte[] newBytes = Convert.FromBase64String(recordBase64String);
        Texture2D tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.LoadImage(newBytes);

        return tex;
    }

    void BodySegData_Handle(Action<Texture2D, int, int> SegFinished, string foreground)
    {
        var texture = Base64StringToImg(foreground, imgW, imgH);
        if (SegFinished != null)
            SegFinished(texture, imgW, imgH);
    }

    /// <summary>
    /// Scales a texture by drawing it as a quad into a width by height render target and reading
    /// the pixels back into a new texture.
    /// </summary>
    private Texture2D ReSetTextureSize(Texture2D tex, int width, int height)
    {
        RenderTexture rt1 = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
        rt1.Create();
        Graphics.SetRenderTarget(rt1);
        GL.PushMatrix();
        // Clears to transparent so the alpha of the cut-out is kept where the quad draws
        // transparent pixels.
        GL.Clear(true, true, Color.clear);
        GL.PopMatrix();

        Material mat = new Material(Shader.Find("Unlit/Transparent"));  //Transparent   Background
        mat.mainTexture = tex;
        Graphics.SetRenderTarget(rt1);
        GL.PushMatrix();
        // LoadOrtho maps 0 to 1 onto the whole target, so the unit quad below covers every pixel
        // and stretches the source to the new size.
        GL.LoadOrtho();
        mat.SetPass(0);
        GL.Begin(GL.QUADS);
        GL.TexCoord2(0.0f, 0.0f);
        GL.Vertex3(0.0f, 0, 0.0f);
        GL.TexCoord2(0.0f, 1.0f);
        GL.Vertex3(0.0f, 1.0F, 0.0F);
        GL.TexCoord2(1.0f, 1.0f);
        GL.Vertex3(1.0F, 1.0F, 0.0F);
        GL.TexCoord2(1.0f, 0.0F);
        GL.Vertex3(1.0f, 0, 0.0f);
        GL.End();

        GL.PopMatrix();
        Texture2D tex1 = new Texture2D(rt1.width, rt1.height, TextureFormat.ARGB32, false);
        // ReadPixels copies from the active render texture, so rt1 has to be made active first.
        RenderTexture.active = rt1;
        tex1.ReadPixels(new UnityEngine.Rect(0, 0, tex1.width, tex1.height), 0, 0);
        tex1.Apply();

        return tex1;
    }
}
