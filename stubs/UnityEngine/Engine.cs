// Stand-in for the Unity engine (UnityEngine.dll): the player loop and the static services (Time,
// Screen, AudioListener, Application, Debug, PlayerPrefs, Resources). Engine is what only the host
// does here: run frames, load levels, pause and quit, and register what Resources folders hold.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> sScene = new List<GameObject>();
        private static readonly List<KeyValuePair<string, Object>> sResources = new List<KeyValuePair<string, Object>>();
        private static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
        private static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        private static readonly Queue<Action> sPosted = new Queue<Action>();

        /// <summary>
        /// Runs one frame: what native code posted, Start once before a behaviour's first Update,
        /// then FixedUpdate, Update, the coroutines, LateUpdate and OnGUI of the enabled behaviours
        /// on active objects.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.advance(deltaTime);
            for (int count = sPosted.Count; count > 0; --count)
                sPosted.Dequeue()();
            List<MonoBehaviour> behaviours = liveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && isRunning(behaviour))
                {
                    behaviour.started = true;
                    send(behaviour, "Start", null);
                }
            }
            foreach (string message in new string[] { "FixedUpdate", "Update", "LateUpdate", "OnGUI" })
            {
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    if (behaviour.started && isRunning(behaviour))
                    {
                        if (message == "OnGUI")
                            GUI.reset();
                        send(behaviour, message, null);
                    }
                }
                if (message == "Update")
                    stepCoroutines();
            }
            GUI.endPass();
        }

        /// <summary>
        /// The texts of the controls drawn in the last GUI pass, in order.
        /// </summary>
        public static string[] controls { get { return GUI.lastPass; } }

        /// <summary>
        /// The next enabled Button, Toggle or SelectionGrid entry with this text acts as clicked.
        /// </summary>
        public static void Click(string text) { GUI.click = text; }

        /// <summary>
        /// Queues an action for the start of the next frame, as messages from native code arrive.
        /// </summary>
        internal static void post(Action action) { sPosted.Enqueue(action); }

        internal static Coroutine startCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.owner = owner;
            coroutine.routine = routine;
            if (step(coroutine))
                sCoroutines.Add(coroutine);
            return coroutine;
        }

        /// <summary>
        /// A coroutine goes on a frame after a yield, once the WWW it yielded is done; it ends with
        /// its behaviour's object.
        /// </summary>
        private static void stepCoroutines()
        {
            foreach (Coroutine coroutine in sCoroutines.ToArray())
            {
                WWW www = coroutine.routine.Current as WWW;
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy || (www == null || www.isDone) && !step(coroutine))
                    sCoroutines.Remove(coroutine);
            }
        }

        private static bool step(Coroutine coroutine)
        {
            try
            {
                return coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Destroys what isn't DontDestroyOnLoad, then sends OnLevelWasLoaded(index).
        /// </summary>
        public static void LoadLevel(int index)
        {
            foreach (GameObject go in sScene.ToArray())
            {
                if (go.transform.parent == null && !go.persistent)
                    Object.Destroy(go);
            }
            sendToAll("OnLevelWasLoaded", index);
        }

        public static void Pause(bool paused)
        {
            sendToAll("OnApplicationPause", paused);
        }

        public static void Quit()
        {
            sendToAll("OnApplicationQuit", null);
        }

        /// <summary>
        /// Registers an asset as Unity's Resources folders hold it. A GameObject leaves the scene and
        /// becomes a prefab: its components don't wake, and Instantiate makes awake copies of it.
        /// </summary>
        public static void AddResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                go.inScene = false;
                sScene.Remove(go);
            }
            sResources.Add(new KeyValuePair<string, Object>(path, asset));
        }

        internal static Object findResource(string path, Type type)
        {
            for (int i = sResources.Count - 1; i >= 0; --i)
            {
                if (sResources[i].Key == path && type.IsInstanceOfType(sResources[i].Value))
                    return sResources[i].Value;
            }
            return null;
        }

        internal static IEnumerable<GameObject> sceneObjects() { return sScene.ToArray(); }

        internal static void register(GameObject go)
        {
            go.inScene = true;
            sScene.Add(go);
        }

        internal static void unregister(GameObject go) { sScene.Remove(go); }

        /// <summary>
        /// Copies the object and its components' public fields, then wakes the copy in the scene.
        /// </summary>
        internal static GameObject instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)", false);
            copy.tag = original.tag;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components)
            {
                if (component is Transform)
                    continue;
                Component clone = copy.addComponent(component.GetType());
                for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        field.SetValue(clone, field.GetValue(component));
                }
                if (component is Behaviour)
                    ((Behaviour)clone).enabled = ((Behaviour)component).enabled;
            }
            register(copy);
            copy.SetActive(original.activeSelf);
            return copy;
        }

        /// <summary>
        /// Sends Awake to the behaviours of an active object in the scene and its children.
        /// </summary>
        internal static void wake(GameObject go)
        {
            if (!go.inScene || !go.activeInHierarchy)
                return;
            foreach (Component component in go.components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && !behaviour.destroyed)
                    awake(behaviour);
            }
            foreach (Transform child in go.transform.children.ToArray())
                wake(child.gameObject);
        }

        internal static void awake(MonoBehaviour behaviour)
        {
            if (behaviour.awoken)
                return;
            behaviour.awoken = true;
            send(behaviour, "Awake", null);
        }

        /// <summary>
        /// Calls a message by name, of any visibility, declared in the type or a base class; a
        /// method without a parameter is called without the value. An exception is logged.
        /// </summary>
        internal static void send(Object target, string methodName, object value)
        {
            MethodInfo method = findMethod(target.GetType(), methodName);
            if (method == null)
                return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo findMethod(Type type, string methodName)
        {
            string key = type.AssemblyQualifiedName + ":" + methodName;
            MethodInfo found;
            if (sMethods.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == methodName && method.GetParameters().Length <= 1)
                    {
                        found = method;
                        break;
                    }
                }
            }
            sMethods[key] = found;
            return found;
        }

        private static void sendToAll(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in liveBehaviours())
            {
                if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                    send(behaviour, methodName, value);
            }
        }

        private static List<MonoBehaviour> liveBehaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in sScene.ToArray())
            {
                foreach (Component component in go.components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && behaviour.awoken)
                        behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        private static bool isRunning(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }
    }

    public static class Time
    {
        private static readonly Stopwatch sClock = Stopwatch.StartNew();

        // Kept in double, so that frames late in a long run still add up.
        private static double sTime;

        public static float time { get { return (float)sTime; } }
        public static float deltaTime { get; private set; }

        internal static void advance(float delta)
        {
            deltaTime = delta;
            sTime += delta;
        }
        public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public enum SystemLanguage
    {
        English = 10,
        Russian = 30,
        Unknown = 42
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// A folder beside the program, there from the start as on a device.
        /// </summary>
        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "PersistentData")).FullName; }
        }

        /// <summary>
        /// The device's language; the host sets it.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    }

    /// <summary>
    /// Writes the log to standard output.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Console.WriteLine(format, args); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine(exception.GetType().FullName + ": " + exception.Message); }
    }

    /// <summary>
    /// Keeps strings; Save writes them to a file under Application.persistentDataPath, which the
    /// first use reads back.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> sValues;

        private static string filePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, string> values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = File.Exists(filePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath))
                        : new Dictionary<string, string>();
                }
                return sValues;
            }
        }

        public static void SetString(string key, string value) { values[key] = value; }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void DeleteAll() { values.Clear(); }

        public static void Save()
        {
            File.WriteAllText(filePath, JsonSerializer.Serialize(values));
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// A registered asset of the type, else a text file Resources/path.* beside the program.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            Object asset = Engine.findResource(path, type);
            if (asset != null || !type.IsAssignableFrom(typeof(TextAsset)))
                return asset;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                TextAsset text = new TextAsset(File.ReadAllText(file));
                text.name = Path.GetFileName(path);
                return text;
            }
            return null;
        }
    }
}
