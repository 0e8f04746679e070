using System;
using System.IO;
using UnityEngine;

/// <summary>
/// dotnet run --project example -- &lt;kingdoms|complex|quick-kingdoms|quick-complex&gt; [seed]
/// Plays one single-player match from the PreGame scene to its end and back. What the screen shows goes to standard
/// output; the game's own log (Debug.Log and friends) goes to standard error.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int seed = 0;
        if (args.Length < 1 || args.Length > 2 || Array.IndexOf(Player.Types, args[0]) < 0 || (args.Length == 2 && !int.TryParse(args[1], out seed)))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- <kingdoms|complex|quick-kingdoms|quick-complex> [seed]");
            return 2;
        }

        TextWriter screen = Console.Out;
        Console.SetOut(Console.Error);

        // the device's stored settings live in a file of their own for this run
        string prefs = Path.Combine(Path.GetTempPath(), "example-playerprefs-" + Environment.ProcessId + ".txt");
        EngineHost.PlayerPrefsPath = prefs;
        try
        {
            var player = new Player(args[0], args.Length == 2 ? seed : (int?)null, screen);
            return player.Play() ? 0 : 1;
        }
        finally
        {
            File.Delete(prefs);
        }
    }
}
