// The scan view plays a product, tracks it, takes the controls, captures, shares and records.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using cn.sharesdk.unity3d;
using EasyAR;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests the scan view entered as a user does: open a product's detail page and tap play. It
    /// checks which player comes up for each file type, how photo and SLAM targets take over the
    /// content, how touch and buttons move it, and how download, capture, share and recording end.
    /// Shown waits for a component to exist, Requests counts logged requests to prove a charge
    /// happened exactly once, and Drag raises a start gesture then a move. Login and VIP are set up
    /// per test through the scripted server before play.
    /// </summary>
    public class ScanTests : AppTest
    {
        const string Phone = "13800000000";

        static GameConfigInfo.ProductInfo Product(uint id) => GameManager.Instance.DataMgr.Config.GetProduct(id);

        // Opens the product's detail page from the main menu (what a tap on its item does) and taps play.
        static UIScan_Ctrl Play(uint id)
        {
            // The main menu is passed as the detail page's parent, so leaving the scan view
            // returns to this page.
            var detail = (UIFindDetail_Ctrl)GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Find_Detail, Scene.Window(UIFlag.UI_MainMenu), Product(id));
            detail.OnClickPlay();
            return Open<UIScan_Ctrl>(UIFlag.UI_Scan);
        }

        static T Shown<T>() where T : Object
        {
            // Waits for the object to appear, then looks it up again to return it.
            Until(() => Object.FindObjectOfType<T>() != null, typeof(T).Name + " shown");
            return Object.FindObjectOfType<T>();
        }

        static void Login()
        {
            // No callback; HasLogin becoming true is what ends the wait.
            ClientStart.instance.Login(Phone, "123456", null);
            Until(AppDefine.HasLogin, "logged in");
        }

        /// <summary>
        /// Counts debug log lines that contain "request:" and end with the path; it depends on that
        /// log line format.
        /// </summary>
        int Requests(string path) => File.ReadAllLines(Path.Combine(RunFolder, "log", "DebugLog.txt")).Count(l => l.Contains("request:") && l.EndsWith(path));

        static string Persistent(string name) => Path.Combine(Application.persistentDataPath, name);

        static void Drag(int fingers)
        {
            // One finger raises touch start then drag, two fingers the two-finger pair; either way
            // the touch moves 100 pixels right.
            EasyTouch.HostRaise(fingers == 1 ? EasyTouch.EvtType.On_TouchStart : EasyTouch.EvtType.On_DragStart2Fingers, new Gesture { position = new Vector2(300, 600), touchCount = fingers });
            EasyTouch.HostRaise(fingers == 1 ? EasyTouch.EvtType.On_Drag : EasyTouch.EvtType.On_Drag2Fingers, new Gesture { position = new Vector2(400, 600), touchCount = fingers });
        }

        [Fact]
        public void PlayShowsThePlayerOfEachFileType()
        {
            Boot();
            // Each row is product id, expected player type name and expected shape; an empty shape
            // skips the shape checks.
            foreach (var (id, player, shape) in new (uint, string, string)[] { (10, "MyVideoPlayer", "Normal"), (3, "MyVideoPlayer", "TransparentSideBySide"),
                (5, "MyPicPlayer", ""), (8, "MyPicPlayer", "TransparentTopAndBottom"), (6, "MyChromaPlayer", ""), (7, "MyChromaVideoPlayer", ""), (2, "MyModelPlayer", "") })
            {
                UIScan_Ctrl scan = Play(id);
                Until(() => Object.FindObjectsOfType<MonoBehaviour>().Any(m => m.GetType().Name == player), player + " for product " + id);
                var shown = Object.FindObjectsOfType<MonoBehaviour>().First(m => m.GetType().Name == player);
                // A shaped picture product is split into 144 frames, each cut to its top half.
                if (shape != "" && shown is MyPicPlayer pic)
                {
                    Until(() => pic.frameTexs != null && pic.frameTexs.Count == 144, "frames of " + id);
                    Assert.Equal((128, 36), (pic.w, pic.h)); // the top half of each 128x72 frame
                }
                else if (shape != "")
                {
                    // A shaped video's player must use that side-by-side or top-and-bottom type
                    // and start playing.
                    Assert.Equal(shape, ((MyVideoPlayer)shown).vp.Type.ToString());
                    Until(() => ((MyVideoPlayer)shown).vp.IsPlaying, "video playing");
                }
                // Playing stores the file in ResDir and records the product for the cached user.
                Assert.True(File.Exists(Path.Combine(AppDefine.ResDir, Product(id).GetFileName())));
                Assert.True(GameManager.Instance.CacheConfig.GetUser(GameManager.Instance.CacheConfig.CacheSessionID).HasProduct(id));
                // The scan count is sent in the background; no pending requests means it has
                // reached the server.
                Until(() => EngineHost.PendingRequests == 0, "scan counted");
                scan.OnClickReturn();
                var detail = Open<UIFindDetail_Ctrl>(UIFlag.UI_Find_Detail);
                // The detail page shows the new view count, and after leaving it the player is
                // destroyed within 0.2 s.
                Until(() => Scene.Texts(detail.gameObject).Contains("浏览（1）"), "scan count of " + id);
                detail.OnClickBack();
                EngineHost.RunFor(0.2f);
                Assert.Null(Object.FindObjectOfType(shown.GetType()));
            }
        }

        [Fact]
        public void VipProductNeedsVipAndChargesItsActionOnce()
        {
            Boot();
            // Product 4 is VIP-only: a guest gets the login window, a logged-in non-VIP the points
            // window, and neither gets the scan view.
            Play(4);
            Assert.Null(Scene.Window(UIFlag.UI_Scan));
            Open<UI_LoginCtrl>(UIFlag.UI_Login).onClickBack();
            Login();
            Play(4);
            Assert.Null(Scene.Window(UIFlag.UI_Scan));
            Open<UI_Pt>(UIFlag.UI_Pt).OnClickBack();

            // Logging in again picks up the new VIP grant.
            Server.GrantVip(Phone);
            ClientStart.instance.Login(Phone, "123456", null);
            Until(AppDefine.IsVip, "VIP known");
            Play(4);
            Assert.Equal("TransparentTopAndBottom", Shown<MyVideoPlayer>().vp.Type.ToString());
            // Playing the VIP product charges /usept once.
            Until(() => Requests("/usept") == 1, "vipRes charged");
            Open<UIScan_Ctrl>(UIFlag.UI_Scan).OnClickReturn();
            Play(10);
            Until(() => Object.FindObjectOfType<MyVideoPlayer>()?.vp.Type == VideoPlayerBaseBehaviour.VideoType.Normal, "free product shown");
            // A free product afterwards gets 0.5 s to send anything, and the charge count must
            // still be 1.
            EngineHost.RunFor(0.5f);
            Assert.Equal(1, Requests("/usept"));
        }

        [Fact]
        public void PhotoTargetCarriesContentOntoTheTargetAndBack()
        {
            Boot();
            UIScan_Ctrl scan = Play(10);
            MyVideoPlayer player = Shown<MyVideoPlayer>();
            // Taking a photo target saves the first picture as index 0, creates an image target
            // and hides the SLAM toggle.
            scan.onClickTakePhotoTarget();
            EasyImageTargetBehaviour target = Shown<EasyImageTargetBehaviour>();
            Assert.True(File.Exists(Persistent("0takePhotoTargetName.jpg")) && !scan.mBtnPlaySlam.gameObject.activeSelf);

            // A found target takes the player as its child and switches to ImageTarget; after
            // losing it for a second the player is free again in CommonMovie.
            target.HostFound();
            Assert.Equal((target.transform, UIScan_Ctrl.ScanType.ImageTarget), (player.transform.parent, scan.mScanType));
            target.HostLost();
            EngineHost.RunFor(1);
            Assert.Equal((null, UIScan_Ctrl.ScanType.CommonMovie), (player.transform.parent, scan.mScanType));
        }

        [Fact]
        public void SlamAndPhotoTargetsExcludeEachOtherAndPhotoTargetsStayThree()
        {
            Boot();
            UIScan_Ctrl scan = Play(10);
            MyVideoPlayer player = Shown<MyVideoPlayer>();
            // Turning SLAM on starts the scene tracker and hides the photo-target button; a found
            // SLAM anchor takes the player as its child.
            scan.mBtnPlaySlam.isOn = true;
            Assert.True(Scene.Find("Mine_EasyAR/ARSceneTracker").GetComponent<ARSceneTrackerBehaviour>().Tracking && !scan.mBtnPhotoTarget.activeSelf);
            ARSceneSlam slam = Shown<ARSceneSlam>();
            slam.HostFound();
            Assert.Same(slam.transform, player.transform.parent);
            // While SLAM is on, taking a photo target creates none.
            scan.onClickTakePhotoTarget();
            scan.onClickTakePhotoTarget();
            EngineHost.RunFor(0.2f);
            Assert.Empty(Object.FindObjectsOfType<EasyImageTargetBehaviour>());

            scan.OnClickReturn();
            scan = Play(10);
            // Four rounds still leave only three image targets, indices 0 to 2, and no file for
            // index 3.
            for (int i = 0; i < 4; i++)
            {
                scan.onClickTakePhotoTarget();
                scan.onClickTakePhotoTarget();
                EngineHost.RunFor(0.2f);
            }
            Assert.Equal((3, false), (Object.FindObjectsOfType<EasyImageTargetBehaviour>().Length, File.Exists(Persistent("3takePhotoTargetName.jpg"))));
            // With photo targets present, SLAM does not start: the tracker object has no tracker
            // component.
            scan.mBtnPlaySlam.isOn = true;
            Assert.Null(Scene.Find("Mine_EasyAR/ARSceneTracker").GetComponent<ARSceneTrackerBehaviour>());
        }

        [Fact]
        public void ScanControlsMoveAndSwitchTheContent()
        {
            Boot();
            // Android, so the test's Escape press is handled as back.
            Application.platform = RuntimePlatform.Android;
            UIScan_Ctrl scan = Play(10);
            MyVideoPlayer player = Shown<MyVideoPlayer>();
            CameraDeviceBehaviour device = ARBuilder.Instance.CameraDeviceBehaviours[0];
            // Full screen closes the camera device, stops the render camera and hides the button
            // panel.
            scan.onClickFullScreen();
            Assert.False(scan.mScanType != UIScan_Ctrl.ScanType.FullMovie || scan.mBtnPanel.activeSelf || device.IsOpen || ARBuilder.Instance.RenderCamera);
            scan.mBtnFullCam.onClick.Invoke();
            Assert.True(GyroController.inst.IsFullCam());
            scan.toggleFullScreenDir.isOn = true;
            scan.toggleFullScreenDir.isOn = false;
            // After the direction toggle is turned on and off again, the full camera's z angle is
            // 180 degrees.
            Assert.Equal(180, GyroController.inst.fullCam.transform.localEulerAngles.z, 1);
            // Leaving the full camera keeps the full-screen mode.
            scan.onClickFullScreenBack();
            Assert.False(GyroController.inst.IsFullCam());
            Assert.Equal(UIScan_Ctrl.ScanType.FullMovie, scan.mScanType);
            // After onClickLockFull(false) a one-finger drag leaves the content where it is.
            scan.onClickLockFull(false);
            Vector3 held = player.transform.position;
            Drag(1);
            Assert.Equal(held, player.transform.position);
            // Escape leaves full screen: CommonMovie, with the button panel and camera back on.
            Input.HostKeyDown(KeyCode.Escape);
            EngineHost.Step();
            Assert.Equal(UIScan_Ctrl.ScanType.CommonMovie, scan.mScanType);
            Assert.True(scan.mBtnPanel.activeSelf && device.IsOpen && ARBuilder.Instance.RenderCamera);

            scan.OnClickSwitchCameara();
            Assert.Equal(CameraDeviceBaseBehaviour.DeviceType.Front, device.CameraDeviceType);
            // After switching to the front camera the test waits 1.5 s before reading the
            // content's position and scale.
            EngineHost.RunFor(1.5f);
            Vector3 position = player.transform.position, scale = player.transform.localScale;
            Drag(1);
            Assert.NotEqual(position, player.transform.position);
            // Pinching out enlarges the content, and reset brings the scale back.
            EasyTouch.HostRaise(EasyTouch.EvtType.On_PinchOut, new Gesture { deltaPinch = 30, touchCount = 2 });
            Assert.True(player.transform.localScale.x > scale.x);
            scan.onClickResetPos();
            Assert.Equal(scale, player.transform.localScale);

            scan.OnClickReturn();
            scan = Play(2);
            MyModelPlayer model = Shown<MyModelPlayer>();
            EngineHost.RunFor(1.5f);
            Vector3 upright = model.transform.localEulerAngles;
            // The first press turns the model 90 degrees about X, and the second restores
            // imageCreateRotation.
            scan.OnClickSwitchPrefabRotation();
            Assert.True(Quaternion.Angle(Quaternion.Euler(upright + new Vector3(90, 0, 0)), model.transform.localRotation) < 1);
            scan.OnClickSwitchPrefabRotation();
            Assert.Equal(MyModelPlayer.imageCreateRotation, model.transform.localEulerAngles);
            Quaternion turn = model.rotationObj.transform.rotation;
            // A two-finger drag turns the model's rotation object.
            Drag(2);
            Assert.NotEqual(turn, model.rotationObj.transform.rotation);

            scan.OnClickReturn();
            scan = Play(5);
            MyPicPlayer pic = Shown<MyPicPlayer>();
            // Playing a picture product sets auto play and shows the pause image.
            scan.mBtnPlayPic.onClick.Invoke();
            Assert.True(scan.mBtnPlayPic.gameObject.activeSelf && pic.isAutoPlay && scan.mImgBtnPausePic.activeSelf);
        }

        [Fact]
        public void ReturnDuringADownloadStopsIt()
        {
            // A listener on a free port accepts but never answers, so the mapped download hangs at
            // 0%.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                Boot();
                EngineHost.MapHost("https://res-bucket.oss.example/v10.mp4", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/v10.mp4");
                UIScan_Ctrl scan = Play(10);
                EngineHost.RunFor(0.5f);
                Assert.Contains("0%", Scene.Texts(Scene.Window(UIFlag.UI_Loading).gameObject));
                // Return cancels the download: no requests left, StopAllLoad back to false, no
                // player, and another product then plays normally.
                scan.OnClickReturn();
                EngineHost.RunFor(0.5f);
                Assert.True(EngineHost.PendingRequests == 0 && !GameManager.Instance.ResMgr.StopAllLoad && Object.FindObjectOfType<MyVideoPlayer>() == null);
                Play(3);
                Shown<MyVideoPlayer>();
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void FailedDownloadShowsATip()
        {
            Boot();
            // With the server gone the download fails: a tip appears, the loading window closes
            // and no player is made.
            Server.Dispose();
            Play(10);
            Until(() => Tips().Contains("下载资源失败！"), "download failed tip");
            Assert.True(Scene.Window(UIFlag.UI_Loading) == null && Object.FindObjectOfType<MyVideoPlayer>() == null);
        }

        [Fact]
        public void CaptureOpensTheShareWindowAndSharesThePicture()
        {
            Boot();
            Login();
            UIScan_Ctrl scan = Play(10);
            Shown<MyVideoPlayer>();
            // Capture writes share.png and then opens the share window.
            scan.OnClickCapture();
            Until(() => Scene.Window(UIFlag.UI_SharePic) != null, "share window");
            Assert.True(File.Exists(Persistent("share.png")));
            var share = Open<UI_SharePic>(UIFlag.UI_SharePic);
            // Saving writes a second png beside share.png.
            share.onClickSavePic();
            Assert.Contains(Directory.GetFiles(Application.persistentDataPath, "*.png"), f => Path.GetFileName(f) != "share.png");
            foreach (string jpg in new[] { Persistent("a.jpg"), Persistent("b.jpg") }) // a save to a path writes it, then the next one
            {
                share.savePic(jpg);
                Until(() => { try { return File.ReadAllBytes(jpg).Length > 0; } catch (IOException) { return false; } }, jpg + " written and closed");
            }
            // Share index 2 sends share.png to WeChat Moments; success shows a tip and charges
            // once.
            share.onClickShare(2);
            Assert.Equal((PlatformType.WeChatMoments, Persistent("share.png")), (ShareSDK.Shared.Last().Key, (string)ShareSDK.Shared.Last().Value.Params["imagePath"]));
            Until(() => Tips().Contains("分享成功！") && Requests("/usept") == 1, "shared and charged");
        }

        [Fact]
        public void RecordingStartsAfterRecHelpAndItsFileOpensTheShareWindow()
        {
            Boot();
            Login();
            UIScan_Ctrl scan = Play(10);
            Shown<MyVideoPlayer>();
            scan.onClickVcr();
            RecorderBaseBehaviour recorder = ARBuilder.Instance.RecorderBehaviour;
            // Opening the recorder shows the recording help and starts recording at once.
            Assert.True(scan.mRecHelp.gameObject.activeSelf && scan.inRecVcr && recorder.IsRecording);
            EngineHost.RunFor(2);
            // onBegin stops recording and writes the file, but the share window waits for the
            // finish event.
            scan.mRecHelp.onBegin();
            Assert.False(recorder.IsRecording || scan.inRecVcr || Scene.Window(UIFlag.UI_SharePic) != null);
            Assert.True(File.Exists(recorder.OutputFile));
            recorder.HostFinishRecord();
            Assert.NotNull(Scene.Window(UIFlag.UI_SharePic));
            // Share index 1 sends the recorded file as videoPath and charges once.
            Open<UI_SharePic>(UIFlag.UI_SharePic).onClickShare(1);
            Assert.Equal(recorder.OutputFile, ShareSDK.Shared.Last().Value.Params["videoPath"]);
            Until(() => Requests("/usept") == 1, "share charged");
        }

        [Fact]
        public void NonVipRecordingStopsAfterFifteenSeconds()
        {
            Boot();
            UIScan_Ctrl scan = Play(10);
            Shown<MyVideoPlayer>();
            scan.onClickVcr();
            // Without login the recording is still running at 15 s and has stopped by 17 s, with a
            // tip giving the 15 s limit.
            EngineHost.RunFor(15);
            Assert.True(ARBuilder.Instance.RecorderBehaviour.IsRecording);
            EngineHost.RunFor(2);
            Assert.False(ARBuilder.Instance.RecorderBehaviour.IsRecording || scan.inRecVcr);
            Assert.Contains("非会员只能录制15秒视频!", Tips());
        }
    }
}
