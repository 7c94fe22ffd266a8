using GameCore.Common.Game.Items;

namespace GameCore.Data
{
    /// <summary>
    /// An item, gold or heart lying on the floor. It is thrown from position and lands at
    /// position + move once appear runs out; removeByTimer counts down to its disappearance.
    /// </summary>
    public class DropObject : IMapObject
    {
        public BaseItem item;
        public int goldCount;
        public int heartCount;
        public Point position;
        public Point move;
        public float appear;
        public float removeByTimer;
        public bool collected;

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
            return position + move;
        }

        public Point GetAnchor(PlayerObject player)
        {
            return Point.Empty;
        }

        public float GetState()
        {
            return collected ? 1f : 0f;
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
