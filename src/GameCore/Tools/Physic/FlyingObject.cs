/*
 * Launches a visual projectile between two map objects. Create spawns a scaled prefab and converts
 * both positions to world space at launch heights. Init then gives it a Rigidbody moving at
 * constant speed toward the target and destroys it after the time the flight should take.
 */
using GameCore.Data;
using GameCore.Common;
using UnityEngine;
using GameCore.UI.Prefab;

namespace GameCore.Tools.Physic
{
    public class FlyingObject : MonoBehaviour
    {
        public static void Create(string objectName, IMapObject from, IMapObject to, float speed, float startDistancePoint=0f)
        {
            var obj = PrefabObject.InstantiatePrefab(objectName);

            obj.transform.localScale = Vector3.one * 0.4f;

            var comp = obj.AddComponent<FlyingObject>();
            // Starts 2.5 above the source and aims 3 above the target.
            var fromPosition = GeomUtils.Convert2DToTopDown(from.GetPosition()) + Vector3.up * 2.5f;
            var toPosition = GeomUtils.Convert2DToTopDown(to.GetPosition()) + Vector3.up * 3f;
            comp.Init(fromPosition, toPosition, speed, startDistancePoint);

            // Exact type match, so only a PlayerObject itself, not a subtype, copies the facing of
            // that player's character in the level.
            if (from.GetType() == typeof(PlayerObject))
            {
                var player = (from as PlayerObject);
                if (player != null)
                {
                    comp.transform.localEulerAngles = Level.instance.characters[player].transform.localEulerAngles;
                }
            }
        }

        public void Init(Vector3 from, Vector3 to, float speed, float startDistancePoint)
        {
            if (startDistancePoint>0f)
            {
                // Moves the start toward the target by the given fraction; 0.5 starts halfway and
                // 1 starts at the target.
                from = from * (1f - startDistancePoint) + to * startDistancePoint;
            }
            
            var rigidbody = gameObject.AddComponent<Rigidbody>();
            var direction = to - from;

            // Lifetime is the remaining distance over speed, e.g. 10 units at speed 5 lasts 2
            // seconds.
            var destroyTime = direction.magnitude / speed;

            direction.Normalize();
            // Scaling the unit vector gives a velocity of speed units per second along the line.
            direction.Scale(Vector3.one * speed);

            rigidbody.position = from;

#pragma warning disable CS0618
            rigidbody.velocity = direction;
#pragma warning restore CS0618

            Destroy(gameObject, destroyTime);
        }
    }
}
