using System.IO;
using FistVR;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene (the stand-ins' world is static) and reads the console.</summary>
public abstract class Scene
{
    protected readonly StringWriter Console = new StringWriter();

    protected Scene()
    {
        foreach (var o in Resources.FindObjectsOfTypeAll<UnityEngine.Object>()) UnityEngine.Object.Destroy(o);
        GM.CurrentSceneSettings = null;
        AudioListener.pause = false;
        System.Console.SetOut(Console);
    }

    protected int Logged(string text) => Console.ToString().Split(text).Length - 1;

    protected static void Seconds(int count)
    {
        for (int i = 0; i < count; i++) Engine.RunFrame(1f);
    }
}
