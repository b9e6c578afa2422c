/*
 * Drives the login window, user tab, settings, points and VIP screens inside the running scene and
 * checks the outcome both on screen and in the users the test server stores. Small helpers find
 * widgets by path under the login window, fill input fields and pass handler names to Scene.Call.
 * Tests then wait with Until, because server replies arrive over later frames. Tips1 counts
 * matching tip texts before and after an action, so it proves that exactly one new tip appeared.
 * Most tests start with Boot and log in with the seeded phone and the code 123456.
 */
using System;
using System.Linq;
using System.Net.Http;
using StandInPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AccountTests : AppTest
    {
        /// <summary>
        /// Seeded names an account the server already holds with password 123456, which the
        /// empty-field test checks stays unchanged; NewPhone has no account until a test registers
        /// or logs in with it.
        /// </summary>
        const string Seeded = "13800000000", NewPhone = "13900000001";

        // Type, Tap and Active take paths inside the login window.
        static void Type(string path, string text) => Scene.Find("ui_login/" + path).GetComponent<InputField>().text = text;
        /// <summary>
        /// Tap passes the object at the path and a handler name to Scene.Call, so steps name
        /// handlers such as onClickLogin rather than buttons.
        /// </summary>
        static void Tap(string path, string method) => Scene.Call(Scene.Find("ui_login/" + path), method);
        /// <summary>
        /// Looked up again on every access, so after a second Boot it finds the new scene's user
        /// tab rather than one from the earlier start.
        /// </summary>
        static UI_UserCtrl UserTab => Scene.Find("ui_mainmenu/m_UserCtrl").GetComponent<UI_UserCtrl>();
        static bool Active(string path) => Scene.Find("ui_login/" + path).activeInHierarchy;
        /// <summary>
        /// Matches a substring of the joined tip texts, so an older tip with the same words also
        /// satisfies it.
        /// </summary>
        static void UntilTip(string text) => Until(() => Tips().Contains(text), "tip " + text);
        /// <summary>
        /// Expects the web view window to be open; Open returns null through the as-cast when it is
        /// not.
        /// </summary>
        static void WebBack() => Open<UI_Webview>(UIFlag.UI_Webview).onClickBack();
        static UIMgr UI => GameManager.Instance.UIMgr;
        /// <summary>
        /// Counts only texts that equal the message exactly and sit on active objects, unlike Tips,
        /// which also reads inactive children.
        /// </summary>
        static int Shown(string text) => UI.tipInfo().GetComponentsInChildren<Text>().Count(t => t.text == text);

        /// <summary>
        /// Example: if the message is already shown once, n is 1 and the action must bring the
        /// count to 2, so a tip left over from an earlier step cannot pass for a new one.
        /// </summary>
        static void Tips1(Action a, string text)
        {
            int n = Shown(text);
            a();
            Assert.Equal(n + 1, Shown(text));
        }

        // Opens the login window from the user tab and logs in with phone and code (SMS code or password).
        static void Login(string phone, string code)
        {
            // When nobody is logged in, clicking the head opens the login window that PanelLogin
            // then fills.
            UserTab.OnClickHead();
            PanelLogin(phone, code);
            // Waits for both the login flag and the closed window, so the next step never finds
            // the login window still covering the screen.
            Until(() => AppDefine.HasLogin() && Scene.Window(UIFlag.UI_Login) == null, "login");
        }

        /// <summary>
        /// Sends the form without waiting; each caller waits for whatever result it expects.
        /// </summary>
        static void PanelLogin(string phone, string code)
        {
            Type("mLoginPanel/inputUserName", phone);
            Type("mLoginPanel/inputCode", code);
            Tap("mLoginPanel", "onClickLogin");
        }

        static void Register(string phone, string code, string pwd)
        {
            // Switches from the login panel to the register panel; the code goes into the field
            // named inputMail.
            Tap("mLoginPanel", "onClickRegister");
            Type("mRegisterPanel/inputUserName", phone);
            Type("mRegisterPanel/inputMail", code);
            Type("mRegisterPanel/inputPassWord", pwd);
            Tap("mRegisterPanel", "onClickNext");
        }

        static void ResetPassword(string phone, string code, string pwd)
        {
            // The phone is typed on the login panel because the reset button there refuses an
            // empty phone, as the empty-field test shows.
            Type("mLoginPanel/inputUserName", phone);
            Tap("mLoginPanel", "onClickResetPassword");
            Type("mResetPanel/inputCode", code);
            Type("mResetPanel/inputPassword", pwd);
            Tap("mResetPanel", "changePassword");
        }

        // Another device logs in to that account (its own POST /login).
        void LoginFromOtherDevice(string phone, string code)
        {
            // Posts straight to the server with its own device id, outside the app, to act as a
            // second phone.
            using var http = new HttpClient();
            // The values are not URL-escaped, so this works only because phone and code are
            // digits.
            var form = new StringContent($"user={phone}&code={code}&auto=0&deviceId=other-phone", System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
            // The reply must carry userData, i.e. the server accepted this login; .Result blocks
            // until the reply arrives.
            Assert.Contains("userData", http.PostAsync(Server.BaseUrl + "/login", form).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Job02_RememberedUserLogsInAutomaticallyUntilAnotherDeviceTakesOver()
        {
            Boot();
            Login(Seeded, "123456");
            // The remembered user and device stay in the run folder, so this start tries the
            // automatic login.
            Boot(); // the next start in the same run folder
            Until(() => AppDefine.HasLogin(), "auto login");
            Assert.Equal(Seeded, GameManager.Instance.DataMgr.UserName);
            LoginFromOtherDevice(Seeded, "123456");
            // The app's periodic check notices the newer login and logs this device out with the
            // "logged in on another device" tip.
            Until(() => !AppDefine.HasLogin(), "logged out by CheckLogin");
            Assert.Contains("您的账号已在其他设备登录", Tips());
        }

        [Fact]
        public void AutoLoginPassesOnlyForTheDeviceOfTheLastLogin()
        {
            Boot();
            Login(Seeded, "123456");
            // The other device logs in before the restart, so the remembered login no longer
            // belongs to this device.
            LoginFromOtherDevice(Seeded, "123456");
            Boot();
            UntilTip("登录已失效，请重新登录");
            Assert.False(AppDefine.HasLogin());
            // The default "x" tells a key cleared to "" apart from a key that was never written.
            Assert.Equal("", PlayerPrefs.GetString("gUserName", "x"));
        }

        [Fact]
        public void Job09_LoginWithSmsCodeRemembersUserAndShowsName()
        {
            Boot();
            // Shows the user tab first, so its name text is the one checked after login.
            Scene.Find("ui_mainmenu/m_UserToggle").GetComponent<Toggle>().isOn = true;
            UserTab.OnClickHead();
            Type("mLoginPanel/inputUserName", NewPhone);
            Tap("mLoginPanel", "onClickGetCode");
            // The server records the last SMS code per phone; the test reads it back instead of
            // typing a fixed code.
            Until(() => Server.LastCode(NewPhone) != null, "SMS code");
            PanelLogin(NewPhone, Server.LastCode(NewPhone));
            Until(() => Scene.Window(UIFlag.UI_Login) == null, "login window closes");
            Assert.Equal(NewPhone, UserTab.textUserName.text);
            // A code login both remembers the phone and sets the remember flag to 1.
            Assert.Equal(NewPhone, PlayerPrefs.GetString("gUserName"));
            Assert.Equal(1, PlayerPrefs.GetInt("gRemember"));
        }

        [Fact]
        public void Job10_RegisterCreatesTheAccount()
        {
            Boot();
            UserTab.OnClickHead();
            Register(NewPhone, "1234", "secret1");
            Until(() => Scene.Window(UIFlag.UI_Login) == null, "register returns");
            // The registered password is stored exactly as typed.
            Assert.Equal("secret1", Server.FindUser(NewPhone).Password);
        }

        [Fact]
        public void Job11_ResetPasswordSetsItAndShowsLoginPanel()
        {
            Boot();
            UserTab.OnClickHead();
            ResetPassword(Seeded, "1234", "newpass");
            // A successful reset returns to the login panel and hides the reset panel.
            Until(() => Active("mLoginPanel"), "login panel");
            Assert.False(Active("mResetPanel"));
            Assert.Equal("newpass", Server.FindUser(Seeded).Password);
        }

        [Fact]
        public void EachFormTipsForEmptyFieldsAndShortPassword()
        {
            Boot();
            UserTab.OnClickHead();
            // Each step is "path text", typed when the first word holds a slash; "panel handler
            // tip", tapped and expected to add exactly one tip; or "panel handler", a plain tap.
            // Example: typing 12345 and tapping onClickNext must give the under-6-characters tip.
            string[] steps =
            {
                "mLoginPanel onClickLogin 请输入手机号", "mLoginPanel onClickResetPassword 请输入手机号",
                "mLoginPanel/inputUserName " + NewPhone, "mLoginPanel onClickLogin 请输入验证码",
                "mLoginPanel onClickRegister", "mRegisterPanel onClickNext 请输入手机号",
                "mRegisterPanel/inputUserName " + NewPhone, "mRegisterPanel onClickNext 请输入验证码",
                "mRegisterPanel/inputMail 1234", "mRegisterPanel/inputPassWord 12345", "mRegisterPanel onClickNext 密码长度不能少于6位",
                "mRegisterPanel onClickBack", "mLoginPanel onClickResetPassword", "mResetPanel changePassword 请输入验证码",
                "mResetPanel/inputCode 1234", "mResetPanel/inputPassword 12345", "mResetPanel changePassword 密码长度不能少于6位",
            };
            foreach (string step in steps)
            {
                // Split on spaces, so no typed value or tip in a step may contain a space.
                string[] w = step.Split(' ');
                if (w[0].Contains('/')) { Type(w[0], w[1]); continue; }
                if (w.Length > 2) Tips1(() => Tap(w[0], w[1]), w[2]);
                else Tap(w[0], w[1]);
            }
            // Gives any request that got through half a second to reach the server before checking
            // that nothing changed there.
            EngineHost.RunFor(0.5f);
            Assert.Null(Server.FindUser(NewPhone));
            Assert.Equal("123456", Server.FindUser(Seeded).Password);
        }

        [Fact]
        public void ServerRefusalsAreShownAsTipsAndTheEnvelopeCodeDecides()
        {
            Boot();
            UserTab.OnClickHead();
            // A five-digit phone gets a format refusal when a code is requested.
            Type("mLoginPanel/inputUserName", "12345");
            Tap("mLoginPanel", "onClickGetCode");
            UntilTip("手机号码格式不正确");
            PanelLogin(Seeded, "0000");
            // A wrong code shows a tip and leaves the user logged out.
            UntilTip("验证码错误");
            Assert.False(AppDefine.HasLogin());
            Register(Seeded, "1234", "secret1");
            UntilTip("该手机号已注册");
            // A refused register or reset keeps its own panel open so the user can correct the
            // form.
            Assert.True(Active("mRegisterPanel"));
            Tap("mRegisterPanel", "onClickBack");
            ResetPassword(NewPhone, "1234", "secret1");
            UntilTip("用户不存在");
            Assert.True(Active("mResetPanel"));
        }

        [Fact]
        public void Job12_SettingsPagesUpdateLoginLogoutAndClearCache()
        {
            Boot();
            UserTab.OnClickSetting();
            var setting = Open<UI_Setting>(UIFlag.UI_Setting);
            // With nobody logged in, the login/logout entry reads "login".
            Assert.Equal("登录", setting.loginTxt.text);
            setting.onClickYiJian();
            // Feedback and about pages load in the in-app web view, checked by the suffix of the
            // last loaded URL.
            Assert.EndsWith("/yijianfankui", UniWebView.LoadedUrls[^1]);
            WebBack();
            setting.onClickGuanyu();
            Assert.EndsWith("/about", UniWebView.LoadedUrls[^1]);
            WebBack();
            setting.onClickGuLi();
            // With the server's app version unchanged, the update check only says the app is up to
            // date.
            UntilTip("已经是最新了");
            // Once the server reports version 2, the same button opens the download URL outside
            // the app.
            Server.SetAppVersion(2, "https://www.example.com/new.apk");
            setting.onClickGuLi();
            Until(() => EngineHost.OpenedUrls.Contains("https://www.example.com/new.apk"), "download URL");
            // Logged out, this entry opens the login window instead of logging out.
            setting.logout();
            PanelLogin(Seeded, "123456");
            Until(() => setting.loginTxt.text == "退出", "back on settings, logged in");
            setting.logout();
            Assert.False(AppDefine.HasLogin());
            Assert.Equal("登录", setting.loginTxt.text);
            var cache = GameManager.Instance.CacheConfig;
            // Puts product 3 into the current session's cache so that clearing has something to
            // remove.
            cache.AddCache(cache.CacheSessionID, 3);
            Tips1(setting.clearCache, "缓存已清除！");
            Assert.Empty(cache.GetUser(cache.CacheSessionID).ListProduct);
        }

        [Fact]
        public void Job13_PointsPageShowsVipStateRedeemsOnlyRegisteredCodesAndOpensLinks()
        {
            Boot();
            Login(Seeded, "123456");
            UserTab.OnClickVip();
            var pt = Open<UI_Pt>(UIFlag.UI_Pt);
            // A user without VIP sees the "not a VIP member" text.
            Assert.Equal("您还不是vip会员哦", pt.txtVipState.text);
            pt.androdiInputCode.text = "VIP-2024";
            pt.OnClickActivate();
            // A code the server does not know is refused with a tip.
            UntilTip("兑换码无效");
            Server.RegisterVipCode("VIP-2024", 30);
            pt.OnClickActivate();
            Until(() => pt.txtVipState.text.StartsWith("vip到期时间:"), "VIP state");
            // Redeeming a registered code sets a VIP end time later than now on the server.
            Assert.True(Server.FindUser(Seeded).VipTime > DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            pt.OnClickGetPt();
            pt.OnClickHelp();
            // The whole list is compared, so these two links must be the only URLs opened outside
            // the app in this test, in this order.
            Assert.Equal(new[] { "https://www.example.com/vipBuy", "https://www.example.com/vipExplain" }, EngineHost.OpenedUrls);
        }

        [Fact]
        public void VipPageNeedsLoginOpensLinksInWebViewAndShowsRedeemedVip()
        {
            Boot();
            // Opened directly, without login, so the first redeem attempt must send the user to
            // login.
            var vip = UI.ShowUI(UIFlag.UI_Vip) as UI_Vip;
            vip.inputCode.text = "GOLD";
            vip.onClickGoVip();
            Assert.NotNull(Scene.Window(UIFlag.UI_Login));
            Login(Seeded, "123456");
            vip.onClickHelp();
            Assert.EndsWith("/vipExplain", UniWebView.LoadedUrls[^1]);
            WebBack();
            // The test expects the last argument, 50, to reach the points count after redeeming.
            Server.RegisterVipCode("GOLD", 30, 0, 50);
            vip.onClickGoVip();
            Until(() => vip.vipFlag.activeSelf, "VIP flag");
            Assert.False(vip.btnUp.gameObject.activeSelf);
            Assert.Equal(50, GameManager.Instance.DataMgr.PtCount);
        }

        [Fact]
        public void NonVipMeetsLoginOrPointsWindowAndVipRunsTheAction()
        {
            Boot();
            int runs = 0;
            // Logged out, the action is withheld and the login window opens.
            AppDefine.ShowPtCast(null, ActionUsePt.EType.greenPic3d, () => runs++);
            Assert.NotNull(Scene.Window(UIFlag.UI_Login));
            Login(Seeded, "123456");
            AppDefine.ShowPtCast(null, ActionUsePt.EType.greenPic3d, () => runs++);
            // Logged in without VIP, the points window opens and the action still does not run.
            Assert.NotNull(Scene.Window(UIFlag.UI_Pt));
            Assert.Equal(0, runs);
            Server.GrantVip(Seeded);
            // VIP granted on the server reaches the app only through its periodic login check,
            // hence the wait.
            Until(() => AppDefine.IsVip(), "CheckLogin brings the VIP");
            AppDefine.ShowPtCast(null, ActionUsePt.EType.greenPic3d, () => runs++);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void IosBuyIsAnsweredUnpaidAndReviewModeCountsPurchases()
        {
            Boot();
            Login(Seeded, "123456");
            // Switching to iPhone makes the points window show its iOS panel instead of the
            // Android one.
            Application.platform = RuntimePlatform.IPhonePlayer;
            UserTab.OnClickVip();
            var pt = Open<UI_Pt>(UIFlag.UI_Pt);
            Assert.True(pt.iosPanel.activeSelf);
            Assert.False(pt.androidPanel.activeSelf);
            pt.OnClickIosGo();
            var client = Scene.Find("ClientStart");
            // Delivers the purchase result the way the store's callback would reach ClientStart.
            client.SendMessage("OnIosIap", "receipt-from-store"); // the store's answer to the purchase
            UntilTip("支付未完成");
            // The server treats the receipt as unpaid, so no VIP time is granted.
            Assert.Equal(0, Server.FindUser(Seeded).VipTime);
            AppDefine.isIosCheck = true; // what the iOS review check file sets
            pt.iosToggleMonth.isOn = true;
            pt.OnClickIosGo();
            client.SendMessage("OnIosIap", "receipt-from-store");
            // With isIosCheck set, the monthly purchase is counted locally as 100 and saved under
            // IosCheckVal, not sent for payment.
            Assert.Equal("100", pt.iosCheckVal.text);
            Assert.Equal(100, PlayerPrefs.GetInt("IosCheckVal"));
        }

        [Fact]
        public void PointsCheckBoxRefusesShortPointsAndRunsItsActionOtherwise()
        {
            // The points are granted before Boot, so the login that follows loads 10 points.
            Server.GrantPoints(Seeded, 10);
            Boot();
            Login(Seeded, "123456");
            var box = UI.ShowUI(UIFlag.UI_PtCheckBox) as UI_PtChecBox;
            box.ShowBox(null, 20, () => ClientStart.instance.ActionPt(ActionUsePt.EType.greenPic3d));
            Assert.Equal("消耗20积分", box.txtCast.text);
            // 20 exceeds the 10 held: one "not enough points" tip, and the box stays open.
            Tips1(box.OnClickPlay, "您的积分不足!");
            Assert.NotNull(Scene.Window(UIFlag.UI_PtCheckBox));
            box.ShowBox(null, 10, () => ClientStart.instance.ActionPt(ActionUsePt.EType.greenPic3d));
            box.OnClickPlay();
            Assert.Null(Scene.Window(UIFlag.UI_PtCheckBox));
            // Cost 10 with 10 held closes the box and runs the action, which charges on the
            // server; 10 − 10 leaves 0.
            Until(() => GameManager.Instance.DataMgr.PtCount == 0, "points charged on the server");
        }
    }
}
