// The other screens and parts, each called as its users would (a prefab or scene holding it, a script calling it).
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using StandInPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Exercises the remaining windows, data loaders and small behaviours the way prefabs, scenes and
/// scripts use them. Every test calls Boot, then opens windows through UIMgr, builds objects from
/// JSON prefabs with Make, or runs a coroutine to completion with Run. Time moves only through
/// EngineHost.Step and RunFor, so timed behaviour is checked at chosen points: before, between and
/// after each component's deadlines.
/// </summary>
public class PartsTests : AppTest
{
    static UIMgr UI => GameManager.Instance.UIMgr;
    /// <summary>
    /// Prefab JSON is written with single quotes so it fits a verbatim string; they are turned into
    /// double quotes before loading, so no value may itself contain a single quote.
    /// </summary>
    static GameObject Make(string json) => UnityEngine.Object.Instantiate(EngineHost.LoadPrefabJson(json.Replace('\'', '"')));

    /// <summary>
    /// ResMgr hosts the coroutine so it runs in the engine's frame loop; the done flag lets Until
    /// wait for it.
    /// </summary>
    static void Run(IEnumerator routine)
    {
        bool done = false;
        GameManager.Instance.ResMgr.StartCoroutine(Then(routine, () => done = true));
        Until(() => done, "coroutine ended");
    }

    /// <summary>
    /// Yielding an IEnumerator runs it as a nested coroutine, so end is called only after the inner
    /// routine has fully finished.
    /// </summary>
    static IEnumerator Then(IEnumerator routine, Action end) { yield return routine; end(); }

    [Fact]
    public void FirstAndMenuWindowsShowSlogansAndOpenTheirWindows()
    {
        Boot();
        var first = (UIFirst_Ctrl)UI.ShowUI(UIFlag.UI_First);
        // One frame shows the first slogan and creates the intro video's root object.
        EngineHost.Step();
        Assert.Equal("改变生活和沟通的科技", first.text.text);
        Assert.Contains(EngineHost.RootObjects(), g => g.name.StartsWith("firstVideo"));
        // After 12.1 s the slogan has moved on to another line.
        EngineHost.RunFor(12.1f);
        Assert.Equal("真实环境的 “无缝” 融合", first.text.text);
        first.OnClickFind();
        Assert.NotNull(Scene.Window(UIFlag.UI_Find));
        first.OnClickScan();
        Assert.NotNull(Scene.Window(UIFlag.UI_Scan));
        // Hiding both windows removes the intro video and the first window after one frame.
        UI.HideUI(UIFlag.UI_First);
        UI.HideUI(UIFlag.UI_Find);
        EngineHost.Step();
        Assert.DoesNotContain(EngineHost.RootObjects(), g => g.name.StartsWith("firstVideo") || g.name.StartsWith("ui_first"));
        ((UIMenu_Ctrl)UI.ShowUI(UIFlag.UI_Menu)).OnClickFind();
        Assert.NotNull(Scene.Window(UIFlag.UI_Find));
    }

    [Fact]
    public void TipBoxRunsTheChosenActionAndHides()
    {
        Boot();
        TipBoxMgr box = TipBoxMgr.Instance;
        string done = "";
        // OK runs the first action, Cancel the second and Close neither, so the three clicks
        // together build "okcancel"; the check at the top of the loop proves each click hid the
        // box.
        foreach (Action click in new Action[] { box.OnClickOK, box.OnClickCancel, box.OnClickClose })
        {
            Assert.False(box.gameObject.activeSelf);
            box.Show("确定要清除缓存吗？", () => done += "ok", () => done += "cancel");
            Assert.Equal((true, "确定要清除缓存吗？"), (box.gameObject.activeSelf, box.mTextContent.text));
            click();
        }
        Assert.Equal("okcancel", done);
    }

