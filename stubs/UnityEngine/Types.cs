// Stands in for the Unity engine: its values, logging, storage, time, application and screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    }

    public struct Rect
    {
        /// <summary>
        /// Keeps none of its arguments here; Unity's Rect stores the position and size it is given.
        /// </summary>
        public Rect(float x, float y, float width, float height) { }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white { get { return new Color { r = 1, g = 1, b = 1, a = 1 }; } }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
    }

    // Saved values last across runs, in a file in the working folder, as on the device.
    public static class PlayerPrefs
    {
        private const string FilePath = "PlayerPrefs.txt";
        private static readonly Dictionary<string, int> values = File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Values reach the file only through Save; Unity also writes PlayerPrefs to storage when
        /// the application quits.
        /// </summary>
        public static void Save() { File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value)); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The player settings and the device: the host sets them.
    public static class Application
    {
        public static string version { get; set; }
        public static string identifier { get; set; }
        public static RuntimePlatform platform { get; set; }
        public static void OpenURL(string url) { Debug.Log("[opened] " + url); }
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
    }

    public class SerializeField : Attribute { }
    /// <summary>
    /// Has no effect here; in Unity, adding a component that carries it also adds the required
    /// component if it is missing.
    /// </summary>
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class Tooltip : Attribute { public Tooltip(string text) { } }
    public class Header : Attribute { public Header(string text) { } }
}
