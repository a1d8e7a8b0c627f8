// Stand-in for the Unity engine (values, statics and services): only the members the game's
// scripts and the player call, behaving as Unity documents them. Not the engine itself.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Engine values and statics that answer as a fixed Android device with a 720 by 1280 screen;
    /// time steps, input presses, loaded assets and logged errors all pass through Host.
    /// </summary>
    public enum Space { World, Self }

    public enum RuntimePlatform { Android }

    public enum KeyCode { None, Escape }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        /// <summary>
        /// Shows only x and y, to two places, unlike Unity's Vector3, whose text also includes z.
        /// </summary>
        public override string ToString() { return string.Format("({0:0.00}, {1:0.00})", x, y); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
    }

    public struct Bounds
    {
        public Vector3 size;

        public Vector3 extents { get { return size * 0.5f; } }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>Seeds the generator; the host calls it so that runs repeat.</summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public static class Time
    {
        public static float timeScale = 1;

        /// <summary>Scaled game time since the host started, in seconds.</summary>
        internal static double time;

        /// <summary>
        /// A fixed step per frame, not the real frame time that Unity measures.
        /// </summary>
        public static float deltaTime { get { return Host.Step * timeScale; } }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static string persistentDataPath;

        public static void LoadLevel(string name) { Host.pendingScene = name; }

        public static void Quit() { Host.QuitRequested = true; }
    }

    public static class Input
    {
        internal static KeyCode keyDown;
        internal static bool mouseDown;

        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) { return key == keyDown; }

        /// <summary>
        /// Only button 0 is ever reported down here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        /// <summary>Host: the key is down for the next frame only.</summary>
        public static void PressKey(KeyCode key) { keyDown = key; }

        /// <summary>Host: the screen is pressed at this point for the next frame only.</summary>
        public static void Press(Vector3 screenPoint)
        {
            mousePosition = screenPoint;
            mouseDown = true;
        }
    }

    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("vibrate"); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message)
        {
            Console.WriteLine("error: " + message);
            Host.Errors.Add(message.ToString());
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    /// <summary>An orthographic camera of size 5 centred on the origin, over the whole Screen.</summary>
    public class Camera
    {
        /// <summary>
        /// main is always this one fixed camera and never null, whereas Unity finds its main camera
        /// by the MainCamera tag.
        /// </summary>
        private static readonly Camera mainCamera = new Camera();

        public static Camera main { get { return mainCamera; } }

        private const float orthographicSize = 5;

        private float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return new Vector3((p.x / Screen.width * 2 - 1) * HalfWidth, (p.y / Screen.height * 2 - 1) * orthographicSize, 0);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            return new Vector3((p.x / HalfWidth + 1) / 2 * Screen.width, (p.y / orthographicSize + 1) / 2 * Screen.height, 0);
        }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point)
        {
            foreach (Collider2D collider in Host.LiveColliders())
            {
                if (collider.Contains(point))
                {
                    return collider;
                }
            }
            return null;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host: makes an asset loadable under its path, as the project's Resources folder would.</summary>
        public static void Register(string path, Object asset) { assets[path] = asset; }

        /// <summary>
        /// Besides registered assets, only a TextAsset can be found, read from a Resources folder
        /// beside the program; any other type that is not registered gives null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (assets.TryGetValue(path, out asset))
            {
                return asset as T;
            }
            if (typeof(T) == typeof(TextAsset))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*") : new string[0];
                if (files.Length > 0)
                {
                    return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(files[0]) } as T;
                }
            }
            return null;
        }
    }
}
