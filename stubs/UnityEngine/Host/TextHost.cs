// Stand-in for the player's screen and hands: a text host that runs typed commands as frames of the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Host
{
    public static class TextHost
    {
        // Set by the start: what `screen` prints. Without it, `screen` describes the UI of every active root object.
        public static Func<string> ScreenPrinter;

#pragma warning disable CA2255 // clears the host's and Input's state whenever the engine resets
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Engine.Resetting += () =>
            {
                InputState.Reset();
                EventSystem.ResetAll();
            };
        }
#pragma warning restore CA2255

        // Runs commands, one a line, until `quit` or the end of the input (which quits as closing the window would).
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                output.Write(Execute(line));
                output.Flush();
            }
            if (!Engine.QuitRequested)
                Execute("quit");
        }

        // Runs one command (at least one frame) and returns what it printed.
        public static string Execute(string commandLine)
        {
            StringWriter output = new StringWriter();
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return "";
            int space = line.IndexOf(' ');
            string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] args = rest.Length == 0 ? new string[0] : rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                Run(command, rest, args, output);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                output.WriteLine("bad arguments: " + line);
                Frames(1);
            }
            return output.ToString();
        }

        private static void Run(string command, string rest, string[] args, TextWriter output)
        {
            switch (command)
            {
                case "frames":
                    Frames(args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 1);
                    break;
                case "wait":
                    // Seconds become frames at a fixed 60 per second, rounded up with a small
                    // allowance, so "wait 0.5" runs 30 frames. Unity's frames have no fixed
                    // length.
                    Frames((int)Math.Ceiling(float.Parse(args[0], CultureInfo.InvariantCulture) * 60f - 0.001f));
                    break;
                case "click":
                    Click(rest, output);
                    break;
                case "select":
                    Select(rest, output);
                    break;
                case "slide":
                    Slide(rest, output);
                    break;
                case "key":
                    Hold(args.Length > 0 ? args[0] : "", 1, output);
                    break;
                case "hold":
                    Hold(args[0], int.Parse(args[1], CultureInfo.InvariantCulture), output);
                    break;
                case "mouse":
                    Mouse(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture));
                    break;
                case "drag":
                    Drag(Floats(args, 4));
                    break;
                case "scroll":
                    InputState.ScrollDelta = new Vector2(0f, float.Parse(args[0], CultureInfo.InvariantCulture));
                    Frames(1);
                    break;
                case "screen":
                    Frames(1);
                    string screen = ScreenPrinter != null ? ScreenPrinter() : DescribeAll();
                    output.Write(screen);
                    if (screen.Length > 0 && !screen.EndsWith("\n"))
                        output.WriteLine();
                    break;
                case "quit":
                    Frames(1);
                    Application.Quit();
                    break;
                default:
                    output.WriteLine("unknown command: " + command);
                    Frames(1);
                    break;
            }
        }

        private static float[] Floats(string[] args, int count)
        {
            if (args.Length < count)
                throw new FormatException();
            float[] values = new float[count];
            for (int i = 0; i < count; i++)
                values[i] = float.Parse(args[i], CultureInfo.InvariantCulture);
            return values;
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < Math.Max(1, count); i++)
            {
                Engine.RunFrame();
                InputState.EndFrame();
            }
        }

        private static void Hold(string keyName, int frames, TextWriter output)
        {
            KeyCode key;
            if (!Enum.TryParse(keyName, true, out key) || int.TryParse(keyName, out _))
            {
                output.WriteLine("unknown key: " + keyName);
                Frames(1);
                return;
            }
            InputState.Press(key);
            Frames(frames);
            InputState.Release(key);
            Frames(1);
        }

        // The left button goes down at the pixel (from the bottom left) for one frame and is released the next.
        private static void Mouse(float x, float y)
        {
            InputState.MousePosition = new Vector3(x, y, 0f);
            InputState.PressMouse(0);
            Frames(1);
            InputState.ReleaseMouse(0);
            Frames(1);
        }

        // Presses at one pixel, moves to another over 10 frames holding the left button, releases.
        private static void Drag(float[] p)
        {
            InputState.MousePosition = new Vector3(p[0], p[1], 0f);
            InputState.PressMouse(0);
            Frames(1);
            for (int i = 1; i <= 10; i++)
            {
                InputState.MousePosition = new Vector3(Mathf.Lerp(p[0], p[2], i / 10f), Mathf.Lerp(p[1], p[3], i / 10f), 0f);
                Frames(1);
            }
            InputState.ReleaseMouse(0);
            Frames(1);
        }

        private static void Click(string path, TextWriter output)
        {
            GameObject go = Find(path, g => g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null, output);
            if (go != null)
            {
                Selectable selectable = (Selectable)go.GetComponent<Button>() ?? go.GetComponent<Toggle>();
                if (selectable == null)
                    output.WriteLine(path + ": no button or toggle there");
                else if (!CanPress(selectable))
                    output.WriteLine(path + ": blocked");
                else
                {
                    EventSystem system = EventSystem.current;
                    Safely(() =>
                    {
                        if (system != null && selectable.navigation.mode != Navigation.Mode.None)
                            system.SetSelectedGameObject(go);
                        PointerEventData data = new PointerEventData(system);
                        if (selectable is Button)
                            ((Button)selectable).OnPointerClick(data);
                        else
                            ((Toggle)selectable).OnPointerClick(data);
                    });
                }
            }
            Frames(1);
        }

        private static void Select(string path, TextWriter output)
        {
            GameObject go = Find(path, g => g.GetComponent<Selectable>() != null, output);
            if (go != null)
            {
                if (EventSystem.current == null)
                    output.WriteLine("no EventSystem");
                else
                    Safely(() => EventSystem.current.SetSelectedGameObject(go));
            }
            Frames(1);
        }

        private static void Slide(string rest, TextWriter output)
        {
            int space = rest.LastIndexOf(' ');
            if (space < 0)
                throw new FormatException();
            float value = float.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture);
            string path = rest.Substring(0, space).Trim();
            GameObject go = Find(path, g => g.GetComponent<Slider>() != null, output);
            if (go != null)
            {
                Slider slider = go.GetComponent<Slider>();
                if (slider == null)
                    output.WriteLine(path + ": no slider there");
                else if (!CanPress(slider))
                    output.WriteLine(path + ": blocked");
                else
                    Safely(() => slider.value = value);
            }
            Frames(1);
        }

        // An exception in a listener is logged, as Unity's event system does, and the game goes on.
        private static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        private static bool CanPress(Selectable selectable)
        {
            return selectable.gameObject.activeInHierarchy && selectable.IsActive() && selectable.IsInteractable();
        }

        // The full name of an object: its parents' names and its own, joined by '/'.
        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                path = t.gameObject.name + "/" + path;
            return path;
        }

        // The active object whose path ends with PATH (whole names). Of several, the ones with the wanted part,
        // then the pressable ones, are preferred; if still several, nothing is found.
        public static GameObject Find(string path, Func<GameObject, bool> wanted, TextWriter output)
        {
            List<GameObject> found = new List<GameObject>();
            int hash = path.LastIndexOf('#'), nth = 0;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth))
                path = path.Substring(0, hash);
            string[] parts = path.Split('/');
            foreach (GameObject go in Engine.AllObjects)
            {
                if (go == null || !go.activeInHierarchy)
                    continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && string.Equals(t.gameObject.name, parts[i], StringComparison.OrdinalIgnoreCase))
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0)
                    found.Add(go);
            }
            // Copies share their name ("Category(Clone)"): a button may also be named by its label, as `screen` prints it.
            if (found.Count == 0)
                foreach (GameObject go in Engine.AllObjects)
                    if (go != null && go.activeInHierarchy && (go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null)
                        && string.Equals(LabelOf(go), path, StringComparison.OrdinalIgnoreCase))
                        found.Add(go);
            if (nth > 0)
                found = nth <= found.Count ? new List<GameObject> { found[nth - 1] } : new List<GameObject>();
            if (found.Count > 1 && wanted != null && found.Exists(g => wanted(g)))
                found = found.FindAll(g => wanted(g));
            if (found.Count > 1)
            {
                List<GameObject> pressable = found.FindAll(g => { Selectable s = g.GetComponent<Selectable>(); return s != null && CanPress(s); });
                if (pressable.Count > 0)
                    found = pressable;
            }
            if (found.Count == 1)
                return found[0];
            if (output != null)
            {
                if (found.Count == 0)
                    output.WriteLine(path + ": not found");
                else
                {
                    output.WriteLine(path + ": ambiguous, " + found.Count + " matches:");
                    foreach (GameObject go in found)
                        output.WriteLine("  " + PathOf(go));
                }
            }
            return null;
        }

        // The screen pixel (from the bottom left) of a world point, through Camera.main, for `mouse`.
        public static Vector2 WorldToScreenPixel(Vector3 world)
        {
            Camera camera = Camera.main;
            if (camera == null)
                return Vector2.zero;
            Vector3 p = camera.WorldToScreenPoint(world);
            return new Vector2(Mathf.Round(p.x), Mathf.Round(p.y));
        }

        private static string DescribeAll()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in Engine.AllObjects)
                if (go != null && go.transform.parent == null && go.activeInHierarchy)
                    sb.Append(DescribeUI(go));
            return sb.ToString();
        }

        // The active Texts, Buttons, Toggles and Sliders under root, one a line, indented under each other.
        public static string DescribeUI(GameObject root)
        {
            StringBuilder sb = new StringBuilder();
            if (root != null && root.activeInHierarchy)
                Describe(root.transform, 0, sb, new HashSet<Text>());
            return sb.ToString();
        }

        private static void Describe(Transform t, int indent, StringBuilder sb, HashSet<Text> labels)
        {
            GameObject go = t.gameObject;
            Animator animator = go.GetComponent<Animator>();
            if (!go.activeSelf || (animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName("closed")))
                return;
            string line = null;
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            Slider slider = go.GetComponent<Slider>();
            Text text = go.GetComponent<Text>();
            if (button != null || toggle != null)
            {
                Selectable s = (Selectable)button ?? toggle;
                Text labelText = LabelTextOf(go);
                string label = labelText == null ? "" : " " + Quote(labelText.text);
                if (labelText != null)
                    labels.Add(labelText);
                line = (button != null ? "[button] " : "[toggle] ") + go.name + label
                    + (toggle != null && button == null ? (toggle.isOn ? " on" : " off") : "")
                    + (CanPress(s) ? " [can press]" : " [blocked]");
            }
            else if (slider != null)
                line = "[slider] " + go.name + " " + slider.value.ToString("0.###", CultureInfo.InvariantCulture)
                    + " (" + slider.minValue.ToString(CultureInfo.InvariantCulture) + ".." + slider.maxValue.ToString(CultureInfo.InvariantCulture) + ")"
                    + (CanPress(slider) ? " [can press]" : " [blocked]");
            else if (text != null && text.enabled && !labels.Contains(text) && text.text.Trim().Length > 0)
                line = go.name + ": " + Quote(text.text);
            if (line != null)
            {
                sb.Append(' ', indent * 2).Append(line).Append('\n');
                indent++;
            }
            for (int i = 0; i < t.childCount; i++)
                Describe(t.GetChild(i), indent, sb, labels);
        }

        // A button's or toggle's label: its first active child Text that says something.
        private static Text LabelTextOf(GameObject go)
        {
            foreach (Text child in go.GetComponentsInChildren<Text>())
                if (child.isActiveAndEnabled && !string.IsNullOrEmpty(child.text.Trim()))
                    return child;
            return null;
        }

        private static string LabelOf(GameObject go)
        {
            Text label = LabelTextOf(go);
            return label == null ? null : label.text.Trim();
        }

        private static string Quote(string text)
        {
            return "\"" + text.Trim().Replace("\r", "").Replace("\n", " / ") + "\"";
        }
    }
}
