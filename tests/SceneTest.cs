using System;
using System.IO;
using UnityEngine;
using Xunit;

// The player loop, the singletons and the console are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, with no singletons.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        PlayerLoop.Clear();
        SingletonBase<TCP_Server>.Instance = null;
        SingletonBase<TCP_Client>.Instance = null;
    }

    protected static void Frames(int count, float deltaTime = 0.5f)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.Frame(deltaTime);
        }
    }

    /// <summary>
    /// What Debug.Log printed while the action ran.
    /// </summary>
    protected static string Logged(Action action)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
