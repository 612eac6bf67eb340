// Stand-in for the Unity engine (JsonUtility, PlayerPrefs, UnityEvent, AndroidJavaObject): Unity is
// not on this machine, so this plain version lets the project's scripts run. Not a rebuild of Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>Handed on to System.Text.Json: public and [SerializeField] fields, no properties, no
    /// UnityEngine.Object fields, compact text.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseFields } }
        };

        static void UseFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            var type = info.Type;
            info.CreateObject = () => type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            info.Properties.Clear();
            foreach (var f in Serialization.Fields(type).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)))
            {
                var property = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                property.Get = f.GetValue;
                property.Set = f.SetValue;
                info.Properties.Add(property);
            }
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>Kept in a file that outlives the process: PLAYERPREFS_FILE names it (PlayerPrefs.json in
    /// the working folder by default).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json";
        static Dictionary<string, string> Data => data ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void SetString(string key, string value)
        {
            // Each SetString rewrites the file at once, whereas Unity holds changes until
            // PlayerPrefs.Save or application quit.
            Data[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
        }

        public static void DeleteAll()
        {
            Data.Clear();
            File.Delete(FilePath);
        }
    }

    /// <summary>Finds the stand-in class of the same full name and calls its methods by name.</summary>
    public class AndroidJavaObject
    {
        readonly object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException("java.lang.ClassNotFoundException: " + className);
            instance = Activator.CreateInstance(type, args);
        }

        public void Call(string methodName, params object[] args) => Call<object>(methodName, args);
        /// <summary>
        /// The method is found by name alone, not by a call signature built from the argument types
        /// as in Unity.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) => (T)instance.GetType().GetMethod(methodName).Invoke(instance, args);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Only listeners added in code exist here; Unity's UnityEvent also carries persistent
        /// listeners set in the Inspector.
        /// </summary>
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var call in calls.ToArray()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var call in calls.ToArray()) call(arg0); }
    }
}
