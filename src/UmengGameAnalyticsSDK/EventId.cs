namespace UmengGameAnalyticsSDK
{
    /// <summary>
    /// The events the program sends.
    /// </summary>
    public enum EventId
    {
        AppStart,
        AppResume,
        AppPause,
        AppEnd,
        AppShowUI,
        AppAssembleUI,
        AppPlayUI,
        SingleUserAction,
    }

    /// <summary>
    /// The program's pages.
    /// </summary>
    public enum PageId
    {
        Catalogue,
        BuildBlocks,
    }
}
