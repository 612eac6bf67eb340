/*
 * Raycasts a screen point through the current event system and reports the topmost UI object hit,
 * if any.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace torderex.cybevan.Blocks
{
    public static class TouchUtils
    {
        /// <summary>
        /// The topmost UI object under a screen point, through the event system.
        /// </summary>
        public static bool IsPointerOverUIObject(Vector2 position, out GameObject uiObject)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = position;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            // RaycastAll sorts hits nearest first, so index 0 is the topmost object; no hits gives
            // null and false.
            uiObject = results.Count > 0 ? results[0].gameObject : null;
            return uiObject != null;
        }
    }
}
