namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// Status of an ability for one target, as a button shows it. Compared with >=: from NotReady
    /// up the button is shown, from Available up it is coloured, and Active shows its title.
    /// </summary>
    public enum AbilityStatus
    {
        OutOfReach,
        IsDone,
        NotReady,
        Available,
        Active
    }
}
