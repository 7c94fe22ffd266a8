namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// A footprint left by a player at position; time is how long it is still shown.
    /// </summary>
    public class Step : MapPoint
    {
        public PlayerObject player;
        public PlayerState state;
        public float time;
        public float rotation;
        public bool flip;
    }
}
