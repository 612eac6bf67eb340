/*
 * Fills contentContain with one torderex_SculptItem per entry of itemDatas when the object starts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    public class torderex_SculptPage : MonoBehaviour
    {
        public torderex_SculptItem prefab;
        public Transform contentContain;

        public List<BlocksSculptData> itemDatas;

        void Start()
        {
            Refresh();
        }

        void Refresh()
        {
            for (int i = 0; i < itemDatas.Count; i++)
            {
                BlocksSculptData data = itemDatas[i];
                GameObject go = GameObject.Instantiate(prefab.gameObject);
                go.transform.parent = contentContain;
                // Setting transform.parent keeps world scale, so local scale is reset to one under
                // the new parent.
                go.transform.localScale = Vector3.one; 
                go.GetComponent<torderex_SculptItem>().Init(data);
            }
        }
    }
}
