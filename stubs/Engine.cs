// Stand-in for the engine's objects, messages, coroutines and frames; the host runs it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;
        internal virtual bool dead => destroyed;

        // As in the engine, a destroyed object equals null.
        static bool Dead(Object o) => o is null || o.dead;
        public static bool operator ==(Object a, Object b) => Dead(a) && Dead(b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = source.Copy();
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(original is Component c ? copy.components[source.components.IndexOf(c)] : (Object)copy);
        }

        /// <summary>
        /// Only a GameObject can be destroyed here. A component passed in fails the cast with an
        /// InvalidCastException, whereas the engine would remove just that component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) {
            Engine.doomed.Add(((GameObject)obj, Time.time + t));
        }

        /// <summary>
        /// Only components are searched, so asking for GameObject gives an empty array, unlike the
        /// engine.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.live.SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            if (SceneManager.GetActiveScene().isLoaded) {
                Engine.live.Add(this);
            }
        }

        internal GameObject Copy(Transform parent = null) {
            GameObject copy = new GameObject(name) { tag = tag, layer = layer };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            // Components are copied member by member. A field holding a list or another reference
            // object is therefore shared by the original and the copy, and a reference to one of
            // the original's own children is not redirected to the copy's child, as the engine's
            // Instantiate would do.
            foreach (Component c in components.Skip(1)) {
                copy.components.Add(c.CopyTo(copy));
            }
            foreach (Transform child in transform.children) {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Awake is not called here, whereas the engine calls it at once for an active object. The
        /// next Engine.Frame calls Awake and then Start.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()))
                .FirstOrDefault(c => c != null);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SendMessage(string methodName, object value = null) {
            if (!Send(methodName, value)) {
                Application.Log("SendMessage " + methodName + " has no receiver!", LogType.Error);
            }
        }

        internal bool Send(string methodName, object value) =>
            components.OfType<MonoBehaviour>().ToList().Count(b => b.Receive(methodName, value)) > 0;

        public static GameObject Find(string name) => Engine.live.FirstOrDefault(o => o.name == name);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.live.FirstOrDefault(o => o.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.live.Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool dead => gameObject.dead;

        internal Component CopyTo(GameObject owner) {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public void SendMessage(string methodName, object value = null) {
            gameObject.SendMessage(methodName, value);
        }
    }

    public enum Space { World, Self }

    public class Transform : Component {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        // Keeps the world position and rotation, as the engine does.
        public Transform parent {
            get => parentTransform;
            set {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles => localRotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;

        public void LookAt(Transform target, Vector3 worldUp) {
            rotation = Quaternion.LookRotation(target.position - position, worldUp);
        }

        public void Translate(Vector3 translation, Space relativeTo) {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }

    public class MonoBehaviour : Component {
        internal bool awoken, started;
        List<(IEnumerator routine, float due)> routines;

        public void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext()) {
                (routines ??= new List<(IEnumerator, float)>()).Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }

        public void StartCoroutine(string methodName) {
            StartCoroutine((IEnumerator)Method(methodName).Invoke(this, null));
        }

        internal void StepCoroutines() {
            var due = routines?.Where(r => r.due <= Time.time).ToList() ?? new List<(IEnumerator, float)>();
            routines?.RemoveAll(due.Contains);
            due.ForEach(r => StartCoroutine(r.routine));
        }

        MethodInfo Method(string name) => GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        // As in the engine, a value is not converted to the parameter's type: a call with another
        // type, even a number, fails with an error. An exception is logged and the frame goes on.
        internal bool Receive(string methodName, object value = null) {
            MethodInfo method = Method(methodName);
            if (method == null) {
                return false;
            }
            ParameterInfo[] parameters = method.GetParameters();
            Type type = parameters.FirstOrDefault()?.ParameterType;
            if (type != null && !type.IsInstanceOfType(value)) {
                Application.Log("Failed to call function " + methodName + " of class " + GetType().Name + " with a " + value?.GetType().Name + " for a " + type.Name, LogType.Error);
                return true;
            }
            try {
                method.Invoke(this, type == null ? null : new[] { value });
            } catch (TargetInvocationException e) {
                Application.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message, LogType.Exception);
            }
            return true;
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute {
        public RangeAttribute(float min, float max) { }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1;
    }

    public enum LogType { Error, Exception, Log }

    public static class Debug {
        public static void Log(object message) {
            Application.Log($"{message}", LogType.Log);
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        internal static void Log(string message, LogType type) {
            logMessageReceived?.Invoke(message, "", type);
        }

        public static void Quit() {
            quitting?.Invoke();
        }
    }

    public class Texture2D : Object { }

    public class Sprite : Object { }

    // Reads the Resources folder copied beside the build: UXML as a VisualTreeAsset, an image as a Texture2D or Sprite.
    public static class Resources {
        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object {
            string file = Directory.EnumerateFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
            if (file == null) {
                return null;
            }
            Object asset = file.EndsWith(".uxml") ? new VisualTreeAsset(XDocument.Load(file).Root)
                : typeof(T) == typeof(Sprite) ? new Sprite() : new Texture2D();
            asset.name = path;
            return asset as T;
        }
    }

    public class Animator : Component {
        // Made on first use, so that a copy of a prefab keeps parameters of its own.
        Dictionary<string, object> parameters;

        void Set(string name, object value) {
            (parameters ??= new Dictionary<string, object>())[name] = value;
        }

        public void SetFloat(string name, float value) {
            Set(name, value);
        }

        public void SetBool(string name, bool value) {
            Set(name, value);
        }

        public void SetTrigger(string name) {
            Set(name, true);
        }

        /// <summary>
        /// A trigger set here stays true until it is overwritten, whereas the engine clears it once
        /// a transition uses it.
        /// </summary>
        public bool GetBool(string name) => parameters != null && parameters.TryGetValue(name, out object value) && value is true;
    }

    public class ParticleSystem : Component {
        // In place of the engine's collision module: colliders within this distance are hit.
        public float reach;

        public void Play() {
            foreach (GameObject hit in Physics.OverlapSphere(transform.position, reach).Select(c => c.gameObject).Distinct().ToList()) {
                hit.Send("OnParticleCollision", gameObject);
            }
        }
    }

    // The host's side: it runs frames and feeds input, as the engine's player loop would.
    public static class Engine {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<(GameObject obj, float due)> doomed = new List<(GameObject, float)>();
        static readonly List<string> presses = new List<string>();

        public static void Frame(float step = 1 / 60f) {
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken)) {
                b.awoken = true;
                b.Receive("Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started)) {
                b.started = true;
                b.Receive("Start");
            }
            string[] pressed = presses.ToArray();
            presses.Clear();
            foreach (string action in pressed) {
                foreach (InputAction a in Actions(action).Where(a => a.map.enabled).ToList()) {
                    a.Perform();
                }
            }
            foreach (MonoBehaviour b in behaviours) {
                b.Receive("Update");
            }
            foreach (MonoBehaviour b in behaviours) {
                b.StepCoroutines();
            }
            // Physics advances once per frame, after Update and coroutines, whereas the engine
            // steps physics on its fixed timestep before Update.
            Physics.Step();
            foreach (MonoBehaviour b in behaviours) {
                b.Receive("LateUpdate");
            }
            foreach (var d in doomed.Where(d => d.due <= Time.time).ToList()) {
                doomed.Remove(d);
                Kill(d.obj);
            }
            SceneManager.Apply();
        }

        internal static void Kill(GameObject obj) {
            obj.destroyed = true;
            live.Remove(obj);
            obj.transform.children.ForEach(c => Kill(c.gameObject));
        }

        // Pressed actions are performed in the next frame, before Update; every enabled action of that name.
        public static void Press(string action) {
            presses.Add(action);
        }

        public static void Hold(string action, float x, float y) {
            foreach (InputAction a in Actions(action)) {
                a.value = new Vector2(x, y);
            }
        }

        static IEnumerable<InputAction> Actions(string name) => InputActionMap.all.SelectMany(m => m.actions).Where(a => a.name == name);

        // Clicks a button only while it and its parents are displayed.
        public static void Click(string button) {
            foreach (Button b in Object.FindObjectsOfType<UIDocument>().Select(d => d.rootVisualElement.Q<Button>(button)).ToList()) {
                if (b != null && b.displayed) {
                    b.Click();
                }
            }
        }
    }
}
