/*
 * Checks that adding SkywurstPlugin to a GameObject registers, through AtlasPlugin, exactly one
 * scene: the skywurst folder beside the assembly that holds the plugin.
 */
using System.IO;
using Atlas;
using brirelio.Skywurst;
using UnityEngine;
using Xunit;

public class PluginTests : Scene
{
    [Fact]
    public void Loading_the_plugin_registers_the_scene_beside_its_dll()
    {
        new GameObject("BepInEx_Manager").AddComponent<SkywurstPlugin>();

        var folder = Path.GetDirectoryName(typeof(SkywurstPlugin).Assembly.Location);
        Assert.Equal(new[] { Path.Combine(folder, "skywurst") }, AtlasPlugin.RegisteredScenes);
    }
}
