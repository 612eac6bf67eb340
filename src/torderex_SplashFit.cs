using UnityEngine;

/// <summary>挂在引导页canvas 下的Panel上
/// </summary>
public class torderex_SplashFit : MonoBehaviour
{
    void Start()
    {
        var scaler = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        var rect = GetComponent<RectTransform>();

        var scalaRateX = rect.sizeDelta.x / scaler.sizeDelta.x;
        var scalaRateY = rect.sizeDelta.y / scaler.sizeDelta.y;

        var size = new Vector2();
        // Dividing by the smaller ratio keeps the aspect and covers the canvas: a 1000x500 panel
        // on an 800x600 canvas gives 1200x600.
        if (scalaRateX < scalaRateY)
        {
            size.x = rect.sizeDelta.x / scalaRateX;
            size.y = rect.sizeDelta.y / scalaRateX;
        }
        else
        {
            size.x = rect.sizeDelta.x / scalaRateY;
            size.y = rect.sizeDelta.y / scalaRateY;
        }
        rect.sizeDelta = size;
    }

}
