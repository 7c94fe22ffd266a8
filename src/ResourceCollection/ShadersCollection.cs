/*
 * Holds the colored and gray shaders on the resource collection object; skill icons switch between
 * them by level.
 */
using UnityEngine;

namespace ResourceCollection
{
    public class ShadersCollection : MonoBehaviour
    {
        public static ShadersCollection inst
        {
            get
            {
                return MainResourcesCollection.inst.GetComponent<ShadersCollection>();
            }
        }

        public Shader shaderColored;
        public Shader shaderGray;
    }
}
