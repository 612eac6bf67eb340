/*
 * Turns a number of seconds into hh:mm:ss text.
 */
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// 简单工具类
/// 1.时间转化
/// </summary>
public class torderex_SimpleUtils
{
    /// <summary>
    /// 将数值转换为不超过24小时的时间格式 hh:mm:ss 
    /// </summary>
    public static string FormatTime(float time)
    {
        // Fractions are dropped first, so 3725.9 gives 1 hour, 2 minutes and 5 seconds, which
        // prints as "01:02:05".
        int hour = ((int)time) / 3600;
        int minute = ((int)time - hour * 3600) / 60;
        int second = ((int)time) - hour * 3600 - minute * 60;
        return string.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, second);

    }



}
