/*
 * Runs the menu scene from the console. BuildMenuScene creates the objects and wires
 * MenuController's fields by reflection, and Main steps sixty frames before the first print. Each
 * input line then becomes a toggle click, an Escape press, a scene rebuild or a call of a public
 * method that MenuController declares. A second of frames follows each command, and then the state
 * is printed. The loop ends at end of input or once Application.quitting has fired.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for the menu scene on the stand-in in stubs/. It builds the
/// scene's objects, wires their fields, runs frames, turns typed commands into clicks and keys, and
/// prints what the screen would show.
/// </summary>
public static class Program
{
    /// <summary>
    /// Instance fields of any visibility, so Get and Set reach private [SerializeField] fields as
    /// well as public ones.
    /// </summary>
    const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// Each name must be a GameObject field of MenuController, or Set and Get fail on a null
    /// FieldInfo; Show prints them in this order.
    /// </summary>
    static readonly string[] Widgets = { "GamePlayButton", "GameTitleText", "InfoBtn", "RateUsBtn", "ExitPanel", "InformationPanel", "rateUsDialog" };

    static void Main()
    {
        bool quit = false;
        // The flag is checked only at the top of the loop, so after a command that quits, its
        // frames and the print still run.
        Application.quitting += () => quit = true;
        MenuController menu = BuildMenuScene();
        Frames(60);
        Show(menu);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // At most two parts: the command and everything after the first space as one argument,
            // so "GameLinkOpen a b" passes "a b".
            string[] words = line.Trim().Split(' ', 2);
            // DeclaredOnly keeps inherited members such as StartCoroutine out of reach of typed
            // commands.
            MethodInfo method = typeof(MenuController).GetMethod(words[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (words[0] == "setting")
            {
                // A click on the toggle: its value-changed event calls OpenSettingOnOff.
                if (menu.setting.interactable && menu.setting.enabled)
                {
                    // Clicks are dropped while the toggle is not interactable or is disabled.
                    menu.setting.isOn = !menu.setting.isOn;
                    menu.OpenSettingOnOff(0.1f);
                }
            }
            else if (words[0] == "Escape")
            {
                // The key is held only through the Engine.Frame below and cleared right after, so
                // GetKeyDown reports it in exactly one frame.
                Input.held.Add(KeyCode.Escape);
            }
            else if (words[0] == "menu")
            {
                menu = BuildMenuScene();
            }
            else if (method != null && method.GetParameters().Length == words.Length - 1)
            {
                // Runs only when the word count fits the parameter count, so a method with two or
                // more parameters never matches; the text is converted with the invariant culture,
                // so 0.1 gives 0.1f for a float parameter on any locale.
                object[] arguments = words.Length == 1 ? null : new[] { Convert.ChangeType(words[1], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                object answer = method.Invoke(menu, arguments);
                if (answer != null)
                {
                    Console.WriteLine("Answer: " + answer);
                }
            }
            else
            {
                Console.WriteLine("Unknown command: " + line);
            }
            // One frame with the key held, then 59 without it: 60 frames, one second of clock
            // between commands.
            Engine.Frame();
            Input.held.Clear();
            Frames(59);
            Show(menu);
        }
    }

    /// <summary>
    /// Loads "MenuScene" and builds its objects, as the engine's scene loader would.
    /// </summary>
    public static MenuController BuildMenuScene()
    {
        // Destroys every object not kept by DontDestroyOnLoad, so the previous menu and its
        // widgets go before the new ones are made.
        SceneManager.LoadScene("MenuScene");
        // After the first build, the new GameController's Awake destroys its own object, so
        // GameController.instance stays the kept first one.
        new GameObject("GameController").AddComponent<GameController>();
        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        // One source per public AudioSource field, named after that field so Show can list the
        // muted ones by name.
        foreach (FieldInfo field in typeof(SoundManager).GetFields())
        {
            if (field.FieldType == typeof(AudioSource))
            {
                AudioSource source = sound.gameObject.AddComponent<AudioSource>();
                source.name = field.Name;
                field.SetValue(sound, source);
            }
        }

        // Awake runs inside AddComponent before any field below is set; Start waits for the first
        // Engine.Frame, by when the wiring is done.
        MenuController menu = new GameObject("MenuController").AddComponent<MenuController>();
        foreach (string widget in Widgets)
        {
            // The first four are shown at start; the exit and info panels and the dialog are hidden.
            GameObject item = new GameObject(widget);
            item.SetActive(Array.IndexOf(Widgets, widget) < 4);
            Set(menu, widget, item);
        }
        menu.setting = new GameObject("setting").AddComponent<Toggle>();
        foreach (string button in new[] { "Music", "Sound" })
        {
            GameObject item = new GameObject(button + "Button");
            // The Image goes on first so that GetComponent<Image> through the button finds it when
            // Show reads the sprite.
            item.AddComponent<Image>();
            Set(menu, button + "Button", item.AddComponent<Button>());
            // Element 0 is named off and element 1 on, so the printed sprite name shows which
            // element the menu put on the button.
            Set(menu, button + "ButtonSprite", new[] { new Sprite { name = "off" }, new Sprite { name = "on" } });
        }
        foreach (string animator in new[] { "musicAnim", "soundAnim", "infoAnim" })
        {
            Set(menu, animator, new GameObject(animator).AddComponent<Animator>());
        }
        return menu;
    }

    /// <summary>
    /// Reads a field of the scene's objects, the private [SerializeField] ones too.
    /// </summary>
    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, AnyField).GetValue(target);
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, AnyField).SetValue(target, value);
    }

    public static void Frames(int count)
    {
        for (int frame = 0; frame < count; frame++)
        {
            Engine.Frame();
        }
    }

    static void Show(MenuController menu)
    {
        Console.WriteLine("== " + Application.loadedLevelName);
        // After a scene load the old controller is destroyed and compares equal to null, so only
        // the scene name, settings and sounds are printed.
        if (menu != null)
        {
            string shown = "";
            foreach (string widget in Widgets)
            {
                shown += Get<GameObject>(menu, widget).activeSelf ? widget + " " : "";
            }
            Console.WriteLine("shown: " + shown + (menu.setting.gameObject.activeSelf ? "setting" : ""));
            Console.WriteLine("setting: isOn " + menu.setting.isOn + ", interactable " + menu.setting.interactable + ", enabled " + menu.setting.enabled);
            Console.WriteLine("sprites: music " + Get<Button>(menu, "MusicButton").GetComponent<Image>().sprite.name + ", sound " + Get<Button>(menu, "SoundButton").GetComponent<Image>().sprite.name);
            Console.WriteLine("animators: music " + Get<Animator>(menu, "musicAnim").state + ", sound " + Get<Animator>(menu, "soundAnim").state + ", info " + Get<Animator>(menu, "infoAnim").state);
        }
        Console.WriteLine("settings: music " + GameController.instance.getMusic() + ", sound " + GameController.instance.getSound() + "; Score " + UIManager.Score + ", MainScore " + UIManager.MainScore);
        string muted = "";
        foreach (FieldInfo field in typeof(SoundManager).GetFields())
        {
            AudioSource source = field.GetValue(SoundManager.instance) as AudioSource;
            muted += source != null && source.mute ? source.name + " " : "";
        }
        Console.WriteLine("muted: " + muted);
    }
}
