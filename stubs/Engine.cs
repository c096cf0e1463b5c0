// Stand-in of the Unity engine: the player loop that Unity runs. The host registers its scenes
// here, loads the first one and runs frames; nothing in the game's scripts calls this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly List<Component> toAwake = new List<Component>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static string nextScene;
        internal static string activeScene;

        /// <summary>False once Application.Quit has been called.</summary>
        public static bool Running { get; internal set; } = true;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Clears everything and loads the scene, as the player does at its start.</summary>
        public static void Start(string scene)
        {
            foreach (GameObject o in objects.ToArray()) Release(o);
            coroutines.Clear(); invokes.Clear(); doomed.Clear(); toAwake.Clear();
            Physics2D.Reset(); Input.Reset(); Gizmos.drawn.Clear();
            Time.frameCount = 0; Running = true; nextScene = null;
            Load(scene);
        }

        /// <summary>Takes an object built by the host out of the scene, as a prefab asset.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (GameObject o in Tree(go)) { objects.Remove(o); o.prefab = true; }
            return go;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && Running; i++) Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started) { b.started = true; Send(b, "Start"); }
            }
            foreach (MonoBehaviour b in Behaviours()) Send(b, "FixedUpdate");
            Physics2D.Step();
            foreach (MonoBehaviour b in Behaviours()) Send(b, "Update");
            foreach (var i in invokes.ToArray())
            {
                if (i.due > Time.time + 1e-4f) continue;
                invokes.Remove(i);
                if (i.owner && i.owner.isActiveAndEnabled) Send(i.owner, i.method);
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (c.frame < Time.frameCount && Ready(c.routine.Current, c)) Advance(c);
            }
            foreach (GameObject o in objects.ToArray())
            {
                if (!o.activeInHierarchy) continue;
                o.GetComponent<Animator>()?.Step();
            }
            Camera.Step();
            foreach (var d in doomed.ToArray())
            {
                if (d.due > Time.time + 1e-4f) continue;
                doomed.Remove(d);
                if (d.obj is GameObject go) foreach (GameObject o in Tree(go)) Release(o);
                else if (d.obj is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
            }
            if (nextScene != null)
            {
                foreach (GameObject o in objects.ToArray()) if (!o.kept) Release(o);
                Load(nextScene);
            }
            Input.EndFrame();
        }

        internal static void LoadScene(string name) => nextScene = name;

        static void Load(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered");
            nextScene = null;
            activeScene = name;
            building = true;
            build();
            building = false;
            foreach (Component c in toAwake.ToArray()) if (!c.gameObject.prefab) Send(c, "Awake");
            toAwake.Clear();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!b.destroyed && b.isActiveAndEnabled) yield return b;
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform t in go.transform.children.ToArray())
                foreach (GameObject o in Tree(t.gameObject)) yield return o;
        }

        static void Release(GameObject o)
        {
            o.destroyed = true;
            o.components.ForEach(c => c.destroyed = true);
            objects.Remove(o);
        }

        internal static void Awake(Component c)
        {
            if (building) toAwake.Add(c);
            else Send(c, "Awake");
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) doomed.Add((obj, Time.time + t));
        }

        internal static void Keep(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            foreach (GameObject o in Tree(go)) o.kept = true;
        }

        internal static GameObject Clone(GameObject original, Vector3 position)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            foreach (Object o in map.Values)
            {
                if (!(o is Component c) || c is Transform) continue;
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object mapped)) f.SetValue(c, mapped);
                    }
                }
            }
            foreach (Object o in map.Values) if (o is Component c && !(c is Transform)) Awake(c);
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.SetActive(src.activeSelf);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localScale = src.transform.localScale;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)c.Copy();
                copy.gameObject = go;
                if (copy is MonoBehaviour b) b.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                CloneTree(child.gameObject, map).transform.parent = go.transform;
            }
            return go;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == name) { m = candidate; break; }
                }
            }
            return methods[(type, name)] = m;
        }

        /// <summary>Calls the message method by name; false when the component has none.</summary>
        internal static bool Send(Component c, string name, object value = null)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m == null) return false;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.frame = Time.frameCount;
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
                return;
            }
            if (c.routine.Current is WaitForSeconds w) c.wakeAt = Time.time + w.seconds;
        }

        static bool Ready(object wait, Coroutine c)
        {
            if (wait is WaitForSeconds) return Time.time + 1e-4f >= c.wakeAt;
            if (wait is WaitUntil u) return u.predicate();
            return true;
        }
    }
}
