// Test helper: a fresh player started at a scene, fed the start's commands; returns what it printed.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Run
{
    /// <summary>
    /// One Commands object lives for the whole Run, so every Exec goes through the same instance.
    /// </summary>
    readonly Commands commands = new Commands(fast: true);
    /// <summary>
    /// Each run has a unique prefs file, so saved xp and credits do not carry between tests.
    /// </summary>
    public readonly string Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

    public Run(string scene, bool editor = false)
    {
        // The variable is set before the scene starts.
        Environment.SetEnvironmentVariable("PLAYERPREFS", Prefs);
        Do(() => Scenes.Start(scene, editor));
    }

    public string Exec(params string[] lines) => Do(() => { foreach (var l in lines) commands.Execute(l); });

    static string Do(Action action)
    {
        var output = new StringWriter();
        TextWriter was = Console.Out;
        Console.SetOut(output);
        // The console is restored in finally even when the action throws, so later output is not
        // lost.
        try { action(); }
        finally { Console.SetOut(was); }
        return output.ToString();
    }

    public static GameObject Find(string name) => Engine.FindAny(name);
}
