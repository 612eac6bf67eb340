/*
 * Forwards custom events, level progress and page visits to the Umeng analytics plugin through
 * static methods. Every method except Start catches any exception from the plugin and only logs
 * its message through Debug.Log, so a failed report does not interrupt the game. The three level
 * methods build the same id from their arguments, so a level's start, finish or failure match only
 * when called with equal numbers; PageBegin and PageEnd pair up likewise through the PageId name.
 */
using System;
using UnityEngine;

namespace UmengGameAnalyticsSDK
{
    public class StatisticsManager
    {
        public static void Start()
        {
            // Unlike the other methods, this call has no try/catch, so a plugin exception reaches
            // the caller.
            Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Android");
        }

        public static void Event(EventId eventId, string des)
        {
            try
            {                
                // For a defined member, the id reaches Umeng as the enum member's name from
                // ToString, not as its number.
                Umeng.Analytics.Event(eventId.ToString(), des);
            }
            catch(Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        public static void StartLevel(int modelId,int style, int level)
        {
            // For example, modelId 3, style 1 and level 12 give "3_1_12".
            string levelId = modelId.ToString() + "_" + style.ToString() + "_" + level.ToString();
            try
            {
                Umeng.GA.StartLevel(levelId);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        public static void FinishLevel(int modelId, int style, int level)
        {
            string levelId = modelId.ToString() + "_" + style.ToString() + "_" + level.ToString();
            try
            {
                Umeng.GA.FinishLevel(levelId);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        public static void FailLevel(int modelId, int style, int level)
        {
            string levelId = modelId.ToString() + "_" + style.ToString() + "_" + level.ToString();
            try
            {
                Umeng.GA.FailLevel(levelId);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        public static void PageBegin(PageId pageId)
        {
            try
            {
                Umeng.Analytics.PageBegin(pageId.ToString());
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        public static void PageEnd(PageId pageId)
        {
            try
            {
                Umeng.Analytics.PageEnd(pageId.ToString());
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
    }
}
