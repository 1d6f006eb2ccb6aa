// Stand-in for the game's own assembly (namespace FistVR): scene settings, interactive and physical objects and
// quickbelt slots as plain data that a scene fills in. No game runs: nothing is grabbed or slotted by itself.
using System.Collections.Generic;
using UnityEngine;

namespace FistVR
{
    public static class GM
    {
        public static FVRSceneSettings CurrentSceneSettings;
    }

    public class FVRSceneSettings : MonoBehaviour
    {
        public Material NVSkySwap;
    }

    public class FVRInteractiveObject : MonoBehaviour
    {
        public static readonly List<FVRInteractiveObject> All = new List<FVRInteractiveObject>();
        public bool IsHeld;

        public FVRInteractiveObject() { All.Add(this); }

        protected void OnDestroy() => All.Remove(this);
    }

    public class FVRPhysicalObject : FVRInteractiveObject
    {
        readonly List<FVRPhysicalObject> containedObjects = new List<FVRPhysicalObject>();
        public bool IsAltHeld;
        public FVRQuickBeltSlot QuickbeltSlot;
        public FVRQuickBeltSlot[] Slots;
        public Rigidbody[] DependantRBs;

        public List<FVRPhysicalObject> GetContainedObjects() => containedObjects;
    }

    public class FVRQuickBeltSlot : MonoBehaviour
    {
        public FVRPhysicalObject CurObject;

        /// <summary>
        /// The outermost physical object this slot sits on: the first one among its parents, climbing on while
        /// that one itself sits in a slot. Null for a slot on no object.
        /// </summary>
        public FVRPhysicalObject GetAffixedToRoot()
        {
            FVRPhysicalObject root = null;
            for (var t = transform.parent; t != null; t = t.parent)
            {
                var found = t.GetComponent<FVRPhysicalObject>();
                if (found == null) continue;
                root = found;
                if (found.QuickbeltSlot == null) break;
                t = found.QuickbeltSlot.transform;
            }
            return root;
        }
    }
}
