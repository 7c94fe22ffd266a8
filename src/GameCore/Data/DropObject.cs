using GameCore.Common.Game.Items;
using GameCore.Data.MapObjects;

namespace GameCore.Data
{
    /// <summary>
    /// An item, gold or heart lying on the floor. It is thrown from position and lands at
    /// position + move once appear runs out; removeByTimer counts down to its disappearance.
    /// </summary>
    public class DropObject : MapPoint
    {
        public BaseItem item;
        public int goldCount;
        public int heartCount;
        public Point move;
        public float appear;
        public float removeByTimer;
        public bool collected;

        public override Point GetPosition()
        {
            return position + move;
        }

        public override float GetState()
        {
            return collected ? 1f : 0f;
        }
    }
}
