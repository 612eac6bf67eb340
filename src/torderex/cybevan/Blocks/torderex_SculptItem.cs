/*
 * A clickable sculpt thumbnail that shows its data's image and, on click, passes that data to
 * SelectSculpt subscribers; with no subscribers a click does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace torderex.cybevan.Blocks
{
    public class torderex_SculptItem : MonoBehaviour, IPointerClickHandler
    {
        public Image image;
        public Image bg;

        BlocksSculptData data;

        public void Init(BlocksSculptData sculptItemData)
        {
            image.sprite = sculptItemData.sculptImage;
            data = sculptItemData;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (torderex_BlocksCommandEvent.SelectSculpt != null)
            {
                torderex_BlocksCommandEvent.SelectSculpt(data);
            }
        }
    }
}
