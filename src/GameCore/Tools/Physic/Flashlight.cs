/*
 * Makes a flash effect. Create places a scaled "Grenade" prefab above the ground at a map point,
 * and the component drives the map's shared flashbang overlay sprite. It raises the sprite's alpha
 * quickly past full, clamps it, then fades it slowly until it drops below zero, when the object
 * destroys itself.
 */
using UnityEngine;
using GameCore.Data;
using GameCore.UI.Prefab;
using GameCore.UI.Map;

namespace GameCore.Tools.Physic
{
    public class Flashlight : MonoBehaviour
    {
        private UI2DSprite flashbang;

        public static void Create(Point at)
        {
            var obj = PrefabObject.InstantiatePrefab("Grenade");

            obj.AddComponent<Flashlight>();

            obj.transform.localScale = Vector3.one * 0.3f;
            // Ground height at the point comes from the navigation graph, and the object is raised
            // 3 units above it.
            obj.transform.position = GeomUtils.HeightRaycast(at) + Vector3.up * 3;
        }

        private float deltaIntensity;
        private float targetIntensity;

        private void Start()
        {
            flashbang = UIMap.inst.flashbang;
            flashbang.alpha = 0.0f;
            deltaIntensity = 20.0f;
            targetIntensity = 1.0f;
        }

        private void FixedUpdate()
        {
            // Only the fade pushes alpha below zero, which ends the effect by destroying this
            // object.
            if (flashbang.alpha < 0.0f) {
                Destroy(gameObject);

                return;
            }

            if (flashbang.alpha > targetIntensity) {
                // At the peak the direction flips and slows to a fifth: rising at 20 per second
                // becomes fading at 4 per second.
                deltaIntensity *= -0.2f;
                flashbang.alpha = targetIntensity;
            }

            flashbang.alpha += deltaIntensity * Time.deltaTime;
        }
    }
}
