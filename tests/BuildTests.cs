/*
 * Drives the BuildBlocks scene end to end through text commands. It covers opening a model from
 * the catalogue, its opening show, and stepping forward and back through parts, steps and the
 * merge. It also covers touch control of the model, the rating window, saved progress, stud
 * previews, outlines and effects. Most tests assert on Point, the tuple of state, part index and
 * step index, and on the analytics strings in Sent. Pieces and outlines are SpawnPool instances,
 * and both pools must be empty once the scene is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using torderex.cybevan.Blocks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BuildTests : PlayerTest
{
    /// <summary>
    /// Advances one frame at a time until the state is reached or 500 frames pass. It returns
    /// quietly on timeout, so callers assert the state afterwards.
    /// </summary>
    static void WaitFor(BlocksState state)
    {
        for (int i = 0; i < 500 && Bv.CurrentState != state; i++) Program.Frames(1);
    }

    /// <summary>Forward through the Robot up to its last merge.</summary>
    static void BuildRobot()
    {
        OpenRobot();
        // The waits let the preceding transitions finish; after the final press the build reaches
        // BuildComplete over the following frames.
        Do("press next", "say next", "press next", "wait 2", "press next", "press next", "press next", "press next", "wait 3", "press next");
        WaitFor(BlocksState.BuildComplete);
    }

    /// <summary>
    /// Counts pieces whose grandparent is a part, so the hierarchy is part, then step, then piece.
    /// Without includeInactive, GetComponentsInChildren skips inactive pieces, so this is the
    /// number shown: 4 after the opening and 7 when complete.
    /// </summary>
    static int PiecesShown() => Bv.PartsT.Sum(p => p.GetComponentsInChildren<MeshRenderer>().Count(r => r.transform.parent.parent == p));
    /// <summary>
    /// Returns the name of the single active child; Single throws when none or several are active,
    /// so the test fails in that case too.
    /// </summary>
    static string Shown(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).Single(c => c.gameObject.activeSelf).name;

    [Fact]
    public void The_sculpt_is_built_from_pooled_pieces_with_a_material_per_colour_and_given_back()
    {
        Do("tap 1");
        // Passing true includes inactive objects, so all seven pieces are listed even before they
        // are shown.
        var pieces = Bv.SculptT.GetComponentsInChildren<MeshRenderer>(true);
        Assert.Equal(new[] { "2x4", "2x4", "2x2", "2x2", "2x2", "1x2", "1x2" }, pieces.Select(p => p.name));
        // Pieces of one colour share a single material instance and different colours get separate
        // ones; the second material slot is named after the piece shape.
        Assert.Same(pieces[0].materials[0], pieces[1].materials[0]);
        Assert.NotSame(pieces[0].materials[0], pieces[2].materials[0]);
        Assert.Equal(new Color(1, 0, 0), pieces[0].materials[0].color);
        Assert.Equal("2x4", pieces[0].materials[1].name);
        var pool = Find<BlocksLibrary>().GetComponent<SpawnPool>();
        // Each piece is a spawned pool instance, and DestroyAll must hand all seven back.
        Assert.Equal(7, pool._spawned.Count);
        BlocksLibrary.DestroyAll();
        Assert.Empty(pool._spawned);
    }

    [Fact]
    public void Leaving_mid_build_gives_every_piece_back_and_fails_the_level()
    {
        OpenRobot();
        Do("press next");
        var pool = Find<BlocksLibrary>().GetComponent<SpawnPool>();
        var outlines = Find<BlocksOutline>().GetComponent<SpawnPool>();
        // Leaving after the first step must empty both pools and report the level in progress,
        // 1_1_1, as failed.
        SceneManager.LoadScene("Catalogue");
        Program.Frames(1);
        Assert.Empty(pool._spawned);
        Assert.Empty(outlines._spawned);
        Assert.Equal(new[] { "Umeng FailLevel 1_1_1" }, Sent("Umeng FailLevel"));
    }

    [Fact]
    public void The_opening_show_grows_each_part_splits_them_merges_and_starts_the_build()
    {
        var bornPoses = new List<Vector3>();
        // Records the first part's local position each time OnStepBorn fires.
        Action born = () => bornPoses.Add(Bv.PartsT[0].localPosition);
        torderex_BlocksAnimationEvent.OnStepBorn += born;
        try
        {
            Do("tap 1");
            Assert.Equal(BlocksState.SculptInited, Bv.CurrentState);
            Do("wait 10");
        }
        finally
        {
            // Unsubscribing in finally keeps the static event from calling into a finished test.
            torderex_BlocksAnimationEvent.OnStepBorn -= born;
        }
        // The event fires four times; at the third, the first part sits at x = -0.03.
        Assert.Equal(4, bornPoses.Count);
        Assert.Equal(-0.03f, bornPoses[2].x, 4);
        // When the show ends, the build starts at part 0, step 0.
        Assert.Equal((BlocksState.EnterNextPart, 0, 0), Point);
    }

    [Fact]
    public void Skipping_the_show_or_key_mode_starts_the_build_at_once()
    {
        Do("tap 1", "press skip");
        Assert.Equal(BlocksState.EnterNextPart, Bv.CurrentState);
        Assert.Equal(4, PiecesShown());
        SceneManager.LoadScene("Catalogue");
        Program.Frames(2);
        // keyMode on the first entry's build data makes the first next enter EnterKeyStep instead
        // of NextStep.
        torderex_SculptAssetsBundle.SculptItemDatas[0].buildData.keyMode = true;
        Do("tap 1");
        Assert.Equal(BlocksState.EnterNextPart, Bv.CurrentState);
        Do("press next");
        Assert.Equal((BlocksState.EnterKeyStep, 0, 0), Point);
    }

    [Fact]
    public void The_build_goes_step_by_step_part_by_part_then_merges_to_complete()
    {
        OpenRobot();
        // Point is recorded after each command. Each part goes through its two steps and
        // PartComplete. After part 1 the merge begins with StartMergerNextPart, whose part index
        // is back at 0.
        var seen = new List<(BlocksState, int, int)> { Point };
        foreach (var command in new[] { "press next", "say next", "press next", "wait 2", "press next", "press next", "press next", "press next", "wait 3" })
        {
            Do(command);
            seen.Add(Point);
        }
        Assert.Equal(new[] {
            (BlocksState.EnterNextPart, 0, 0), (BlocksState.NextStep, 0, 0), (BlocksState.NextStep, 0, 1), (BlocksState.PartComplete, 0, 1),
            (BlocksState.EnterNextPart, 1, 0), (BlocksState.NextStep, 1, 0), (BlocksState.NextStep, 1, 1), (BlocksState.PartComplete, 1, 1),
            (BlocksState.EnterMerger, 1, 1), (BlocksState.StartMergerNextPart, 0, 1) }, seen);
        Assert.True(Bv.IsMergering);
        // During the merge, the front-left guide and the first seam child are shown; the next
        // press hides the guide.
        Assert.True(BlocksMergeGuide.frontLeft.gameObject.activeSelf);
        Assert.True(Find<BlocksMergeSeam>().transform.GetChild(0).gameObject.activeSelf);
        Do("press next");
        Assert.False(BlocksMergeGuide.frontLeft.gameObject.activeSelf);
        WaitFor(BlocksState.BuildComplete);
        Assert.Equal(7, PiecesShown());
    }

    [Fact]
    public void Going_back_undoes_a_step_a_part_the_merge_and_the_completion_without_new_levels()
    {
        OpenRobot();
        // Going back within a part gives ReturnLastLayer, and going back from a part's first step
        // gives ReturnLastPart on the previous part's last step. Going back from the merge gives
        // QuitMerger, and from BuildComplete it gives StartSplitCurrentPart with merging on again.
        Do("press next", "press next", "press previous");
        Assert.Equal((BlocksState.ReturnLastLayer, 0, 0), Point);
        Do("press next", "press next", "wait 2", "press previous");
        Assert.Equal((BlocksState.ReturnLastPart, 0, 1), Point);
        Do("press next", "wait 2", "press next", "press next", "press next");
        Assert.Equal((BlocksState.PartComplete, 1, 1), Point);
        Do("press previous");
        Assert.Equal((BlocksState.ReturnLastLayer, 1, 1), Point);
        Do("press next", "press next", "wait 3", "press previous");
        Assert.Equal((BlocksState.QuitMerger, 1, 1), Point);
        Assert.False(Bv.IsMergering);
        Do("wait 1", "press next", "press next", "wait 3", "press next");
        WaitFor(BlocksState.BuildComplete);
        Do("press previous");
        Assert.Equal((BlocksState.StartSplitCurrentPart, 0, 1), Point);
        Assert.True(Bv.IsMergering);
        // Although stages are entered more than once, each of the four stage levels is started
        // only once, and Progress stays at 4.
        Assert.Equal(new[] { "Umeng StartLevel 1_1_0", "Umeng StartLevel 1_1_1", "Umeng StartLevel 1_1_2", "Umeng StartLevel 1_1_3" }, Sent("Umeng StartLevel"));
        Assert.Equal(4, Bv.Progress);
    }

    [Fact]
    public void A_model_of_one_part_has_no_merge_stage()
    {
        // tap 2 opens the second sorted entry, a one-part model, whose PartComplete leads straight
        // to BuildComplete with two finished levels.
        Do("tap 2", "press skip", "press next", "press next", "press next");
        Assert.Equal((BlocksState.PartComplete, 0, 1), Point);
        Do("press next");
        Assert.Equal(BlocksState.BuildComplete, Bv.CurrentState);
        Assert.Equal(new[] { "Umeng FinishLevel 2_1_0", "Umeng FinishLevel 2_1_1" }, Sent("Umeng FinishLevel"));
        Do("press previous");
        Assert.Equal((BlocksState.ReturnLastPart, 0, 1), Point);
    }

    [Fact]
    public void Dragging_turns_the_model_pinching_scales_it_and_location_brings_it_back()
    {
        OpenRobot();
        var rig = Find<torderex_BlocksTouch>().transform;
        // pose is the resting orientation that location restores; the drag must move the rig more
        // than 30 degrees away from it.
        var pose = Quaternion.Euler(-45, 30, 0);
        Do("turn 200 0");
        Assert.True(Quaternion.Angle(rig.localRotation, pose) > 30);
        Do("pinch 400");
        Assert.True(rig.localScale.x > 9);
        // Each gesture kind is reported as an AppPlayUI event with _Robot_1 appended.
        Assert.Equal(new[] { "Umeng Event AppPlayUI 造型旋转_Robot_1", "Umeng Event AppPlayUI 造型放大_Robot_1" }, Sent("Umeng Event AppPlayUI 造型"));
        Do("press location", "wait 2");
        Assert.True(Quaternion.Angle(rig.localRotation, pose) < 0.5f);
        // Location brings the scale back to 8; a pinch of 8000 then ends between 20 and 24, so the
        // scale is capped rather than following the pinch.
        Assert.Equal(8, rig.localScale.x, 2);
        Do("pinch 8000");
        Assert.InRange(rig.localScale.x, 20, 24);
    }

    [Fact]
    public void Building_reports_a_level_per_stage_ui_events_and_the_time_spent()
    {
        BuildRobot();
        // One level per stage, with the last id field running from 0 to 3, each finished once.
        Assert.Equal(new[] { "Umeng FinishLevel 1_1_0", "Umeng FinishLevel 1_1_1", "Umeng FinishLevel 1_1_2", "Umeng FinishLevel 1_1_3" }, Sent("Umeng FinishLevel"));
        Assert.Equal(4, Sent("Umeng StartLevel").Length);
        var actions = Sent("Umeng Event SingleUserAction");
        Assert.EndsWith("_Robot_1_开始拼装", actions[0]);
        // The completion action carries the elapsed time in FormatTime form, which must be under a
        // minute here.
        Assert.Matches("_Robot_1_完成拼装_00:00:[0-5][0-9]$", actions[1]);
        Assert.Contains("Umeng Event AppShowUI 点击跳过_Robot_1", Umeng.Analytics.Sent);
        Assert.Contains("Umeng Event AppPlayUI 语音下一步_Robot_1", Umeng.Analytics.Sent);
        Assert.Contains("Umeng Event AppAssembleUI 点击下一步_Robot_1", Umeng.Analytics.Sent);
    }

    [Fact]
    public void The_rating_shows_after_a_delay_and_blocks_other_ui_until_closed()
    {
        BuildRobot();
        var window = Find<EvaluateWindow>();
        // The window stays hidden until about a second after completion.
        Assert.False(window.parent.gameObject.activeSelf);
        Do("wait 1.1");
        Assert.True(window.parent.gameObject.activeSelf);
        // These are the Robot's layer and piece counts, 4 and 7.
        Assert.Equal(("4", "7"), (window.layerT.text, window.pcsT.text));
        Assert.Matches("00:00:[0-5][0-9]", window.timeT.text);
        Assert.Equal("拼装大师", Shown(window.tatils));
        // While the rating is shown, previous is ignored; once ok closes it, previous splits the
        // model again.
        Do("press previous");
        Assert.Equal(BlocksState.BuildComplete, Bv.CurrentState);
        Do("press ok", "press previous");
        Assert.False(window.parent.gameObject.activeSelf);
        Assert.Equal(BlocksState.StartSplitCurrentPart, Bv.CurrentState);
    }

    [Fact]
    public void The_grade_follows_the_pieces_per_minute_and_going_back_cancels_the_rating()
    {
        BuildRobot();
        // Going back during the delay cancels the pending rating.
        Do("press previous", "wait 2");
        var window = Find<EvaluateWindow>();
        Assert.False(window.parent.gameObject.activeSelf);
        // If the first argument is read as seconds, 30 pieces in 120 give 15 per minute and two
        // stars, while 7 in 600 give 0.7 per minute and one star.
        window.Show(120, 4, 30);
        Do("wait 1.1");
        Assert.Equal(("心灵手巧", "**"), (Shown(window.tatils), Shown(window.starsT)));
        window.Show(600, 4, 7);
        Do("wait 1.1");
        Assert.Equal(("手疾眼快", "*"), (Shown(window.tatils), Shown(window.starsT)));
    }

    [Fact]
    public void A_sculpt_continues_where_it_was_left_or_the_offer_is_closed()
    {
        OpenRobot();
        // Two presses of next leave the build at part 0, step 1, which is saved when the scene
        // changes.
        Do("press next", "press next");
        SceneManager.LoadScene("Catalogue");
        Program.Frames(2);
        Do("tap 1");
        // Reopening shows the continue offer. Continue restores that point with four pieces shown;
        // close discards it and leaves the model at SculptInited.
        Assert.True(Bv.skipToPanel.activeSelf);
        Do("press continue");
        Assert.Equal((BlocksState.NextStep, 0, 1), Point);
        Assert.False(Bv.skipToPanel.activeSelf);
        Assert.Equal(4, PiecesShown());
        Assert.Contains("Umeng Event AppShowUI 继续拼装_Robot_1", Umeng.Analytics.Sent);
        SceneManager.LoadScene("Catalogue");
        Program.Frames(2);
        Do("tap 1", "press close");
        Assert.False(Bv.skipToPanel.activeSelf);
        Assert.Equal(BlocksState.SculptInited, Bv.CurrentState);
        Assert.Contains("Umeng Event AppShowUI 跳转关闭_Robot_1", Umeng.Analytics.Sent);
    }

    [Fact]
    public void Continuing_a_merge_or_a_complete_build_goes_on_from_there()
    {
        // The saved point is stored under torderex_SkipTo_ plus the model name, as state, part and
        // step separated by commas.
        PlayerPrefs.SetString("torderex_SkipTo_Robot", "StartMergerNextPart,0,1");
        Do("tap 1", "press continue");
        Assert.Equal((BlocksState.StartMergerNextPart, 0, 1), Point);
        Assert.True(Bv.IsMergering);
        Assert.True(BlocksMergeGuide.frontLeft.gameObject.activeSelf);
        Do("press next");
        WaitFor(BlocksState.BuildComplete);
        Assert.Equal(BlocksState.BuildComplete, Bv.CurrentState);
        SceneManager.LoadScene("Catalogue");
        Program.Frames(2);
        // A saved BuildComplete resumes with all seven pieces shown and can be undone like a live
        // one.
        Do("tap 1", "press continue");
        Assert.Equal(BlocksState.BuildComplete, Bv.CurrentState);
        Assert.Equal(7, PiecesShown());
        Do("press previous");
        Assert.Equal(BlocksState.StartSplitCurrentPart, Bv.CurrentState);
    }

    [Fact]
    public void Splitting_a_part_turns_the_view_to_the_next_parts_merge_pose_even_the_last_part()
    {
        PlayerPrefs.SetString("torderex_SkipTo_Robot", "StartMergerNextPart,0,1");
        Do("tap 1", "press continue", "wait 3");
        var touch = Find<torderex_BlocksTouch>();
        // Part 1 is the Robot's last part; after its merge scale is set to 7 and the split runs,
        // the view must end at that scale.
        Bv.BuildData.parts[1].mergerRootSca = new Vector3(7, 7, 7);
        touch.torderex_OnSplitCurrentPart(Bv);
        Do("wait 3");
        Assert.Equal(7, touch.transform.localScale.x, 2);
    }

    [Fact]
    public void Clicking_a_brick_named_WxH_previews_its_studs()
    {
        OpenRobot();
        new GameObject("Demo").AddComponent<BlocksCastDemo>();
        var holder = new GameObject("Holder").transform;
        var brick = new GameObject("3x2");
        brick.AddComponent<Collider>();
        brick.transform.parent = holder;
        brick.transform.position = new Vector3(0, 0, -8);
        var cast = Find<BlocksCast>().transform;
        // The mouse is at the centre of the 1280x720 screen. A left click on the brick named 3x2
        // gives 3 × 2 = 6 stud children under the cast, and the right click clears them.
        Input.mousePosition = new Vector3(640, 360);
        foreach (int button in new[] { 0, 1 })
        {
            Input.SetMouseButton(button, true);
            Program.Frames(1);
            Input.SetMouseButton(button, false);
            Program.Frames(1);
            if (button == 0)
            {
                Assert.Same(holder, cast.parent);
                Assert.Equal(6, cast.GetComponentsInChildren<Transform>().Length - 1);
            }
        }
        Assert.False(BlocksCast.IsActive);
        Assert.Equal(0, cast.GetComponentsInChildren<Transform>().Length - 1);
    }

    [Fact]
    public void The_step_being_placed_is_previewed_until_it_is_undone_or_its_part_is_left()
    {
        OpenRobot();
        var cast = Find<BlocksCast>().transform;
        Do("press next", "press next");
        // The cast follows the current step: 4 studs under step 1, back under step 0 after the
        // undo, and inactive once the part is left.
        Assert.Same(Bv.CurrentPartT.GetChild(1), cast.parent);
        Assert.Equal(4, cast.GetComponentsInChildren<Transform>().Length - 1);
        Do("press previous");
        Assert.Same(Bv.CurrentPartT.GetChild(0), cast.parent);
        Do("press next", "press next");
        Assert.False(BlocksCast.IsActive);
    }

    [Fact]
    public void The_pieces_being_placed_are_outlined()
    {
        OpenRobot();
        Do("press next");
        var step = Bv.CurrentPartT.GetChild(0);
        // Outlines are keyed by the pieces of the current step, and each outline uses the Selected
        // material and is parented to its piece; finishing the part clears them.
        Assert.Equal(new[] { step.GetChild(0), step.GetChild(1) }, BlocksOutline.OutlineObjs.Keys);
        Assert.All(BlocksOutline.OutlineObjs, o => Assert.Equal(("Selected", o.Key), (o.Value.material.name, o.Value.transform.parent)));
        Do("press next");
        Assert.Equal(Bv.CurrentPartT.GetChild(1).GetChild(0), BlocksOutline.OutlineObjs.Keys.First());
        Do("press next");
        Assert.Empty(BlocksOutline.OutlineObjs);
    }

    [Fact]
    public void Effects_show_for_a_layer_a_part_all_parts_and_the_build()
    {
        OpenRobot();
        var effects = Find<torderex_EffectControl>();
        Do("press next", "press next");
        // The layer effect shows after the second step and gives way to the part effect. The
        // all-part effect shows when the last part completes, and the build effect shows on
        // completion.
        Assert.True(effects.layerCompleteEffect.activeSelf);
        Do("wait 1.5", "press next");
        Assert.False(effects.layerCompleteEffect.activeSelf);
        Assert.True(effects.partCompleteEffect.activeSelf);
        Do("wait 2", "press next", "press next", "press next");
        Assert.True(effects.allPartCompleteEffect.activeSelf);
        Do("press next", "wait 3", "press next");
        WaitFor(BlocksState.BuildComplete);
        Assert.True(effects.buildCompleteEffect.activeSelf);
    }
}
