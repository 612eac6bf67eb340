/*
 * Checks the app-level services outside the build: analytics events and level reports, the shop
 * plugin hooks, the JSON and time helpers, the splash fit, timed hiding and the trigger-driven
 * page flip. Each test starts from the catalogue scene and the cleared analytics list that
 * PlayerTest sets up. It then runs frames with Program.Frames and reads results from the static
 * Sent and OpenedUrls lists. Those lists keep their entries between tests unless a test clears
 * them.
 */
using System.Collections.Generic;
using com.cybevan.shopping;
using UmengGameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class AppTests : PlayerTest
{
    public class Item
    {
        public string name;
        public int count;
    }

    [Fact]
    public void Analytics_reports_events_levels_and_pages()
    {
        // Clearing first drops anything recorded since PlayerTest cleared the list, such as the
        // start-up events, so the expected list holds only this test's calls.
        Umeng.Analytics.Sent.Clear();
        StatisticsManager.Event(EventId.AppPlayUI, "x");
        // Level ids join the three arguments with underscores, so (2, 1, 15) is reported as
        // 2_1_15.
        StatisticsManager.StartLevel(2, 1, 15);
        StatisticsManager.FinishLevel(2, 1, 15);
        StatisticsManager.FailLevel(2, 1, 16);
        StatisticsManager.PageBegin(PageId.BuildBlocks);
        StatisticsManager.PageEnd(PageId.BuildBlocks);
        Assert.Equal(new[] { "Umeng Event AppPlayUI x", "Umeng StartLevel 2_1_15", "Umeng FinishLevel 2_1_15", "Umeng FailLevel 2_1_16",
            "Umeng PageBegin BuildBlocks", "Umeng PageEnd BuildBlocks" }, Umeng.Analytics.Sent);
    }

    [Fact]
    public void A_failing_analytics_call_is_logged_not_thrown()
    {
        Umeng.Analytics.Sent.Clear();
        // A null value makes the call fail; the failure only shows up as a message in the captured
        // console, and nothing reaches Sent.
        StatisticsManager.Event(EventId.AppStart, null);
        Assert.Empty(Umeng.Analytics.Sent);
        Assert.Contains("Value cannot be null", log.ToString());
    }

    [Fact]
    public void The_app_reports_start_pause_resume_and_end()
    {
        // The first two expected entries come from the catalogue load in the PlayerTest
        // constructor; pause and resume add one event each, and Quit adds the end event.
        Do("pause", "resume");
        Player.Quit();
        Assert.Equal(new[] { "Umeng Start YOUR_UMENG_APP_KEY Android", "Umeng Event AppStart Blocks", "Umeng Event AppPause Blocks",
            "Umeng Event AppResume Blocks", "Umeng Event AppEnd Blocks" }, Umeng.Analytics.Sent);
    }

    [Fact]
    public void Shopping_opens_the_shop_whose_app_is_installed()
    {
        // OpenedUrls is static and is not cleared here, so the assertion reads only its last two
        // entries.
        MainClass.InstalledPackages.Add("com.tmall.wireless");
        try
        {
            Assert.True(Shopping.OpenTianmao("https://tmall.example.com"));
            Shopping.OpenUrl("https://any.example.com");
            Assert.Equal(new[] { "https://tmall.example.com", "https://any.example.com" }, MainClass.OpenedUrls.GetRange(MainClass.OpenedUrls.Count - 2, 2));
        }
        finally
        {
            // Clearing in finally keeps the package from counting as installed in later tests,
            // even when an assertion fails.
            MainClass.InstalledPackages.Clear();
        }
    }

    [Fact]
    public void Shopping_without_the_app_opens_nothing()
    {
        int opened = MainClass.OpenedUrls.Count;
        // With no package installed, the call returns false without reaching gotoShop, so the
        // count stays the same.
        Assert.False(Shopping.OpenTaobao("https://taobao.example.com"));
        Assert.Equal(opened, MainClass.OpenedUrls.Count);
    }

    [Fact]
    public void Json_goes_to_and_from_objects_and_lists()
    {
        var items = new List<Item> { new Item { name = "a", count = 1 }, new Item { name = "b", count = 2 } };
        string json = torderex_JsonUtil.ToJson(items);
        // A list serializes as a bare JSON array whose objects list their fields in declaration
        // order.
        Assert.Equal("[{\"name\":\"a\",\"count\":1},{\"name\":\"b\",\"count\":2}]", json);
        Assert.Equal("b", torderex_JsonUtil.FromJson<List<Item>>(json)[1].name);
        // The same array text reads back as either a List or an array.
        Assert.Equal(2, torderex_JsonUtil.FromJson<Item[]>(json)[1].count);
        Assert.Equal(3, torderex_JsonUtil.FromJson<Item>(torderex_JsonUtil.ToJson(new Item { count = 3 })).count);
    }

    [Fact]
    public void Json_null_stands_for_no_object()
    {
        // A null object becomes the text null, and that text reads back as null.
        Assert.Equal("null", torderex_JsonUtil.ToJson<Item>(null));
        Assert.Null(torderex_JsonUtil.FromJson<Item>("null"));
    }

    [Fact]
    public void Seconds_format_as_hours_minutes_and_seconds()
    {
        // 125.9 drops its fraction and becomes 125 = 2 min 5 s; 90061 = 25·3600 + 61 shows that
        // hours do not wrap at 24.
        Assert.Equal("00:02:05", torderex_SimpleUtils.FormatTime(125.9f));
        Assert.Equal("25:01:01", torderex_SimpleUtils.FormatTime(90061));
    }

    [Fact]
    public void The_splash_panel_covers_the_canvas_keeping_its_aspect()
    {
        // With an 800x600 screen and a 1000x500 panel, the ratios are 800/1000 = 0.8 and 600/500 =
        // 1.2. The larger one, 1.2, is expected, so the panel becomes 1200x600 and covers both
        // dimensions.
        Screen.SetResolution(800, 600, false);
        var canvas = new GameObject("Splash", typeof(RectTransform), typeof(Canvas));
        var panel = new GameObject("Panel", typeof(RectTransform));
        panel.transform.parent = canvas.transform;
        var rect = (RectTransform)panel.transform;
        rect.sizeDelta = new Vector2(1000, 500);
        panel.AddComponent<torderex_SplashFit>();
        Program.Frames(1);
        Assert.Equal(1200, rect.sizeDelta.x, 3);
        Assert.Equal(600, rect.sizeDelta.y, 3);
    }

    [Fact]
    public void An_object_hides_after_its_lifetime_and_raises_its_events()
    {
        var events = new List<string>();
        var go = new GameObject("Effect");
        go.SetActive(false);
        var des = go.AddComponent<DesObject>();
        // After four frames the object is still active, and after four more it is hidden; each
        // change raises its event once, with the object itself.
        des.lifeTime = 0.1f;
        des.onEnable.AddListener(g => events.Add("enable " + g.name));
        des.onDisable.AddListener(g => events.Add("disable " + g.name));
        go.SetActive(true);
        Program.Frames(4);
        Assert.True(go.activeSelf);
        Program.Frames(4);
        Assert.False(go.activeSelf);
        Assert.Equal(new[] { "enable Effect", "disable Effect" }, events);
    }

    [Fact]
    public void A_lifetime_of_minus_one_never_hides()
    {
        var go = new GameObject("Effect");
        // lifeTime is left unset here, and the object is still active after 50 frames.
        go.AddComponent<DesObject>();
        Program.Frames(50);
        Assert.True(go.activeSelf);
    }

    [Fact]
    public void Something_entering_the_trigger_flips_the_book_back_one_page()
    {
        var book = new GameObject("Book").AddComponent<AutoFlip>();
        book.currentPage = 3;
        var aircraft = new GameObject("Aircraft");
        aircraft.AddComponent<torderex_Aircraft>();
        aircraft.AddComponent<Collider2D>();
        // At x = 5 the aircraft does not meet the Cloud collider at the origin, so the page stays
        // at 3; at x = 0.5 it does, and the book steps back to page 2.
        aircraft.transform.position = new Vector3(5, 0);
        new GameObject("Cloud").AddComponent<Collider2D>();
        Program.Frames(2);
        Assert.Equal(3, book.currentPage);
        aircraft.transform.position = new Vector3(0.5f, 0);
        Program.Frames(3);
        Assert.Equal(2, book.currentPage);
    }
}
