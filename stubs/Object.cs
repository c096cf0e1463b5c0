// Stand-in of the Unity engine: objects, components, transforms, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && !this;
        public override int GetHashCode() => base.GetHashCode();

        internal Object Copy() => (Object)MemberwiseClone();

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Engine.Keep(target);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject o in GameObject.Active()) foreach (Component c in o.components) if (c is T t) found.Add(t);
            return found.ToArray();
        }

        /// <summary>
        /// The rotation argument is ignored here, since Quaternion holds no data, while Unity
        /// applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject go = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Engine.Clone(go, position);
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.GetComponent(original.GetType());
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, prefab;
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only flips the flag: unlike Unity, no OnEnable or OnDisable is sent to the components.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Engine.Awake(c);
            return c;
        }

        public Component GetComponent(Type type) => components.Find(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public void SendMessage(string methodName, object value = null) => SendMessage(methodName, value, true);

        internal void SendMessage(string methodName, object value, bool requireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                received |= Engine.Send(c, methodName, value);
            }
            if (!received && requireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal static List<GameObject> Active()
        {
            return Engine.objects.FindAll(o => o.activeInHierarchy);
        }

        public static GameObject Find(string name)
        {
            // Compares whole names only; Unity also reads a name containing '/' as a path through
            // the hierarchy.
            foreach (GameObject o in Active()) if (o.name == name) return o;
            return null;
        }

        /// <summary>
        /// A tag that matches no object gives null here, even if that tag was never defined, unlike
        /// Unity, which throws for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject o in Active()) if (o.tag == tag) return o;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return new List<GameObject>(Active()).FindAll(o => o.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        GameObject owner;
        public GameObject gameObject { get => owner; internal set { owner = value; name = value.name; } }
        public Transform transform => owner.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool CompareTag(string t) => owner.tag == t;
        public void SendMessage(string methodName, object value = null) => owner.SendMessage(methodName, value);
        internal void SendMessage(string methodName, object value, bool requireReceiver) => owner.SendMessage(methodName, value, requireReceiver);
    }

    public class Transform : Component
    {
        Transform father;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Setting the parent keeps localPosition, so the world position shifts, unlike Unity's
        /// parent setter, which keeps the world position.
        /// </summary>
        public Transform parent
        {
            get => father;
            set { father?.children.Remove(this); father = value; value?.children.Add(this); }
        }

        public Vector3 lossyScale => father == null ? localScale : Vector3.Scale(father.lossyScale, localScale);

        /// <summary>
        /// Applies only the parent's position and scale, with no rotation, unlike Unity's
        /// transform.
        /// </summary>
        public Vector3 position
        {
            get => father == null ? localPosition : father.position + Vector3.Scale(father.lossyScale, localPosition);
            set
            {
                if (father == null) { localPosition = value; return; }
                Vector3 s = father.lossyScale, d = value - father.position;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines() => Engine.coroutines.ForEach(c => c.done |= c.owner == this);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float wakeAt;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    // Attributes that only the editor reads.
    public class PropertyAttribute : Attribute { }
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
}
