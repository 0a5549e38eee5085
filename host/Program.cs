// The start: does the Unity player's part. It registers the game's scenes and prefabs, loads the
// first scene (or the one named), then reads commands, one a line, from standard input.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        bool fast = args.Contains("--fast");
        string first = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Scenes.First;
        Scenes.Start(first, args.Contains("--editor"));
        var commands = new Commands(fast);
        string line;
        while ((line = Console.ReadLine()) != null) commands.Execute(line);
        return 0;
    }
}
