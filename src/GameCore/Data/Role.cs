namespace GameCore.Data
{
    /// <summary>
    /// The side a player plays. Names are used for texture paths ("Border" + role).
    /// </summary>
    public enum Role
    {
        Survivor,
        Maniac
    }
}
