namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// Item category, the "itemType" number of the config: 1 FirstAid, 2 ToolBox, 3 Grenade,
    /// 4 EnergyDrink, 5 Map. Only the two kinds the code tells apart are named.
    /// </summary>
    public enum ItemType
    {
        Weapon = 3,
        ConsumableAutocast = 4
    }
}
