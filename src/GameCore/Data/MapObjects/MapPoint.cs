namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// A bare point on the map used as a target, e.g. where a bot goes to explore.
    /// </summary>
    public class MapPoint : IMapObject
    {
        public Point position;

        private string uniqueID;

        public string GetUniqueID()
        {
            if (null == uniqueID)
            {
                uniqueID = GetHashCode().ToString();
            }
            return uniqueID;
        }

        public virtual Point GetPosition()
        {
            return position;
        }

        public Point GetAnchor(PlayerObject player)
        {
            return Point.Empty;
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
