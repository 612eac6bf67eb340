/*
 * Tests the catalogue scene: its entry order, paging by swipe and drag, tile creation for a list
 * page, and what tapping a tile opens. The current page is read from the page-index dots, where
 * the white dot marks the current page.
 */
using System.Linq;
using torderex.cybevan.Blocks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CatalogueTests : PlayerTest
{
    /// <summary>
    /// FindIndex returns -1 when no dot is white.
    /// </summary>
    static int Page() => System.Array.FindIndex(Find<torderex_PageIndex>().GetComponentsInChildren<Image>(), d => d.color.Equals(Color.white));

    [Fact]
    public void The_catalogue_shows_sorted_pages_and_swipes_or_snaps_to_a_page()
    {
        Assert.Equal(new[] { "Robot", "Duck", "Shop", "Store" }, torderex_SculptAssetsBundle.SculptItemDatas.Select(d => d.sculptName));
        // Four entries give two dots here, so two pages.
        Assert.Equal(2, Find<torderex_PageIndex>().GetComponentsInChildren<Image>().Length);
        var content = Find<torderex_SculptPagesControl>().pagesContain;
        Do("swipe left", "wait 2");
        Assert.Equal(1, Page());
        // One page is 1280 wide, the screen width restored in PlayerTest.Dispose; a drag of 900
        // back snaps to page 0 at x = 0.
        Assert.Equal(-1280, content.position.x, 1);
        Do("drag 900", "wait 2");
        Assert.Equal(0, Page());
        Assert.Equal(0, content.position.x, 1);
    }

    [Fact]
    public void A_swipe_past_the_first_or_last_page_stays_there()
    {
        // A swipe past either end keeps the first or last page.
        Do("swipe right", "wait 2");
        Assert.Equal(0, Page());
        Do("swipe left", "wait 2", "swipe left", "wait 2");
        Assert.Equal(1, Page());
    }

    [Fact]
    public void A_list_page_makes_a_tile_for_each_entry()
    {
        var tile = new GameObject("Tile");
        var item = tile.AddComponent<torderex_SculptItem>();
        item.image = tile.AddComponent<Image>();
        var page = new GameObject("List").AddComponent<torderex_SculptPage>();
        page.prefab = item;
        page.contentContain = page.transform;
        page.itemDatas = torderex_SculptAssetsBundle.SculptItemDatas;
        Program.Frames(1);
        // One tile is made for each of the four entries.
        Assert.Equal(4, page.transform.childCount);
    }

    [Fact]
    public void A_web_tile_opens_its_page_and_a_model_tile_opens_the_build()
    {
        // The third entry is a web tile, which logs OpenURL and stays in Catalogue; the first
        // opens BuildBlocks with Robot selected.
        Do("tap 3");
        Assert.Contains("OpenURL https://shop.example.com/blocks", log.ToString());
        Assert.Equal("Catalogue", SceneManager.GetActiveScene().name);
        Do("tap 1");
        Assert.Equal("Robot", BlocksBuildManager.CurrentSelectData.sculptName);
        Assert.Equal("BuildBlocks", SceneManager.GetActiveScene().name);
        Assert.Equal("Robot", Bv.SculptT.name);
    }
}
