using GameCore.Data;
using UnityEngine;

namespace GameCore.Tools.Physic
{
    /// <summary>
    /// Exposes this object's world position as a 2D map point, dropping the height and negating z,
    /// recomputed on each access.
    /// </summary>
    public class AnchorPoint : MonoBehaviour
    {
        public Point position
        {
            get { return GeomUtils.ConvertTopDownTo2D(gameObject.transform.position); }
        }
    }
}
