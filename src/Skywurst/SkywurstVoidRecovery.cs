/*
 * Returns physics items that fall below CatchHeight to a spot near SpawnPoint. FixedUpdate runs a
 * scan every 0.1 seconds of game time. RecoverFallenItems walks every interactive object, maps
 * each fallen one to its assembly root and tries each root once per scan. TryRecover gathers the
 * whole assembly (child objects, contained objects, slot contents and rigidbodies), computes one
 * offset, and TranslateAssembly applies it to every part. Successful returns cycle through a grid
 * of nine spots, so several items do not land on one another.
 */
using FistVR;
using System.Collections.Generic;
using UnityEngine;

namespace Skywurst
{
    [AddComponentMenu("Skywurst/Void item recovery")]
    [DisallowMultipleComponent]
    public sealed class SkywurstVoidRecovery : MonoBehaviour
    {
        [Tooltip("Matches Atlas's native player catcher; 30 metres below the lawn.")]
        public float CatchHeight = -17f;
        public Transform SpawnPoint;
        [Tooltip("Local offset from the player spawn, leaving room for the player.")]
        public Vector3 ItemReturnOffset = new Vector3(0f, 0.8f, 1.25f);
        /// <summary>
        /// Reused for each scan, so a root with several fallen parts is tried only once per scan.
        /// </summary>
        readonly HashSet<FVRPhysicalObject> checkedRoots = new HashSet<FVRPhysicalObject>();
        float nextCheck;
        /// <summary>
        /// Grid index, kept in 0 to 8.
        /// </summary>
        int returnSlot;

        void FixedUpdate()
        {
            if (Time.time < nextCheck || GM.CurrentSceneSettings == null) return;
            nextCheck = Time.time + 0.1f;
            RecoverFallenItems();
        }

