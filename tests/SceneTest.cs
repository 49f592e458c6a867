using System;
using System.IO;
using UnityEngine;
using Xunit;

// The scene is shared static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds its own small scene, with the example's helpers, in a cleared one.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        SceneDriver.Clear();
        PlayerPrefs.SetString("MUSIC_VOL", "False");
    }

    // What the scene prints (its sounds) while the action runs.
    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}
