namespace GameCore.Common.Game.Controller.AI
{
    /// <summary>
    /// Bot personality. Survivors use Medic, Mechanic and Scout, hunters use Hunter and Guard; the
    /// names are the priority keys of the entries in Config/ai.
    /// </summary>
    public enum AIRole
    {
        Medic,
        Mechanic,
        Scout,
        Hunter,
        Guard
    }
}
