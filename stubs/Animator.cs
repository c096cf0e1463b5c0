// Stand-in of the Unity engine: the Animator, its controllers and Resources.Load.
// A controller is a plain text file under Resources with the extension .controller: one state a
// line, "name; length in seconds; state it passes to when it ends (empty: it holds); Method@second
// ...", where each Method@second is an animation event. The first state is the default.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<string> order = new List<string>();
        internal readonly Dictionary<string, (float length, string next, List<(string method, float at)> events)> states =
            new Dictionary<string, (float, string, List<(string, float)>)>();

        public RuntimeAnimatorController(string text)
        {
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] fields = line.Split(';');
                var events = new List<(string, float)>();
                if (fields.Length > 3)
                {
                    foreach (string e in fields[3].Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] parts = e.Split('@');
                        events.Add((parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture)));
                    }
                }
                string next = fields.Length > 2 && fields[2].Trim().Length > 0 ? fields[2].Trim() : null;
                order.Add(fields[0].Trim());
                states[fields[0].Trim()] = (float.Parse(fields[1], CultureInfo.InvariantCulture), next, events);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime;
        public float length;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        string state = "";
        float time;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                Enter(value == null || value.order.Count == 0 ? "" : value.order[0], 0);
            }
        }

        (float length, string next, List<(string method, float at)> events) Current =>
            controller != null && controller.states.TryGetValue(state, out var s) ? s : (1f, null, new List<(string, float)>());

        void Enter(string name, float at)
        {
            state = name;
            time = at;
        }

        public void Play(string stateName)
        {
            if (state != stateName) Enter(stateName, 0);
        }

        public void PlayInFixedTime(string stateName, int layer, float fixedTime) => Enter(stateName, fixedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = Current.length;
            return new AnimatorStateInfo { state = state, length = length, normalizedTime = time / length };
        }

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0f;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? (int)v : 0;

        internal void Step()
        {
            if (!isActiveAndEnabled) return;
            var (length, next, events) = Current;
            string playing = state;
            float before = time;
            time += Time.deltaTime;
            foreach (var (method, at) in events)
            {
                if (before < at && at <= time && state == playing) gameObject.SendMessage(method);
            }
            if (next != null && state == playing && time >= length) Enter(next, 0);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/path.xml as a TextAsset or Resources/path.controller as a
        /// controller from beside the assembly; null when there is neither.</summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".xml")) return new TextAsset(File.ReadAllText(file + ".xml")) { name = Path.GetFileName(path) };
            if (File.Exists(file + ".controller")) return new RuntimeAnimatorController(File.ReadAllText(file + ".controller")) { name = Path.GetFileName(path) };
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
