using System;

namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// Commands from the UI, the voice and the touch control.
    /// </summary>
    public static class torderex_BlocksCommandEvent
    {
        public static Action SkipBornAnimation;
        public static Action SkipContinue;
        public static Action<bool> UIControlStep;
        public static Action<bool> VoiceControlStep;
        public static Action Location;
        public static Action TouchChange;
        public static Action<BlocksSculptData> SelectSculpt;
    }
}
