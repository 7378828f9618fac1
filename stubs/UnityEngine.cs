// Stand-in for the Unity engine (UnityEngine): only what the game's scripts call, in plain form. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        /// <summary>
        /// Only a GameObject can be cloned here, and a component throws InvalidCastException; Unity
        /// clones the component's GameObject and returns the copy's component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Host.Clone((GameObject)(Object)original);
        }

        public static void Destroy(Object o)
        {
            Host.DestroyLater(o);
        }

        public static void DestroyImmediate(Object o)
        {
            Host.DestroyNow(o);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.Live().SelectMany(g => g is T t ? new[] { t } : g.components.OfType<T>()).ToArray();
        }

        public static void DontDestroyOnLoad(Object o)
        {
            ((o as Component)?.gameObject ?? (GameObject)o).kept = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true, kept;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            Host.roots.Add(this);
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform { get; }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy && Host.IsLive(this, true))
                Host.Activate(this, value);
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour script && Host.IsLive(this))
                Host.Wake(script);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public virtual bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started, live;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        bool isEnabled = true;

        public override bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                if (awake && gameObject.activeInHierarchy && value != live)
                    Host.Enable(this, value);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            coroutines.Remove(coroutine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Parents' scale and rotation are ignored here, and the local position is added to the
            // parent's position as it is; Unity scales and rotates it by its parents.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        internal Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent)
        {
            var world = position;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                Host.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            else
                Host.roots.Add(gameObject);
            position = world;
        }

        public Transform FindChild(string childName)
        {
            return children.FirstOrDefault(c => c.name == childName);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class Coroutine
    {
        readonly IEnumerator routine;
        object waitingFor;
        float resumeAt;
        int yieldedAt;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        // Never on the frame it yielded in.
        internal bool Ready()
        {
            if (yieldedAt == Host.frame)
                return false;
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= resumeAt - 0.0001f;
                // The loop blocks for up to ten seconds and then resumes whether or not the
                // request finished; Unity resumes only once the download is done, without
                // blocking.
                case WWW request: request.Wait(); return true;
                case AsyncOperation operation: return operation.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        internal void Step()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                done = true;
            }
            waitingFor = done ? null : routine.Current;
            yieldedAt = Host.frame;
            if (waitingFor is WaitForSeconds wait)
                resumeAt = Time.time + wait.seconds;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        internal string scene;
        public float progress;
        public int priority;
        public bool allowSceneActivation = true;
        public bool isDone;
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<string> request;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var content = new ByteArrayContent(postData);
            foreach (var header in headers)
                content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            request = Send(url, content);
        }

        static async Task<string> Send(string url, HttpContent content)
        {
            var response = await client.PostAsync(url, content);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public bool isDone => request.IsCompleted;

        internal void Wait()
        {
            ((IAsyncResult)request).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10));
        }

        public string error => !isDone ? "timeout" : request.IsFaulted ? request.Exception.GetBaseException().Message : null;

        public string text => error == null ? request.Result : string.Empty;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 right => new Vector2(1, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static float Angle(Vector2 from, Vector2 to)
        {
            double length = Math.Sqrt((from.x * from.x + from.y * from.y) * (to.x * to.x + to.y * to.y));
            return length == 0 ? 0 : (float)(Math.Acos(Math.Clamp((from.x * to.x + from.y * to.y) / length, -1, 1)) * 180 / Math.PI);
        }

        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => Host.Step;
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { None, Space, Return, Escape, LeftControl }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static KeyCode keyDown, keyUp;
        internal static bool mouseDown, mouseUp;

        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// No touch is ever reported, so GetTouch throws for every index; Unity lists the current
        /// touches on touch devices.
        /// </summary>
        public static Touch[] touches => new Touch[0];

        public static Touch GetTouch(int index) => touches[index];
        /// <summary>
        /// At most one key counts as pressed or released per frame here; Unity tracks each key
        /// separately.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keyDown == key;
        public static bool GetKeyUp(KeyCode key) => keyUp == key;
        /// <summary>
        /// Only the left button (0) ever reports; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
        /// <summary>
        /// Always true here; Unity returns false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        public static void OpenURL(string url)
        {
            Console.WriteLine("URL geöffnet: " + url);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var operation = new AsyncOperation { scene = name };
            Host.loading.Add(operation);
            return operation;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values => values ?? (values = File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>());

        internal static void Reload() => values = null;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message)
        {
            // Only the first stack-trace line of an exception is printed; Unity logs the whole
            // exception.
            var text = message is Exception e ? e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace?.Split('\n')[0] : message;
            Console.WriteLine("Fehler: " + text);
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Plays nothing here; in Unity it starts the assigned clip.
        /// </summary>
        public void Play()
        {
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// All four do nothing here; Unity drives the animation state machine with them.
        /// </summary>
        public void Play(string state) { }
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { }
        public void ResetTrigger(string name) { }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
