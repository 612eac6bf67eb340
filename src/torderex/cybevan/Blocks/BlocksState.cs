namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// The stage the behaviour raised last; each view callback has its own.
    /// </summary>
    public enum BlocksState
    {
        None,
        SculptInited,
        StartBuild,
        EnterNextPart,
        StartBuildPart,
        NextStep,
        EnterKeyStep,
        LayerComplete,
        LastStep,
        ReturnLastLayer,
        PartComplete,
        QuitCurrentPart,
        ReturnLastPart,
        EnterMerger,
        QuitMerger,
        StartMergerNextPart,
        MergerNextPart,
        SplitCurrentPart,
        StartSplitCurrentPart,
        BuildComplete,
        QuitBuildComplete,
    }
}
