namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// A footprint left by a player; time is how long it is still shown.
    /// </summary>
    public class Step : IMapObject
    {
        public PlayerObject player;
        public PlayerState state;
        public float time;
        public Point position;
        public float rotation;
        public bool flip;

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
            return position;
        }

        public Point GetAnchor(PlayerObject player)
        {
            return Point.Empty;
        }

        public float GetState()
        {
            return 0f;
        }

        public float Distance(IMapObject target)
        {
            return Distance(target.GetPosition());
        }

        public float Distance(Point target)
        {
            return position.Distance(target);
        }
    }
}
