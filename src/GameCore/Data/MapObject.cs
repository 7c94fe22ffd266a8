using System.Collections.Generic;

namespace GameCore.Data
{
    /// <summary>
    /// Server-side map entity standing at a spawn point. Its controller fills anchors from the
    /// AnchorPoints of its model.
    /// </summary>
    public abstract class MapObject : IMapObject
    {
        public SpawnPoint spawnPoint;
        public List<Point> anchors = new List<Point>();

        private string uniqueID;

        public string GetUniqueID()
        {
            if (null == uniqueID)
            {
                uniqueID = GetHashCode().ToString();
            }
            return uniqueID;
        }

        public Point GetPosition()
        {
            return spawnPoint.position;
        }

        /// <summary>
        /// The anchor nearest to the player; Point.Empty when the object has none.
        /// </summary>
        public Point GetAnchor(PlayerObject player)
        {
            var result = Point.Empty;
            var best = float.MaxValue;
            for (int i = 0; i < anchors.Count; i++)
            {
                var distance = player.Distance(anchors[i]);
                if (distance < best)
                {
                    best = distance;
                    result = anchors[i];
                }
            }
            return result;
        }

        public virtual float GetState()
        {
            return 0f;
        }

        public float Distance(IMapObject target)
        {
            return Distance(target.GetPosition());
        }

        public float Distance(Point target)
        {
            return GetPosition().Distance(target);
        }
    }
}
