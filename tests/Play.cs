using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program on a new data folder and drives it with typed lines, as a player does.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly string dir = Directory.CreateTempSubdirectory("play").FullName;
    protected readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly CultureInfo culture = CultureInfo.CurrentCulture;
    readonly CultureInfo uiCulture = CultureInfo.CurrentUICulture;

    // The data folder starts without its Save folder, as on a first start.
    protected Play()
    {
        Console.SetOut(output);
        Program.Start(dir);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        CultureInfo.CurrentCulture = culture;
        CultureInfo.CurrentUICulture = uiCulture;
        Directory.Delete(dir, true);
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
            Program.Run(line);
    }

    // The first line of `show NAME`: what a player sees of that object.
    protected static string Line(string name)
    {
        return Program.Show(name).Split(Environment.NewLine)[0];
    }

    // The lines under NAME, without their indent.
    protected static string[] Lines(string name)
    {
        return Program.Show(name).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(l => l.Trim()).ToArray();
    }

    protected static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    protected string Saved(string file)
    {
        return File.ReadAllText(Path.Combine(dir, "Save", file));
    }

    protected static void SaveCharacter(string name)
    {
        Run("click Button_Option_Setting", "type InputField_Save " + name, "click Button_SaveCharacter");
    }

    protected static void MoveScene(string button)
    {
        Run("click " + button, "click Button_O", "wait 1");
    }
}
