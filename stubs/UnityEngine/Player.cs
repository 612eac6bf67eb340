// Stand-in for the Unity engine (the player loop, Time, Input, Screen, scenes): Unity is not on this
// machine, so this plain version lets the project's scripts run; the host program drives it through
// Player. Not a rebuild of Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>What the host calls in place of the Unity player.</summary>
    public static class Player
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static string pendingScene, activeScene;
        static float fixedTime;

        /// <summary>SceneManager.LoadScene(name) builds the scene with this.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        static List<Behaviour> Live() => GameObject.all.SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.live).ToList();

        static void Broadcast(string message, params object[] args)
        {
            foreach (var b in Live())
                if (b.live) b.Send(message, args);
        }

        /// <summary>One frame: Start for new components, FixedUpdate at the fixed step, Update, due Invokes,
        /// then the deferred destroys and a requested scene load.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in Live())
                if (b.live && !b.started) { b.started = true; b.Send("Start"); }
            for (fixedTime += deltaTime; fixedTime >= Time.fixedDeltaTime - 1e-5f; fixedTime -= Time.fixedDeltaTime)
            {
                Broadcast("FixedUpdate");
                Physics2D.Step();
            }
            Broadcast("Update");
            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                if (due.target) due.target.Send(due.method);
            }
            var doomed = destroyQueue.ToList();
            destroyQueue.Clear();
            Teardown(doomed.OfType<GameObject>(), doomed.OfType<Component>());
            if (pendingScene != null)
            {
                activeScene = pendingScene;
                pendingScene = null;
                Teardown(GameObject.all.Where(g => g.transform.parent == null && !g.keep).ToList(), new Component[0]);
                scenes[activeScene]();
            }
            Input.EndFrame();
        }

        public static void Focus(bool focus) => Broadcast("OnApplicationFocus", focus);

        /// <summary>OnApplicationQuit, then everything is destroyed.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            Teardown(GameObject.all.Where(g => g.transform.parent == null).ToList(), new Component[0]);
        }

        /// <summary>OnDisable for all, then OnDestroy for all, and only then are they gone.</summary>
        static void Teardown(IEnumerable<GameObject> roots, IEnumerable<Component> components)
        {
            var trees = roots.Where(g => !g.destroyed).SelectMany(g => g.Tree()).Distinct().ToList();
            var doomed = trees.SelectMany(g => g.components).Concat(components).Where(c => !c.destroyed).Distinct().ToList();
            foreach (var b in doomed.OfType<Behaviour>().Where(b => b.live).ToList())
            {
                b.live = false;
                b.Send("OnDisable");
            }
            foreach (var b in doomed.OfType<Behaviour>().Where(b => b.awoken))
                b.Send("OnDestroy");
            foreach (var c in doomed)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            foreach (var g in trees)
            {
                g.destroyed = true;
                GameObject.all.Remove(g);
                if (g.transform.parent != null && !g.transform.parent.gameObject.destroyed) g.transform.Adopt(null);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>The host sets the mouse and the touches; a button press shows as down for one frame.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], was = new bool[3];
        public static Vector3 mousePosition { get; set; }
        public static void SetMouseButton(int button, bool pressed) => held[button] = pressed;
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => held[button] && !was[button];
        public static bool GetMouseButtonUp(int button) => !held[button] && was[button];
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        internal static void EndFrame() => Array.Copy(held, was, held.Length);
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>Root canvases follow the new size.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            foreach (var canvas in Object.FindObjectsOfType<Canvas>())
                canvas.Fit();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame: what is not kept is destroyed, then the scene is built.</summary>
        public static void LoadScene(string sceneName) => Player.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Player.activeScene };
    }
}
