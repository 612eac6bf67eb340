namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// Hands the sculpt chosen in the catalogue to the BuildBlocks scene.
    /// </summary>
    public static class BlocksBuildManager
    {
        public static BlocksSculptData CurrentSelectData;
    }
}