        public int RecoverFallenItems()
        {
            if (SpawnPoint == null || FVRInteractiveObject.All == null) return 0;
            checkedRoots.Clear();
            int recovered = 0;
            var items = FVRInteractiveObject.All;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i] as FVRPhysicalObject;
                if (item == null || !item.gameObject.activeInHierarchy ||
                    item.transform.position.y >= CatchHeight) continue;
                FVRPhysicalObject root = AssemblyRoot(item);
                // The root is checked again because a child can fall below the line while its root
                // stays above it.
                if (root == null || !checkedRoots.Add(root) || root.transform.position.y >= CatchHeight) continue;
                if (TryRecover(root)) recovered++;
            }
            return recovered;
        }

        /// <summary>
        /// Walks every ancestor and keeps the topmost physical object. If that object sits in a
        /// quickbelt slot, the object the slot is affixed to is used instead.
        /// </summary>
        static FVRPhysicalObject AssemblyRoot(FVRPhysicalObject item)
        {
            FVRPhysicalObject root = item;
            var chain = item.transform.parent;
            while (chain != null)
            {
                var candidate = chain.GetComponent<FVRPhysicalObject>();
                if (candidate != null) root = candidate;
                chain = chain.parent;
            }
            if (root.QuickbeltSlot != null)
            {
                var mounted = root.QuickbeltSlot.GetAffixedToRoot();
                if (mounted != null && mounted != root) root = mounted;
            }
            return root;
        }

        public bool TryRecover(FVRPhysicalObject root)
        {
            // Refuses roots that are still above the line, inactive, or sitting in a quickbelt
            // slot.
            if (SpawnPoint == null || root == null || root.transform.position.y >= CatchHeight ||
                !root.gameObject.activeInHierarchy || root.QuickbeltSlot != null) return false;

            var objects = new List<FVRPhysicalObject> { root };
            var objectSet = new HashSet<FVRPhysicalObject> { root };
            var bodies = new HashSet<Rigidbody>();
            var transforms = new HashSet<Transform>();
            bool haveCollider = false;
            Bounds itemBounds = new Bounds(root.transform.position, Vector3.zero);

            // The list grows while it is walked, so nested parts are collected breadth-first.
            // objectSet stops duplicates and cycles.
            for (int i = 0; i < objects.Count; i++)
            {
                var item = objects[i];
                // Nothing has moved yet, so a held part cancels the whole return cleanly.
                if (item.IsHeld || item.IsAltHeld) return false;
                transforms.Add(item.transform);

                foreach (var child in item.GetComponentsInChildren<FVRPhysicalObject>(true))
                    if (objectSet.Add(child)) objects.Add(child);
                var containedObjects = item.GetContainedObjects();
                if (containedObjects != null)
                    foreach (var child in containedObjects)
                        if (child != null && objectSet.Add(child)) objects.Add(child);
                if (item.Slots != null)
                    foreach (var slot in item.Slots)
                        if (slot != null && slot.CurObject != null && objectSet.Add(slot.CurObject))
                            objects.Add(slot.CurObject);

                foreach (var body in item.GetComponentsInChildren<Rigidbody>(true)) bodies.Add(body);
                if (item.DependantRBs != null)
                    foreach (var body in item.DependantRBs)
                        if (body != null) bodies.Add(body);

                // The first enabled, non-trigger collider replaces the zero-size starting bounds,
                // so the root's position is not folded into the box.
                foreach (var collider in item.GetComponentsInChildren<Collider>())
                {
                    if (!collider.enabled || collider.isTrigger) continue;
                    if (!haveCollider) { itemBounds = collider.bounds; haveCollider = true; }
                    else itemBounds.Encapsulate(collider.bounds);
                }
            }

            // With no rigidbodies, nothing is moved and the return counts as failed.
            if (bodies.Count == 0) return false;
            Vector3 destination = SpawnPoint.TransformPoint(ItemReturnOffset);
            // returnSlot % 3 - 1 gives columns -1, 0 and 1, and returnSlot / 3 gives rows 0 to 2.
            // Slot 4 gives (0, 0, 0.65) and slot 8 gives (0.65, 0, 1.3).
            Vector3 spacing = new Vector3((returnSlot % 3 - 1) * 0.65f, 0f, (returnSlot / 3) * 0.65f);
            destination += SpawnPoint.TransformDirection(spacing);
            // Lifts the item so the bottom of its colliders sits at least 0.15 above the spawn
            // point. For example, a root at y -20 with bounds min -20.3 is placed at least 0.45
            // above the spawn point.
            if (haveCollider) destination.y = Mathf.Max(destination.y,
                SpawnPoint.position.y + 0.15f + root.transform.position.y - itemBounds.min.y);
            // One shared delta keeps every part in the same relative arrangement.
            Vector3 delta = destination - root.transform.position;
            TranslateAssembly(transforms, bodies, delta);
            // The slot advances only after a successful return.
            returnSlot = (returnSlot + 1) % 9;
            return true;
        }

        static void TranslateAssembly(HashSet<Transform> transforms, HashSet<Rigidbody> bodies, Vector3 delta)
        {
            // Body positions are recorded before any transform moves, because moving a parent
            // would also carry child bodies along.
            var bodyTargets = new Dictionary<Rigidbody, Vector3>();
            foreach (var body in bodies)
            {
                bodyTargets.Add(body, body.position);
                transforms.Add(body.transform);
            }

            foreach (var transform in transforms)
            {
                // A transform under another moved transform inherits that move, so shifting it
                // again would move it twice.
                bool childOfMovedTransform = false;
                for (var parent = transform.parent; parent != null; parent = parent.parent)
                    if (transforms.Contains(parent)) { childOfMovedTransform = true; break; }
                if (!childOfMovedTransform) transform.position += delta;
            }

            foreach (var body in bodies)
            {
                // Sets each rigidbody from its recorded position, so the physics state matches the
                // moved transforms.
                body.position = bodyTargets[body] + delta;
                // Non-kinematic bodies lose their falling speed and are woken, so they settle at
                // the new spot.
                if (!body.isKinematic)
                {
                    body.velocity = Vector3.zero;
                    body.angularVelocity = Vector3.zero;
                    body.WakeUp();
                }
            }
        }
    }

}
