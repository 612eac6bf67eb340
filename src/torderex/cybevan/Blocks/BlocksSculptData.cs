using System;
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// A catalogue entry: a web page, or a model with its build data. Sorted by modelID.
    /// </summary>
    [Serializable]
    public class BlocksSculptData : IComparable<BlocksSculptData>
    {
        public string sculptName;
        public int modelID;
        public int modelStyle;
        public Sprite sculptImage;
        public bool isWebPage;
        public string url;
        public BlocksBuildData buildData;

        public int CompareTo(BlocksSculptData other)
        {
            return modelID.CompareTo(other.modelID);
        }
    }
}
