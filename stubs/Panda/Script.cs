// Stand-in for Panda BT's script compiler and runner: parses BT scripts, binds [Task] members by name, ticks nodes.
//
// Script syntax: `tree("Name")` at the start of a line defines a tree; a node's children are the lines below it
// indented further (tabs; a tab counts as 4 columns). Several nodes on one line nest left to right (`not IsX`).
// `//` starts a comment. Nodes: tree("Name") (a call, across all sources), sequence, fallback, parallel, race,
// random / random(w1, w2, ...), not; anything else is a task: a [Task] member of a MonoBehaviour on the GameObject
// (the component's own built-ins: Wait(seconds), Succeed, Fail, Running), with arguments: numbers, "strings",
// true/false, enum values (`Ease.OutCubic` or `OutCubic`). The root is tree("Root") (else the first tree).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Panda
{
    static class Script
    {
        // ---- syntax ----
        sealed class Arg
        {
            public enum Kind { Number, String, Bool, Name }
            public Kind kind;
            public string text;
            public override string ToString() { return kind == Kind.String ? "\"" + text + "\"" : text; }
        }

        sealed class Syntax
        {
            public string name;
            public List<Arg> args = new List<Arg>();
            public List<Syntax> children = new List<Syntax>();
            public string where;     // "script line N" for messages
            public bool definition;  // tree("Name") at the start of a line
            public Func<Node> makeTask;

            public int Capacity
            {
                get
                {
                    switch (name)
                    {
                        case "tree": return definition ? 1 : 0;
                        case "not": return 1;
                        // Only these structural nodes are known. Panda BT's repeat, while and mute
                        // fall to the default case, so they are bound as tasks. They fail to
                        // compile unless a [Task] of that name exists, and even then they cannot
                        // take children.
                        case "sequence": case "fallback": case "parallel": case "race": case "random": return int.MaxValue;
                        default: return 0;
                    }
                }
            }
            public bool Accepts { get { return children.Count < Capacity; } }
        }

        static PandaScriptException Error(string where, string message) { return new PandaScriptException(where + ": " + message); }

        public static Node Compile(string[] sources, string[] names, GameObject owner)
        {
            var trees = new Dictionary<string, Syntax>();
            Syntax first = null;
            for (int s = 0; s < sources.Length; s++)
                foreach (var def in Parse(sources[s] ?? "", names[s]))
                {
                    var treeName = def.args[0].text;
                    if (trees.TryGetValue(treeName, out var other))
                        throw Error(def.where, "tree \"" + treeName + "\" is already defined (" + other.where + ")");
                    trees[treeName] = def;
                    if (first == null) first = def;
                }
            var tasks = TaskMembers(owner);
            foreach (var def in trees.Values) Check(def, trees, tasks);
            var root = trees.TryGetValue("Root", out var r) ? r : first;
            return root == null ? null : Build(root, trees);
        }

        static List<Syntax> Parse(string source, string scriptName)
        {
            var defs = new List<Syntax>();
            var open = new List<KeyValuePair<int, List<Syntax>>>(); // indentation, nodes of the line
            var lines = source.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                var where = scriptName + " line " + (i + 1);
                var line = StripComment(lines[i].TrimEnd('\r'), where);
                if (line.Trim().Length == 0) continue;
                int col = 0, p = 0;
                for (; p < line.Length && (line[p] == '\t' || line[p] == ' '); p++) col = line[p] == '\t' ? (col / 4 + 1) * 4 : col + 1;
                var nodes = Tokenize(line, p, where);
                var head = nodes[0];
                if (col == 0)
                {
                    if (head.name != "tree" || head.args.Count != 1 || head.args[0].kind != Arg.Kind.String)
                        throw Error(where, "a line that is not indented must define a tree: tree(\"Name\")");
                    head.definition = true;
                    defs.Add(head);
                    open.Clear();
                }
                else
                {
                    while (open.Count > 0 && open[open.Count - 1].Key >= col) open.RemoveAt(open.Count - 1);
                    if (open.Count == 0) throw Error(where, "indented line outside a tree");
                    var parent = open[open.Count - 1].Value.LastOrDefault(n => n.Accepts);
                    if (parent == null) throw Error(where, "'" + open[open.Count - 1].Value.Last().name + "' can't take more children");
                    parent.children.Add(head);
                }
                for (int k = 1; k < nodes.Count; k++)
                {
                    var parent = nodes.Take(k).LastOrDefault(n => n.Accepts);
                    if (parent == null) throw Error(where, "'" + nodes[k - 1].name + "' can't take '" + nodes[k].name + "' as a child");
                    parent.children.Add(nodes[k]);
                }
                open.Add(new KeyValuePair<int, List<Syntax>>(col, nodes));
            }
            return defs;
        }

        static string StripComment(string line, string where)
        {
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"') quoted = !quoted;
                else if (!quoted && line[i] == '/' && i + 1 < line.Length && line[i + 1] == '/') return line.Substring(0, i);
            }
            if (quoted) throw Error(where, "unterminated string");
            return line;
        }

        static bool IsNameStart(char c) { return char.IsLetter(c) || c == '_'; }
        static bool IsNameChar(char c) { return char.IsLetterOrDigit(c) || c == '_'; }

        static List<Syntax> Tokenize(string line, int p, string where)
        {
            var nodes = new List<Syntax>();
            while (true)
            {
                while (p < line.Length && char.IsWhiteSpace(line[p])) p++;
                if (p >= line.Length) return nodes;
                if (!IsNameStart(line[p])) throw Error(where, "expected a node name at '" + line.Substring(p).Trim() + "'");
                int start = p;
                while (p < line.Length && IsNameChar(line[p])) p++;
                var node = new Syntax { name = line.Substring(start, p - start), where = where };
                while (p < line.Length && line[p] == ' ') p++;
                if (p < line.Length && line[p] == '(')
                {
                    p++;
                    while (true)
                    {
                        while (p < line.Length && char.IsWhiteSpace(line[p])) p++;
                        if (p < line.Length && line[p] == ')' && node.args.Count == 0) { p++; break; }
                        node.args.Add(ReadArg(line, ref p, where));
                        while (p < line.Length && char.IsWhiteSpace(line[p])) p++;
                        if (p < line.Length && line[p] == ',') { p++; continue; }
                        if (p < line.Length && line[p] == ')') { p++; break; }
                        throw Error(where, "expected ',' or ')' in the arguments of " + node.name);
                    }
                }
                nodes.Add(node);
            }
        }

        static Arg ReadArg(string line, ref int p, string where)
        {
            if (p >= line.Length) throw Error(where, "missing ')'");
            int start = p;
            if (line[p] == '"')
            {
                int end = line.IndexOf('"', p + 1);
                p = end + 1;
                return new Arg { kind = Arg.Kind.String, text = line.Substring(start + 1, end - start - 1) };
            }
            if (char.IsDigit(line[p]) || line[p] == '-' || line[p] == '+' || line[p] == '.')
            {
                p++;
                while (p < line.Length && (char.IsLetterOrDigit(line[p]) || line[p] == '.' ||
                       (line[p] == '-' || line[p] == '+') && (line[p - 1] == 'e' || line[p - 1] == 'E'))) p++;
                var text = line.Substring(start, p - start);
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                    throw Error(where, "bad number '" + text + "'");
                return new Arg { kind = Arg.Kind.Number, text = text };
            }
            if (IsNameStart(line[p]))
            {
                while (p < line.Length && (IsNameChar(line[p]) || line[p] == '.')) p++;
                var text = line.Substring(start, p - start);
                return new Arg { kind = text == "true" || text == "false" ? Arg.Kind.Bool : Arg.Kind.Name, text = text };
            }
            throw Error(where, "bad argument at '" + line.Substring(p).Trim() + "'");
        }

        // ---- checks and binding ----
        static void Check(Syntax n, Dictionary<string, Syntax> trees, Dictionary<string, List<KeyValuePair<object, MemberInfo>>> tasks)
        {
            int count = n.children.Count;
            switch (n.name)
            {
                case "tree":
                    if (n.args.Count != 1 || n.args[0].kind != Arg.Kind.String) throw Error(n.where, "tree takes a name: tree(\"Name\")");
                    if (n.definition && count != 1) throw Error(n.where, "tree(\"" + n.args[0].text + "\") needs exactly one child");
                    if (!n.definition && !trees.ContainsKey(n.args[0].text)) throw Error(n.where, "no tree named \"" + n.args[0].text + "\"");
                    break;
                case "sequence": case "fallback": case "parallel": case "race":
                case "not":
                    if (n.args.Count != 0) throw Error(n.where, n.name + " takes no arguments");
                    int need = n.Capacity == 1 ? 1 : 0;
                    if (need > 0 ? count != need : count == 0)
                        throw Error(n.where, n.name + " needs " + (need > 0 ? "exactly one" : "at least one") + " child, has " + count);
                    break;
                case "random":
                    if (count == 0) throw Error(n.where, "random needs at least one child");
                    if (n.args.Count != 0 && n.args.Count != count) throw Error(n.where, "random has " + count + " children but " + n.args.Count + " weights");
                    foreach (var a in n.args) if (a.kind != Arg.Kind.Number) throw Error(n.where, "random's weights are numbers");
                    break;
                default:
                    n.makeTask = Bind(n, tasks);
                    break;
            }
            foreach (var c in n.children) Check(c, trees, tasks);
        }

        static Dictionary<string, List<KeyValuePair<object, MemberInfo>>> TaskMembers(GameObject owner)
        {
            var found = new Dictionary<string, List<KeyValuePair<object, MemberInfo>>>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var mb in owner.GetComponents<MonoBehaviour>())
                for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMembers(flags))
                        if (m.IsDefined(typeof(TaskAttribute), false) && !(m is MethodInfo mi && mi.IsSpecialName))
                        {
                            if (!found.TryGetValue(m.Name, out var list)) found[m.Name] = list = new List<KeyValuePair<object, MemberInfo>>();
                            list.Add(new KeyValuePair<object, MemberInfo>(mb, m));
                        }
            return found;
        }

        static Func<Node> Bind(Syntax n, Dictionary<string, List<KeyValuePair<object, MemberInfo>>> tasks)
        {
            var call = n.name + "(" + string.Join(", ", n.args) + ")";
            if (n.children.Count > 0) throw Error(n.where, "task " + n.name + " can't have children");
            if (!tasks.TryGetValue(n.name, out var candidates))
                throw Error(n.where, "no [Task] named " + n.name + " on " + "the GameObject's MonoBehaviours");
            string why = null;
            foreach (var pair in candidates)
            {
                var target = pair.Key;
                switch (pair.Value)
                {
                    case FieldInfo f when f.FieldType == typeof(bool):
                        if (n.args.Count == 0) return () => new TaskNode(() => (bool)f.GetValue(target));
                        why = n.name + " is a bool field: no arguments";
                        break;
                    case PropertyInfo prop when prop.PropertyType == typeof(bool) && prop.GetMethod != null:
                        if (n.args.Count == 0) return () => new TaskNode(() => (bool)Invoke(prop.GetMethod, target, null));
                        why = n.name + " is a bool property: no arguments";
                        break;
                    case MethodInfo m when m.ReturnType == typeof(void) || m.ReturnType == typeof(bool):
                        var ps = m.GetParameters();
                        if (ps.Length != n.args.Count) { why = n.name + " takes " + ps.Length + " argument(s)"; break; }
                        var values = new object[ps.Length];
                        string bad = null;
                        for (int i = 0; i < ps.Length && bad == null; i++)
                            if (!Convert(n.args[i], ps[i].ParameterType, out values[i]))
                                bad = "argument " + (i + 1) + " (" + n.args[i] + ") is not " + TypeName(ps[i].ParameterType);
                        if (bad != null) { why = bad; break; }
                        if (m.ReturnType == typeof(bool)) return () => new TaskNode(() => (bool)Invoke(m, target, values));
                        return () => new TaskNode(m, target, values);
                    default:
                        why = n.name + " is not a void or bool method, nor a bool property or field";
                        break;
                }
            }
            throw Error(n.where, "can't call " + call + ": " + why);
        }

        static string TypeName(Type t)
        {
            return t == typeof(float) ? "a float" : t == typeof(int) ? "an int" : t == typeof(bool) ? "a bool" : t == typeof(string) ? "a string" : "a " + t.Name;
        }

        static bool Convert(Arg a, Type type, out object value)
        {
            value = null;
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(float) && a.kind == Arg.Kind.Number) { value = float.Parse(a.text, NumberStyles.Float, inv); return true; }
            if (type == typeof(double) && a.kind == Arg.Kind.Number) { value = double.Parse(a.text, NumberStyles.Float, inv); return true; }
            if (type == typeof(int) && a.kind == Arg.Kind.Number && int.TryParse(a.text, NumberStyles.Integer, inv, out var i)) { value = i; return true; }
            if (type == typeof(bool) && a.kind == Arg.Kind.Bool) { value = a.text == "true"; return true; }
            if (type == typeof(string) && a.kind == Arg.Kind.String) { value = a.text; return true; }
            if (type.IsEnum && a.kind == Arg.Kind.Name)
            {
                int dot = a.text.LastIndexOf('.');
                var member = a.text.Substring(dot + 1);
                if (dot >= 0)
                {
                    var prefix = a.text.Substring(0, dot);
                    if (prefix != type.Name && !(type.FullName ?? "").Replace('+', '.').EndsWith("." + prefix) && (type.FullName ?? "").Replace('+', '.') != prefix)
                        return false;
                }
                if (!Enum.GetNames(type).Contains(member)) return false;
                value = Enum.Parse(type, member);
                return true;
            }
            return false;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        // ---- runtime nodes ----
        static Node Build(Syntax n, Dictionary<string, Syntax> trees)
        {
            Node node;
            switch (n.name)
            {
                case "tree":
                    if (n.definition) return Build(n.children[0], trees);
                    return new TreeCall(trees[n.args[0].text], trees);
                case "sequence": node = new Sequence(); break;
                case "fallback": node = new Fallback(); break;
                case "parallel": node = new Parallel(); break;
                case "race": node = new Race(); break;
                case "random": node = new RandomNode(n.args.Select(a => float.Parse(a.text, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray()); break;
                case "not": node = new Not(); break;
                default: return n.makeTask();
            }
            foreach (var c in n.children) node.children.Add(Build(c, trees));
            return node;
        }

        internal abstract class Node
        {
            public readonly List<Node> children = new List<Node>();
            Status? state; // null: not started since the last reset
            public bool Started { get { return state != null; } }
            public bool Completed { get { return state == Status.Succeeded || state == Status.Failed; } }

            // A completed node keeps its status until it is reset.
            public Status Tick()
            {
                if (Completed) return state.Value;
                bool starting = state == null;
                state = Status.Running;
                var s = Run(starting);
                state = s;
                return s;
            }

            protected abstract Status Run(bool starting);

            public virtual void Reset()
            {
                state = null;
                foreach (var c in children) c.Reset();
            }
        }

        sealed class TaskNode : Node
        {
            readonly Func<bool> condition;
            readonly MethodInfo method;
            readonly object target;
            readonly object[] args;
            readonly Task task = new Task();

            public TaskNode(Func<bool> condition) { this.condition = condition; }
            public TaskNode(MethodInfo method, object target, object[] args) { this.method = method; this.target = target; this.args = args; }

            protected override Status Run(bool starting)
            {
                if (starting) { task.item = null; task.debugInfo = null; }
                task.status = Status.Running;
                task.isStarting = starting;
                var previous = Task.current;
                Task.current = task;
                try
                {
                    if (condition != null) return condition() ? Status.Succeeded : Status.Failed;
                    Invoke(method, target, args);
                    return task.status;
                }
                finally { Task.current = previous; task.isStarting = false; }
            }
        }

        sealed class TreeCall : Node
        {
            readonly Syntax definition;
            readonly Dictionary<string, Syntax> trees;
            Node body; // built on first use (a tree may call itself further down)

            public TreeCall(Syntax definition, Dictionary<string, Syntax> trees) { this.definition = definition; this.trees = trees; }

            protected override Status Run(bool starting)
            {
                if (body == null) { body = Build(definition, trees); children.Add(body); }
                return body.Tick();
            }
        }

        sealed class Sequence : Node
        {
            int index;
            protected override Status Run(bool starting)
            {
                if (starting) index = 0;
                for (; index < children.Count; index++)
                {
                    var s = children[index].Tick();
                    if (s != Status.Succeeded) return s;
                }
                return Status.Succeeded;
            }
        }

        sealed class Fallback : Node
        {
            int index;
            protected override Status Run(bool starting)
            {
                if (starting) index = 0;
                for (; index < children.Count; index++)
                {
                    var s = children[index].Tick();
                    if (s != Status.Failed) return s;
                }
                return Status.Failed;
            }
        }

        // Succeeds when every child has succeeded; fails as soon as one fails.
        sealed class Parallel : Node
        {
            protected override Status Run(bool starting)
            {
                bool running = false;
                foreach (var c in children)
                {
                    var s = c.Tick();
                    if (s == Status.Failed) return Status.Failed;
                    if (s == Status.Running) running = true;
                }
                return running ? Status.Running : Status.Succeeded;
            }
        }

        // Succeeds as soon as one child succeeds; fails when every child has failed.
        sealed class Race : Node
        {
            protected override Status Run(bool starting)
            {
                bool running = false;
                foreach (var c in children)
                {
                    var s = c.Tick();
                    if (s == Status.Succeeded) return Status.Succeeded;
                    if (s == Status.Running) running = true;
                }
                return running ? Status.Running : Status.Failed;
            }
        }

        sealed class RandomNode : Node
        {
            readonly float[] weights;
            int pick;
            public RandomNode(float[] weights) { this.weights = weights; }
            protected override Status Run(bool starting)
            {
                if (starting)
                {
                    if (weights.Length == 0) pick = UnityEngine.Random.Range(0, children.Count);
                    else
                    {
                        float total = weights.Sum(), r = UnityEngine.Random.value * total;
                        for (pick = 0; pick < children.Count - 1 && r >= weights[pick]; pick++) r -= weights[pick];
                    }
                }
                return children[pick].Tick();
            }
        }

        sealed class Not : Node
        {
            protected override Status Run(bool starting)
            {
                var s = children[0].Tick();
                return s == Status.Running ? s : s == Status.Succeeded ? Status.Failed : Status.Succeeded;
            }
        }
    }
}
