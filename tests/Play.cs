using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example as a player would and types its commands.
static class Play
{
    /// <summary>
    /// Folder of the current start; Start(again: true) starts once more in it, so saved games and
    /// settings carry over.
    /// </summary>
    public static string Data;

    // A new start of the example, in a new data folder or again in the last one; returns on the main menu.
    public static void Start(bool again = false)
    {
        // A fresh folder per start keeps each test apart from what earlier tests saved.
        if (!again)
            Data = Path.Combine(Path.GetTempPath(), "yuu-tests", Guid.NewGuid().ToString("N"));
        Program.Start(Data);
        // The loading screen still shows one second in and the main menu stands 3.1 seconds later,
        // so 4.1 seconds reaches the menu.
        Host.Run(4.1f);
    }

    public static string Do(params string[] commands) => string.Concat(commands.Select(Host.Command));

    public static string Printed(params string[] commands)
    {
        // The console is restored in finally, so a failing command does not leave later output
        // going to this writer.
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Do(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    public static void Connect() => Do("click Game OpenAuthPanel", "wait 0.1", "click NewAppOverlay SetActive false");

    public static T Find<T>(string name) => Host.Find(name).GetComponent<T>();

    public static string Text(string name) => Find<UnityEngine.UI.Text>(name).text;

    // A run, killed at once where asked: the runner stays on the first, safe sections.
    public static void Run(float seconds = 0, bool kill = false)
    {
        // Invariant culture writes 0.5 as "0.5" even where the current culture would write "0,5".
        Do("click Game StartGame", "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        if (kill)
            Do("click BaseCharacter Kill", "wait 0.1");
    }

    public static GameObject Enemy(float x, float height)
    {
        var enemy = new GameObject("Gegner", typeof(BoxCollider2D)) { tag = "Enemy" };
        enemy.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, height);
        // Puts the bottom edge on -3.32 whatever the height; for height 1.2 the centre lands at
        // -2.72.
        enemy.transform.position = new Vector3(x, -3.32f + height / 2);
        return enemy;
    }
}
