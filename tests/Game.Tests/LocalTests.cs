// Local creation and upload, QR/text scan, web view, tips and sounds; and the rules they rest on.
using System.IO;
using System.Linq;
using StandInPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the local-content flows end to end through the app's own UI handlers and a scripted
    /// server. The flows are picking a local video or picture, recording and body-segmenting
    /// frames, uploading as a VIP, scanning a QR or text code, the embedded web view, and the tip,
    /// loading and reward popups. Each test starts with Boot or BootAndLogIn, reaches windows
    /// through ChooseLocal, UIMgr or Scene, and waits on Until with a label naming the awaited
    /// state. Files a picker must find are written into RunFolder with RunFile before the pick is
    /// triggered.
    /// </summary>
    public class LocalTests : AppTest
    {
        /// <summary>
        /// One account for the whole class: the server grant, the login and Server.FindUser all
        /// look it up by this number, so they must match.
        /// </summary>
        const string Phone = "13800000000";

        /// <summary>Boots, has the server grant VIP (vipLvl > 0: super VIP) and logs in as the program does.</summary>
        void BootAndLogIn(int vipLvl)
        {
            Boot();
            // The grant is made before Login is called, so the state the login brings back already
            // carries the VIP level.
            Server.GrantVip(Phone, vipLvl, 30);
            // The login callback flips the flag; Until keeps the host running until that callback
            // has actually fired.
            bool done = false;
            ClientStart.instance.Login(Phone, "123456", () => done = true);
            Until(() => done, "logged in");
        }

        /// <summary>The main page's add-local button, then the choice of that kind; the scan view when it opens.</summary>
        static UIScan_Ctrl ChooseLocal(string choice)
        {
            // Two steps, as a user would: the main page's button opens the choose-local window,
            // then Scene.Call invokes the handler named by choice on it, so choice must be an
            // existing handler name such as onClickGreenVideo.
            Scene.Call(Scene.Find("ui_mainmenu/m_MainPageCtrl"), "OnClickAddLocal");
            Scene.Call(Scene.Find("ui_chooselocal"), choice);
            // Gives the scan window 0.2 s of frames to open; if access is refused no scan window
            // opens, and the null result is what NonVipIsStoppedByPointsWindowAndGuestByLogin
            // asserts.
            EngineHost.RunFor(0.2f);
            return Open<UIScan_Ctrl>(UIFlag.UI_Scan);
        }

        /// <summary>A file in the run folder: where the pickers look under the Editor platform (Application.dataPath + "/../name").</summary>
        string RunFile(string name, byte[] bytes)
        {
            // The full path is returned so a caller can hand it to a picker directly, as the
            // Android case does through NativeGallery.HostPickImage.
            File.WriteAllBytes(Path.Combine(RunFolder, name), bytes);
            return Path.Combine(RunFolder, name);
        }

        static byte[] RedDotPng()
        {
            // Worked example: GetPixels is row by row, so on an 8x8 texture index 27 is row 3,
            // column 3 and index 28 is row 3, column 4; the segmentation test reads pixel (3, 3)
            // to find the red dot again.
            var tex = new Texture2D(8, 8);
            Color[] px = tex.GetPixels();
            px[27] = px[28] = Color.red;
            tex.SetPixels(px);
            return tex.EncodeToPNG();
        }

        [Fact]
        public void PickedVideoShowsInScanViewAndVipUploadsItToMyProducts()
        {
            // vipLvl 0 gives ordinary VIP, which is enough for the green-video upload.
            BootAndLogIn(0);
            RunFile("test.mp4", new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 });
            UIScan_Ctrl scan = ChooseLocal("onClickGreenVideo");
            RecordLocalPanel panel = scan.mRcordLocalPanel;
            Assert.True(panel.gameObject.activeSelf && panel.btnChooseVideo.gameObject.activeSelf && panel.btnDouPai.gameObject.activeSelf);
            panel.btnChooseVideo.onClick.Invoke();
            EngineHost.RunFor(0.3f);
            // The record-local panel closes once a video is picked. Paths are compared through
            // GetFullPath because the picker builds them as dataPath plus "/../name", which is not
            // normalized.
            Assert.False(panel.gameObject.activeSelf);
            var player = Object.FindObjectOfType<RenderHeads.Media.AVProVideo.MediaPlayer>();
            Assert.Equal(Path.GetFullPath(Path.Combine(RunFolder, "test.mp4")), Path.GetFullPath(player.m_VideoPath));
            Assert.NotNull(Object.FindObjectOfType<MyChromaVideoPlayer>());

            Assert.True(scan.btnUpload.gameObject.activeSelf);
            scan.btnUpload.onClick.Invoke();
            var upload = Open<UIUploadProduct>(UIFlag.UI_UploadProduct);
            upload.inputTitle.text = "我的绿幕";
            upload.inputIntro.text = "自己拍的";
            upload.onClickUpload();
            // The upload window closing marks the end of the upload; only then are the success tip
            // and the server state checked.
            Until(() => Open<UIUploadProduct>(UIFlag.UI_UploadProduct) == null, "upload done");
            Assert.Contains("上传成功", Tips());
            // Single also proves the upload created exactly one custom product on this account;
            // its id is then awaited in the client catalogue, which refreshes after the upload.
            uint id = Server.FindUser(Phone).Custom.Single();
            Until(() => GameManager.Instance.DataMgr.Config.GetProduct(id) != null, "catalogue refreshed");
            var product = GameManager.Instance.DataMgr.Config.GetProduct(id);
            // Title, intro and file type are compared as one array so a failure shows all three
            // values together.
            Assert.Equal(new object[] { "我的绿幕", "自己拍的", 9 }, new object[] { product.Title, product.Intro, (int)product.FileType });
            // The server must hold the picked file byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(RunFolder, "test.mp4")), Server.Uploaded(product.FileName));

            // Backs out through scan and choose-local to the main menu, then opens My products,
            // whose only item must be the new upload.
            Open<UIScan_Ctrl>(UIFlag.UI_Scan).OnClickReturn();
            Open<UI_ChooseLocal>(UIFlag.UI_ChooseLocal).onClickBack();
            Scene.Find("ui_mainmenu/m_UserCtrl").GetComponent<UI_UserCtrl>().OnClickMyQiPai();
            var list = Open<ui_commonlistctrl>(UIFlag.UI_CommonList);
            Assert.Equal(new[] { "我的绿幕" }, list.m_ItemListCtrl.m_Rect.Cells.Select(c => ((UIItem)c).m_TextName.text));
        }

        [Fact]
        public void BdPicAndBd3dGoThroughBodySegmentationAndSuperVipSetsFrameCount()
        {
            // vipLvl 1 is super VIP, which the Bd3d frame-count input needs.
            BootAndLogIn(1);
            // RedDotPng gives the picked picture one known red area to find after segmentation.
            RunFile("BDTestmp4.mp4-1.jpg", RedDotPng());
            UIScan_Ctrl scan = ChooseLocal("onClickBdPic");
            Assert.True(scan.mRcordLocalPanel.btnChoosePic.gameObject.activeSelf);
            // BdPic goes straight to picking; unlike Bd3d it asks for no frame count.
            Assert.False(scan.mRcordLocalPanel.frameInputPanel.activeSelf);
            scan.mRcordLocalPanel.btnChoosePic.onClick.Invoke();
            var pic = Object.FindObjectOfType<MyPicBd2d>();
            // Segmentation answers asynchronously, so the test waits for the material to receive a
            // texture.
            Until(() => pic._MR.material.mainTexture != null, "segmented picture shown");
            var seg = (Texture2D)pic._MR.material.mainTexture;
            // The red dot survives segmentation while the corner pixel comes back fully
            // transparent: the figure is kept and the background cleared.
            Assert.Equal(Color.red, seg.GetPixel(3, 3));
            Assert.Equal(0f, seg.GetPixel(0, 0).a);
            // Segmented pictures offer no upload button, unlike the green video in the first test.
            Assert.False(scan.btnUpload.gameObject.activeSelf);

            scan.OnClickReturn();
            scan = ChooseLocal("onClickBd3d");
            RecordLocalPanel panel = scan.mRcordLocalPanel;
            // Bd3d shows the frame-count input first and hides the main panel until the count is
            // confirmed.
            Assert.True(panel.frameInputPanel.activeSelf);
            Assert.False(panel.mainPanel.activeSelf);
            // Asks for 2 frames; the segmented result below must hold exactly that many textures.
            panel.inputFrame.text = "2";
            panel.btnConfirmFrame.onClick.Invoke();
            Assert.True(panel.mainPanel.activeSelf);
            panel.btnRecord.onClick.Invoke();
            // The check panel appearing is the sign that recording ended without a second tap.
            Until(() => panel.checkPanel.activeSelf, "recording stops by itself after 3 s");
            Assert.Equal("00:04", panel.txtRecordTime.text);
            panel.btnConfirm.onClick.Invoke();
            // Confirming makes the recorder's output file the local video that frames are
            // extracted from and later played.
            string recorded = EasyAR.ARBuilder.Instance.RecorderBehaviour.OutputFile;
            Assert.Equal(recorded, AppDefine.LocalVideoUrl);
            var bd = Object.FindObjectOfType<MyPicBd>();
            UITipLoading loading = GameManager.Instance.UIMgr.tipLoading();
            // After exactly one frame the loading tip must show only its first progress text;
            // comparing the whole text list fails on any extra label.
            EngineHost.Step();
            Assert.Equal(new[] { "AI识别中:25%" }, Scene.Texts(loading.gameObject));
            // mediaGo is set once all frames are segmented; by then the loading window is gone and
            // the recorded file plays in that object.
            Until(() => bd.mediaGo != null, "segmented frames shown");
            Assert.Equal(2, bd.frameTexs.Count);
            Assert.Equal(recorded, bd.mediaGo.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>().m_VideoPath);
            Assert.Null(Open<UITipLoading>(UIFlag.UI_Loading));
            Assert.True(scan.colorPanel.activeSelf);
            // Turning on the green toggle shows the watermark's color panel in pure green.
            scan.toggleGreen.isOn = true;
            Assert.True(UIShuiYin.instance.colorPanel.gameObject.activeSelf);
            Assert.Equal(Color.green, UIShuiYin.instance.colorPanel.color);

            // The first frame's answer comes back last: the frames keep their order.
            Server.DelayNextBodySeg(2000);
            // The list is replaced rather than changed in place, so a reference change is what
            // signals the new result.
            var shown = bd.frameTexs;
            // Two frames of widths 4 and 2; since the first frame's answer is delayed, getting
            // widths 4, 2 back proves results are placed by frame index, not by arrival order.
            bd.On_ExtractFrame_FinishedBd(new System.Collections.Generic.List<Texture2D> { new Texture2D(4, 2), new Texture2D(2, 4) }, 4, 2);
            Until(() => bd.frameTexs != shown, "segmented frames shown again");
            Assert.Equal(new[] { 4, 2 }, bd.frameTexs.Select(t => t.width));
        }

        [Fact]
        public void EmptyPickIsIgnoredAndFailedSegmentationTips()
        {
            BootAndLogIn(0);
            UIScan_Ctrl scan = ChooseLocal("onClickBdPic");
            // On Android the pick goes through NativeGallery; before HostPickImage is set the pick
            // yields no file, so the panel stays open and no picture object is made.
            Application.platform = RuntimePlatform.Android;
            scan.mRcordLocalPanel.btnChoosePic.onClick.Invoke();
            EngineHost.RunFor(0.3f);
            Assert.True(scan.mRcordLocalPanel.gameObject.activeSelf);
            Assert.Null(Object.FindObjectOfType<MyPicBd2d>());

            // A text file posing as a picture: segmentation fails, a failure tip appears, the
            // loading window closes and the picture object stays without a texture.
            NativeGallery.HostPickImage = RunFile("note.jpg", System.Text.Encoding.UTF8.GetBytes("不是图片"));
            scan.mRcordLocalPanel.btnChoosePic.onClick.Invoke();
            Until(() => Tips().Contains("分离图片失败!"), "segmentation failure tip");
            Assert.Null(Open<UITipLoading>(UIFlag.UI_Loading));
            Assert.Null(Object.FindObjectOfType<MyPicBd2d>()._MR.material.mainTexture);
        }

        [Fact]
        public void NonVipIsStoppedByPointsWindowAndGuestByLogin()
        {
            // Without login, choosing a local kind opens the login window instead of the scan
            // view.
            Boot();
            Assert.Null(ChooseLocal("onClickGreenPic3d"));
            Assert.NotNull(Open<UI_LoginCtrl>(UIFlag.UI_Login));
            Open<UI_LoginCtrl>(UIFlag.UI_Login).onClickBack();

            bool done = false;
            ClientStart.instance.Login(Phone, "123456", () => done = true);
            Until(() => done, "logged in");
            // Once logged in without VIP, Bd3d opens the points window, no scan view, and the
            // user's coins stay at 0.
            Open<UI_ChooseLocal>(UIFlag.UI_ChooseLocal).onClickBd3d();
            EngineHost.RunFor(0.2f);
            Assert.NotNull(Open<UI_Pt>(UIFlag.UI_Pt));
            Assert.Null(Open<UIScan_Ctrl>(UIFlag.UI_Scan));
            Assert.Equal(0, Server.FindUser(Phone).Coin);
        }

        [Fact]
        public void ScannedCodeOpensDetailAndSearchFromThere()
        {
            Boot();
            Scene.Window(UIFlag.UI_MainMenu).GetComponent<UI_MainMenuCtrl>().OnClickTwoCode();
            var scanCode = Open<UI_scanTwoCode>(UIFlag.UI_scanTwoCode);
            // Opening the code scanner turns the AR render camera on.
            Assert.True(EasyAR.ARBuilder.Instance.RenderCamera);
            // Feeds the code for product 11 as if the camera had read it; the detail page for that
            // product opens.
            EasyAR.ARBuilder.Instance.ARCameraBehaviours[0].HostTextMessage(Utility.Util.GetCode(11));
            var detail = Open<UIFindDetail_Ctrl>(UIFlag.UI_Find_Detail);
            Assert.Contains("隐藏彩蛋", Scene.Texts(detail.gameObject));
            detail.OnClickBack();
            // The scanner is still open under the detail page, and its search link opens the
            // search window.
            Open<UI_scanTwoCode>(UIFlag.UI_scanTwoCode).goToSearch();
            Assert.NotNull(Open<UI_SearchCtrl>(UIFlag.UI_Search));
        }

        [Fact]
        public void UnknownScannedTextOpensNothing()
        {
            Boot();
            Scene.Window(UIFlag.UI_MainMenu).GetComponent<UI_MainMenuCtrl>().OnClickTwoCode();
            // Text that matches no product code opens nothing, and the scanner stays open.
            EasyAR.ARBuilder.Instance.ARCameraBehaviours[0].HostTextMessage("https://example.com/not-a-product");
            EngineHost.RunFor(0.2f);
            Assert.Null(GameManager.Instance.UIMgr.FindUI(UIFlag.UI_Find_Detail));
            Assert.NotNull(Open<UI_scanTwoCode>(UIFlag.UI_scanTwoCode));
            Open<UI_scanTwoCode>(UIFlag.UI_scanTwoCode).onClickBack();
            // Leaving the scanner turns the render camera off again and shows the main menu.
            Assert.False(EasyAR.ARBuilder.Instance.RenderCamera);
            Assert.NotNull(Open<UI_MainMenuCtrl>(UIFlag.UI_MainMenu));
        }

        [Fact]
        public void WebViewLoadsUrlHandsAppLinksToSystemAndBackReturns()
        {
            Boot();
            // Product 1's detail page carries a web activity link, which OnClickDetail opens in
            // the web view.
            var detail = GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Find_Detail, Scene.Window(UIFlag.UI_MainMenu),
                GameManager.Instance.DataMgr.Config.GetProduct(1)) as UIFindDetail_Ctrl;
            detail.OnClickDetail();
            var web = Open<UI_Webview>(UIFlag.UI_Webview);
            UniWebView view = web.GetComponentInChildren<UniWebView>();
            Assert.Equal("https://www.example.com/activity", view.Url);
            Assert.True(view.Shown);
            // A non-web scheme is handed to the system through OpenedUrls, while an https page
            // loads inside the view; only the former is recorded.
            view.HostNavigate("tbopen://item.taobao.example/1");
            view.HostNavigate("https://www.example.com/next");
            Assert.Equal(new[] { "tbopen://item.taobao.example/1" }, EngineHost.OpenedUrls);
            Assert.Equal("https://www.example.com/next", view.Url);
            // Back destroys the web view within 0.1 s and leaves the detail page it came from.
            web.onClickBack();
            EngineHost.RunFor(0.1f);
            Assert.Null(web.GetComponentInChildren<UniWebView>());
            Assert.NotNull(Open<UIFindDetail_Ctrl>(UIFlag.UI_Find_Detail));
        }

        [Fact]
        public void TipFadesMovesAwayAndIsReusedLoadingShowsProgressRewardPlaysSound()
        {
            Boot();
            UITipInfo tip = GameManager.Instance.UIMgr.tipInfo();
            tip.showTip("第一条");
            Text shown = tip.GetComponentsInChildren<Text>().Single();
            // Halfway through its run the tip text is partly faded and has moved up, but not yet
            // by its full distance.
            EngineHost.RunFor(0.75f);
            Assert.InRange(shown.color.a, 0.05f, 0.95f);
            Assert.InRange(shown.transform.localPosition.y, 15f, 285f);
            // After 1.75 s in all the text is hidden and moved back to the origin, ready for
            // reuse.
            EngineHost.RunFor(1f);
            Assert.False(shown.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, shown.transform.localPosition);
            tip.showTip("第二条");
            // The hidden Text is reused for the next tip and shown again at full alpha.
            Assert.Same(shown, tip.GetComponentsInChildren<Text>().Single());
            Assert.Equal("第二条", shown.text);
            Assert.Equal(1f, shown.color.a);
            // A tip shown while another is still visible gets a second Text rather than replacing
            // the first.
            tip.showTip("第三条");
            Assert.Equal(2, tip.GetComponentsInChildren<Text>().Length);

            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Loading, null, true);
            UITipLoading loading = GameManager.Instance.UIMgr.tipLoading();
            // 0.42 is shown as a whole percentage, "42%", as the only text in the loading window.
            loading.setProcess(0.42f);
            Assert.Equal(new[] { "42%" }, Scene.Texts(loading.gameObject));
            Assert.True(loading.fullObj.activeSelf);
            GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);

            // Kind 0 is a points reward: it shows "+50积分", shows the points object and plays the
            // points sound once.
            GameManager.Instance.UIMgr.TipReward(0, 50);
            var reward = Open<UITipReward>(UIFlag.UI_TipReward);
            Assert.Equal("+50积分", reward.txtReward.text);
            Assert.True(reward.rewardObjPt.activeSelf && !reward.rewardObjVip.activeSelf);
            Assert.Equal(1, VoiceControl.instance.asPt.playCount);
            // The reward window closes by itself within 3.1 s.
            EngineHost.RunFor(3.1f);
            Assert.Null(Open<UITipReward>(UIFlag.UI_TipReward));
            // Kind 2 reuses the same window object, since the earlier reference still sees the new
            // text, and switches to the VIP object and sound.
            GameManager.Instance.UIMgr.TipReward(2, 0);
            Assert.Equal("年卡VIP", reward.txtReward.text);
            Assert.True(reward.rewardObjVip.activeSelf && !reward.rewardObjPt.activeSelf);
            Assert.Equal(1, VoiceControl.instance.asVip.playCount);
        }
    }
}
