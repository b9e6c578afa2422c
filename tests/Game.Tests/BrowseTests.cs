// Browsing (home, find, category, detail, search, my lists) and the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandInPlayer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;
public class BrowseTests : AppTest
{
    /// <summary>
    /// Carousel is the home page's recommendation strip; Found is the result list of the search
    /// window.
    /// </summary>
    const string Phone = "13800000000", Menu = "ui_mainmenu/", Carousel = Menu + "m_MainPageCtrl/m_RecommandCtrl", Found = "ui_search/m_Item/m_Rect";

    static GameObject Go(string path) => Scene.Find(path);
    static T Get<T>(string path) where T : Component => Go(path).GetComponent<T>();
    /// <summary>
    /// Casts each visible cell to UIItem and reads its title, in cell order.
    /// </summary>
    static List<string> Titles(LoopScrollRect rect) => rect.Cells.Select(c => ((UIItem)c).m_TextName.text).ToList();
    static void Shows(LoopScrollRect rect, params string[] titles) => Assert.Equal(titles, Titles(rect));
    static ui_commonlistctrl List() => Open<ui_commonlistctrl>(UIFlag.UI_CommonList);
    static UIFindDetail_Ctrl Detail() => Open<UIFindDetail_Ctrl>(UIFlag.UI_Find_Detail);
    /// <summary>
    /// Takes the first text under the detail window, which is the product title.
    /// </summary>
    static string DetailTitle() => Scene.Texts(Detail().gameObject)[0];
    string Res(string file) => Path.Combine(RunFolder, "res", file);

    /// <summary>
    /// The first pause lets requests go out, the wait lets replies arrive, and the second pause
    /// lets the UI apply them.
    /// </summary>
    static void Settle()
    {
        EngineHost.RunFor(0.1f);
        Until(() => EngineHost.PendingRequests == 0, "answers");
        EngineHost.RunFor(0.1f);
    }

    // The offline cache file of session "test", written and read as CacheConfig does.
    void WriteCache(params uint[] idTimePairs)
    {
        Directory.CreateDirectory(Res(""));
        var user = new CacheUser { SessionID = "test" };
        for (int i = 0; i < idTimePairs.Length; i += 2)
            user.ListProduct.Add(new CacheUser.CacheProductData { Id = idTimePairs[i], time = idTimePairs[i + 1] });
        var fs = new XQFileStream(Res("cache.txt"), false);
        fs.WriteInt(1);
        user.Save(fs);
        fs.Close();
    }

    List<uint> ReadCache()
    {
        // Returns the cached product IDs in their stored order.
        var fs = new XQFileStream(Res("cache.txt"), true);
        var user = new CacheUser();
        Assert.Equal(1, fs.ReadInt());
        user.Load(fs);
        fs.Close();
        return user.ListProduct.Select(p => p.Id).ToList();
    }

    static void LogIn()
    {
        bool done = false;
        // Logs in through ClientStart directly, without the login window, and waits for its
        // callback.
        ClientStart.instance.Login(Phone, "123456", () => done = true);
        Until(() => done, "logged in");
    }

    static LoopScrollRect Search(string text)
    {
        Open<UI_SearchCtrl>(UIFlag.UI_Search).m_Input.text = text;
        // The search window is fetched again for the click; the result list is read only after the
        // search runs.
        Open<UI_SearchCtrl>(UIFlag.UI_Search).OnClickSearch();
        return Get<LoopScrollRect>(Found);
    }