    [Fact]
    public void ProductTablesReadThroughXQFileStreamWithCodesAndSaveTimes()
    {
        Boot();
        // Writes a product table field by field in the order ProductInfoMgr.Load reads it; one
        // missing or extra field shifts every value after it.
        string path = AppDefine.ResDir + AppDefine.ProductByteFie;
        var fs = new XQFileStream(path, false);
        void S(params string[] texts) { foreach (string t in texts) fs.WriteString(t); }
        // Two products, 3 and 7. Only 7 is VIP (id == 7). Each product's file id is 50 + id, so 7
        // points to 57 and 3 to 53, and its last field is id / 7, giving 0 for 3 and 1 for 7.
        fs.WriteUShort(2);
        foreach (uint id in new uint[] { 3, 7 })
        {
            fs.WriteUInt(id); fs.WriteBool(true); S("产品" + id, "介绍", "");
            fs.WriteBool(id == 7); fs.WriteUInt(50 + id); S("p.png"); fs.WriteBool(true); S("签名", ""); fs.WriteUInt(id / 7);
        }
        // One model file: id 57, m7.unity3d, which getFileName returns for product 7.
        fs.WriteUShort(1); fs.WriteUInt(57); S("m7.unity3d");
        // One video file: id 53, with width 640 and height 360, which getVideoInfo returns for
        // product 3.
        fs.WriteUShort(1); fs.WriteUInt(53); S("v3.mp4"); fs.WriteUInt(1); fs.WriteUInt(1); fs.WriteUShort(0); fs.WriteUInt(640); fs.WriteUInt(360);
        // The fifth URL field is split on ';' into Url5, AdUrl and MemberReward.
        fs.WriteUShort(1); fs.WriteUInt(1); S("u1", "u2", "u3", "u4", "u5;ad;reward");
        fs.Close();

        ProductInfoMgr mgr = GameManager.Instance.DataMgr.ProductMgr;
        mgr.Load(File.ReadAllBytes(path));
        // Although 3 is written first, the loaded list puts 7 before 3.
        Assert.Equal(new uint[] { 7, 3 }, mgr.ListProductInfo.Select(p => p.ID));
        ProductInfo p7 = mgr.getProductInfo(7), p3 = mgr.getProductInfo(3);
        Assert.Equal(("产品7", "m7.unity3d", true, 640u, false), (p7.Title, mgr.getFileName(p7), p7.VipRes, mgr.getVideoInfo(p3).Width, p3.VipRes));
        Assert.Equal(("u5", "ad", "reward"), (mgr.UrlInfo.Url5, mgr.UrlInfo.AdUrl, mgr.UrlInfo.MemberReward));

        string code7 = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Resources", "code.txt")).ElementAt(7);
        // CodeControl.Instance is only there once the component exists on an object.
        new GameObject("CodeControl").AddComponent<CodeControl>();
        Assert.Equal((code7, code7), (p7.Code, CodeControl.Instance.GetCode(7)));

        var collect = ProductLocalSaveTime.EType.collect;
        ProductLocalSaveTime.SaveTime(collect, 7);
        // Saved times are Unix seconds, checked against both the app clock and the system clock;
        // cancelling a save leaves 0.
        Assert.InRange((int)AppDefine.TimeNowStamp - ProductLocalSaveTime.GetTime(collect, 7), 0, 2);
        Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - ProductLocalSaveTime.GetTime(collect, 7), -1, 2);
        ProductLocalSaveTime.CancelSave(collect, 7);
        Assert.Equal(0, ProductLocalSaveTime.GetTime(collect, 7));
    }

    [Fact]
    public void AssetDownFetchesOnlyMissingOrChangedFilesAndTheMd5FileIsRewrittenInPlace()
    {
        Boot();
        string servedPath = Path.Combine(AppContext.BaseDirectory, "GameServerData", "res", "p3.png");
        byte[] served = File.ReadAllBytes(servedPath);
        // The expected MD5 starts as the served file's, and the first Load fetches the file
        // because there is no local copy.
        var info = new AssetInfo { FileName = "p3.png", MD5 = Utility.Util.md5file(servedPath) };
        var down = new AssetDown(new AssetPath());
        string local = new AssetPath().GetLocalPath(info);
        Run(down.Load(info, false));
        Assert.Equal(served, File.ReadAllBytes(local));
        File.WriteAllText(local, "本地副本");
        // With the expected MD5 set to the local file's own, Load leaves the local copy alone.
        string localMd5 = info.MD5 = Utility.Util.md5file(local);
        Run(down.Load(info, false));
        Assert.Equal("本地副本", File.ReadAllText(local));
        // A differing MD5 makes Load fetch again, and with true its bytes are also kept for
        // GetBytes.
        info.MD5 = Utility.Util.md5file(servedPath);
        Run(down.Load(info, true));
        Assert.Equal(served, File.ReadAllBytes(local));
        Assert.Equal(served, down.GetBytes());
        // A file the server does not have leaves GetBytes null.
        Run(down.Load(new AssetInfo { FileName = "none.png" }, true));
        Assert.Null(down.GetBytes());

        AssetConfig config = GameManager.Instance.ClientConfig;
        // other has the length of a hex MD5, so both saves below write entries of the same size.
        string md5File = AppDefine.ResDir + AppDefine.MD5File, other = new string('a', 32);
        config.Save(new AssetCheckInfo("p3.png", localMd5));
        config.Save(new AssetCheckInfo("v3.mp4", other));
        long size = new FileInfo(md5File).Length;
        // Saving an existing name with a new MD5 leaves the file size unchanged: the entry is
        // overwritten in place, not appended.
        config.Save(new AssetCheckInfo("p3.png", Utility.Util.md5file(local)));
        Assert.Equal(size, new FileInfo(md5File).Length);
        Assert.Equal(info.MD5, config.GetAssetCheckInfo("p3.png").MD5);
        var read = new AssetConfig();
        read.Init(md5File);
        read.LoadConfig();
        // A fresh AssetConfig read from the file sees both entries in save order, each as
        // name:md5.
        Assert.Equal(new[] { "p3.png:" + info.MD5, "v3.mp4:" + other }, read.ListAsset.Select(a => a.Content()));

        var types = new AssetUtility();
        // Types follow the extension: .png is a texture, .mp4 has no asset type and .prefab is a
        // prefab.
        Assert.Equal((EAssetType.Texture, EAssetType.None, EAssetType.Prefab),
            (types.GetAssetType(local), types.GetAssetType("v3.mp4"), types.GetAssetTypeByExtension(".prefab")));
    }

    [Fact]
    public void BodySegGetsATokenAndReturnsThePhotoSizedResult()
    {
        Boot();
        var seg = new GameObject("BDBodySeg").AddComponent<BDBodySeg>();
        bool? inited = null;
        // Init answers through the callback once the token request ends; true means a token was
        // received.
        seg.Init(ok => inited = ok);
        Until(() => inited != null, "token answered");
        Assert.True(inited);
        var photo = new Texture2D(8, 6);
        string path = Path.Combine(Application.persistentDataPath, "photo.png");
        File.WriteAllBytes(path, photo.EncodeToPNG());
        Texture2D result = null;
        // The segmented picture comes back at the photo's size, 8 by 6.
        seg.BodySeg(path, photo, t => result = t);
        Until(() => result != null, "segmented picture");
        Assert.Equal((8, 6), (result.width, result.height));

        // The service refuses a file that is no picture: the callback hears of it.
        File.WriteAllText(path, "不是图片");
        bool failed = false;
        seg.BodySeg(path, photo, t => failed = t == null);
        Until(() => failed, "failure reported");
    }

    [Fact]
    public void SimpleBehavioursActOverFrames()
    {
        Boot();
        // One object per component under a Canvas: a 1.5 s auto-hide, a 0.5 s delayed hide, a dots
        // text, a sprite sequence, a collider sized from a RectTransform, and a 10 fps non-looping
        // frame sequence.
        GameObject go = Make(@"{'name':'parts','components':{'Canvas':{}},'children':[
            {'name':'tip','components':{'AutoHide':{'showTime':1.5}}}, {'name':'hint','components':{'DelayHide':{'hideTime':0.5}}},
            {'name':'dots','components':{'PointAni':{}}}, {'name':'seq','components':{'UISequenceAni':{}}}, {'name':'box','components':{'UGUIBoxCollider':{}}},
            {'name':'frames','components':{'SequenceFrame_Supervise':{'Framerate':10,'_IsLoop':false},'SequenceFrameDemo':{}}}]}");
        GameObject Child(string n) => go.transform.Find(n).gameObject;
        var seq = Child("seq").GetComponent<UISequenceAni>();
        seq.sprList = new[] { new Sprite(), new Sprite() };
        var rect = (RectTransform)Child("box").transform;
        rect.sizeDelta = new Vector2(200, 100);
        rect.pivot = Vector2.zero;
        // Adding twice must still leave a single AutoRotate on the object.
        AutoRotate.AddAutoRotate(go);
        AutoRotate.AddAutoRotate(go);
        var frames = new[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        // SequenceFrameDemo plays from this shared static list.
        SequenceFrameDemo.FrameSeqTexList.AddRange(frames);
        float start = Time.time;
        EngineHost.Step();
        // The sprite sequence shows a new sprite each frame.
        Assert.Same(seq.sprList[0], seq.img.sprite);
        EngineHost.Step();
        Assert.Same(seq.sprList[1], seq.img.sprite);
        var box = Child("box").GetComponent<BoxCollider>();
        // With size 200x100 and pivot at the corner, the collider takes the rect's size with depth
        // 1 and is centred at half the size.
        Assert.Equal((new Vector3(200, 100, 1), new Vector3(100, 50, 0)), (box.size, box.center));
        Child("frames").GetComponent<SequenceFrameDemo>().StartPlay();

        EngineHost.RunFor(0.3f);
        // Re-enabling at 0.3 s restarts the 0.5 s delay, so the object is still on at 0.6 s and
        // off by 1.1 s, while the 1.5 s auto-hide turns off between 1.1 s and 1.6 s.
        Child("hint").SetActive(false);
        Child("hint").SetActive(true);
        EngineHost.RunFor(0.3f);
        Assert.True(Child("hint").activeSelf);
        EngineHost.RunFor(0.5f);
        Assert.Equal((false, true), (Child("hint").activeSelf, Child("tip").activeSelf));
        EngineHost.RunFor(0.5f);
        Assert.False(Child("tip").activeSelf);
        Assert.Equal("数据更新中...", Child("dots").GetComponent<PointAni>().txt.text);
        // At 10 fps the three frames are done well before 1.6 s; without looping the last one
        // stays on the material.
        Assert.Same(frames[2], Child("frames").GetComponent<SequenceFrame_Supervise>()._MRenderer.materials[0].mainTexture);
        Assert.Single(go.GetComponents<AutoRotate>());
        // The object turns at 30 degrees a second, so z is 360 minus 30 times the elapsed time.
        Assert.Equal(360 - 30 * (Time.time - start), go.transform.eulerAngles.z, 0);
        AutoRotate.deleteAutoRotate(go);
        EngineHost.Step();
        Assert.Empty(go.GetComponents<AutoRotate>());
        Child("frames").GetComponent<SequenceFrameDemo>().StartPlay();
        // Stopping right after a restart leaves the last frame shown.
        Child("frames").GetComponent<SequenceFrame_Supervise>().Frame_Stop();
        EngineHost.RunFor(0.2f);
        Assert.Same(frames[2], Child("frames").GetComponent<SequenceFrame_Supervise>()._MRenderer.materials[0].mainTexture);
    }

    [Fact]
    public void LinksTogglesAndTheBackKeyDoWhatTheirObjectsSay()
    {
        Boot();
        GameObject go = Make(@"{'name':'links','components':{'BtnOpenURL':{'url':'https://www.example.com/help'},
            'TargetUrl':{'url':'https://www.example.com/target'},'AndroidBackInput':{'btnClose':'@close'},'Toggle2':{'toggle':'@tog','go':'@panel'}},
            'children':[{'name':'close','components':{'Button':{'onClick':[{'target':'@.','method':'OnClickBtn'}]}}},
            {'name':'tog','components':{'Toggle':{'onValueChanged':[{'target':'@.','method':'OnToggleVal'}]}}},{'name':'panel'}]}");
        var toggle = go.transform.Find("tog").GetComponent<Toggle>();
        // Toggle2 works in reverse: on hides the panel and off shows it.
        toggle.isOn = true;
        Assert.False(go.transform.Find("panel").gameObject.activeSelf);
        toggle.isOn = false;
        Assert.True(go.transform.Find("panel").gameObject.activeSelf);
        // A tap opens the target URL; Escape outside Android is ignored, so that URL is the only
        // one recorded.
        go.SendMessage("OnMouseUp");
        Input.HostKeyDown(KeyCode.Escape);
        EngineHost.Step();
        Assert.Equal(new[] { "https://www.example.com/target" }, EngineHost.OpenedUrls);
        Application.platform = RuntimePlatform.Android;
        // On Android, Escape presses the close button, whose OnClickBtn opens the help URL.
        Input.HostKeyDown(KeyCode.Escape);
        EngineHost.Step();
        Assert.Equal("https://www.example.com/help", EngineHost.OpenedUrls.Last());
    }

    [Fact]
    public void ActorPlaysClipsOnTapsAndGyroPlayerPlacesItsTarget()
    {
        Boot();
        var actor = new GameObject("actor");
        // Built inactive so the clips and the jump sound's child object are in place before Actor
        // starts; on activation it plays idle.
        actor.SetActive(false);
        var anim = actor.AddComponent<Animation>();
        foreach (string n in new[] { "walk", "idle", "jump" }) anim.AddClip(new AnimationClip { name = n }, n);
        var jump = new GameObject("jump").AddComponent<AudioSource>();
        jump.transform.SetParent(actor.transform, false);
        actor.AddComponent<Actor>();
        actor.SetActive(true);
        Assert.True(anim.IsPlaying("idle"));
        // A tap plays jump and its sound once; after two more taps the actor is back on idle.
        actor.SendMessage("OnMouseUp");
        Assert.Equal((true, 1), (anim.IsPlaying("jump"), jump.playCount));
        actor.SendMessage("OnMouseUp");
        actor.SendMessage("OnMouseUp");
        Assert.True(anim.IsPlaying("idle"));

        // The GyroCam prefab provides GyroController.inst, which resetPos uses.
        var gyroCam = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("GyroCam"));
        var player = new GameObject("GyroPlayer").AddComponent<GyroPlayer>();
        var model = new GameObject("model");
        new GameObject("part").transform.SetParent(model.transform, false);
        // setTarget parents the model to the player and puts every object in it on the
        // Acceleration layer.
        player.setTarget(model);
        Assert.Same(player.transform, model.transform.parent);
        Assert.All(model.GetComponentsInChildren<Transform>(), t => Assert.Equal(LayerMask.NameToLayer("Acceleration"), t.gameObject.layer));
        // resetPos moves the model under the gyro's target camera, and a second later it has no
        // parent at all.
        player.resetPos();
        Assert.Same(GyroController.inst.targetCam.transform, model.transform.parent);
        EngineHost.RunFor(1);
        Assert.Null(model.transform.parent);
    }

    [Fact]
    public void PostProcessRecordsFramesOfItsScanType()
    {
        Boot();
        // The scan view must be shown with a product before its scan type is set and frames can be
        // recorded.
        UI.ShowUI(UIFlag.UI_Scan, null, GameManager.Instance.DataMgr.Config.GetProduct(3));
        Until(() => UIScan_Ctrl.instance.IsShow, "scan view shown");
        var rec = EasyAR.ARBuilder.Instance.RecorderBehaviour;
        rec.OutputFile = Path.Combine(RunFolder, "rec.mp4");
        rec.StartRecording();
        var full = new GameObject("cam2").AddComponent<Sample.PostProcess>();
        full.targetScanType = UIScan_Ctrl.ScanType.FullMovie;
        // OnRenderImage is not public, so it is called through reflection with a 4x4 source and no
        // destination.
        MethodInfo render = typeof(Sample.PostProcess).GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (var cam in new[] { new GameObject("cam1").AddComponent<Sample.PostProcess>(), full })
            render.Invoke(cam, new object[] { new RenderTexture(4, 4, 0), null });
        // Of the two PostProcess objects only one targets the scan view's current type, so exactly
        // one frame is recorded.
        Assert.Equal(1, rec.FramesRecorded);
    }
}
