/*
 * Checks that SkywurstNightVisionSky writes its material into NVSkySwap only once
 * GM.CurrentSceneSettings is set and puts the game's sky back when destroyed. If something else
 * has replaced the field in the meantime, it must be left alone.
 */
using FistVR;
using Skywurst;
using UnityEngine;
using Xunit;

public class SkyTests : Scene
{
    [Fact]
    public void The_sky_is_swapped_once_settings_exist_and_put_back_only_while_still_ours()
    {
        var settings = new GameObject("Settings").AddComponent<FVRSceneSettings>();
        var gameSky = settings.NVSkySwap = new Material();
        var ours = new GameObject("Sky").AddComponent<SkywurstNightVisionSky>();
        ours.NightVisionSky = new Material();
        Seconds(2);
        Assert.Same(gameSky, settings.NVSkySwap);
        GM.CurrentSceneSettings = settings;
        Seconds(1);
        Assert.Same(ours.NightVisionSky, settings.NVSkySwap);
        Object.Destroy(ours);
        Assert.Same(gameSky, settings.NVSkySwap);

        var later = new GameObject("Sky").AddComponent<SkywurstNightVisionSky>();
        later.NightVisionSky = new Material();
        Seconds(1);
        var other = settings.NVSkySwap = new Material();
        // A sky with no material set is added here, and the final assert requires that it not
        // overwrite the field.
        new GameObject("Unset sky").AddComponent<SkywurstNightVisionSky>();
        Seconds(1);
        Object.Destroy(later);
        Assert.Same(other, settings.NVSkySwap);
    }
}
