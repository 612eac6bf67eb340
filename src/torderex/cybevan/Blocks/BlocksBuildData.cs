/*
 * Serializable pose data that pairs a BlocksModelData with the transforms the rig takes at each
 * stage; its parts list is read by the same index as the model's parts, as
 * BuildData.parts[partIndex].
 */
using System.Collections.Generic;
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// How a model is shown while it is built: the rig's pose at each stage and each part's poses.
    /// </summary>
    [System.Serializable]
    public class BlocksBuildData
    {
        public BlocksModelData modelData;
        /// <summary>
        /// When set, each step raises EnterKeyStep instead of NextStep, and the build starts at
        /// once without the opening show.
        /// </summary>
        public bool keyMode;
        public float autoBuildSpeed;
        public Vector3 completePos;
        public Vector3 completeRot;
        public Vector3 completeSca;
        public List<Part> parts;

        [System.Serializable]
        public class Part
        {
            public Vector3 stepRootPos;
            public Vector3 stepRootRot;
            public Vector3 StepRootSca;
            public Vector3 stepInversionRootPos;
            public Vector3 stepInversionRootRot;
            public Vector3 StepInversionRootSca;
            public Vector3 focusRootPos;
            public Vector3 focusRootRot;
            public Vector3 focusRootSca;
            public Vector3 minmapPos;
            public Vector3 minmapRot;
            public Vector3 minmapSca;
            public Vector3 mergerRootPos;
            public Vector3 mergerRootRot;
            public Vector3 mergerRootSca;
            public Vector3 mergerPos;
            public Vector3 bornPos;
            public Vector3 bornRot;
            public Vector3 bornSca;
            /// <summary>
            /// These four corners and the seam list belong to the merge stage; the behaviour passes
            /// the whole Part to BlocksMergeGuide and BlocksMergeSeam.
            /// </summary>
            public Vector3 mergerFrontLeft;
            public Vector3 mergerFrontRight;
            public Vector3 mergerBackLeft;
            public Vector3 mergerBackRight;
            public List<Vector3> seam;
        }
    }
}
