using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does Unity's part for the game: builds the scenes, runs the player loop, feeds input from
    /// commands and prints the screen. The start program and the tests both drive the game here.
    /// </summary>
    public class GameHost
    {
        private readonly TextWriter output;
        private readonly TextWriter log;

        public string DataPath { get; }
        public int Seed { get; }
        public bool Development { get; }

        public GameHost(string dataPath, int seed = 1, bool development = false, TextWriter output = null, TextWriter log = null)
        {
            DataPath = dataPath;
            Seed = seed;
            Development = development;
            this.output = output ?? Console.Out;
            this.log = log ?? Console.Error;
        }

        public bool HasQuit => Engine.HasQuit;

        /// <summary>Starts the game at the Start scene and runs its first frame.</summary>
        public void Start(bool recordAudio = false)
        {
            ResetGameStatics();
            Directory.CreateDirectory(DataPath);
            Engine.Reset(DataPath, Seed, Development);
            Engine.Log = line => log.WriteLine(line);
            Engine.OpenUrl = url => output.WriteLine("OpenURL: " + url);
            Engine.SceneLoaded += name => output.WriteLine("== scene " + name);
            Engine.RecordAudio = recordAudio;
            Engine.InputSettings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "InputSettings.xml"));
            Scenes.Register();
            Engine.LoadScene("Start");
            Frames(1);
        }

        private static List<(System.Reflection.FieldInfo field, object value)> initialStatics;

        /// <summary>The game's static state as a new process has it: every static field back at its first value.</summary>
        private static void ResetGameStatics()
        {
            initialStatics ??= typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
            foreach (var (field, value) in initialStatics) field.SetValue(null, value);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Engine.HasQuit; i++) Engine.Step();
        }

        public void Wait(float seconds) => Frames((int)Math.Ceiling(seconds * 60f - 1e-4f));

        /// <summary>Runs one command of the input script; returns false once the game has quit.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return !Engine.HasQuit;
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0].ToLowerInvariant())
            {
                case "wait": Wait(float.Parse(argument, CultureInfo.InvariantCulture)); break;
                case "frames": Frames(int.Parse(argument)); break;
                case "click": Click(argument); break;
                case "type": Type(argument); break;
                case "choose":
                    int split = argument.LastIndexOf(' ');
                    Choose(argument.Substring(0, split), float.Parse(argument.Substring(split + 1), CultureInfo.InvariantCulture));
                    break;
                case "key": Key(argument.Split('+').Select(Parse).ToArray()); break;
                case "hold":
                    string[] parts = argument.Split(' ');
                    Hold(Parse(parts[0]), float.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "mouse": Mouse(argument, false); break;
                case "mouseclick": Mouse(argument, true); break;
                case "screen": output.Write(Screen()); break;
                case "focus": Engine.SetFocus(argument != "off"); Frames(1); break;
                case "quit": Application.Quit(); Frames(1); break;
                default: output.WriteLine("unknown command: " + line); break;
            }
            return !Engine.HasQuit;
        }

        private static KeyCode Parse(string key) => (KeyCode)Enum.Parse(typeof(KeyCode), key, true);

        // ------------------------------------------------------------------ input

        /// <summary>Presses the keys together for one frame.</summary>
        public void Key(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys) Engine.Press(key);
            Frames(1);
            foreach (KeyCode key in keys) Engine.Release(key);
        }

        public void Hold(KeyCode key, float seconds)
        {
            Engine.Press(key);
            Wait(seconds);
            Engine.Release(key);
        }

        private void Mouse(string argument, bool click)
        {
            string[] xy = argument.Split(' ');
            Engine.MoveMouse(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
            if (click) Key(KeyCode.Mouse0);
            else Frames(1);
        }

        /// <summary>Clicks the active button whose label or object name is the text, the newest first.</summary>
        public void Click(string text)
        {
            Engine.RunStarts();
            Button button = Active<Button>().LastOrDefault(b => Matches(b, text));
            if (button == null)
            {
                Selectable other = Active<Selectable>().LastOrDefault(s => Matches(s, text));
                if (other is Toggle toggle) Engine.Toggle(toggle);
                else output.WriteLine("no button: " + text);
            }
            else if (!button.interactable)
            {
                output.WriteLine("not interactable: " + text);
            }
            else
            {
                Engine.Click(button);
            }
            Frames(1);
        }

        /// <summary>Types into the selected input field, else the first active one, and ends the edit.</summary>
        public void Type(string text)
        {
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            TMP_InputField field = selected != null && selected.GetComponent<TMP_InputField>() != null
                ? selected.GetComponent<TMP_InputField>() : Active<TMP_InputField>().FirstOrDefault();
            if (field == null) output.WriteLine("no input field");
            else Engine.Type(field, text);
            Frames(1);
        }

        /// <summary>Sets the dropdown, toggle or slider named name.</summary>
        public void Choose(string name, float value)
        {
            Engine.RunStarts();
            Selectable control = Active<Selectable>().LastOrDefault(s => (s is TMP_Dropdown || s is Toggle || s is Slider) && Matches(s, name));
            switch (control)
            {
                case TMP_Dropdown dropdown: dropdown.value = (int)value; break;
                case Toggle toggle: toggle.isOn = value != 0; break;
                case Slider slider: slider.value = value; break;
                default: output.WriteLine("no control: " + name); break;
            }
            Frames(1);
        }

        private static bool Matches(Component c, string text) =>
            string.Equals(Label(c), text, StringComparison.OrdinalIgnoreCase) || string.Equals(Name(c.gameObject), text, StringComparison.OrdinalIgnoreCase);

        // ------------------------------------------------------------------ the screen

        /// <summary>Active components of a type in every loaded object, in hierarchy order.</summary>
        public IEnumerable<T> Active<T>() where T : Component =>
            Engine.Roots.SelectMany(r => r.GetComponentsInChildren<T>()).Where(c => c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled));

        private static string Name(GameObject go) => go.name.Replace("(Clone)", "");

        private static string Plain(string text) => Regex.Replace(text ?? "", "<[^>]+>", "").Replace("\n", " | ").Trim();

        public static string Label(Component c)
        {
            TMP_Text text = c.GetComponentsInChildren<TMP_Text>().FirstOrDefault(t => t.enabled && !(c is TMP_Dropdown dropdown && t == dropdown.captionText));
            string label = text != null ? Plain(text.text) : "";
            return label.Length > 0 ? label : Name(c.gameObject);
        }

        /// <summary>The active UI: texts, buttons (with their state), toggles, inputs, dropdowns and sliders.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("-- screen (" + Engine.ActiveScene + ") --");
            foreach (GameObject root in Engine.Roots) Print(root, sb);
            return sb.ToString();
        }

        private static void Print(GameObject go, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            Selectable control = go.GetComponents<Selectable>().FirstOrDefault(s => s.enabled);
            string off = control != null && !control.interactable ? " (disabled)" : "";
            switch (control)
            {
                case Button button:
                    sb.AppendLine("[" + Label(button) + "]" + off);
                    return;
                case Toggle toggle:
                    sb.AppendLine((toggle.isOn ? "[x] " : "[ ] ") + Label(toggle) + off);
                    return;
                case Slider slider:
                    sb.AppendLine(Name(go) + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + " (" + slider.minValue + ".." + slider.maxValue + ")" + off);
                    return;
                case TMP_Dropdown dropdown:
                    sb.AppendLine(Name(go) + ": <" + Plain(dropdown.captionText != null ? dropdown.captionText.text : "") + "> {" + string.Join("|", dropdown.options.Select(o => Plain(o.text))) + "}" + off);
                    return;
                case TMP_InputField field:
                    sb.AppendLine(Name(go) + ": \"" + field.text + "\"" + off);
                    return;
            }
            foreach (TMP_Text text in go.GetComponents<TMP_Text>())
            {
                if (text.enabled && text.color.a > 0 && Plain(text.text).Length > 0) sb.AppendLine(Plain(text.text));
            }
            foreach (GameObject child in Engine.Children(go)) Print(child, sb);
        }
    }
}
