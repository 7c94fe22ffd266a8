namespace GameCore.Data
{
    /// <summary>
    /// Anything on the map that players see, reach or act on: players, map objects, drops, steps.
    /// </summary>
    public interface IMapObject
    {
        string GetUniqueID();
        Point GetPosition();
        /// <summary>
        /// The point a player is pulled to when acting on this object, or Point.Empty.
        /// </summary>
        Point GetAnchor(PlayerObject player);
        /// <summary>
        /// Completion from 0 to 1; 1 means there is nothing left to do with the object.
        /// </summary>
        float GetState();
        float Distance(IMapObject target);
        float Distance(Point target);
    }
}
