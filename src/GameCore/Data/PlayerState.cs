namespace GameCore.Data
{
    /// <summary>
    /// Health or capture state of a player. The value indexes LevelData.states.states and the
    /// animator's "state" parameter, so the order must not change.
    /// </summary>
    public enum PlayerState
    {
        Normal,
        Wounded,
        Stunned,
        Hanged,
        Dead,
        Escaped,
        Adrenaline
    }
}
