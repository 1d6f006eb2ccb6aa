/*
 * Tests SkywurstFountainAudio on a source with maxDistance 20. The tests cover routing into the
 * group named exactly Environment Main Ambient, muting out of range or by the scene, and putting
 * the scene mute back when the component is disabled. They also cover waiting for a late mixer
 * with one warning, a failed clip, restarting after a stop and choosing another listener.
 */
using Skywurst;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class FountainTests : Scene
{
    /// <summary>
    /// The source, its clip, its range and its scene mute are set before SkywurstFountainAudio is
    /// added, because AddComponent sends Awake and OnEnable at once.
    /// </summary>
    static AudioSource Fountain(bool sceneMute = false, AudioDataLoadState clip = AudioDataLoadState.Unloaded)
    {
        var fountain = new GameObject("Fountain");
        var source = fountain.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = "fountain", loadState = clip };
        source.maxDistance = 20f;
        source.mute = sceneMute;
        fountain.AddComponent<SkywurstFountainAudio>();
        return source;
    }

    static AudioListener Listener(float distance)
    {
        var listener = new GameObject("Player").AddComponent<AudioListener>();
        listener.transform.position = new Vector3(0f, 0f, distance);
        return listener;
    }

    static AudioMixerGroup Mixer(string group) => new AudioMixerGroup(new AudioMixer { name = "Enviroment" }, group);

    [Fact]
    public void The_fountain_plays_routed_into_the_ambient_group()
    {
        var group = Mixer("Environment Main Ambient");
        var source = Fountain();
        Seconds(3);
        Assert.Same(group, source.outputAudioMixerGroup);
        Assert.True(source.isPlaying);
        Assert.Equal(1, Logged("SKYWURST_FOUNTAIN_READY"));
    }

    [Fact]
    public void The_fountain_is_muted_out_of_range_or_by_the_scene_and_disabling_puts_the_scene_mute_back()
    {
        Mixer("Environment Main Ambient");
        var listener = Listener(5f);
        var source = Fountain();
        var sceneMuted = Fountain(sceneMute: true);
        Seconds(1);
        Assert.False(source.mute);
        Assert.True(sceneMuted.mute);
        // At 20 the listener is exactly at maxDistance, and the test requires that to count as out
        // of range, while the 5 above was within it.
        listener.transform.position = new Vector3(0f, 0f, 20f);
        Seconds(1);
        Assert.True(source.mute);
        // The enabled setter sends OnDisable at once, so the checks below need no further frame.
        source.GetComponent<SkywurstFountainAudio>().enabled = false;
        Assert.False(source.isPlaying);
        Assert.False(source.mute);
    }

    [Fact]
    public void Only_the_exact_group_is_taken_and_a_missing_mixer_is_awaited_with_one_warning()
    {
        var source = Fountain();
        // This group's name contains the wanted one, so FindMatchingGroups would return it, but
        // the test requires it to be passed over.
        source.outputAudioMixerGroup = Mixer("Environment Main Ambient Quiet");
        // No warning may appear in the first 28 seconds, one must appear by 29, and none more may
        // appear in the next 5.
        Seconds(28);
        Assert.Equal(0, Logged("[Warning]"));
        Seconds(1);
        Assert.Equal(1, Logged("[Warning]"));
        Seconds(5);
        Assert.Equal(1, Logged("[Warning]"));
        Assert.False(source.GetComponent<SkywurstFountainAudio>().IsRouted);
        Assert.True(source.mute);
        Mixer("Environment Main Ambient");
        Seconds(2);
        Assert.True(source.isPlaying);
        Assert.False(source.mute);
    }

    [Fact]
    public void A_clip_that_fails_to_load_is_reported_once_and_not_played()
    {
        Mixer("Environment Main Ambient");
        var source = Fountain(clip: AudioDataLoadState.Failed);
        Seconds(3);
        Assert.Equal(1, Logged("[Error]"));
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void A_stopped_source_is_restarted_but_not_during_a_pause_and_without_a_listener_is_not_muted()
    {
        Mixer("Environment Main Ambient");
        var source = Fountain();
        source.Stop();
        AudioListener.pause = true;
        Seconds(2);
        Assert.False(source.isPlaying);
        AudioListener.pause = false;
        Seconds(1);
        Assert.True(source.isPlaying);
        Assert.False(source.mute);
    }

    [Fact]
    public void A_destroyed_listener_is_replaced_by_the_first_enabled_active_one()
    {
        Mixer("Environment Main Ambient");
        var near = Listener(5f);
        // The closest listener, at 1, is disabled and must be ignored, so once the one at 5 is
        // gone only the one at 30, beyond range, remains.
        Listener(1f).enabled = false;
        Listener(30f);
        var source = Fountain();
        Seconds(1);
        Assert.False(source.mute);
        Object.Destroy(near);
        Seconds(2);
        Assert.True(source.mute);
    }
}
