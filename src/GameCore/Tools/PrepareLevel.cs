/*
 * Turns an imported level hierarchy into a scene ready for play. Prepare first marks this object
 * and all its descendants static. It then walks each category root (decors, floor, walls,
 * transparent walls, obstacles) to set the physics layer and replace the collider. Next it turns
 * off shadow casting under each NoShadows root, deactivates the Disabled objects and makes
 * ShadowCaster draw only shadows. An object reached from two roots keeps what the later step gives
 * it, and every field must be assigned because a null root or array fails on access.
 */
using System;
using GameCore.Server.Game;
using GameCore.UI.Prefab;
using UnityEngine;

namespace GameCore.Tools
{
    public class PrepareLevel : MonoBehaviour
    {
        public GameObject Decors;
        public GameObject Floor;
        public GameObject Walls;
        public GameObject WallsTransparent;
        public GameObject Obstacles;
        public GameObject[] NoShadows;
        public GameObject[] Disabled;
        public GameObject ShadowCaster;

        public void Prepare()
        {
            // Static flagging covers the whole subtree under this object before the category
            // passes run.
            ActRecursively(gameObject, go => { go.isStatic = true; });
            ActRecursively(Decors, PrepareDecors);
            ActRecursively(Floor, PrepareFloor);
            ActRecursively(Walls, PrepareWalls);
            ActRecursively(WallsTransparent, PrepareWallsTransparent);
            ActRecursively(Obstacles, PrepareObstacles);

            for (var i = 0; i < NoShadows.Length; i++)
            {
                ActRecursively(NoShadows[i], DisableShadows);
            }

            for (var i = 0; i < Disabled.Length; i++)
            {
                ReactiveUI.SetActiveSafe(Disabled[i], false);
            }

            // Only the ShadowCaster object itself is changed, not its children.
            EnableShadows(ShadowCaster);
        }

        private void PrepareDecors(GameObject go)
        {
            // Decors keep no collider, so they never block raycasts.
            go.layer = LayerMask.NameToLayer("Decors");
            RemoveCollider(go);
        }

        private void PrepareFloor(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("Floor");
            RemoveCollider(go);

            if (go.GetComponent<MeshRenderer>())
            {
                // A temporary box collider measures the mesh; a floor piece 0.05 high keeps the
                // cheap box, while one 0.5 high gets a mesh collider instead.
                var boxCollider = go.AddComponent<BoxCollider>();
                if (boxCollider.bounds.size.y > 0.1f)
                {
                    // Removes the box just added, since the old collider was already destroyed
                    // immediately above.
                    RemoveCollider(go);
                    go.AddComponent<MeshCollider>();   
                }
            }
        }

        private void PrepareWalls(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("Walls");
            RemoveCollider(go);

            // Objects without a MeshRenderer end up with no collider.
            if (go.GetComponent<MeshRenderer>())
            {
                // Walls get a box, while obstacles get a mesh collider fitted to their shape.
                go.AddComponent<BoxCollider>();
            }

        }

        private void PrepareWallsTransparent(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("WallsTransparent");
            RemoveCollider(go);

            if (go.GetComponent<MeshRenderer>())
            {
                go.AddComponent<BoxCollider>();
            }

        }

        private void PrepareObstacles(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("Obstacles");
            RemoveCollider(go);

            if (go.GetComponent<MeshRenderer>())
            {
                go.AddComponent<MeshCollider>();
            }
        }

        private void RemoveCollider(GameObject go)
        {
            // Only one collider is removed per call, the first one GetComponent returns.
            var collider = go.GetComponent<Collider>();

            if (collider == null)
            {
                return;
            }

            // DestroyImmediate is needed so the collider is gone before the next GetComponent or
            // AddComponent in the same pass.
            DestroyImmediate(collider);
        }

        private void EnableShadows(GameObject go)
        {
            var renderer = go.GetComponent<MeshRenderer>();

            if (renderer == null)
            {
                return;
            }

            // ShadowsOnly hides the mesh while it still casts shadows.
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
            renderer.receiveShadows = false;
        }

        private void DisableShadows(GameObject go)
        {
            var renderer = go.GetComponent<MeshRenderer>();

            if (renderer == null)
            {
                return;
            }

            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            // The mesh casts no shadows but still receives them.
            renderer.receiveShadows = true;
        }

        private static void ActRecursively(GameObject parent, Action<GameObject> action)
        {
            // Pre-order and depth first: the parent is handled before its children.
            action(parent);

            foreach (Transform child in parent.transform)
            {
                ActRecursively(child.gameObject, action);
            }
        }
    }
}
