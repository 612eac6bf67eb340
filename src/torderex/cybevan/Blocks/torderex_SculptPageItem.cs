/*
 * Binds an array of sculpt data to the item slots under this page in child order, hiding slots
 * that get no data.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    public class torderex_SculptPageItem : MonoBehaviour
    {
        public void Init(BlocksSculptData[] datas)
        {
            torderex_SculptItem[] items = GetComponentsInChildren<torderex_SculptItem>(true);
            int shutOff = 0;
            if (datas.Length < items.Length)
            {
                // For example, 5 slots and 3 entries give shutOff 2: slots 0–2 get data and slots
                // 3–4 are hidden. Entries beyond the number of slots are ignored.
                shutOff = items.Length - datas.Length;
            }
            for (int i = 0; i < items.Length; i++)
            {
                if (i < items.Length - shutOff)
                {
                    items[i].Init(datas[i]);
                }
                else
                {
                    items[i].gameObject.SetActive(false);
                }

            }
        }
    }
}
