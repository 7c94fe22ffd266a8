/*
 * Builds a hanging chain of physics links under this object on Awake. Old children are removed,
 * then length copies of the link prefab are stacked downward. The top link is kinematic as the
 * anchor, and each further link is attached to the one above by a FixedJoint.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Tools
{
    public class ChainGenerator : MonoBehaviour
    {
        private const float shift = 0.45f;

        public Rigidbody	linkPrefab;
        public int			length = 10;
        public float		scale = 1;

        private void Awake()
        {
            Generate();
        }

        public void Generate()
        {
            var childs = new List<GameObject>();

            // Children are collected first because destroying them while iterating the transform
            // would change the collection being walked.
            foreach (Transform go in transform)
            {
                childs.Add(go.gameObject);
            }

            // DestroyImmediate removes the old links at once, so calling Generate again rebuilds
            // the chain.
            childs.ForEach(DestroyImmediate);
            
            Rigidbody lastLink = null;

            for (var i = 0; i < length; i++)
            {
                var link = Instantiate(linkPrefab, transform);
                // Links are spaced 0.45 * scale apart; with scale 1 the fourth link (i = 3) sits
                // 1.35 below the origin.
                link.transform.localPosition = Vector3.down * shift * i * scale;
                // Odd links are turned 90 degrees about y so neighbouring links cross.
                link.transform.rotation = Quaternion.Euler(0, i % 2 != 0 ? 90 : 0, 0);
                link.transform.localScale *= scale;

                if (lastLink != null) {
                    var joint = link.gameObject.AddComponent<FixedJoint>();
                    joint.connectedBody = lastLink;
                } else {
                    link.isKinematic = true;
                }

                lastLink = link;
            }
        }
    }
}
