// The start's commands: what the player's hands (keys, mouse, clicks), the web page (send) and
// the editor (move, call) would do, and what the screen and the inspector would show.
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Turns each input line into one action on the engine. The fields hold the pacing that Frames
/// uses: unless fast is set, frame k is due k times 20 ms after this object was built, measured on
/// clock.
/// </summary>
public class Commands
{
    readonly bool fast;
    readonly Stopwatch clock = Stopwatch.StartNew();
    long framesRun;

    public Commands(bool fast) { this.fast = fast; }

    public void Execute(string line)
    {
        // Splitting on single spaces and dropping empty entries lets words be separated by any run
        // of spaces.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line, or one whose first word starts with #, does nothing, so input can carry
        // comments.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // rest rejoins the words after the command with single spaces, so a name typed with
        // doubled spaces is looked up with single ones.
        string rest = string.Join(" ", words.Skip(1));
        try
        {
            switch (words[0])
            {
                // With no count, one frame runs. A count that is not an integer makes int.Parse
                // throw, and the catch below handles only HostError.
                case "frames": Frames(words.Length > 1 ? int.Parse(words[1]) : 1); break;
                case "screen": foreach (var l in GUI.Screen) Console.WriteLine(l); break;
                case "click": Click(words.Skip(1).ToArray()); break;
                case "key": Key(words); break;
                // The last word goes to Engine.Mouse as the action, and every word between the
                // command and it is the object's name: "mouse Big Door down" finds "Big Door".
                case "mouse": Engine.Mouse(Find(string.Join(" ", words.Skip(1).SkipLast(1))), words.Last()); break;
                case "send": Send(words); break;
                case "show": Show(Find(rest)); break;
                case "move": Move(words); break;
                case "call": Call(words); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (HostError e) { Console.WriteLine(e.Message); }
    }

    /// <summary>
    /// This is the only exception Execute catches, printing its message. Every lookup and usage
    /// check here throws it, so a bad command reports and the read loop goes on.
    /// </summary>
    class HostError : Exception { public HostError(string m) : base(m) { } }

    public void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            if (!fast)
            {
                // If framesRun is 10 and 150 ms have passed, frame 11 is due at 220 ms, so this
                // sleeps 70 ms.
                long wait = (framesRun + 1) * 20 - clock.ElapsedMilliseconds;
                // When the run is more than 200 ms late, the schedule resets to now instead of
                // running frames back to back to catch up: at 1000 ms elapsed, framesRun becomes
                // 50.
                if (wait > 0) System.Threading.Thread.Sleep((int)wait);
                else if (wait < -200) framesRun = clock.ElapsedMilliseconds / 20;
            }
            // The level is read before the frame, so a load during Engine.Frame prints exactly one
            // "loaded" line.
            string level = Engine.loadedLevel;
            Engine.Frame();
            framesRun++;
            if (Engine.loadedLevel != level) Console.WriteLine("level " + Engine.loadedLevel + " loaded");
        }
    }

    /// <summary>
    /// A null from Engine.FindAny becomes a HostError naming the missing object.
    /// </summary>
    static GameObject Find(string name) => Engine.FindAny(name) ?? throw new HostError("no object named " + name);

    /// <summary>The object named by the longest run of words from start; returns the index after it.</summary>
    static GameObject FindPrefix(string[] words, int start, out int next)
    {
        // The longest run is tried first, then shortened from the end. For "send Big Door Open x"
        // with start 1, this tries "Big Door Open x", then "Big Door Open", then "Big Door"; if
        // that one is found, next is 3.
        for (int end = words.Length; end > start; end--)
        {
            GameObject go = Engine.FindAny(string.Join(" ", words[start..end]));
            if (go != null) { next = end; return go; }
        }
        // The message names only the first word, or nothing when no word follows start.
        throw new HostError("no object named " + (words.Length > start ? words[start] : ""));
    }

    void Click(string[] args)
    {
        int n = 1;
        // A trailing integer counts as the click count only when a name comes before it: "click OK
        // 2" clicks OK twice, but "click 3" clicks the thing named "3" once.
        if (args.Length > 1 && int.TryParse(args.Last(), out int parsed)) { n = parsed; args = args.SkipLast(1).ToArray(); }
        GUI.Click(string.Join(" ", args), n);
    }

    void Key(string[] words)
    {
        // Keys are joined by + and matched to KeyCode ignoring case, as in "key LeftShift+w 10".
        // ToList checks every name, so an unknown key throws before anything is held.
        var keys = words[1].Split('+').Select(k => Enum.TryParse(k, true, out KeyCode code) ? code : throw new HostError("no key " + k)).ToList();
        Input.Hold(keys);
        // The keys stay held through the given number of frames (one by default) and are released
        // after them.
        Frames(words.Length > 2 ? int.Parse(words[2]) : 1);
        Input.Release();
    }

    void Send(string[] words)
    {
        GameObject go = FindPrefix(words, 1, out int next);
        // The word after the object's name is the method. Everything after that, rejoined, is one
        // string argument; with nothing after it, null is sent.
        if (next >= words.Length) throw new HostError("send OBJECT METHOD [ARG]");
        string arg = next + 1 < words.Length ? string.Join(" ", words.Skip(next + 1)) : null;
        go.SendMessage(words[next], arg);
    }

