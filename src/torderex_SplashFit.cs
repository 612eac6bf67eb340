/*
 * Resizes the panel so it covers its parent canvas while keeping the panel's own aspect ratio.
 */
using UnityEngine;

/// <summary>挂在引导页canvas 下的Panel上
/// </summary>
public class torderex_SplashFit : MonoBehaviour
{
    void Start()
    {
        var canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        var rect = GetComponent<RectTransform>();

        var scaleRateX = rect.sizeDelta.x / canvasRect.sizeDelta.x;
        var scaleRateY = rect.sizeDelta.y / canvasRect.sizeDelta.y;

        var size = new Vector2();
        // Dividing by the smaller ratio makes one side equal the canvas and the other side
        // overflow it. A 1080x1920 panel on a 1920x1080 canvas has ratios of 0.5625 and 1.78, so
        // it becomes about 1920x3413.
        if (scaleRateX < scaleRateY)
        {
            size.x = rect.sizeDelta.x / scaleRateX;
            size.y = rect.sizeDelta.y / scaleRateX;
        }
        else
        {
            size.x = rect.sizeDelta.x / scaleRateY;
            size.y = rect.sizeDelta.y / scaleRateY;
        }
        rect.sizeDelta = size;
    }

}
