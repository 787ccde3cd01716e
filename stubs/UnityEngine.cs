// Stand-in for the engine's core (UnityEngine). It is not the engine: it holds only the members that
// the scripts in src/ call, doing the work that they rely on, and the player loop (Engine) that host/
// runs frames with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // Clones a prefab with its components and children; only the clone's root is renamed.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Copy(original, parent);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name, original.activeSelf);
            // Components are shallow copies, so a field pointing at an object inside the prefab
            // still points at the prefab's own. Unity remaps such references to the clone's.
            foreach (Component c in original.components)
                copy.components.Add(c.CopyFor(copy));
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform);
            copy.transform.SetParent(parent);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here: a component throws on the cast, where Unity
            // removes just that component.
            Engine.pending.Add((GameObject)obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow((GameObject)obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        bool active;

        // A new object is a root of the loaded scene; a RectTransform among the types replaces its Transform.
        public GameObject(string name, params Type[] types) : this(name, true)
        {
            components.Add(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            components[0].gameObject = this;
            Engine.roots.Add(transform);
            foreach (Type type in types)
                if (type != typeof(RectTransform)) AddComponent(type);
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity would also call OnEnable or OnDisable on the
            // behaviours.
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component AddComponent(Type type)
        {
            // No Awake or OnEnable runs, unlike Unity; the engine loop calls only Start, Update
            // and OnDestroy.
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // An active object of the loaded scene by name, or by a path of names split by '/'.
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (Transform t in Engine.Active())
            {
                Transform found = t.name == path[0] ? t.Find(string.Join("/", path.Skip(1))) : null;
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component CopyFor(GameObject owner)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = owner;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(c);
            Engine.Step(c);
            return c;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal long due;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 angles;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }
        public Vector3 position
        {
            // Only the parents' offsets add up; Unity also applies the parents' rotation and
            // scale.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }
        // Kept in 0 to 360 on each axis, as the engine reports them.
        public Vector3 eulerAngles
        {
            get { return angles; }
            // These are the transform's own angles, not combined with its parents' as Unity's
            // world eulerAngles are.
            set { angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }

        static float Wrap(float degrees)
        {
            return (degrees % 360 + 360) % 360;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // A child by name, or a descendant by a path of names split by '/', inactive ones included.
        public Transform Find(string name)
        {
            Transform found = this;
            foreach (string part in name.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                found = found.children.FirstOrDefault(c => c.name == part);
                if (found == null) return null;
            }
            return found;
        }

        public void SetParent(Transform newParent)
        {
            (parent == null ? Engine.roots : parent.children).Remove(this);
            // The local position is kept, so the world position moves with the new parent, where
            // Unity's SetParent keeps the world position.
            parentTransform = newParent;
            (parent == null ? Engine.roots : parent.children).Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root object has no parent here and throws, where Unity reorders the scene's roots.
            parent.children.Remove(this);
            parent.children.Insert(index, this);
        }

        internal override Component CopyFor(GameObject owner)
        {
            Transform t = (Transform)base.CopyFor(owner);
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        /// <summary>
        /// The rect is the size delta placed at the origin; Unity's rect follows anchors and pivot,
        /// with x and y measured from the pivot.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool playing;

        // A disabled source plays nothing.
        public bool isPlaying { get { return playing && enabled; } }

        public void Play()
        {
            playing = enabled;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>
        /// The empty body plays nothing, where Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }

        // Equal within the engine's small tolerance.
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }

        public static bool operator !=(Color x, Color y)
        {
            return !(x == y);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 p, Vector3 q)
        {
            return new Vector3(p.x + q.x, p.y + q.y, p.z + q.z);
        }

        public static Vector3 operator -(Vector3 p, Vector3 q)
        {
            return new Vector3(p.x - q.x, p.y - q.y, p.z - q.z);
        }

        public static bool operator ==(Vector3 p, Vector3 q)
        {
            Vector3 d = p - q;
            return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
        }

        public static bool operator !=(Vector3 p, Vector3 q)
        {
            return !(p == q);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    // Reads src/Resources, copied beside the program: a .xml or .txt file is a TextAsset, any other
    // file (an image) a Sprite, each named after its file.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                string ext = Path.GetExtension(file);
                Object asset = ext == ".xml" || ext == ".txt" ? new TextAsset { text = File.ReadAllText(file) } : new Sprite();
                asset.name = Path.GetFileNameWithoutExtension(file);
                if (asset is T found) return found;
            }
            return null;
        }
    }

    // Kept in a file in Application.persistentDataPath, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string file;

        static Dictionary<string, string> Prefs()
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (path != file)
            {
                file = path;
                prefs = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            }
            return prefs;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Prefs()[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Prefs().Remove(key);
            Save();
        }

        static void Save()
        {
            File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer }

    public enum SystemLanguage { English, Korean }

    public static class Application
    {
        public static string dataPath { get; set; }
        public static string persistentDataPath { get; set; }

        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }

        public static SystemLanguage systemLanguage
        {
            // Every language but Korean reads as English, where Unity reports the system's own
            // language.
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English; }
        }

        public static void Quit()
        {
            // Quitting only sets the flag that the host's input loop checks; Unity ends the
            // player.
            Engine.quit = true;
        }
    }

    public static class Screen
    {
        public static int width, height;
        public static bool fullScreen;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return Engine.held == key;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // The player loop, for host/: the scenes' builders by name, the frames, the clock and quitting.
    public static class Engine
    {
        public const int StepMilliseconds = 20;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<GameObject> pending = new List<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static string sceneToLoad;
        static long clock;
        internal static KeyCode held;

        public static bool quit { get; internal set; }
        public static float time { get { return clock / 1000f; } }
        public static IReadOnlyList<Transform> Roots { get { return roots; } }

        public static void Register(string scene, Action build)
        {
            builders[scene] = build;
        }

        // Starts a run on a scene, as the program's start does.
        public static void Begin(string scene)
        {
            quit = false;
            LoadScene(scene);
        }

        // A prefab is kept out of the scene: it is not found, started or updated.
        public static void Prefab(GameObject prefab)
        {
            roots.Remove(prefab.transform);
        }

        // The key counts as held during the next frame.
        public static void Hold(KeyCode key)
        {
            held = key;
        }

        internal static void LoadNext(string scene)
        {
            sceneToLoad = scene;
        }

        static void LoadScene(string scene)
        {
            sceneToLoad = null;
            foreach (Transform root in roots.ToArray())
                DestroyNow(root.gameObject);
            builders[scene]();
        }

        public static void Frame()
        {
            clock += StepMilliseconds;
            List<MonoBehaviour> behaviours = Active().SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (b.enabled && !b.gameObject.destroyed && started.Add(b)) Call(b, "Start");
            foreach (MonoBehaviour b in behaviours)
                if (b.enabled && !b.gameObject.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
            // Coroutines keep stepping while their object is inactive, where Unity stops them when
            // the object is deactivated.
            foreach (Coroutine c in routines.ToArray())
                if (c.due <= clock && routines.Contains(c)) Step(c);
            foreach (GameObject go in pending.ToArray())
                DestroyNow(go);
            pending.Clear();
            held = KeyCode.None;
            if (sceneToLoad != null) LoadScene(sceneToLoad);
        }

        // The scene's active objects, depth first.
        internal static List<Transform> Active()
        {
            List<Transform> found = new List<Transform>();
            foreach (Transform root in roots.ToArray())
                Collect(root, found);
            return found;
        }

        static void Collect(Transform t, List<Transform> found)
        {
            if (!t.gameObject.activeSelf) return;
            found.Add(t);
            foreach (Transform child in t.children)
                Collect(child, found);
        }

        static void Call(MonoBehaviour b, string method)
        {
            // A Start written as an IEnumerator only has its enumerator made and dropped, where
            // Unity runs it as a coroutine.
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                routines.Remove(c);
                return;
            }
            // Anything but WaitForSeconds, a Coroutine included, resumes the next frame, where
            // Unity waits for a yielded coroutine to finish.
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            c.due = clock + (wait == null ? 0 : (long)Math.Round(wait.seconds * 1000));
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            Transform parent = go.transform.parent;
            (parent == null ? roots : parent.children).Remove(go.transform);
            Destroyed(go);
        }

        // A destroyed behaviour's coroutines end, and a started one gets OnDestroy.
        static void Destroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Transform child in go.transform.children)
                Destroyed(child.gameObject);
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>())
            {
                routines.RemoveAll(c => c.owner == b);
                // Unity calls OnDestroy on any behaviour whose object was active, whether or not
                // Start ran.
                if (started.Remove(b)) Call(b, "OnDestroy");
            }
        }
    }
}
