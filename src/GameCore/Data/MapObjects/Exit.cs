namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// Escape zone: a survivor closer than distance to it escapes. The radius is the spawn
    /// point's distance.
    /// </summary>
    public class Exit : MapObject
    {
        public float distance
        {
            get { return spawnPoint.distance; }
        }
    }
}
