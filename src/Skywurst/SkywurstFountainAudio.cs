/*
 * Keeps a looping ambient AudioSource routed into one named mixer group and playing while the
 * component is enabled. OnEnable starts a coroutine that, once per real-time second, tries to bind
 * the source to that group, asks for the clip's data to load, starts playback once it has loaded,
 * and refreshes a cached active AudioListener. LateUpdate reads the `routed` flag and the cached
 * listener that the coroutine writes, and mutes the source each frame when it was authored muted,
 * is not routed, or is out of the listener's range. OnDisable stops the coroutine and the sound
 * and puts back the authored mute value.
 */
using System.Collections;
using UnityEngine;

namespace Skywurst
{
    [AddComponentMenu("Skywurst/Fountain ambience")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(AudioSource))]
    public sealed class SkywurstFountainAudio : MonoBehaviour
    {
        /// <summary>
        /// TryBind compares both names by exact string, against the group's own name and its
        /// mixer's name.
        /// </summary>
        public const string MixerName = "Enviroment";
        public const string GroupName = "Environment Main Ambient";
        AudioSource source;
        AudioListener listener;
        /// <summary>
        /// Mute value read in Awake, so the runtime muting in LateUpdate can be combined with it
        /// and undone in OnDisable.
        /// </summary>
        bool authoredMute;
        bool routed;

        public bool IsRouted
        {
            // Reports false once the source is destroyed, even if `routed` is still set.
            get { return source != null && routed; }
        }

        void Awake()
        {
            source = GetComponent<AudioSource>();
            authoredMute = source.mute;
        }

        void OnEnable() => StartCoroutine(KeepPlaying());

        void LateUpdate()
        {
            if (source == null) return;
            // Squared distances are compared, so no square root is needed: with maxDistance 20,
            // muting starts at a squared distance of 400. With no listener cached, tooFar stays
            // false, so only the mute and routing flags decide.
            bool tooFar = listener != null &&
                (listener.transform.position - transform.position).sqrMagnitude >= source.maxDistance * source.maxDistance;
            source.mute = authoredMute || !routed || tooFar;
        }

        void OnDisable()
        {
            // The coroutine is stopped before `routed` is cleared, so it cannot set the flag again
            // after the reset.
            StopAllCoroutines();
            if (source != null)
            {
                source.Stop();
                source.mute = authoredMute;
            }
            routed = false;
        }

        bool TryBind()
        {
            // Fast path when the source already outputs to the right group, so the mixer search is
            // skipped.
            if (source.outputAudioMixerGroup != null &&
                source.outputAudioMixerGroup.name == GroupName &&
                source.outputAudioMixerGroup.audioMixer.name == MixerName) return true;
            // FindObjectsOfTypeAll also returns loaded assets that are not in the scene, which
            // lets the search find a mixer asset.
            foreach (var m in Resources.FindObjectsOfTypeAll<UnityEngine.Audio.AudioMixer>())
            {
                if (m.name != MixerName) continue;
                foreach (var g in m.FindMatchingGroups(GroupName))
                {
                    // FindMatchingGroups can return more than one group, so only an exact name
                    // match is used.
                    if (g.name != GroupName) continue;
                    source.outputAudioMixerGroup = g;
                    return true;
                }
            }
            return false;
        }

        IEnumerator KeepPlaying()
        {
            // waits counts failed binding attempts; the equality test logs the warning once, after
            // about 30 seconds. reported lets the ready log or the load error appear once per
            // enable.
            int waits = 0; bool reported = false;
            while (true)
            {
                if (source == null) source = GetComponent<AudioSource>();
                routed = TryBind();
                if (!routed)
                {
                    if (++waits == 30) Debug.LogWarning("Skywurst fountain is waiting for H3VR's ambient mixer.", this);
                }
                else if (source.enabled && source.clip != null)
                {
                    // Loading may finish on a later pass, and playback starts then.
                    if (source.clip.loadState == AudioDataLoadState.Unloaded) source.clip.LoadAudioData();
                    if (source.clip.loadState == AudioDataLoadState.Loaded)
                    {
                        // Playback is not started while the global AudioListener.pause is set.
                        if (!source.isPlaying && !AudioListener.pause) source.Play();
                        if (!reported)
                        {
                            Debug.Log("SKYWURST_FOUNTAIN_READY mixer=" + source.outputAudioMixerGroup.name +
                                " clip=" + source.clip.name + " playing=" + source.isPlaying +
                                " volume=" + source.volume + " range=" + source.maxDistance, this);
                            reported = true;
                        }
                    }
                    else if (source.clip.loadState == AudioDataLoadState.Failed && !reported)
                    {
                        Debug.LogError("Skywurst fountain audio clip failed to load.", this);
                        reported = true;
                    }
                }
                // Drops a listener that was destroyed, disabled or deactivated, and takes the
                // first enabled, active one found.
                if (listener == null || !listener.enabled || !listener.gameObject.activeInHierarchy)
                {
                    listener = null;
                    foreach (var l in FindObjectsOfType<AudioListener>())
                        if (l.enabled && l.gameObject.activeInHierarchy) { listener = l; break; }
                }
                // A real-time wait keeps the loop running when Time.timeScale is 0.
                yield return new WaitForSecondsRealtime(1f);
            }
        }
    }

}
