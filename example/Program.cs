using System;
using System.IO;
using UnityEngine;

// The start, in Unity's player's place: the backend stand-in, the data folder, the scenes, then typed commands until the input ends, and PlayerPrefs written as the player does when it quits.
public static class Program
{
    static Backend backend;

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "yuu-runner"));
        string line;
        while ((line = Console.ReadLine()) != null)
            Host.Command(line);
        PlayerPrefs.Save();
    }

    public static void Start(string dataPath)
    {
        if (backend == null)
        {
            backend = new Backend(dataPath);
            Environment.SetEnvironmentVariable("YUU_API_URL", backend.Url);
        }
        Host.Start(dataPath);
        Host.Register("Loading", Scenes.Loading);
        Host.Register("MainScene", Scenes.MainScene);
        Host.Load("Loading");
    }
}
