using System.Collections.Generic;
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// A sculpt's model: parts made of steps (layers) made of pieces. The indexes are set when a
    /// sculpt is loaded.
    /// </summary>
    [System.Serializable]
    public class BlocksModelData
    {
        public string name;
        public List<Part> parts;

        [System.Serializable]
        public class Part
        {
            public string partName;
            public int partIndex;
            public int currentStepIndex;
            public Vector3 defaultPos;
            public Vector3 size;
            public List<Step> steps;
        }

        [System.Serializable]
        public class Step
        {
            public Vector3 defaultPos;
            public Vector3 focusPartPos;
            public Vector3 focusPartRot;
            public Vector3 focusPartSca;
            public List<Particle> particles;
        }

        /// <summary>
        /// type is "WxH", the name of a pool prefab; color runs from 0 to 255.
        /// </summary>
        [System.Serializable]
        public class Particle
        {
            public string type;
            public Vector3 color;
            public Vector3 defaultPos;
            public Vector3 defaultRot;
            public bool isInversion;
            public int stepOfIndex;
            public int particleOfIndex;
        }
    }
}
