/*
 * Opens shop links through a lazily created Android Java object. The two app-specific methods
 * first ask it whether a given package is installed, and they return false without opening
 * anything when it is not. OpenUrl skips that check.
 */
using UnityEngine;
public class Shopping
{
    private static string androidClass = "com.cybevan.shopping.MainClass";
    private static AndroidJavaObject _ajc;
    private static string taobaoPag = "com.taobao.taobao";
    private static string tianmaoPag = "com.tmall.wireless";

    private static AndroidJavaObject Ajc
    {
        get
        {
            // The Java object is built on first use and then reused by every later call.
            if (_ajc == null)
            {
                _ajc = new AndroidJavaObject(androidClass);
            }
            return _ajc;
        }
    }

    public static bool OpenTaobao(string url)
    {
        if (Ajc.Call<bool>("isPkgInstalled", new object[] { taobaoPag }))
        {
            Ajc.Call("gotoShop", new object[] { url });
            return true;
        }
        return false;
    }

    public static bool OpenTianmao(string url)
    {
        if (Ajc.Call<bool>("isPkgInstalled", new object[] { tianmaoPag }))
        {
            Ajc.Call("gotoShop", new object[] { url });
            return true;
        }
        return false;
    }

    /// <summary>
    /// With no package check, the link is always handed straight to the Java side.
    /// </summary>
    public static void OpenUrl(string url)
    {
        Ajc.Call("gotoShop", new object[] { url });
    }

}
