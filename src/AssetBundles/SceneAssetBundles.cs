/*
 * Loads a scene by name by passing it straight to SceneManager.
 */
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public static class SceneAssetBundles
    {
        public static void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
