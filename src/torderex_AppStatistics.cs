/*
 * Reports app start, resume, pause and quit events, tagged with AppName, to the Umeng
 * StatisticsManager.
 */
using UnityEngine;
using UmengGameAnalyticsSDK;

public class torderex_AppStatistics : MonoBehaviour
{
    public string AppName = "Blocks";


    void Awake()
    {
        //程序启动-请不要删除
        StatisticsManager.Start();
        // Keeping this object across scene loads lets the focus and quit events still be reported
        // after a scene changes.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        //应用启动-请不要删除
        StatisticsManager.Event(EventId.AppStart, AppName);
    }

    void OnApplicationFocus(bool focus)
    {
        // Losing focus counts as a pause and regaining it as a resume.
        if (focus)
        {
            //应用再次启动  -请不要删除
            StatisticsManager.Event(EventId.AppResume, AppName);
        }
        else
        {
            //应用挂起（离开并未退出）-请不要删除
            StatisticsManager.Event(EventId.AppPause, AppName);
        }
    }

    void OnApplicationQuit()
    {
        //应用退出-请不要删除
        StatisticsManager.Event(EventId.AppEnd, AppName);
    }
}
