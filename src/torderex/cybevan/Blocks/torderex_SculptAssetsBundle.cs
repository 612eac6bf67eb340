using System.Collections.Generic;
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// The catalogue, read from the data file that the scene hands it.
    /// </summary>
    public class torderex_SculptAssetsBundle : MonoBehaviour
    {
        public static List<BlocksSculptData> SculptItemDatas;

        public TextAsset catalogue;

        void Awake()
        {
            SculptItemDatas = torderex_JsonUtil.FromJson<List<BlocksSculptData>>(catalogue.text);
        }
    }
}
