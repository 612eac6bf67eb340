/*
 * Adds list support to Unity's JsonUtility, which cannot handle a list at the top level. A list is
 * wrapped in Pack's data field before conversion and unwrapped afterwards.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>Unity 内置简单Json 转换
/// </summary>
public static class torderex_JsonUtil
{
    private class Pack<T>
    {
        public T data;
    }

    /// <summary>将obj对象转换为Json 字符串
    /// </summary>
    public static string ToJson<T>(T obj)
    {
        if (obj == null)
        {
            return "null";
        }

        if (typeof(T).GetInterface("IList") != null)
        {
            string json = JsonUtility.ToJson(new Pack<T>() { data = obj });
            // For example, {"data":[1,2]} loses its 8-character {"data": prefix and its final
            // brace, leaving [1,2].
            return json.Substring(8, json.Length - 9);
        }
        else
        {
            return JsonUtility.ToJson(obj);
        }
    }

    /// <summary>将json 字符串转换为特定对象
    /// </summary>
    public static T FromJson<T>(string json)
    {
        // The text "null" yields default only for class types; value types fall through to
        // parsing.
        if (json == "null" && typeof(T).IsClass)
        {
            return default(T);
        }

        if (typeof(T).GetInterface("IList") != null)
        {
            // Rebuilds the {"data":...} wrapper so Pack<T> can parse the list.
            json = "{\"data\":{data}}".Replace("{data}", json);
            return JsonUtility.FromJson<Pack<T>>(json).data;
        }
        else
        {
            return JsonUtility.FromJson<T>(json);
        }
    }
}
