/*
 * Swaps the scene settings' night-vision sky material for its own once those settings exist, and
 * on destroy puts the earlier material back if its own is still set.
 */
using FistVR;
using System.Collections;
using UnityEngine;

namespace Skywurst
{
    [AddComponentMenu("Skywurst/Night vision sky")]
    [DisallowMultipleComponent]
    public sealed class SkywurstNightVisionSky : MonoBehaviour
    {
        public Material NightVisionSky;
        FVRSceneSettings target;
        Material previous;

        void OnDestroy()
        {
            if (target != null && target.NVSkySwap == NightVisionSky) target.NVSkySwap = previous;
        }

        /// <summary>
        /// Waits frame by frame until the scene settings appear, so the swap works even if this
        /// component starts first.
        /// </summary>
        IEnumerator Start()
        {
            while (GM.CurrentSceneSettings == null) yield return null;
            target = GM.CurrentSceneSettings;
            previous = target.NVSkySwap;
            if (NightVisionSky != null) target.NVSkySwap = NightVisionSky;
        }
    }

}
