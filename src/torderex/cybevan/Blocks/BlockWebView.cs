/*
 * Opens a URL by handing it straight to Application.OpenURL.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    public static class BlockWebView
    {
        public static void OpenUrl(string url)
        {
            Application.OpenURL(url);
        }
    }
}
