// Stand-in for the Android shop plugin (Java, not available here) that Shopping reaches through
// AndroidJavaObject. The device's installed packages are empty unless the host or a test installs one.
using System.Collections.Generic;
using UnityEngine;

namespace com.cybevan.shopping
{
    public class MainClass
    {
        public static readonly HashSet<string> InstalledPackages = new HashSet<string>();
        public static readonly List<string> OpenedUrls = new List<string>();

        public bool isPkgInstalled(string packageName)
        {
            return InstalledPackages.Contains(packageName);
        }

        public void gotoShop(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("gotoShop " + url);
        }
    }
}
