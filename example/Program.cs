// The start: plays the hosts' part (BepInEx, the map's scene and the engine's frames) around the mod's own code.
using System;
using Atlas;
using brirelio.Skywurst;
using FistVR;
using Skywurst;
using UnityEngine;
using UnityEngine.Audio;

// As BepInEx: the plugin is created on a GameObject, and its Awake registers the scene with Atlas.
new GameObject("BepInEx_Manager").AddComponent<SkywurstPlugin>();
Console.WriteLine("Atlas scenes: " + string.Join(", ", AtlasPlugin.RegisteredScenes));

// As the map's scene.
GM.CurrentSceneSettings = new GameObject("SceneSettings").AddComponent<FVRSceneSettings>();
GM.CurrentSceneSettings.NVSkySwap = new Material { name = "GameNightVisionSky" };
new GameObject("NightVisionSky").AddComponent<SkywurstNightVisionSky>().NightVisionSky = new Material { name = "SkywurstNightVisionSky" };
new AudioMixerGroup(new AudioMixer { name = "Enviroment" }, "Environment Main Ambient");
new GameObject("Player").AddComponent<AudioListener>().transform.position = new Vector3(0f, 1.7f, 6f);
var fountain = new GameObject("Fountain");
var source = fountain.AddComponent<AudioSource>();
source.clip = new AudioClip { name = "fountain_loop" };
source.maxDistance = 25f;
var fountainAudio = fountain.AddComponent<SkywurstFountainAudio>();
var recovery = new GameObject("VoidRecovery").AddComponent<SkywurstVoidRecovery>();
recovery.SpawnPoint = new GameObject("PlayerSpawn").transform;
var items = new[] { FallenItem("Pistol", -40f), FallenItem("AmmoCrate", -25f) };

// As the engine: five seconds of frames.
for (int frame = 0; frame < 50; frame++) Engine.RunFrame(0.1f);

Console.WriteLine($"Fountain: routed={fountainAudio.IsRouted} playing={source.isPlaying} muted={source.mute}");
Console.WriteLine("Night-vision sky: " + GM.CurrentSceneSettings.NVSkySwap.name);
Console.WriteLine("Spawn point: " + recovery.SpawnPoint.position);
foreach (var item in items) Console.WriteLine(item.gameObject.name + " at " + item.position);

static Transform FallenItem(string name, float height)
{
    var item = new GameObject(name);
    item.transform.position = new Vector3(4f, height, -3f);
    item.AddComponent<FVRPhysicalObject>();
    item.AddComponent<Rigidbody>().velocity = new Vector3(0f, -20f, 0f);
    item.AddComponent<Collider>().size = new Vector3(0.3f, 0.3f, 0.3f);
    return item.transform;
}