    void Move(string[] words)
    {
        // Direct placement applies only when the engine is not playing, as in the editor.
        if (Engine.isPlaying) throw new HostError("move works in the editor only (--editor)");
        GameObject go = FindPrefix(words, 1, out int next);
        // Each word after the name is parsed in the invariant culture, so "1.5" reads the same on
        // any locale. Only the first three values are used.
        float[] v = words.Skip(next).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        go.transform.position = new Vector3(v[0], v[1], v[2]);
        Engine.selected = go;
    }

    void Call(string[] words)
    {
        if (Engine.isPlaying) throw new HostError("call works in the editor only (--editor)");
        GameObject go = null;
        int next = 2;
        // "-" in place of a name means no object, and the Class.Method word is then the third
        // word. This is enough for static methods.
        if (words[1] != "-") go = FindPrefix(words, 1, out next);
        string[] target = words[next].Split('.');
        Type type = Engine.FindType(target[0]) ?? throw new HostError("no class " + target[0]);
        string[] args = words.Skip(next + 1).ToArray();
        // Takes the first method, public or not, static or instance, with that name and the same
        // number of parameters. Overloads with equal counts are not told apart by type.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == target[1] && m.GetParameters().Length == args.Length)
            ?? throw new HostError("no method " + words[next] + " taking " + args.Length + " arguments");
        object instance = null;
        if (!method.IsStatic)
            instance = go?.GetComponent(type) ?? throw new HostError("no " + type.Name + " on " + words[1]);
        // Each argument string goes through Convert.ChangeType in the invariant culture, so only
        // convertible parameter types such as int, float, bool and string can be passed.
        object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        object result = method.Invoke(instance, values);
        // A returned component is shown like the show command. Any other non-void result is
        // printed formatted, and void prints nothing.
        if (result is Component made) Show(made.gameObject);
        else if (method.ReturnType != typeof(void)) Console.WriteLine(Format(result));
    }

    static void Show(GameObject go)
    {
        Transform t = go.transform;
        Console.WriteLine(go.name + (go.active ? "" : " (inactive)") + " tag=" + go.tag + " position=" + t.position + " rotation=" + t.rotation
            + (t.parent != null ? " parent=" + t.parent.name : "") + (t.childCount > 0 ? " children=" + Format(t.Cast<Transform>().Select(c => c.name).ToArray()) : ""));
        // what a glance in the scene view tells of a body: how high it floats over what is below it
        if (go.GetComponent<Rigidbody>() != null && Physics.Raycast(new Ray(t.position, -t.up), out RaycastHit ground, 100))
            Console.WriteLine("  height " + Format(ground.distance) + " above " + ground.collider.name);
        // Each component after the first gets one line, with its enabled state when it has an
        // enabled property.
        foreach (var c in go.GetComponents<Component>().Skip(1))
        {
            PropertyInfo enabled = c.GetType().GetProperty("enabled");
            string state = enabled == null ? "" : (bool)enabled.GetValue(c) ? " (enabled)" : " (disabled)";
            // Types from Engine's assembly show their public instance properties declared below
            // Component (not indexers, not enabled) plus all their public fields. Other types show
            // only public instance fields.
            var values = c.GetType().Assembly == typeof(Engine).Assembly
                ? c.GetType().GetProperties().Where(p => p.DeclaringType.IsSubclassOf(typeof(Component)) && p.GetIndexParameters().Length == 0
                        && p.Name != "enabled" && p.DeclaringType != typeof(Component) && p.GetMethod.IsPublic && !p.GetMethod.IsStatic)
                    .Select(p => p.Name + "=" + Format(p.GetValue(c)))
                    .Concat(c.GetType().GetFields().Select(f => f.Name + "=" + Format(f.GetValue(c))))
                : c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Format(f.GetValue(c)));
            Console.WriteLine("  " + c.GetType().Name + state + " " + string.Join(" ", values));
        }
    }

    static string Format(object v)
    {
        switch (v)
        {
            case null: return "null";
            // "when t" uses the object's truth test, so a texture that tests false falls to later
            // cases. The count reads every pixel and counts those that differ from Color.clear.
            case Texture2D t when t:
                int set = Enumerable.Range(0, t.width * t.height).Count(i => t.GetPixel(i % t.width, i / t.width) != Color.clear);
                return t.name + "(" + t.width + "x" + t.height + ", " + set + " pixels set)";
            case TerrainData d:
                // The heightmap is flattened to one list to find its lowest and highest height and
                // how many heights lie above 0.
                var h = d.GetHeights(0, 0, d.heightmapWidth, d.heightmapHeight).Cast<float>().ToList();
                return d.name + "(" + d.heightmapWidth + "x" + d.heightmapHeight + ", heights " + Format(h.Min()) + ".." + Format(h.Max()) + ", " + h.Count(v => v > 0) + " above 0)";
            // Other engine objects print by name, or "null" when they test false. Materials skip
            // this case and go on to the later ones.
            case UnityEngine.Object o when !(o is Material): return o ? o.name : "null";
            case string s: return "\"" + s + "\"";
            // Numbers and other formattable values print in the invariant culture. Enums and value
            // types in the UnityEngine namespace skip this and use their own ToString.
            case IFormattable f when !(v is Enum) && !(v is ValueType && v.GetType().Namespace == "UnityEngine"): return f.ToString(null, CultureInfo.InvariantCulture);
            case IEnumerable e:
                var items = e.Cast<object>().ToList();
                // Shows at most 12 items. A list of 15 prints its first 12, then ", …15".
                return "[" + string.Join(", ", items.Take(12).Select(Format)) + (items.Count > 12 ? ", …" + items.Count : "") + "]";
            default: return v.ToString();
        }
    }
}
