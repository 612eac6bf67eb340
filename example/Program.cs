// The start: plays Unity's part. It builds the scenes, runs the frame loop and turns typed commands,
// one a line, into the player's input; after each command it prints what the scene shows.
using System;
using System.Linq;
using torderex.cybevan.Blocks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Printed after an unknown command, and whenever a command's number fails to parse or its
    /// argument is missing.
    /// </summary>
    const string Help = "commands: tap N | swipe left|right | drag DX | resize W H | press next|previous|skip|continue|close|location|ok"
        + " | say next|previous | turn DX DY | pinch D | pause | resume | wait SECONDS | quit";

    public static void Main()
    {
        // Builders are registered first so that LoadScene can find "Catalogue" by name; two frames
        // are then stepped so the new scene has run before it is first printed.
        Scenes.Register();
        SceneManager.LoadScene("Catalogue");
        Frames(2);
        Show();
        string line;
        // ReadLine returns null at the end of input, which leaves the loop just as quit does and
        // still reaches Player.Quit.
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") break;
            // A missing word throws IndexOutOfRangeException (for example "tap" alone) and a bad
            // number throws FormatException (for example "tap x"); both print the help and skip
            // the scene print.
            try
            {
                // Run returns false after printing its own message, so the scene is not printed
                // again.
                if (!Run(words)) continue;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(Help);
                continue;
            }
            Show();
        }
        Player.Quit();
    }

    /// <summary>Runs one command; false when there was nothing to show.</summary>
    public static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "tap":
                // Tiles are numbered from 1 in the order FindObjectsOfType returns them, the same
                // order ShowCatalogue numbers them in, so "tap 2" presses the tile printed as [2].
                var tiles = UnityEngine.Object.FindObjectsOfType<torderex_SculptItem>();
                int n = int.Parse(words[1]);
                // The range check runs before the indexing; a tile outside the screen, such as one
                // on another page, is refused like a missing one.
                if (n < 1 || n > tiles.Length || !OnScreen(tiles[n - 1].transform.position))
                    return Say("tile " + n + " is not on this page");
                Click(tiles[n - 1].transform.position);
                return true;
            // A swipe is a quick 400-pixel drag over 5 frames; any word other than left swipes
            // right.
            case "swipe": Drag(words[1] == "left" ? -400 : 400, 5); return true;
            case "drag": Drag(float.Parse(words[1]), 50); return true;
            case "resize": Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false); Frames(1); return true;
            case "press":
                // Buttons are found by GameObject name, so "press next" matches the button Scenes
                // named next.
                var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1]);
                if (button == null) return Say("no button " + words[1] + " on screen");
                Click(button.transform.position);
                return true;
            // Only the word next steps forward; any other word steps back. Nothing happens when no
            // handler is subscribed.
            case "say": torderex_BlocksCommandEvent.VoiceControlStep?.Invoke(words[1] == "next"); Frames(1); return true;
            case "turn": Touches(10, t => new[] { Center + new Vector2(float.Parse(words[1]), float.Parse(words[2])) * t }); return true;
            case "pinch":
                // Two fingers start 200 pixels apart and each moves D/2 outward, so "pinch 100"
                // ends them 300 apart; a negative D brings them together.
                float d = float.Parse(words[1]) / 2;
                Touches(10, t => new[] { Center - new Vector2(100 + d * t, 0), Center + new Vector2(100 + d * t, 0) });
                return true;
            case "pause": Player.Focus(false); return true;
            case "resume": Player.Focus(true); return true;
            // Seconds become whole frames of Scenes.Frame: "wait 1" steps 50 frames and "wait 0.5"
            // steps 25.
            case "wait": Frames((int)Math.Round(float.Parse(words[1]) / Scenes.Frame)); return true;
        }
        return Say("unknown command: " + string.Join(" ", words) + "\n" + Help);
    }

    static bool Say(string text)
    {
        Console.WriteLine(text);
        return false;
    }

    static Vector2 Center => new Vector2(Screen.width / 2f, Screen.height / 2f);
    static bool OnScreen(Vector3 p) => p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Player.Step(Scenes.Frame);
    }

    static void Click(Vector3 position)
    {
        // The button is held for one frame and released, then two more frames let the click's
        // handlers run before the scene is printed.
        Input.mousePosition = position;
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(2);
    }

    /// <summary>The mouse drags across the screen's middle over the given frames.</summary>
    static void Drag(float dx, int frames)
    {
        // The press is held one frame at the start point before moving, then each frame moves a
        // further dx/frames; a left swipe passes -80, -160 and so on to -400.
        Input.mousePosition = Center;
        Input.SetMouseButton(0, true);
        Frames(1);
        for (int i = 1; i <= frames; i++)
        {
            Input.mousePosition = Center + new Vector2(dx * i / frames, 0);
            Frames(1);
        }
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    /// <summary>Fingers move from where they touch down as t runs from 0 to 1, then lift.</summary>
    static void Touches(int frames, Func<float, Vector2[]> fingers)
    {
        // The loop runs frames + 1 times so both t = 0 and t = 1 are sent.
        for (int i = 0; i <= frames; i++)
        {
            Input.touches = fingers((float)i / frames).Select(p => new Touch { position = p }).ToArray();
            Frames(1);
        }
        Input.touches = new Touch[0];
        Frames(1);
    }

    static void Show()
    {
        string scene = SceneManager.GetActiveScene().name;
        Console.WriteLine("scene: " + scene);
        if (scene == "Catalogue") ShowCatalogue();
        else ShowBuild();
    }

    static void ShowCatalogue()
    {
        var dots = UnityEngine.Object.FindObjectOfType<torderex_PageIndex>().GetComponentsInChildren<Image>();
        // The current page is the first dot coloured white, the selectColor Scenes gives; if none
        // is, FindIndex gives -1 and page 0 is printed.
        int page = Array.FindIndex(dots, d => d.color.Equals(Color.white));
        var tiles = UnityEngine.Object.FindObjectsOfType<torderex_SculptItem>();
        var data = torderex_SculptAssetsBundle.SculptItemDatas;
        // Tile i is paired with catalogue entry i; off-screen tiles are left out, but the rest
        // keep their numbers.
        var shown = Enumerable.Range(0, tiles.Length).Where(i => OnScreen(tiles[i].transform.position))
            .Select(i => "[" + (i + 1) + "] " + data[i].sculptName + (data[i].isWebPage ? " (web)" : ""));
        Console.WriteLine("page " + (page + 1) + " of " + dots.Length + ": " + string.Join("  ", shown));
    }

    static void ShowBuild()
    {
        var bv = UnityEngine.Object.FindObjectOfType<torderex_BlocksBehaviour>();
        if (bv.ModelData == null) return;
        var part = bv.CurrentModelPartData;
        Console.WriteLine(string.Format("stage: {0}  part {1}/{2} {3}  step {4}/{5}  merging: {6}  progress: {7}", bv.CurrentState,
            part.partIndex + 1, bv.ModelData.parts.Count, part.partName, part.currentStepIndex + 1, part.steps.Count, bv.IsMergering ? "yes" : "no", bv.Progress));
        // Pieces are the grandchildren of each part (part, then step, then piece); only those with
        // a MeshRenderer count.
        var pieces = bv.PartsT.SelectMany(p => Enumerable.Range(0, p.childCount).Select(p.GetChild))
            .SelectMany(s => Enumerable.Range(0, s.childCount).Select(s.GetChild)).Where(p => p.GetComponent<MeshRenderer>() != null).ToList();
        var rig = UnityEngine.Object.FindObjectOfType<torderex_BlocksTouch>().transform;
        Console.WriteLine("pieces shown: " + pieces.Count(p => p.gameObject.activeInHierarchy) + " of " + pieces.Count
            + "  rig: position " + rig.localPosition + " rotation " + rig.localEulerAngles + " scale " + rig.localScale);
        var effects = UnityEngine.Object.FindObjectsOfType<DesObject>();
        if (effects.Length > 0) Console.WriteLine("effects: " + string.Join(", ", effects.Select(e => e.name)));
        if (bv.skipToPanel.activeSelf) Console.WriteLine("offer: continue where you left off? (press continue or close)");
        var window = UnityEngine.Object.FindObjectOfType<EvaluateWindow>();
        if (window.parent.gameObject.activeSelf)
        {
            // Names the first active child, which tells which title and which star row the window
            // switched on.
            string Shown(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).First(c => c.gameObject.activeSelf).name;
            Console.WriteLine("rating: " + Shown(window.tatils) + " " + Shown(window.starsT) + "  time " + window.timeT.text
                + "  layers " + window.layerT.text + "  pieces " + window.pcsT.text + "  (press ok)");
        }
    }
}
