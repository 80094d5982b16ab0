// Stand-in for the Complete Control input asset (hInput, hManager, hUtility, KeyTarget, UIRebindKey,
// NewInput, HardShellStudios.CompleteControl.ControllerKey): named actions answer to keyboard
// bindings read from the engine's input state; the project's default bindings come from the host, and
// the bindings are saved to KeyBindings.xml in the data folder and can be rebound and inverted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using HardShellStudios.CompleteControl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HardShellStudios.CompleteControl
{
    public enum ControllerKey
    {
        None = 0, A = 1, B = 2, X = 3, Y = 4, LeftBumper = 5, RightBumper = 6, Back = 7, Start = 8,
        LeftStickClick = 9, RightStickClick = 10, LeftTrigger = 11, RightTrigger = 12,
        DPadUp = 13, DPadDown = 14, DPadLeft = 15, DPadRight = 16,
    }
}

/// <summary>Which of a binding's four keys is meant; the "Primary" names are the main keys.</summary>
public enum KeyTarget
{
    Positive = 0,
    Negative = 1,
    PositiveAlt = 2,
    NegativeAlt = 3,
    PositivePrimary = 0,
    NegativePrimary = 1,
}

public static class hInput
{
    internal sealed class Binding
    {
        public string UniqueName, Action;
        public bool IsMouseAxis, IsController;
        public KeyCode[] Keys;
        public ControllerKey ControllerKey;
        public bool Inverted;
    }

    private static List<Binding> bindings;

    public static bool BlockInput { get; set; }

    /// <summary>The project's input settings (the actions and their default bindings), handed in by the host.</summary>
    internal static string settings;

    internal static List<Binding> Defaults() => hManager.Read(XDocument.Parse(settings));

    internal static List<Binding> Bindings
    {
        get
        {
            if (bindings == null) hManager.Load();
            return bindings;
        }
        set => bindings = value;
    }

    internal static void Reset()
    {
        bindings = null;
        BlockInput = false;
    }

    private static IEnumerable<Binding> Of(string action) => Bindings.Where(b => b.Action == action && !b.IsController);

    private static Binding Named(string uniqueName) => Bindings.First(b => b.UniqueName == uniqueName);

    public static float GetAxisRaw(string name)
    {
        if (BlockInput) return 0f;
        float value = 0f;
        foreach (Binding b in Of(name))
        {
            float v = b.IsMouseAxis
                ? (name == "Look X" ? Input.mouseDeltaValue.x : Input.mouseDeltaValue.y) * 0.1f
                : (Input.GetKey(b.Keys[0]) || Input.GetKey(b.Keys[2]) ? 1f : 0f) - (Input.GetKey(b.Keys[1]) || Input.GetKey(b.Keys[3]) ? 1f : 0f);
            value += b.Inverted ? -v : v;
        }
        return Mathf.Clamp(value, -1f, 1f);
    }

    public static float GetAxis(string name) => GetAxisRaw(name);

    public static bool GetButton(string name) => !BlockInput && Of(name).Any(b => b.Keys.Any(k => k != KeyCode.None && Input.GetKey(k)));

    public static bool GetButtonDown(string name) => !BlockInput && Of(name).Any(b => b.Keys.Any(k => k != KeyCode.None && Input.GetKeyDown(k)));

    public static bool IsControllerConnected() => false;

    public static KeyCode DetailsFromKey(string name, KeyTarget target) => Named(name).Keys[(int)target];

    public static ControllerKey DetailsFromControllerKey(string name) => Named(name).ControllerKey;

    public static bool GetAxisInvert(string name) => Named(name).Inverted;

    public static void SetAxisInvert(string name, bool inverted)
    {
        Named(name).Inverted = inverted;
        hManager.Save();
    }

    public static void ResetToDefault()
    {
        bindings = Defaults();
        hManager.Save();
    }

    internal static void Rebind(string name, KeyTarget target, KeyCode key)
    {
        Named(name).Keys[(int)target] = key;
        hManager.Save();
    }
}

public static class hUtility
{
    public static string GetSavePath() => Path.Combine(Application.persistentDataPath, "KeyBindings.xml");
}

/// <summary>The scene component that loads the bindings, or writes the defaults at the first start.</summary>
public class hManager : MonoBehaviour
{
    private static hManager active;

    public static hManager Active() => active;

    private void Awake()
    {
        active = this;
        LoadPersonal();
    }

    public void LoadPersonal() => Load();

    internal static void Load()
    {
        string path = hUtility.GetSavePath();
        bool saved = File.Exists(path);
        hInput.Bindings = saved ? Read(XDocument.Load(path)) : hInput.Defaults();
        if (!saved) Save();
    }

    internal static List<hInput.Binding> Read(XDocument document) => document.Root.Elements("Binding").Select(e => new hInput.Binding
    {
        UniqueName = (string)e.Attribute("name"),
        Action = (string)e.Attribute("action"),
        IsMouseAxis = (string)e.Attribute("type") == "mouse",
        IsController = (string)e.Attribute("type") == "controller",
        Keys = ((string)e.Attribute("keys") ?? "None,None,None,None").Split(',').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray(),
        ControllerKey = (ControllerKey)Enum.Parse(typeof(ControllerKey), (string)e.Attribute("controller") ?? "None"),
        Inverted = (bool?)e.Attribute("inverted") == true,
    }).ToList();

    internal static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        new XDocument(new XElement("KeyBindings", hInput.Bindings.Select(b => new XElement("Binding",
            new XAttribute("name", b.UniqueName), new XAttribute("type", b.IsMouseAxis ? "mouse" : b.IsController ? "controller" : "keyboard"),
            new XAttribute("action", b.Action),
            new XAttribute("keys", string.Join(",", b.Keys)), new XAttribute("controller", b.ControllerKey),
            new XAttribute("inverted", b.Inverted))))).Save(hUtility.GetSavePath());
    }
}

public static class NewInput
{
    public static string GetDisplayName(KeyCode key) => key.ToString();
}

/// <summary>A rebinding button that shows its binding: clicked, it takes the next key pressed for it.</summary>
public class UIRebindKey : MonoBehaviour
{
    public string UniqueName { get; set; }
    public KeyTarget KeyTarget { get; set; }
    public bool IsControllerKey { get; set; }

    private int listeningSince = -1;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => listeningSince = Time.frameCount);
        Show();
    }

    private void Show()
    {
        TMP_Text label = GetComponentInChildren<TMP_Text>();
        if (label == null || UniqueName == null) return;
        label.text = IsControllerKey ? hInput.DetailsFromControllerKey(UniqueName).ToString() : NewInput.GetDisplayName(hInput.DetailsFromKey(UniqueName, KeyTarget));
    }

    private void Update()
    {
        if (listeningSince < 0 || IsControllerKey) Show();
        if (listeningSince < 0 || Time.frameCount <= listeningSince || IsControllerKey) return;
        foreach (KeyCode key in Input.pressed)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) continue;
            listeningSince = -1;
            hInput.Rebind(UniqueName, KeyTarget, key);
            Show();
            return;
        }
    }
}