    [Fact]
    public void HomeTabShowsCarouselRecommendationsAndCategoryLists()
    {
        Boot();
        // Two carousel pages show two active dots out of five; the current dot is opaque and the
        // others half transparent.
        Image[] dots = Enumerable.Range(0, 5).Select(i => Get<Image>(Carousel + "/points/p" + i)).ToArray();
        Assert.Equal(new[] { true, true, false, false, false }, dots.Select(d => d.gameObject.activeSelf));
        Assert.Equal(new[] { 1f, 0.5f }, new[] { dots[0].color.a, dots[1].color.a });
        var carousel = Get<MainPage_RecommandCtrl>(Carousel);
        // The first page has a URL, so clicking it opens that URL outside the app.
        carousel.OnClickImage();
        Assert.Equal("https://www.example.com/activity", EngineHost.OpenedUrls.Last());
        Settle();
        Assert.NotNull(Get<RawImage>(Carousel + "/m_RawImage").texture);
        var items = Go(Menu + "m_MainPageCtrl/m_ItemList").GetComponentsInChildren<MainPageItem>();
        // Each item shows name, filter label, VIP flag and whether its preview texture has loaded.
        Assert.Equal(new[] { "上下魔术 推荐 True True", "双屏舞者 推荐 False True" },
            items.Select(i => $"{i.m_TextName.text} {i.m_TextFilter.text} {i.m_VipFlag.activeSelf} {i.m_RawBg.texture != null}"));

        Until(() => dots[1].color.a == 1f, "next page");
        float shownAt = Time.time;
        Until(() => dots[0].color.a == 1f, "first page again");
        // Measured from page 2 to page 1, one page change takes about 2 seconds.
        Assert.InRange(Time.time - shownAt, 1.9f, 2.2f);
        Until(() => dots[1].color.a == 1f, "next page");
        // The second page has no URL of its own, so clicking it opens the product detail.
        carousel.OnClickImage();
        Assert.Equal("恐龙模型", DetailTitle());
        Detail().OnClickBack();

        Get<MainPageCtrl>(Menu + "m_MainPageCtrl").OnClickTX();
        Assert.Equal("特效", List().m_TextTitle.text);
        Shows(List().m_ItemListCtrl.m_Rect, "绿幕人像", "烟花转盘");
    }

    [Fact]
    public void CarouselHiddenWhileItsPreviewLoadsLeavesThatPreviewToItsOtherViews()
    {
        Boot();
        Settle();
        Until(() => Get<Image>(Carousel + "/points/p1").color.a == 1f, "next page, its preview loading");
        Get<UI_MainMenuCtrl>("ui_mainmenu").OnClickTwoCode();
        // Feeds the scanner the code text of product 2, as a scanned image would.
        EasyAR.ARBuilder.Instance.ARCameraBehaviours[0].HostTextMessage(Utility.Util.GetCode(2));
        Settle();
        Assert.Equal("恐龙模型", DetailTitle());
        // The preview left behind by the hidden carousel still reaches the detail view of the same
        // product.
        Assert.NotNull(Get<RawImage>("ui_find_detail/m_PreviewImage").texture);
        Detail().OnClickBack();
        Open<UI_scanTwoCode>(UIFlag.UI_scanTwoCode).onClickBack();
        Until(() => Get<Image>(Carousel + "/points/p1").color.a == 1f, "that page again");
        Assert.NotNull(Get<RawImage>(Carousel + "/m_RawImage").texture);
    }

    [Fact]
    public void CarouselDotTappedWhileNextPreviewLoadsKeepsTheTappedPagesPreview()
    {
        Boot();
        Settle();
        Texture first = Get<RawImage>(Carousel + "/m_RawImage").texture;
        Until(() => Get<Image>(Carousel + "/points/p1").color.a == 1f, "next page, its preview loading");
        // Tapping dot 0 while page 1's preview is still loading must not let that late reply
        // replace the image.
        Get<MainPage_RecommandCtrl>(Carousel).OnClickPoint(0);
        Settle();
        Assert.Same(first, Get<RawImage>(Carousel + "/m_RawImage").texture);
    }

    [Fact]
    public void HomeItemsHiddenWhileTheirPreviewsLoadShowThemOnlyWhenShownAgain()
    {
        Boot();
        // Switches to the find tab before the home previews load, so the home items are hidden
        // while they arrive.
        Get<Toggle>(Menu + "m_mainTop/m_mainPageToggle2").isOn = true;
        Settle();
        var items = Go(Menu + "m_MainPageCtrl/m_ItemList").GetComponentsInChildren<MainPageItem>(true);
        Assert.All(items, i => Assert.False(i.m_RawBg.gameObject.activeSelf));
        Get<Toggle>(Menu + "m_mainTop/m_mainPageToggle1").isOn = true;
        Settle();
        Assert.All(items, i => Assert.True(i.m_RawBg.gameObject.activeSelf && i.m_RawBg.texture != null));
    }

