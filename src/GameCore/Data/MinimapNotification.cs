namespace GameCore.Data
{
    /// <summary>
    /// Minimap ping type; the value indexes UIMinimap.colors.
    /// </summary>
    public enum MinimapEvent
    {
        Door,
        Explode,
        Fear,
        Pain
    }

    /// <summary>
    /// A ping about a target, shown after delay for time seconds at the target's position when
    /// it was sent.
    /// </summary>
    public class MinimapNotification
    {
        public MinimapEvent minimapEvent;
        public IMapObject target;
        public string text;
        public float time;
        public float delay;
        public Point position;
    }
}
