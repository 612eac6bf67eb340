/*
 * Page indicator dots: Init spawns one image per page, and SelectPage gives the chosen dot
 * selectColor and the rest unselectColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace torderex.cybevan.Blocks
{
    public class torderex_PageIndex : MonoBehaviour
    {
        public GameObject childPrefab;
        public Color selectColor;
        public Color unselectColor;

        private List<Image> childs = new List<Image>();

        public void Init(int count, int defaultIndex = 0)
        {
            // Each call appends to childs without removing earlier dots.
            for (int i = 0; i < count; i++)
            {
                GameObject newChild = Instantiate(childPrefab, transform);
                newChild.SetActive(true);
                Image child = newChild.GetComponent<Image>();
                childs.Add(child);

            }
            SelectPage(defaultIndex);
        }

        /// <summary>
        /// An index outside the list leaves every dot unselected.
        /// </summary>
        public void SelectPage(int index)
        {
            for (int i = 0; i < childs.Count; i++)
            {
                if (i == index)
                {
                    childs[i].color = selectColor;
                }
                else
                {
                    childs[i].color = unselectColor;
                }
                
            }
        }

    }
}
