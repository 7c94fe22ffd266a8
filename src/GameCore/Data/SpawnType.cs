/*
 * Names the kinds of thing a map spawn point can place.
 */
namespace GameCore.Data
{
    public enum SpawnType
    {
        Survivor,
        Maniac,
        Generator,
        Chest,
        Door,
        Gate,
        Exit,
        Gallows
    }
}
