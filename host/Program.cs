/*
 * Drives the game from standard input. Start points the data folders at a directory, registers
 * both scene builders and runs a first frame. Main then hands each line to Run until input ends or
 * the game quits. Run takes the first word as a command, acts on an object found by name, then
 * advances the engine one frame so the effects settle before the next line. Show prints the active
 * hierarchy, one object a line, with what a player sees of it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;
using uCPf;

/// <summary>
/// The engine host's part: starts the game on a data folder, turns typed lines into clicks and runs
/// a frame after each line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "Data");
        string line;
        // The loop ends when input runs out or when Engine.quit is set, as Application.Quit does;
        // the flag is checked before each read.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // A missing object or an unknown key name arrives as an ArgumentException and
                // prints only its message. Any other failure prints in full, and the loop goes on
                // reading.
                Console.WriteLine("error: " + (e is ArgumentException ? e.Message : e.ToString()));
            }
        }
    }

    // DIR is the data path and the persistent data path, which the engine makes.
    public static void Start(string dir)
    {
        // Both paths name the same absolute folder, so the game's files and the PlayerPrefs file
        // land together.
        Application.dataPath = Application.persistentDataPath = Path.GetFullPath(dir);
        Directory.CreateDirectory(dir);
        Engine.Register("CharacterMaker", () => Load("CharacterMaker", Scenes.CharacterMaker));
        Engine.Register("PhotoStudio", () => Load("PhotoStudio", Scenes.PhotoStudio));
        Engine.Begin("CharacterMaker");
        // This frame lets the first scene's Start methods run before the first line is read.
        Engine.Frame();
    }

    static void Load(string scene, Action build)
    {
        Console.WriteLine("scene " + scene);
        build();
    }

    public static void Run(string line)
    {
        // A line splits into at most two parts: the command and everything after the first space.
        // So "type InputField_Save my hero" gives field InputField_Save and text "my hero".
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "click":
                Click(rest);
                break;
            case "type":
                string[] field = rest.Split(' ', 2);
                Found(field[0]).GetComponent<InputField>().text = field.Length > 1 ? field[1] : string.Empty;
                break;
            case "pick":
                // For "pick 255 128 0" the colour is 1, about 0.502 and 0. Fewer than three
                // numbers throw, and extra ones are ignored.
                int[] rgb = rest.Split(' ').Select(int.Parse).ToArray();
                ColorPicker picker = Found("PresetColorPicker").GetComponent<ColorPicker>();
                picker.color = new Color(rgb[0] / 255f, rgb[1] / 255f, rgb[2] / 255f);
                picker.UpdateUI();
                break;
            case "key":
                Engine.Hold(Enum.Parse<KeyCode>(rest));
                break;
            case "wait":
                // The seconds always use a dot as the decimal point. "wait 1" runs 50 frames of 20
                // milliseconds and returns without the extra frame below.
                float until = Engine.time + float.Parse(rest, CultureInfo.InvariantCulture);
                while (!Engine.quit && Engine.time < until)
                    Engine.Frame();
                return;
            case "show":
                Console.Write(Show(rest));
                break;
            default:
                Console.WriteLine("unknown line: " + line);
                // Returning here skips the frame, so an unknown line runs none; every other
                // command except wait, show included, ends with the frame below.
                return;
        }
        Engine.Frame();
    }

    static GameObject Found(string name)
    {
        // Only active objects are found, so a control in a hidden panel gives this error too.
        return GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);
    }

    // An enabled Button becomes the selected object and its onClick runs; a Toggle flips.
    static void Click(string name)
    {
        GameObject target = Found(name);
        Button button = target.GetComponent<Button>();
        Toggle toggle = target.GetComponent<Toggle>();
        // The target is selected before its handler runs; a disabled Button is still selected but
        // runs nothing.
        EventSystem.current.SetSelectedGameObject(target);
        if (button != null && button.enabled) button.onClick.Invoke();
        if (toggle != null) toggle.isOn = !toggle.isOn;
    }

    /// <summary>
    /// The active objects under NAME, or the whole scene, one a line and indented by depth, each with
    /// what a player sees of it.
    /// </summary>
    public static string Show(string name)
    {
        StringBuilder text = new StringBuilder();
        if (name == string.Empty)
        {
            foreach (Transform root in Engine.Roots.ToArray())
                Show(root, 0, text);
        }
        else Show(Found(name).transform, 0, text);
        return text.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder text)
    {
        if (!t.gameObject.activeSelf) return;
        text.Append(' ', depth * 2).Append(t.name);
        Image image = t.GetComponent<Image>();
        SpriteRenderer renderer = t.GetComponent<SpriteRenderer>();
        Sprite sprite = image != null ? image.sprite : renderer?.sprite;
        Color? color = image != null ? image.color : renderer?.color;
        if (sprite != null) text.Append(' ').Append(sprite.name);
        if (color.HasValue && color.Value != Color.white) text.Append(" color ").Append(Rgb(color.Value));
        // Angles are kept in 0 to 360, so a y set to -180 also reads as flipped.
        if (t.eulerAngles.y == 180) text.Append(" flipped");
        if (t.GetComponent<Text>() != null) text.Append(" \"").Append(t.GetComponent<Text>().text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
        if (t.GetComponent<InputField>() != null) text.Append(" field \"").Append(t.GetComponent<InputField>().text).Append('"');
        if (t.GetComponent<Toggle>() != null) text.Append(t.GetComponent<Toggle>().isOn ? " on" : " off");
        if (t.GetComponent<Scrollbar>() != null) text.Append(" value ").Append(Number(t.GetComponent<Scrollbar>().value));
        if (t.GetComponent<Button>() != null && !t.GetComponent<Button>().enabled) text.Append(" disabled");
        if (t.GetComponent<AudioSource>() != null && t.GetComponent<AudioSource>().isPlaying) text.Append(" playing");
        if (t.GetComponent<SortingGroup>() != null)
        {
            text.Append(" order ").Append(t.GetComponent<SortingGroup>().sortingOrder)
                .Append(" at ").Append(Number(t.position.x)).Append(',').Append(Number(t.position.y))
                .Append(" size ").Append(Number(t.localScale.x)).Append(" rotation ").Append(Number(t.eulerAngles.z));
        }
        text.AppendLine();
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), depth + 1, text);
    }

    // 0 to 255 a channel; alpha only when not opaque.
    static string Rgb(Color c)
    {
        // For (1, 0.5, 0) the channels are 255, 127.5 and 0, and Math.Round takes halves to even,
        // giving "255,128,0".
        string rgb = Math.Round(c.r * 255) + "," + Math.Round(c.g * 255) + "," + Math.Round(c.b * 255);
        return c.a < 1 ? rgb + "," + Math.Round(c.a * 255) : rgb;
    }

    static string Number(float value)
    {
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
