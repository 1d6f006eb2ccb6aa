// Stand-in for the BepInEx plugin loader: the plugin base class with its log source and the attributes that a
// plugin declares. Loading the plugin is the host's part (example/ plays it).
using System;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
        protected Logging.ManualLogSource Logger { get; } = new Logging.ManualLogSource();
    }

    public sealed class BepInPlugin : Attribute { public BepInPlugin(string guid, string name, string version) { } }

    public sealed class BepInDependency : Attribute { public BepInDependency(string guid, string version) { } }

    public sealed class BepInProcess : Attribute { public BepInProcess(string processName) { } }
}

namespace BepInEx.Logging
{
    public class ManualLogSource { }
}