    [Fact]
    public void CategoryListRefreshedThenLeftReleasesItsPreviews()
    {
        Boot();
        Get<MainPageCtrl>(Menu + "m_MainPageCtrl").OnClickTX();
        Settle();
        List().OnClickDelBtn();
        Settle();
        Texture shown = ((UIItem)List().m_ItemListCtrl.m_Rect.Cells[0]).m_RawBg.texture;
        // UnityEngine.Object overrides ==, so this checks for a live texture rather than a plain
        // reference.
        Assert.True(shown != null, "preview shown after the refresh");
        List().OnClickBack();
        Get<MainPageCtrl>(Menu + "m_MainPageCtrl").OnClickZW();
        Settle();
        // The same texture now compares equal to null, i.e. it was destroyed along with the list
        // it belonged to.
        Assert.True(shown == null, "preview released with its list");
    }

    [Fact]
    public void FindTabShowsRandomListedCardAndAnimatesToNext()
    {
        Boot();
        Settle();
        Get<Toggle>(Menu + "m_mainTop/m_mainPageToggle2").isOn = true;
        GameObject front = Go(Menu + "m_MainPageFind/panel1"), back = Go(Menu + "m_MainPageFind/panel2");
        Settle();
        string Title(GameObject p) => p.transform.Find("m_TextTitle").GetComponent<Text>().text;
        // The front card shows one product from the catalogue, which must be listed.
        GameConfigInfo.ProductInfo shown = GameManager.Instance.DataMgr.Config.Product.Single(p => p.Title == Title(front));
        Assert.True(shown.IsShowInList);
        List<string> texts = Scene.Texts(front);
        // The card texts include the product's type name, its code and a view count of 0.
        Assert.Subset(texts.ToHashSet(), new HashSet<string> { Utility.Util.GetProducEnumName((EProductType)shown.ProductType), shown.Code, "浏览（0）" });
        Assert.Equal(shown.Sign != "", texts.Contains("#" + shown.Sign));
        Assert.NotNull(front.transform.Find("m_PreviewImage").GetComponent<RawImage>().texture);

        string next = Title(back);
        Assert.NotEqual(shown.Title, next);
        // At 0.25 s both cards are visible mid-animation; by 0.65 s only the back card remains.
        Get<Button>(Menu + "m_MainPageFind/btnNext").OnPointerClick(null);
        EngineHost.RunFor(0.25f);
        Assert.True(front.activeSelf && back.activeSelf);
        EngineHost.RunFor(0.4f);
        Assert.True(back.activeSelf && !front.activeSelf);
        Assert.Equal(next, Title(back));

        // A favourite answered after the card moved on to the next product stays with its own product.
        LogIn();
        var card = back.GetComponent<FindDetailPanel>();
        // The card shows product 1 when the favourite is sent and product 3 by the time the reply
        // lands.
        card.OnRefreshWnd(GameManager.Instance.DataMgr.Config.GetProduct(1));
        card.OnClickCollect();
        card.OnRefreshWnd(GameManager.Instance.DataMgr.Config.GetProduct(3));
        Settle();
        // The server appends 1 to the seeded favourites 2 and 5.
        Assert.Equal(new uint[] { 2, 5, 1 }, Server.FindUser(Phone).Collect);
        Assert.Equal("收藏", back.transform.Find("m_TextCollect").GetComponent<Text>().text);
        // Only product 1 gets a local favourite time; product 3's card keeps the plain "favourite"
        // text.
        Assert.Equal((true, false), (ProductLocalSaveTime.GetTime(ProductLocalSaveTime.EType.collect, 1) > 0, ProductLocalSaveTime.GetTime(ProductLocalSaveTime.EType.collect, 3) > 0));
    }

