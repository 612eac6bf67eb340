using System;
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// Raised by the views when an animation that the build waits for has played.
    /// </summary>
    public static class torderex_BlocksAnimationEvent
    {
        public static Action OnTouchRecoverEnd;
        public static Action OnStepBorn;
        public static Action<BlocksModelData, Transform> OnBornAniPlayEnd;
        public static Action<BlocksModelData.Part, Transform> OnPartCompletePlayEnd;
        public static Action<BlocksModelData.Part, Transform> OnEnterMergerPlayEnd;
        public static Action<Transform, BlocksModelData.Part, BlocksBuildData.Part> OnStartMergerNextPartPlayEnd;
        public static Action<BlocksBuildData.Part, Transform> OnMergerNextPartPlayEnd;
    }
}
