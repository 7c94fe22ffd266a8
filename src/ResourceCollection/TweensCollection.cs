/*
 * Holds inspector-set animation curves on the resource collection object, reached through the same
 * lookup as the other collections.
 */
using UnityEngine;

namespace ResourceCollection
{
    public class TweensCollection : MonoBehaviour
    {
        public static TweensCollection inst
        {
            get
            {
                return MainResourcesCollection.inst.GetComponent<TweensCollection>();
            }
        }

        public AnimationCurve curveJump;

        public AnimationCurve wave;
        public AnimationCurve semiWave;
        public AnimationCurve line;
    }
}