    [Fact]
    public void CategoryTabSwitchesByToggleAndSidewaysDragWrapping()
    {
        Boot();
        Settle();
        // The default category lists two products, and the qj toggle lists one.
        Get<Toggle>(Menu + "m_FilterToggle").isOn = true;
        var rect = Get<LoopScrollRect>(Menu + "m_FilterCtrl/m_ItemListCtrl/m_Rect");
        Shows(rect, "绿幕人像", "烟花转盘");
        Get<Toggle>(Menu + "m_FilterCtrl/qj").isOn = true;
        Shows(rect, "星空隧道");

        void Drag(float dx, float dy, IBeginDragHandler on = null)
        {
            on ??= Get<FilterBack>(Menu + "m_FilterCtrl/m_FilterBack");
            // Each drag starts at (300, 500) and ends displaced by (dx, dy), with begin and end
            // only.
            var e = new PointerEventData(null) { pressPosition = new Vector2(300, 500) };
            on.OnBeginDrag(e);
            e.position = e.pressPosition + new Vector2(dx, dy);
            ((IEndDragHandler)on).OnEndDrag(e);
        }
        // Leftward by 31 from a list cell returns from qj to the first category, so drags that
        // start on cells count too.
        Drag(-31, 5, (UIItemFilter)rect.Cells[0]);
        Shows(rect, "绿幕人像", "烟花转盘");
        Drag(30, 0);
        // 30 pixels is not enough, and a drag with more vertical than horizontal travel is
        // ignored.
        Drag(40, 45);
        Shows(rect, "绿幕人像", "烟花转盘");
        Drag(35, 0);
        Shows(rect, "星空隧道");
        // Each rightward drag past 30 pixels moves one category on: first to qj, then to sl.
        Drag(31, 0);
        Shows(rect, "小熊猫");
        Assert.True(Get<Toggle>(Menu + "m_FilterCtrl/sl").isOn);

        ((UIItemFilter)rect.Cells[0]).OnPointerClick(null);
        Assert.Equal("小熊猫", DetailTitle());
    }

    [Fact]
    public void DetailShowsProductClearsCacheSharesAndSearchesTag()
    {
        // Product 1 is cached at time 100 and has a video file, so the detail shows it as cached.
        WriteCache(1, 100);
        File.WriteAllBytes(Res("v1.mp4"), new byte[] { 1 });
        Boot();
        // Adds one view on the server, so the detail reads one view.
        NetHttp.Instance.Send(new ActionAddScan { sendProductId = "1" }, null); // as a scan counts it
        Settle();
        Get<UI_MainMenuCtrl>("ui_mainmenu").OnClickSearch();
        ((UIItem)Search("1").Cells.Single()).OnClickItem();
        Settle();
        var detail = Detail();
        Assert.Equal(new[] { "新春活动", "首页", "点开了解新春AR活动。", "清除缓存", "收藏", "XR4T9B", "#活动", "浏览（1）" }, Scene.Texts(detail.gameObject));
        Assert.NotNull(Get<RawImage>("ui_find_detail/m_PreviewImage").texture);

        // Clearing the cache marks it uncached, deletes the video and the cache entry, and shows a
        // tip.
        detail.OnClickCached();
        Assert.Equal("未缓存", Get<Text>("ui_find_detail/m_TextCache").text);
        Assert.False(File.Exists(Res("v1.mp4")));
        Assert.Empty(ReadCache());
        Assert.Contains("清除成功！", Tips());

        detail.onClickShowShare();
        Assert.Contains("邀请码已复制!", Tips());
        Assert.True(Go("ui_find_detail/m_sharepanel").activeSelf);
        // Share index 2 goes to WeChat Moments, with the product code as text.
        detail.onClickShare(2);
        var shared = cn.sharesdk.unity3d.ShareSDK.Shared.Last();
        Assert.Equal(cn.sharesdk.unity3d.PlatformType.WeChatMoments, shared.Key);
        Assert.Equal("XR4T9B", shared.Value.Params["text"]);

        detail.OnClickDetail();
        Assert.Equal("https://www.example.com/activity", UniWebView.LoadedUrls.Last());
        Open<UI_Webview>(UIFlag.UI_Webview).onClickBack();

        // Tapping the tag searches for it, showing the tag both in the input and in the search
        // tip.
        Detail().OnClickSearchTag();
        Assert.Equal("活动", Open<UI_SearchCtrl>(UIFlag.UI_Search).m_Input.text);
        Shows(Get<LoopScrollRect>(Found), "新春活动");
        Assert.Equal("活动", Get<Text>("ui_search/m_TwoCodeObj/tip").text);
    }

