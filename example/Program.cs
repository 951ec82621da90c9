// The start: does Unity's part and no more. The loaded level is InitScene, whose Manager object is the
// view Prefabs/Core/Manager; frames run for a while (the count given on the command line, 300 by
// default) and the log is printed as it goes.
using System;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        Engine.LevelLoaded += level => Console.WriteLine("Level loaded: " + level);
        Engine.StartScene("InitScene");
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Core/Manager", typeof(GameObject)));
        Engine.Frames(frames);
        Console.WriteLine("Ran " + frames + " frames; level " + Application.loadedLevelName + ", " + Time.time.ToString("F1") + " s of game time.");
    }
}
