namespace GameCore.Data
{
    /// <summary>
    /// What a player is busy with; the value is the animator's "activity" parameter.
    /// </summary>
    public enum PlayerActivity
    {
        None,
        Idle,
        Heal,
        Free,
        Repair,
        Open
    }
}