    [Fact]
    public void FavouriteNeedsLoginThenIsAddedAndRemovedOnServer()
    {
        Boot();
        Settle();
        Go(Menu + "m_MainPageCtrl/m_ItemList").GetComponentsInChildren<MainPageItem>().Single(i => i.m_TextName.text == "双屏舞者").OnClickItem();
        // Logged out, the favourite click opens the login window and is not carried out.
        Detail().OnClickCollect();
        LogIn();
        Open<UI_LoginCtrl>(UIFlag.UI_Login).onClickBack(); // the login window came first
        Text collect = Get<Text>("ui_find_detail/m_TextCollect");
        Assert.Equal("收藏", collect.text);

        Detail().OnClickCollect();
        Until(() => collect.text == "取消收藏", "favourite added");
        // Added on the server after the seeded 2 and 5, and also in the local user data.
        Assert.Equal(new uint[] { 2, 5, 3 }, Server.FindUser(Phone).Collect);
        Assert.True(GameManager.Instance.DataMgr.userData.IsCollect(3));
        Assert.Contains("收藏成功！", Tips());
        Detail().OnClickCollect();
        Until(() => collect.text == "收藏", "favourite removed");
        Assert.Equal(new uint[] { 2, 5 }, Server.FindUser(Phone).Collect);
        Assert.Contains("取消收藏成功！", Tips());
    }

    [Fact]
    public void SearchMatchesIdTagCodeTitleHiddenByCodeOnlyDeletedNever()
    {
        Boot();
        Get<UI_MainMenuCtrl>("ui_mainmenu").OnClickSearch();
        var cases = new Dictionary<string, string>
        {
            ["3"] = "隐藏彩蛋 街舞绿幕 双屏舞者 恐龙模型", // ID 3; codes of 2, 7 and the hidden 11
            ["1"] = "新春活动", // the whole ID: not 10, 11 or 12
            ["舞蹈"] = "双屏舞者", // a tag, whole
            ["舞"] = "街舞绿幕 双屏舞者", // a title part
            ["ua8m"] = "隐藏彩蛋", // hidden: a code part, any case
            ["隐藏"] = "", // hidden: not by title
            ["SK5V9D"] = "", ["已下架"] = "", [""] = "", // deleted never; empty text nothing
        };
        // Results must match in title order, and the empty tip shows exactly when nothing is
        // found.
        foreach (var c in cases)
        {
            Assert.Equal(c.Value, string.Join(" ", Titles(Search(c.Key))));
            Assert.Equal(c.Value == "", Go("ui_search/emptyTip").activeSelf);
        }
    }

    [Fact]
    public void MyListsComeFromUserDataAndFavouriteDeleteGoesToServer()
    {
        Boot();
        // Adds item 9 to the user's own list on the server, ahead of the login.
        NetHttp.Instance.Send(new ActionDelMyQiPai { sendSessionId = Server.FindUser(Phone).ID, sendCustomID = "9", sendAdd = true }, null);
        Settle();
        Get<Toggle>(Menu + "m_UserToggle").isOn = true;
        var user = Get<UI_UserCtrl>(Menu + "m_UserCtrl");
        user.OnClickMyCollect();
        LogIn();
        Open<UI_LoginCtrl>(UIFlag.UI_Login).onClickBack(); // the login window came first

        user.OnClickMyCollect();
        Assert.Equal("我的收藏", List().m_TextTitle.text);
        var rect = List().m_ItemListCtrl.m_Rect;
        // Favourites 2 and 5 are listed latest added first: 5, then 2.
        Shows(rect, "烟花转盘", "恐龙模型");
        Assert.True(List().m_BtnDelete.activeSelf);
        List().OnClickDelBtn();
        Assert.True(rect.Cells.All(c => ((UIItem)c).m_BtnDel.activeSelf));
        // Delete mode shows a delete button on each cell but no delete-all button in favourites.
        Assert.False(List().m_BtnDelAll.activeSelf);
        ((UIItem)rect.Cells[0]).OnClickDelete();
        Until(() => Titles(rect).SequenceEqual(new[] { "恐龙模型" }), "favourite deleted");
        // Deleting the first cell removes product 5 on the server.
        Assert.Equal(new uint[] { 2 }, Server.FindUser(Phone).Collect);
        List().OnClickBack();

        user.OnClickMyQiPai();
        Assert.Equal("我的奇拍", List().m_TextTitle.text);
        Shows(List().m_ItemListCtrl.m_Rect, "小熊猫");
        // The own list has no delete button and sets IsInMyView while it is open.
        Assert.False(List().m_BtnDelete.activeSelf);
        Assert.True(AppDefine.IsInMyView);
        List().OnClickBack();
        Assert.False(AppDefine.IsInMyView);
    }

