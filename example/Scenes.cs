// The two scenes as Unity would load them, built from the project's own components. Art is blank
// placeholders: plain objects, empty materials and no sprites.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PathologicalGames;
using BitBenderGames;
using torderex.cybevan.Blocks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Seconds per stepped frame, so 50 frames a second; Program turns "wait" seconds into frames
    /// with it.
    /// </summary>
    public const float Frame = 0.02f;
    /// <summary>
    /// Each type names a pool prefab and an outline material, and matches the "WxH" type of a
    /// model's pieces.
    /// </summary>
    static readonly string[] PieceTypes = { "1x2", "2x2", "2x4" };
    /// <summary>
    /// Top-level objects made since the last Activate, all held inactive until then.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    public static void Register()
    {
        // LoadScene with one of these names calls its builder.
        Player.RegisterScene("Catalogue", Catalogue);
        Player.RegisterScene("BuildBlocks", BuildBlocks);
    }

    /// <summary>
    /// Reads from a Resources folder beside the executable; a missing file throws.
    /// </summary>
    static TextAsset Resource(string file) =>
        new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", file)));

    /// <summary>Roots stay inactive until the scene is complete, so every Awake sees the whole scene.</summary>
    static GameObject Add(string name, Transform parent = null, bool rect = false)
    {
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Objects without a parent become inactive roots; their children stay active themselves
        // but sit inactive in the hierarchy until the root is switched on.
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else go.transform.SetParent(parent, false);
        return go;
    }

    static void Activate()
    {
        // Roots are switched on in creation order, then the list is emptied for the next scene.
        foreach (var root in roots) root.SetActive(true);
        roots.Clear();
    }

    static RectTransform Rect(string name, Transform parent, float x, float y, float width, float height)
    {
        var rect = (RectTransform)Add(name, parent, true).transform;
        rect.localPosition = new Vector3(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    /// <summary>
    /// The GraphicRaycaster lets clicks reach the canvas's buttons; a higher sortingOrder draws on
    /// top, so Rating at 10 covers BuildUI at 0.
    /// </summary>
    static Transform Canvas(string name, int sortingOrder)
    {
        var go = Add(name, null, true);
        go.AddComponent<Canvas>().sortingOrder = sortingOrder;
        go.AddComponent<GraphicRaycaster>();
        return go.transform;
    }

    static Button Button(string name, Transform parent, float x, float y, UnityAction onClick = null)
    {
        var go = Rect(name, parent, x, y, 200, 80).gameObject;
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // Buttons such as ok are built with no listener here.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Text Text(string name, Transform parent, float y, string text = "")
    {
        var label = Rect(name, parent, 0, y, 600, 60).gameObject.AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A hidden prefab for each piece type, under the pool.</summary>
    static void Prefabs(SpawnPool pool)
    {
        // Each prefab is named after its type, carries a MeshRenderer and a Collider, is hidden,
        // and is listed in the pool's options.
        foreach (var type in PieceTypes)
        {
            var prefab = Add(type, pool.transform);
            prefab.AddComponent<MeshRenderer>();
            prefab.AddComponent<Collider>();
            prefab.SetActive(false);
            pool._perPrefabPoolOptions.Add(new PrefabPool { prefab = prefab.transform });
        }
    }

    public static void Catalogue()
    {
        Add("AppStatistics").AddComponent<torderex_AppStatistics>();
        Add("EventSystem").AddComponent<EventSystem>();
        Add("SculptAssets").AddComponent<torderex_SculptAssetsBundle>().catalogue = Resource("SculptCatalogue.json");
        var canvas = Canvas("Catalogue", 0);
        // Pages fills the screen; its Content starts at the screen's left edge and lays the pages
        // out side by side for the ScrollRect to scroll.
        var pages = Rect("Pages", canvas, 0, 0, Screen.width, Screen.height);
        pages.gameObject.AddComponent<Image>();
        var content = Rect("Content", pages, -Screen.width / 2f, 0, 0, 0);
        content.gameObject.AddComponent<HorizontalLayoutGroup>();
        pages.gameObject.AddComponent<ScrollRect>().content = content;

        // A page template of three 300x300 tiles at x -400, 0 and 400, hidden and handed to the
        // control as its page prefab.
        var page = Rect("Page", canvas, 0, 0, 0, 0).gameObject;
        var pageItem = page.AddComponent<torderex_SculptPageItem>();
        for (int i = 0; i < 3; i++)
        {
            var tile = Rect("Tile", page.transform, (i - 1) * 400, 0, 300, 300).gameObject;
            tile.AddComponent<torderex_SculptItem>().image = tile.AddComponent<Image>();
        }
        page.SetActive(false);

        // A dot template below the pages; the white selectColor is how Program finds the current
        // page.
        var dots = Rect("PageIndex", canvas, 0, -300, 200, 20).gameObject.AddComponent<torderex_PageIndex>();
        dots.childPrefab = Rect("Dot", dots.transform, 0, 0, 20, 20).gameObject;
        dots.childPrefab.AddComponent<Image>();
        dots.childPrefab.SetActive(false);
        dots.selectColor = Color.white;
        dots.unselectColor = new Color(0.5f, 0.5f, 0.5f);

        // The control sits on the scrolling object and receives the content, the page template and
        // the dots.
        var control = pages.gameObject.AddComponent<torderex_SculptPagesControl>();
        control.pagesContain = content;
        control.pagePrefab = pageItem;
        control.pageIndexObj = dots;
        Activate();
    }

    public static void BuildBlocks()
    {
        Add("EventSystem").AddComponent<EventSystem>();
        var camera = Add("Camera");
        camera.AddComponent<Camera>();
        // The camera stands 10 units back along z.
        camera.transform.position = new Vector3(0, 0, -10);
        Add("TouchInput").AddComponent<TouchInputController>();

        // The library's pool, read with GetComponent from the same object, gets one hidden prefab
        // per piece type, and its outline materials follow PieceTypes in order.
        var library = Add("BlocksLibrary").AddComponent<BlocksLibrary>();
        library.standardMaterial = new Material("Standard");
        library.outlines = PieceTypes.Select(type => new Material(type)).ToList();
        Prefabs(library.GetComponent<SpawnPool>());
        // The outline has its own pool and prefabs, plus two materials named Selected and Done.
        var outline = Add("BlocksOutline").AddComponent<BlocksOutline>();
        outline.selectedMal = new Material("Selected");
        outline.doneMal = new Material("Done");
        Prefabs(outline.GetComponent<SpawnPool>());

        var cast = Add("BlocksCast");
        // 32 hidden Stud children are made before BlocksCast is added to their object.
        for (int i = 0; i < 32; i++) Add("Stud", cast.transform).SetActive(false);
        cast.AddComponent<BlocksCast>();
        var guide = Add("BlocksMergeGuide");
        // Four hidden corner markers, named like BlocksBuildData's merger corners, and a Bar that
        // has a MeshRenderer.
        foreach (var corner in new[] { "frontLeft", "frontRight", "backLeft", "backRight" }) Add(corner, guide.transform).SetActive(false);
        Add("Bar", guide.transform).AddComponent<MeshRenderer>();
        guide.AddComponent<BlocksMergeGuide>();
        var seam = Add("BlocksMergeSeam");
        // A hidden LineRenderer child for the seam.
        Add("Line", seam.transform).AddComponent<LineRenderer>().gameObject.SetActive(false);
        seam.AddComponent<BlocksMergeSeam>();

        // The rig carries the components that play the build's animations, keep its statistics and
        // rate it, plus the effect control.
        var rig = Add("Rig");
        rig.AddComponent<torderex_AnimationStartFrame>();
        rig.AddComponent<torderex_BornAnimation>();
        rig.AddComponent<torderex_PartAnimation>();
        rig.AddComponent<torderex_LastStep>();
        rig.AddComponent<torderex_BlocksStatistics>();
        rig.AddComponent<torderex_Evaluate>();
        var effects = rig.AddComponent<torderex_EffectControl>();
        var effectRoot = Add("Effects");
        // Each effect is a hidden child of Effects with a DesObject lifetime of 1.
        GameObject Effect(string name)
        {
            var go = Add(name, effectRoot.transform);
            go.AddComponent<DesObject>().lifeTime = 1;
            go.SetActive(false);
            return go;
        }
        effects.layerCompleteEffect = Effect("LayerCompleteEffect");
        effects.partCompleteEffect = Effect("PartCompleteEffect");
        effects.allPartCompleteEffect = Effect("AllPartCompleteEffect");
        effects.buildCompleteEffect = Effect("BuildCompleteEffect");

        var ui = Canvas("BuildUI", 0);
        // The step buttons raise UIControlStep, with true for next and false for previous; each
        // invoke does nothing without a subscriber.
        Button("previous", ui, -500, -300, () => torderex_BlocksCommandEvent.UIControlStep?.Invoke(false));
        Button("next", ui, 500, -300, () => torderex_BlocksCommandEvent.UIControlStep?.Invoke(true));
        Button("skip", ui, 500, 300, () => torderex_BlocksCommandEvent.SkipBornAnimation?.Invoke());
        Button("location", ui, -500, 300, () => torderex_BlocksCommandEvent.Location?.Invoke());
        var offer = Rect("ContinueOffer", ui, 0, 250, 500, 120);
        offer.gameObject.AddComponent<Image>();

        var rating = Canvas("Rating", 10);
        var window = rating.gameObject.AddComponent<EvaluateWindow>();
        window.parent = Rect("Window", rating, 0, 0, Screen.width, Screen.height);
        window.parent.gameObject.AddComponent<Image>();
        // Titles and star rows are one Text child each; Program reports whichever child is active.
        window.tatils = Rect("Titles", window.parent, 0, 200, 600, 60);
        foreach (var title in new[] { "手疾眼快", "心灵手巧", "拼装大师" }) Text(title, window.tatils, 0, title);
        window.starsT = Rect("Stars", window.parent, 0, 120, 600, 60);
        foreach (var stars in new[] { "*", "**", "***" }) Text(stars, window.starsT, 0, stars);
        window.timeT = Text("Time", window.parent, 40);
        window.layerT = Text("Layers", window.parent, -40);
        window.pcsT = Text("Pieces", window.parent, -120);
        window.closeB = Button("ok", window.parent, 0, -250);
        window.evaluateConfig = Resource("EvaluateConfig.json");
        // The rating window starts hidden.
        window.parent.gameObject.SetActive(false);

        // Last, so that its Start comes after the views' own Start.
        var behaviour = Add("BlocksBehaviour").AddComponent<torderex_BlocksBehaviour>();
        // skipToPanel is set before Activate so the behaviour's Start can show it when a point is
        // saved.
        behaviour.skipToPanel = offer.gameObject;
        // continue calls SkipTo directly, while close goes through SkipContinue.
        Button("continue", offer, -120, 0, behaviour.SkipTo);
        Button("close", offer, 120, 0, () => torderex_BlocksCommandEvent.SkipContinue?.Invoke());
        // The offer starts hidden, and Start decides whether to show it.
        offer.gameObject.SetActive(false);
        // Nothing in the scene runs until this call.
        Activate();
    }
}
