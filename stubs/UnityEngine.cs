// Stand-in for the Unity engine, not the engine itself: only the members that the scripts in src/
// call, written so that they really run. PlayerLoop.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// The clone is named "NAME(Clone)" and stands at position; components are not copied.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = new GameObject(original.name + "(Clone)");
            clone.transform.position = position;
            clone.SetActive(original.activeSelf);
            return clone;
        }

        /// <summary>
        /// The GameObject leaves the player loop at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj) => obj.destroyed = true;

        /// <summary>
        /// There is one scene and nothing unloads it, so every object already lives on.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// A Transform, such as a RectTransform, takes the place of the GameObject's transform.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform added)
            {
                components.Remove(transform);
                transform = added;
            }
            components.Add(component);
            if (activeSelf)
            {
                PlayerLoop.Awake(component);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Activation only runs a pending Awake here. Unity also calls OnEnable and stops the
        /// object's coroutines when it is deactivated, whereas here they merely pause while the
        /// object is inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
            {
                foreach (var component in components.ToArray())
                {
                    PlayerLoop.Awake(component);
                }
            }
        }

        public static GameObject Find(string name) =>
            PlayerLoop.objects.FirstOrDefault(o => o.activeSelf && !o.destroyed && o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal readonly List<PlayerLoop.Routine> routines = new List<PlayerLoop.Routine>();

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public void StopAllCoroutines() => routines.Clear();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// The rotation, kept as Euler angles in degrees.
        /// </summary>
        public Vector3 eulerAngles;

        /// <summary>
        /// The angles here just add up. Unity's eulerAngles come back normalised to 0–360.
        /// </summary>
        public void Rotate(Vector3 eulers) => eulerAngles += eulers;
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This field is independent of position here. In Unity, moving one moves the other.
        /// </summary>
        public Vector2 anchoredPosition;
    }

    public class Animator : Component
    {
        public readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name) => triggers.Add(name);
    }

    /// <summary>
    /// Keeps what the scripts set in plain members, where a shader would read it.
    /// </summary>
    public class Material
    {
        public readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public readonly HashSet<string> keywords = new HashSet<string>();
        public Color color = new Color(1, 1, 1);
        public int renderQueue = 2000;

        public void SetTextureOffset(string name, Vector2 value) => textureOffsets[name] = value;
        public Vector2 GetTextureOffset(string name) => textureOffsets.GetValueOrDefault(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
        public void SetInt(string name, int value) => ints[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));
        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
    }

    public record struct Color(float r, float g, float b, float a = 1f)
    {
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color magenta => new Color(1, 0, 1);
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// These values are fixed but writable here. Unity's are read-only and report the real
        /// screen.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    /// <summary>
    /// Reads the file at the path given when it is made; error is set when it can't be read.
    /// </summary>
    public class WWW
    {
        public readonly string text;
        public readonly string error;

        /// <summary>
        /// The file is read at once and synchronously, so text is ready when the constructor
        /// returns. Unity's WWW fetches over a URL and completes later.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                text = File.ReadAllText(url);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AnimationCurve { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }
}