    [Fact]
    public void OfflineCacheListReadsCacheFileDeletesOneAndAll()
    {
        // Three cached entries: 3 at time 100, 12 at 300 and 5 at 200.
        WriteCache(3, 100, 12, 300, 5, 200);
        File.WriteAllBytes(Res("v3.mp4"), new byte[] { 3 });
        File.WriteAllBytes(Res("v5.mp4"), new byte[] { 5 });
        Boot();
        Settle();
        Get<Toggle>(Menu + "m_UserToggle").isOn = true;
        Get<UI_UserCtrl>(Menu + "m_UserCtrl").OnClickMyCache();
        var rect = List().m_ItemListCtrl.m_Rect;
        Shows(rect, "烟花转盘", "双屏舞者"); // newest first, the deleted 12 left out

        List().OnClickDelBtn();
        Assert.True(List().m_BtnDelAll.activeSelf);
        ((UIItem)rect.Cells[0]).OnClickDelete();
        Shows(rect, "双屏舞者");
        // Deleting product 5 removes its entry and video; the unlisted 12 stays in the file.
        Assert.Equal(new uint[] { 3, 12 }, ReadCache());
        Assert.False(File.Exists(Res("v5.mp4")));
        Assert.True(File.Exists(Res("v3.mp4")));

        // Delete-all empties the list, the cache file and the remaining video.
        List().OnClickDelAll();
        Assert.Empty(Titles(rect));
        Assert.Empty(ReadCache());
        Assert.False(File.Exists(Res("v3.mp4")));
        Assert.Contains("缓存已清除！", Tips());
    }

    [Fact]
    public void SeedsOrderCarouselUrlFirstThenIdAndMyListsLatestAddedFirst()
    {
        Directory.CreateDirectory(Res(""));
        string P(int id, string url = "") => $"{{'ID':{id},'ProductType':1,'Title':'t{id}','URL':'{url}','PreviewTex':'','Sign':'','ShowInList':true}}";
        // Quotes are written single for readability and then swapped for double quotes to make
        // valid JSON.
        File.WriteAllText(Res("product.json"), ("{'Product':[" + string.Join(",", P(2), P(5, "https://a5"), P(1), P(3, "https://a3")) + "],'UrlInfo':{}}").Replace('\'', '"'));
        Assert.True(Scene.Boot(RunFolder, null), "main menu did not show offline");

        // Products with a URL come first, then the rest, each group by ascending ID: 3, 5, then 1,
        // 2.
        Assert.Equal(new uint[] { 3, 5, 1, 2 }, new RecommandItemDataSeed().GetListInfo().Select(p => p.ID));
        var carousel = Get<MainPage_RecommandCtrl>(Carousel);
        carousel.OnClickImage();
        // Page 0 is product 3, so clicking it opens its URL; page 1, product 5, opens the detail
        // window.
        Assert.Equal("https://a3", EngineHost.OpenedUrls.Last());
        carousel.OnClickPoint(1);
        carousel.OnClickImage();
        Assert.Equal("t5", DetailTitle());
        // The unknown ID 99 is left out and the given order is reversed, so the latest added comes
        // first.
        Assert.Equal(new uint[] { 1, 5 }, new MyQiPaiItemDataSeed(new List<uint> { 5, 99, 1 }).GetListInfo().Select(p => p.ID));
    }
}
